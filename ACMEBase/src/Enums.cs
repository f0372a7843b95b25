using System;

namespace ACME.Base {
    public enum ConnectDeviceResult {
        NA = -1,
        Success = 0,
        NoActualDevice = 1,
        Reject = 2,
        TimeoutFail = 3,
        ErrorFail = 4,
        NotFound = NoActualDevice,
        NotSupported = Reject,
        /// <summary>
        /// The connect lock (a named semaphore) or the updater slot could not be had, so the device
        /// was not tried or was closed again; not a device timeout.
        /// </summary>
        SingnalLightFailed = 5,
    }

    public enum ConnectionState {
        UNKNOWN = -1,
        DISCONNECT = 0,
        CONNECTING = 1,
        CONNECTED = 2,
        DISCONNECTING = 3,
        DETECTING = 4,
        Connected = CONNECTED,
        ConnectedAndNormal = CONNECTED,
        Disconnected = DISCONNECT,
        NotConnected = DISCONNECT,
    }

    public enum DataFromSource {
        NA = 0,
        DEVICE = 1,
        FILE = 2,
        INPUT = 3,
        Unknown = NA,
        MCU = DEVICE,
    }

    public enum DataIntType {
        NAN = 0,
        UBYTE = 1,
        UINT16 = 2,
        UINT32 = 3,
        UINT64 = 4,
        BYTE = 5,
        INT16 = 6,
        INT32 = 7,
        INT64 = 8,
        _1byte = UBYTE,
        _2byte = UINT16,
        _4byte = UINT32,
    }

    public enum DefaultLineInSourceType {
        Off = 0,
        High = 1,
        Low = 2,
        BlueTooth = 3,
        USB = 4,
        SPDIF = 5,
        OTG = 6,
        Player = 7,
        DefaultHighLineIn = High,
        DefaultLowLineIn = Low,
        DefaultBTLineIn = BlueTooth,
        DefaultUSBLineIn = USB,
        DefaultSPDIFLineIn = SPDIF,
    }

    public enum DelayUnit {
        MS = 0,
        CM = 1,
    }

    public enum DeviceSyncState {
        NONE = 0,
        SYNCSETTING = 1,
        /// <summary>
        /// The four names are what the sync code sets. MainWindowBase tests SyncState against
        /// default (NONE) to ignore edits while a sync runs, so the running states (PENDING, MULTI)
        /// are SYNCSETTING and the finished ones (IDLE, UNLOCK) are NONE.
        /// </summary>
        IDLE = NONE,
        UNLOCK = NONE,
        PENDING = SYNCSETTING,
        MULTI = SYNCSETTING,
    }

    public enum DeviceWorkingState {
        UNKNOWN = -1,
        IDLE = 0,
        READING = 1,
        WRITING = 2,
        LOADING = 3,
        COPYING = 4,
        Idle = IDLE,
        Free = IDLE,
        FREE = IDLE,
        /// <summary>
        /// Busy is held while the device's data is read into the program (ReadAll,
        /// ReadAuthEnvInfo).
        /// </summary>
        Busy = LOADING,
        Receiving = READING,
        Sending = WRITING,
        Writing = WRITING,
        /// <summary>
        /// Held while one channel's EQ is copied to another in a sync, before the batch write.
        /// </summary>
        IM = COPYING,
        USING = COPYING,
        ParsingCommand = 5,
        /// <summary>
        /// Held while the SDK changes the mix gains for a new output type, so they are not
        /// written one by one.
        /// </summary>
        OutputRouting = 6,
    }

    public enum FailReason {
        SUCCESS = 0,
        DISCONNECT = 1,
        WRONGFUNCTION = 2,
        WRONGSUBFUNCTION = 3,
        BADPARAM = 4,
        BADLENGTH = 5,
        BADCONTENT = 6,
        BUZY = 7,
        NULLPARAMETER = 8,
        NOTSUPPORT = 9,
        WRITEERROR = 10,
        READERROR = 11,
        OUTOFINDEX = 12,
        BADCRC = 13,
        BADDEVICEADDR = 14,
        BADFRAMELENGTH = 15,
        READONLY = 16,
        /// <summary>
        /// No value 17 is defined; the numbers may match codes on the wire, so keep them as they
        /// are.
        /// </summary>
        NEEDAUTH = 18,
        CANCEL = 19,
        FAIL = 99,
        NoError = SUCCESS,
        NONE = SUCCESS,
        None = SUCCESS,
        DeviceNotConnect = DISCONNECT,
        InvalidParameter = BADPARAM,
        NotAllow = NOTSUPPORT,
        OutofRangeParamter = OUTOFINDEX,
        NeedUnlock = NEEDAUTH,
        UserCancel = CANCEL,
        /// <summary>
        /// The reasons below come from the program, not from the device, so they start above FAIL
        /// and leave the device's codes free.
        /// </summary>
        NotMatchedSDK = 100,
        Exception = 101,
        PartialError = 102,
        PasswordWrong = 103,
    }

