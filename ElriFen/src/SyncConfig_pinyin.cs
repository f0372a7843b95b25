/*
 * Provides two sync layouts for a MainViewModel. SyncConfig_pinyin uses UIType 0 with no relating,
 * and SyncConfig_pinyin_12 uses UIType 1 with relating enabled and up to six groups. In both,
 * SetConfig sets flags on the sync, pair and gain group models. SetConfigDefault then picks a
 * group count and a predefined SyncConfigBase grouping from the channel count and UIType. It
 * finishes by setting up the pair group with one group per channel pair and rebuilding the delay
 * group with its existing count.
 */
using System.Windows;
using ACME.ViewModel;
namespace ACME
{
    public class SyncConfig_pinyin : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.SyncGroupVM.UIType = 0;
            // This count is replaced in SetConfigDefault by the value chosen from channelCount.
            mainVm.SyncGroupVM.GroupCount = 2;
            mainVm.SyncGroupVM.SupportRelate = false;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ =  mainVm.SyncGroupVM.IncludeGain =  mainVm.SyncGroupVM.IncludeFilter =  true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate =false;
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
            // Below 8 channels this gives 2 groups from g2_lt8. Exactly 8 gives 2 groups from
            // g2_eq8 with UIType 0, or 4 groups from g4_eq8 otherwise. Above 8 it gives 4 groups
            // from g4_eq8 whatever the UIType.
            if(channelCount < 8)
            {
                syncGroupVM.GroupCount = 2;
                syncGroupVM.DefaultGroupSetting = SyncConfigBase.g2_lt8; 
            }
            else if(channelCount == 8)
            {
                // SetConfig sets UIType to 0, so after it an 8-channel device gets the 2-group
                // setting.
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
            // SetConfig sets the policy to false here, so the else branch runs: 12 channels give 6
            // pair groups, and an odd 9 gives 4.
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
            // The delay group count is not touched, so Setup uses whatever count the delay model
            // already has.
            syncDelayGroupVM.Setup(false, true);
        }
    };
    /// <summary>
    /// Six-group variant with relating enabled on the sync, pair and gain models. Its
    /// SetConfigDefault differs from SyncConfig_pinyin only when there are more than 8 channels and
    /// UIType is not 0; in that case it uses 6 groups from g6_gt8.
    /// </summary>
    public class SyncConfig_pinyin_12 : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 6;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeGain = mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = true;

            // The delay group count is set only here. SetConfigDefault calls the delay Setup
            // without changing it, so the count stays 6.
            mainVm.SyncDelayGroupVM.GroupCount = 6;

            mainVm.ShowSyncGroupSelectButton = false;
            mainVm.UIGroupCount = 6;
        }
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            var syncGroupVM = mainVm.SyncGroupVM;
            // The thresholds match SyncConfig_pinyin. Only above 8 channels does UIType 1, which
            // SetConfig sets, lead to 6 groups from g6_gt8 instead of 4.
            if (channelCount < 8)
            {
                syncGroupVM.GroupCount = 2;
                syncGroupVM.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {
                // With UIType 1 from SetConfig, an 8-channel device takes the 4-group g4_eq8
                // branch.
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
                    syncGroupVM.GroupCount = 6;
                    syncGroupVM.DefaultGroupSetting = SyncConfigBase.g6_gt8;
                }
            }
            syncGroupVM.Setup(true, true);
            var syncPairGroupVM = mainVm.SyncPairGroupVM;
            if (syncPairGroupVM.UseOutputTypeMatchPolicy)
            {
                syncPairGroupVM.GroupCount = 0;
                syncPairGroupVM.Setup(false, false);
            }
            else
            {
                // There is one pair group per two channels; for example, 12 channels give 6.
                syncPairGroupVM.GroupCount = (int)channelCount / 2;
                syncPairGroupVM.Setup(true, false);
            }
            var syncDelayGroupVM = mainVm.SyncDelayGroupVM;
            syncDelayGroupVM.Setup(false, true);
        }
    };
}
