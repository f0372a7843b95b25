/*
 * Bindable view model over one device's data, sharing most fields with IDataDTO and adding links
 * to a bound device and a controller. Some members differ from the DTO. The counts, MCUVersion,
 * OutputChannelDatas, InoutChannelDatas and ExtraOutputCount are get-only here. ScenarioName,
 * InputSourceFactor and ADCTrim gain setters. Data can come from a file through DeserialData,
 * which returns an IDataDTO. That DTO can then be passed to Clone together with four boolean
 * switches. SerializeMe writes the data out to a named file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ACME.Base;
using System.Collections.ObjectModel;

namespace ACME.Interface
{
    /// <summary>
    /// 一个数据对象，通常由网络流、XML流文件派生而来，也可以手工创建，实现设备无关性
    /// A data object that can come from the network, an XML file or be made by hand, so it does
    /// not depend on one device.
    /// </summary>
    public interface IDeviceData : IViewModel, INotifyPropertyChanged
    {
        IController Controller { get; set; }//for MainWindow use
        IAudioAttribute DataDescription { get; set; }
        bool Initialized { get; }//创建该Device数据时，发现其没有初始化，那么应该指派某个设备必须从硬件刷新一次
        bool Bound { get; set; }
        IAudioDevice BoundDevice { get; set; }
        uint EQCount { get; }
        uint InCount { get; }
        uint OutCount { get; }
        int TotalVolumn { get; set; }
        int HighLineInVol { get; set; }
        int LowLineInVol { get; set; }
        int USBLineInVol { get; set; }
        int BTLineInVol { get; set; }
        int SPDIFLineInVol { get; set; }
        int BTDefaultVol { get; set; }
        byte BootVoiceDelay { get; set; }
        uint PWMFrequency { get; set; }
        LineInSourceType LineInSource { get; set; }
        LineInSourceType AuxLineInSource { get; set; }
        /// <summary>
        /// 当前场景号
        /// </summary>
        uint CurrentScenario { get; set; }
        string MCUVersion { get; }
        string BTVersion { get; set; }
        string[] ScenarioName { get; set; }
        byte[] InputSourceFactor { get; set; }
        byte[] ADCTrim { get; set; }//MIC的抗躁系数
        byte MainSourceDec { get; set; }
        int SuperBaseVol { get; set; }
        int OTGLineInVol { get; set; }
        /// <summary>
        /// Takes gate and gain as signed ints and frequency and Q as unsigned values in one call.
        /// </summary>
        void BatchSetBaseIncEQ(int gate, int gain, uint freq, uint q);
        IEQData BaseIncEQ { get; set; }
        /// <summary>
        /// Sets both noise-level times together instead of through the two separate properties
        /// below.
        /// </summary>
        void SetNoiseLevelTime(UInt16 attach, UInt16 detach);
        UInt16 NoiseLevelAttachTime { get; set; }//噪声维持，attach time
        UInt16 NoiseLevelDetachTime { get; set; }//噪声维持，detach time
        DefaultLineInSourceType DefaultLineInSource { get; set; }
        int NoiseLevel { get; set; }//噪声维持阈值
        bool NoiseLevelEnable { get; set; }//噪声维持开关
        IOutputChannelData[] OutputChannelDatas { get; }//ReadOnly, works as an array of ChannelGainSetting
        IGainSetting[] InoutChannelDatas { get; }//read only
        uint ExtraOutputCount { get; }//处理器内的特殊输出通道数量
        List<IGainSetting>[] ExtraMixGain { get; }//特殊栏内各输出通道的内部混音增益
        ObservableCollection<ILineInSource> AllowLineInSources { get; set; }
        ObservableCollection<ILineInSource> AllowAuxLineInSources { get; set; }
        byte SPDIFUseType { get; set; }//SPDIF打开的节点
        void SerializeMe(string fileName);
        IDataDTO DeserialData(string fileName);
        /// <summary>
        /// Takes one output channel and returns a list of output channel data.
        /// </summary>
        List<IOutputChannelData> GetWillSyncChannel(IOutputChannelData orig);
        AuthSetting[] Auth { get; set; }
        SerialNo SerialNo { get; set; }
        /// <summary>
        /// The four booleans are independent switches, so any combination may be passed alongside
        /// the DTO.
        /// </summary>
        void Clone(IDataDTO data, bool IfWriteDown, bool checkAuth, bool envData, bool channelData);
    }
}
