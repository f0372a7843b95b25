/*
 * Shows a message window with text, a title, an optional icon and a chosen set of buttons. The
 * constructor does all the setup. It sets the owner and loads the XAML, then swaps the title and
 * text for resource values when they name a resource key. It then picks an icon from the message
 * type, shows the requested buttons and tints the button row for error messages. The Yes and No
 * handlers report the answer through DialogResult and then close the window.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ACME
{
    /// <summary>
    /// MessageBoxEx.xaml 的交互逻辑，为了减少跟Xceed的WPFToolkit的引用关系，直接将MessageBox代码复制过来。
    /// </summary>
    public partial class MessageBox : Window
    {
        public MessageBox(string text, string title = "Text.Tip", MessageBoxImage image = MessageBoxImage.Asterisk, MessageBoxButton button = MessageBoxButton.OK, Window parent = null)
        {
            this.Owner = parent;
            InitializeComponent();

            // TryFindResource searches this window, its parents and the application resources. A
            // hit replaces the key with the resource's ToString; a miss keeps the string as given,
            // so both keys and plain text work. The default title "Text.Tip" shows literally when
            // no such resource exists.
            object resource = this.TryFindResource(title);
            if (resource != null)
            {
                title = resource.ToString();
            }
            resource = this.TryFindResource(text);
            if (resource != null)
            {
                text = resource.ToString();
            }

            this.Title = title;
            this.MBText.Text = text;
            switch (image)
            {
                // MessageBoxImage.Error and Stop share Hand's value, so they land here too.
                // Likewise Information equals Asterisk and Warning equals Exclamation.
                case MessageBoxImage.Hand:
                    // The relative URI names the Xceed.Wpf.Toolkit assembly, so the icon only
                    // resolves if that assembly and its embedded image can be loaded at run time.
                    MBImage.Source = new BitmapImage(new System.Uri(string.Format("/{0};component/MessageBox/Icons/{1}", "Xceed.Wpf.Toolkit", "Error48.png"), System.UriKind.RelativeOrAbsolute));
                    break;
                case MessageBoxImage.Asterisk:
                    MBImage.Source = new BitmapImage(new System.Uri(string.Format("/{0};component/MessageBox/Icons/{1}", "Xceed.Wpf.Toolkit", "Information48.png"), System.UriKind.RelativeOrAbsolute));
                    break;
                case MessageBoxImage.Question:
                    MBImage.Source = new BitmapImage(new System.Uri(string.Format("/{0};component/MessageBox/Icons/{1}", "Xceed.Wpf.Toolkit", "Question48.png"), System.UriKind.RelativeOrAbsolute));
                    break;
                case MessageBoxImage.Exclamation:
                    MBImage.Source = new BitmapImage(new System.Uri(string.Format("/{0};component/MessageBox/Icons/{1}", "Xceed.Wpf.Toolkit", "Warning48.png"), System.UriKind.RelativeOrAbsolute));
                    break;
                // Any other image value (None) shows no icon; the buttons are still set below.
                default:
                    break;
            }
            switch (button)
            {
                case MessageBoxButton.OK:
                    PART_OkButton.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageBoxButton.OKCancel:
                    // The inner assignment yields Visible, so one statement shows both buttons.
                    this.PART_OkButton.Visibility = (this.PART_CancelButton.Visibility = System.Windows.Visibility.Visible);
                    break;
                case MessageBoxButton.YesNo:
                    this.PART_YesButton.Visibility = (this.PART_NoButton.Visibility = System.Windows.Visibility.Visible);
                    break;
                case MessageBoxButton.YesNoCancel:
                    this.PART_YesButton.Visibility = (this.PART_NoButton.Visibility = (this.PART_CancelButton.Visibility = System.Windows.Visibility.Visible));
                    break;
            }
            if (image == MessageBoxImage.Hand)
            {
                this.ButtonRegion.Background = Brushes.LightPink; // 第二块区域（按钮行）背景
            }

        }

        /// <summary>
        /// 是的按钮的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_YesButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult ends a ShowDialog call with this value. On a window opened with
            // Show it throws InvalidOperationException instead.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 否的按钮的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
