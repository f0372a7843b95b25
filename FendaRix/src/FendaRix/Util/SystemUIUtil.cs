/*
 * Reads screen metrics for WPF windows. GetScreenScale divides the physical vertical pixel count
 * from GDI by WPF's primary-screen height in device-independent units. GetScreenActualSize returns
 * that unscaled WPF size. GetScreenSizeInfo returns the working area of the monitor holding a
 * window. The methods keep no state.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Drawing;
using ACME.UIBase;
using Size = System.Windows.Size;

namespace FendaRix.Util
{
    public class SystemUIUtil
    {
        public const int DESKTOPVERTRES = 117;
        public const int DESKTOPHORZRES = 118;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nDeviceCaps);
        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
        [DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();


        public static float GetScreenScale()
        {
            IntPtr hdc = GetDC(IntPtr.Zero);  //使用GetDC函数获得屏幕设备环境句柄
            int verticalPixels = GetDeviceCaps(hdc, DESKTOPVERTRES);  //获得纵向实际像素数
            ReleaseDC(IntPtr.Zero, hdc);//释放设备环境句柄
            // The ratio is the display scale factor: 1080 physical rows over 720 units gives 1.5.
            return (float)verticalPixels / (float)SystemParameters.PrimaryScreenHeight;
        }

        public static Size GetScreenActualSize()
        {
            return new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
        }

        /// <summary>
        /// 获取屏幕工作区大小
        /// </summary>
        public static Size GetScreenSizeInfo(Window window)
        {
            var source = (HwndSource)PresentationSource.FromVisual(window);
            if (source == null)
            {
                // A window with no presentation source, such as one not yet shown, yields 0 by 0.
                return new Size(0, 0);
            }
            var handle = source.Handle;
            // The working area comes from WinForms Screen, so it excludes the taskbar and is not
            // in WPF units.
            var workingArea = Screen.FromHandle(handle).WorkingArea;
            return new Size(workingArea.Width, workingArea.Height);
        }
    }
}
