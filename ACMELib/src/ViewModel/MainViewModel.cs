/*
 * Holds the main window's display settings and coordinates six sync-group view models that link
 * output channels of the active device. The constructor creates each group view model with this
 * instance as its parent. Sync options are kept as bit flags in two fields: one for EQ, filter,
 * gain and force-copy, the other for delay. The channel methods write link, group-key and affected
 * flags onto the output channels of an IDeviceData; GetWillSyncChannel is the shared lookup that
 * maps a channel to its group partners. The bulk methods (suspend, resume, init, clear,
 * auto-start) apply one call to all six group view models in a fixed order, and most read
 * Context.ActiveDeviceData, so Context must be set before they run.
 */
using NLog;
using ACME.Base;
using ACME.Interface;
using ACME.Data;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Documents;

namespace ACME.ViewModel
{
    /// <summary>
    /// Every setter below calls Notify with the property's own name; some only do so when the value
    /// actually changes, others notify on every assignment.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Most methods dereference Context.ActiveDeviceData without a null check, so Context must
        /// be assigned before any sync method is called; only Wide tolerates a null Context.
        /// </summary>
        public IContext Context { get; set; }

        public MainViewModel()
        {
            // Each group view model gets this instance as parent; only the delay, gain, filter and
            // EQ groups set their Include flag, while the all-channel and pair groups set none.
            SyncGroupVM = new AllSyncGroupDefine() { parent = this };
            SyncPairGroupVM = new PairSyncGroupDefine() { parent = this };
            SyncDelayGroupVM = new DelaySyncGroupDefine() { parent = this, IncludeDelay = true };
            SyncGainGroupVM = new GainSyncGroupDefine() { parent = this, IncludeGain = true };
            SyncFilterGroupVM = new FilterSyncGroupDefine() { parent = this, IncludeFilter = true };
            SyncEQGroupVM = new EQSyncGroupDefine() { parent = this, IncludeEQ = true };
        }

        bool showPressTestUI;
        public bool ShowPressTestUI
        {
            get { return showPressTestUI; }
            set
            {
                // Unlike UseWiderFilterFreq, this setter notifies even when the value is
                // unchanged.
                showPressTestUI = value;
                Notify("ShowPressTestUI");
            }
        }
        bool useWiderFilterFreq;
        public bool UseWiderFilterFreq
        {
            get { return useWiderFilterFreq; }
            set
            {
                // The equality guard means assigning the current value raises no notification.
                if (value != useWiderFilterFreq)
                {
                    useWiderFilterFreq = value;
                    Notify("UseWiderFilterFreq");
                }
            }
        }
        bool highDentity = true;
        public bool HighDentity
        {
            get { return highDentity; }
            set
            {
                highDentity = value;
                Notify("HighDentity");
                // PreferWidth is computed from highDentity, so its notification is raised here as
                // well.
                Notify("PreferWidth");
            }
        }

        public bool Wide
        {
            // Null-conditional access makes this a lifted comparison: a null Context, null
            // ActiveDeviceData or null OutCount gives false. With OutCount 12 it is true; with 10
            // it is false.
            get { return Context?.ActiveDeviceData?.OutCount > 10; }
        }
        bool enoughHeight = true;
        public bool EnoughHeight
        {
            get { return enoughHeight; }
            set
            {
                enoughHeight = value;
                Notify("EnoughHeight");
            }
        }
        public double PreferWidth
        {
            get
            {
                // Both branches of the Wide test yield 1280, so the result depends only on
                // highDentity: 1280 when true, 1024 when false.
                return highDentity ? (Wide ? 1280 : 1280) : 1024;
            }
        }
        public double PreferHeight
        {
            get
            {
                // Fixed at 700 regardless of density or channel count.
                return 700;
            }
        }

