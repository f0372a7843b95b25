/*
 * Integer spinner with inverted direction: spinning up lowers the value by one and spinning down
 * raises it by one, ignoring Increment. Each spin pushes the value to the binding source, and
 * Return moves focus to the next control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;

namespace ACME.UIBase
{
    public class NoiseLevelUpDown : Xceed.Wpf.Toolkit.IntegerUpDown
    {
        public NoiseLevelUpDown() : base()
        {
        }
        protected override void SetValidSpinDirection()
        {
            // Both directions stay enabled whatever the current value, since this override never
            // compares Value with Minimum or Maximum.
            ValidSpinDirections validDirections = ValidSpinDirections.Increase | ValidSpinDirections.Decrease;
            if (Spinner != null)
            {
                Spinner.ValidSpinDirection = validDirections;
            }
        }

        protected override string ConvertValueToText()
        {
            return base.ConvertValueToText();
        }

        protected override int DecrementValue(int value, int increment)
        {
            // Returns value + 1 regardless of increment, so a decrease spin raises the number.
            return value + 1;
        }

        protected override int IncrementValue(int value, int increment)
        {
            return value - 1;
        }

        protected override void OnSpin(SpinEventArgs e)
        {
            base.OnSpin(e);
            var be = this.GetBindingExpression(ValueProperty);
            be.UpdateSource();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                var el = Keyboard.FocusedElement as UIElement;
                if (el != null)
                {
                    el.MoveFocus(tRequest);
                }
                // Return is marked handled even when no element has keyboard focus, so the base
                // handler never sees it.
                e.Handled = true;
            }
            else
                base.OnPreviewKeyDown(e);
        }
    }
}
