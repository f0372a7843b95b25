/*
 * Shows a device's output channels in two lists and lets a channel join or leave a delay-sync
 * group by clicking a group button. InitShow must run first: it binds the active device data,
 * takes the main view model into Vm, and fills the group name list. Each click resolves the
 * channel from the button's row and calls SyncDelayGroupVM.SetChToGroup with a group name, or with
 * an empty string for none.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using ACME.Interface;
using ACME.Language;
using ACME.ViewModel;
using ACME.UIBase;

namespace ACME
{
	/// <summary>
	/// Interaction logic for DelaySyncView.xaml
	/// </summary>
	public partial class DelaySyncView : DelaySync
	{
		public DelaySyncView()
		{
			this.InitializeComponent();
		}

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            // Clearing first makes the bindings refresh even when the same device object is set
            // again.
            this.DataContext = null;
            this.DataContext = ctx.ActiveDeviceData;
            Controller = ctx.Controller;  

            // Split by channel number parity, e.g. 0, 2, 4 on the left and 1, 3, 5 on the right.
            // ToList takes a snapshot, so later channel changes need another InitShow.
            channelListLeft.ItemsSource = ctx.ActiveDeviceData.OutputChannelDatas.Where(ch => ch.OutputChannelNo % 2 == 0).ToList();
            channelListRight.ItemsSource = ctx.ActiveDeviceData.OutputChannelDatas.Where(ch => ch.OutputChannelNo % 2 == 1).ToList();

            Vm = ctx.TopViewModel as MainViewModel;
            // The list holds "1" to count and then "None", e.g. GroupCount 3 gives "1", "2", "3",
            // "None".
            uint count = (uint)Vm.SyncDelayGroupVM.GroupCount;
            if (count != Vm.DelayGroupList.Count)
            {
                Vm.DelayGroupList.Clear();
                for (int i = 1; i <= count; i++)
                {
                    Vm.DelayGroupList.Add(i.ToString());
                }
                Vm.DelayGroupList.Add("None");
            }
        }
		
		private void Button_Click(object sender, RoutedEventArgs e)
		{
            Button button = sender as Button;
            if (button != null)
            {
                // The second search reaches the outer ListBoxItem, whose DataContext should be the
                // channel; with only one level, item becomes null and the click is ignored.
                ListBoxItem item = UIBase.ControlUtil.FindParent<ListBoxItem>(button);
                if (item != null)
                    item = UIBase.ControlUtil.FindParent<ListBoxItem>(item);
                if (item != null)
                {
                    IOutputChannelData channel = item.DataContext as IOutputChannelData;
                    if (channel != null)
                    {
                        string group = button.Content.ToString();
                        // The Keywords.Empty button, or the group the channel already links to,
                        // clears the group, so a second click on the same group turns it off; only
                        // the button text is upper-cased.
                        if (group.ToUpper() == Keywords.Empty)
                            group = "";
                        else   
                        if (group == (channel as ACME.Data.OutputChannelData)?.DelayLinkStatus.LinkingGroup)
                            group = "";

                        Vm.SyncDelayGroupVM.SetChToGroup(channel.OutputChannelNo, group);
                    }
                }
            }
        }

        private void btnClearGroup_Click(object sender, RoutedEventArgs e)
		{
            // Channels are numbered 0 to OutCount-1 here, e.g. OutCount 8 clears channels 0 to 7.
            for (uint i = 0; i < (this.DataContext as IDeviceData).OutCount; i++)
                Vm.SyncDelayGroupVM.SetChToGroup(i, "");
        }
    }
}
