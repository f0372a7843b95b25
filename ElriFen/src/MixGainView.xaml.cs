/*
 * Highlights a row and column of a mixing gain grid while the pointer is over a cell. The
 * MouseEnterGainCell handler reads the cell's input and output channel numbers into currIn and
 * currOut. It then flags the gains and labels that share either number. MouseLeave_Settings clears
 * every flag. The overridden properties hand the named XAML lists and button to the base class.
 */
using ACME.Resources;
using ACME.UIBase;
using ACME.ViewModel;
using ElriFen;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ACME
{
    /// <summary>
    /// MixGainView.xaml 的交互逻辑
    /// </summary>
    public partial class MixGainView : MixGainViewBase
    {
        public override ListBox ChannelNoList => this.chNoList;
        public override ListBox ChannelLabelList => this.InputLabelList;
        public override ListBox ChannelGainList => this.GainInOutSetting;
        public override Button InputSettingButton => this.SetInputFactors;

        /// <summary>
        /// The last hovered channels; they keep their values after the pointer leaves.
        /// </summary>
        public uint currIn { get; set; }
        public uint currOut { get; set; }


        public MixGainView()
        {
            InitializeComponent();

            // Falls back to the context of the running App; Application.Current must be an App
            // here.
            if (context == null)
            {
                var app = System.Windows.Application.Current as App;
                this.context = app.context;
            }
        }

        private void MouseEnterGainCell(object sender, MouseEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe != null)
            {
                // If the element's DataContext is not a MixGainViewModel, the previous currIn and
                // currOut are used for highlighting.
                var param = fe.DataContext as MixGainViewModel;
                if (param != null)
                {
                    this.currIn = param.InputChannelNo;
                    this.currOut = param.OutputChannelNo;
                }

                foreach (var gain in this.InoutGainsCollection)
                {
                    // Hovering input 2, output 5 lights every gain with input 2 or output 5,
                    // forming a cross.
                    if (this.currIn == gain.InputChannelNo || this.currOut == gain.OutputChannelNo)
                    {
                        gain.HighLight = true;
                    }
                    else
                    {
                        gain.HighLight = false;
                    }
                }
                foreach (var lb in this.InputLabelCollection)
                {
                    lb.HighLight = lb.InputChannelNo == this.currIn;
                }
                foreach (var lb in this.OutputLabelCollection)
                {
                    lb.HighLight = lb.OutputChannelNo == this.currOut;
                }
            }

        }

        private void MouseLeave_Settings(object sender, MouseEventArgs e)
        {
            // Resets all flags but leaves currIn and currOut unchanged.
            foreach (var gain in this.InoutGainsCollection)
            {
                gain.HighLight = false;
            }
            foreach (var label in this.InputLabelCollection)
            {
                label.HighLight = false;
            }
            foreach (var label in this.OutputLabelCollection)
            {
                label.HighLight = false;
            }
        }

    }
}
