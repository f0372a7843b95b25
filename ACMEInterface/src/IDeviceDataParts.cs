/*
 * Declares the data contracts for a device's filters, EQ bands, input and output channels, gains,
 * HID identity, manufacturing settings and line-in sources. Output channels are the hub: each
 * exposes a gain setting, a high-pass and a low-pass filter and a list of EQ bands. Filters and EQ
 * bands hold a Channel reference back to their owning output channel. The view-model types extend
 * IViewModel, so their property changes can be observed through INotifyPropertyChanged; the plain
 * settings types do not extend it.
 */
using System;
using System.Collections.Generic;
using ACME.Base;
using System.Collections.ObjectModel;

namespace ACME.Interface
{
    public interface IFilterData : IViewModel
    {
        /// <summary>
        /// Back-reference to the owning output channel; the same IFilterData type serves as both
        /// Hpf and Lpf on IOutputChannelData.
        /// </summary>
        IOutputChannelData Channel { get; set; }
        uint ChannelNo { get; }
        FilterSloperValue FilterSloper { get; set; }
        FilterType FilterType { get; set; }
        uint Frequency { get; set; }
        bool InBatchMode { get; set; }

        /// <summary>
        /// Sets type, frequency and slope in one call; the order is type, frequency, slope, unlike
        /// IEQData.BatchSet, which starts with Q.
        /// </summary>
        void BatchSet(FilterType t, uint frq, FilterSloperValue s);

        /// <summary>
        /// Read-only and observable, so a bound view sees slope options added or removed without
        /// the collection being replaced.
        /// </summary>
        ObservableCollection<FilterSloperValue> AllowSlopers { get; }
    }

    public interface IInputTypeSetting
    {
        InputType InputType { get; set; }
        bool Used { get; set; }
        /// <summary>
        /// Signed byte, so negative positions can be held.
        /// </summary>
        sbyte Position { get; set; }
        bool Support { get; set; }

    }

    public interface IHIDIdentity : IConnectPointIdentity
    {
        /// <summary>
        /// Nullable 16-bit values, matching the width of USB vendor and product IDs; null leaves an
        /// ID unset.
        /// </summary>
        ushort? PID { get; set; }
        ushort? VID { get; set; }
        string Manufacturer { get; set; }
        /// <summary>
        /// Sizes in bytes of the HID input and output reports.
        /// </summary>
        Int32 IN_reportByteLength { get; set; }
        Int32 OUT_reportByteLength { get; set; }
        UInt16 VersionNumber { get; set; }

        bool SkipOpenCheck { get; set; }
    }

    public interface IInputChannelData : IViewModel
    {
        uint InputChannelNo { get; set; }
        String DisplayChannelNo { get; }
        bool Used { get; set; }
        bool Actived { get; set; }
        bool Affected { get; set; }
        ObservableCollection<InputType> InputTypes { get; set; }
        InputTypeClass InputTypeClass { get; set; }
        /// <summary>
        /// Signed, as is ADCTrim, so both can hold negative values.
        /// </summary>
        int InputFactor { get; set; }
        int ADCTrim { get; set; }

        bool AllowSwitch { get; set; }
        InputType SwitchHighAs { get; set; }
        InputType SwitchLowAs { get; set; }

        /// <summary>
        /// A bool here, whereas the output channel's Pan is an int.
        /// </summary>
        bool Pan { get; set; }
    }

    public interface IGainSetting : IViewModel
    {
        /// <summary>
        /// 当为n->1模式时，其为null
        /// </summary>
        uint? InputChannelNo { get; set; }
        /// <summary>
        /// 当为1->n模式时，其为null
        /// </summary>
        uint? OutputChannelNo { get; set; }

        /// <summary>
        /// Unsigned, while an EQ band's Gain is a signed int.
        /// </summary>
        uint Gain { get; set; }
        bool Mute { get; set; }
    }

