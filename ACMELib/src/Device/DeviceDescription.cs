/*
 * Describes one audio device (its identity, firmware and protocol data, channel counts, allowed
 * input sources and feature switches) as bindable properties that raise PropertyChanged, including
 * for derived Show* flags whenever one of their inputs changes. The channel layout flows from
 * GainInCount, which rebuilds InputChannelDatas, through SetDefaultInputTypes (or a map built by a
 * caller) into SetupInputChannelDatas. That method places each input type with
 * PutInputTypeToSource, derives the Allow* source flags, prunes the allowed line-in source lists
 * and ends in RefreshInputChannelInputSwitch. InputChannelDatas and InputPositions are shared
 * state rewritten by that chain, so GainInCount, AnalogGainInCount, AllowOTG, AllowSPDIF and
 * EnableConfigInputTypeByUser need their values before it runs. Feature questions go through
 * IfSupport, and DummyDescription lazily builds one shared instance flagged Dummy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ACME.Base;
using ACME.Communicate;
using ACME.Data;
using ACME.Interface;

namespace ACME.Device
{
    /// <summary>
    /// Every setter in this class returns early when the value is unchanged, so PropertyChanged
    /// fires only on real changes; setters of inputs to derived flags also raise those flags'
    /// names.
    /// </summary>
    public class DeviceDescription : IAudioAttribute, INotifyPropertyChanged // 一个設備實例
    {
        /// <summary>
        /// The setter uses object.Equals, so assigning the same instance, or one its Equals
        /// override treats as equal, raises nothing.
        /// </summary>
        IConnectPointAttribute attr = null;
        public IConnectPointAttribute Attr { get { return attr; } set
        {
            if (Equals(attr, value)) return;
            attr = value;
            onPropertyChanged(nameof(Attr));
        } }

        // DEVICE基礎屬性此類只是個描述
        Type devClass = null;
        public Type DevClass
        {
            get { return devClass; }
            set { if (devClass != value) { devClass = value; onPropertyChanged(nameof(DevClass)); } }
        }
        string majorModelString = null;
        /// <summary>
        /// A change raises all thirteen Show* flags before its own name, so listeners re-read them
        /// on every model change. The comparison is ordinal, so a change of letter case alone still
        /// counts as a change.
        /// </summary>
        public string MajorModelString
        {
            get { return majorModelString; }
            set
            {
                if (String.Equals(majorModelString, value, StringComparison.Ordinal)) return;
                majorModelString = value;
                onPropertyChanged(nameof(ShowPWM));
                onPropertyChanged(nameof(ShowBootDelay));
                onPropertyChanged(nameof(ShowInputFactors));
                onPropertyChanged(nameof(ShowBaseInc));
                onPropertyChanged(nameof(ShowNoiseLevelTime));
                onPropertyChanged(nameof(ShowSuperBaseVol));
                onPropertyChanged(nameof(ShowMainSourceDec));
                onPropertyChanged(nameof(ShowInputChannelPan));
                onPropertyChanged(nameof(ShowSourcePairScene));
                onPropertyChanged(nameof(ShowVoltageSensor));
                onPropertyChanged(nameof(ShowSensor));
                onPropertyChanged(nameof(ShowTemperatureSensor));
                onPropertyChanged(nameof(ShowOTGChargable));
                onPropertyChanged(nameof(MajorModelString));
            }
        }
        string displayModelString = null;
        public string DisplayModelString
        {
            get { return displayModelString; }
            set
            {
                if (String.Equals(displayModelString, value, StringComparison.Ordinal)) return;
                displayModelString = value;
                onPropertyChanged(nameof(DisplayModelString));
            }
        }

        /// <summary>
        /// ProtocolMajor starts at 1 and ProtocolMinor at 0; no shown member derives anything from
        /// them.
        /// </summary>
        byte protocolMajor = 1;
        public byte ProtocolMajor
        {
            get { return protocolMajor; }
            set { if (protocolMajor != value) { protocolMajor = value; onPropertyChanged(nameof(ProtocolMajor)); } }
        }

        byte protocolMinor = 0;
        public byte ProtocolMinor
        {
            get { return protocolMinor; }
            set { if (protocolMinor != value) { protocolMinor = value; onPropertyChanged(nameof(ProtocolMinor)); } }
        }

        /// <summary>
        /// Starts at 0x010, where ShowInputFactors (needs more than 0x010) and ShowInputChannelPan
        /// (needs at least 0x011) are both false. Setting 0x011 turns both true, which is why the
        /// setter raises both names before its own.
        /// </summary>
        uint protocolVersion = 0x010;
        public uint ProtocolVersion
        {
            get { return protocolVersion; }
            set { if (protocolVersion != value) { protocolVersion = value; onPropertyChanged(nameof(ShowInputFactors)); onPropertyChanged(nameof(ShowInputChannelPan)); onPropertyChanged(nameof(ProtocolVersion)); } }
        }

        string protocol;
        /// <summary>
        /// Feeds DisplayVersion, so the setter raises that name as well.
        /// </summary>
        public string Protocol
        {
            get { return protocol; }
            set
            {
                if (String.Equals(protocol, value, StringComparison.Ordinal)) return;
                protocol = value;
                onPropertyChanged(nameof(DisplayVersion));
                onPropertyChanged(nameof(Protocol));
            }
        }

        string customerPrefix = null;
        public string CustomerPrefix
        {
            get { return customerPrefix; }
            set
            {
                if (String.Equals(customerPrefix, value, StringComparison.Ordinal)) return;
                customerPrefix = value;
                onPropertyChanged(nameof(CustomerPrefix));
            }
        }
        string customerModel = null;
        public string CustomerModel
        {
            get { return customerModel; }
            set
            {
                if (String.Equals(customerModel, value, StringComparison.Ordinal)) return;
                customerModel = value;
                onPropertyChanged(nameof(CustomerModel));
            }
        }
        ushort customerId;
        /// <summary>
        /// The setter also raises CustomerIdHigh and CustomerIdLow, since both are computed from
        /// this value on every read.
        /// </summary>
        public ushort CustomerId
        {
            get { return customerId; }
            set
            {
                if (customerId == value) return;
                customerId = value;
                onPropertyChanged(nameof(CustomerIdHigh));
                onPropertyChanged(nameof(CustomerIdLow));
                onPropertyChanged(nameof(CustomerId));
            }
        }
        /// <summary>
        /// Splits the 16-bit id into bytes. For example, CustomerId 0x1234 gives CustomerIdHigh
        /// 0x12 and CustomerIdLow 0x34; DataCompatible compares incoming bytes against these two.
        /// </summary>
        public byte CustomerIdHigh { get { return (byte)((CustomerId >> 8) & 0xFF); } }
        public byte CustomerIdLow { get { return (byte)((CustomerId & 0xFF)); } }
        string hardwareModel;
        public string HardwareModel
        {
            get { return hardwareModel; }
            set
            {
                if (String.Equals(hardwareModel, value, StringComparison.Ordinal)) return;
                hardwareModel = value;
                onPropertyChanged(nameof(HardwareModel));
            }
        }

        // DEVICE固件信息
        string mcuVersion;
        public string MCUVersion
        {
            get { return mcuVersion; }
            set
            {
                if (String.Equals(mcuVersion, value, StringComparison.Ordinal)) return;
                mcuVersion = value;
                onPropertyChanged(nameof(MCUVersion));
            }
        }

        /// <summary>
        /// Starts at 1.0. System.Version overloads == to compare version numbers, so assigning a
        /// different Version object with the same numbers raises nothing.
        /// </summary>
        Version firmwareVersion = new Version("1.0");
        public Version FirmwareVersion
        {
            get { return firmwareVersion; }
            set
            {
                if (firmwareVersion == value) return;
                firmwareVersion = value;
                onPropertyChanged(nameof(DisplayVersion));
                onPropertyChanged(nameof(FirmwareVersion));
            }
        }
        /// <summary>
        /// Built fresh on each read, for example Protocol "P" with FirmwareVersion 1.0 gives "P
        /// (1.0)". A null Protocol formats as an empty string, giving " (1.0)".
        /// </summary>
        public string DisplayVersion
        {
            get { return String.Format("{0} ({1})", Protocol, FirmwareVersion); }
        }

        string btVersion;
        public string BTVersion
        {
            get { return btVersion; }
            set
            {
                if (String.Equals(btVersion, value, StringComparison.Ordinal)) return;
                btVersion = value;
                onPropertyChanged(nameof(BTVersion));
            }
        }

        // DEVICE layout設置
        uint gainInCount = 22;
        /// <summary>
        /// The number of input channels; assigning it is what builds InputChannelDatas, one channel
        /// per input.
        /// </summary>
        public uint GainInCount
        {
            get { return gainInCount;  }
            set
            {
                if (gainInCount != value)
                {
                    // A changed count discards every existing channel object along with its input
                    // types, class and switch settings, so the input-type setup has to run again
                    // afterwards.
                    InputChannelDatas.Clear();
                    gainInCount = value;
                    onPropertyChanged(nameof(GainInCount));
                }
                // This check runs even when the value is unchanged. The field starts at 22 while
                // the collection starts empty, so the first assignment of 22 builds channels
                // numbered 0 to 21 without raising GainInCount.
                if (gainInCount != InputChannelDatas.Count)
                {
                    InputChannelDatas.Clear();
                    for (uint i = 0; i < gainInCount; i++)
                    {
                        // Each channel's InputChannelNo equals its index in the collection, which
                        // later code relies on when it orders channels by number.
                        var ds = new InputChannelData { InputChannelNo = i };
                        InputChannelDatas.Add(ds);
                    }
                }
            }
        }
        /// <summary>
        /// SetDefaultInputTypes treats these as the leading channels: all but the last two take
        /// HIGH inputs and the last two take LOW inputs.
        /// </summary>
        uint analogGainInCount = 0;
        public uint AnalogGainInCount
        {
            get { return analogGainInCount; }
            set
            {
                if (analogGainInCount == value) return;
                analogGainInCount = value;
                onPropertyChanged(nameof(AnalogGainInCount));
            }
        }
        uint gainOutCount = 0;
        public uint GainOutCount
        {
            get { return gainOutCount; }
            set
            {
                if (gainOutCount == value) return;
                gainOutCount = value;
                onPropertyChanged(nameof(GainOutCount));
            }
        }
        uint eqCount = 0;
        public uint EQCount
        {
            get { return eqCount; }
            set
            {
                if (eqCount == value) return;
                eqCount = value;
                onPropertyChanged(nameof(EQCount));
            }
        }
        uint scenarioCount = 0;
        public uint ScenarioCount
        {
            get { return scenarioCount; }
            set
            {
                if (scenarioCount == value) return;
                scenarioCount = value;
                onPropertyChanged(nameof(ScenarioCount));
            }
        }

        uint protocalAnalogGainInCount = 0;
        public uint ProtocalAnalogGainInCount
        {
            get { return protocalAnalogGainInCount; }
            set
            {
                if (protocalAnalogGainInCount == value) return;
                protocalAnalogGainInCount = value;
                onPropertyChanged(nameof(ProtocalAnalogGainInCount));
            }
        }
        uint protocalGainInCount = 0;
        /// <summary>
        /// IfSupport reports MoreThan10Input as supported when this is 11 or more. The setter also
        /// raises the sensor and OTG charge flags.
        /// </summary>
        public uint ProtocalGainInCount
        {
            get { return protocalGainInCount; }
            set
            {
                if (protocalGainInCount == value) return;
                protocalGainInCount = value;
                onPropertyChanged(nameof(ShowVoltageSensor));
                onPropertyChanged(nameof(ShowSensor));
                onPropertyChanged(nameof(ShowTemperatureSensor));
                onPropertyChanged(nameof(ShowOTGChargable));
                onPropertyChanged(nameof(ProtocalGainInCount));
            }
        }
        uint protocalGainOutCount = 0;
        public uint ProtocalGainOutCount
        {
            get { return protocalGainOutCount; }
            set
            {
                if (protocalGainOutCount == value) return;
                protocalGainOutCount = value;
                onPropertyChanged(nameof(ProtocalGainOutCount));
            }
        }
        uint protocalEQCount = 0;
        public uint ProtocalEQCount
        {
            get { return protocalEQCount; }
            set
            {
                if (protocalEQCount == value) return;
                protocalEQCount = value;
                onPropertyChanged(nameof(ProtocalEQCount));
            }
        }
        /// <summary>
        /// Equals on arrays compares references. Assigning a new array with the same contents
        /// raises a change, while editing the current array in place raises none.
        /// </summary>
        uint[] defaultEQFrequency = null;
        public uint[] DefaultEQFrequency
        {
            get { return defaultEQFrequency; }
            set
            {
                if (Equals(defaultEQFrequency, value)) return;
                defaultEQFrequency = value;
                onPropertyChanged(nameof(DefaultEQFrequency));
            }
        }
        uint defaultQValue = 0;
        public uint DefaultQValue
        {
            get { return defaultQValue; }
            set
            {
                if (defaultQValue == value) return;
                defaultQValue = value;
                onPropertyChanged(nameof(DefaultQValue));
            }
        }
        uint minQValue = 0;
        public uint MinQValue
        {
            get { return minQValue; }
            set
            {
                if (minQValue == value) return;
                minQValue = value;
                onPropertyChanged(nameof(MinQValue));
            }
        }
        uint defaultOutputGain = 0;
        public uint DefaultOutputGain
        {
            get { return defaultOutputGain; }
            set
            {
                if (defaultOutputGain == value) return;
                defaultOutputGain = value;
                onPropertyChanged(nameof(DefaultOutputGain));
            }
        }
        uint defaultInputGain = 0;
        public uint DefaultInputGain
        {
            get { return defaultInputGain; }
            set
            {
                if (defaultInputGain == value) return;
                defaultInputGain = value;
                onPropertyChanged(nameof(DefaultInputGain));
            }
        }
        uint defaultBTVolumn = 0;
        public uint DefaultBTVolumn
        {
            get { return defaultBTVolumn; }
            set
            {
                if (defaultBTVolumn == value) return;
                defaultBTVolumn = value;
                onPropertyChanged(nameof(DefaultBTVolumn));
            }
        }
        /// <summary>
        /// Like the other list properties, change detection compares references, so adding or
        /// removing items in the current list raises no notification.
        /// </summary>
        List<FilterSloperValue> allowFilterSloper;
        public List<FilterSloperValue> AllowFilterSloper
        {
            get { return allowFilterSloper; }
            set
            {
                if (Equals(allowFilterSloper, value)) return;
                allowFilterSloper = value;
                onPropertyChanged(nameof(AllowFilterSloper));
            }
        }
        /// <summary>
        /// SetupInputChannelDatas removes and adds items in this list in place, without notifying.
        /// It and AllowAuxLineInSourceType must be non-null before that method runs, because it
        /// calls Remove on them directly.
        /// </summary>
        List<LineInSourceType> allowLineInSourceType;
        public List<LineInSourceType> AllowLineInSourceType
        {
            get { return allowLineInSourceType; }
            set
            {
                if (Equals(allowLineInSourceType, value)) return;
                allowLineInSourceType = value;
                onPropertyChanged(nameof(AllowLineInSourceType));
            }
        }
        List<LineInSourceType> allowAuxLineInSourceType;
        public List<LineInSourceType> AllowAuxLineInSourceType
        {
            get { return allowAuxLineInSourceType; }
            set
            {
                if (Equals(allowAuxLineInSourceType, value)) return;
                allowAuxLineInSourceType = value;
                onPropertyChanged(nameof(AllowAuxLineInSourceType));
            }
        }
        bool allowTotalVolumnSetting;
        public bool AllowTotalVolumnSetting
        {
            get { return allowTotalVolumnSetting; }
            set
            {
                if (allowTotalVolumnSetting == value) return;
                allowTotalVolumnSetting = value;
                onPropertyChanged(nameof(AllowTotalVolumnSetting));
            }
        }
        bool allowLineInSourceTypeSetting;
        public bool AllowLineInSourceTypeSetting
        {
            get { return allowLineInSourceTypeSetting; }
            set
            {
                if (allowLineInSourceTypeSetting == value) return;
                allowLineInSourceTypeSetting = value;
                onPropertyChanged(nameof(AllowLineInSourceTypeSetting));
            }
        }
        bool allowAuxLineInSourceTypeSetting;
        public bool AllowAuxLineInSourceTypeSetting
        {
            get { return allowAuxLineInSourceTypeSetting; }
            set
            {
                if (allowAuxLineInSourceTypeSetting == value) return;
                allowAuxLineInSourceTypeSetting = value;
                onPropertyChanged(nameof(AllowAuxLineInSourceTypeSetting));
            }
        }
        bool allowNoiseLevel = false;
        public bool AllowNoiseLevel
        {
            get { return allowNoiseLevel; }
            set
            {
                if (allowNoiseLevel == value) return;
                allowNoiseLevel = value;
                onPropertyChanged(nameof(AllowNoiseLevel));
            }
        }

        bool isDummy = false;
        public bool Dummy
        {
            get { return isDummy; }
            set
            {
                if (isDummy == value) return;
                isDummy = value;
                onPropertyChanged(nameof(Dummy));
            }
        }
        bool forTest = false;
        public bool ForTest
        {
            get { return forTest; }
            set
            {
                if (forTest == value) return;
                forTest = value;
                onPropertyChanged(nameof(ForTest));
            }
        }
        bool dataEnable = false;
        public bool DataEnable
        {
            get { return dataEnable; }
            set
            {
                if (dataEnable == value) return;
                dataEnable = value;
                onPropertyChanged(nameof(DataEnable));
            }
        }
        bool updateEnable = false;
        public bool UpdateEnable
        {
            get { return updateEnable; }
            set
            {
                if (updateEnable == value) return;
                updateEnable = value;
                onPropertyChanged(nameof(UpdateEnable));
            }
        }

        /// <summary>
        /// Both start true and are overwritten by SetupInputChannelDatas from the type-to-channel
        /// map it receives.
        /// </summary>
        bool allowHigh = true;
        public bool AllowHigh
        {
            get { return allowHigh; }
            set
            {
                if (allowHigh == value) return;
                allowHigh = value;
                onPropertyChanged(nameof(AllowHigh));
            }
        }
        bool allowLow = true;
        public bool AllowLow
        {
            get { return allowLow; }
            set
            {
                if (allowLow == value) return;
                allowLow = value;
                onPropertyChanged(nameof(AllowLow));
            }
        }
        /// <summary>
        /// AllowBlueTooth, AllowSPDIF, AllowUSB and AllowOTG are all recomputed by
        /// SetupInputChannelDatas; assigned values last only until its next run.
        /// </summary>
        bool allowBlueTooth = false;
        public bool AllowBlueTooth
        {
            get { return allowBlueTooth; }
            set
            {
                if (allowBlueTooth == value) return;
                allowBlueTooth = value;
                onPropertyChanged(nameof(AllowBlueTooth));
            }
        }
        bool allowSPDIF = false;
        public bool AllowSPDIF
        {
            get { return allowSPDIF; }
            set
            {
                if (allowSPDIF == value) return;
                allowSPDIF = value;
                onPropertyChanged(nameof(AllowSPDIF));
            }
        }
        bool allowUSB = false;
        public bool AllowUSB
        {
            get { return allowUSB; }
            set
            {
                if (allowUSB == value) return;
                allowUSB = value;
                onPropertyChanged(nameof(AllowUSB));
            }
        }
        /// <summary>
        /// SetDefaultInputTypes reads this to decide whether OTG_L and OTG_R enter the map. When it
        /// is false no OTG entry is added, so SetupInputChannelDatas recomputes it as false again;
        /// AllowSPDIF behaves the same way.
        /// </summary>
        bool allowOTG = false;
        public bool AllowOTG
        {
            get { return allowOTG; }
            set
            {
                if (allowOTG == value) return;
                allowOTG = value;
                onPropertyChanged(nameof(ShowOTGChargable));
                onPropertyChanged(nameof(AllowOTG));
            }
        }

        byte showEQCount = 0x1F;
        public byte ShowEQCount
        {
            get { return showEQCount; }
            set
            {
                if (showEQCount == value) return;
                showEQCount = value;
                onPropertyChanged(nameof(ShowEQCount));
            }
        }
        /// <summary>
        /// The number of analog channels RefreshInputChannelInputSwitch makes switchable; any value
        /// above 0 also makes IfSupport report UserSetAuxChannel. Changing it does not rerun
        /// RefreshInputChannelInputSwitch.
        /// </summary>
        byte enableConfigInputTypeByUser = 0;
        public byte EnableConfigInputTypeByUser
        {
            get { return enableConfigInputTypeByUser; }
            set
            {
                if (enableConfigInputTypeByUser == value) return;
                enableConfigInputTypeByUser = value;
                onPropertyChanged(nameof(ShowVoltageSensor));
                onPropertyChanged(nameof(ShowSensor));
                onPropertyChanged(nameof(ShowTemperatureSensor));
                onPropertyChanged(nameof(ShowOTGChargable));
                onPropertyChanged(nameof(EnableConfigInputTypeByUser));
            }
        }
        bool showSPDIFOut = true;
        public bool ShowSPDIFOut
        {
            get { return showSPDIFOut; }
            set
            {
                if (showSPDIFOut == value) return;
                showSPDIFOut = value;
                onPropertyChanged(nameof(ShowSPDIFOut));
            }
        }
        /// <summary>
        /// Rebuilt by the GainInCount setter; each item's types, class and switch settings are
        /// filled by SetupInputChannelDatas.
        /// </summary>
        public ObservableCollection<IInputChannelData> InputChannelDatas { get; } = new ObservableCollection<IInputChannelData>();
        /// <summary>
        /// Maps each placed input type to its channel index; a negative value records a type mapped
        /// to no channel. The dictionary is cleared at the start of each SetupInputChannelDatas
        /// run.
        /// </summary>
        public Dictionary<InputType, sbyte> InputPositions { get; } = new Dictionary<InputType, sbyte>();

        /// <summary>
        /// Keyed by model name, each rule holding a regular expression and a MatchIfEmpty flag.
        /// </summary>
        Dictionary<String, CompatibleRule> compatibleTable = new Dictionary<string, CompatibleRule>();
        public DeviceDescription()
        {
            // Each pattern accepts the four digits alone or after one letter, so "6801" and
            // "A6801" both match the first rule while "AB6801" does not. Only the first rule sets
            // MatchIfEmpty.
            compatibleTable["A6801"] = new CompatibleRule() { RegexPattern = @"^[A-Za-z]?6801$", MatchIfEmpty = true };
            compatibleTable["A6802"] = new CompatibleRule() { RegexPattern = @"^[A-Za-z]?6802$", MatchIfEmpty = false };
            compatibleTable["A1212"] = new CompatibleRule() { RegexPattern = @"^[A-Za-z]?1212$", MatchIfEmpty = false };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local first, so a handler unsubscribing between the null check
        /// and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void onPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds the standard map from input type to channel index from GainInCount,
        /// AnalogGainInCount, AllowOTG and AllowSPDIF, then applies it through
        /// SetupInputChannelDatas.
        /// </summary>
        public void SetDefaultInputTypes()
        {
            foreach (IInputChannelData inputData in InputChannelDatas)
                inputData.InputTypes.Clear();
            Dictionary<InputType, int> typeToInputNo = new Dictionary<InputType, int>();
            // With GainInCount 22, BT_L and USB_L both go to channel 18 and BT_R and USB_R to 19,
            // so each of those channels carries two digital types. A GainInCount below 4 gives
            // negative indexes, which are recorded but not placed.
            typeToInputNo[InputType.BT_L] = typeToInputNo[InputType.USB_L] = (int)GainInCount - 4;
            typeToInputNo[InputType.BT_R] = typeToInputNo[InputType.USB_R] = (int)GainInCount - 3;
            int analogGainInCount = (int)AnalogGainInCount;
            if (AllowOTG)
            {
                // OTG shares the Bluetooth/USB pair (18 and 19 in the 22-channel example), while
                // SPDIF takes the last two channels, 20 and 21.
                typeToInputNo[InputType.OTG_L] = (int)GainInCount - 4;
                typeToInputNo[InputType.OTG_R] = (int)GainInCount - 3;
            }
            if (AllowSPDIF)
            {
                typeToInputNo[InputType.SPDIF_L] = (int)GainInCount - 2;
                typeToInputNo[InputType.SPDIF_R] = (int)GainInCount - 1;
            }

            // HIGH_1 through HIGH_n go to channels 0 through n-1, where n is AnalogGainInCount
            // minus 2. With AnalogGainInCount 10 that gives HIGH_1 to HIGH_8 on channels 0 to 7;
            // below 3 the loop does not run. Names that are not defined in InputType fail TryParse
            // and are skipped.
            for (int i = 1; i <= analogGainInCount - 2; i++)
            {
                if (Enum.TryParse<InputType>(String.Format("HIGH_{0}", i), out var res))
                    typeToInputNo[res] = i - 1;
            }
            // Only LOW_15 and LOW_16 are tried, going to the last two analog channels (8 and 9
            // when AnalogGainInCount is 10). With AnalogGainInCount 0 they map to -2 and -1, which
            // places nothing and leaves AllowLow false.
            for (int i = 1; i <= 2; i++)
            {
                if (Enum.TryParse<InputType>(String.Format("LOW_{0}", i + 14), out var res))
                    typeToInputNo[res] = analogGainInCount - 2 + i - 1;
            }
            SetupInputChannelDatas(typeToInputNo);
        }

        /// <summary>
        /// Places one input type on one channel, records where it went in InputPositions, marks the
        /// channel used, and recomputes the channel's class.
        /// </summary>
        public void PutInputTypeToSource(int index, InputType inputType)
        {
            // An index past the end returns before InputPositions is touched, so that type gets no
            // recorded position at all.
            if (index >= InputChannelDatas.Count) return;
            InputPositions[inputType] = (sbyte)index;
            // A negative index still records the type in InputPositions, marking it as not placed,
            // but changes no channel.
            if (index < 0)
            {                
                return;
            }
            // A type already on the channel is not added twice, and the channel's class is left as
            // it was.
            if (InputChannelDatas[index].InputTypes.Contains(inputType)) return;
            InputChannelDatas[index].InputTypes.Add(inputType);
            InputChannelDatas[index].Used = true;
            // The class is recomputed from the newly added type's group: it becomes HIGH, LOW or
            // DIGITAL only if every type on the channel falls in that same group. For example, a
            // channel holding HIGH_1 that then gets LOW_15 ends up NONE.
            var channelClass = InputTypeClass.NONE;
            // These range tests depend on the InputType enum declaring each group contiguously,
            // from HIGH_1 to HI_AND_LOW and from LOW_1 to LOW_AND_MIC.
            if (inputType >= InputType.HIGH_1 && inputType <= InputType.HI_AND_LOW)
            {
                var allHigh = InputChannelDatas[index].InputTypes.All(x => x >= InputType.HIGH_1 && x <= InputType.HI_AND_LOW);
                if (allHigh) channelClass = InputTypeClass.HIGH;
            }
            if (inputType >= InputType.LOW_1 && inputType <= InputType.LOW_AND_MIC)
            {
                var allLow = InputChannelDatas[index].InputTypes.All(x => x >= InputType.LOW_1 && x <= InputType.LOW_AND_MIC);
                if (allLow) channelClass = InputTypeClass.LOW;
            }
            // Digital covers two ranges, BT_L through USB_R and OTG_L through OTG, so a channel
            // holding both BT_L and OTG_L is still DIGITAL.
            if ((inputType >= InputType.BT_L && inputType <= InputType.USB_R) ||
                (inputType >= InputType.OTG_L && inputType <= InputType.OTG))
            {
                var allDigital = InputChannelDatas[index].InputTypes.All(x => (x >= InputType.BT_L && x <= InputType.USB_R) || (x >= InputType.OTG_L && x <= InputType.OTG));
                if (allDigital) channelClass = InputTypeClass.DIGITAL;
            }
            InputChannelDatas[index].InputTypeClass = channelClass;
        }

        /// <summary>
        /// Applies a map from input type to channel index. The map order matters only within a
        /// channel, where the class follows the last type added.
        /// </summary>
        public void SetupInputChannelDatas(Dictionary<InputType, int> typeToInputNo)
        {
            // Resets every channel first, so leftovers from a previous layout cannot mix into the
            // new classes or switch settings.
            foreach (var inputData in InputChannelDatas)
            {
                inputData.InputTypes.Clear();
                inputData.InputTypeClass = InputTypeClass.NONE;
                inputData.AllowSwitch = false;
                inputData.SwitchHighAs = InputType.End;
                inputData.SwitchLowAs = InputType.End;
            }
            InputPositions.Clear();
            foreach (var sp in typeToInputNo)
                PutInputTypeToSource(sp.Value, sp.Key);

            // These flags come from the map itself, not from what was placed: an entry with an
            // index past the channel list still counts as allowed, while any negative index does
            // not.
            AllowHigh = typeToInputNo.Any(x => x.Value >= 0 && x.Key >= InputType.HIGH_1 && x.Key <= InputType.HI_AND_LOW);
            AllowLow = typeToInputNo.Any(x => x.Value >= 0 && x.Key >= InputType.LOW_1 && x.Key <= InputType.LOW_AND_MIC);
            AllowBlueTooth = (typeToInputNo.ContainsKey(InputType.BT_L) && typeToInputNo[InputType.BT_L] >= 0) || (typeToInputNo.ContainsKey(InputType.BT_R) && typeToInputNo[InputType.BT_R] >= 0);
            AllowSPDIF = (typeToInputNo.ContainsKey(InputType.SPDIF_L) && typeToInputNo[InputType.SPDIF_L] >= 0) || (typeToInputNo.ContainsKey(InputType.SPDIF_R) && typeToInputNo[InputType.SPDIF_R] >= 0);
            AllowUSB = (typeToInputNo.ContainsKey(InputType.USB_L) && typeToInputNo[InputType.USB_L] >= 0) || (typeToInputNo.ContainsKey(InputType.USB_R) && typeToInputNo[InputType.USB_R] >= 0);
            AllowOTG = (typeToInputNo.ContainsKey(InputType.OTG_L) && typeToInputNo[InputType.OTG_L] >= 0) || (typeToInputNo.ContainsKey(InputType.OTG_R) && typeToInputNo[InputType.OTG_R] >= 0);

            // 配置只可用分立輸入
            if (!AllowHigh)
            {
                // Source types are only removed here, except OTG below, so a later call with more
                // inputs does not restore HIGH, LOW, BLUETOOTH, USB or SPDIF to these lists.
                AllowLineInSourceType.Remove(LineInSourceType.HIGH);
                AllowAuxLineInSourceType.Remove(LineInSourceType.HIGH);
            }
            if (!AllowLow)
            {
                AllowLineInSourceType.Remove(LineInSourceType.LOW);
                AllowAuxLineInSourceType.Remove(LineInSourceType.LOW);
            }
            if (!AllowBlueTooth)
                AllowLineInSourceType.Remove(LineInSourceType.BLUETOOTH);
            if (!AllowUSB)
                AllowLineInSourceType.Remove(LineInSourceType.USB);
            if (!AllowSPDIF)
                AllowLineInSourceType.Remove(LineInSourceType.SPDIF);
            if (!AllowOTG)
                AllowLineInSourceType.Remove(LineInSourceType.OTG);
            else
            {
                // OTG is the only source added back, and only when it is missing, so repeated
                // calls do not duplicate it.
                if (!AllowLineInSourceType.Contains(LineInSourceType.OTG)) AllowLineInSourceType.Add(LineInSourceType.OTG);
            }
            // This must come after placement, because it selects channels by the InputTypeClass
            // values that PutInputTypeToSource has just set.
            RefreshInputChannelInputSwitch();
        }
        /// <summary>
        /// When EnableConfigInputTypeByUser is N above 0, marks the N highest-numbered analog
        /// channels as switchable. It assigns them HIGH_k and LOW_k names counted down from the
        /// number of analog channels.
        /// </summary>
        public void RefreshInputChannelInputSwitch()
        {
            if (EnableConfigInputTypeByUser > 0)
            {
                // Counts the channels classed HIGH or LOW. With ten such channels this is 10, and
                // the sorted list starts at channel 9.
                int digitalStartIndex = InputChannelDatas.Count(x => x.InputTypeClass == InputTypeClass.HIGH || x.InputTypeClass == InputTypeClass.LOW);
                var usedInputs = InputChannelDatas.Where(x => x.InputTypeClass == InputTypeClass.HIGH || x.InputTypeClass == InputTypeClass.LOW)
                    .OrderByDescending(x => x.InputChannelNo)
                    .ToList();
                // N must not exceed the number of analog channels, since the loop indexes
                // usedInputs directly. With N 2 and ten analog channels, channel 9 gets
                // HIGH_10/LOW_10 and channel 8 gets HIGH_9/LOW_9.
                for (int i = 0; i < EnableConfigInputTypeByUser; i++)
                {
                    var inputData = usedInputs[i];
                    inputData.AllowSwitch = true;
                    // The TryParse results are not checked; when a name is not defined in
                    // InputType, the out value is the enum's default and that is what gets
                    // assigned.
                    Enum.TryParse<InputType>(String.Format("HIGH_{0}", digitalStartIndex - i), out var res);
                    inputData.SwitchHighAs = res;
                    Enum.TryParse<InputType>(String.Format("LOW_{0}", digitalStartIndex - i), out res);
                    inputData.SwitchLowAs = res;
                }
            }
        }
        /// <summary>
        /// Stored data matches this device only when both customer id bytes are equal, and then
        /// both version against MCUVersion and protocol against Protocol pass StringUtil.IsEqual
        /// with its third argument true.
        /// </summary>
        public bool DataCompatible(string version, string protocol, byte high, byte low)
        {
            if (high != CustomerIdHigh || low != CustomerIdLow) return false;
            return StringUtil.IsEqual(version, MCUVersion, true) && StringUtil.IsEqual(protocol, Protocol, true);
        }
        /// <summary>
        /// ShowPWM, ShowBaseInc and ShowSourcePairScene are constantly false and ShowNoiseLevelTime
        /// is constantly true, so the notifications raised for them never change their values.
        /// </summary>
        public bool ShowPWM { get { return false; } }
        /// <summary>
        /// SupportV11 and SupportV12 are constantly true, so ShowBootDelay, ShowSuperBaseVol and
        /// ShowMainSourceDec are true and ShowInputFactors rests only on ProtocolVersion.
        /// </summary>
        public bool ShowBootDelay { get { return SupportV11; } }
        public bool ShowInputFactors { get { return SupportV11 && (ProtocolVersion > 0x010); } }
        public bool ShowBaseInc { get { return false; } }
        public bool ShowNoiseLevelTime { get { return true; } }
        public bool ShowSuperBaseVol { get { return SupportV12; } }
        public bool ShowMainSourceDec { get { return SupportV12; } }
        public bool ShowInputChannelPan { get { return (ProtocolVersion >= 0x011); } }
        public bool ShowSourcePairScene { get { return false; } }
        /// <summary>
        /// Both sensor flags need IfSupport to grant the sensor key as well as the matching sensor
        /// property, and that switch's sensor case sets Support to false.
        /// </summary>
        public bool ShowVoltageSensor { get { return IfSupport(Compatible.VoltageSensor).Support && VoltageSensor; } }
        public bool ShowTemperatureSensor { get { return IfSupport(Compatible.TemperatureSensor).Support && TemperatureSensor; } }

        /// <summary>
        /// Raised whenever either sensor flag's inputs change, since it is true if either one is.
        /// </summary>
        public bool ShowSensor { get { return ShowVoltageSensor || ShowTemperatureSensor; } }
        public bool SupportV11 { get { return true; } }
        public bool SupportV12 { get { return true; } }

        string serialNo = "";
        public string SerialNo
        {
            get { return serialNo; }
            set
            {
                if (String.Equals(serialNo, value, StringComparison.Ordinal)) return;
                serialNo = value;
                onPropertyChanged(nameof(SerialNo));
            }
        }
        string customSerialNo = "";
        public string CustomSerialNo
        {
            get { return customSerialNo; }
            set
            {
                if (String.Equals(customSerialNo, value, StringComparison.Ordinal)) return;
                customSerialNo = value;
                onPropertyChanged(nameof(CustomSerialNo));
            }
        }
        string code1 = "";
        public string Code1
        {
            get { return code1; }
            set
            {
                if (String.Equals(code1, value, StringComparison.Ordinal)) return;
                code1 = value;
                onPropertyChanged(nameof(Code1));
            }
        }
        string code2 = "";
        public string Code2
        {
            get { return code2; }
            set
            {
                if (String.Equals(code2, value, StringComparison.Ordinal)) return;
                code2 = value;
                onPropertyChanged(nameof(Code2));
            }
        }
        string code3 = "";
        public string Code3
        {
            get { return code3; }
            set
            {
                if (String.Equals(code3, value, StringComparison.Ordinal)) return;
                code3 = value;
                onPropertyChanged(nameof(Code3));
            }
        }
        string code4 = "";
        public string Code4
        {
            get { return code4; }
            set
            {
                if (String.Equals(code4, value, StringComparison.Ordinal)) return;
                code4 = value;
                onPropertyChanged(nameof(Code4));
            }
        }
        /// <summary>
        /// Starts at Consts.DefaultNoiseLevel; IfSupport reports the RawNoiseLevel key as
        /// unsupported.
        /// </summary>
        int rawNoiseLevel = Consts.DefaultNoiseLevel;
        public int RawNoiseLevel
        {
            get { return rawNoiseLevel; }
            set
            {
                if (rawNoiseLevel == value) return;
                rawNoiseLevel = value;
                onPropertyChanged(nameof(RawNoiseLevel));
            }
        }
        bool voltageSensor = false;
        /// <summary>
        /// Raises ShowVoltageSensor and ShowSensor along with its own name, because both are
        /// computed from it; TemperatureSensor does the same for its flags.
        /// </summary>
        public bool VoltageSensor
        {
            get { return voltageSensor; }
            set
            {
                if (voltageSensor == value) return;
                voltageSensor = value;
                onPropertyChanged(nameof(ShowVoltageSensor));
                onPropertyChanged(nameof(ShowSensor));
                onPropertyChanged(nameof(VoltageSensor));
            }
        }
        bool temperatureSensor = false;
        public bool TemperatureSensor
        {
            get { return temperatureSensor; }
            set
            {
                if (temperatureSensor == value) return;
                temperatureSensor = value;
                onPropertyChanged(nameof(ShowTemperatureSensor));
                onPropertyChanged(nameof(ShowSensor));
                onPropertyChanged(nameof(TemperatureSensor));
            }
        }
        int temperatureLimit = 0;
        public int TemperatureLimit
        {
            get { return temperatureLimit; }
            set
            {
                if (temperatureLimit == value) return;
                temperatureLimit = value;
                onPropertyChanged(nameof(TemperatureLimit));
            }
        }
        /// <summary>
        /// Starts true. Together with AllowOTG and IfSupport's OTG charge key, it decides
        /// ShowOTGChargable.
        /// </summary>
        bool otgSupportCharge = true;
        public bool OTGSupportCharge
        {
            get { return otgSupportCharge; }
            set
            {
                if (otgSupportCharge == value) return;
                otgSupportCharge = value;
                onPropertyChanged(nameof(ShowOTGChargable));
                onPropertyChanged(nameof(OTGSupportCharge));
            }
        }
        bool otgChargeEnabled = false;
        public bool OTGChargeEnabled
        {
            get { return otgChargeEnabled; }
            set
            {
                if (otgChargeEnabled == value) return;
                otgChargeEnabled = value;
                onPropertyChanged(nameof(OTGChargeEnabled));
            }
        }
        /// <summary>
        /// True only when OTG is allowed, the device reports charge support, and IfSupport grants
        /// ProtocolSuportOTGCharge; that last case is always granted in the switch below.
        /// </summary>
        public bool ShowOTGChargable { get { return AllowOTG && OTGSupportCharge && IfSupport(Compatible.ProtocolSuportOTGCharge).Support; } }
        /// <summary>
        /// Answers a feature question for a key, building a new Compatible whose Support is set by
        /// the switch. A key that matches no case returns the Compatible as constructed.
        /// </summary>
        public Compatible IfSupport(string rule)
        {
            // Only the text before the first ':' selects the case; anything after it is ignored. A
            // key with no ':' is used whole.
            var vals = rule.Split(new char[] { ':' });
            Compatible compatible = new Compatible();
            switch (vals[0])
            {
                case Compatible.UserSetAuxChannel:
                    compatible.Support = SupportV11 && EnableConfigInputTypeByUser > 0;
                    break;
                case Compatible.MoreThan10Input:
                    compatible.Support = ProtocalGainInCount > 10;
                    break;
                case Compatible.Encrypt:
                    compatible.Support = true;
                    break;
                case Compatible.RawNoiseLevel:
                    compatible.Support = false;
                    break;
                case Compatible.VoltageSensor:
                case Compatible.TemperatureSensor:
                case Compatible.InputChannelPan:
                case Compatible.SourcePairScene:
                    compatible.Support = false;
                    break;
                case Compatible.ProtocolSuportOTGCharge:
                    compatible.Support = true;
                    break;
            }
            return compatible;
        }
        uint extraOutputCount=0;
        public uint ExtraOutputCount
        {
            get { return extraOutputCount; }
            set
            {
                if (extraOutputCount == value) return;
                extraOutputCount = value;
                onPropertyChanged(nameof(ExtraOutputCount));
            }
        }
        ushort i2s_DO3 = 0;
        public ushort I2S_DO3
        {
            get { return i2s_DO3; }
            set
            {
                if (i2s_DO3 == value) return;
                i2s_DO3 = value;
                onPropertyChanged(nameof(I2S_DO3));
            }
        }
        ushort adcChip = 0;
        public ushort ADCChip
        {
            get { return adcChip; }
            set
            {
                if (adcChip == value) return;
                adcChip = value;
                onPropertyChanged(nameof(ADCChip));
            }
        }
        ushort dacChip = 0;
        public ushort DACChip
        {
            get { return dacChip; }
            set
            {
                if (dacChip == value) return;
                dacChip = value;
                onPropertyChanged(nameof(DACChip));
            }
        }
        bool noiseLevelSwitchExists = false;
        public bool NoiseLevelSwitchExists
        {
            get { return noiseLevelSwitchExists; }
            set
            {
                if (noiseLevelSwitchExists == value) return;
                noiseLevelSwitchExists = value;
                onPropertyChanged(nameof(NoiseLevelSwitchExists));
            }
        }
        ushort inputFactorMode = 0;
        public ushort InputFactorMode
        {
            get { return inputFactorMode; }
            set
            {
                if (inputFactorMode == value) return;
                inputFactorMode = value;
                onPropertyChanged(nameof(InputFactorMode));
            }
        }
        ushort dspPlatform = 0;
        public ushort DSPPlatform
        {
            get { return dspPlatform; }
            set
            {
                if (dspPlatform == value) return;
                dspPlatform = value;
                onPropertyChanged(nameof(DSPPlatform));
            }
        }
        ushort spdifSource = 0;
        public ushort SPDIFSource
        {
            get { return spdifSource; }
            set
            {
                if (spdifSource == value) return;
                spdifSource = value;
                onPropertyChanged(nameof(SPDIFSource));
            }
        }
        ushort blueToothClock = 0;
        public ushort BTClock
        {
            get { return blueToothClock; }
            set
            {
                if (blueToothClock == value) return;
                blueToothClock = value;
                onPropertyChanged(nameof(BTClock));
            }
        }
        /// <summary>
        /// Built on first read and shared afterwards, so every caller receives the same object and
        /// sees any change made to it.
        /// </summary>
        static DeviceDescription dummy;
        public static DeviceDescription DummyDescription
        {
            get
            {
                if (dummy == null)
                {
                    // The instance comes from M1452Identity's default description for an HID
                    // connection point made from that identity's vendor id, product id and report
                    // lengths.
                    var dummyId = new M1452Identity();
                    var dummyConnectPoint = new HIDConnectPoint { VendorID = dummyId.VID.Value, ProductID = dummyId.PID.Value, InputReportByteLength = (ushort)dummyId.IN_reportByteLength, OutputReportByteLength = (ushort)dummyId.OUT_reportByteLength };
                    dummy = (DeviceDescription)dummyId.GetDefaultDescription(dummyConnectPoint);
                    // It is marked Dummy and has UpdateEnable cleared only once, at creation;
                    // later writes to the shared instance persist.
                    dummy.Dummy = true;
                    dummy.UpdateEnable = false;
                }
                return dummy;
            }
        }
        /// <summary>
        /// Index into a flattened input-by-output gain matrix, stored row by row. With GainOutCount
        /// 8, input 2 and output 3 give 2 * 8 + 3 = 19; an input or output at or past its count
        /// returns -1.
        /// </summary>
        public int GetMixGainIndex(uint inNo, uint outNo)
        {
            if (inNo >= this.GainInCount || outNo >= this.GainOutCount)
                return -1;
            return (int)(inNo * this.GainOutCount + outNo);
        }
    }
}