        string delayUnit = "ms";
        public string DelayUnit
        {
            get { return delayUnit; }
            set
            {
                delayUnit = value;
                Notify("DelayUnit");
            }
        }
        bool ifFreezeFreq;
        public bool IfFreezeFreq
        {
            get { return ifFreezeFreq; }
            set
            {
                if (value != ifFreezeFreq)
                {
                    ifFreezeFreq = value;
                    Notify("IfFreezeFreq");
                }
            }
        }
        /// <summary>
        /// SetAffected and SetDelayAffected use this value as an index into OutputChannelDatas, so
        /// it must be smaller than the channel count when they run.
        /// </summary>
        public uint ActiveChNo
        {
            get;
            set;
        }
        bool deviceConnected;
        public bool DeviceConnected
        {
            get { return deviceConnected; }
            set
            {
                if (value != deviceConnected)
                {
                    deviceConnected = value;
                    Notify("DeviceConnected");
                }
            }
        }
        /// <summary>
        /// Getter-only, so the same collection instance is kept and must be filled in place.
        /// </summary>
        public ObservableCollection<KeyNamePair> SupportLang { get; }
            = new ObservableCollection<KeyNamePair>();

        string cultureKey = "zh-CN";
        public string CultureKey
        {
            get { return cultureKey; }
            set
            {
                cultureKey = value;
                Notify("CultureKey");
            }
        }

        public OutputTypePopupViewVM CurrentOVM { get; set; }

        public List<string> DelayGroupList { get; set; } = new List<string>();

        bool showWindowMax;

        public bool ShowWindowMax
        {
            get => showWindowMax;
            set
            {
                showWindowMax = value;
                Notify("ShowWindowMax");
            }
        }

        public int UIGroupCount { get; set; } = 4;
        
        double scaleX = 1;
        public double ScaleX
        {
            get => scaleX; set { scaleX = value; Notify("ScaleX"); }
        }

        double scaleY = 1;
        public double ScaleY
        {
            get => scaleY; set { scaleY = value; Notify("ScaleY"); }
        }
        public bool Full
        {
            get => false;
        }
        public bool DisablePairSyncGroup { get; set; }
        public AllSyncGroupDefine SyncGroupVM { get; set; }
        public PairSyncGroupDefine SyncPairGroupVM { get; set; }
        public DelaySyncGroupDefine SyncDelayGroupVM { get; set; }
        public GainSyncGroupDefine SyncGainGroupVM { get; set; }
        public FilterSyncGroupDefine SyncFilterGroupVM { get; set; }
        public EQSyncGroupDefine SyncEQGroupVM { get; set; }
        public ISyncConfig SyncLogicConfig { get; set; }

        bool showSyncGroupSelectButton;
        public bool ShowSyncGroupSelectButton
        {
            get => showSyncGroupSelectButton;
            set
            {
                if (showSyncGroupSelectButton != value)
                {
                    showSyncGroupSelectButton = value;
                    Notify("ShowSyncGroupSelectButton");
                }
            }
        }

        /// <summary>
        /// syncMode holds the EQ, filter, gain and force-copy bits exposed by CurrentSyncMode;
        /// delaySyncMode holds the delay bits exposed by CurrentDelaySyncMode. The Include
        /// properties below each toggle a single bit.
        /// </summary>
        SyncMode syncMode;
        SyncMode delaySyncMode;

        public bool SyncIncludeEQ
        {
            get => syncMode.HasFlag(SyncMode.ModeEQ);
            set
            {
                // Sets or clears just the EQ bit and leaves the others; for example Filter|Gain
                // becomes Filter|Gain|EQ when set to true.
                if (value != syncMode.HasFlag(SyncMode.ModeEQ))
                {
                    if (value)
                        syncMode |= SyncMode.ModeEQ;
                    else
                        syncMode &= ~SyncMode.ModeEQ;
                    Notify("SyncIncludeEQ");
                }
            }
        }