    public interface IOutputChannelData : IViewModel
    {
        uint OutputChannelNo { get; set; }
        String DisplayChannelNo { get; }
        bool Actived { get; set; }
        bool Affected { get; set; }
        bool Linking { get; set; }
        String LinkGroup { get; set; }
        bool DelayLinking { get; set; }
        String DelayLinkGroup { get; set; }
        /// <summary>
        /// Uses the WPF Color type, so any implementation references the WPF media assembly.
        /// </summary>
        System.Windows.Media.Color ChannelColor { get; set; }
        IGainSetting ChannelGain { get; set; }
        OutputType OutputType { get; set; }
        uint Delay { get; set; }
        uint EQCount { get; set; }
        int Pan { get; set; }
        bool Through { get; set; }
        /// <summary>
        /// Getter only: callers can change the list's contents but cannot replace the list.
        /// </summary>
        List<IEQData> EQDatas { get; }
        IFilterData Hpf { get; set; }
        IFilterData Lpf { get; set; }
        /// <summary>
        /// All four flags default to true, so CopyTo(dest) behaves like CopyTo(dest, true, true,
        /// true, true).
        /// </summary>
        void CopyTo(IOutputChannelData dest, bool copyAll = true, bool copyEQ = true, bool copyFilter = true, bool copyGain = true);
        void SetOutputType(OutputType newType, IOutputChannelData orig);
        void SetEmpty(bool force);
        void SetDefault(bool force);
        void SetActiveEQ(uint EQNo);
        /// <summary>
        /// The two overloads choose the active band either by its number or by the band object
        /// itself.
        /// </summary>
        void SetActiveEQ(IEQData eq);
    }

    public interface IEQData : IViewModel
    {
        IOutputChannelData Channel { get; set; }
        uint ChannelNo { get; set; }
        uint DefaultFrequency { get; set; }
        uint DefaultQ { get; set; }
        String DisplayNo { get; }
        uint Frequency { get; set; }
        /// <summary>
        /// Frequency, Gain and QValue each have a matching Bak property of the same type.
        /// </summary>
        uint FrequencyBak { get; set; }
        int Gain { get; set; }
        int GainBak { get; set; }
        bool IfDefaultValue { get; }
        bool InBatchMode { get; set; }
        uint No { get; set; }
        uint QValue { get; set; }
        uint QValueBak { get; set; }
        bool Disable { get; set; }
        bool CurrentActive { get; set; }

        void Backup();
        /// <summary>
        /// Parameter order is Q, frequency, gain, the same order as qValue, frequency, gainValue in
        /// the SDK's WriteEQ.
        /// </summary>
        void BatchSet(uint q, uint frq, int g);
        void Restore();
        void SetDefault();
        void SetAllDefault();

    }

    public interface IManufactureSetting
    {
        uint InputCount { get; set; }
        uint AnalogInputCount { get; set; }
        bool Lock { get; set; }
        Byte BTDefaultVol { get; set; }
        String CustomerCode { get; set; }
        Byte CustomerIdHigh { get; set; }
        Byte CustomerIdLow { get; set; }
        String CustomerModel { get; set; }
        String HardwareModel { get; set; }
        String MCUVersion { get; set; }
        String Protocol { get; set; }
        List<IInputTypeSetting> inputTypeSettings { get; }
        /// <summary>
        /// OutputCount and the two maximums are single bytes, while InputCount and AnalogInputCount
        /// are uint.
        /// </summary>
        Byte OutputCount { get; set; }
        Byte ShowEQCount { get; set; }
        Byte EnableConfigInputTypeByUser { get; set; }
        Byte OutputCountMax { get; set; }
        Byte InputCoundMax { get; set; }
        bool OTGChargable { get; set; }
        String Remark { get; set; }
        bool ShowSPDIFOut { get; set; }
        UInt16 I2S_DO3 { get; set; }
        UInt16 ADCChip { get; set; }
        UInt16 DACChip { get; set; }
        UInt16 InputFactorType { get; set; }
        UInt16 DSPPlatform { get; set; }
        UInt16 SPDIFSource { get; set; }
        UInt16 BTClock { get; set; }
        /// <summary>
        /// Paired with ToBytes for moving these settings to and from a raw byte array.
        /// </summary>
        void SetValueFromBytes(byte[] bytes);
        Byte[] ToBytes();
    }

    public interface ILineInSource
    {
        bool IsAllow { get; set; }
        bool IsCurrent { get; set; }
        String Name { get; set; }
        String PicURI { get; set; }
        LineInSourceType SrcType { get; set; }
        int Vol { get; set; }
    }
}
