/*
 * Shrinks a TextBlock's font until its text fits the width inside its padding, triggered by
 * setting the FontSizeInit attached property. The value assigned is only a trigger: the change
 * callback never reads it, and it runs only when WPF sees the value change. Sizes are tried one
 * point at a time from 13 downward, each measured with MeasureTextWidth, and the first size that
 * fits becomes FontSize.
 */
using ACME.Base;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ACME.UIBase
{
    public static class FontSizeAutoAdjust
    {
        public static DependencyProperty FontSizeInitProperty = 
            FontSizeAutoAdjustPropertyFactory.CreateFontSizeAdjustProperty(TextBlock.FontSizeProperty, typeof(FontSizeAutoAdjust));

        public static void SetFontSizeInit(DependencyObject dp, double size)
        {
            dp.SetValue(FontSizeInitProperty, size);
        }

        public static object GetFontSizeInit(DependencyObject dp)
        {
            return dp.GetValue(FontSizeInitProperty);
        }
    }

    public static class FontSizeAutoAdjustPropertyFactory
    {

        public static DependencyProperty CreateFontSizeAdjustProperty(DependencyProperty boundProperty, Type ownerClass)
        {
            return DependencyProperty.RegisterAttached(
                "FontSizeInit",
                typeof(object),
                ownerClass,
                new PropertyMetadata(null, (dp, e) =>
                {
                    TextBlock tb = dp as TextBlock;
                    if (tb == null)
                    {
                    
                    }
                    else
                    {
                        string text = tb.Text;
                        if (StringUtil.IsNullOrEmpty(text)) return;
                        // Usable width is the rendered width minus left and right padding, so the
                        // result reflects layout at the moment the property changes.
                        double boxWidth = tb.ActualWidth - tb.Padding.Left - tb.Padding.Right;
                        float size = 14f;
                        double measureWidth = 0;
                        // The size is decremented before the first measurement, so 13 is the
                        // largest size tried; e.g. if 13 fits, FontSize becomes 13, and if nothing
                        // fits the loop stops at 1.
                        do
                        {
                            size--;
                            measureWidth = MeasureTextWidth(text, size, tb.FontFamily.ToString());
                        }
                        while (boxWidth < measureWidth && size > 1f);
                        tb.FontSize = size;
                    }
                }));
        }

        /// <summary>
        /// Returns the laid-out width of the text as a single line, counting trailing spaces, in
        /// the given typeface and size.
        /// </summary>
        private static double MeasureTextWidth(string text, double fontSize, string fontFamily)
        {
            var formattedText = new FormattedText(
                text,
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(fontFamily),
                fontSize,
                Brushes.Black); // Brush doesn't matter for measurement

            return formattedText.WidthIncludingTrailingWhitespace;
        }

    }
}
