/*
 * Holds the output-channel sync group view models for pair, delay, gain, filter and EQ grouping.
 * Each StartSync sets the parent's SyncState to PENDING and, in a finally block, back to UNLOCK.
 * In between, it snapshots every channel's current value into SaveChannelOriginValue and marks the
 * channels listed in Defines as linked. The pair group also rebuilds its groups from the device's
 * channels in SetPairGroup. Unless RelatePolicy is set, it then copies gain, filter and EQ from
 * each group's main channel to the others and refreshes the controller. The filter and EQ groups
 * share SyncGroupDefine<T>, whose snapshot of a channel is whatever GetOriginValue returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ACME.Base;
using ACME.Data;
using ACME.Interface;

namespace ACME.ViewModel
{
    /// <summary>
    /// Pairs output channels and copies settings across each pair; its snapshot of a channel is a
    /// whole OutputChannelData.
    /// </summary>
    public class PairSyncGroupDefine : SyncGroupViewModel<OutputChannelData>
    {
        /// <summary>
        /// Delay is left off; StartSync here reads only the filter, gain and EQ flags, so delay is
        /// never copied between paired channels.
        /// </summary>
        public PairSyncGroupDefine()
            : base(4)
        {
            IncludeGain = IncludeFilter = IncludeEQ = true;
            IncludeDelay = false;
        }      

        public override GroupType Type
        {
            get { return GroupType.PAIR; }
        }

        /// <summary>
        /// Chooses how SetPairGroup keys its groups: true keys by the output type's frequency and
        /// position, false keys by channel number.
        /// </summary>
        private bool useOutputTypeMatchPolicy;

        public bool UseOutputTypeMatchPolicy
        {
            get { return useOutputTypeMatchPolicy; }
            set
            {
                if (useOutputTypeMatchPolicy != value)
                {
                    useOutputTypeMatchPolicy = value;
                    Notify("UseOutputTypeMatchPolicy");
                }
            }
        }

        /// <summary>
        /// Side whose channel SetPairGroup picks as a group's main channel, the one the others copy
        /// from.
        /// </summary>
        private Side copyFrom;

        public Side CopyFrom
        {
            get { return copyFrom; }
            set
            {
                if (copyFrom != value)
                {
                    copyFrom = value;
                    Notify("CopyFrom");      
                }
            }
        }

        /// <summary>
        /// Runs in two passes: it first clears SyncLinkStatus on every channel, then marks each
        /// channel in Defines. Without the first pass, a channel dropped from all groups would keep
        /// its old group key.
        /// </summary>
        public override void SetupChannelSyncStatus(IDeviceData deviceData)
        {
            //reset sync link status;
            foreach (IOutputChannelData channelData in deviceData.OutputChannelDatas)
            {
                OutputChannelData data = channelData as OutputChannelData;
                if (data != null)
                {
                    data.SyncLinkStatus.Linking = false;
                    data.SyncLinkStatus.LinkingGroup = "";
                }
            }

            foreach (OutputChannelSyncGroup g in Defines)
            {
                foreach (OutputChannelItem item in g.Items)
                {
                    // ChNo is used directly as an index into OutputChannelDatas, so channel
                    // numbers must match list positions.
                    OutputChannelData data = deviceData.OutputChannelDatas[item.ChNo] as OutputChannelData;
                    data.SyncLinkStatus.LinkingGroup = g.Key;
                    data.SyncLinkStatus.Linking = true;
                }
            }

            // Called only after every channel's link status has been set.
            parent.SetAffected();
        }

        public override void StartSync(IDeviceData deviceData)
        {
            // Turns off the parent's SyncGroupVM before this group becomes active; the other group
            // types set only their own Active flag.
            parent.SyncGroupVM.Active = false;
            this.Active = true;
            parent.SyncState = DeviceSyncState.PENDING;

            try
            {
                // The snapshot is taken before SetPairGroup and before any copying, so it holds
                // each channel's values from before the sync.
                SaveAllChannelOriginValue(deviceData);

            
                //do pair group sync operation
                SetPairGroup(deviceData);
                SetupChannelSyncStatus(deviceData);

                //do execute sync operation
                if (!RelatePolicy)
                {
                    foreach (OutputChannelSyncGroup grp in this.Defines)
                    {
                        // A group with a single channel has nothing to copy from or to.
                        if (grp.Items.Count > 1)
                        {
                            // Falls back to the first item when no main channel was chosen, or
                            // when the chosen one is no longer in the group. Example: with
                            // output-type matching and CopyFrom = R, a group whose types are all
                            // on side L gets no main in SetPairGroup, so Items[0] becomes main
                            // here.
                            if (!grp.MainChNo.HasValue || !grp.Items.Any(it=> it.ChNo == grp.MainChNo))
                            {                       
                                grp.MainChNo = grp.Items[0].ChNo;
                            }

                            foreach (OutputChannelItem channelItem in grp.Items)
                            {
                                if (grp.MainChNo != channelItem.ChNo)
                                {

                                    //copy gain & filter data
                                    if (IncludeFilter || IncludeGain)
                                    {
                                        // Copies from the main channel to each other channel. The
                                        // last two flags follow IncludeFilter and IncludeGain; EQ
                                        // is copied in its own step below.
                                        deviceData.OutputChannelDatas[grp.MainChNo.Value]
                                            .CopyTo(deviceData.OutputChannelDatas[channelItem.ChNo], false, false, IncludeFilter, IncludeGain);

                                    }

                                    //copy EQ
                                    if (IncludeEQ)
                                    {
                                        // The EQ copy runs with the controller set to IM. The
                                        // controller goes back to FREE before WriteBatchEQ sends
                                        // the target channel's EQ.
                                        parent.Context.Controller.WorkingState = DeviceWorkingState.IM;
                                        deviceData.OutputChannelDatas[grp.MainChNo.Value].CopyTo(deviceData.OutputChannelDatas[channelItem.ChNo], false, true, false, false);
                                        parent.Context.Controller.WorkingState = DeviceWorkingState.FREE;
                                        parent.Context.Controller.WriteBatchEQ(channelItem.ChNo);
                                    }
                                }
                            }
                        }
                    }
                

                    // Refreshes only once, after every group is copied, and only when copying took
                    // place.
                    parent.Context.Controller.DoRefresh();
                }

                // These notifications are raised whether or not RelatePolicy skipped the copying.
                parent.Notify("InSync");
                parent.Notify("InPairSyncMode");
                parent.Notify("InAllSyncMode");
            }
            finally
            {
                parent.SyncState = DeviceSyncState.UNLOCK;
            }
            
           
        }

        /// <summary>
        /// calcute pair groups
        /// </summary>
        /// <param name="deviceData"></param>
        public void SetPairGroup(IDeviceData deviceData)
        {
            // SetEmpty is called before any lookup; groups are then found or created in Defines by
            // key, one channel at a time.
            this.SetEmpty();
            
            foreach (IOutputChannelData ch in deviceData.OutputChannelDatas)
            {
                string tagString;

                if (UseOutputTypeMatchPolicy)
                {                    

                    // Channels with no output type, or whose type is on neither side L nor side R,
                    // are skipped, so they join no group and stay in UnDefines.
                    if (ch.OutputType == OutputType.NONE)
                        continue;

                    OutputTypeSelectVM ovm = parent.CurrentOVM.outputTypeDefines[ch.OutputType];

                    if (ovm.Side != Side.L && ovm.Side != Side.R)
                        continue;

                    // Two output types with the same Freq hash and Pos get the same key, so their
                    // channels fall into one group.
                    tagString = string.Format("{0}:{1}", ovm.Freq.GetHashCode(),ovm.Pos);

                }
                else
                {
                    // Integer division puts channels 2k and 2k+1 together under key k+1. Example:
                    // channels 0 and 1 give "1", and channels 4 and 5 give "3".
                    tagString = string.Format("{0}", ch.OutputChannelNo / 2 + 1);
                }

                // The first channel seen with a key creates its group with no main channel; later
                // channels with that key are added to the same group.
                OutputChannelSyncGroup group = Defines.FirstOrDefault(it => it.Key == tagString);

                if (group == null)
                {
                    group = new OutputChannelSyncGroup()
                    {
                        Key = tagString,
                        Items = new ObservableCollection<OutputChannelItem>(),
                        MainChNo = null
                    };
                    Defines.Add(group);
                }

                group.Items.Add(new OutputChannelItem()
                {
                    BelongGroup = tagString,
                    ChNo = ch.OutputChannelNo,
                    Name = ch.DisplayChannelNo,
                });

                // A main channel is chosen only while the group has none, so the first matching
                // channel wins. When RelatePolicy is set, no main is chosen here at all.
                if (!group.MainChNo.HasValue && !RelatePolicy)
                {
                    
                    if (UseOutputTypeMatchPolicy)
                    {

                        if (parent.CurrentOVM.outputTypeDefines[ch.OutputType].Side == this.CopyFrom)
                        {
                            group.MainChNo = ch.OutputChannelNo;
                        }
                    }
                    else
                    {
                        // Left means even channel numbers and right means odd ones. Example:
                        // CopyFrom = R for channels 2 and 3 skips 2 and makes 3 the main channel.
                        if ((CopyFrom == Side.L && ch.OutputChannelNo % 2 == 0)
                            || (CopyFrom == Side.R && ch.OutputChannelNo % 2 == 1)
                            )
                        {
                            group.MainChNo = ch.OutputChannelNo;
                        }
                    }
                }

                // Each grouped channel is taken out of UnDefines.
                this.UnDefines.Remove(UnDefines.FirstOrDefault(it => it.ChNo == ch.OutputChannelNo));
            }
            
        }

        /// <summary>
        /// Returns the channel object itself; this class makes its snapshot copies in the Save
        /// methods instead.
        /// </summary>
        protected override OutputChannelData GetOriginValue(uint chNo, OutputChannelData chData)
        {
            return chData;
        }

        /// <summary>
        /// Clears the old snapshot, then builds a new OutputChannelData for each channel. It copies
        /// into that object with all four CopyTo flags set, keyed by channel number.
        /// </summary>
        protected override void SaveAllChannelOriginValue(IDeviceData deviceData)
        {
            SaveChannelOriginValue.Clear();
            foreach (IOutputChannelData chData in deviceData.OutputChannelDatas)
            {
                SaveChannelOriginValue[chData.OutputChannelNo] = new OutputChannelData(chData.OutputChannelNo, deviceData.DataDescription);

                chData.CopyTo(SaveChannelOriginValue[chData.OutputChannelNo], true, true, true, true);
            }  
        }

        /// <summary>
        /// Creates the snapshot object only if the channel has none yet; otherwise it copies into
        /// the existing one. The data description comes from the active device data, not from a
        /// parameter.
        /// </summary>
        protected override void SaveOneChannelOriginValue(IOutputChannelData channelData)
        {
            if (!SaveChannelOriginValue.ContainsKey(channelData.OutputChannelNo))
            {
                SaveChannelOriginValue[channelData.OutputChannelNo] = new OutputChannelData(channelData.OutputChannelNo, parent.Context.ActiveDeviceData.DataDescription);
            }

            channelData.CopyTo(SaveChannelOriginValue[channelData.OutputChannelNo], true, true, true, true);
        }

        public override void SetDefault()
        {
            
        }
    }

    /// <summary>
    /// Groups channels for delay syncing; its snapshot is each channel's Delay. Its StartSync only
    /// snapshots and marks links; no values are copied here.
    /// </summary>
    public class DelaySyncGroupDefine : SyncGroupViewModel<uint>
    {
        public DelaySyncGroupDefine()
            : base(4)
        {
            IncludeDelay = true;
            IncludeEQ = IncludeGain = IncludeFilter = false;
        }

        public override GroupType Type
        {
            get { return GroupType.DELAY; }
        }

        public override void SetDefault()
        {
        }

        /// <summary>
        /// Uses the same two-pass reset-then-mark order as the pair group, applied to
        /// DelayLinkStatus, and does not call SetAffected.
        /// </summary>
        public override void SetupChannelSyncStatus(IDeviceData deviceData)
        {
            //reset sync link status;
            foreach (IOutputChannelData channelData in deviceData.OutputChannelDatas)
            {
                OutputChannelData data = channelData as OutputChannelData;
                if (data != null)
                {
                    data.DelayLinkStatus.Linking = false;
                    data.DelayLinkStatus.LinkingGroup = "";
                }
            }

            //sync link status
            foreach (OutputChannelSyncGroup g in Defines)
            {
                foreach (OutputChannelItem item in g.Items)
                {
                    OutputChannelData data = deviceData.OutputChannelDatas[item.ChNo] as OutputChannelData;
                    data.DelayLinkStatus.LinkingGroup = g.Key;
                    data.DelayLinkStatus.Linking = true;
                }
            }
        }

        /// <summary>
        /// Does not touch parent.SyncGroupVM; only this group's Active flag is set.
        /// </summary>
        public override void StartSync(IDeviceData deviceData)
        {
            Active = true;
            parent.SyncState = DeviceSyncState.PENDING;

            try
            {
                // Snapshot first, then link marking; SyncState returns to UNLOCK even if either
                // step throws.
                SaveAllChannelOriginValue(deviceData);
                                
                //sync link status
                SetupChannelSyncStatus(deviceData);
                
            }
            finally
            {
                parent.SyncState = DeviceSyncState.UNLOCK;
            }
        }

        protected override uint GetOriginValue(uint chNo, OutputChannelData chData)
        {
            return chData.Delay;
        }

        /// <summary>
        /// Clearing first drops entries for channels that no longer exist on the device.
        /// </summary>
        protected override void SaveAllChannelOriginValue(IDeviceData deviceData)
        {
            SaveChannelOriginValue.Clear();
            foreach (IOutputChannelData chData in deviceData.OutputChannelDatas)
            {
                SaveChannelOriginValue[chData.OutputChannelNo] = chData.Delay;
            }
        }

        /// <summary>
        /// Overwrites or adds the single channel's entry without touching the others.
        /// </summary>
        protected override void SaveOneChannelOriginValue(IOutputChannelData channelData)
        {
            SaveChannelOriginValue[channelData.OutputChannelNo] = channelData.Delay;
        }
    }

    /// <summary>
    /// Groups channels for gain syncing; its snapshot is each channel's ChannelGain.Gain value, and
    /// links are marked through GainLinkStatus.
    /// </summary>
    public class GainSyncGroupDefine : SyncGroupViewModel<uint>
    {
        public GainSyncGroupDefine()
            : base(4)
        {
            IncludeGain = true;
            IncludeEQ = IncludeDelay = IncludeFilter = false;
        }

        public override GroupType Type
        {
            get { return GroupType.GAIN; }
        }

        public override void SetDefault()
        {
        }

        /// <summary>
        /// Same reset-then-mark order as the delay group, applied to GainLinkStatus.
        /// </summary>
        public override void SetupChannelSyncStatus(IDeviceData deviceData)
        {
            //reset sync link status;
            foreach (IOutputChannelData channelData in deviceData.OutputChannelDatas)
            {
                OutputChannelData data = channelData as OutputChannelData;
                if (data != null)
                {
                    data.GainLinkStatus.Linking = false;
                    data.GainLinkStatus.LinkingGroup = "";
                }
            }

            //sync link status
            foreach (OutputChannelSyncGroup g in Defines)
            {
                foreach (OutputChannelItem item in g.Items)
                {
                    OutputChannelData data = deviceData.OutputChannelDatas[item.ChNo] as OutputChannelData;
                    data.GainLinkStatus.LinkingGroup = g.Key;
                    data.GainLinkStatus.Linking = true;
                }
            }
        }

        /// <summary>
        /// Like the delay group, it only snapshots gains and marks links; no gain is copied between
        /// channels here.
        /// </summary>
        public override void StartSync(IDeviceData deviceData)
        {
            Active = true;
            parent.SyncState = DeviceSyncState.PENDING;

            try
            {
                SaveAllChannelOriginValue(deviceData);

                //sync link status
                SetupChannelSyncStatus(deviceData);
                
            }
            finally
            {
                parent.SyncState = DeviceSyncState.UNLOCK;
            }
        }

        protected override uint GetOriginValue(uint chNo, OutputChannelData chData)
        {
            return chData.ChannelGain.Gain;
        }

        protected override void SaveAllChannelOriginValue(IDeviceData deviceData)
        {
            SaveChannelOriginValue.Clear();
            foreach (IOutputChannelData chData in deviceData.OutputChannelDatas)
            {
                SaveChannelOriginValue[chData.OutputChannelNo] = chData.ChannelGain.Gain;
            }
        }

        protected override void SaveOneChannelOriginValue(IOutputChannelData channelData)
        {
            SaveChannelOriginValue[channelData.OutputChannelNo] = channelData.ChannelGain.Gain;
        }
    }

    /// <summary>
    /// The start and the saving of origin values that the filter and EQ groups share: each
    /// channel's value is what GetOriginValue gives for it.
    /// </summary>
    public abstract class SyncGroupDefine<T> : SyncGroupViewModel<T>
    {
        protected SyncGroupDefine(int count)
            : base(count)
        {
        }

        public override void SetDefault()
        {
        }

        /// <summary>
        /// Same PENDING-then-UNLOCK sequence as the delay and gain groups, shared by the filter and
        /// EQ groups.
        /// </summary>
        public override void StartSync(IDeviceData deviceData)
        {
            Active = true;
            parent.SyncState = DeviceSyncState.PENDING;

            try
            {
                SaveAllChannelOriginValue(deviceData);

                SetupChannelSyncStatus(deviceData);
            }
            finally
            {
                parent.SyncState = DeviceSyncState.UNLOCK;
            }
        }

        /// <summary>
        /// Routes each channel through SaveOneChannelOriginValue, so a subclass changes what is
        /// saved only by overriding GetOriginValue.
        /// </summary>
        protected override void SaveAllChannelOriginValue(IDeviceData deviceData)
        {
            SaveChannelOriginValue.Clear();
            foreach (IOutputChannelData chData in deviceData.OutputChannelDatas)
            {
                SaveOneChannelOriginValue(chData);
            }
        }

        protected override void SaveOneChannelOriginValue(IOutputChannelData channelData)
        {
            SaveChannelOriginValue[channelData.OutputChannelNo] = GetOriginValue(channelData.OutputChannelNo, channelData as OutputChannelData);
        }
    }

    /// <summary>
    /// Groups channels for filter syncing; its snapshot per channel is the pair of high-pass and
    /// low-pass filters.
    /// </summary>
    public class FilterSyncGroupDefine : SyncGroupDefine<FilterData[]>
    {
        public FilterSyncGroupDefine()
            : base(4)
        {
            IncludeFilter = true;
            IncludeEQ = IncludeDelay = IncludeGain = false;
        }

        public override GroupType Type
        {
            get { return GroupType.FILTER; }
        }

        /// <summary>
        /// Left empty, so StartSync for filter groups marks no link status on any channel.
        /// </summary>
        public override void SetupChannelSyncStatus(IDeviceData deviceData)
        {

        }

        /// <summary>
        /// Index 0 holds Hpf and index 1 holds Lpf. The `as` casts return the same objects, so the
        /// array refers to the channel's own filter instances.
        /// </summary>
        protected override FilterData[] GetOriginValue(uint chNo, OutputChannelData chData)
        {
            return new FilterData[2]{chData.Hpf as FilterData,chData.Lpf as FilterData};
        }
    }

    /// <summary>
    /// Groups channels for EQ syncing; its snapshot per channel is the channel's EQ list.
    /// </summary>
    public class EQSyncGroupDefine : SyncGroupDefine<List<IEQData>>
    {
        public EQSyncGroupDefine()
            : base(4)
        {
            IncludeEQ = true;
            IncludeFilter = IncludeDelay = IncludeGain = false;
        }

        public override GroupType Type
        {
            get { return GroupType.EQ; }
        }

        /// <summary>
        /// Left empty, so StartSync for EQ groups marks no link status on any channel.
        /// </summary>
        public override void SetupChannelSyncStatus(IDeviceData deviceData)
        {
            
        }

        /// <summary>
        /// Returns the channel's own EQDatas list, so the saved entry and the channel share one
        /// list object.
        /// </summary>
        protected override List<IEQData> GetOriginValue(uint chNo, OutputChannelData chData)
        {
            return chData.EQDatas;
        }
    }
}
