using System.Windows.Controls;

namespace ACME
{
    /// <summary>
    /// The busy indicator of the splash window.
    /// </summary>
    public partial class LoadingView : UserControl
    {
        public LoadingView()
        {
            InitializeComponent();
        }
    }
}
