using System;

namespace ACME.Base {
    public enum ConnectDeviceResult {
        NA = -1,
        Success = 0,
        NoActualDevice = 1,
        Reject = 2,
        TimeoutFail = 3,
        ErrorFail = 4,
    }

    public enum ConnectionState {
        UNKNOWN = -1,
        DISCONNECT = 0,
        CONNECTING = 1,
        CONNECTED = 2,
        DISCONNECTING = 3,
        DETECTING = 4,
    }

    public enum DataFromSource {
        NA = 0,
        DEVICE = 1,
        FILE = 2,
        INPUT = 3,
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
    }

    public enum DelayUnit {
        MS = 0,
        CM = 1,
    }

    public enum DeviceSyncState {
        NONE = 0,
        SYNCSETTING = 1,
    }

    public enum DeviceWorkingState {
        UNKNOWN = -1,
        IDLE = 0,
        READING = 1,
        WRITING = 2,
        LOADING = 3,
        COPYING = 4,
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
    }

    public enum InputTypeClass {
        UNKNOWN = 0,
        HIGH = 1,
        LOW = 2,
        OTHER = 3,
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
    }

    public enum LoadDataErrorReason {
        SUCCESS = 0,
        MODELNOTSUPPORT = 1,
        MODELNOTMATCH = 2,
        ERROR = 3,
    }

    public enum LogInfoLevel {
        INFO = 0,
        READ = 1,
        WRITE = 2,
        WARNING = 3,
        ERROR = 4,
        DEBUG = 5,
        SUCCESS = 6,
    }
}
