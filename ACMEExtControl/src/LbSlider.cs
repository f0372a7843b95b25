using System.Windows.Controls;

namespace ACME.ExtControl
{
    /// <summary>
    /// The slider of the volume and gain rows (MainWindow.xaml, OEMMainWindow_SME.xaml). It is a
    /// plain Slider with the Slider's own look; MainWindowBase tells it apart by its type when a
    /// click lands on it.
    /// </summary>
    public class LbSlider : Slider
    {
    }
}