        public bool SyncIncludeFilter
        {
            get => syncMode.HasFlag(SyncMode.ModeFilter);
            set
            {
                if (value != syncMode.HasFlag(SyncMode.ModeFilter))
                {
                    if (value)
                        syncMode |= SyncMode.ModeFilter;
                    else
                        syncMode &= ~SyncMode.ModeFilter;
                    Notify("SyncIncludeFilter");
                }
            }
        }
        public bool SyncIncludeGain
        {
            get => syncMode.HasFlag(SyncMode.ModeGain);
            set
            {
                if (value != syncMode.HasFlag(SyncMode.ModeGain))
                {
                    if (value)
                        syncMode |= SyncMode.ModeGain;
                    else
                        syncMode &= ~SyncMode.ModeGain;
                    Notify("SyncIncludeGain");
                }
            }
        }
        public bool SyncIncludeDelay
        {
            // Unlike the other Include properties, this one reads and writes delaySyncMode, not
            // syncMode.
            get => delaySyncMode.HasFlag(SyncMode.ModeDelay);
            set
            {
                if (value != delaySyncMode.HasFlag(SyncMode.ModeDelay))
                {
                    if (value)
                        delaySyncMode |= SyncMode.ModeDelay;
                    else
                        delaySyncMode &= ~SyncMode.ModeDelay;
                    Notify("SyncIncludeDelay");
                }
            }
        }
        /// <summary>
        /// A plain flag, independent of both mode fields; it starts as true.
        /// </summary>
        bool syncGainDyn = true;
        public bool SyncGainDyn
        {
            get => syncGainDyn;
            set
            {
                if(value != syncGainDyn)
                {
                    syncGainDyn = value;
                    Notify("SyncGainDyn");
                }
            }
        }
        public bool SyncForceCopy
        {
            get => syncMode.HasFlag(SyncMode.ModeForceCopy);
            set
            {
                if (value != syncMode.HasFlag(SyncMode.ModeForceCopy))
                {
                    if (value)
                        syncMode |= SyncMode.ModeForceCopy;
                    else
                        syncMode &= ~SyncMode.ModeForceCopy;
                    Notify("SyncForceCopy");
                }
            }
        }
        public SyncMode CurrentSyncMode
        {
            get => syncMode;
            set
            {
                // Replaces the whole flag set at once and also notifies InPairSyncMode,
                // InAllSyncMode and InSync, whose values are expected to follow from the mode.
                if(value != syncMode)
                {
                    syncMode = value;
                    Notify("CurrentSyncMode");
                    Notify("InPairSyncMode");
                    Notify("InAllSyncMode");
                    Notify("InSync");
                }
            }
        }
        public SyncMode CurrentDelaySyncMode
        {
            get => delaySyncMode;
            set
            {
                if(value != delaySyncMode)
                {
                    delaySyncMode = value;
                    Notify("CurrentDelaySyncMode");
                }
            }
        }
        public DeviceSyncState SyncState { get; set; }

        /// <summary>
        /// For restored for Focus
        /// </summary>
        public uint[] SaveGain { get; set; }

        /// <summary>
        /// In whole device level, used to init/restore the SyncLinkStage's Linking and LinkingGroup state
        /// with/after pattern changed
        /// </summary>
        /// <param name="data"></param>
        public void SetupChannelSyncProp(IDeviceData data, bool setState=false)
        {
            // The all-channel group takes precedence over the pair group when both are active;
            // when neither is, curr stays null and the method only clears the link state.
            ISyncGroupViewModel curr = null;
            if (SyncGroupVM.Active)
                curr = SyncGroupVM;
            else if (SyncPairGroupVM.Active)
                curr = SyncPairGroupVM;
            // Channels that are not OutputChannelData are skipped here, so their link state is
            // left untouched.
            foreach (var ch in data.OutputChannelDatas)
            {
                if(ch is OutputChannelData outputData)
                {
                    outputData.SyncLinkStatus.Linking = false;
                    outputData.SyncLinkStatus.LinkingGroup = "";
                }
            }
            
            if (curr != null)
            {
                // Each item's ChNo is used as a list index, so it must be within the channel
                // count. A channel listed in two groups keeps the key of the last group visited.
                foreach (OutputChannelSyncGroup group in curr.Defines)
                {
                    foreach (OutputChannelItem item in group.Items)
                    {
                        OutputChannelData ch = data.OutputChannelDatas[(int)item.ChNo] as OutputChannelData;

                        ch.SyncLinkStatus.LinkingGroup = group.Key;

                        // Without setState, Linking stays false from the reset above, so channels
                        // get their group key but are not marked as linking.
                        if(setState)
                            ch.SyncLinkStatus.Linking = true;
                    }
                }
            }
        }
        /// <summary>
        /// In whole device level, used to init/restore the DelayLinking and DelayLinkGroup state
        /// with/after pattern changed
        /// </summary>
        /// <param name="data"></param>
        public void SetupChannelDelaySyncProp(IDeviceData data, bool setState = false)
        {
            // The delay group is used whether or not it is active, and channels are reset through
            // the interface without a type check, so every channel is cleared.
            ISyncGroupViewModel curr = SyncDelayGroupVM;
            foreach (var ch in data.OutputChannelDatas)
            {
                ch.DelayLinking = false;
                ch.DelayLinkGroup = "";
            }

            foreach (OutputChannelSyncGroup group in curr.Defines)
            {
                foreach (OutputChannelItem item in group.Items)
                {
                    IOutputChannelData ch = data.OutputChannelDatas[(int)item.ChNo];

                    ch.DelayLinkGroup = group.Key;

                    if (setState)
                        ch.DelayLinking = CurrentDelaySyncMode.HasFlag(SyncMode.ModeAll);
                }
            }
            
        }
        public List<IOutputChannelData> GetDelayWillSyncChannel(IOutputChannelData orig, IDeviceData data)
        {
            return GetWillSyncChannel(orig, data, GroupType.DELAY);
        }

