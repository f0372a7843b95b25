// Stand-in for the Xceed WPF Toolkit (Xceed.Wpf.Toolkit), written from the project's callers
// (ACME.UIBase IntUpDown, FloatUpDown and NoiseLevelUpDown, ManufactureView's ByteUpDown and
// MainWindow's ValueChanged handler): the up-down base that the number types share.
using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A text box (PART_TextBox) and a Spinner (PART_Spinner) for a number of type T. Typed text is
    /// turned into Value as it is typed (ConvertTextToValue; text that gives no number leaves Value
    /// alone); the text is written from Value (ConvertValueToText) whenever Value changes
    /// otherwise and when the text box loses focus. The spinner's buttons step by Increment through
    /// IncrementValue / DecrementValue. A typed or spun value outside Minimum..Maximum (unset: the
    /// type's own range) is clamped with ClipValueToMinMax and rejected without it. Value binds
    /// two-way by default and updates its source as it changes, so a spin with the buttons, which
    /// take no focus, reaches the source too.
    /// </summary>
    public abstract class NumericUpDown<T> : InputBase where T : struct, INumber<T>, IMinMaxValue<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(NumericUpDown<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, null, false, UpdateSourceTrigger.PropertyChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T?), typeof(NumericUpDown<T>),
            new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T?), typeof(NumericUpDown<T>),
            new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(T?), typeof(NumericUpDown<T>),
            new PropertyMetadata((T?)T.One));

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(NumericUpDown<T>),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ClipValueToMinMaxProperty = DependencyProperty.Register("ClipValueToMinMax", typeof(bool), typeof(NumericUpDown<T>),
            new PropertyMetadata(false));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(NumericUpDown<T>));

        private TextBox textBox;
        private bool settingText;
        private bool typing;

        static NumericUpDown()
        {
            // Tab goes straight into the text box.
            IsTabStopProperty.OverrideMetadata(typeof(NumericUpDown<T>), new FrameworkPropertyMetadata(false));
        }

        public T? Value
        {
            get => (T?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public T? Minimum
        {
            get => (T?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public T? Maximum
        {
            get => (T?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public T? Increment
        {
            get => (T?)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        /// <summary>
        /// A number format ("F1"); empty shows the plain number.
        /// </summary>
        public string FormatString
        {
            get => (string)GetValue(FormatStringProperty);
            set => SetValue(FormatStringProperty, value);
        }

        public bool ClipValueToMinMax
        {
            get => (bool)GetValue(ClipValueToMinMaxProperty);
            set => SetValue(ClipValueToMinMaxProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected Spinner Spinner { get; private set; }

        private T MinBound => Minimum ?? T.MinValue;

        private T MaxBound => Maximum ?? T.MaxValue;

        public override void OnApplyTemplate()
        {
            if (textBox != null)
            {
                textBox.TextChanged -= TextBox_TextChanged;
                textBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus;
            }
            if (Spinner != null)
                Spinner.Spin -= Spinner_Spin;
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as TextBox;
            Spinner = GetTemplateChild("PART_Spinner") as Spinner;
            if (textBox != null)
            {
                textBox.TextChanged += TextBox_TextChanged;
                textBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;
            }
            if (Spinner != null)
                Spinner.Spin += Spinner_Spin;
            RefreshText();
            SetValidSpinDirection();
        }

        protected virtual string ConvertValueToText()
        {
            return Value?.ToString(FormatString, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        /// <summary>
        /// Null when the text gives no number.
        /// </summary>
        protected virtual T? ConvertTextToValue(string text)
        {
            T value;
            if (text != null && T.TryParse(text.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value))
                return value;
            return null;
        }

        protected virtual T IncrementValue(T value, T increment)
        {
            return value + increment;
        }

        protected virtual T DecrementValue(T value, T increment)
        {
            return value - increment;
        }

        /// <summary>
        /// Steps Value once in e.Direction; an empty box takes 0 brought into range instead.
        /// </summary>
        protected virtual void OnSpin(SpinEventArgs e)
        {
            if (Value == null)
            {
                Value = T.Clamp(T.Zero, MinBound, MaxBound);
                return;
            }
            T step = Increment ?? T.One;
            SetValueFromUser(e.Direction == SpinDirection.Increase ? IncrementValue(Value.Value, step) : DecrementValue(Value.Value, step));
        }

        /// <summary>
        /// A direction is valid while Value has room that way before Minimum or Maximum.
        /// </summary>
        protected virtual void SetValidSpinDirection()
        {
            ValidSpinDirections validDirections = ValidSpinDirections.None;
            if (Value == null || Value.Value < MaxBound)
                validDirections |= ValidSpinDirections.Increase;
            if (Value == null || Value.Value > MinBound)
                validDirections |= ValidSpinDirections.Decrease;
            if (Spinner != null)
                Spinner.ValidSpinDirection = validDirections;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus() on the control itself goes on to its text box.
            if (textBox != null && ReferenceEquals(e.NewFocus, this))
            {
                textBox.Focus();
                textBox.SelectAll();
                e.Handled = true;
            }
        }

        private void Spinner_Spin(object sender, SpinEventArgs e)
        {
            OnSpin(e);
        }

        private void SetValueFromUser(T value)
        {
            if (value < MinBound || value > MaxBound)
            {
                if (!ClipValueToMinMax)
                    return;
                value = value < MinBound ? MinBound : MaxBound;
            }
            Value = value;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (settingText)
                return;
            T? value = ConvertTextToValue(textBox.Text);
            if (value == null)
                return;
            // The text stays as typed; it is rewritten when the text box loses focus.
            typing = true;
            try
            {
                SetValueFromUser(value.Value);
            }
            finally
            {
                typing = false;
            }
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RefreshText();
        }

        private void RefreshText()
        {
            if (textBox == null)
                return;
            settingText = true;
            try
            {
                textBox.Text = ConvertValueToText();
            }
            finally
            {
                settingText = false;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown<T> upDown = (NumericUpDown<T>)d;
            if (!upDown.typing)
                upDown.RefreshText();
            upDown.SetValidSpinDirection();
            upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown<T>)d).SetValidSpinDirection();
        }
    }
}
