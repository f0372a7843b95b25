// Stand-in for the Xceed WPF Toolkit (Xceed.Wpf.Toolkit), written from the project's callers:
// the spinner of the up-down controls (two repeat buttons) and its direction types.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public enum SpinDirection
    {
        Increase,
        Decrease
    }

    [Flags]
    public enum ValidSpinDirections
    {
        None = 0,
        Increase = 1,
        Decrease = 2
    }

    public class SpinEventArgs : EventArgs
    {
        public SpinEventArgs(SpinDirection direction)
        {
            Direction = direction;
        }

        public SpinDirection Direction { get; private set; }
    }

    /// <summary>
    /// Two repeat buttons, PART_IncreaseButton and PART_DecreaseButton in the template. A button
    /// is enabled only while its direction is in ValidSpinDirection; a click raises Spin.
    /// </summary>
    public class Spinner : Control
    {
        public static readonly DependencyProperty ValidSpinDirectionProperty = DependencyProperty.Register("ValidSpinDirection", typeof(ValidSpinDirections), typeof(Spinner),
            new PropertyMetadata(ValidSpinDirections.Increase | ValidSpinDirections.Decrease, (d, e) => ((Spinner)d).UpdateButtons()));

        private ButtonBase increaseButton;
        private ButtonBase decreaseButton;

        static Spinner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Spinner), new FrameworkPropertyMetadata(typeof(Spinner)));
        }

        public ValidSpinDirections ValidSpinDirection
        {
            get => (ValidSpinDirections)GetValue(ValidSpinDirectionProperty);
            set => SetValue(ValidSpinDirectionProperty, value);
        }

        public event EventHandler<SpinEventArgs> Spin;

        /// <summary>
        /// Only clicks on the two template buttons raise Spin in this stub; the toolkit's button
        /// spinner also spins on the Up and Down keys and on the mouse wheel.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (increaseButton != null)
                increaseButton.Click -= IncreaseButton_Click;
            if (decreaseButton != null)
                decreaseButton.Click -= DecreaseButton_Click;
            base.OnApplyTemplate();
            increaseButton = GetTemplateChild("PART_IncreaseButton") as ButtonBase;
            decreaseButton = GetTemplateChild("PART_DecreaseButton") as ButtonBase;
            if (increaseButton != null)
                increaseButton.Click += IncreaseButton_Click;
            if (decreaseButton != null)
                decreaseButton.Click += DecreaseButton_Click;
            UpdateButtons();
        }

        private void IncreaseButton_Click(object sender, RoutedEventArgs e)
        {
            Spin?.Invoke(this, new SpinEventArgs(SpinDirection.Increase));
        }

        private void DecreaseButton_Click(object sender, RoutedEventArgs e)
        {
            Spin?.Invoke(this, new SpinEventArgs(SpinDirection.Decrease));
        }

        private void UpdateButtons()
        {
            if (increaseButton != null)
                increaseButton.IsEnabled = (ValidSpinDirection & ValidSpinDirections.Increase) != 0;
            if (decreaseButton != null)
                decreaseButton.IsEnabled = (ValidSpinDirection & ValidSpinDirections.Decrease) != 0;
        }
    }
}
