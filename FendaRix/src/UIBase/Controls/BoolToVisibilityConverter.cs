using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace ACME.UIBase.Controls
{
    /// <summary>
    /// True shows the element and false collapses it; Reverse swaps the two. A markup extension, so
    /// XAML writes it in place: {ctrl:BoolToVisibilityConverter Reverse=True}.
    /// </summary>
    public class BoolToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public bool Reverse { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visible = value is bool b && b;
            return visible != Reverse ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visible = value is Visibility v && v == Visibility.Visible;
            return visible != Reverse;
        }
    }
}