    public enum FilterSloperValue {
        dbOff = 0,
        db6 = 1,
        db12 = 2,
        db18 = 3,
        db24 = 4,
        db30 = 5,
        db36 = 6,
        db42 = 7,
        db48 = 8,
        NonFilter = dbOff,
        SixDB = db6,
        e6bBPO = db6,
        SLOPE_12dB_Oct = db12,
        /// <summary>
        /// The eight slopes offered for a filter, 6 to 48 dB per octave, so SLOPERn + 1 is
        /// SLOPER(n + 1).
        /// </summary>
        SLOPER0 = db6,
        SLOPER1 = db12,
        SLOPER2 = db18,
        SLOPER3 = db24,
        SLOPER4 = db30,
        SLOPER5 = db36,
        SLOPER6 = db42,
        SLOPER7 = db48,
        dB12MoreFiltOctaveSlop = db12,
        dB24MoreFiltOctaveSlop = db24,
        dB36MoreFiltOctaveSlop = db36,
        dB48MoreFiltOctaveSlop = db48,
        dB96MoreFiltOctaveSlop = 16,
        /// <summary>
        /// Values up to 16 keep the rule value * 6 = dB per octave. The slopes below are not
        /// multiples of 6 dB (SLOPERML's slope is not known), so they start at 20, outside that
        /// rule.
        /// </summary>
        SLOPERML = 20,
        dB2MoreFiltOctaveSlop = 21,
        dB4MoreFiltOctaveSlop = 22,
        dB8MoreFiltOctaveSlop = 23,
        dB16MoreFiltOctaveSlop = 24,
    }

    /// <summary>
    /// Even values are high-pass and odd values are low-pass, so the numbers do not follow the
    /// order of declaration.
    /// </summary>
    public enum FilterType {
        BUTTERWORTHHP = 0,
        BESSELHP = 2,
        LINKRIHP = 4,
        BUTTERWORTHLP = 1,
        BESSELLP = 3,
        LINKRILP = 5,
        /// <summary>
        /// WriteHPF takes only HighPass, DHighPass and HighBypass, and WriteLPF only LowPass,
        /// DLowPass and Bypass, yet a channel reset writes a Butterworth high-pass and a
        /// Linkwitz-Riley low-pass. So the plain pass is Butterworth and the doubled one
        /// Linkwitz-Riley (two Butterworths in series). Family names without HP or LP take the
        /// high-pass value.
        /// </summary>
        HPF = BUTTERWORTHHP,
        HighPass = BUTTERWORTHHP,
        Butterworth = BUTTERWORTHHP,
        BUTTERWORTH = BUTTERWORTHHP,
        LPF = BUTTERWORTHLP,
        LowPass = BUTTERWORTHLP,
        Bessel = BESSELHP,
        BESSEL = BESSELHP,
        BesselLow = BESSELLP,
        DHighPass = LINKRIHP,
        DLowPass = LINKRILP,
        LinkwitzRiley = LINKRILP,
        HighBypass = 6,
        Bypass = 7,
        FIR = 8,
        FIRLow = 9,
        Chebyshev = 10,
        ChebyshevLow = 11,
        LEGRENZ = 12,
        LINKWITZTRANS = 14,
    }

    public enum Freq {
        NONE = 0,
        HIGH = 1,
        MIDDLE = 2,
        LOW = 3,
        HMF = 4,
        MLF = 5,
        FF = 6,
        BASE = 7,
        H = HIGH,
        M = MIDDLE,
        L = LOW,
        HM = HMF,
        ML = MLF,
        HML = FF,
        SUB = BASE,
    }

    public struct HardwareInfo {
        public int OEMHigh;
        public int OEMLow;
        public string DeviceModel;
        public string MCUVersion;
        public string ProtocalVersion;
        public string BTVersion;
        public string SerialNo;
        public byte[] SerialArray;
        public int VID;
        public int PID;
        public SoftwareType Type;
        public int? LastLogId;
    }

    /// <summary>
    /// Mirrors the values of System.Windows.MessageBoxImage, which ShowToast casts it to; Success
    /// has no image and takes None.
    /// </summary>
    public enum MessageBoxType {
        Success = 0,
        Error = 16,
        Exclamation = 48,
        Warning = 48,
        Info = 64,
        Information = 64,
    }

