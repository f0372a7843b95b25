/*
 * A double spin box that clamps typed or spun values to Minimum and Maximum. When
 * DynamicIncreasement is true, each spin step lands on a value the Value binding's converter can
 * round-trip. Each spin is written to the bound source straight away, and a unit suffix taken from
 * FormatString is removed before text is parsed. Ratio and OffValue are dependency properties that
 * hold values set through bindings or styles.
 */
using ACME.ViewModel;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;

namespace ACME.UIBase
{
    public class FloatUpDown : Xceed.Wpf.Toolkit.DoubleUpDown
    {
        public FloatUpDown() : base()
        {
            ClipValueToMinMax = true;
        }

        /// <summary>
        /// The 0..100 clamp is in the CLR setter only, so XAML or bindings that call SetValue
        /// directly store values outside that range unchanged.
        /// </summary>
        public static DependencyProperty RatioProperty = DependencyProperty.Register("Ratio", typeof(int), typeof(FloatUpDown), new PropertyMetadata { DefaultValue = 0 });
        public int Ratio
        {
            get => (int)GetValue(RatioProperty);
            set
            {
                if (value > 100)
                    value = 100;
                else if (value < 0)
                    value = 0;
                SetValue(RatioProperty, value);
            }
        }

        public static DependencyProperty OffValueProperty = DependencyProperty.Register("OffValue", typeof(double?), typeof(FloatUpDown), new PropertyMetadata { DefaultValue = null });
        public double? OffValue
        {
            get => (double?)GetValue(OffValueProperty);
            set => SetValue(OffValueProperty, value);
        }

        /// <summary>
        /// Only true enables converter snapping; false or null gives plain base steps.
        /// </summary>
        public static DependencyProperty DynamicIncreasementProperty = DependencyProperty.Register("DynamicIncreasement", typeof(bool?), typeof(FloatUpDown), new PropertyMetadata { DefaultValue = false });
        public bool? DynamicIncreasement
        {
            get => (bool?)GetValue(DynamicIncreasementProperty);
            set => SetValue(DynamicIncreasementProperty, value);
        }

        protected DateTime lastKeyDown = DateTime.Now;

        /// <summary>
        /// With DynamicIncreasement, steps are round-tripped through the binding converter so the
        /// value lands on one the converter can represent.
        /// </summary>
        protected override double IncrementValue(double value, double increment)
        {
            if (DynamicIncreasement == true)
            {
                // Without a binding on Value, or a binding with no converter, the method falls
                // through to the base step.
                var be = this.GetBindingExpression(ValueProperty);
                var b = be?.ParentBinding;
                var conv = b?.Converter;
                if (conv != null)
                {
                    // Tries up to 9 multiples of the increment and takes the first converted value
                    // above the current one; otherwise falls back to a plain step.
                    for (int i = 1; i < 10; i++)
                    {
                        // Each candidate goes through ConvertBack and then Convert. For example,
                        // with Value 1.0, increment 0.1 and a converter that rounds to the nearest
                        // 0.5, 1.1 and 1.2 come back as 1.0, and 1.3 comes back as 1.5, which is
                        // returned.
                        var obj = conv.ConvertBack(Value + (increment * i), null, b.ConverterParameter, b.ConverterCulture);
                        var v = conv.Convert(obj, typeof(double), b.ConverterParameter, b.ConverterCulture);
                        // The converter's Convert must return a boxed double, or this cast throws.
                        if ((double)v > value)
                            return (double)v;
                    }
                }
            }
            return base.IncrementValue(value, increment);
        }

        protected override double DecrementValue(double value, double increment)
        {
            if (DynamicIncreasement == true)
            {
                var be = this.GetBindingExpression(ValueProperty);
                var b = be?.ParentBinding;
                var conv = b?.Converter;
                if (conv != null)
                {
                    for (int i = 1; i < 10; i++)
                    {
                        var obj = conv.ConvertBack(Value - (increment * i), null, b.ConverterParameter, b.ConverterCulture);
                        var v = conv.Convert(obj, typeof(double), b.ConverterParameter, b.ConverterCulture);
                        // Mirror of IncrementValue: first converted value below the current one.
                        if ((double)v < value)
                            return (double)v;
                    }
                }
            }
            // This is reached when snapping is off, when there is no converter, or when none of
            // the nine candidates falls below the current value.
            return base.DecrementValue(value, increment);
        }

        protected override void OnSpin(SpinEventArgs e)
        {
            // The base call applies the step first, so UpdateSource sends the new value and not
            // the old one.
            base.OnSpin(e);
            var be = this.GetBindingExpression(ValueProperty);
            // Pushes the spun value to the source immediately; an unbound Value has nothing to push.
            be?.UpdateSource();
        }

        protected override double? ConvertTextToValue(string text)
        {
            if (!string.IsNullOrEmpty(FormatString))
            {
                var idx = FormatString.LastIndexOf('}');
                // A suffix exists only if a closing brace is present and is not the last
                // character.
                if (idx != -1 && idx < FormatString.Length - 1)
                {
                    // For "{0:F2} Hz" this gives " Hz", and every occurrence of it is removed from
                    // the text.
                    var suf = FormatString.Substring(idx + 1);
                    text = text.Replace(suf, "");
                }
            }
            // Partial negative input such as "-" or "-." reads as 0 while the user keeps typing.
            if (text.Trim() == "-" || text.Trim()=="-.")
                return 0d;
            // The remaining text, with any suffix removed, is parsed by the base DoubleUpDown.
            return base.ConvertTextToValue(text);
        }
    }
}
