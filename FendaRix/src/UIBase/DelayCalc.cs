/*
 * Dialog that shows a DelayCalcViewModel for the active device, keeping it across openings when
 * its size still fits. Calc computes in inches or centimetres. Save copies each computed delay
 * into the controller's output channel data, then closes.
 */
using ACME.Interface;
using ACME.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace ACME.UIBase
{
    public class DelayCalc : DialogViewBase
    {
        public DelayCalcViewModel Vm { get; set; }



        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);

            // The view model is rebuilt when missing, empty, or sized for a different gain output
            // count than the active device reports.
            if (Vm == null || Vm.Count == 0 || Vm.Count != ctx.ActiveDevice.DeviceDescription.GainOutCount)

                Vm = new DelayCalcViewModel( ctx.ActiveDevice.DeviceDescription );

            // Clearing DataContext first makes the bindings reload even when the same Vm instance
            // is set again.
            this.DataContext = null;
            this.DataContext = Vm;
        }


        protected void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        protected void Save_Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.controller != null)
            {
                foreach ( var channel in this.controller.DeviceData.OutputChannelDatas)
                {
                    // OutputChannelNo is the index into DelayOfChannel, so every output channel
                    // needs an entry there.
                    channel.Delay = Vm.DelayOfChannel[ ( int ) channel.OutputChannelNo ].Delay;
                }
            }

            CloseMe();
        }

        protected void Calc_Button_Click(object sender, RoutedEventArgs e)
        {
            string unit = Vm.DelayUnit;

            switch ( unit )
            {
            case "inch":
                Vm.Calc( "inch" );
                break;
            default:
                Vm.Calc( "cm" );
                break;
            }
        }
    }
}
