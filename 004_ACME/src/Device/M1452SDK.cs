using System;
using System.Collections.Generic;
using ACME.Base;
using ACME.Interface;

namespace ACME.Device
{
    /// <summary>
    /// SDK of the M1452 box (README, "Wire format").
    /// </summary>
    public class M1452SDK : IDeviceSDK
    {
        public ErrorEventArgs ParseReceiveData(Byte[] data, IDeviceData deviceData)
        {
            throw new NotImplementedException();
        }

        public IDataDTO ReadAll(IAudioAttribute description, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public IDataDTO ReadAllData(IAudioAttribute description, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteAll(IDeviceData data, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteGainInValue(uint inputChannelNo, uint gainValue, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteGainOutValue(uint outputChannelNo, uint gainValue, uint gainInCount, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteGainMixValue(uint inputChannelNo, uint outputChannelNo, uint gainValue, uint gainInCount, uint gainOutCount, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WritePan(uint outputChannelNo, int panValue, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteDelay(uint outputChannelNo, uint delayValue, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteMute(uint outputChannelNo, bool ifMute, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteThrough(uint outputChannelNo, bool ifThrough, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteEQ(uint outputChannelNo, uint EQNo, uint qValue, uint frequency, int gainValue, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteHPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper, IDeviceData data, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteLPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper, IDeviceData data, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteMainSourceDec(Byte value, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteSuperBaseVol(Byte value, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBaseIncEQ(IEQData eq, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteTotalVolumn(int vol, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteLineInSource(LineInSourceType lineInSource,byte sourceType, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteLineInSourceVolumn(int vol, byte sourceType, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteOuputType(uint outputChannelNo, OutputType outputType,IAudioDevice device,Pos pos,Side side,Freq freq)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBootVoiceDelay(byte delay, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteNoiseLevel(int noiseLevel,bool enabled,IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteNoiseLevelTime(UInt16 attach, UInt16 detach, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteScenarioName(uint scenarioNo, string name, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WritePWM(uint pwm, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs SaveToScenario(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs SaveToScenario(uint scenarioNo, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs SaveToDefaultScenario(uint scenarioNo, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteCurrentScenario(uint scenarioNo, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ClearSetting(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs SetDefaultSetting(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs EnterResetFactoryMode(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs EnterUpgradeMode(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReloadUserDefine(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqGainOutValue(uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqGainMixValue(uint inputChannelNo, uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqOuputType(uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqPan(uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqDelay(uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqMute(uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqThrough(uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqOutputEQ(uint outputChannelNo, byte EQNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqHPF(uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqLPF(uint outputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqTotalVol(IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqLineInSource(IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public uint? ReadCurrentScenario(IAudioDevice device, IDeviceData data = null)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBaseIncEQ(IAudioDevice device,bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBatchMixGain(byte index,byte[] mixGain, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteChannelMixGain(uint outputChannelNo, IDeviceData data, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBatchEQ(uint outputChannelNo, List<IEQData> eqData, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBatchThrough(bool ifThrough, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBatchMute(bool ifMute, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBatchThrough(bool[] ifThrough, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteManufactorSetting(IManufactureSetting data, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public byte[] ManufactorSettingToBytes(IManufactureSetting data)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReadFlash(uint startAddr, uint length, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteFlash(uint startAddr, uint length,IAudioDevice device,Byte[] data)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs EraseFlash(uint startAddr, uint length, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBatchInputFactor(byte[] factors,IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteInputChannelInputType(Byte[] inputTypeValue,IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqEnvSetting(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchChannelData(IDataDTO dto,IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchChannelData(IDataDTO dto, IAudioAttribute description, IAudioDevice device, byte index, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchChannelData(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchEQData(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchEQData(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, byte index, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqFactoryVersion(IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqFactorySetting(IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchThrough(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchScenarioName(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchInputFactors(IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs EnterUpdateMode(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeBegin(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeFinish(IAudioDevice device,int checkSum)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeReboot(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeReadInfo(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeWriteInfo(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeSendBuffer(IAudioDevice device,byte[] data,int startIndex,int length)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeErase(IAudioDevice device, int startAddress, int length, Byte mode)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeWrite(IAudioDevice device, byte[] data, int startAddress, int length, Action<int> update_status)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeRead(IAudioDevice device, int startAddress, int length)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeGetResult(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteDefaultLineInSource(DefaultLineInSourceType lineInSource, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteThrough(bool[] ifThrough, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqGainInValue(uint inputChannelNo, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqDefaultLineInSource(IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqNoiseLevel(IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReadBTVersion(IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchChannelGain(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchChannelGainMix(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchEQQValue(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchEQFreq(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchEQGain(uint outputChannelNo, IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteExtraMixGain(uint inputChannelNo, uint outputChannelNo, uint gainValue, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteSPDIFUseType(byte type, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public void GetSuccess()
        {
            throw new NotImplementedException();
        }

        public void GetFailed(Byte[] errorData)
        {
            throw new NotImplementedException();
        }

        public Boolean IgnoreFirstByte { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public int FactoryVersionPackageCount { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public int FactorySettingPackageCount { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public List<Byte[]> ReqFactorySettingHead()
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs RequestSceneAuth(IAudioDevice device,UInt32 sceneNo,Boolean notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs SetSceneAuth(IAudioDevice device, uint sceneNo, byte flag, string sceneName, string pw, bool saveScene)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs RequestSN(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteSN(IAudioDevice device, SerialNo sn)
        {
            throw new NotImplementedException();
        }

        public void ParseFactoryInfo(Byte[] version_data, Byte[] setting_data, IAudioAttribute description)
        {
            throw new NotImplementedException();
        }

        public InputType IntToInputType(byte value)
        {
            throw new NotImplementedException();
        }

        public void SetChannelOutputTypeAffectMix(IDeviceData deviceData,uint channelNo, OutputType outputType)
        {
            throw new NotImplementedException();
        }

        public void SetChannelOutputTypeAffectFilter(IDeviceData deviceData, uint channelNo,OutputType outputType)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs SetInputChannelPan(IAudioDevice device, uint inchNo, Boolean pan)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteCommand(IAudioDevice device, ushort addr, ushort value, bool queue)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteCommand(IAudioDevice device, List<ushort> addrs, List<ushort> values, bool queue)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteSeqCommand(IAudioDevice device, ushort startAddr, byte[] data, bool queue)
        {
            throw new NotImplementedException();
        }

        public byte[] BatchReadCommand(IAudioDevice device, ushort startAddr, ushort wordCount, bool dataOnly)
        {
            throw new NotImplementedException();
        }
    }
}
