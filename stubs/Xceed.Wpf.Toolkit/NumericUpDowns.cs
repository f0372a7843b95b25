// Stand-in for the Xceed WPF Toolkit (Xceed.Wpf.Toolkit), written from the project's callers:
// the three up-downs the project uses (IntUpDown and NoiseLevelUpDown derive from
// IntegerUpDown, FloatUpDown from DoubleUpDown, ManufactureView.xaml holds ByteUpDowns).
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : NumericUpDown<int>
    {
        static IntegerUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerUpDown), new FrameworkPropertyMetadata(typeof(IntegerUpDown)));
        }
    }

    public class DoubleUpDown : NumericUpDown<double>
    {
        static DoubleUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleUpDown), new FrameworkPropertyMetadata(typeof(DoubleUpDown)));
        }
    }

    public class ByteUpDown : NumericUpDown<byte>
    {
        static ByteUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ByteUpDown), new FrameworkPropertyMetadata(typeof(ByteUpDown)));
        }
    }
}
