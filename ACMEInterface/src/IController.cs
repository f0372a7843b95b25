/*
 * Per-device command contract bound to one context, device, data object and SDK. Almost every
 * operation returns an ErrorEventArgs for the caller to inspect. ReadCurrentScenario instead
 * returns a nullable scenario number, and DoRefresh returns nothing. The operations cover gains,
 * mixing, pan, delay, EQ, filters, mute, through, line-in sources, noise level, scenarios, flash
 * access, import/export and manufacture settings. Batch calls apply one setting across all outputs
 * or per output channel. NeedRefresh and DoRefresh form a refresh hook next to the read and write
 * calls.
 */
using System;
using System.Windows;
using ACME.Base;

namespace ACME.Interface
{
    public interface IController
    {
        IContext Context { get; set; }//每个controller实例绑定一个context
        IAudioDevice Device { get; set; }//当前控制器瞄住的设备
        IDeviceData DeviceData { get; set; }//与某个具体的设备进行数据交互,隔离不同的数据源
        IDeviceSDK SDK { get; set; }//这个SDK不是Context中的Active SDK，如当前是Dummy SDK, 但是控制器不分配为Dummy的动作
        DeviceWorkingState WorkingState { get; set; }//for MainWindow use
        //以下是本设备独立的操作
        ErrorEventArgs WriteAll();//写入本设备应该的状态
        ErrorEventArgs ReadAll();
        /// <summary>
        /// Mix gain addresses an input/output channel pair, unlike the single-channel gain writes
        /// that follow.
        /// </summary>
        ErrorEventArgs WriteGainMixValue(uint inputChannelNo, uint outputChannelNo, uint gainValue);
        ErrorEventArgs WriteGainInValue(uint inputChannelNo, uint gainValue);
        ErrorEventArgs WriteGainOutValue(uint outputChannelNo, uint gainValue);
        /// <summary>
        /// Uses the same pair addressing as WriteGainMixValue, but targets the extra output mix.
        /// </summary>
        ErrorEventArgs WriteExtraGainMixValue(uint inputChannelNo, uint outputChannelNo, uint gainValue);
        /// <summary>
        /// Pan is a signed int, so it can be negative, while delay and gain values are unsigned.
        /// </summary>
        ErrorEventArgs WritePan(uint outputChannelNo, int panValue);
        ErrorEventArgs WriteDelay(uint outputChannelNo, uint delayValue);
        ErrorEventArgs WriteOuputType(uint outputChannelNo, OutputType outputType);
        ErrorEventArgs WriteThrough(uint outputChannelNo, bool ifThrough);
        /// <summary>
        /// This overload takes the through flags as an array instead of one output channel at a
        /// time.
        /// </summary>
        ErrorEventArgs WriteThrough(bool[] ifThrough);
        ErrorEventArgs WriteMute(uint outputChannelNo, bool ifMute);
        /// <summary>
        /// EQNo picks the band within the output channel. The gain is signed, so it can be
        /// negative, while Q and frequency are unsigned.
        /// </summary>
        ErrorEventArgs WriteEQ(uint outputChannelNo, uint EQNo, uint qValue, uint frequency, int gainValue);
        ErrorEventArgs WriteHPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper);
        ErrorEventArgs WriteLPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper);
        /// <summary>
        /// This overload carries no volume argument, unlike the int overload on the next line.
        /// </summary>
        ErrorEventArgs WriteTotalVolumn();
        ErrorEventArgs WriteTotalVolumn(int vol);
        ErrorEventArgs WriteLineInSourceVolume(int value, Byte sourceType);
        ErrorEventArgs WriteLineInSource();
        ErrorEventArgs WriteLineInSource(LineInSourceType sourceType, byte which);
        ErrorEventArgs WriteDefaultLineInSource(DefaultLineInSourceType sourceType);
        ErrorEventArgs WriteNoiseLevel(int noiseLevel, bool enabled);
        ErrorEventArgs WriteBootVoiceDelay(byte delay);
        ErrorEventArgs WritePWM(uint pwm);
        ErrorEventArgs WrietOTGRechargable(bool enabled);
        ErrorEventArgs WriteMainSourceDec(byte value);
        ErrorEventArgs WriteSuperBaseVol(byte value);
        ErrorEventArgs WriteBaseIncEQ(IEQData eq);
        ErrorEventArgs WriteNoiseLevelTime(UInt16 attach, UInt16 detach);
        ErrorEventArgs SetCurrentScenario(uint scenarioNo, bool quiet);
        ErrorEventArgs SaveScenarioName(uint scenarioNo, string name);
        ErrorEventArgs WriteManufactorSetting(IManufactureSetting data);
        ErrorEventArgs SaveToDefaultScenario(uint scenarioNo);
        /// <summary>
        /// Unlike the other reads, this returns the scenario number directly as a nullable uint
        /// rather than an ErrorEventArgs.
        /// </summary>
        uint? ReadCurrentScenario();
        ErrorEventArgs SaveToScenario();
        /// <summary>
        /// useContextAuth defaults to true when only scenarioNo is passed.
        /// </summary>
        ErrorEventArgs SaveToScenario(uint scenarioNo, bool useContextAuth = true);
        ErrorEventArgs ClearSetting();
        ErrorEventArgs SetDefaultSetting();
        ErrorEventArgs EnterUpdateMode();
        ErrorEventArgs EnterResetFactoryMode();
        /// <summary>
        /// 读取总音量
        /// </summary>
        /// <returns></returns>
        ErrorEventArgs ReadTotalVolumn();
        ErrorEventArgs ReadLineInSource();
        ErrorEventArgs ReadDefaultLineInSource();
        ErrorEventArgs ReadNoiseLevel();
        ErrorEventArgs ReadBTVersion();
        ErrorEventArgs ReadInputFactors();
        /// <summary>
        /// Flash is addressed by start address and length; the matching write also takes the byte
        /// buffer.
        /// </summary>
        ErrorEventArgs ReadFlash(uint startAddress, uint length);
        ErrorEventArgs WriteFlash(uint startAddress, uint length, byte[] data);
        /// <summary>
        /// A null scenarioNo means all scenes, and any other value means that one scene.
        /// </summary>
        ErrorEventArgs Export(uint? scenarioNo);//null - export all, else specific
        ErrorEventArgs Import(uint? scenarioNo, byte[] data);//0 - import to all, null - current, else specific
        ErrorEventArgs ImportDeviceInfo(byte[] data);
        ErrorEventArgs ExportManufactor(IManufactureSetting manufacture);
        ErrorEventArgs LoadManufactor();
        ErrorEventArgs DownloadManufactor(byte[] data);
        void DoRefresh();
        event EventHandler NeedRefresh;
        //Batch Operation
        ErrorEventArgs WriteBatchEQ(uint outputChannelNo);
        ErrorEventArgs WriteThroughAll(bool ifThrough);
        ErrorEventArgs WriteMuteAll(bool ifMute);
        ErrorEventArgs WriteBatchMix(uint outputChannelNo);

        //从这开始为新协议引入的功能
        ErrorEventArgs WriteInputFactors(byte[] values, int waitSec);
        ErrorEventArgs WriteInputChannelInputType(byte[] values);
        ErrorEventArgs WriteSPDIFUseType(byte type);
        /// <summary>
        /// Sets the auth flag, the name and a save switch for one scene in a single call.
        /// </summary>
        ErrorEventArgs SetSceneAuthSetting(uint sceneNo, AuthSetting flag, string sceneName, bool save);
        ErrorEventArgs ReadAuthInfo();
        ErrorEventArgs ReadAuthEnvInfo();
        ErrorEventArgs ReadSceneInfo(uint sceneNo);
        ErrorEventArgs ReadCurrentData();//获取场景号，电压，温度信息
    }
}
