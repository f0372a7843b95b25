/*
 * Integer spinner that pushes its value to the bound source on every spin and arrow key. When
 * Ratio is positive, Up/Down step by a percentage of the current value. It shows "Off" for a
 * chosen sentinel value, and Left/Right jump to the same-named input in the neighbouring ListBox
 * item. Parsing strips the literal suffix of FormatString so formatted text round-trips.
 */
using ACME.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;

namespace ACME.UIBase
{
    public class IntUpDown : Xceed.Wpf.Toolkit.IntegerUpDown
    {
        public IntUpDown(): base() 
        {
            // Out-of-range values are clamped to Minimum/Maximum instead of being rejected.
            ClipValueToMinMax = true;
        }

        public static DependencyProperty RatioProperty = DependencyProperty.Register("Ratio", typeof(int), typeof(IntUpDown), new PropertyMetadata { DefaultValue = 0 });
        /// <summary>
        /// Percentage of the current value used as the arrow-key step; the setter clamps it to 0
        /// through 100, and 0 turns percentage stepping off.
        /// </summary>
        public int Ratio
        {
            get => (int)GetValue(RatioProperty);
            set {
                if (value > 100)
                    value = 100;
                else if (value < 0)
                    value = 0;
                SetValue(RatioProperty, value);
            }
        }

        public static DependencyProperty OffValueProperty = DependencyProperty.Register("OffValue", typeof(int?), typeof(IntUpDown), new PropertyMetadata { DefaultValue = null });
        public int? OffValue
        {
            get => (int?)GetValue(OffValueProperty);
            set => SetValue(OffValueProperty, value);
        }

        protected override string ConvertValueToText()
        {
            // Shows "Off" only when OffValue and Value are both set and equal, e.g. OffValue 0 and
            // Value 0.
            if (OffValue != null && Value != null && OffValue.Value == Value.Value)
                return "Off";
            return base.ConvertValueToText();
        }

        /// <summary>
        /// Time of the last Up/Down press that was acted on, compared against each new press.
        /// </summary>
        protected DateTime lastKeyDown = DateTime.Now;

        protected override void OnSpin(SpinEventArgs e)
        {
            base.OnSpin(e);
            var be = this.GetBindingExpression(ValueProperty);
            // Writes the spun value to the bound source at once instead of waiting for focus loss;
            // an unbound Value has nothing to write.
            be?.UpdateSource();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Return moves focus to the next control rather than being passed on as input.
            if (e.Key == Key.Return)
            {
                var el = Keyboard.FocusedElement as UIElement;
                if (el != null)
                {
                    el.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }
            else if (Ratio > 0 && (e.Key == Key.Up || e.Key == Key.Down))
            {
                var now = DateTime.Now;
                // Presses less than 100 ms after the previous accepted one are swallowed, which
                // throttles key auto-repeat.
                if ((now - lastKeyDown).TotalMilliseconds < 100)
                {
                    e.Handled = true;
                    return;
                }
                lastKeyDown = now;


                // The step is Ratio percent of the current value under integer division, with a
                // minimum of 1. For example, v 250 with Ratio 10 gives 25, and v 5 with Ratio 10
                // gives 0, which becomes 1. A null Value starts from Minimum.
                var v = Value != null ? Value.Value : Minimum.Value;
                var ins = Math.Abs(v * Ratio / 100);
                if (ins == 0) ins = 1;
                if (e.Key == Key.Down)
                {
                    Value = v - ins;
                }
                else if (e.Key == Key.Up)
                {
                    Value = v + ins;
                }
                var be = GetBindingExpression(ValueProperty);
                be?.UpdateSource();
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.Left)
            {
                var item = this.FindParent<ListBoxItem>();
                if (item != null)
                {
                    var ls = item.FindParent<ListBox>();
                    var idx = ls.ItemContainerGenerator.IndexFromContainer(item);
                    var nm = this.Name;
                    // Wraps at both ends: Right from the last item goes to index 0, and Left from
                    // index 0 goes to the last item.
                    var nextidx = e.Key == Key.Right ? idx < ls.Items.Count - 1 ? idx + 1 : 0 : idx == 0 ? ls.Items.Count - 1 : idx - 1;
                    var nextCon = ls.ItemContainerGenerator.ContainerFromIndex(nextidx);
                    // Finds the input with this control's Name in the target item, so the same
                    // field stays focused across rows.
                    var iup = nextCon.FindChild<InputBase>(nm);
                    if (iup != null)
                        iup.Focus();
                    e.Handled = true;
                }
            }

            // Runs for every key, including those already marked Handled above.
            base.OnPreviewKeyDown(e);
        }

        protected override int? ConvertTextToValue(string text)
        {
            if (!string.IsNullOrEmpty(FormatString))
            {
                // Everything after the last closing brace is treated as a literal suffix. With
                // "{0} ms", text "12 ms" becomes "12" before parsing.
                var idx = FormatString.LastIndexOf('}');
                if (idx != -1 && idx < FormatString.Length - 1)
                {
                    var suf = FormatString.Substring(idx + 1);
                    text = text.Replace(suf, "");
                }
            }
            // A lone minus sign, as typed at the start of a negative number, parses as 0.
            if (text.Trim() == "-")
                return 0;
            return base.ConvertTextToValue(text);
        }
    }
}
