/*
 * Code-behind for the about view; the right-click handler counts calls and reveals the txtCust
 * element on the third.
 */
using System.Windows;
using System.Windows.Input;
using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// AboutView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutView : AboutViewBase
    {
        private int clickCount = 0;

        public AboutView()
        {
            InitializeComponent();
        }

        private void Png_RightMouseClick(object sender, MouseButtonEventArgs e)
        {
            clickCount++;
            // clickCount is never reset, so txtCust stays visible from the third click on.
            if (clickCount >= 3)
            {
                txtCust.Visibility = Visibility.Visible;
            }
        }
    }
}
