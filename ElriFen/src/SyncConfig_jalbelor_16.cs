/*
 * Sets up a MainViewModel in which EQ and filter are shared through the main and pair sync groups
 * without gain or delay. A single auto-active gain group and a single auto-active delay group
 * relate the channels. SetConfigDefault pairs adjacent channels into sync groups, resets gain
 * linking on each output of the active device, and builds the pair group according to
 * UseOutputTypeMatchPolicy. It then sets up the delay group and the one gain group. The policy
 * flag it branches on and the delay group count it keeps are values SetConfig writes.
 */
using System.Collections.Generic;
using System.Windows;
using ACME.ViewModel;
using ACME.Data;
namespace ACME
{
    public class SyncConfig_jalbelor_16 : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.SyncGroupVM.AutoActive = false;
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.SupportRelate = false;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig = true;
            mainVm.SyncGroupVM.SupportGain = false;
            mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = true;
            mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeGain = false;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = false;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig = true;
            mainVm.SyncPairGroupVM.SupportGain = false;
            mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ = true;
            mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeGain = false;
            mainVm.SyncPairGroupVM.IncludeDelay = false;


            mainVm.SyncGainGroupVM.AutoActive = true;
            // Only one gain group exists; SetConfigDefault assigns 1 again right before setting it
            // up.
            mainVm.SyncGainGroupVM.GroupCount = 1;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelateKeepDiff = false;
            mainVm.SyncGainGroupVM.RelatePolicy = true;
            mainVm.SyncGainGroupVM.IncludeDelay = true;

            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 1;

            mainVm.SyncDelayGroupVM.AutoActive = true;
            // The delay model gets a count of 1 here, and SetConfigDefault never changes it, so
            // its Setup works with this value.
            mainVm.SyncDelayGroupVM.GroupCount = 1;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;
            mainVm.SyncDelayGroupVM.RelateKeepDiff = false;

        }
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            var syncGroupVM = mainVm.SyncGroupVM;
            syncGroupVM.DefaultGroupSetting = new List<uint[]>();
            // Each group is two neighbouring channels, so 16 channels yield 8 groups from {0,1} to
            // {14,15}. An odd 15 yields 7 groups and leaves channel 14 ungrouped.
            syncGroupVM.GroupCount = (int)channelCount / 2;
            for (uint i = 0; i < syncGroupVM.GroupCount; i++)
            {
                syncGroupVM.DefaultGroupSetting.Add(new uint[] { i * 2, i * 2 + 1 });
            }
            syncGroupVM.Setup(false, true);
            // The gain link flags and group name of each output are cleared after the sync groups
            // are set up, since gain is excluded from the main and pair groups here.
            foreach (OutputChannelData outputChannelData in mainVm.Context.ActiveDeviceData.OutputChannelDatas)
            {
                outputChannelData.GainLinkStatus.Affected = false;
                outputChannelData.GainLinkStatus.Linking = false;
                outputChannelData.GainLinkStatus.LinkingGroup = "";
            }

            var syncPairGroupVM = mainVm.SyncPairGroupVM;
            // This is true after SetConfig, so the pair group is set up with a count of 0.
            if (syncPairGroupVM.UseOutputTypeMatchPolicy)
            {
                syncPairGroupVM.GroupCount = 0;
                syncPairGroupVM.Setup(false, false);
            }
            else
            {
                syncPairGroupVM.GroupCount = (int)channelCount / 2;
                syncPairGroupVM.Setup(true, false);
            }
            var syncDelayGroupVM = mainVm.SyncDelayGroupVM;
            syncDelayGroupVM.Setup(false, true);

            var syncGainGroupVM = mainVm.SyncGainGroupVM;
            syncGainGroupVM.GroupCount = 1;
            syncGainGroupVM.Setup(false, true);

        }
    };
}