        public List<IOutputChannelData> GetWillSyncChannel(IOutputChannelData orig, IDeviceData data, GroupType type = GroupType.NONE)
        {
            List<IOutputChannelData> willAffect = new List<IOutputChannelData>();
            ISyncGroupViewModel curSync=null;

            // EQ, FILTER and DELAY always use their own group. GAIN falls back from the gain group
            // to the all-channel group and then to the pair group. NONE uses the all-channel or
            // pair group and returns an empty list if neither is active.
            switch (type)
            {
                case GroupType.EQ:
                    curSync = SyncEQGroupVM; break;
                case GroupType.FILTER:
                    curSync = SyncFilterGroupVM; break;
                case GroupType.GAIN:
                    if (SyncGainGroupVM.Active)
                        curSync = SyncGainGroupVM;
                    else if (SyncGroupVM.Active)
                        curSync = SyncGroupVM;
                    else if (SyncPairGroupVM.Active)
                        curSync = SyncPairGroupVM;
                    break;
                case GroupType.DELAY:
                    curSync = SyncDelayGroupVM; break;
                case GroupType.NONE:
                    if(SyncGroupVM.Active)
                        curSync = SyncGroupVM;
                    else if (SyncPairGroupVM.Active)
                        curSync = SyncPairGroupVM;
                    else
                        return willAffect;
                    break;
                default:
                    return willAffect;
            }

            // An inactive group gives an empty list. When curSync is null (GAIN with no active
            // group), the test evaluates to false, and the null-conditional on the next line
            // leaves target null, so the result is still empty.
            if (!curSync?.Active ?? false) //failed the above conditions
                return willAffect;

            // Only the first group containing the channel is used; a channel listed in several
            // groups syncs only with the first one's members.
            OutputChannelSyncGroup target = curSync?.Defines.FirstOrDefault(it => it.Items.Any(x => x.ChNo == orig.OutputChannelNo));

            if (target != null)
            {
                // The originating channel is excluded: for a group of channels 0, 1 and 2 with
                // orig 1, the result holds channels 0 and 2.
                foreach (var item in target.Items.Where(it => it.ChNo != orig.OutputChannelNo))
                {
                    willAffect.Add(data.OutputChannelDatas[(int)item.ChNo]);
                }
            }

            return willAffect;
        }

        public Dictionary<uint, OutputChannelData> SaveOutputChannels { get; set; }
            = new Dictionary<uint, OutputChannelData>();

        public Dictionary<uint, uint> SaveChannelsDelay { get; set; }
            = new Dictionary<uint, uint>();

        /// <summary>
        /// Hands the current device data to the delay group, which performs the start.
        /// </summary>
        public virtual void StartDelaySync()
        {
            IDeviceData data = Context.ActiveDeviceData;
            SyncDelayGroupVM.StartSync(data);
        }

        public virtual void StopDelaySync()
        {
            // Only the Active flag is cleared; channel Affected flags are not recomputed here.
            SyncDelayGroupVM.Active = false;
        }

        public virtual void StopSync()
        {
            SyncGroupVM.Active = false;
            // Recomputing after deactivation still marks partners when the pair group is active;
            // otherwise every Affected flag is cleared.
            SetAffected();
        }

