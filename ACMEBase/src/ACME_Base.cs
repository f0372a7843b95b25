using System;

namespace ACME.Base
{
    #region 枚举类定义

    public enum SoftwareType : int
    {
        PC_CUSTOM = 0,
        PC_FACTORY = 1,
        PC_FULL = 2,
        MCU = 3,
        /// <summary>
        /// The program itself: the customer's PC tool.
        /// </summary>
        THIS_EXE = PC_CUSTOM
    }    

    public enum OutputType : int
    {        
        NONE = 0,

        /// <summary>
        /// Each position takes its own block of ten codes, e.g. front right is 11 to 16. The band
        /// order differs between blocks (front LF = 3 but rear LF = 22), so a band cannot be found
        /// by adding a fixed offset to another block's code.
        /// </summary>
        FRONTLEFT_HF = 1,
        FRONTLEFT_MF = 2,
        FRONTLEFT_LF = 3,
        FRONTLEFT_HMF = 4,
        FRONTLEFT_MLF = 5,
        FRONTLEFT_FF = 6,

        FRONTRIGHT_HF = 11,
        FRONTRIGHT_MF = 12,
        FRONTRIGHT_LF = 13,
        FRONTRIGHT_HMF = 14,
        FRONTRIGHT_MLF = 15,
        FRONTRIGHT_FF = 16,

        REARLEFT_HF = 21,
        REARLEFT_LF = 22,
        REARLEFT_FF = 23,
        REARLEFT_HMF = 24,
        REARLEFT_MLF = 25,
        REARLEFT_MF = 26,

        REARRIGHT_HF = 31,
        REARRIGHT_LF = 32,
        REARRIGHT_FF = 33,
        REARRIGHT_HMF = 34,
        REARRIGHT_MLF = 35,
        REARRIGHT_MF = 36,

        MIDDLE_HF = 41,
        MIDDLE_LF = 42,
        MIDDLE_FF = 43,
        MIDDLE_HMF = 44,
        MIDDLE_MLF = 45,
        MIDDLE_MF = 46,

        REARMIDDLE_HF = 51,
        REARMIDDLE_LF = 52,
        REARMIDDLE_FF = 53,
        REARMIDDLE_HMF = 54,
        REARMIDDLE_MLF = 55,
        REARMIDDLE_MF = 56,

        BASELEFT = 61,
        BASERIGHT = 62,
        BASE = 63,

        S_FRONTLEFT = 71,
        S_FRONTRIGHT = 72,
        S_REARLEFT = 73,
        S_REARRIGHT = 74,
        
        STAR_FRONTLEFT = 81,
        STAR_FRONTRIGHT = 82,
        STAR_REARLEFT = 83,
        STAR_REARRIGHT = 84,
        STAR_CENTERLEFT = 85,
        STAR_CENTERRIGHT = 86,        

        SINGLE = 201,
        SPDIF_1 = 240,
        SPDIF_2 = 241,

        None = NONE,
        EMPTY = NONE,

        FrontLeftH = FRONTLEFT_HF,
        FrontLeftM = FRONTLEFT_MF,
        FrontLeftL = FRONTLEFT_LF,
        FrontLeftHM = FRONTLEFT_HMF,
        FrontLeftML = FRONTLEFT_MLF,
        FrontLeftHML = FRONTLEFT_FF,

        FrontRightH = FRONTRIGHT_HF,
        FrontRightM = FRONTRIGHT_MF,
        FrontRightL = FRONTRIGHT_LF,
        FrontRightHM = FRONTRIGHT_HMF,
        FrontRightML = FRONTRIGHT_MLF,
        FrontRightHML = FRONTRIGHT_FF,

        BackLeftH = REARLEFT_HF,
        BackLeftM = REARLEFT_MF,
        BackLeftL = REARLEFT_LF,
        BackLeftHM = REARLEFT_HMF,
        BackLeftML = REARLEFT_MLF,
        BackLeftHML = REARLEFT_FF,

        BackRightH = REARRIGHT_HF,
        BackRightM = REARRIGHT_MF,
        BackRightL = REARRIGHT_LF,
        BackRightHM = REARRIGHT_HMF,
        BackRightML = REARRIGHT_MLF,
        BackRightHML = REARRIGHT_FF,

        CenterH = MIDDLE_HF,
        CenterM = MIDDLE_MF,
        CenterL = MIDDLE_LF,
        CenterHM = MIDDLE_HMF,
        CenterML = MIDDLE_MLF,
        CenterHML = MIDDLE_FF,

        RearCenterH = REARMIDDLE_HF,
        RearCenterM = REARMIDDLE_MF,
        RearCenterL = REARMIDDLE_LF,
        RearCenterHM = REARMIDDLE_HMF,
        RearCenterML = REARMIDDLE_MLF,
        RearCenterHML = REARMIDDLE_FF,

        SUBL = BASELEFT,
        SUBR = BASERIGHT,
        SUB = BASE,

        SurroundL = S_FRONTLEFT,
        SurroundR = S_FRONTRIGHT,
        SurroundBackL = S_REARLEFT,
        SurroundBackR = S_REARRIGHT,

        HeightFrontL = STAR_FRONTLEFT,
        HeightFrontR = STAR_FRONTRIGHT,
        HeightRearL = STAR_REARLEFT,
        HeightRearR = STAR_REARRIGHT,
        HeightMiddleL = STAR_CENTERLEFT,
        HeightMiddleR = STAR_CENTERRIGHT,

