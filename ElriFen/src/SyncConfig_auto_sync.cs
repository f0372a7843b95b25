/*
 * Sets up a MainViewModel where only the main sync group is active by default and the pair sync
 * group is disabled, then builds default channel pairs for the device. SetConfigDefault keeps the
 * existing group state when nothing relevant has changed. Otherwise it rebuilds the groups and
 * clears the link status of each output channel of the active device.
 */
using System.Collections.Generic;
using System.Windows;
using ACME.ViewModel;
using ACME.Data;

namespace ACME
{
    public class SyncConfig_auto_sync : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.DisablePairSyncGroup = true;
            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.SyncGroupVM.AutoActive = true;
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeDelay = false;


            mainVm.SyncPairGroupVM.Disabled = true;


            mainVm.SyncDelayGroupVM.AutoActive = false;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;

            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;


        }
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            var syncGroupVM = mainVm.SyncGroupVM;
            // The old count is captured before it is overwritten, so the check below can tell
            // whether the channel count changed.
            var orgGroupCount = syncGroupVM.GroupCount;
            syncGroupVM.DefaultGroupSetting = new List<uint[]>();
            syncGroupVM.GroupCount = (int)channelCount / 2;
            for (uint i = 0; i < syncGroupVM.GroupCount; i++)
            {
                syncGroupVM.DefaultGroupSetting.Add(new uint[] { i * 2, i * 2 + 1 });
            }


            // Example: with 4 groups before and 8 channels now, the count is 4 again. If Defines
            // is non-empty and AutoActive is true, which SetConfig sets, the reset is skipped.
            // With 12 channels the count becomes 6 and forces the reset.
            if (orgGroupCount != syncGroupVM.GroupCount || syncGroupVM.Defines.Count == 0 || !syncGroupVM.AutoActive)
            {
                syncGroupVM.Setup(false, true);//这个会清空已有的点左右对齐的数据,所以如果数量一样并且激活的话,则不需要再来一次
                // This runs only on the reset path and clears the sync, gain and delay link flags
                // and group names of each output alongside the rebuilt groups.
                foreach (OutputChannelData output in mainVm.Context.ActiveDeviceData.OutputChannelDatas)
                {
                    //左右对齐
                    output.SyncLinkStatus.Affected = false;
                    output.SyncLinkStatus.Linking = false;
                    output.SyncLinkStatus.LinkingGroup = "";
                    //增益
                    output.GainLinkStatus.Affected = false;
                    output.GainLinkStatus.Linking = false;
                    output.GainLinkStatus.LinkingGroup = "";
                    //延时
                    output.DelayLinkStatus.Affected = false;
                    output.DelayLinkStatus.Linking = false;
                    output.DelayLinkStatus.LinkingGroup = "";
                }
            }
            var syncDelayGroupVM = mainVm.SyncDelayGroupVM;
            // The delay groups are rebuilt on every call, one per channel pair, whether or not the
            // sync groups were reset.
            syncDelayGroupVM.GroupCount = (int)(channelCount / 2);
            syncDelayGroupVM.Setup(false, true);
        }
    };
}
