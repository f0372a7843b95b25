/*
 * Flat property bag for a device's full state. It holds channel counts, per-source line-in
 * volumes, noise-level settings, scenario names, output and input channel settings, auth flags,
 * serial number, voltage and temperature. Most members have setters. ScenarioName,
 * InputSourceFactor, ADCTrim, ExtraMixGain and SourcePairScenes are get-only, so code can only
 * change their contents in place and cannot assign new instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ACME.Base;

namespace ACME.Interface
{
    /// <summary>
    /// 传输数据(DTO)包含如下属性：
    /// 1，存储在设备中的数据，应该由网络或设备加载，保存，并由只读数据模型提供给VM，Xml序列化工具只需要序列化数据即可，多个连接设备可以公用同一数据
    /// 2，（基于服务而言，Model永远是只读的)
    /// 3, 它不具有未保存的数据的AUTH功能
    /// Plain transfer data read from or saved to a device or file; several connected devices
    /// can share the same data.
    /// </summary>
    public interface IDataDTO
    {
        ACME.Base.DataFromSource From { get; set; }
        uint EQCount { get; set; }
        uint InCount { get; set; }
        uint OutCount { get; set; }
        int TotalVolumn { get; set; }
        int HighLineInVol { get; set; }
        int LowLineInVol { get; set; }
        int USBLineInVol { get; set; }
        int BTLineInVol { get; set; }
        int SPDIFLineInVol { get; set; }
        int OTGLineInVol { get; set; }
        int PlayerLineInVol { get; set; }
        int BTDefaultVol { get; set; }
        int SuperBaseVol { get; set; }
        byte MainSourceDec { get; set; }
        uint CurrentScenario { get; set; }
        string MCUVersion { get; set; }
        string BTVersion { get; set; }
        LineInSourceType LineInSource { get; set; }
        DefaultLineInSourceType DefaultLineInSource { get; set; }
        LineInSourceType AuxLineInSource { get; set; }
        bool NoiseLevelEnable { get; set; }
        int NoiseLevel { get; set; }
        UInt16 NoiseLevelAttachTime { get; set; }
        UInt16 NoiseLevelDetachTime { get; set; }
        /// <summary>
        /// Output channels use the richer IOutputChannelData type, while the input-side array below
        /// holds plain IGainSetting entries.
        /// </summary>
        IOutputChannelData[] OutputChannelDatas { get; set; }
        IGainSetting[] InoutChannelDatas { get; set; }
        IEQData BaseIncEQ { get; set; }
        byte BootVoiceDelay { get; set; }
        uint PWMFrequency { get; set; }
        byte SPDIFUseType { get; set; }
        string[] ScenarioName { get; }
        byte[] InputSourceFactor { get; }
        byte[] ADCTrim { get; }
        uint ExtraOutputCount { get; set; }
        /// <summary>
        /// This is an array of lists, so each slot holds a variable-length list of gain settings.
        /// </summary>
        List<IGainSetting>[] ExtraMixGain { get; }
        AuthSetting[] Auth { get; set; }//注意此属性不能以仅GET形式来建模, 这些操作的负作用 UI可以看到！
        SerialNo SerialNo { get; set; }
        //新增属性
        ObservableCollection<ILineInSource> AllowLineInSources { get; set; }
        ObservableCollection<ILineInSource> AllowAuxLineInSources { get; set; }
        /// <summary>
        /// The dictionary maps each line-in source type to an int scene value, and callers can only
        /// edit its entries.
        /// </summary>
        Dictionary<LineInSourceType, int> SourcePairScenes { get; }//Reset每次连接，联动场景要求:存盘只保存“分场景配对”用户设置，但是“全部场景配对”用户设置要求断电不丢失
        int CurrentVoltage { get; set; }
        int CurrentTemperature { get; set; }
    }
}
