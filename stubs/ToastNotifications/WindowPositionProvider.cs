// Stand-in for the ToastNotifications library, written from the project's caller
// (ACMESimpleContext680): where the toasts stand.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ToastNotifications.Position
{
    public enum Corner
    {
        TopLeft
    }

    /// <summary>
    /// Toasts stack downwards from the parent window's top left corner, moved in by the offsets;
    /// without a shown parent window, from the top left of the work area.
    /// </summary>
    public class WindowPositionProvider
    {
        private const double Gap = 4;

        private readonly double offsetX;
        private readonly double offsetY;

        public WindowPositionProvider(Window parentWindow, Corner corner, double offsetX, double offsetY)
        {
            ParentWindow = parentWindow;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        internal Window ParentWindow { get; private set; }

        internal void Arrange(IList<Window> toasts)
        {
            Point origin = SystemParameters.WorkArea.TopLeft;
            PresentationSource source = ParentWindow != null && ParentWindow.IsVisible ? PresentationSource.FromVisual(ParentWindow) : null;
            if (source != null)
            {
                // PointToScreen gives device pixels; window positions are in device-independent units.
                Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
                origin = fromDevice.Transform(ParentWindow.PointToScreen(new Point(0, 0)));
            }
            double top = origin.Y + offsetY;
            foreach (Window toast in toasts)
            {
                toast.Left = origin.X + offsetX;
                toast.Top = top;
                top += toast.ActualHeight + Gap;
            }
        }
    }
}
