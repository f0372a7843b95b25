/*
 * Declares the command set for an audio device: full reads, single-parameter writes and requests
 * such as gain, delay, mute, EQ and filters, batch transfers, scenario storage, flash access,
 * firmware upgrade and factory data. The target IAudioDevice is a parameter of each device call
 * rather than a member, and most calls report their outcome as an ErrorEventArgs. Many request and
 * batch calls add a notCheckDevice flag. Received bytes go to ParseReceiveData together with the
 * IDeviceData they apply to, and GetSuccess and GetFailed take either nothing or the raw error
 * bytes.
 */
using System;
using System.Collections.Generic;
using ACME.Base;

namespace ACME.Interface
{
    public interface IDeviceSDK
    {
        /// <summary>
        /// Takes a received byte packet and the device model it applies to, and reports any error
        /// in the returned ErrorEventArgs.
        /// </summary>
        ErrorEventArgs ParseReceiveData(Byte[] data, IDeviceData deviceData);
        /// <summary>
        /// 更新所有的设备参数
        /// </summary>
        IDataDTO ReadAll(IAudioAttribute description, IAudioDevice device);
        /// <summary>
        /// Same parameters and return type as ReadAll: both build an IDataDTO from the attribute
        /// description and the device.
        /// </summary>
        IDataDTO ReadAllData(IAudioAttribute description, IAudioDevice device);
        ErrorEventArgs WriteAll(IDeviceData data, IAudioDevice device);
        ErrorEventArgs WriteGainInValue(uint inputChannelNo, uint gainValue, IAudioDevice device);
        /// <summary>
        /// The caller passes the input count along with the output channel and gain value.
        /// </summary>
        ErrorEventArgs WriteGainOutValue(uint outputChannelNo, uint gainValue, uint gainInCount, IAudioDevice device);
        /// <summary>
        /// Takes both the input and output counts, besides the channel pair and the gain value.
        /// </summary>
        ErrorEventArgs WriteGainMixValue(uint inputChannelNo, uint outputChannelNo, uint gainValue, uint gainInCount, uint gainOutCount, IAudioDevice device);
        ErrorEventArgs WritePan(uint outputChannelNo, int panValue, IAudioDevice device);
        ErrorEventArgs WriteDelay(uint outputChannelNo, uint delayValue, IAudioDevice device);
        ErrorEventArgs WriteMute(uint outputChannelNo, bool ifMute, IAudioDevice device);
        ErrorEventArgs WriteThrough(uint outputChannelNo, bool ifThrough, IAudioDevice device);
        /// <summary>
        /// EQNo is a uint here, while ReqOutputEQ takes it as a byte.
        /// </summary>
        ErrorEventArgs WriteEQ(uint outputChannelNo, uint EQNo, uint qValue, uint frequency, int gainValue, IAudioDevice device);

