/*
 * Lets XAML name a resource key instead of a value: each attached property here mirrors one target
 * property, and its change callback resolves the key into that property. Elements get a dynamic
 * resource reference, so they follow later changes to the resource. A SolidColorBrush is not a
 * FrameworkElement, so it takes a separate path that looks the Color up once and assigns it
 * directly. Any exception in the callback is caught and discarded, leaving the target unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ACME.UIBase
{
    /// <summary>
    /// Each field registers through ResourceKeyBindingPropertyFactory and is paired with a static
    /// Get/Set accessor, which XAML uses to recognise the attached property.
    /// </summary>
    public static class ResourceKeyBindings
    {
        /// <summary>
        /// Registered as "SourceResourceKeyBinding" and applied to Image.SourceProperty.
        /// </summary>
        public static DependencyProperty SourceResourceKeyBindingProperty =
            ResourceKeyBindingPropertyFactory.CreateResourceKeyBindingProperty(Image.SourceProperty, typeof(ResourceKeyBindings));

        public static void SetSourceResourceKeyBinding(DependencyObject dp, object resourceKey)
        {
            dp.SetValue(SourceResourceKeyBindingProperty, resourceKey);
        }
        public static object GetSourceResourceKeyBinding(DependencyObject dp)
        {
            return dp.GetValue(SourceResourceKeyBindingProperty);
        }

        public static DependencyProperty TextResourceKeyBindingProperty =
            ResourceKeyBindingPropertyFactory.CreateResourceKeyBindingProperty(TextBlock.TextProperty, typeof(ResourceKeyBindings));

        public static void SetTextResourceKeyBinding(DependencyObject dp, object resourceKey)
        {
            dp.SetValue(ResourceKeyBindings.TextResourceKeyBindingProperty, resourceKey);
        }
        public static object GetTextResourceKeyBinding(DependencyObject dp)
        {
            return dp.GetValue(ResourceKeyBindings.TextResourceKeyBindingProperty);
        }
        public static DependencyProperty ContentResourceKeyBindingProperty =
            ResourceKeyBindingPropertyFactory.CreateResourceKeyBindingProperty(ContentControl.ContentProperty, typeof(ResourceKeyBindings));

        public static void SetContentResourceKeyBinding(DependencyObject dp, object resourceKey)
        {
            dp.SetValue(ResourceKeyBindings.ContentResourceKeyBindingProperty, resourceKey);
        }
        public static object GetContentResourceKeyBinding(DependencyObject dp)
        {
            return dp.GetValue(ResourceKeyBindings.ContentResourceKeyBindingProperty);
        }
        /// <summary>
        /// Intended for SolidColorBrush targets, which go through the one-time Color lookup rather
        /// than SetResourceReference.
        /// </summary>
        public static DependencyProperty ColorResourceKeyBindingProperty =
            ResourceKeyBindingPropertyFactory.CreateResourceKeyBindingProperty(SolidColorBrush.ColorProperty, typeof(ResourceKeyBindings));

        public static void SetColorResourceKeyBinding(DependencyObject dp, object resourceKey)
        {
            dp.SetValue(ResourceKeyBindings.ColorResourceKeyBindingProperty, resourceKey);
        }
        public static object GetColorResourceKeyBinding(DependencyObject dp)
        {
            return dp.GetValue(ResourceKeyBindings.ColorResourceKeyBindingProperty);
        }
    }

    public static class ResourceKeyBindingPropertyFactory
    {
        /// <summary>
        /// The boundProperty captured by the callback decides which property the resolved resource
        /// is written to.
        /// </summary>
        public static DependencyProperty CreateResourceKeyBindingProperty(DependencyProperty boundProperty, Type ownerClass)
        {
            // The name is derived from the bound property, e.g. TextBlock.TextProperty gives
            // "TextResourceKeyBinding".
            return DependencyProperty.RegisterAttached(
                boundProperty.Name + "ResourceKeyBinding",
                typeof(object),
                ownerClass,
                new PropertyMetadata(null, (dp, e) =>
                {
                    // The catch takes any exception, such as a resource that is not a Color or a
                    // null key on the brush path, so a failed lookup never propagates.
                    try
                    {
                        FrameworkElement elem = dp as FrameworkElement;
                        if (elem == null)
                        {
                            SolidColorBrush brush = dp as SolidColorBrush;
                            if (brush != null)
                            {
                                string resourceKey = e.NewValue.ToString();
                                // Searches only application-level resources, and if the key is not
                                // found the brush keeps its current color.
                                object res = Application.Current.TryFindResource(resourceKey);
                                if ( res != null ) { 
                                    // Unboxes and assigns the color once, so later replacing the
                                    // resource does not update this brush.
                                    Color color = (Color)res;
                                    brush.SetValue(boundProperty, color);
                                }
                            }
                        }
                        else if (e.NewValue != null)
                        {
                            // Enum values become "TypeName.Value", e.g. a value Bar of enum Foo
                            // yields the key "Foo.Bar"; any other value uses its ToString().
                            var resKey =
                                e.NewValue.GetType().IsEnum ?
                                $"{e.NewValue.GetType().Name}.{e.NewValue}" :
                                e.NewValue.ToString();

                            // Setting the key to null skips this step, so an existing resource
                            // reference stays in place.
                            elem.SetResourceReference(boundProperty, resKey);
                        }
                    }
                    catch
                    {
                    }
                }));
        }
    }
}
