/*
 * Configures the sync group view models of a MainViewModel for an eight-group layout with relating
 * enabled, then builds default groups from the device channel count. SetConfig sets flags on the
 * main, pair and gain group models. SetConfigDefault later reads UseOutputTypeMatchPolicy, which
 * SetConfig sets to true, so the order of the two calls decides which pair-group branch runs.
 */
using System.Collections.Generic;
using System.Windows;
using ACME.ViewModel;

namespace ACME
{
    public class SyncConfig_ati : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.SyncGroupVM.UIType = 1;
            // This count of 8 is overwritten by channelCount / 2 when SetConfigDefault runs.
            mainVm.SyncGroupVM.GroupCount = 8;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeGain = mainVm.SyncPairGroupVM.IncludeFilter = true; 
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = true;

            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 8;
        }
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            var syncGroupVM = mainVm.SyncGroupVM;
            syncGroupVM.DefaultGroupSetting = new List<uint[]>();
            // Each group holds two adjacent channels, so 8 channels give 4 groups: {0,1}, {2,3},
            // {4,5}, {6,7}. An odd count such as 7 gives 3 groups and leaves channel 6 out.
            syncGroupVM.GroupCount = (int)channelCount / 2;
            for (uint i = 0; i < syncGroupVM.GroupCount; i++)
            {
                syncGroupVM.DefaultGroupSetting.Add(new uint[] { i * 2, i * 2 + 1 });
            }
            syncGroupVM.Setup(true, true);
            var syncPairGroupVM = mainVm.SyncPairGroupVM;
            // After this class's SetConfig the policy is true, so the pair group gets no groups;
            // otherwise it gets one group per channel pair.
            if(syncPairGroupVM.UseOutputTypeMatchPolicy)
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
            // For any channelCount up to int.MaxValue this equals the sync group count; only the
            // cast order differs.
            syncDelayGroupVM.GroupCount = (int)(channelCount / 2);
            syncDelayGroupVM.Setup(false, true);
        }
    }
}