        /// <summary>
        /// Unlike the other single-value writes, the HPF and LPF writes also receive the whole
        /// IDeviceData.
        /// </summary>
        ErrorEventArgs WriteHPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper, IDeviceData data, IAudioDevice device);
        ErrorEventArgs WriteLPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper, IDeviceData data, IAudioDevice device);

        ErrorEventArgs WriteMainSourceDec(Byte value, IAudioDevice device);
        ErrorEventArgs WriteSuperBaseVol(Byte value, IAudioDevice device);
        ErrorEventArgs WriteBaseIncEQ(IEQData eq, IAudioDevice device);
        ErrorEventArgs WriteTotalVolumn(int vol, IAudioDevice device);
        ErrorEventArgs WriteLineInSource(LineInSourceType lineInSource,byte sourceType, IAudioDevice device);
        ErrorEventArgs WriteLineInSourceVolumn(int vol, byte sourceType, IAudioDevice device);
        /// <summary>
        /// Besides the channel and type, takes Pos, Side and Freq values.
        /// </summary>
        ErrorEventArgs WriteOuputType(uint outputChannelNo, OutputType outputType,IAudioDevice device,Pos pos,Side side,Freq freq);
        ErrorEventArgs WriteBootVoiceDelay(byte delay, IAudioDevice device);
        ErrorEventArgs WriteNoiseLevel(int noiseLevel,bool enabled,IAudioDevice device);
        /// <summary>
        /// Two 16-bit times, attach first, then detach.
        /// </summary>
        ErrorEventArgs WriteNoiseLevelTime(UInt16 attach, UInt16 detach, IAudioDevice device);
        ErrorEventArgs WriteScenarioName(uint scenarioNo, string name, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs WritePWM(uint pwm, IAudioDevice device);
        ErrorEventArgs SaveToScenario(IAudioDevice device);
        /// <summary>
        /// One overload takes a scenario number and the other does not.
        /// </summary>
        ErrorEventArgs SaveToScenario(uint scenarioNo, IAudioDevice device);
        /// <summary>
        /// 把当前scenario存储到default scenario里
        /// </summary>
        ErrorEventArgs SaveToDefaultScenario(uint scenarioNo, IAudioDevice device);
        ErrorEventArgs WriteCurrentScenario(uint scenarioNo, IAudioDevice device);
        ErrorEventArgs ClearSetting(IAudioDevice device);
        ErrorEventArgs SetDefaultSetting(IAudioDevice device);
        ErrorEventArgs EnterResetFactoryMode(IAudioDevice device);
        ErrorEventArgs EnterUpgradeMode(IAudioDevice device);
        ErrorEventArgs ReloadUserDefine(IAudioDevice device);

        /// <summary>
        /// These request calls take notCheckDevice in addition to the device.
        /// </summary>
        ErrorEventArgs ReqGainOutValue(uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqGainMixValue(uint inputChannelNo, uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqOuputType(uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqPan(uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqDelay(uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqMute(uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqThrough(uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqOutputEQ(uint outputChannelNo, byte EQNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqHPF(uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqLPF(uint outputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqTotalVol(IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqLineInSource(IAudioDevice device, bool notCheckDevice);

        /// <summary>
        /// Returns a nullable number, so an implementation can return no scenario; data is optional
        /// and defaults to null.
        /// </summary>
        uint? ReadCurrentScenario(IAudioDevice device, IDeviceData data=null);

        ErrorEventArgs ReqBaseIncEQ(IAudioDevice device,bool notCheckDevice);

        /// <summary>
        /// Sends a block of mix gains as raw bytes, tagged with a byte index.
        /// </summary>
        ErrorEventArgs WriteBatchMixGain(byte index,byte[] mixGain, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs WriteChannelMixGain(uint outputChannelNo, IDeviceData data, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs WriteBatchEQ(uint outputChannelNo, List<IEQData> eqData, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs WriteBatchThrough(bool ifThrough, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs WriteBatchMute(bool ifMute, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        /// <summary>
        /// Overload that takes one flag per entry as a bool array instead of a single bool.
        /// </summary>
        ErrorEventArgs WriteBatchThrough(bool[] ifThrough, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);

        ErrorEventArgs WriteManufactorSetting(IManufactureSetting data, IAudioDevice device);

        /// <summary>
        /// Converts manufacturing settings to bytes without a device, in contrast to
        /// WriteManufactorSetting, which also takes the device.
        /// </summary>
        byte[] ManufactorSettingToBytes(IManufactureSetting data);

        /// <summary>
        /// Flash calls use an unsigned start address and length; WriteFlash adds the data bytes.
        /// </summary>
        ErrorEventArgs ReadFlash(uint startAddr, uint length, IAudioDevice device);
        ErrorEventArgs WriteFlash(uint startAddr, uint length,IAudioDevice device,Byte[] data);
        ErrorEventArgs EraseFlash(uint startAddr, uint length, IAudioDevice device);

        ErrorEventArgs WriteBatchInputFactor(byte[] factors,IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs WriteInputChannelInputType(Byte[] inputTypeValue,IAudioDevice device, bool notCheckDevice);

        /// <summary>
        /// Takes a caller-supplied IDataDTO rather than returning one as ReadAll does.
        /// </summary>
        ErrorEventArgs ReqEnvSetting(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchChannelData(IDataDTO dto,IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        /// <summary>
        /// Three overloads: one with no selector, one selected by a byte index, and one for a
        /// single output channel.
        /// </summary>
        ErrorEventArgs ReqBatchChannelData(IDataDTO dto, IAudioAttribute description, IAudioDevice device, byte index, bool notCheckDevice);
        ErrorEventArgs ReqBatchChannelData(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchEQData(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchEQData(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, byte index, bool notCheckDevice);

        ErrorEventArgs ReqFactoryVersion(IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqFactorySetting(IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchThrough(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);

        ErrorEventArgs ReqBatchScenarioName(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchInputFactors(IAudioAttribute description, IAudioDevice device, bool notCheckDevice);

        /// <summary>
        /// The firmware upgrade calls use signed int addresses and lengths, unlike the uint flash
        /// calls.
        /// </summary>
        ErrorEventArgs EnterUpdateMode(IAudioDevice device);
        ErrorEventArgs UpgradeBegin(IAudioDevice device);
        /// <summary>
        /// Takes an int checksum.
        /// </summary>
        ErrorEventArgs UpgradeFinish(IAudioDevice device,int checkSum);
        ErrorEventArgs UpgradeReboot(IAudioDevice device);
        ErrorEventArgs UpgradeReadInfo(IAudioDevice device);
        ErrorEventArgs UpgradeWriteInfo(IAudioDevice device);
        ErrorEventArgs UpgradeSendBuffer(IAudioDevice device,byte[] data,int startIndex,int length);
        ErrorEventArgs UpgradeErase(IAudioDevice device, int startAddress, int length, Byte mode);
        /// <summary>
        /// The only upgrade call that takes a callback; update_status receives an int.
        /// </summary>
        ErrorEventArgs UpgradeWrite(IAudioDevice device, byte[] data, int startAddress, int length, Action<int> update_status);

        ErrorEventArgs UpgradeRead(IAudioDevice device, int startAddress, int length);
        ErrorEventArgs UpgradeGetResult(IAudioDevice device);

        ErrorEventArgs WriteDefaultLineInSource(DefaultLineInSourceType lineInSource, IAudioDevice device);
        ErrorEventArgs WriteThrough(bool[] ifThrough, IAudioDevice device);
        ErrorEventArgs ReqGainInValue(uint inputChannelNo, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqDefaultLineInSource(IAudioDevice device, bool notCheckDevice);

        ErrorEventArgs ReqNoiseLevel(IAudioDevice device, bool notCheckDevice);

        ErrorEventArgs ReadBTVersion(IAudioDevice device, bool notCheckDevice);

        ErrorEventArgs ReqBatchChannelGain(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchChannelGainMix(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchEQQValue(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchEQFreq(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs ReqBatchEQGain(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice);
        ErrorEventArgs WriteExtraMixGain(uint inputChannelNo, uint outputChannelNo, uint gainValue, IAudioDevice device);

        ErrorEventArgs WriteSPDIFUseType(byte type, IAudioDevice device);

        /// <summary>
        /// Both return void; GetFailed receives the raw error bytes.
        /// </summary>
        void GetSuccess();

        void GetFailed(Byte[] errorData);

        /// <summary>
        /// A settable flag held on the SDK instance rather than passed with each call.
        /// </summary>
        Boolean IgnoreFirstByte { get; set; }

        /// <summary>
        /// Package counts for the factory version and setting data, kept as SDK state.
        /// </summary>
        int FactoryVersionPackageCount { get; set; }
        int FactorySettingPackageCount { get; set; }

        /// <summary>
        /// Returns a list of byte arrays and takes no device.
        /// </summary>
        List<Byte[]> ReqFactorySettingHead();

        ErrorEventArgs RequestSceneAuth(IAudioDevice device,UInt32 sceneNo,Boolean notCheckDevice) ;
        /// <summary>
        /// Carries the scene name and password as strings, a byte flag, and whether to save the
        /// scene.
        /// </summary>
        ErrorEventArgs SetSceneAuth(IAudioDevice device, uint sceneNo, byte flag, string sceneName, string pw, bool saveScene);
        ErrorEventArgs RequestSN(IAudioDevice device);
        ErrorEventArgs WriteSN(IAudioDevice device, SerialNo sn);

        /// <summary>
        /// Takes the version bytes and setting bytes together and applies them to the attribute
        /// description.
        /// </summary>
        void ParseFactoryInfo(Byte[] version_data, Byte[] setting_data, IAudioAttribute description);

        /// <summary>
        /// Maps a raw byte to an InputType.
        /// </summary>
        InputType IntToInputType(byte value);
        /// <summary>
        /// This method and SetChannelOutputTypeAffectFilter take the device model and a channel but
        /// no device, and return void.
        /// </summary>
        void SetChannelOutputTypeAffectMix(IDeviceData deviceData,uint channelNo, OutputType outputType);

        void SetChannelOutputTypeAffectFilter(IDeviceData deviceData, uint channelNo,OutputType outputType);

        /// <summary>
        /// Input-channel pan is a Boolean, matching IInputChannelData.Pan.
        /// </summary>
        ErrorEventArgs SetInputChannelPan(IAudioDevice device, uint inchNo, Boolean pan);
    }
}
