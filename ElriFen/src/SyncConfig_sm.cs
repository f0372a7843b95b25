/*
 * Configures a MainViewModel for a two-group sync layout with UIType 0, where the sync and pair
 * groups support relating but RelatePolicy is off. SetConfigDefault picks a group count and a
 * predefined SyncConfigBase grouping from the channel count and UIType. It sets up the pair group
 * per channel pair because UseOutputTypeMatchPolicy is false. It then rebuilds the delay group
 * with the count it already holds.
 */
using System.Windows;
using ACME.ViewModel;
namespace ACME
{
    public class SyncConfig_sm : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.SyncGroupVM.UIType = 0;
            // This is replaced by the channel-count-based value when SetConfigDefault runs.
            mainVm.SyncGroupVM.GroupCount = 2;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeGain = mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = false;
            mainVm.SyncGainGroupVM.RelatePolicy = false;
            mainVm.ShowSyncGroupSelectButton = false;
            mainVm.UIGroupCount = 4;
        }
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            var syncGroupVM = mainVm.SyncGroupVM;
            // Fewer than 8 channels give 2 groups from g2_lt8. Exactly 8 gives 2 groups from
            // g2_eq8 with UIType 0, or 4 from g4_eq8 otherwise. More than 8 give 4 groups from
            // g4_eq8 for either UIType.
            if (channelCount < 8)
            {
                syncGroupVM.GroupCount = 2;
                syncGroupVM.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {
                // After SetConfig, UIType is 0, so an 8-channel device takes the 2-group branch.
                if (syncGroupVM.UIType == 0)
                {
                    syncGroupVM.GroupCount = 2;
                    syncGroupVM.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {
                    syncGroupVM.GroupCount = 4;
                    syncGroupVM.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            else
            {
                if (syncGroupVM.UIType == 0)
                {
                    syncGroupVM.GroupCount = 4;
                    syncGroupVM.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
                else
                {
                    syncGroupVM.GroupCount = 4;
                    syncGroupVM.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            syncGroupVM.Setup(true, true);
            var syncPairGroupVM = mainVm.SyncPairGroupVM;
            // SetConfig sets this policy to false, so after it each pair of channels gets a pair
            // group: 8 channels give 4, and 7 give 3.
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
            // No GroupCount is set for the delay model here; Setup uses the value it already has.
            syncDelayGroupVM.Setup(false, true);
        }
    };
}
