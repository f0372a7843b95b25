using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// The panel ShowLoading shows while the program works; its Text is the message under the bar.
    /// </summary>
    public partial class WaitingView : DialogViewBase
    {
        public WaitingView()
        {
            InitializeComponent();
        }
    }
}