        public virtual void SuspendSync(bool stopNotAutoActive=true)
        {
            // The list order (all, pair, delay, gain, filter, EQ) is the order in which each group
            // is suspended; the same order is used by the other bulk methods.
            new List<ISyncGroupViewModel>()
            {
                SyncGroupVM, SyncPairGroupVM, SyncDelayGroupVM, SyncGainGroupVM, SyncFilterGroupVM, SyncEQGroupVM
            }.ForEach(it=>it.Suspend(stopNotAutoActive));
        }
        /// <summary>
        /// The flag is passed unchanged to each group's Resume.
        /// </summary>
        public virtual void ResumeSync(bool refreshSaveOriginValue)
        {
            new List<ISyncGroupViewModel>()
            {
                SyncGroupVM, SyncPairGroupVM, SyncDelayGroupVM, SyncGainGroupVM, SyncFilterGroupVM, SyncEQGroupVM
            }.ForEach(it=>it.Resume(refreshSaveOriginValue));
        }

        public virtual void StartSync(ISyncGroupViewModel which)
        {
            which.StartSync(Context.ActiveDeviceData);
        }

        public virtual void SetAffected()
        {
            IDeviceData data = Context.ActiveDeviceData;

            // The channel at ActiveChNo is the origin; it is never marked as affected, because
            // GetWillSyncChannel excludes it. The hard cast requires every channel to be
            // OutputChannelData.
            if (SyncGroupVM.Active || SyncPairGroupVM.Active)
            {
                var orig = data.OutputChannelDatas[(int)ActiveChNo];

                List<IOutputChannelData> willAffect = GetWillSyncChannel(orig, data);

                foreach (var item in data.OutputChannelDatas)
                {
                    ((OutputChannelData)item).SyncLinkStatus.Affected = willAffect.Contains(item);
                }
            }
            else
            {
                foreach (var item in data.OutputChannelDatas)
                {
                    ((OutputChannelData)item).SyncLinkStatus.Affected = false;
                }
            }

        }

        /// <summary>
        /// Writes the same SyncLinkStatus.Affected flag as SetAffected, so whichever of the two ran
        /// last determines what the channels show.
        /// </summary>
        public virtual void SetDelayAffected()
        {
            IDeviceData data = Context.ActiveDeviceData;

            if (SyncDelayGroupVM.Active)
            {
                var orig = data.OutputChannelDatas[(int)ActiveChNo];

                List<IOutputChannelData> willAffect = GetWillSyncChannel(orig, data, GroupType.DELAY);

                foreach (var item in data.OutputChannelDatas)
                {
                    ((OutputChannelData)item).SyncLinkStatus.Affected = willAffect.Contains(item);
                }
            }
            else
            {
                foreach (var item in data.OutputChannelDatas)
                {
                    ((OutputChannelData)item).SyncLinkStatus.Affected = false;
                }
            }

        }
        public virtual void InitSyncViewModel()
        {
            IDeviceData data = Context.ActiveDeviceData;
            // SyncLogicConfig must be assigned before this call; its defaults are applied first so
            // that each group sets up channel status from them.
            SyncLogicConfig.SetConfigDefault(this, data.OutCount);

            new List<ISyncGroupViewModel>()
            {
                SyncGroupVM, SyncPairGroupVM, SyncDelayGroupVM, SyncGainGroupVM, SyncFilterGroupVM, SyncEQGroupVM
            }.ForEach(it => it.SetupChannelSyncStatus(data));
        }

        /// <summary>
        /// called when disconnect-to-connected.
        /// </summary>
        public virtual void ClearSyncStatus()
        {
            IDeviceData data = Context.ActiveDeviceData;
            new List<ISyncGroupViewModel>()
            {
                SyncGroupVM, SyncPairGroupVM, SyncDelayGroupVM, SyncGainGroupVM, SyncFilterGroupVM, SyncEQGroupVM
            }.ForEach(it => {
                // Clears both Active and IsSuspend before rebuilding channel status, so no group
                // stays running or suspended across a reconnect.
                it.Active = it.IsSuspend = false;
                it.SetupChannelSyncStatus(data);
            });
        }

        public void StartAuto()
        {
            IDeviceData data = Context.ActiveDeviceData;
            new List<ISyncGroupViewModel>()
            {
                // Only groups flagged AutoActive are started, each with the same device data and
                // in list order.
                SyncGroupVM, SyncPairGroupVM, SyncDelayGroupVM, SyncGainGroupVM, SyncFilterGroupVM, SyncEQGroupVM
            }.ForEach(it => { if (it.AutoActive) it.StartSync(data); });
        }
    }
}
