using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ACME.UIBase
{
    /// <summary>
    /// One of the two Q handles EQGraphic shows below the active EQ marker: a small arrow on the
    /// marker's left or right, dragged sideways to change the band's Q. Its canvas Left is the
    /// handle's centre, the place the main window measures the drag from.
    /// </summary>
    public class QHandle : FrameworkElement
    {
        private const double Size = 10;
        private HorizontalAlignment handleSide;
        private bool isDragging;

        public QHandle()
        {
            Width = Height = Size;
            Cursor = Cursors.SizeWE;
            Visibility = Visibility.Hidden;
            Panel.SetZIndex(this, 5);
        }

        /// <summary>
        /// Which side of its marker the handle sits on; the arrow points away from the marker.
        /// </summary>
        public HorizontalAlignment HandleSide { get => handleSide; set { handleSide = value; InvalidateVisual(); } }

        public bool IsDragging { get => isDragging; set { isDragging = value; InvalidateVisual(); } }

        /// <summary>
        /// The marker whose band the handle changes.
        /// </summary>
        public EQTextBlock ParentPoint { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Drawn centred on x = 0, so the handle's centre is at its canvas Left.
            double half = Size / 2, tip = HandleSide == HorizontalAlignment.Left ? -half : half;
            var arrow = new StreamGeometry();
            using (var ctx = arrow.Open())
            {
                ctx.BeginFigure(new Point(tip, half), true, true);
                ctx.LineTo(new Point(-tip, 0), true, false);
                ctx.LineTo(new Point(-tip, Size), true, false);
            }
            drawingContext.DrawGeometry(IsDragging ? Brushes.OrangeRed : Brushes.SteelBlue, new Pen(Brushes.Black, 1), arrow);
        }
    }
}
