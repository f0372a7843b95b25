using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ACME.Base;

namespace ACME.Interface
{
    /// <summary>
    /// Capability description of one device model: protocol, customer identity, channel counts,
    /// defaults and which features are enabled.
    /// </summary>
    public interface IAudioAttribute 
    {
        IConnectPointAttribute Attr { get; set; }
        Type DevClass { get; set; }
        string MajorModelString { get; set; }
        string DisplayModelString { get; set; }
        byte ProtocolMajor { get; set; }
        byte ProtocolMinor { get; set; }
        uint ProtocolVersion { get; set; }
        string Protocol { get; set; }
        string CustomerPrefix { get; set; }
        string CustomerModel { get; set; }
        ushort CustomerId { get; set; }
        /// <summary>
        /// Derived from CustomerId, so it has no setter; set CustomerId to change it.
        /// </summary>
        byte CustomerIdHigh { get; }
        byte CustomerIdLow { get; }
        string HardwareModel { get; set; }
        string MCUVersion { get; set; }
        string BTVersion { get; set; }
        Version FirmwareVersion { get; set; }
        uint GainInCount { get; set; }//Indicate the gain controller scope
        uint AnalogGainInCount { get; set; }//Indicate the analog gain controller scope
        uint GainOutCount { get; set; }
        uint EQCount { get; set; }
        uint ScenarioCount { get; set; }
        uint ExtraOutputCount { get; set; }
        ushort I2S_DO3 { get; set; }
        ushort ADCChip { get; set; }
        ushort DACChip { get; set; }
        /// <summary>
        /// The Protocal counts are the counts the protocol defines, kept apart from the counts the
        /// device actually shows.
        /// </summary>
        uint ProtocalGainInCount { get; set; }
        uint ProtocalAnalogGainInCount { get; set; }
        uint ProtocalGainOutCount { get; set; }
        uint ProtocalEQCount { get; set; }
        /// <summary>
        /// Default centre frequencies for the EQ bands.
        /// </summary>
        uint[] DefaultEQFrequency { get; set; }
        /// <summary>
        /// The default Q value for EQ.
        /// </summary>
        uint DefaultQValue { get; set; }//EQ的Q，默认值是多少
        uint MinQValue { get; set; }
        uint DefaultOutputGain { get; set; }//外部输出的默认增益值
        uint DefaultInputGain { get; set; }//输入增益默认值
        uint DefaultBTVolumn { get; set; }//蓝牙默认音量
        List<FilterSloperValue> AllowFilterSloper { get; set; }
        /// <summary>
        /// Kept only for existing callers; new code uses AllowAuxLineInSourceType.
        /// </summary>
        [Obsolete]
        List<LineInSourceType> AllowLineInSourceType { get; set; }
        List<LineInSourceType> AllowAuxLineInSourceType { get; set; }
        ObservableCollection<IInputChannelData> InputChannelDatas { get; }
        /// <summary>
        /// The input signal for each channel, such as INA, MIC or DIN; it must agree with
        /// InputChannelDatas.
        /// </summary>
        Dictionary<InputType, sbyte> InputPositions { get; }//每个通道的输入信号，如INA, MIC, DIN 等，必须与InputChannelDatas中的配置以一致
        bool AllowTotalVolumnSetting { get; set; }
        bool AllowLineInSourceTypeSetting { get; set; }
        bool AllowAuxLineInSourceTypeSetting { get; set; }
        bool AllowNoiseLevel { get; set; }
        bool AllowHigh { get; set; }
        bool AllowLow { get; set; }
        bool AllowBlueTooth { get; set; }
        bool AllowSPDIF { get; set; }
        bool AllowUSB { get; set; }
        bool AllowOTG { get; set; }
        /// <summary>
        /// Marks a description that stands for no real hardware, for offline editing.
        /// </summary>
        bool Dummy { get; set; }
        bool ForTest { get; set; }
        bool DataEnable { get; set; }
        bool UpdateEnable { get; set; }
        /// <summary>
        /// 最终显示几个EQ，默认EQ的数量与协议一致
        /// ShowEQCount sets how many EQs are finally shown and defaults to the protocol count; a
        /// model with only 28 EQs can be told at the factory to show 28.
        /// </summary>
        byte ShowEQCount { get; set; }//如果某个型号只有28个EQ，那么出厂时可以命令其显示28个
        /// <summary>
        /// 用户是否可以设置每个输入通道为哪个输入类型, 0-not allowed, 1-allow, 2-mms
        /// EnableConfigInputTypeByUser is 0 for not allowed, 1 for allowed and 2 for mms.
        /// </summary>
        byte EnableConfigInputTypeByUser { get; set; }
        bool ShowSPDIFOut { get; set; }

        void RefreshInputChannelInputSwitch();//刷新界面与数据
        /// <summary>
        /// Decides whether the customer ID, version and protocol given are compatible with this
        /// description.
        /// </summary>
        bool DataCompatible(string version, string protocol, byte high, byte low);//判断客户ID是否兼容
        /// <summary>
        /// Chooses input-mode adjustment, output-mode adjustment, or mode 2, which moves from input
        /// mode to output mode automatically.
        /// </summary>
        ushort InputFactorMode { get; set; }//是输入模式调整还是输出模式调整, 还是输入模式自动转到输出模式DEMO_MODE_AUTO = 2
        ushort DSPPlatform { get; set; }//DSP平台
        ushort SPDIFSource { get; set; }//SPDIF在哪个平台打开
        /// <summary>
        /// Bluetooth clock: 0 means 12M, 1 means 24M.
        /// </summary>
        ushort BTClock { get; set; }//0-12M, 1-24M
        bool NoiseLevelSwitchExists { get; set; }//噪声维持开关
        /// <summary>
        /// Lower limit of the noise hold level.
        /// </summary>
        int RawNoiseLevel { get; set; }//噪声维持电平的下限
        bool VoltageSensor { get; set; }
        bool TemperatureSensor { get; set; }
        int TemperatureLimit { get; set; }//温度报警门限
        bool OTGSupportCharge { get; set; }
        bool OTGChargeEnabled { get; set; }//是否打开充电
        string SerialNo { get; set; }//序列号
        string CustomSerialNo { get; set; }//自定义序列号
        string Code1 { get; set; }//验证码1
        string Code2 { get; set; }
        string Code3 { get; set; }
        string Code4 { get; set; }

        /// <summary>
        /// 用类似HTML Attribute的语法描述当前Description满足什么要求
        /// （可以通过检查当前连接的和对应型号的Description对象来确定满足不满足）
        /// 举例1： ProtocolVersion >= 100, 表示主协议必须大等于1.00
        /// 举例2： ProtocolVersion >= 105 and ProtocolVersion <= 202, 表示主协议版本必须在1.05 - 2.02之间
        /// 举例3： FirmwareVersion >= xxx, 不同的功能可以需求不同的固件版本
        /// 举例4： (FirmwareVersion >= xxx and FirmwareVersion <= xxx) and DSPPlatform = '1', 表示DSP平台为1.5的必须在xxx - xxx这个固件范围内
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        Compatible IfSupport(string rule);
        /// <summary>
        /// 设置缺省的InputChannel，按照Input, MIC, IN, FM, I2S, Output的顺序排列
        /// </summary>
        void SetDefaultInputTypes();
        /// <summary>
        /// Puts the given input type at that index of the input sources.
        /// </summary>
        void PutInputTypeToSource(int index, InputType inputType);
        void SetupInputChannelDatas(Dictionary<InputType, int> inputChannelDatas);
    }
}
