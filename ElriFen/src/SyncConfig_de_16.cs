/*
 * Configures a MainViewModel where the main and pair sync groups carry EQ and filter but not gain
 * or delay. One auto-active gain group and one auto-active delay group relate the channels.
 * SetConfigDefault builds adjacent-channel sync groups, clears the gain link status of each output
 * on the active device, and sets up the pair group according to UseOutputTypeMatchPolicy. It then
 * rebuilds the delay group and the single gain group. The policy flag and the delay group count it
 * relies on are values SetConfig writes.
 */
using System.Collections.Generic;
using System.Windows;
using ACME.ViewModel;
using ACME.Data;
namespace ACME
{
    public class SyncConfig_de_16 : ISyncConfig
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
            // This is a single gain group; SetConfigDefault sets the count to 1 again before its
            // Setup call.
            mainVm.SyncGainGroupVM.GroupCount = 1;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelateKeepDiff = false;
            mainVm.SyncGainGroupVM.RelatePolicy = true;
            // IncludeDelay is set on the gain group here, while the main and pair groups exclude
            // delay.
            mainVm.SyncGainGroupVM.IncludeDelay = true;

            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 1;

            mainVm.SyncDelayGroupVM.AutoActive = true;
            mainVm.SyncDelayGroupVM.GroupCount = 1;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;
            mainVm.SyncDelayGroupVM.RelateKeepDiff = false;

        }
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            var syncGroupVM = mainVm.SyncGroupVM;
            syncGroupVM.DefaultGroupSetting = new List<uint[]>();
            // Adjacent channels are paired, so 16 channels give 8 groups, {0,1} through {14,15}.
            syncGroupVM.GroupCount = (int)channelCount / 2;
            for (uint i = 0; i < syncGroupVM.GroupCount; i++)
            {
                syncGroupVM.DefaultGroupSetting.Add(new uint[] { i * 2, i * 2 + 1 });
            }
            syncGroupVM.Setup(false, true);
            // The gain flags and group name of each output are cleared after the sync group Setup;
            // in this layout gain is excluded from the main and pair groups.
            foreach (OutputChannelData outputChannelData in mainVm.Context.ActiveDeviceData.OutputChannelDatas)
            {
                outputChannelData.GainLinkStatus.Affected = false;
                outputChannelData.GainLinkStatus.Linking = false;
                outputChannelData.GainLinkStatus.LinkingGroup = "";
            }

            var syncPairGroupVM = mainVm.SyncPairGroupVM;
            // SetConfig sets this policy to true, so after it the pair group is set up with zero
            // groups.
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
            // No count is set here, so Setup uses the delay group count already held, which
            // SetConfig sets to 1.
            syncDelayGroupVM.Setup(false, true);

            var syncGainGroupVM = mainVm.SyncGainGroupVM;
            syncGainGroupVM.GroupCount = 1;
            syncGainGroupVM.Setup(false, true);

        }
    };
}
