/*
 * Holds one audio device's full editable configuration as a bindable view model and passes each
 * edit on to the hardware. Each property setter stores its value, raises PropertyChanged, then
 * calls a private change helper and/or Notify; these send to the Controller only while its
 * WorkingState is Idle. The constructor subscribes to every per-channel object (mix cells,
 * outputs, filters, EQ bands), and those handlers also copy edits to channels linked by the active
 * sync group, using the shared syncInProgress flag to stop cascades. Clone loads a snapshot, and
 * SerializeMe and DeserialData save and read a versioned binary file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using ACME.Base;
using ACME.Device;
using ACME.Interface;
using ACME.ViewModel;
using NLog;

namespace ACME.Data {
    /// <summary>
    /// 设备数据
    /// </summary>
    public class DevData : BaseViewModel, IDeviceData {
        /// <summary>
        /// Source of TopViewModel, which is cast to MainViewModel wherever sync groups, sync modes
        /// or linked-channel lookups are needed.
        /// </summary>
        IContext context;
        IAudioAttribute dataDescription;
        IAudioDevice boundDevice;
        IController controller;
        protected OutputChannelData[] outputChannelDatas;
        protected InputChannelData[] inputChannelDatas;
        /// <summary>
        /// Input-to-output mix gains kept as one flat array of GainInCount * GainOutCount cells,
        /// with input i to output o at index i * GainOutCount + o; with 4 outputs, input 2 to
        /// output 1 is cell 9. The constructor fills it, Clone copies it by flat index and
        /// SerializeMe writes it in index order.
        /// </summary>
        protected GainSetting[] inoutChannelDatas;
        /// <summary>
        /// Entries offered for the main line-in selector; the LineInSource setter marks an entry
        /// current when its SrcType equals the selection and clears the flag on the rest.
        /// </summary>
        ObservableCollection<ILineInSource> allowLineInSources;
        ObservableCollection<ILineInSource> allowAuxLineInSources;
        /// <summary>
        /// One-based scenario index; the constructor starts it at 1 and Clone takes it from the
        /// snapshot.
        /// </summary>
        uint currentScenario;
        int totalVolumn;
        int highLineInVol;
        int lowLineInVol;
        int usbLineInVol;
        int btLineInVol;
        int spdifLineInVol;
        int btDefaultVol;
        int otgLineInVol;
        LineInSourceType lineInSource;
        LineInSourceType auxLineInSource;
        LineInFreqType lineInFreqSetting;
        bool bound;
        string btVersion;
        DefaultLineInSourceType defaultLineInSourceType;
        int noiseLevel;
        bool noiseLevelEnable;
        byte bootDelay;
        uint pwmFrequency;
        byte mainSourceVolDec;
        int superBaseVol;
        byte spdifUseType;
        IEQData baseIncEQ;
        ushort noiseLevelAttachTime;
        ushort noiseLevelDetachTime;
        /// <summary>
        /// Both this array and auth are sized to Consts.MAX_ScenarioCount, while Clone fills only
        /// the first DataDescription.ScenarioCount slots from the snapshot's Auth entries.
        /// </summary>
        string[] scenarioName;
        byte[] adcTrim;
        AuthSetting[] auth;
        SerialNo serialNo;
        /// <summary>
        /// True while a handler is copying an edit to linked channels. Those copies raise their own
        /// change events back into the same handlers, which still write to the device but skip the
        /// sync step while this is set, so one user edit spreads once instead of bouncing between
        /// linked channels. Every handler that sets it clears it again in a finally block.
        /// </summary>
        bool syncInProgress;

        #region 公共接口部分
        /// <summary>
        /// 设备描述
        /// </summary>
        public IAudioAttribute DataDescription {
            get { return dataDescription; }
            set {
                if (Equals(dataDescription, value)) {
                    return;
                }
                // EQCount, InCount, VisibleInCount, OutCount, MCUVersion, InputChannelsSetting,
                // Initialized and ExtraOutputCount are all computed from this object, so each is
                // announced after the swap.
                dataDescription = value;
                RaisePropertyChanged(nameof(EQCount));
                RaisePropertyChanged(nameof(InCount));
                RaisePropertyChanged(nameof(VisibleInCount));
                RaisePropertyChanged(nameof(OutCount));
                RaisePropertyChanged(nameof(MCUVersion));
                RaisePropertyChanged(nameof(InputChannelsSetting));
                RaisePropertyChanged(nameof(Initialized));
                RaisePropertyChanged(nameof(ExtraOutputCount));
                RaisePropertyChanged(nameof(DataDescription));

                //attach output eq
                for (uint i = 0; i < dataDescription.GainOutCount; i++) {
                    outputChannelDatas[i].EQCount = dataDescription.EQCount;
                }
                // Removing the handler before adding it leaves exactly one EQDataChanged
                // subscription per band, both for bands already wired in the constructor and for
                // bands that may exist only after the EQ count change; a bare += would make each
                // EQ edit on an already wired band write twice.
                foreach (OutputChannelData output in outputChannelDatas) {
                    foreach (IEQData eq in output.EQDatas) {
                        eq.PropertyChanged -= EQDataChanged;
                        eq.PropertyChanged += EQDataChanged;
                    }
                }
                // The Notify override has no case for this name, so the call only reaches
                // base.Notify after the events and EQ rewiring above.
                Notify("DataDescription");
            }
        }
        /// <summary>
        /// 绑定的物理设备
        /// </summary>
        public IAudioDevice BoundDevice {
            get { return boundDevice; }
            set {
                if (boundDevice != value) {
                    boundDevice = value;
                    RaisePropertyChanged(nameof(BoundDevice));
                    Notify("BoundDevice");
                }
            }
        }
        /// <summary>
        /// Handlers check its WorkingState and send to the device only when it is Idle, so
        /// switching it to another state lets code change many values in the model without one
        /// write per field.
        /// </summary>
        public IController Controller {
            get { return controller; }
            set {
                if (Equals(controller, value)) {
                    return;
                }
                controller = value;
                RaisePropertyChanged(nameof(Controller));
            }
        }

        public uint EQCount {
            get {
                // EQCount, InCount and OutCount fall back to 0 when no description is set, so
                // bindings read before initialisation see empty channel sets.
                return dataDescription?.EQCount ?? 0;
            }
        }

        public uint InCount {
            get { return dataDescription?.GainInCount ?? 0; }
        }

        /// <summary>
        /// Counts only input channels flagged Used, so it can be smaller than InCount; six inputs
        /// of which four are Used give 4.
        /// </summary>
        public uint VisibleInCount {
            get {
                if (dataDescription == null || dataDescription.InputChannelDatas == null) {
                    return 0;
                }
                return (uint)dataDescription.InputChannelDatas.Count(it => it.Used);
            }
        }

        public uint OutCount {
            get { return dataDescription?.GainOutCount ?? 0; }
        }

        /// <summary>
        /// Null when no description is set; SerializeMe writes this as the second string of the
        /// file header.
        /// </summary>
        public string MCUVersion {
            get { return dataDescription?.Attr.MachineNumber; }
        }

        public IOutputChannelData[] OutputChannelDatas {
            get {
                return outputChannelDatas;
            }
        }

        public IInputChannelData[] InputChannelDatas {
            get {
                return inputChannelDatas;
            }
        }

        public IGainSetting[] InoutChannelDatas {
            get {
                return inoutChannelDatas;
            }
        }

        /// <summary>
        /// Hands out the description's own collection, so edits to its items reach
        /// InputChannelChanged through the subscriptions made in the constructor.
        /// </summary>
        public ObservableCollection<IInputChannelData>
            InputChannelsSetting {
            get { return DataDescription.InputChannelDatas; }
        }

        /// <summary>
        /// 线路输入可允许选择的列表
        /// </summary>
        public ObservableCollection<ILineInSource> AllowLineInSources {
            get { return allowLineInSources; }
            set {
                if (Equals(allowLineInSources, value)) {
                    return;
                }
                allowLineInSources = value;
                RaisePropertyChanged(nameof(AllowLineInSources));
            }
        }

        /// <summary>
        /// AUX输入可允许选择的列表
        /// </summary>
        public ObservableCollection<ILineInSource> AllowAuxLineInSources {
            get { return allowAuxLineInSources; }
            set {
                if (Equals(allowAuxLineInSources, value)) {
                    return;
                }
                allowAuxLineInSources = value;
                RaisePropertyChanged(nameof(AllowAuxLineInSources));
            }
        }

        /// <summary>
        /// 场景
        /// index value based 1
        /// </summary>
        public uint CurrentScenario {
            get { return currentScenario; }
            set {
                if (currentScenario != value) {
                    currentScenario = value;
                    RaisePropertyChanged(nameof(CurrentScenario));
                    CurrentScenarioChanged();
                    Notify("CurrentScenario");
                }
            }
        }

        /// <summary>
        /// 总音量
        /// </summary>
        public int TotalVolumn {
            get { return totalVolumn; }
            set {
                if (totalVolumn != value) {
                    totalVolumn = value;
                    RaisePropertyChanged(nameof(TotalVolumn));
                    // TotalVolumnChange sends the value only when the description allows
                    // total-volume control and the controller is Idle; the Notify override has no
                    // case for this name and just forwards it.
                    TotalVolumnChange(this, null);
                    Notify("TotalVolumn");
                }
            }
        }

        /// <summary>
        /// 高电平线路输入的线性音量
        /// </summary>
        public int HighLineInVol {
            get { return highLineInVol; }
            set {
                if (highLineInVol != value) {
                    highLineInVol = value;
                    RaisePropertyChanged(nameof(HighLineInVol));
                    // Each line-in volume setter passes its own source type, cast to a byte, so
                    // LineInVolumnChange can address that input; all six share this pattern and
                    // the same gating on AllowLineInSourceTypeSetting and Idle.
                    LineInVolumnChange(value, (byte)LineInSourceType.HighLineIn);
                    Notify("HighLineInVol");
                }
            }
        }

        /// <summary>
        /// 低电平线路输入的线性音量
        /// </summary>
        public int LowLineInVol {
            get { return lowLineInVol; }
            set {
                if (lowLineInVol != value) {
                    lowLineInVol = value;
                    RaisePropertyChanged(nameof(LowLineInVol));
                    LineInVolumnChange(value, (byte)LineInSourceType.LowLineIn);
                    Notify("LowLineInVol");
                }
            }
        }

        /// <summary>
        /// USB线路输入的线性音量
        /// </summary>
        public int USBLineInVol {
            get { return usbLineInVol; }
            set {
                if (usbLineInVol != value) {
                    usbLineInVol = value;
                    RaisePropertyChanged(nameof(USBLineInVol));
                    LineInVolumnChange(value, (byte)LineInSourceType.USBLineIn);
                    Notify("USBLineInVol");
                }
            }
        }

        /// <summary>
        /// BT线路输入的线性音量
        /// </summary>
        public int BTLineInVol {
            get { return btLineInVol; }
            set {
                if (btLineInVol != value) {
                    btLineInVol = value;
                    RaisePropertyChanged(nameof(BTLineInVol));
                    LineInVolumnChange(value, (byte)LineInSourceType.BTLineIn);
                    Notify("BTLineInVol");
                }
            }
        }

        /// <summary>
        /// SPDIF线路输入的线性音量
        /// </summary>
        public int SPDIFLineInVol {
            get { return spdifLineInVol; }
            set {
                if (spdifLineInVol != value) {
                    spdifLineInVol = value;
                    RaisePropertyChanged(nameof(SPDIFLineInVol));
                    LineInVolumnChange(value, (byte)LineInSourceType.SPDIFLineIn);
                    Notify("SPDIFLineInVol");
                }
            }
        }

        /// <summary>
        /// 2.0新加
        /// OTG线路输入的线性音量
        /// </summary>
        public int OTGLineInVol {
            get { return otgLineInVol; }
            set {
                if (otgLineInVol != value) {
                    otgLineInVol = value;
                    RaisePropertyChanged(nameof(OTGLineInVol));
                    LineInVolumnChange(value, (byte)LineInSourceType.OTGLineIn);
                    Notify("OTGLineInVol");
                }
            }
        }

        /// <summary>
        /// BT设备配对后的默认音量
        /// </summary>
        public int BTDefaultVol {
            get { return btDefaultVol; }
            set {
                if (btDefaultVol != value) {
                    btDefaultVol = value;
                    // No change helper is called for this volume, and the Notify override has no
                    // case for its name.
                    RaisePropertyChanged(nameof(BTDefaultVol));
                    Notify("BTDefaultVol");
                }
            }
        }

        /// <summary>
        /// 线路输入类型设置
        /// 输入类型
        /// </summary>
        public LineInSourceType LineInSource {
            get { return lineInSource; }
            set {
                if (lineInSource != value) {
                    lineInSource = value;
                    RaisePropertyChanged(nameof(LineInSource));
                    // Main is passed as a slot selector, not as a source; LineInSourceChange uses
                    // it to send lineInSource rather than auxLineInSource.
                    LineInSourceChange(this, (byte)LineInSourceType.Main);

                    // Keeps the IsCurrent flags of the offered entries in step with the new
                    // selection so a list bound to them shows the right choice.
                    foreach (ILineInSource item in AllowLineInSources) {
                        item.IsCurrent = (value == item.SrcType);
                    }
                    Notify("LineInSource");
                }
            }
        }

        public LineInSourceType AuxLineInSource {
            get { return auxLineInSource; }
            set {
                if (auxLineInSource != value) {
                    auxLineInSource = value;
                    RaisePropertyChanged(nameof(AuxLineInSource));
                    // Same flow as LineInSource, but the Aux slot makes LineInSourceChange send
                    // auxLineInSource, and the aux list's flags are updated.
                    LineInSourceChange(this, (byte)LineInSourceType.Aux);

                    foreach (ILineInSource item in AllowAuxLineInSources) {
                        item.IsCurrent = (value == item.SrcType);
                    }
                    Notify("AuxLineInSource");
                }
            }
        }

        /// <summary>
        /// 线路输入载波频率设置
        /// </summary>
        public LineInFreqType LineInFreqSetting {
            get { return lineInFreqSetting; }
            set {
                if (lineInFreqSetting != value) {
                    lineInFreqSetting = value;
                    RaisePropertyChanged(nameof(LineInFreqSetting));
                    Notify("LineInFreqSetting");
                }
            }
        }

        /// <summary>
        /// Sets defaults first, then builds every per-channel object from desc and subscribes to
        /// each one's changes; desc must supply the counts, input channel list and MinQValue, and
        /// ctx.TopViewModel must be a MainViewModel, since both are dereferenced here.
        /// </summary>
        public DevData(IContext ctx, IAudioAttribute desc) {
            allowLineInSources = new ObservableCollection<ILineInSource>();
            allowAuxLineInSources = new ObservableCollection<ILineInSource>();
            // Starting values: scenario 1, total volume 100, line-in volumes 60 except USB at 30,
            // both selectors on HighLineIn, noise gate enabled with attach 2000 and detach 100,
            // which already keeps attach at or above detach as the noise-time setters require.
            currentScenario = 1;
            totalVolumn = 100;
            highLineInVol = 60;
            lowLineInVol = 60;
            usbLineInVol = 30;
            btLineInVol = 60;
            spdifLineInVol = 60;
            btDefaultVol = 60;
            otgLineInVol = 60;
            lineInSource = LineInSourceType.HighLineIn;
            auxLineInSource = LineInSourceType.HighLineIn;
            defaultLineInSourceType = DefaultLineInSourceType.DefaultHighLineIn;
            noiseLevel = Consts.DefaultNoiseLevel;
            noiseLevelEnable = true;
            superBaseVol = 60;
            baseIncEQ = new EQData(0, 0, 0, 0);
            noiseLevelAttachTime = 2000;
            noiseLevelDetachTime = 100;
            scenarioName = new string[Consts.MAX_ScenarioCount];
            // ADC trim starts as 20 zero bytes; Clone copies snapshot bytes into this array one by
            // one instead of replacing it, so its length bounds how much trim a snapshot can
            // carry.
            adcTrim = new byte[20];
            auth = new AuthSetting[Consts.MAX_ScenarioCount];
            serialNo = new SerialNo();
            {
                context = ctx;
                dataDescription = desc;

                inoutChannelDatas = new GainSetting[desc.GainInCount * desc.GainOutCount];
                // The loops run output-major but the index is input-major, so consecutive cells
                // share an input; with 2 inputs and 3 outputs there are 6 cells and cell 4 is
                // input 1 to output 1. Each cell records its own input and output number so
                // InOutGainSettingChanged can address the device.
                for (uint outch = 0; outch < desc.GainOutCount; outch++) {
                    for (uint inch = 0; inch < desc.GainInCount; inch++) {
                        inoutChannelDatas[inch * desc.GainOutCount + outch] = new GainSetting(inch, outch);
                        inoutChannelDatas[inch * desc.GainOutCount + outch]
                            .PropertyChanged
                            += InOutGainSettingChanged;
                    }
                }

                outputChannelDatas = new OutputChannelData[desc.GainOutCount];
                for (uint ch = 0; ch < desc.GainOutCount; ch++) {
                    // Each output channel gets four kinds of subscription: its own properties
                    // (Pan, Delay, OutputType, Through), its channel gain, each of its EQ bands
                    // and both filters; SetDefault(false) runs only after these are in place.
                    OutputChannelData chd = new OutputChannelData(ch, desc);
                    outputChannelDatas[ch] = chd;
                    chd.PropertyChanged += Output_PropertyChanged;
                    chd.ChannelGain.PropertyChanged += OutGainSettingChanged;

                    for (int eq = 0; eq < desc.EQCount; eq++) {
                        chd.EQDatas[eq].PropertyChanged += EQDataChanged;
                    }
                    chd.Hpf.PropertyChanged += FilterDataChanged;
                    chd.Lpf.PropertyChanged += FilterDataChanged;
                    chd.SetDefault(false);
                    // The link status shown for a channel follows the auto-active group: the full
                    // sync group takes precedence over the gain sync group, and with neither
                    // auto-active nothing is shown.
                    var top = ctx.TopViewModel as MainViewModel;
                    if (top.SyncGroupVM.AutoActive) {
                        chd.CurrentShowLinkStatus = chd.SyncLinkStatus;
                    } else if (top.SyncGainGroupVM.AutoActive) {
                        chd.CurrentShowLinkStatus = chd.GainLinkStatus;
                    } else {
                        chd.CurrentShowLinkStatus = null;
                    }
                }
                (BaseIncEQ as EQData).MinQ = desc.MinQValue;
                BaseIncEQ.PropertyChanged += BaseIncEQChanged;

                // Subscriptions go on the description's own input channel objects, so
                // InputChannelChanged sees edits wherever those objects are bound.
                foreach (IInputChannelData input in desc.InputChannelDatas) {
                    input.PropertyChanged += InputChannelChanged;
                }
                // ExtraMixGain is built only when there are extra outputs and otherwise stays
                // null; Clone's extra-mix loop then runs zero times. Each extra output gets one
                // GainSetting per gain input, reached as ExtraMixGain[output][input].
                if (ExtraOutputCount > 0) {
                    ExtraMixGain = new List<IGainSetting>[ExtraOutputCount];
                    for (uint ch = 0; ch < ExtraOutputCount; ch++) {
                        ExtraMixGain[ch] = new List<IGainSetting>();
                        for (uint inch = 0; inch < desc.GainInCount; inch++) {
                            GainSetting gs = new GainSetting(inch, ch);
                            gs.PropertyChanged += ExGain_PropertyChanged;
                            ExtraMixGain[ch].Add(gs);
                        }
                    }
                }

                // Only OTGChargeEnabled changes are acted on, and only while the controller is
                // Idle and the device both allows OTG and supports charging over it; the sender is
                // read as a DeviceDescription to get those flags.
                if (desc is INotifyPropertyChanged) {
                    (desc as INotifyPropertyChanged).PropertyChanged += (s, e) => {
                        if ((Controller.WorkingState == DeviceWorkingState.Idle) &&
                            (e.PropertyName == "OTGChargeEnabled")) {
                            DeviceDescription device = s as DeviceDescription;
                            if (device.AllowOTG && device.OTGSupportCharge) {
                                Controller.WrietOTGRechargable(device.OTGChargeEnabled);
                            }
                        }
                    };
                }
            }

        }

        /// <summary>
        /// Sends one extra-output mix cell on a Gain change while Idle; the cell's output number is
        /// the extra-output index given in the constructor, not a main output number.
        /// </summary>
        private void ExGain_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            GainSetting setting = sender as GainSetting;
            if (setting != null) {
                if ((Controller?.WorkingState == DeviceWorkingState.Idle) && (e.PropertyName == "Gain")) {
                    Controller?.WriteExtraGainMixValue(setting.InputChannelNo.Value,
                        setting.OutputChannelNo.Value, setting.Gain);
                }
            }
        }

        private LoadDataErrorReason CheckCloneCompatibility(IDataDTO dto) {
            return LoadDataErrorReason.NoError;
        }

        /// <summary>
        /// Copies a snapshot into this model. envData brings scenario names, auth, volumes,
        /// sources, noise gate, boot delay, PWM, boost EQ and ADC trim; channelData brings volumes
        /// and sources plus SPDIF use, output channels, the mix matrix and extra mixes. With
        /// ifWriteDown set and the device connected, everything is then sent at once through
        /// WriteAll.
        /// </summary>
        public void Clone(IDataDTO data, bool ifWriteDown, bool checkAuth, bool envData = true, bool channelData = true) {
            if (checkAuth && CheckCloneCompatibility(data) != LoadDataErrorReason.NoError) {
                throw new Exception("Message.FileNotCompatable");
            }
            // The Dan flag is removed from both the sync mode and the delay sync mode before any
            // value is copied; other flags are left as they were.
            if (context.TopViewModel != null) {
                (context.TopViewModel as MainViewModel).CurrentSyncMode &= ~SyncMode.Dan;
                (context.TopViewModel as MainViewModel).CurrentDelaySyncMode &= ~SyncMode.Dan;
            }
            // The previous AllowCommunicate value is saved and restored in finally, so an
            // exception part-way through the copy does not leave communication switched off.
            bool communicate = BoundDevice.AllowCommunicate;
            BoundDevice.AllowCommunicate = false;
            try {
                if (envData) {
                    CurrentScenario = data.CurrentScenario;
                    // Each scenario's name is taken from the snapshot. An encrypted incoming entry
                    // whose Flag and Pw match an existing local entry that is already unlocked
                    // only renames that local entry, keeping its unlocked state; every other case
                    // replaces the local entry with the snapshot's object, so a locked local entry
                    // or one with another password is overwritten.
                    for (int item = 0; item < DataDescription.ScenarioCount; item++) {
                        ScenarioName[item] = data.Auth[item].Name;
                        AuthSetting currentAuth = Auth[item];
                        if ((currentAuth != null) && (data.Auth[item].IsEncrypted)) {
                            if ((currentAuth.Flag == data.Auth[item].Flag) &&
                                (currentAuth.Pw == data.Auth[item].Pw) && (currentAuth.IsUnLock)) {
                                currentAuth.Name = data.Auth[item].Name;
                            } else {
                                Auth[item] = data.Auth[item];
                            }
                        } else {
                            Auth[item] = data.Auth[item];
                        }
                    }

                    TotalVolumn = data.TotalVolumn;
                    HighLineInVol = data.HighLineInVol;
                    LowLineInVol = data.LowLineInVol;
                    USBLineInVol = data.USBLineInVol;
                    BTLineInVol = data.BTLineInVol;
                    SPDIFLineInVol = data.SPDIFLineInVol;
                    OTGLineInVol = data.OTGLineInVol;
                    BTDefaultVol = data.BTDefaultVol;
                    LineInSource = data.LineInSource;
                    DefaultLineInSource = data.DefaultLineInSource;
                    AuxLineInSource = data.AuxLineInSource;
                    NoiseLevel = data.NoiseLevel;
                    NoiseLevelEnable = data.NoiseLevelEnable;
                    BootVoiceDelay = data.BootVoiceDelay;
                    PWMFrequency = data.PWMFrequency;
                    SuperBaseVol = data.SuperBaseVol;
                    MainSourceDec = data.MainSourceDec;
                    // The boost EQ goes through BatchSetBaseIncEQ so that InBatchMode suppresses
                    // the per-field writes in BaseIncEQChanged while its four values change.
                    BatchSetBaseIncEQ(data.BaseIncEQ.GainBak, data.BaseIncEQ.Gain,
                        data.BaseIncEQ.Frequency, data.BaseIncEQ.QValue);
                    // Going through SetNoiseLevelTime raises attach to detach if the snapshot
                    // stored attach lower.
                    SetNoiseLevelTime(data.NoiseLevelAttachTime, data.NoiseLevelDetachTime);

                    // Handlers come off the old entries before the list is cleared, so discarded
                    // entries stop sending volumes. The snapshot's own entry objects are then
                    // added, not copies; only the main list subscribes LineInSourceChangedEvent,
                    // and IsCurrent is set on the matching entry without clearing it on the
                    // others.
                    foreach (ILineInSource value in this.AllowLineInSources) {
                        (value as INotifyPropertyChanged).PropertyChanged -= LineInSourceChangedEvent;
                    }
                    this.AllowLineInSources.Clear();
                    foreach (ILineInSource value in data.AllowLineInSources) {
                        if (value.SrcType == data.LineInSource) {
                            value.IsCurrent = true;
                        }
                        this.AllowLineInSources.Add(value);
                        (value as INotifyPropertyChanged).PropertyChanged +=
                            LineInSourceChangedEvent;
                    }

                    this.AllowAuxLineInSources.Clear();
                    foreach (ILineInSource value in data.AllowAuxLineInSources) {
                        if (value.SrcType == data.AuxLineInSource) {
                            value.IsCurrent = true;
                        }
                        this.AllowAuxLineInSources.Add(value);
                    }
                    // Only as many trim bytes as the snapshot holds are copied; any further local
                    // bytes keep their values.
                    for (int item = 0; item < data.ADCTrim.Length; item++) {
                        ADCTrim[item] = data.ADCTrim[item];
                    }
                }
                // When envData already copied them, the repeated volume and source assignments
                // here find equal values and those setters return without raising anything.
                if (channelData) {
                    TotalVolumn = data.TotalVolumn;
                    HighLineInVol = data.HighLineInVol;
                    LowLineInVol = data.LowLineInVol;
                    USBLineInVol = data.USBLineInVol;
                    BTLineInVol = data.BTLineInVol;
                    SPDIFLineInVol = data.SPDIFLineInVol;
                    OTGLineInVol = data.OTGLineInVol;
                    BTDefaultVol = data.BTDefaultVol;
                    LineInSource = data.LineInSource;
                    DefaultLineInSource = data.DefaultLineInSource;
                    AuxLineInSource = data.AuxLineInSource;
                    NoiseLevel = data.NoiseLevel;
                    NoiseLevelEnable = data.NoiseLevelEnable;
                    BootVoiceDelay = data.BootVoiceDelay;
                    SPDIFUseType = data.SPDIFUseType;

                    foreach (ILineInSource value in this.AllowLineInSources) {
                        (value as INotifyPropertyChanged).PropertyChanged -= LineInSourceChangedEvent;
                    }
                    this.AllowLineInSources.Clear();
                    foreach (ILineInSource value in data.AllowLineInSources) {
                        if (value.SrcType == data.LineInSource) {
                            value.IsCurrent = true;
                        }
                        this.AllowLineInSources.Add(value);
                        (value as INotifyPropertyChanged).PropertyChanged +=
                            LineInSourceChangedEvent;
                    }

                    this.AllowAuxLineInSources.Clear();
                    foreach (ILineInSource value in data.AllowAuxLineInSources) {
                        if (value.SrcType == data.AuxLineInSource) {
                            value.IsCurrent = true;
                        }
                        this.AllowAuxLineInSources.Add(value);
                    }
                    SuperBaseVol = data.SuperBaseVol;
                    MainSourceDec = data.MainSourceDec;

                    //output
                    BatchSetBaseIncEQ(data.BaseIncEQ.GainBak, data.BaseIncEQ.Gain,
                        data.BaseIncEQ.Frequency, data.BaseIncEQ.QValue);
                    SetNoiseLevelTime(data.NoiseLevelAttachTime, data.NoiseLevelDetachTime);

                    // Output channels are copied pairwise up to the smaller count, so extra
                    // snapshot channels are ignored and extra local channels keep their settings.
                    // CopyTo sets properties on the live channel objects, so their change handlers
                    // run as for an edit.
                    for (uint ch = 0; ch < Math.Min(data.OutCount, OutCount); ch++) {
                        IOutputChannelData och = OutputChannelDatas[ch];
                        data.OutputChannelDatas[ch].CopyTo(och);
                    }

                    //in out
                    for (uint inoutch = 0;
                         inoutch < Math.Min(InoutChannelDatas.Length, data.InoutChannelDatas.Length); inoutch++) {
                        InoutChannelDatas[inoutch].Gain = data.InoutChannelDatas[inoutch].Gain;
                    }

                    //extra mix gain
                    for (uint outch = 0; outch < ExtraOutputCount; outch++) {
                        for (int i = 0; i < InCount; i++) {
                            ExtraMixGain[outch][i].Gain = data.ExtraMixGain[outch][i].Gain;
                        }
                    }
                }
            } finally {
                BoundDevice.AllowCommunicate = communicate;
            }
            //write down to mcu
            if (BoundDevice.ActualConnected && ifWriteDown) {
                Controller.WriteAll();
            }
        }

        /// <summary>
        /// Clone subscribes this to the main list's entries; a Vol change is sent under that
        /// entry's source type with the same gating as the per-source volume properties.
        /// </summary>
        private void LineInSourceChangedEvent(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "Vol") {
                ILineInSource source = sender as ILineInSource;
                if (source != null) {
                    LineInVolumnChange(source.Vol, (byte)source.SrcType);
                }
            }
        }

        /// <summary>
        /// Layout, written with BinaryWriter in UTF-8: app version, MCUVersion, InCount, OutCount,
        /// the total InCount + OutCount + InCount*OutCount (2 in, 4 out gives 14), EQCount; one
        /// gain per mix cell in flat order; then per output: type byte, gain, delay, pan, through,
        /// HPF type, slope, frequency, LPF type, slope, frequency, and Gain, Frequency, QValue per
        /// EQ band. DeserialData reads the same order.
        /// </summary>
        public void SerializeMe(string fileName) {
            // FileMode.Create replaces any existing file, and any exception while writing is
            // rethrown as an IOException carrying the original message.
            using (var sr = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
                using (var bw = new BinaryWriter(sr, System.Text.Encoding.UTF8)) {
                    try {
                        // The entry assembly's version comes first; DeserialData compares it with
                        // the reading app's version and uses it to decide which optional fields
                        // follow.
                        bw.Write(Assembly.GetEntryAssembly().GetName().Version.ToString());
                        bw.Write(MCUVersion);
                        bw.Write(InCount);
                        bw.Write(OutCount);
                        bw.Write(InCount + OutCount + (InCount * OutCount));
                        bw.Write(EQCount);

                        for (int i = 0; i < inoutChannelDatas.Length; i++) {
                            GainSetting dt = inoutChannelDatas[i];
                            bw.Write(dt.Gain);
                        }

                        for (int i = 0; i < outputChannelDatas.Length; i++) {
                            OutputChannelData dt = outputChannelDatas[i];
                            bw.Write((byte)dt.OutputType);
                            bw.Write(dt.ChannelGain.Gain);
                            bw.Write(dt.Delay);
                            bw.Write(dt.Pan);
                            bw.Write(dt.Through);
                            bw.Write((byte)dt.Hpf.FilterType);
                            bw.Write((byte)dt.Hpf.FilterSloper);
                            bw.Write(dt.Hpf.Frequency);
                            bw.Write((byte)dt.Lpf.FilterType);
                            bw.Write((byte)dt.Lpf.FilterSloper);
                            bw.Write(dt.Lpf.Frequency);
                            for (int eq = 0; eq < dt.EQCount; eq++) {
                                IEQData deq = dt.EQDatas[eq];
                                bw.Write(deq.Gain);
                                bw.Write(deq.Frequency);
                                bw.Write(deq.QValue);
                            }
                        }
                    } catch (Exception ex) {
                        throw new System.IO.IOException("导出文件失败, 出错原因:" + ex.Message);
                    }
                }
            }
        }

        public IDataDTO DeserialData(string fileName) {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                using (var br = new BinaryReader(fs, System.Text.Encoding.UTF8)) {
                    try {
                        var fileVersion = Version.Parse(br.ReadString());
                        var appVersion = Assembly.GetEntryAssembly().GetName().Version;
                        if (fileVersion.CompareTo(appVersion) > 0) {
                            throw new FileVersionTooHighException(fileVersion.ToString(), appVersion.ToString());
                        }
                        string machineType = null;
                        if (fileVersion.CompareTo(new Version(2, 3, 0, 0)) >= 0) {
                            machineType = br.ReadString();
                        }
                        uint inCount = br.ReadUInt32();
                        uint outCount = br.ReadUInt32();
                        // The stored total is read only to step past it; the DTO's sizes come from
                        // inCount, outCount and eqCount.
                        var len = br.ReadUInt32();
                        uint eqCount = br.ReadUInt32();
                        DataDTO ret = new DataDTO(inCount, outCount, eqCount, machineType);
                        // The loops run over the DTO built from the header counts, so the body
                        // must have been written with those same counts or every later read falls
                        // out of step.
                        for (int i = 0; i < ret.InoutChannelDatas.Length; i++) {
                            ret.InoutChannelDatas[i].Gain = br.ReadUInt32();
                        }

                        for (int ch = 0; ch < ret.OutputChannelDatas.Length; ch++) {
                            IOutputChannelData dt = ret.OutputChannelDatas[ch];
                            if (fileVersion.CompareTo(new Version(2, 2, 0, 2)) > 0) {
                                dt.OutputType = (OutputType)br.ReadByte();
                            }
                            dt.ChannelGain.Gain = br.ReadUInt32();
                            dt.Delay = br.ReadUInt32();
                            dt.Pan = br.ReadInt32();
                            dt.Through = br.ReadBoolean();
                            dt.Hpf.FilterType = (FilterType)br.ReadByte();
                            dt.Hpf.FilterSloper = (FilterSloperValue)br.ReadByte();
                            dt.Hpf.Frequency = br.ReadUInt32();
                            dt.Lpf.FilterType = (FilterType)br.ReadByte();
                            dt.Lpf.FilterSloper = (FilterSloperValue)br.ReadByte();
                            dt.Lpf.Frequency = br.ReadUInt32();
                            for (int eq = 0; eq < dt.EQCount; eq++) {
                                IEQData deq = dt.EQDatas[eq];
                                deq.Gain = br.ReadInt32();
                                deq.Frequency = br.ReadUInt32();
                                deq.QValue = br.ReadUInt32();
                            }
                        }
                        return ret;
                    } catch (EndOfStreamException) {
                        throw new IOException("导入失败, 出错原因:文件长度错误, 可能该文件是其他版本程序导出的数据,");
                    } catch (Exception ex) when (!(ex is FileVersionTooHighException)) {
                        throw new IOException("导入失败, 出错原因:" + ex.Message);
                    }
                }
            }
        }

        #endregion

        #region 暴露设备内部参数属性
        /// <summary>
        /// 是否已初始化
        /// 当设置了DataDescription后,便认为该对象已初始化
        /// </summary>
        public bool Initialized {
            get { return DataDescription != null; }
        }
        /// <summary>
        /// 连接默认容量数据
        /// </summary>
        public bool Bound {
            get { return bound; }
            set {
                if (bound != value) {
                    bound = value;
                    RaisePropertyChanged(nameof(Bound));
                    Notify("Bound");
                }
            }
        }
        /// <summary>
        /// BT版本
        /// </summary>
        public string BTVersion {
            get { return btVersion; }
            set {
                // Ordinal comparison, so a change only in letter case still counts as a new value.
                if (string.Equals(btVersion, value, StringComparison.Ordinal)) {
                    return;
                }
                btVersion = value;
                RaisePropertyChanged(nameof(BTVersion));
            }
        }
        /// <summary>
        /// 默认输入类型
        /// </summary>
        public DefaultLineInSourceType DefaultLineInSource {
            get { return defaultLineInSourceType; }
            set {
                if (defaultLineInSourceType != value) {
                    defaultLineInSourceType = value;
                    RaisePropertyChanged(nameof(DefaultLineInSource));
                    // DefaultLineInSourceChange sends the new default and also sends the matching
                    // source as the current main input.
                    DefaultLineInSourceChange(this, null);
                    Notify("DefaultLineInSource");
                }
            }
        }
        /// <summary>
        /// 静噪电平值
        /// </summary>
        public int NoiseLevel {
            get { return noiseLevel; }
            set {
                if (noiseLevel != value) {
                    noiseLevel = value;
                    RaisePropertyChanged(nameof(NoiseLevel));
                    // NoiseLevel and NoiseLevelEnable share this helper, which sends both values
                    // together, so changing either one writes both.
                    NoiseLevelChange(this, null);
                    Notify("NoiseLevel");
                }
            }
        }
        /// <summary>
        /// 静噪功能使能
        /// </summary>
        public bool NoiseLevelEnable {
            get { return noiseLevelEnable; }
            set {
                if (noiseLevelEnable != value) {
                    noiseLevelEnable = value;
                    RaisePropertyChanged(nameof(NoiseLevelEnable));
                    NoiseLevelChange(this, null);
                    Notify("NoiseLevelEnable");
                }
            }
        }
        /// <summary>
        /// 静噪延时，开机语音延时播放
        /// 因语音和播放的POP声干扰
        /// </summary>
        public byte BootVoiceDelay {
            get { return bootDelay; }
            set {
                if (bootDelay != value) {
                    bootDelay = value;
                    RaisePropertyChanged(nameof(BootVoiceDelay));
                    // BootVoiceDelayChange sends the stored delay only while the controller is
                    // Idle.
                    BootVoiceDelayChange(this, null);
                    Notify("BootVoiceDelay");
                }
            }
        }
        /// <summary>
        /// Private store behind PWMFrequency; it raises change events for both names so bindings to
        /// the public property update whichever way the value arrives.
        /// </summary>
        private uint pwm {
            get { return pwmFrequency; }
            set {
                if (pwmFrequency == value) {
                    return;
                }
                pwmFrequency = value;
                RaisePropertyChanged(nameof(PWMFrequency));
                RaisePropertyChanged(nameof(pwm));
            }
        }
        /// <summary>
        /// 功放器件频率设置
        /// </summary>
        public uint PWMFrequency {
            get { return pwm; }
            set {
                if (pwm != value) {
                    // The value is stored before PWMChange runs, so the helper reads the new pwm
                    // when it sends to the device.
                    pwm = value;
                    PWMChange(this, null);
                    Notify("PWMFrequency");
                }
                RaisePropertyChanged(nameof(PWMFrequency));
            }
        }
        /// <summary>
        /// 主音源衰减
        /// </summary>
        public byte MainSourceDec {
            get { return mainSourceVolDec; }
            set {
                if (mainSourceVolDec != value) {
                    mainSourceVolDec = value;
                    RaisePropertyChanged(nameof(MainSourceDec));
                    // The Notify override sends mainSourceVolDec for this name when Idle.
                    Notify("MainSourceDec");
                }
            }
        }
        /// <summary>
        /// 音效增强可调节音量
        /// </summary>
        public int SuperBaseVol {
            get { return superBaseVol; }
            set {
                if (superBaseVol != value) {
                    superBaseVol = value;
                    RaisePropertyChanged(nameof(SuperBaseVol));
                    Notify("SuperBaseVol");
                }
            }
        }
        /// <summary>
        /// MCU的SPDIF的数据口使用情况
        /// </summary>
        public byte SPDIFUseType {
            get { return spdifUseType; }
            set {
                if (spdifUseType != value) {
                    spdifUseType = value;
                    // SPDIFUseFiber is derived from this byte, so its change is announced too;
                    // Notify then sends the type to the device when Idle.
                    RaisePropertyChanged(nameof(SPDIFUseFiber));
                    RaisePropertyChanged(nameof(SPDIFUseType));
                    Notify("SPDIFUseType");
                }
            }
        }
        /// <summary>
        /// MCU的SPDIF的数据口使用情况
        /// </summary>
        public bool SPDIFUseFiber {
            // Fiber means type 0, and any other type reads as not fiber; setting false stores 1.
            // Type 2 reads false, and setting true then stores 0. Going through SPDIFUseType makes
            // the Notify override send the new type.
            get { return spdifUseType == 0; }
            set {
                if (SPDIFUseFiber != value) {
                    byte st = (byte)(value ? 0 : 1);
                    if (spdifUseType != st) {
                        SPDIFUseType = st;
                        Notify("SPDIFUseFiber");
                    }
                    RaisePropertyChanged(nameof(SPDIFUseFiber));
                }
            }
        }

        /// <summary>
        /// 输入基础音效
        /// </summary>
        public IEQData BaseIncEQ {
            get { return baseIncEQ; }
            set {
                if (Equals(baseIncEQ, value)) {
                    return;
                }
                baseIncEQ = value;
                RaisePropertyChanged(nameof(BaseIncEQ));
            }
        }

        /// <summary>
        /// 批量设置基础音量放大
        /// </summary>
        /// <param name="gate"></param>
        /// <param name="gain"></param>
        /// <param name="freq"></param>
        /// <param name="q"></param>
        public void BatchSetBaseIncEQ(int gate, int gain, uint freq, uint q) {
            // All four fields change while InBatchMode is set, so BaseIncEQChanged sends none of
            // them one by one; gate is stored into GainBak.
            BaseIncEQ.InBatchMode = true;
            BaseIncEQ.GainBak = gate;
            BaseIncEQ.Gain = gain;
            BaseIncEQ.Frequency = freq;
            BaseIncEQ.QValue = q;
            BaseIncEQ.InBatchMode = false;
            Notify("BaseIncEQ");
        }
        /// <summary>
        /// 批量设置噪音电平
        /// </summary>
        /// <param name="attach"></param>
        /// <param name="detach"></param>
        public void SetNoiseLevelTime(ushort attach, ushort detach) {
            // Attach 50 with detach 100 becomes 100 and 100. Attach is stored before detach, and
            // the property setters below also pull the other value along whenever the pair would
            // end with attach below detach.
            if (attach < detach) {
                //attach要比detach慢
                attach = detach;
            }
            NoiseLevelAttachTime = attach;
            NoiseLevelDetachTime = detach;
            Notify("NoiseLevelTime");
        }
        /// <summary>
        /// Keeps attach at or above detach: lowering attach below the current detach pulls detach
        /// down to the same value, and the nested setter then sends NoiseLevelTime. With attach
        /// 2000 and detach 100, setting attach to 50 leaves both at 50.
        /// </summary>
        public ushort NoiseLevelAttachTime {
            get { return noiseLevelAttachTime; }
            set {
                if (noiseLevelAttachTime != value) {
                    noiseLevelAttachTime = value;
                    RaisePropertyChanged(nameof(NoiseLevelAttachTime));
                    Notify("NoiseLevelAttachTime");

                    if (noiseLevelAttachTime < noiseLevelDetachTime) {
                        NoiseLevelDetachTime = value;
                    } else {
                        Notify("NoiseLevelTime");
                    }
                }
            }
        }
        /// <summary>
        /// Mirror rule: raising detach above the current attach pushes attach up to match. With
        /// attach 2000 and detach 100, setting detach to 2500 leaves both at 2500, and
        /// NoiseLevelTime is sent by the nested attach setter.
        /// </summary>
        public ushort NoiseLevelDetachTime {
            get { return noiseLevelDetachTime; }
            set {
                if (noiseLevelDetachTime != value) {
                    noiseLevelDetachTime = value;
                    RaisePropertyChanged(nameof(NoiseLevelDetachTime));
                    Notify("NoiseLevelDetachTime");

                    if (noiseLevelAttachTime < noiseLevelDetachTime) {
                        NoiseLevelAttachTime = value;
                    } else {
                        Notify("NoiseLevelTime");
                    }
                }
            }
        }
        /// <summary>
        /// 输出通道的个数
        /// </summary>
        public uint ExtraOutputCount {
            get { return DataDescription.ExtraOutputCount; }
        }
        /// <summary>
        /// 直通混合增益
        /// </summary>
        public List<IGainSetting>[] ExtraMixGain { get; }
        /// <summary>
        /// 场景名称
        /// </summary>
        public string[] ScenarioName {
            // Clone writes names into this array in place by index, so this setter runs only when
            // a whole new array is assigned.
            get { return scenarioName; }
            set {
                if (Equals(scenarioName, value)) {
                    return;
                }
                scenarioName = value;
                RaisePropertyChanged(nameof(ScenarioName));
            }
        }

        public byte[] InputSourceFactor {
            get { return null; }
            set { }
        }
        /// <summary>
        /// 输入调节参数
        /// </summary>
        public byte[] ADCTrim {
            get { return adcTrim; }
            set {
                if (Equals(adcTrim, value)) {
                    return;
                }
                adcTrim = value;
                RaisePropertyChanged(nameof(ADCTrim));
            }
        }
        /// <summary>
        /// 权限设置
        /// </summary>
        public AuthSetting[] Auth {
            get { return auth; }
            set {
                if (Equals(auth, value)) {
                    return;
                }
                auth = value;
                RaisePropertyChanged(nameof(Auth));
            }
        }
        /// <summary>
        /// 序列号
        /// </summary>
        public SerialNo SerialNo {
            get { return serialNo; }
            set {
                if (Equals(serialNo, value)) {
                    return;
                }
                serialNo = value;
                RaisePropertyChanged(nameof(SerialNo));
            }
        }
        #endregion

        /// <summary>
        /// 当场景改变后, memo:暂时按照旧方式,先不处理
        /// </summary>
        void CurrentScenarioChanged() {

        }

        /// <summary>
        /// Delegates to the main view model with GroupType.NONE and this device, which it uses to
        /// find channels linked to orig.
        /// </summary>
        public List<IOutputChannelData> GetWillSyncChannel(IOutputChannelData orig) {
            return (context.TopViewModel as MainViewModel).GetWillSyncChannel(orig, this, GroupType.NONE);
        }

        public List<IOutputChannelData> GetDelayWillSyncChannel(IOutputChannelData orig) {
            return (context.TopViewModel as MainViewModel).GetDelayWillSyncChannel(orig, this);
        }

        /// <summary>
        /// Runs when the controller is missing or Idle; with no controller every ?. call does
        /// nothing, so the edit stays in the model. Pan and Through are sent directly, Delay also
        /// drives delay-group sync, and OutputType also reworks mixing and filters for the channel.
        /// </summary>
        private void Output_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            OutputChannelData setting = sender as OutputChannelData;
            if (setting != null) {
                //由于批量修改导致的界面值变化，不应该需要及时写入MCU
                if ((Controller == null) || (Controller.WorkingState == DeviceWorkingState.Idle)) {
                    switch (e.PropertyName) {
                    case "Pan":
                        Controller?.WritePan(setting.OutputChannelNo, setting.Pan);
                        break;
                    case "Delay":
                        Controller?.WriteDelay(setting.OutputChannelNo, setting.Delay);
                        //向保存的动态读写
                        MainViewModel mainvm = context.TopViewModel as MainViewModel;
                        // Delay sync runs only when the delay group is active and not suspended
                        // and no sync is already running; the flag makes the linked channels' own
                        // Delay changes, which re-enter this handler, send their value without
                        // syncing again.
                        if (!syncInProgress && (mainvm?.SyncDelayGroupVM.Active == true) &&
                            (mainvm?.SyncDelayGroupVM.IsSuspend == false)) {
                            syncInProgress = true;
                            try {
                                List<IOutputChannelData> chs = mainvm.GetWillSyncChannel(setting, this, GroupType.DELAY);
                                if (chs.Count > 0) {
                                    //记录上次变化的值
                                    var saveValue = mainvm.SyncDelayGroupVM.SaveChannelOriginValue[setting.OutputChannelNo];
                                    //计算差值
                                    if (!mainvm.SyncDelayGroupVM.RelateKeepDiff) {
                                        mainvm.SyncDelayGroupVM.SaveChannelOriginValue[setting.OutputChannelNo] = setting.Delay;
                                    }

                                    // The difference is taken against the stored value for the
                                    // channel that changed, not against its previous live value.
                                    // With RelateKeepDiff off, the assignment above has just replaced that
                                    // stored value, so the difference still uses the copy read on
                                    // the line above it. Example: the stored value is 100 and the
                                    // new Delay is 150, so diff is 50. A linked channel whose
                                    // stored value is 40 then becomes 90.
                                    int diff = (int)(setting.Delay - saveValue);

                                    // Each linked channel gets its stored value plus diff, clamped
                                    // to 0..3000: diff 50 on stored 2980 gives 3030, which becomes
                                    // 3000, and diff -200 on stored 150 gives 0. With
                                    // RelateKeepDiff off, the stored value then follows the new
                                    // Delay, so the next edit measures from there.
                                    foreach (IOutputChannelData ch in chs) {
                                        uint chIndex = ch.OutputChannelNo;
                                        //取得源设置值
                                        int origVal = (int)(mainvm.SyncDelayGroupVM.SaveChannelOriginValue[chIndex]);
                                        //将差值加到源值上
                                        int nv = origVal + diff;
                                        if (nv < 0) {
                                            nv = 0;
                                        } else if (nv > 3000) {
                                            nv = 3000;
                                        }
                                        ch.Delay = (uint)nv;
                                        //混音混响拷贝绝对值,保存值反向更新
                                        if (!mainvm.SyncDelayGroupVM.RelateKeepDiff) {
                                            mainvm.SyncDelayGroupVM.SaveChannelOriginValue[ch.OutputChannelNo] = ch.Delay;
                                        }

                                    }

                                }
                            } catch {

                            } finally {
                                // The flag is cleared even when the empty catch has swallowed an
                                // exception, so later edits can sync again.
                                syncInProgress = false;
                            }
                        }
                        break;
                    case "OutputType":
                        // While the SDK adjusts mixing for the new type, WorkingState is
                        // OutputRouting, so handlers here that need Idle send nothing. Idle is
                        // restored before the batch mix write, which happens for every type except
                        // Mix, and before the filter adjustment, so any filter property that
                        // adjustment changes goes through FilterDataChanged and is written as it
                        // happens.
                        Controller?.WriteOuputType(setting.OutputChannelNo, setting.OutputType);
                        if (Controller != null) {
                            Controller.WorkingState = DeviceWorkingState.OutputRouting;
                            Controller.SDK.SetChannelOutputTypeAffectMix(this, setting.OutputChannelNo,
                                setting.OutputType);
                            Controller.WorkingState = DeviceWorkingState.Idle;
                            if (setting.OutputType != OutputType.Mix) {
                                Controller.WriteBatchMix(setting.OutputChannelNo);
                            }
                            Controller.SDK.SetChannelOutputTypeAffectFilter(this, setting.OutputChannelNo,
                                setting.OutputType);
                        }

                        break;
                    case "Through":
                        Controller?.WriteThrough(setting.OutputChannelNo, setting.Through);
                        break;
                    }
                }
            }
        }

        private void SetInputGainForOutputType(uint chno, List<InputType> tags, uint val, bool clearOther = true) {
            sbyte pos;
            foreach (InputType tag in tags) {
                if (DataDescription.InputPositions.ContainsKey(tag)) {
                    pos = DataDescription.InputPositions[tag];
                    if (pos >= 0) {
                        inoutChannelDatas[pos * OutCount + chno].Gain = val;
                    }
                }
            }

            if (clearOther) {
                foreach (InputType it in Enum.GetValues(typeof(InputType))) {
                    if ((!tags.Contains(it))
                      && DataDescription.InputPositions.ContainsKey(it)) {

                        pos = DataDescription.InputPositions[it];
                        if (pos >= 0)
                            inoutChannelDatas[pos * OutCount + chno].Gain = 0;
                    }
                }
            }
        }

        void InGainSettingChanged(object sender, PropertyChangedEventArgs e) {
            GainSetting setting = sender as GainSetting;
            if (setting != null) {
                if ((Controller.WorkingState == DeviceWorkingState.Idle) &&
                     (e.PropertyName == "Gain")) {
                    Controller.WriteGainInValue(setting.InputChannelNo.Value, setting.Gain);
                }
            }
        }

        /// <summary>
        /// Sends the channel's gain or mute while Idle, then, unless a sync is running, copies the
        /// change to channels linked by the first active group in the order gain group, full sync
        /// group, pair group, provided that group includes gain and is not suspended.
        /// </summary>
        private void OutGainSettingChanged(object sender, PropertyChangedEventArgs e) {
            GainSetting setting = sender as GainSetting;
            if (setting != null) {
                if (Controller.WorkingState == DeviceWorkingState.Idle) {
                    if (e.PropertyName == "Gain") {
                        Controller.WriteGainOutValue(setting.OutputChannelNo.Value, setting.Gain);
                    }
                    if (e.PropertyName == "Mute") {
                        Controller.WriteMute(setting.OutputChannelNo.Value, setting.Mute);
                    }
                }

                MainViewModel topmodel = (context.TopViewModel as MainViewModel);
                //有同步组存在
                if (syncInProgress) {
                    return;
                }
                //其中一个开启
                ISyncGroupViewModel activeGroup = null;
                if (topmodel.SyncGainGroupVM.Active) {
                    activeGroup = topmodel.SyncGainGroupVM;
                } else if (topmodel.SyncGroupVM.Active) {
                    activeGroup = topmodel.SyncGroupVM;
                } else if (topmodel.SyncPairGroupVM.Active) {
                    activeGroup = topmodel.SyncPairGroupVM;
                }

                if (activeGroup != null && (!activeGroup.IsSuspend) && (activeGroup.IncludeGain)) {
                    syncInProgress = true;
                    try {
                        List<IOutputChannelData> chs = topmodel.GetWillSyncChannel(setting.Channel, this, GroupType.GAIN);
                        if (chs.Count > 0) {
                            switch (e.PropertyName) {
                            case "Mute":
                                // Mute is copied only under absolute policy; a relative group
                                // leaves the linked channels' mute unchanged.
                                if (!activeGroup.RelatePolicy) {
                                    foreach (IOutputChannelData ch in chs) {
                                        ch.ChannelGain.Mute = setting.Mute;
                                    }
                                }
                                break;
                            case "Gain":
                                //相对联动,
                                if (activeGroup.RelatePolicy) {
                                    //取得发射点通道的控制位置
                                    uint origChNo = setting.Channel.OutputChannelNo;
                                    //记录发射点的保存值
                                    uint sourceGain = (activeGroup is GainSyncGroupDefine) ? (activeGroup as GainSyncGroupDefine).SaveChannelOriginValue[origChNo]
                                                      : (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[origChNo].ChannelGain.Gain;
                                    // The source reference comes from the gain group's stored gain
                                    // or the channel group's stored channel copy; with
                                    // RelateKeepDiff off that stored value is replaced by the new
                                    // gain, while sourceGain still holds the earlier one.
                                    if (!activeGroup.RelateKeepDiff) {
                                        //保存最新的变化值
                                        if (activeGroup is GainSyncGroupDefine) {
                                            topmodel.SyncGainGroupVM.SaveChannelOriginValue[origChNo] = setting.Gain;
                                        } else {
                                            (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[origChNo].ChannelGain.Gain
                                          = setting.Gain;
                                        }
                                    }

                                    //计算出变化值的db间差,
                                    double sourceGainDb = CalcUtils.GainToDB(sourceGain);
                                    //计算出现在发射点变化值的db差值
                                    double diffDbValue = CalcUtils.GainToDB(setting.Gain) - sourceGainDb;

                                    //变化差值应用到所有接受点
                                    foreach (IOutputChannelData ch in chs) {
                                        // Relative linking works in decibels: the source's change
                                        // in dB is added to each receiver's stored level in dB and
                                        // converted back with DBToGain. A source stored at -6 dB
                                        // that moves to -3 dB gives +3 dB, so a receiver stored at
                                        // -10 dB goes to -7 dB. The result is capped at 4096.
                                        uint chIndex = ch.OutputChannelNo;
                                        //取得当前通道的db差值
                                        double receiveDbValue = CalcUtils.GainToDB((activeGroup is GainSyncGroupDefine) ? (activeGroup as GainSyncGroupDefine).SaveChannelOriginValue[chIndex] : (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[chIndex].ChannelGain.Gain);
                                        //差值相加,获取新的db值,即应用新的db值
                                        uint receiveNewGain = CalcUtils.DBToGain(receiveDbValue + diffDbValue);
                                        if (receiveNewGain < 0) {
                                            receiveNewGain = 0;
                                        } else if (receiveNewGain > 4096) {
                                            receiveNewGain = 4096;
                                        }
                                        ch.ChannelGain.Gain = receiveNewGain;
                                        //混音混响拷贝绝对值,保存值反向更新
                                        if (!activeGroup.RelateKeepDiff) {
                                            if (activeGroup is GainSyncGroupDefine) {
                                                topmodel.SyncGainGroupVM.SaveChannelOriginValue[chIndex] = receiveNewGain;
                                            } else {
                                                (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[chIndex].ChannelGain.Gain = receiveNewGain;
                                            }
                                        }
                                    }
                                } else {
                                    //混音混响拷贝绝对值,保存值反向更新, 没必要更新
                                    foreach (IOutputChannelData ch in chs) {
                                        // Absolute policy gives every linked channel the source's
                                        // raw gain and leaves the stored reference values
                                        // untouched.
                                        ch.ChannelGain.Gain = setting.Gain;
                                    }
                                }

                                break;
                            }
                        }


                    } catch {
                    } finally {
                        syncInProgress = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sends one mix cell on a Gain change while Idle; mix cells take part in no sync group.
        /// </summary>
        private void InOutGainSettingChanged(object sender, PropertyChangedEventArgs e) {
            GainSetting setting = sender as GainSetting;
            if (setting != null) {
                if ((Controller?.WorkingState == DeviceWorkingState.Idle) && (e.PropertyName == "Gain")) {
                    Controller?.WriteGainMixValue(setting.InputChannelNo.Value, setting.OutputChannelNo.Value,
                        setting.Gain);
                }
            }
        }

        /// <summary>
        /// Sends the filter unless it is mid-batch or the controller is not Idle, picking HPF or
        /// LPF by the object's type. It then copies the change to the full sync group or, failing
        /// that, the pair group, when that group includes filters and is not suspended.
        /// </summary>
        private void FilterDataChanged(object sender, PropertyChangedEventArgs e) {
            FilterData setting = sender as FilterData;
            if (setting != null) {
                if (!setting.InBatchMode) {
                    if (Controller?.WorkingState == DeviceWorkingState.Idle) {
                        if (setting is HpfFilterData) {
                            Controller.WriteHPF(setting.ChannelNo, setting.FilterType, setting.Frequency, setting.FilterSloper);
                        } else {
                            Controller.WriteLPF(setting.ChannelNo, setting.FilterType, setting.Frequency, setting.FilterSloper);
                        }
                    }
                }

                MainViewModel topmodel = (context.TopViewModel as MainViewModel);
                if (syncInProgress) {
                    return;
                }
                ISyncGroupViewModel activeGroup = null;
                if (topmodel.SyncGroupVM.Active) {
                    activeGroup = topmodel.SyncGroupVM;
                } else if (topmodel.SyncPairGroupVM.Active) {
                    activeGroup = topmodel.SyncPairGroupVM;
                }
                if ((activeGroup != null) && (activeGroup.IncludeFilter)
                     && (!activeGroup.IsSuspend)) {
                    syncInProgress = true;
                    try {
                        // Stored copy of the source channel, used as the reference point for
                        // relative frequency changes.
                        OutputChannelData baseCh = (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[setting.ChannelNo];
                        List<IOutputChannelData> chs = topmodel.GetWillSyncChannel(setting.Channel, this, GroupType.NONE);
                        foreach (IOutputChannelData ch in chs) {
                            IFilterData tf = setting is HpfFilterData ? ch.Hpf : ch.Lpf;
                            switch (e.PropertyName) {
                            case "FilterType":
                                tf.FilterType = setting.FilterType;
                                break;
                            case "Frequency":
                                // Relative frequency scales by ratio: source stored at 100 moving
                                // to 150 gives 1.5, so a receiver stored at 80 becomes 120; the
                                // product is truncated to an integer. Absolute policy copies the
                                // source frequency as is.
                                if (activeGroup.RelatePolicy) {
                                    //使用百分比计算
                                    uint basefreq = setting is HpfFilterData ? baseCh.Hpf.Frequency : baseCh.Lpf.Frequency;
                                    double sf = (double)setting.Frequency / (double)basefreq;
                                    int nv = (int)((setting is HpfFilterData ? (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[ch.OutputChannelNo].Hpf.Frequency : (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[ch.OutputChannelNo].Lpf.Frequency) * sf);
                                    if (nv < 0) {
                                        nv = 0;
                                    }
                                    tf.Frequency = (uint)nv;
                                } else {
                                    tf.Frequency = setting.Frequency;
                                }

                                break;
                            case "FilterSloper":
                                tf.FilterSloper = setting.FilterSloper;
                                break;
                            // Batch copies type, frequency and slope together through BatchSet,
                            // and skips channels that already match, so those raise nothing more.
                            // The frequency is copied as is here even under relative policy.
                            case "Batch":
                                if (tf.FilterType != setting.FilterType ||
                                     tf.Frequency != setting.Frequency ||
                                     tf.FilterSloper != setting.FilterSloper) {
                                    tf.BatchSet(setting.FilterType, setting.Frequency, setting.FilterSloper);
                                }
                                break;
                            }
                        }

                    } catch {
                    } finally {
                        syncInProgress = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores IfDefaultValue notifications, sends the band unless mid-batch or not Idle, then
        /// syncs using the same group choice as filters when that group includes EQ and is not
        /// suspended.
        /// </summary>
        private void EQDataChanged(object sender, PropertyChangedEventArgs e) {
            EQData setting = sender as EQData;
            if (setting != null) {
                //屏蔽此属性
                if (e.PropertyName == "IfDefaultValue") {
                    return;
                }
                if (!setting.InBatchMode) {
                    if (Controller?.WorkingState == DeviceWorkingState.Idle) {
                        Controller.WriteEQ(setting.ChannelNo, setting.No, setting.QValue, setting.Frequency, setting.Gain);
                    }
                }

                MainViewModel topmodel = (context.TopViewModel as MainViewModel);
                if (syncInProgress) {
                    return;
                }
                ISyncGroupViewModel activeGroup = null;
                if (topmodel.SyncGroupVM.Active) {
                    activeGroup = topmodel.SyncGroupVM;
                } else if (topmodel.SyncPairGroupVM.Active) {
                    activeGroup = topmodel.SyncPairGroupVM;
                }

                if ((activeGroup != null) && (activeGroup.IncludeEQ)
                     && (!activeGroup.IsSuspend)) {
                    syncInProgress = true;
                    try {
                        List<IOutputChannelData> chs = topmodel.GetWillSyncChannel(setting.Channel, this, GroupType.NONE);
                        // Stored copy of the edited band on the source channel; its Gain is the
                        // reference for relative EQ changes.
                        IEQData baseEQ = (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[setting.ChannelNo].EQDatas[(int)setting.No];

                        foreach (IOutputChannelData ch in chs) {
                            switch (e.PropertyName) {
                            case "QValue":
                                ch.EQDatas[(int)setting.No].QValue = setting.QValue;
                                break;
                            case "Gain":
                                // Relative EQ gain adds the source's change, measured from its
                                // stored gain, to each receiver's stored gain: stored 2 moving to
                                // 5 is +3, so a receiver stored at -1 becomes 2. No clamp is
                                // applied, and Q and frequency are always copied unchanged.
                                if (activeGroup.RelatePolicy) {
                                    int sourceGainDb = baseEQ.Gain;
                                    //计算出现在发射点变化值的db差值
                                    int diffDbValue = setting.Gain - sourceGainDb;
                                    //变化差值应用到所有接受点
                                    int receiveDbValue = (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[ch.OutputChannelNo].EQDatas[(int)setting.No].Gain + diffDbValue;
                                    ch.EQDatas[(int)setting.No].Gain = receiveDbValue;

                                } else {
                                    ch.EQDatas[(int)setting.No].Gain = setting.Gain;
                                }
                                break;
                            case "Frequency":
                                ch.EQDatas[(int)setting.No].Frequency = setting.Frequency;
                                break;
                            // Batch sets Q, frequency and gain in one BatchSet call, using the
                            // relative gain under relative policy, and skips bands that already
                            // hold those values.
                            case "Batch":
                                IEQData to = ch.EQDatas[(int)setting.No];
                                if (activeGroup.RelatePolicy) {
                                    int sourceGainDb = baseEQ.Gain;
                                    //计算出现在发射点变化值的db差值
                                    int diffDbValue = setting.Gain - sourceGainDb;
                                    //变化差值应用到所有接受点
                                    int receiveDbValue = (activeGroup as SyncGroupViewModel<OutputChannelData>).SaveChannelOriginValue[ch.OutputChannelNo].EQDatas[(int)setting.No].Gain + diffDbValue;
                                    if (to.QValue != setting.QValue ||
                                        to.Frequency != setting.Frequency ||
                                        to.Gain != receiveDbValue) {
                                        to.BatchSet(setting.QValue, setting.Frequency, receiveDbValue);
                                    }
                                } else {
                                    if (to.QValue != setting.QValue ||
                                    to.Frequency != setting.Frequency ||
                                    to.Gain != setting.Gain) {
                                        to.BatchSet(setting.QValue, setting.Frequency, setting.Gain);
                                    }
                                }
                                break;
                            }
                        }

                    } catch {
                    } finally {
                        syncInProgress = false;
                    }
                }
            }
        }

        /// <summary>
        /// sourceType picks the slot, Main sending lineInSource and any other value
        /// auxLineInSource; the slot number is passed along as the second argument. Nothing is sent
        /// unless the description allows source selection and the controller is Idle.
        /// </summary>
        private void LineInSourceChange(object sender, byte sourceType) {
            if (DataDescription.AllowLineInSourceTypeSetting) {
                if (Controller.WorkingState == DeviceWorkingState.Idle) {
                    Controller?.WriteLineInSource((sourceType == (uint)LineInSourceType.Main) ? lineInSource : auxLineInSource, sourceType);
                }
            }
        }

        private void TotalVolumnChange(object sender, PropertyChangedEventArgs e) {
            if (DataDescription.AllowTotalVolumnSetting) {
                if (Controller.WorkingState == DeviceWorkingState.Idle) {
                    Controller?.WriteTotalVolumn(totalVolumn);
                }
            }
        }

        private void LineInVolumnChange(int value, byte sourceType) {
            if (DataDescription.AllowLineInSourceTypeSetting) {
                if (Controller.WorkingState == DeviceWorkingState.Idle) {
                    Controller?.WriteLineInSourceVolume(value, sourceType);
                }
            }
        }

        /// <summary>
        /// Besides the default itself, the matching source is sent as the current main input; a
        /// default not among the five listed cases sends only the default.
        /// </summary>
        private void DefaultLineInSourceChange(object sender, PropertyChangedEventArgs e) {
            if (DataDescription.AllowLineInSourceTypeSetting) {
                if (Controller.WorkingState == DeviceWorkingState.Idle) {
                    Controller?.WriteDefaultLineInSource(DefaultLineInSource);
                    switch (DefaultLineInSource) {
                    case DefaultLineInSourceType.DefaultHighLineIn:
                        Controller?.WriteLineInSource(LineInSourceType.HighLineIn, (byte)LineInSourceType.Main);
                        break;
                    case DefaultLineInSourceType.DefaultLowLineIn:
                        Controller?.WriteLineInSource(LineInSourceType.LowLineIn, (byte)LineInSourceType.Main);
                        break;
                    case DefaultLineInSourceType.DefaultUSBLineIn:
                        Controller?.WriteLineInSource(LineInSourceType.USBLineIn, (byte)LineInSourceType.Main);
                        break;
                    case DefaultLineInSourceType.DefaultBTLineIn:
                        Controller?.WriteLineInSource(LineInSourceType.BTLineIn, (byte)LineInSourceType.Main);
                        break;
                    case DefaultLineInSourceType.DefaultSPDIFLineIn:
                        Controller?.WriteLineInSource(LineInSourceType.SPDIFLineIn, (byte)LineInSourceType.Main);
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Level and enable flag always go out together, whichever of them changed.
        /// </summary>
        private void NoiseLevelChange(object sender, PropertyChangedEventArgs e) {
            if (Controller.WorkingState == DeviceWorkingState.Idle) {
                Controller?.WriteNoiseLevel(noiseLevel, noiseLevelEnable);
            }
        }

        private void BootVoiceDelayChange(object sender, PropertyChangedEventArgs e) {
            if (Controller.WorkingState == DeviceWorkingState.Idle) {
                Controller?.WriteBootVoiceDelay(bootDelay);
            }
        }

        private void PWMChange(object sender, PropertyChangedEventArgs e) {
            if (Controller.WorkingState == DeviceWorkingState.Idle) {
                Controller?.WritePWM(pwm);
            }
        }

        /// <summary>
        /// Only Pan edits are sent, only for DeviceDescription-based devices that show input pan,
        /// and only while Idle; the call goes straight to the SDK with the controller's device.
        /// </summary>
        private void InputChannelChanged(object sender, PropertyChangedEventArgs e) {
            if (DataDescription is DeviceDescription) {
                var device = DataDescription as DeviceDescription;
                InputChannelData data = sender as InputChannelData;
                if (data != null) {
                    if ((Controller.WorkingState == DeviceWorkingState.Idle) && (e.PropertyName == "Pan")) {
                        if (device.ShowInputChannelPan) {
                            Controller.SDK.SetInputChannelPan(Controller.Device, data.InputChannelNo, data.Pan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the whole boost EQ object on any change except IfDefaultValue and except while
        /// InBatchMode is set.
        /// </summary>
        private void BaseIncEQChanged(object sender, PropertyChangedEventArgs e) {
            EQData setting = sender as EQData;
            if (setting != null) {
                //屏蔽此属性.
                if (e.PropertyName == "IfDefaultValue") {
                    return;
                }
                if (!setting.InBatchMode) {
                    if (Controller?.WorkingState == DeviceWorkingState.Idle) {
                        Controller.WriteBaseIncEQ(setting);
                    }
                }
            }
        }
        /// <summary>
        /// Central hook for named settings: while Idle, the four names below send their value to
        /// the device, and every name, listed or not, then reaches base.Notify. SuperBaseVol is
        /// cast to a byte, so in the default unchecked context a stored 300 would go out as 44.
        /// </summary>
        public override void Notify(string prop) {
            if (Controller?.WorkingState == DeviceWorkingState.Idle) {
                switch (prop) {
                case "MainSourceDec":
                    Controller.WriteMainSourceDec(mainSourceVolDec);
                    break;
                case "SuperBaseVol":
                    Controller.WriteSuperBaseVol((byte)superBaseVol);
                    break;
                case "NoiseLevelTime":
                    Controller.WriteNoiseLevelTime(noiseLevelAttachTime, noiseLevelDetachTime);
                    break;
                case "SPDIFUseType":
                    Controller.WriteSPDIFUseType(SPDIFUseType);
                    break;
                }
            }
            base.Notify(prop);
        }
    }
}