    public enum InputType {
        NONE = -1,
        BT_LEFT = 1,
        BT_RIGHT = 2,
        SPDIF_LEFT = 3,
        SPDIF_RIGHT = 4,
        USB_LEFT = 5,
        USB_RIGHT = 6,
        HIGH_1 = 7,
        HIGH_2 = 8,
        HIGH_3 = 9,
        HIGH_4 = 10,
        HIGH_5 = 11,
        HIGH_6 = 12,
        HIGH_7 = 13,
        HIGH_8 = 14,
        HIGH_9 = 15,
        HIGH_10 = 16,
        HIGH_11 = 17,
        HIGH_12 = 18,
        HIGH_13 = 19,
        HIGH_14 = 20,
        HIGH_15 = 21,
        HIGH_16 = 22,
        HIGH_17 = 23,
        HIGH_18 = 24,
        LOW_1 = 25,
        LOW_2 = 26,
        LOW_3 = 27,
        LOW_4 = 28,
        LOW_5 = 29,
        LOW_6 = 30,
        LOW_7 = 31,
        LOW_8 = 32,
        LOW_9 = 33,
        LOW_10 = 34,
        LOW_11 = 35,
        LOW_12 = 36,
        LOW_13 = 37,
        LOW_14 = 38,
        LOW_15 = 39,
        LOW_16 = 40,
        LOW_17 = 41,
        LOW_18 = 42,
        /// <summary>
        /// OTG and player inputs begin at 80, which leaves a gap after LOW_18 (42).
        /// </summary>
        OTG_LEFT = 80,
        OTG_RIGHT = 81,
        PLAYER_LEFT = 82,
        PLAYER_RIGHT = 83,
        None = NONE,
        NA = NONE,
        End = NONE,
        OTHER = NONE,
        BT_L = BT_LEFT,
        BT_R = BT_RIGHT,
        SPDIF_L = SPDIF_LEFT,
        SPDIF_R = SPDIF_RIGHT,
        USB_L = USB_LEFT,
        USB_R = USB_RIGHT,
        OTG_L = OTG_LEFT,
        OTG_R = OTG_RIGHT,
        /// <summary>
        /// First input of the high and of the low group: the input-type bytes sent to the box run
        /// from DSP_0 to HIGH_16 and from LOW_DSP_0 to LOW_16, one byte per HIGH_n and LOW_n.
        /// </summary>
        DSP_0 = HIGH_1,
        LOW_DSP_0 = LOW_1,
        /// <summary>
        /// Used only as the last member of the high and of the low group in range tests, so they
        /// share the value of HIGH_18 and LOW_18.
        /// </summary>
        HI_AND_LOW = HIGH_18,
        LOW_AND_MIC = LOW_18,
        /// <summary>
        /// The inputs of the manufacture table. ManufactureSetting wants Bluetooth to Optical2
        /// below every HIGH_n and USB to I2S above every LOW_n, and DeviceDescription counts
        /// OTG_LEFT to OTG as digital, so the first six are below NONE and the last four follow
        /// PLAYER_RIGHT.
        /// </summary>
        Bluetooth = -7,
        Coax1 = -6,
        Coax2 = -5,
        SPDIF = -4,
        Optical1 = -3,
        Optical2 = -2,
        USB = 84,
        HDMI = 85,
        OTG = 86,
        I2S = 87,
        HIGH_LEFT = 88,
        HIGH_RIGHT = 89,
        LOW_LEFT = 90,
        LOW_RIGHT = 91,
        error = 92,
    }

    public enum InputTypeClass {
        UNKNOWN = 0,
        HIGH = 1,
        LOW = 2,
        OTHER = 3,
        NONE = UNKNOWN,
        High = HIGH,
        Low = LOW,
        DIGITAL = OTHER,
        Analog = 4,
    }

    public enum LineInFreqType {
        /// <summary>
        /// Only 0 and 2 are defined, unlike LineInSourceType, where HighFull is 1.
        /// </summary>
        HighFull = 0,
        LowFull = 2,
    }

    public enum LineInSourceType {
        Off = 0,
        HighFull = 1,
        LowFull = 2,
        BlueTooth = 3,
        USB = 4,
        SPDIF = 5,
        OTG = 6,
        Player = 7,
        High = HighFull,
        HIGH = HighFull,
        HighLineIn = HighFull,
        /// <summary>
        /// Box0 and Box1 are the sources whose volumes the box broadcasts as the high and the low
        /// line-in volume.
        /// </summary>
        Box0 = HighFull,
        Low = LowFull,
        LOW = LowFull,
        LowLineIn = LowFull,
        Box1 = LowFull,
        BT = BlueTooth,
        BLUETOOTH = BlueTooth,
        BTLineIn = BlueTooth,
        UsbAudio = USB,
        USBLineIn = USB,
        S_PDIF = SPDIF,
        SPDIFLineIn = SPDIF,
        OTGLineIn = OTG,
        NoAux = Off,
        /// <summary>
        /// Main and Aux name the two source slots (the which byte of WriteLineInSource), not
        /// sources. Main is slot 0, where a new default source is written; it shares Off's value,
        /// so an aux source reset to Main reads as no aux.
        /// </summary>
        Main = 0,
        Aux = 8,
    }

    public enum LoadDataErrorReason {
        SUCCESS = 0,
        MODELNOTSUPPORT = 1,
        MODELNOTMATCH = 2,
        ERROR = 3,
        NoError = SUCCESS,
    }

    public enum LogInfoLevel {
        INFO = 0,
        READ = 1,
        WRITE = 2,
        WARNING = 3,
        ERROR = 4,
        DEBUG = 5,
        SUCCESS = 6,
        Normal = INFO,
    }
}
