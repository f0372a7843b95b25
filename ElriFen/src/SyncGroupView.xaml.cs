/*
 * Lets the user edit output-channel sync groups by dragging channel items between an unassigned
 * list and one list box per group, or by building the groups automatically with the pairing
 * buttons. Each drag carries an OutputChannelItem. The drop handler puts the item into its new
 * place and reports Move, and only then does the drag source remove the item from its old
 * collection. In each group's list box, the selected item stands for that group's lead channel.
 * Start_Button_Click copies these selections into MainChNo before the base class starts syncing,
 * so InitShow must already have set Vm and the start and stop delegates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ACME.UIBase;
using ACME.ViewModel;
using ACME.Base;
using ACME.Interface;
using ACME.UIBase.Controls;

namespace ACME
{
    /// <summary>
    /// SyncGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class SyncGroupView : UIBase.SyncGroupViewBase
    {
        public SyncGroupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window shows this view for the all-channel sync group, so that group is the one
        /// edited, started and stopped here.
        /// </summary>
        public override void InitShow(IContext ctx)
        {
            MainViewModel mvm = ctx.TopViewModel as MainViewModel;
            Vm = mvm.SyncGroupVM;
            // The lambda reads Vm when it is invoked rather than when it is assigned, so StartSync
            // receives whatever view model is current at start time.
            DoStartSync = () => mvm.StartSync(Vm);
            DoEndSync = mvm.StopSync;
            // Vm and both delegates are assigned before base.InitShow runs, so the base
            // initialization already sees them.
            base.InitShow(ctx);
        }

        private void textblock_MouseMove(object sender, MouseEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (tb != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DoDragDrop blocks until the drop finishes. The item leaves UnDefines only
                    // when a drop target reported Move, so a refused or cancelled drag leaves it
                    // where it was.
                    if (DragDrop.DoDragDrop(tb, tb.Tag, DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        VmLocal.UnDefines.Remove(tb.Tag as OutputChannelItem);
                    }
                }
            }
        }

        private void undefines_DragOver(object sender, DragEventArgs e)
        {
            OutputChannelItem oci = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;
            // The unassigned list accepts only items that already belong to a group; dropping an
            // unassigned item back onto it is refused.
            if (oci == null || StringUtil.IsNullOrEmpty(oci.BelongGroup))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void smplist_DragOver(object sender, DragEventArgs e)
        {
            //smplist 控件     
            ListBox li = (ListBox)sender;
            //获取拖拽控件携带的数据
            OutputChannelItem chItem = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;
            // Each group list box holds its group key in Tag. It refuses an item already in that
            // same group and accepts unassigned items or items from another group.
            if (chItem == null || (!StringUtil.IsNullOrEmpty(chItem.BelongGroup)
                && chItem.BelongGroup == li.Tag.ToString()))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void undefines_Drop(object sender, DragEventArgs e)
        {
            OutputChannelItem chItem = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;
            if (chItem != null && !StringUtil.IsNullOrEmpty(chItem.BelongGroup))
            {
                VmLocal.InsertIntoUndefine(chItem);
                // Reporting Move makes textblock_Undefine_MouseMove remove the item from the group
                // it was dragged out of.
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void textblock_Undefine_MouseMove(object sender, MouseEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (tb != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    OutputChannelItem oci = ((OutputChannelItem)tb.Tag);
                    // The source group is looked up before the drag starts, so the removal below
                    // uses the group the item came from, whatever the drop does to BelongGroup.
                    OutputChannelSyncGroup sg = VmLocal.Defines.First(item => item.Key == oci.BelongGroup);

                    ListBox target = ControlUtil.FindParent<ListBox>(sender as DependencyObject);

                    if (DragDrop.DoDragDrop(this, oci, DragDropEffects.Move)
                        == DragDropEffects.Move)
                    {
                        sg.Items.Remove(oci);
                        // If the removed item was the selected one, the first remaining item
                        // becomes selected, so the group still shows a lead channel.
                        if (target.SelectedItem == null && target.Items.Count > 0)
                        {
                            target.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            ListBox li = (ListBox)sender;
            OutputChannelItem chItem = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;
            if (chItem != null)
            {

                if (StringUtil.IsNullOrEmpty(chItem.BelongGroup) || chItem.BelongGroup != li.Tag.ToString())
                {
                    e.Effects = DragDropEffects.Move;
                    VmLocal.SetChToGroup(chItem.ChNo, li.Tag.ToString());
                    // The first item is selected when it is the only one or when nothing is
                    // selected, because Start_Button_Click reads that selection as the lead
                    // channel.
                    if (li.Items.Count == 1 || (li.SelectedItem == null && li.Items.Count > 0))
                    {
                        li.SelectedItem = li.Items[0];
                    }
                    return;
                }
            }
            e.Effects = DragDropEffects.None;
            e.Handled = true;

        }

        private void textblock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //鼠标左键抬起选择element
            if (e.ChangedButton == MouseButton.Left)
            {
                TextBlock tb = sender as TextBlock;
                if (tb != null)
                {
                    OutputChannelItem oci = ((OutputChannelItem)tb.Tag);
                    OutputChannelSyncGroup sg = VmLocal.Defines.First(item => item.Key == oci.BelongGroup);
                    ListBox target = ControlUtil.FindParent<ListBox>(sender as DependencyObject);
                    // Choosing an item on mouse-up sets it as the group's lead channel.
                    target.SelectedItem = oci;
                }
            }
        }

        private void textblock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press as handled stops it from going on to the list box, so selection
            // happens only through textblock_MouseUp and a press can begin a drag without changing
            // the selection.
            e.Handled = true;
        }


        protected void GroupPair_Button_Click(object sender, RoutedEventArgs e)
        {
            // All groups are cleared first and rebuilt from UnDefines. grs maps each pairing key
            // to the channel numbers that share it, and leadSide depends on which button raised
            // the event.
            VmLocal.ClearDefine();
            Side leadSide = (sender == L2R ? Side.LEFT : (sender == R2L ? Side.RIGHT : Side.NONE));
            IDeviceData dd = context.ActiveDeviceData;
            MainViewModel mvm = (context.TopViewModel as MainViewModel);
            Dictionary<string, List<uint>> grs = new Dictionary<string, List<uint>>();
            foreach (OutputChannelItem ocItem in VmLocal.UnDefines)
            {
                uint no = ocItem.ChNo;
                IOutputChannelData ocd = dd.OutputChannelDatas[(int)no];
                string key;
                if (mvm.SyncPairGroupVM.UseOutputTypeMatchPolicy)
                {
                    // Under the output-type policy, a channel with type 0, or whose type is
                    // neither left nor right, is never grouped.
                    if (ocd.OutputType == 0)
                    {
                        continue;
                    }
                    OutputTypeSelectVM outputType = mvm.CurrentOVM.outputTypeDefines[ocd.OutputType];
                    if (outputType.Side == Side.LEFT || outputType.Side == Side.RIGHT)
                    {
                        // Channels are grouped only when both the frequency hash and the position
                        // match, so left and right outputs of the same kind end up together.
                        key = $"{outputType.Freq.GetHashCode()}@{outputType.Pos}"; //符点音频不同，不能组成同步
                    }else
                    {
                        continue;
                    }
                }
                else
                {
                    // Without the type policy, neighbouring channel numbers pair up:
                    // OutputChannelNo 0 and 1 give key "1", while 2 and 3 give key "2".
                    key = ((ocd.OutputChannelNo / 2) + 1).ToString();//ChannelItem key , 默认设定 1,2,3,4 ,第一组 1,2  第二组 3,4...
                }
                if (!grs.ContainsKey(key))
                {
                    // Once GroupCount distinct keys exist, channels with new keys are skipped, but
                    // channels with a key already present are still added.
                    if (grs.Count >= VmLocal.GroupCount) continue;
                    grs.Add(key, new List<uint>());
                    grs[key].Add(no);
                }
                else
                {
                    grs[key].Add(no);
                }
            }
            int i = 0;

            foreach (var gi in grs)
            {
                // A key holding a single channel fills no group. Groups are filled in Defines
                // order, and i advances only when a group is used.
                if (gi.Value?.Count > 1)
                {
                    OutputChannelSyncGroup smgr = VmLocal.Defines[i];
                    foreach (uint no in gi.Value)
                    {
                        OutputChannelItem defGp = VmLocal.UnDefines.FirstOrDefault(item => item.ChNo == no);
                        if (defGp != null)
                        {
                            smgr.Items.Add(defGp);
                            defGp.BelongGroup = smgr.Key;
                            // The lead is chosen only while none is set and RelatePolicy is off.
                            // Under the type policy, a group with no channel on leadSide ends with no
                            // lead.
                            if (smgr.MainChNo == null && !VmLocal.RelatePolicy)
                            {
                                if (mvm.SyncPairGroupVM.UseOutputTypeMatchPolicy)
                                {
                                    IOutputChannelData ocd = dd.OutputChannelDatas[(int)no];
                                    if (mvm.CurrentOVM.outputTypeDefines[ocd.OutputType].Side == leadSide)
                                    {
                                        smgr.MainChNo = no;
                                    }
                                }
                                else
                                {
                                    // With the default policy, the LEFT button makes the first
                                    // channel added to the group the lead, and the RIGHT button
                                    // makes the second one the lead. For key "1" holding channels
                                    // 0 and 1 in that order, LEFT picks 0 and RIGHT picks 1.
                                    if ((leadSide == Side.LEFT && smgr.Items.Count == 1) || (leadSide == Side.RIGHT && smgr.Items.Count == 2))
                                    {
                                        smgr.MainChNo = no;
                                    }
                                }
                            }
                            // The inner loop walks gi.Value rather than UnDefines, so removing the
                            // item from UnDefines here does not disturb the loop.
                            VmLocal.UnDefines.Remove(defGp);
                        }
                    }
                    i++;
                }

            }
            // Each group's list box then selects the item matching its MainChNo, so the
            // automatically chosen lead shows up as the selection.
            foreach (ListBox it in ControlUtil.FindChildren<ListBox>(Groups))
            {
                var sgd = it.DataContext as OutputChannelSyncGroup;
                if (sgd != null)
                {
                    var find = sgd.Items.FirstOrDefault(item => item.ChNo == sgd.MainChNo);
                    if (find != null)
                    {
                        it.SelectedItem = find;
                    }
                }

            }
        }

        /// <summary>
        /// Before starting, each group's selection is written into MainChNo. A non-empty list with
        /// nothing selected selects its first item, and an empty list sets MainChNo to null.
        /// </summary>
        protected override void Start_Button_Click(object sender, RoutedEventArgs e)
        {
            foreach (ListBox it in ControlUtil.FindChildren<ListBox>(Groups))
            {
                string key = it.Tag.ToString();
                var find = VmLocal.Defines.FirstOrDefault(k => k.Key == key);
                if (it.Items.Count > 0)
                {
                    if (it.SelectedIndex == -1)
                    {
                        it.SelectedIndex = 0;
                    }
                    if (find != null)
                    {
                        find.MainChNo = (uint)it.SelectedValue;
                    }
                }else
                {
                    find.MainChNo = null;
                }
            }
            base.Start_Button_Click(sender, e);
        }
    }
}
