using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ACME.UIBase
{
    /// <summary>
    /// One marker of the EQ graphic: a round label (the band number, or "H" / "L" for the
    /// filters) that EQGraphic places on its canvas at the point's frequency and gain and the
    /// main window drags. Its Tag is the EQData or FilterData it stands for; without one it is
    /// hidden.
    /// </summary>
    public class EQTextBlock : TextBlock
    {
        private static readonly Brush DefaultBackground = Brushes.SkyBlue;
        private static readonly Brush ActiveBackground = Brushes.OrangeRed;
        private bool isActive, isDisable;
        private double radius;
        private Brush normalBackground;

        static EQTextBlock()
        {
            TagProperty.OverrideMetadata(typeof(EQTextBlock), new FrameworkPropertyMetadata(null, OnTagChanged));
        }

        public EQTextBlock(uint no) : this(no.ToString())
        {
        }

        public EQTextBlock(string text)
        {
            Text = text;
            TextAlignment = TextAlignment.Center;
            LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
            Radius = 7;
            Cursor = Cursors.Hand;
            Visibility = Visibility.Hidden;
            // Above the current channel's curve (z-index 4).
            Panel.SetZIndex(this, 5);
            UpdateLook();
        }

        /// <summary>
        /// Half the marker's size: EQGraphic gives it its PointRadiu, which it centres the marker
        /// on the point with.
        /// </summary>
        public double Radius
        {
            get => radius;
            set
            {
                radius = value;
                Width = Height = LineHeight = 2 * radius;
                FontSize = 1.4 * radius;
                Clip = new EllipseGeometry(new Point(radius, radius), radius, radius);
            }
        }

        /// <summary>
        /// The selected marker, drawn highlighted.
        /// </summary>
        public bool IsActive { get => isActive; set { isActive = value; UpdateLook(); } }

        /// <summary>
        /// A disabled band's marker, drawn faded.
        /// </summary>
        public bool IsDisable { get => isDisable; set { isDisable = value; UpdateLook(); } }

        public bool IsDragging { get; set; }

        /// <summary>
        /// The high-pass or low-pass marker.
        /// </summary>
        public bool IsFilter { get; set; }

        /// <summary>
        /// The fill when not active; null keeps the default.
        /// </summary>
        public Brush NormalBackground { get => normalBackground; set { normalBackground = value; UpdateLook(); } }

        private static void OnTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // EQGraphic hides a marker it unbinds and only gives its data back to the ones it shows.
            ((EQTextBlock)d).Visibility = e.NewValue == null ? Visibility.Hidden : Visibility.Visible;
        }

        private void UpdateLook()
        {
            Background = isActive ? ActiveBackground : normalBackground ?? DefaultBackground;
            Foreground = isActive ? Brushes.White : Brushes.Black;
            Opacity = isDisable ? 0.4 : 1;
        }
    }
}
