/*
 * Shows an about view whose txtCust element becomes visible once Png_RightMouseClick has run three
 * times.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// AboutView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutViewSimple : AboutViewBase
    {
        public AboutViewSimple()
        {
            InitializeComponent();
        }

        int mClickCount = 0;
        private void Png_RightMouseClick(object sender, MouseButtonEventArgs e)
        {
            mClickCount++;
            // The count is never reset, so clicks after the third just set Visible again.
            if(mClickCount>=3)
            {
                this.txtCust.Visibility = Visibility.Visible;
            }
        }
    }
}
