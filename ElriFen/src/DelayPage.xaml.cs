/*
 * Drives a page for output-channel delay and its delay-sync groups. InitShow takes the view models
 * and controller from the context, splits the device's output channels into tabs of twelve, builds
 * the list of group choices and binds the speaker-position views. Tab changes swap which channels
 * the left and right lists show. Group buttons and the clear button write channel-to-group
 * assignments through SyncDelayGroupVM. Choosing a channel in a list or through
 * SelectChannelCommand marks it active and flags the other channels in its linking group. InitShow
 * has to run first, because the handlers read DelayVM, Vm and Controller, which it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ACME.Data;
using ACME.Base;
using ACME.UIBase;
using ACME.Interface;
using ACME.Language;
using ACME.ViewModel;

namespace ACME
{
    /// <summary>
    /// DelayPage.xaml 的交互逻辑
    /// </summary>
    public partial class DelayPage : DelaySync
    {
        #region 成员变量 
        /// <summary>
        /// 当前主窗体
        /// </summary>        
        MainWindowBase mainWindow = null;
        /// <summary>
        /// 选择输出通道的路由指令
        /// </summary>
        static readonly RoutedUICommand selectChannel = new RoutedUICommand("SelectOutputChanelPage", "SelectChannelCommand", typeof(DelayPage));
        /// <summary>
        /// 选择输出通道的路由指令
        /// </summary>
        public static RoutedUICommand SelectChannelCommand
        {
            // Gives XAML and other code access to the static command instance that the constructor
            // binds on this page.
            get
            {
                return selectChannel;
            }
        }

        /// <summary>
        /// 当前主窗体
        /// </summary>
        private MainWindowBase MainWindow
        {
            get
            {
                // The cast gives null when the main window is not a MainWindowBase; the lookup
                // then runs again on the next access.
                if (mainWindow == null)
                {
                    var app = Application.Current;
                    mainWindow = app.MainWindow as MainWindowBase;
                }
                return mainWindow;
            }
        }

        /// <summary>
        /// 视图模型对象
        /// </summary>
        public DelaySyncVM DelayVM;

        #endregion

        #region 方法
        /// <summary>  
        /// 
        ///         构造函数
        ///        </summary>  
        public DelayPage()
        {
            InitializeComponent();
            // When SelectChannelCommand is executed from this page or a child element, it routes
            // to OnSelectChannelPage.
            this.CommandBindings.Add(new CommandBinding(SelectChannelCommand, OnSelectChannelPage));
        }

        /// <summary>
        /// 初始化显示,获取必要的参数
        /// </summary> 
        /// <param name="ctx"></param>
		public override void InitShow(ACME.Interface.IContext ctx)
        {
            base.InitShow(ctx);
            //获取主视图模型
            this.Vm = ctx.TopViewModel as MainViewModel;
            //保存控制器指针
            this.Controller = ctx.Controller;

            //用绑定视图模型到本页面,由于画面需要访问很多驱动参数,因此直接访问主视图模型		            
            if (DelayVM == null)
            {
                // The resource is looked up only once, so later InitShow calls refill the same
                // view-model instance.
                DelayVM = this.FindResource(Keywords.DelaySyncVM) as DelaySyncVM;
            }
            this.DataContext = DelayVM;

            int outputChCount = (int)ctx.ActiveDeviceData.DataDescription.GainOutCount;
            // Rounds up to whole tabs of twelve channels; for example, 20 outputs give (20 + 11) /
            // 12 = 2 tabs.
            int groupCount = (outputChCount + 12 - 1) / 12;
            
            var langChanel = context.FindResource(Keywords.OutputChanel).ToString();

            // Tabs are cleared before the groups. If removing the selected tab raises
            // SelectionChanged, the handler then still indexes the previous group list.
            outputGroupTab.Items.Clear();            
            DelayVM.Group.Clear();

            for (int i = 0; i < groupCount; i++)
            {
                var dispGroup = new DisplayChannelGroup
                {
                    Index = i,
                    DisplayName = $"{langChanel}{i + 1}"
                };
                // Takes this tab's slice of channels, stopping at the last output; with 20
                // outputs, tab 1 covers channels 12 to 19.
                for (int col = i * 12; col < outputChCount && col < (i + 1) * 12; col++)
                {
                    // Even channel indices go to the left list and odd ones to the right, so
                    // channels 12, 14, 16 and 18 land on the left.
                    if (col % 2 == 0)
                    {
                        dispGroup.LeftChannels.Add(ctx.ActiveDeviceData.OutputChannelDatas[col]);
                    }
                    else
                    {
                        dispGroup.RightChannels.Add(ctx.ActiveDeviceData.OutputChannelDatas[col]);
                    }
                }

                DelayVM.Group.Add(dispGroup);
                outputGroupTab.Items.Add(new TabItem() { Header = dispGroup.DisplayName });
            }

            int groupCount4Sync = Vm.SyncDelayGroupVM.GroupCount;

            // The group choices are capped at eight, whatever count the sync view model reports.
            if (groupCount4Sync > 8)
            {
                groupCount4Sync = 8;
            }

            // The list holds one extra leading empty entry, so it is rebuilt only when its size
            // differs from the capped count plus one.
            if (groupCount4Sync + 1 != DelayVM.DelayGroupList.Count)
            {
                DelayVM.DelayGroupList.Clear();
                DelayVM.DelayGroupList.Add(new DelayGroupDisplay()
                {
                    DisplayText = Keywords.Empty,
                    HighLightColor = Colors.Transparent
                });
                for (int i = 1; i <= groupCount4Sync; i++)
                {
                    DelayVM.DelayGroupList.Add(new DelayGroupDisplay()
                    {
                        DisplayText = i.ToString(),
                        HighLightColor = (Color)this.FindResource(Keywords.GroupColorKey + i.ToString())
                    });
                }
            }

            outputGroupTab.SelectedIndex = 0;
            {
                // Builds a fresh position view model from the current view model of the main view
                // model and fills it from the active device's data.
                CarChannelViewModel ch = new CarChannelViewModel((ctx.TopViewModel as MainViewModel).CurrentOVM);

                ch.Refresh(ctx.ActiveDeviceData);

                // The old context is cleared before the new one is set, so the view detaches from
                // the previous model first.
                CarChannelView.DataContext = null;
                CarChannelView.DataContext = ch;

                // Each speaker-position view gets its own channel object from the same position
                // view model.
                this.FLView.DataContext = ch.FL;
                this.FRView.DataContext = ch.FR;
                this.RLView.DataContext = ch.RL;
                this.RRView.DataContext = ch.RR;
                this.SFLView.DataContext = ch.FLSur;
                this.SFRView.DataContext = ch.FRSur;
                this.SRLView.DataContext = ch.RLSur;
                this.SRRView.DataContext = ch.RRSur;
                this.MIDView.DataContext = ch.MID;
                this.RMIDView.DataContext = ch.RMID;
                this.STARFLView.DataContext = ch.STARFL;
                this.STARFRView.DataContext = ch.STARFR;
                this.STARCLView.DataContext = ch.STARCL;
                this.STARCRView.DataContext = ch.STARCR;
                this.STARRLView.DataContext = ch.STARRL;
                this.STARRRView.DataContext = ch.STARRR;
                this.BLView.DataContext = ch.BL;
                this.BRView.DataContext = ch.BR;
                this.BASEView.DataContext = ch.BASE;
            }
        }
        
        /// <summary>
        /// 输出通道切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void outputGroupTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = outputGroupTab.SelectedIndex;
            if (index < 0)
            {
                // A negative index, meaning no tab is selected, falls back to the first group.
                // This needs at least one group to exist.
                index = 0;
            }
            channelListLeft.ItemsSource = DelayVM.Group[index].LeftChannels;
            channelListRight.ItemsSource = DelayVM.Group[index].RightChannels;
        }



        /// <summary>
        /// 设置为选中通道组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                // The button sits inside a nested list, so a second ancestor search reaches the
                // outer list item, whose data context is the channel.
                var item = ControlUtil.FindParent<System.Windows.Controls.ListBoxItem>(btn, null);
                if (item != null)
                {
                    item = ControlUtil.FindParent<System.Windows.Controls.ListBoxItem>(item, null);
                }
                if (item != null)
                {
                    var ch = item.DataContext as IOutputChannelData;
                    if (ch != null)
                    {
                        var groupName = btn.Content.ToString();
                        // The empty entry, compared in upper case, removes the channel from any
                        // group.
                        if (groupName.ToUpper() == Keywords.Empty)
                        {
                            groupName = "";
                        }
                        else if (groupName == (ch as OutputChannelData)?.DelayLinkStatus.LinkingGroup)
                        {
                            groupName = "";
                        }
                        Vm.SyncDelayGroupVM.SetChToGroup(ch.OutputChannelNo, groupName);
                    }
                }

            }

        }

        /// <summary>
        /// 清除所有组标识
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClearGroup_Click(object sender, RoutedEventArgs e)
        {
            // Reads the channel count from the controller's device data, not from the context used
            // in InitShow.
            uint chCount = this.Controller.DeviceData.DataDescription.GainOutCount;

            for (uint ch = 0; ch < chCount; ch++)
            {
                // Every output number from zero up to the count is given the empty group name,
                // which removes all assignments.
                Vm.SyncDelayGroupVM.SetChToGroup(ch, "");
            }

        }
        //点选时处理
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OutputChannelData selectedItem = (sender as ListBox).SelectedItem as OutputChannelData;
            if (selectedItem != null)
            {
                IDeviceData dev = context.ActiveDeviceData;
                // Only the chosen channel is active, and it is never flagged as affected itself.
                selectedItem.DelayLinkStatus.Active = true;
                selectedItem.DelayLinkStatus.Affected = false;
                foreach (OutputChannelData item in from other in dev.OutputChannelDatas
                                                   where other.OutputChannelNo != selectedItem.OutputChannelNo
                                                   select other)
                {
                    item.DelayLinkStatus.Active = false;
                    // Another channel is flagged only when the chosen channel has a non-empty
                    // group and the two groups match. For example, if channel 3 is in group "2",
                    // channels 5 and 7 in group "2" become affected and all the rest are cleared.
                    if (!selectedItem.DelayLinkStatus.LinkingGroup.IsNullOrEmpty() &&
                        item.DelayLinkStatus.LinkingGroup == selectedItem.DelayLinkStatus.LinkingGroup)
                    {
                        item.DelayLinkStatus.Affected = true;
                    }
                    else
                    {
                        item.DelayLinkStatus.Affected = false;
                    }
                }
            }
        }
        private void OnSelectChannelPage(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be an output channel; any other parameter is ignored.
            IOutputChannelData idata = e.Parameter as IOutputChannelData;
            if (idata != null)
            {
                // Both lists are expected to have List<IOutputChannelData> sources, as set by the
                // tab-change handler.
                var leftList = channelListLeft.ItemsSource as List<IOutputChannelData>;
                var rightList = channelListRight.ItemsSource as List<IOutputChannelData>;

                // A channel shown on the current tab is selected in its own list, and the other
                // list's selection is cleared so that only one channel appears chosen.
                if (leftList.Contains(idata))
                {
                    channelListLeft.SelectedItem = idata;
                    channelListRight.SelectedItem = null;
                }
                else if (rightList.Contains(idata))
                {
                    channelListRight.SelectedItem = idata;
                    channelListLeft.SelectedItem = null;
                }
                else
                {
                    // A channel that is not on the current tab deselects both lists and gets the
                    // same active and affected marking that a list selection applies.
                    channelListLeft.SelectedItem = null;
                    channelListRight.SelectedItem = null;
                    OutputChannelData selectedItem = idata as OutputChannelData;
                    if (selectedItem != null)
                    {
                        IDeviceData dev = context.ActiveDeviceData;
                        selectedItem.DelayLinkStatus.Active = true;
                        selectedItem.DelayLinkStatus.Affected = false;
                        foreach (OutputChannelData item in from other in dev.OutputChannelDatas
                                                           where other.OutputChannelNo != selectedItem.OutputChannelNo
                                                           select other)
                        {
                            item.DelayLinkStatus.Active = false;
                            if (!selectedItem.DelayLinkStatus.LinkingGroup.IsNullOrEmpty() &&
                                item.DelayLinkStatus.LinkingGroup == selectedItem.DelayLinkStatus.LinkingGroup)
                            {
                                item.DelayLinkStatus.Affected = true;
                            }
                            else
                            {
                                item.DelayLinkStatus.Affected = false;
                            }
                        }
                    }
                }

            }

        }
        #endregion
    }
}
