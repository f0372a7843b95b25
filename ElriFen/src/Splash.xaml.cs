/*
 * Shows a splash window with a startup message. The text is stored before InitializeComponent, and
 * the window binds to itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PropertyChanged;
namespace ACME
{
    // CenterText notifies, so the text App sets while starting up shows.
    [AddINotifyPropertyChangedInterface]
    public partial class Splash
    {
        public string CenterText { get; set; }

        public Splash(string centerText)
        {
            CenterText = centerText;
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