        /// <summary>
        /// The car view's speaker places: a whole speaker is the full-range role of its block, and
        /// BL and BR are the left and right subwoofers.
        /// </summary>
        FL = FRONTLEFT_FF,
        FR = FRONTRIGHT_FF,
        RL = REARLEFT_FF,
        RR = REARRIGHT_FF,
        MID = MIDDLE_FF,
        BL = BASELEFT,
        BR = BASERIGHT,

        SPDIF1 = SPDIF_1,
        SPDIF2 = SPDIF_2,
        /// <summary>
        /// Not a speaker role (no role block holds it): DevData sends no batch mix write for it.
        /// </summary>
        Mix = 202
    }

    /// <summary>
    /// Values are single bits so they can be OR-ed; DEFAULT and DEACTIVEMASK are combinations, not
    /// single options.
    /// </summary>
    [Flags]
    public enum SyncMode : int
    {
        EMPTY = 0,
        ACTIVE = 1,
        PAIR = 2,        
        FORCE_MIRROR = 4,
        PAIRTAG = 8,
        INCLUDE_GAIN = 16,
        INCLUDE_FILTER = 32,
        INCLUDE_EQ = 64,
        INCLUDE_DELAY = 128,
        MIRROR_FROM_LEFT = 256,
        DYN_GAIN = 512,
        DYN_FILTER = 1024,
        DYN_EQ = 2048,
        DYN_DELAY = 4096,
        /// <summary>
        /// Equals 16 | 64 | 256 = 336: gain and EQ are synced, mirrored from the left channel, and
        /// ACTIVE is not set.
        /// </summary>
        DEFAULT = INCLUDE_GAIN | INCLUDE_EQ | MIRROR_FROM_LEFT,
        /// <summary>
        /// Combine with &amp; to clear only ACTIVE and keep every other bit; its value is -2, so
        /// all higher bits are set.
        /// </summary>
        DEACTIVEMASK = ~ACTIVE,
        /// <summary>
        /// Dan is the bit that Clone clears so loaded values are not spread to linked channels,
        /// which is ACTIVE.
        /// </summary>
        Dan = ACTIVE,
        ModeGain = INCLUDE_GAIN,
        ModeFilter = INCLUDE_FILTER,
        ModeEQ = INCLUDE_EQ,
        ModeDelay = INCLUDE_DELAY,
        ModeForceCopy = FORCE_MIRROR,
        /// <summary>
        /// The next free bit; nothing sets it yet.
        /// </summary>
        ModeAll = 8192
    }

    public enum Side : int
    {
        NONE = 0,
        LEFT = 1,
        RIGHT = 2,
        SINGLE = 3,
        /// <summary>
        /// MIDDLE shares value 3 with SINGLE, so ToString and Enum.Parse cannot tell them apart,
        /// and a switch may list only one of them.
        /// </summary>
        MIDDLE = 3,
        None = NONE,
        NA = NONE,
        L = LEFT,
        R = RIGHT,
        /// <summary>
        /// The output roles use FrontLeft and FrontRight for every left and right role, rear ones
        /// too, and pairing takes them as L and R.
        /// </summary>
        FrontLeft = LEFT,
        FrontRight = RIGHT,
        Center = MIDDLE,
        CENTRE = MIDDLE
    }       

    public enum SourceType : int
    {
        HIGHLEVELFULL = 0,
        OTG = 1,
        LOWLEVELFULL = 2,
        LOWLEVELHALF = 3,
        BLUETOOTH = 4,
        PLAYER = 5
    }

    /// <summary>
    /// 系统支持分辨率档属
    /// </summary>
    public enum ScreenDensity : int
    {
        LOW = 0,
        LOW_WIDE = 1,
        HIGH = 2,
        HIGH_WIDE = 3
    }

    public enum Pos : int
    {
        NONE = 0,
        FRONT = 1,
        REAR = 2,
        MIDDLE = 3,
        BASE = 4,
        SURROUND = 5,
        REARSURROUND = 6,
        FRONTSTAR = 7,
        CENTERSTAR = 8,
        REARSTAR = 9,
        None = NONE,
        Front = FRONT,
        Back = REAR,
        Subwoofers = BASE,
        FULLWIDTH = BASE,
        /// <summary>
        /// Side is the front surround pair (S_FRONTLEFT/RIGHT) and Surround the rear one
        /// (S_REARLEFT/RIGHT), as the car view's FRONTSIDE and REARSIDE groups show.
        /// </summary>
        Side = SURROUND,
        FRONTSIDE = SURROUND,
        Surround = REARSURROUND,
        REARSIDE = REARSURROUND,
        DolbyAtmos = FRONTSTAR,
        STARFRONT = FRONTSTAR,
        DolbyAtmosMiddle = CENTERSTAR,
        STARFULLWIDTH = CENTERSTAR,
        DolbyAtmosRear = REARSTAR,
        STARREAR = REARSTAR
    }

    #endregion

    #region APP区 软件信息结构体

    /// <summary>
    /// A value type: copying it copies the strings by reference and shares the OEMLow array between
    /// the copies.
    /// </summary>
    public struct SoftwareInfo
    {
        public string FullPath;
        public string ExeName;
        public string PureName;
        public string ExePath;
        public string TempExeName;
        public string RenameExeName;
        
        public string TagString;
        
        public Byte OEMHigh;
        public Int32[] OEMLow;
        
        public SoftwareType Type;       
        public Version Version;

        public long FileSize;
        public string MD5;
        public string SHA1;
    }

    #endregion
}
