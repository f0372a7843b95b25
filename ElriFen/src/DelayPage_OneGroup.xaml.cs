/*
 * Builds the delay-sync page, which splits the device's output channels into groups of 18 and
 * arranges each group in two lists: even-indexed channels on the left, odd-indexed on the right.
 * It also builds a list of choices for the delay groups and binds the car-position views to a new
 * CarChannelViewModel. InitShow must run before any handler, because it fills DelayVM, Vm and the
 * two channel lists that the handlers read. Each group button in a channel row links that channel
 * to a sync-delay group, or unlinks it. Selecting a channel, either from a list or through
 * SelectChannelCommand, marks it active and flags every other channel in the same linking group as
 * affected.
 */
using ACME.Base;
using ACME.Data;
using ACME.Interface;
using ACME.Language;
using ACME.UIBase;
using ACME.ViewModel;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ACME
{
    /// <summary>
    /// DelayPage_OneGroup.xaml 的互動邏輯
    /// </summary>
    public partial class DelayPage_OneGroup : DelaySync
    {
        public DelayPage_OneGroup()
        {
            InitializeComponent();
            // Routes SelectChannelCommand, raised from anywhere inside this page, to
            // SelectChannel.
            this.CommandBindings.Add(new CommandBinding(SelectChannelCommand, SelectChannel));
        }

        MainWindowBase mainWindow;
        public static RoutedUICommand SelectChannelCommand { get; } = new RoutedUICommand("Select Channel", "SelectChannelCommand", typeof(DelayPage));
        public DelaySyncVM DelayVM;
        /// <summary>
        /// Looks up the main window only on first use and caches the result; it stays null if the
        /// window is not a MainWindowBase.
        /// </summary>
        MainWindowBase MainWin { get => mainWindow ??= Application.Current.MainWindow as MainWindowBase; }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);

            Vm = ctx.TopViewModel as MainViewModel;
            Controller = ctx.Controller;

            if (DelayVM == null)
            {
                // The view model is taken from resources only on the first call. Later calls reuse
                // it, which is why Group is cleared and rebuilt below.
                DelayVM = this.FindResource(Keywords.DelaySyncVM) as DelaySyncVM;
            }
            this.DataContext = DelayVM;

            int ch_cnt = (int)ctx.ActiveDeviceData.DataDescription.GainOutCount;
            // Ceiling division, so a remainder still gets its own group. Example: 20 channels
            // gives (20 + 17) / 18 = 2 groups, and 4 channels gives 1 group rather than 4 / 18 =
            // 0.
            int grp_cnt = (ch_cnt + 18 - 1) / 18; //避免4/5=0;
            string delaySyncChName = ctx.FindResource("DelaySyncName").ToString();
            DelayVM.Group.Clear();
            for (int i = 0; i < grp_cnt; i++)
            {
                DisplayChannelGroup tGrp = new DisplayChannelGroup
                {
                    Index = i,
                    DisplayName = string.Format("{0} {1}", delaySyncChName, i + 1)
                };
                // Walks only this group's slice of channels, capped at the channel count. With 20
                // channels, group 0 takes 0..17 (9 left, 9 right) and group 1 takes 18 and 19 (one
                // each).
                for (int j = i * 18; (j < ch_cnt) && (j < ((i + 1) * 18)); j++)
                {
                    if (j % 2 == 0)
                    {
                        tGrp.LeftChannels.Add(ctx.ActiveDeviceData.OutputChannelDatas[j]);
                    }
                    else
                    {
                        tGrp.RightChannels.Add(ctx.ActiveDeviceData.OutputChannelDatas[j]);
                    }
                }
                DelayVM.Group.Add(tGrp);
            }

            int curUsableGrpCnt = Vm.SyncDelayGroupVM.GroupCount;
            // The list is rebuilt only when the usable group count has changed. Example: a
            // GroupCount of 4 expects 5 entries, the Empty entry followed by "1" to "4".
            if (curUsableGrpCnt + 1 != DelayVM.DelayGroupList.Count)//多一項是"None""
            {
                DelayVM.DelayGroupList.Clear();
                DelayVM.DelayGroupList.Add(new DelayGroupDisplay()
                {
                    DisplayText = Keywords.Empty
                    , HighLightColor = Colors.Transparent
                });
                for (int i = 1; i <= curUsableGrpCnt; i++)
                {
                    DelayVM.DelayGroupList.Add(new DelayGroupDisplay()
                    {
                        DisplayText = i.ToString()
                        , HighLightColor = (Color)this.FindResource("MarkColor" + i.ToString())
                    });
                }
            }

            CarChannelViewModel carChannelViewModel = new CarChannelViewModel((ctx.TopViewModel as MainViewModel).CurrentOVM);
            carChannelViewModel.Refresh(ctx.ActiveDeviceData);

            CarChannelView.DataContext = null;
            CarChannelView.DataContext = carChannelViewModel;
            FLView.DataContext = carChannelViewModel.FL;
            FRView.DataContext = carChannelViewModel.FR;
            RLView.DataContext = carChannelViewModel.RL;
            RRView.DataContext = carChannelViewModel.RR;
            SFLView.DataContext = carChannelViewModel.FLSur;
            SFRView.DataContext = carChannelViewModel.FRSur;
            SRLView.DataContext = carChannelViewModel.RLSur;
            SRRView.DataContext = carChannelViewModel.RRSur;
            MIDView.DataContext = carChannelViewModel.MID;
            RMIDView.DataContext = carChannelViewModel.RMID;
            STARFLView.DataContext = carChannelViewModel.STARFL;
            STARFRView.DataContext = carChannelViewModel.STARFR;
            STARCLView.DataContext = carChannelViewModel.STARCL;
            STARCRView.DataContext = carChannelViewModel.STARCR;
            STARRLView.DataContext = carChannelViewModel.STARRL;
            STARRRView.DataContext = carChannelViewModel.STARRR;
            BLView.DataContext = carChannelViewModel.BL;
            BRView.DataContext = carChannelViewModel.BR;
            BASEView.DataContext = carChannelViewModel.BASE;

            // Only group 0's channels are shown. This expects at least one output channel so that
            // Group has an entry.
            channelListLeft.ItemsSource = DelayVM.Group[0].LeftChannels;
            channelListRight.ItemsSource = DelayVM.Group[0].RightChannels;
        }

        private void BtnGroup_Click(object sender, RoutedEventArgs e)
        {
            // 指定選擇的通道至新的Group
            Button tBtn = sender as Button;
            if (tBtn != null)
            {
                // Climbs two ListBoxItem levels. The button sits in an inner item, and the outer
                // item's DataContext is expected to be the channel.
                ListBoxItem target = ControlUtil.FindParent<ListBoxItem>(tBtn);
                if (target != null)
                {
                    target = ControlUtil.FindParent<ListBoxItem>(target);
                }
                if (target != null)
                {
                    var output = target.DataContext as IOutputChannelData;
                    if (output != null)
                    {
                        string groupTextToSet = tBtn.Content.ToString();
                        // Choosing the Empty entry, or the group the channel is already linked to,
                        // sends an empty string and unlinks the channel. Example: a channel linked
                        // to "2" whose "2" button is clicked ends up in no group.
                        if (groupTextToSet.ToUpper() == Keywords.Empty)
                        {
                            groupTextToSet = "";
                        }
                        else if (groupTextToSet == (output as OutputChannelData)?.DelayLinkStatus.LinkingGroup)
                        {
                            groupTextToSet = "";
                        }
                        Vm.SyncDelayGroupVM.SetChToGroup(output.OutputChannelNo, groupTextToSet);
                    }
                }
            }
        }
        private void ClearGroup_Click(object sender, RoutedEventArgs e)
        {
            // Takes its channel count from Controller.DeviceData instead of the context passed to
            // InitShow, and unlinks each channel number from 0 up to that count.
            int chCount = (int)Controller.DeviceData.DataDescription.GainOutCount;
            for (uint i = 0; i < chCount; i++)
            {
                Vm.SyncDelayGroupVM.SetChToGroup(i, "");
            }
        }

        private void channelList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object objSource = (sender as ListBox).SelectedItem;
            var target = objSource as OutputChannelData;

            if (target != null)
            {
                var device = context.ActiveDeviceData;
                target.DelayLinkStatus.Active = true;
                target.DelayLinkStatus.Affected = false;
                // Every other output channel is made inactive. It is flagged as affected only when
                // the selected channel has a non-empty linking group and this channel has the same
                // one. An ungrouped selection therefore flags nothing.
                foreach (var other in device.OutputChannelDatas.Where(x => x.OutputChannelNo != target.OutputChannelNo))
                {
                    OutputChannelData t = other as OutputChannelData;
                    t.DelayLinkStatus.Active = false;
                    if (!StringUtil.IsNullOrEmpty(target.DelayLinkStatus.LinkingGroup) && t.DelayLinkStatus.LinkingGroup == target.DelayLinkStatus.LinkingGroup)
                    {
                        t.DelayLinkStatus.Affected = true;
                    }
                    else
                    {
                        t.DelayLinkStatus.Affected = false;
                    }
                }

            }
        }
        
        private void SelectChannel(object sender, ExecutedRoutedEventArgs e)
        {
            IOutputChannelData ci = e.Parameter as IOutputChannelData;
            if (ci != null)
            {
                var lefts = channelListLeft.ItemsSource as List<IOutputChannelData>;
                var rights = channelListRight.ItemsSource as List<IOutputChannelData>;

                // When the channel is in one of the shown lists, it is selected there and the
                // other list is cleared. The ListBox's SelectionChanged then runs
                // channelList_SelectionChanged, which does the highlighting.
                if (lefts.Contains(ci))
                {
                    channelListLeft.SelectedItem = ci;
                    channelListRight.SelectedItem = null;
                    return;
                }
                else if (rights.Contains(ci))
                {
                    channelListRight.SelectedItem = ci;
                    channelListLeft.SelectedItem = null;
                    return;
                }

                ////Not exist List 
                channelListLeft.SelectedItem = null;
                channelListRight.SelectedItem = null;

                var target = ci as OutputChannelData;

                if (target != null)
                {
                    var device = context.ActiveDeviceData;
                    target.DelayLinkStatus.Active = true;
                    target.DelayLinkStatus.Affected = false;
                    foreach (var other in device.OutputChannelDatas.Where(x => x.OutputChannelNo != target.OutputChannelNo))
                    {
                        OutputChannelData t = other as OutputChannelData;
                        t.DelayLinkStatus.Active = false;
                        if (!StringUtil.IsNullOrEmpty(target.DelayLinkStatus.LinkingGroup) && t.DelayLinkStatus.LinkingGroup == target.DelayLinkStatus.LinkingGroup)
                        {
                            t.DelayLinkStatus.Affected = true;
                        }
                        else
                        {
                            t.DelayLinkStatus.Affected = false;
                        }
                    }

                }
            }

        }
    }
}
