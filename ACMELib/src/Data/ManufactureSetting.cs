/*
 * Holds one device's settings and converts them to and from a flat byte image. The constructor
 * uses an IAudioAttribute to create one InputTypeSetting per distinct InputType except None, marks
 * which are supported, sorts the supported ones into three filtered lists and builds the list of
 * selectable positions. SetValueFromBytes loads a received image into the properties and input
 * positions, and ToBytes writes them into a new 600-byte buffer. Both methods place each field at
 * byte offset (DISP constant - DISP_BASE) * 2. Each property setter ignores an unchanged value and
 * otherwise raises PropertyChanged, so bound views follow both the load path and user edits.
 */
namespace ACME.Data
{
    using Base;
    using Interface;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;

    public class ManufactureSetting : IManufactureSetting, INotifyPropertyChanged 
    {
        /// <summary>
        /// Each DISP constant is a 16-bit word address, and DISP_BASE is the word that maps to byte
        /// 0. For example, DISP_PROTOCAL 4194 becomes byte offset (4194 - 4096) * 2 = 196, the
        /// offset SetValueFromBytes reads the protocol string from.
        /// </summary>
        private const ushort DISP_BASE = 4096;
        /// <summary>
        /// The string fields sit eight words (16 bytes) apart, so 4194 to 4202 holds exactly the 16
        /// bytes that SetValueFromBytes and fillString use.
        /// </summary>
        private const ushort DISP_PROTOCAL = 4194;
        private const ushort DISP_CUSTOMER_CODE = 4202;
        private const ushort DISP_CUSTOMER_ID_HIGH = 4210;
        private const ushort DISP_CUSTOMER_ID_LOW = 4211;
        private const ushort DISP_CUSTOMER_MODEL = 4212;
        /// <summary>
        /// The MCU version has room up to DISP_BT_DEFAULT_VOL (16 words), but reads and writes
        /// touch only its first 16 bytes.
        /// </summary>
        private const ushort DISP_MCU_VERSION = 4220;
        private const ushort DISP_BT_DEFAULT_VOL = 4236;
        private const ushort DISP_HARDWARE_VERSION = 4237;
        /// <summary>
        /// This starts a run of 16 word slots, one per HIGH input from HIGH_1 to HIGH_16: words
        /// 4245 to 4260, which are bytes 298 to 329.
        /// </summary>
        private const ushort DISP_INPUT_HIGH0 = 4245;
        /// <summary>
        /// The LOW run directly follows the HIGH run: words 4261 to 4276 (bytes 330 to 361).
        /// DISP_INPUT_BLUETOOTH then starts at the next word, 4277.
        /// </summary>
        private const ushort DISP_INPUT_LOW0 = 4261;
        private const ushort DISP_INPUT_BLUETOOTH = 4277;
        private const ushort DISP_INPUT_COAX1 = 4278;
        private const ushort DISP_INPUT_COAX2 = 4279;
        private const ushort DISP_INPUT_SPDIF = 4280;
        private const ushort DISP_INPUT_OPTICAL1 = 4281;
        private const ushort DISP_INPUT_OPTICAL2 = 4282;
        private const ushort DISP_INPUT_USB = 4283;
        private const ushort DISP_INPUT_HDMI = 4284;
        private const ushort DISP_INPUT_OTG = 4285;
        private const ushort DISP_INPUT_I2S = 4286;
        private const ushort DISP_ENABLE_CONFIGINPUTTYPE_BYUSER = 4287;
        /// <summary>
        /// These single-word fields run from byte 382 (4287) to byte 407 (4299). Word 4292 is not
        /// used by either conversion.
        /// </summary>
        private const ushort DISP_INPUT_COUNT = 4288;
        private const ushort DISP_OUTPUT_COUNT = 4289;
        private const ushort DISP_SHOW_SPDIFOUT = 4290;
        private const ushort DISP_SHOW_EQCOUNT = 4291;
        private const ushort DISP_I2S_DO3 = 4293;
        private const ushort DISP_ADC_CHIP = 4294;
        private const ushort DISP_DAC_CHIP = 4295;
        private const ushort DISP_INPUT_FACTOR_TYPE = 4296;
        private const ushort DISP_DSP_PLATFORM = 4297;
        private const ushort DISP_SPDIF_INSOURCE = 4298;
        private const ushort DISP_BT_CLOCK = 4299;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This value is not part of the byte image, because neither SetValueFromBytes nor ToBytes
        /// reads or writes it.
        /// </summary>
        private ConnectionState connectionState;
        public ConnectionState ConnectionState
        {
            get
            {
                return this.connectionState;
            }
            set
            {
                if (this.connectionState == value)
                {
                    return;
                }
                this.connectionState = value;
                this.OnPropertyChanged(nameof(ConnectionState));
            }
        }

        /// <summary>
        /// SetValueFromBytes fills this from the single byte 384, so it holds 0 to 255 on that
        /// path. ToBytes casts it to ushort, which in an unchecked context keeps only the low 16
        /// bits of a larger value.
        /// </summary>
        private uint inputCount;

        /// <summary>
        /// 输入总数
        /// </summary>
        public uint InputCount
        {
            get
            {
                return this.inputCount;
            }
            set
            {
                if (this.inputCount == value)
                {
                    return;
                }
                this.inputCount = value;
                this.OnPropertyChanged(nameof(InputCount));
            }
        }

        /// <summary>
        /// This count is not stored in the byte image. The constructor's support rule uses the
        /// attribute's ProtocalAnalogGainInCount instead of this property.
        /// </summary>
        private uint analogInputCount;
        /// <summary>
        /// 模拟输入数
        /// </summary>
        public uint AnalogInputCount
        {
            get
            {
                return this.analogInputCount;
            }
            set
            {
                if (this.analogInputCount == value)
                {
                    return;
                }
                this.analogInputCount = value;
                this.OnPropertyChanged(nameof(AnalogInputCount));
            }
        }

        /// <summary>
        /// This flag stays in memory only, because neither conversion method touches it.
        /// </summary>
        private bool locked;

        /// <summary>
        /// 音源切换后锁住音源
        /// </summary>
        public bool Lock
        {
            get
            {
                return this.locked;
            }
            set
            {
                if (this.locked == value)
                {
                    return;
                }
                this.locked = value;
                this.OnPropertyChanged(nameof(Lock));
            }
        }

        private string customerCode;

        /// <summary>
        /// 客户编码
        /// </summary>
        public string CustomerCode
        {
            get
            {
                return this.customerCode;
            }
            set

            {
                // The comparison is ordinal, and two nulls count as equal, so assigning null over
                // null raises nothing.
                if (string.Equals(this.customerCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.customerCode = value;
                this.OnPropertyChanged(nameof(CustomerCode));
            }
        }

        private string customerModel;

        /// <summary>
        /// 主机型号
        /// </summary>
        public string CustomerModel
        {
            get
            {
                return this.customerModel;
            }
            set

            {
                if (string.Equals(this.customerModel, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.customerModel = value;
                this.OnPropertyChanged(nameof(CustomerModel));
            }
        }

        /// <summary>
        /// On load this comes from byte 228, the first byte of word 4210. ToBytes writes it back as
        /// a full 16-bit word.
        /// </summary>
        private byte customerIdHigh;

        /// <summary>
        /// 客户ID高字节
        /// </summary>
        public byte CustomerIdHigh
        {
            get
            {
                return this.customerIdHigh;
            }
            set
            {
                if (this.customerIdHigh == value)
                {
                    return;
                }
                this.customerIdHigh = value;
                this.OnPropertyChanged(nameof(CustomerIdHigh));
            }
        }

        private byte customerIdLow;
        /// <summary>
        /// 客户ID低字节
        /// </summary>
        public byte CustomerIdLow
        {
            get
            {
                return this.customerIdLow;
            }
            set
            {
                if (this.customerIdLow == value)
                {
                    return;
                }
                this.customerIdLow = value;
                this.OnPropertyChanged(nameof(CustomerIdLow));
            }
        }

        private string hardwareModel;
        /// <summary>
        /// 蓝牙模块型号
        /// </summary>
        public string HardwareModel
        {
            get
            {
                return this.hardwareModel;
            }
            set

            {
                if (string.Equals(this.hardwareModel, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.hardwareModel = value;
                this.OnPropertyChanged(nameof(HardwareModel));
            }
        }

        private string mcuVersion;
        /// <summary>
        /// 固件版本号
        /// </summary>
        public string MCUVersion
        {
            get
            {
                return this.mcuVersion;
            }
            set

            {
                if (string.Equals(this.mcuVersion, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.mcuVersion = value;
                this.OnPropertyChanged(nameof(MCUVersion));
            }
        }

        private string protocol;

        /// <summary>
        /// 协议版本
        /// </summary>
        public string Protocol
        {
            get
            {
                return this.protocol;
            }
            set

            {
                if (string.Equals(this.protocol, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.protocol = value;
                this.OnPropertyChanged(nameof(Protocol));
            }
        }

        /// <summary>
        /// SetValueFromBytes reads this from byte 386, and ToBytes writes it to word
        /// DISP_OUTPUT_COUNT. Nothing here checks it against OutputCountMax.
        /// </summary>
        private byte outputCount;

        /// <summary>
        /// 输出数
        /// </summary>
        public byte OutputCount
        {
            get { return this.outputCount; }
            set
            {
                if (this.outputCount == value)
                {
                    return;
                }
                this.outputCount = value;
                this.OnPropertyChanged(nameof(OutputCount));
            }
        }

        /// <summary>
        /// This is loaded from byte 280, the first byte of word 4236, which sits between the MCU
        /// version and hardware model strings.
        /// </summary>
        private byte btDefaultVol;
        /// <summary>
        /// 蓝牙默认音量
        /// </summary>
        public byte BTDefaultVol
        {
            get
            {
                return this.btDefaultVol;
            }
            set
            {
                if (this.btDefaultVol == value)
                {
                    return;
                }
                this.btDefaultVol = value;
                this.OnPropertyChanged(nameof(BTDefaultVol));
            }
        }

        /// <summary>
        /// 输入类型总列表
        /// </summary>
        private List<IInputTypeSetting> inputTypeSettingList = new List<IInputTypeSetting>();
        /// <summary>
        /// The setter compares references with object.Equals, so a different list with the same
        /// items still raises PropertyChanged. Replacing the list does not rebuild
        /// inputTypeSettings1 to inputTypeSettings3, which keep the objects from construction.
        /// SetValueFromBytes and ToBytes then work only on the new list.
        /// </summary>
        public List<IInputTypeSetting> inputTypeSettings
        {
            get
            {
                return this.inputTypeSettingList;
            }
            set
            {
                if (object.Equals(this.inputTypeSettingList, value))
                {
                    return;
                }
                this.inputTypeSettingList = value;
                this.OnPropertyChanged(nameof(inputTypeSettings));
            }
        }

        /// <summary>
        /// The constructor fills this once with the supported types whose value is at or below
        /// SPDIF, or from USB to I2S. The items are the same objects as in inputTypeSettings, so
        /// Position and Used changes made by SetValueFromBytes show here as well.
        /// </summary>
        public List<IInputTypeSetting> inputTypeSettings1
        {
            get;
        } = new List<IInputTypeSetting>();

        /// <summary>
        /// 类型2：模拟输入
        /// </summary>
        public List<IInputTypeSetting> inputTypeSettings2
        {
            get;
        } = new List<IInputTypeSetting>();

        /// <summary>
        /// The constructor fills this once with supported LOW_1 to LOW_18 entries, which are shared
        /// with inputTypeSettings. Supported LOW_17 and LOW_18 appear here but have no slot in the
        /// byte image.
        /// </summary>
        public List<IInputTypeSetting> inputTypeSettings3
        {
            get;
        } = new List<IInputTypeSetting>();

        /// <summary>
        /// This is null until the constructor assigns a new list and fills it with the "Off" entry
        /// plus one entry per gain input.
        /// </summary>
        private List<PositionSelect> positionSelectList;
        public List<PositionSelect> positionSelects
        {
            get
            {
                return this.positionSelectList;
            }
            set
            {
                if (object.Equals(this.positionSelectList, value))
                {
                    return;
                }
                this.positionSelectList = value;
                this.OnPropertyChanged(nameof(positionSelects));
            }
        }

        private byte showEQCount = 31; //0x1F = 1 1111

        /// <summary>
        /// EQCoder的模块选择 Bit0 PR Bit1 Cus EQ Bit2 Tone Bit3: PEQ Bit4 RTA
        /// </summary>
        public byte ShowEQCount
        {
            // ToBytes writes all eight bits, so bits above Bit4 survive a round trip unchanged.
            get { return this.showEQCount; }
            set
            {
                if (this.showEQCount == value)
                {
                    return;
                }
                this.showEQCount = value;
                this.OnPropertyChanged(nameof(ShowEQCount));
            }
        }
        /// <summary>
        /// This is read from byte 382 and written to word 4287 without any check, so any byte value
        /// passes through.
        /// </summary>
        private byte enableConfigInputTypeByUser;
        /// <summary>
        /// 允许用户进行输入识别配置
        /// </summary>
        public byte EnableConfigInputTypeByUser
        {
            get
            {
                return this.enableConfigInputTypeByUser;
            }
            set
            {
                if (this.enableConfigInputTypeByUser == value)
                {
                    return;
                }
                this.enableConfigInputTypeByUser = value;
                this.OnPropertyChanged(nameof(EnableConfigInputTypeByUser));
            }
        }

        /// <summary>
        /// On load this is true only when byte 388 is exactly 1, so any other nonzero value reads
        /// as false. ToBytes writes 1 or 0.
        /// </summary>
        private bool showSPDIFOut;
        /// <summary>
        /// 显示SPDIF输出选项
        /// </summary>
        public bool ShowSPDIFOut
        {
            get { return this.showSPDIFOut; }
            set
            {
                if (this.showSPDIFOut == value)
                {
                    return;
                }
                this.showSPDIFOut = value;
                this.OnPropertyChanged(nameof(ShowSPDIFOut));
            }
        }

        /// <summary>
        /// The remark is not part of the byte image and stays in memory only.
        /// </summary>
        private string remark;

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return this.remark; }
            set
            {
                if (string.Equals(this.remark, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.remark = value;
                this.OnPropertyChanged(nameof(Remark));
            }
        }

        /// <summary>
        /// Full is not read or written by the conversion methods.
        /// </summary>
        private bool full;

        public bool Full
        {
            get { return this.full; }
            set
            {
                if (this.full == value)
                {
                    return;
                }
                this.full = value;
                this.OnPropertyChanged(nameof(Full));
            }
        }

        /// <summary>
        /// OnlySetId starts as true and is not stored in the byte image.
        /// </summary>
        private bool onlySetId = true;

        public bool OnlySetId
        {
            get { return this.onlySetId; }
            set
            {
                if (this.onlySetId == value)
                {
                    return;
                }
                this.onlySetId = value;
                this.OnPropertyChanged(nameof(OnlySetId));
            }
        }

        /// <summary>
        /// OutputCountMax is not stored in the byte image. Nothing in this class compares
        /// OutputCount with it.
        /// </summary>
        private byte outputCountMax;
        /// <summary>
        /// 输出要求的最大值
        /// </summary>
        public byte OutputCountMax
        {
            get { return this.outputCountMax; }
            set
            {
                if (this.outputCountMax == value)
                {
                    return;
                }
                this.outputCountMax = value;
                this.OnPropertyChanged(nameof(OutputCountMax));
            }
        }

        /// <summary>
        /// InputCoundMax is held in memory only, and InputCount is not checked against it here.
        /// </summary>
        private byte inputCountMax;

        /// <summary>
        /// 输入要求的最大值
        /// </summary>
        public byte InputCoundMax
        {
            get { return this.inputCountMax; }
            set
            {
                if (this.inputCountMax == value)
                {
                    return;
                }
                this.inputCountMax = value;
                this.OnPropertyChanged(nameof(InputCoundMax));
            }
        }

        private ushort i2sDo3;
        /// <summary>
        /// This ushort property receives only 0 to 255 from SetValueFromBytes, which reads one
        /// byte, while ToBytes writes the full 16 bits. The same holds for ADCChip, DACChip,
        /// InputFactorType, DSPPlatform, SPDIFSource and BTClock.
        /// </summary>
        public ushort I2S_DO3
        {
            get
            {
                return this.i2sDo3;
            }
            set
            {
                if (this.i2sDo3 == value)
                {
                    return;
                }
                this.i2sDo3 = value;
                this.OnPropertyChanged(nameof(I2S_DO3));
            }
        }

        private ushort adcChip;

        /// <summary>
        /// adc芯片
        /// </summary>
        public ushort ADCChip
        {
            get
            {
                return this.adcChip;
            }
            set
            {
                if (this.adcChip == value)
                {
                    return;
                }
                this.adcChip = value;
                this.OnPropertyChanged(nameof(ADCChip));
            }
        }

        private ushort dacChip;
        /// <summary>
        /// DAC芯片
        /// </summary>
        public ushort DACChip
        {
            get
            {
                return this.dacChip;
            }
            set
            {
                if (this.dacChip == value)
                {
                    return;
                }
                this.dacChip = value;
                this.OnPropertyChanged(nameof(DACChip));
            }
        }

        private ushort dspPlatform;


        /// <summary>
        /// DSP平台
        /// </summary>
        public ushort DSPPlatform
        {
            get
            {
                return this.dspPlatform;
            }
            set
            {
                if (this.dspPlatform == value)
                {
                    return;
                }
                this.dspPlatform = value;
                this.OnPropertyChanged(nameof(DSPPlatform));
            }
        }

        private ushort spdifSource;
        public ushort SPDIFSource
        {
            get
            {
                return this.spdifSource;
            }
            set
            {
                if (this.spdifSource == value)
                {
                    return;
                }
                this.spdifSource = value;
                this.OnPropertyChanged(nameof(SPDIFSource));
            }
        }

        private ushort inputFactorType;


        /// <summary>
        /// 输入因子类型
        /// </summary>
        public ushort InputFactorType
        {
            get
            {
                return this.inputFactorType;
            }
            set
            {
                if (this.inputFactorType == value)
                {
                    return;
                }
                this.inputFactorType = value;
                this.OnPropertyChanged(nameof(InputFactorType));
            }
        }

        /// <summary>
        /// OTGChargable starts as true and is not part of the byte image.
        /// </summary>
        private bool otgChargable = true;

        /// <summary>
        /// OTG接入被充电
        /// </summary>
        public bool OTGChargable
        {
            get
            {
                return this.otgChargable;
            }
            set
            {
                if (this.otgChargable == value)
                {
                    return;
                }
                this.otgChargable = value;
                this.OnPropertyChanged(nameof(OTGChargable));
            }
        }

        private ushort btClock;

        /// <summary>
        /// 蓝牙模块时钟频率
        /// </summary>
        public ushort BTClock
        {
            get
            {
                return this.btClock;
            }
            set
            {
                if (this.btClock == value)
                {
                    return;
                }
                this.btClock = value;
                this.OnPropertyChanged(nameof(BTClock));
            }
        }


        public ManufactureSetting(IAudioAttribute desc)
        {
            // The list must exist before the ForEach below adds to it. Assigning through the
            // property also raises PropertyChanged, though no handler can be attached yet.
            this.positionSelects = new List<PositionSelect>();

            // Enumerable.Range(-1, n + 1) yields -1 and then 0 to n - 1. With ProtocalGainInCount
            // 3 this gives -1, 0, 1, 2, which become the entries "Off", "1", "2" and "3".
            List<int> gains = Enumerable.Range(-1, (int)desc.ProtocalGainInCount + 1).ToList();

            gains.ForEach(x => this.positionSelects.Add(
                new PositionSelect()
                {
                    Position = (sbyte)x,
                    PositionDesc = x == -1 ? "Off" : (x + 1).ToString()
                }));

            // The analog count selects the last supported HIGH and LOW members by name. For
            // example, 4 gives HIGH_4 and LOW_4.
            uint index = desc.ProtocalAnalogGainInCount;

            Type inputTypeType = typeof(InputType);

            string high = string.Format("HIGH_{0}", index);
            string low = string.Format("LOW_{0}", index);

            // Enum.Parse throws ArgumentException when InputType has no member with the built
            // name, and the constructor then fails.
            InputType inputTypeHigh = (InputType)Enum.Parse(inputTypeType, high);
            InputType inputTypeLow = (InputType)Enum.Parse(inputTypeType, low);

            // Distinct drops repeated values, so enum names that share a value produce only one
            // setting.
            foreach (InputType inputType in Enum.GetValues(typeof(InputType)).Cast<InputType>().Distinct())
            {
                if (inputType == InputType.None)
                {
                    continue;
                }

                InputTypeSetting its = new InputTypeSetting()
                {
                    InputType = inputType,
                };

                // A type missing from InputPositions gets -1. ToBytes writes -1 as 0, and
                // SetValueFromBytes reads 0 back as unused with Position -1.
                if (desc.InputPositions.ContainsKey(inputType))
                {
                    its.Position = desc.InputPositions[inputType];
                }
                else
                {
                    its.Position = -1;
                }

                // The first test compares by enum value, so it admits every member ordered at or
                // below HIGH_n, not only HIGH_1 to HIGH_n. For a count of 4 the rule covers that
                // range, LOW_1 to LOW_4, everything from USB to OTG by value, and I2S.
                its.Support = inputType <= inputTypeHigh || (inputType >= InputType.LOW_1 && inputType <= inputTypeLow) || (inputType >= InputType.USB && inputType <= InputType.OTG) || inputType == InputType.I2S;

                this.inputTypeSettings.Add(its);
            }

            // These three subsets are filtered once here. Later changes to Support, or a replaced
            // inputTypeSettings list, do not refilter them.
            this.inputTypeSettings1.AddRange(this.inputTypeSettings.Where(it => it.Support && (it.InputType <= InputType.SPDIF || (it.InputType >= InputType.USB && it.InputType <= InputType.I2S))));
            this.inputTypeSettings2.AddRange(this.inputTypeSettings.Where(it => it.Support && it.InputType >= InputType.HIGH_1 && it.InputType <= InputType.HIGH_18));
            this.inputTypeSettings3.AddRange(this.inputTypeSettings.Where(it => it.Support && it.InputType >= InputType.LOW_1 && it.InputType <= InputType.LOW_18));
        }


        public void SetValueFromBytes(byte[] bytes)
        {
            // A null or empty array leaves every property unchanged and raises no events.
            if (bytes == null || bytes.Length == 0)
            {
                return;
            }
            // An exception, such as an array shorter than about 408 bytes, reaches the caller.
            // Properties assigned before the failure keep their new values and the rest keep their
            // old ones.
            //长名称可能不会读到0结尾，使用16长度。
            this.Protocol = bytes.GetString(196, 16);
            this.CustomerCode = bytes.GetString(212, 16);
            this.CustomerModel = bytes.GetString(232, 16);
            this.MCUVersion = bytes.GetString(248, 16);
            this.HardwareModel = bytes.GetString(282, 16);

            // Each numeric field is taken from the single byte at the start of its word. For
            // example, CustomerIdHigh comes from (4210 - 4096) * 2 = 228, and the second byte of
            // the word is not read.
            this.CustomerIdHigh = bytes[228];
            this.CustomerIdLow = bytes[230];
            this.BTDefaultVol = bytes[280];

            this.OutputCount = bytes[386];


            // The reads follow no particular order, and each assignment raises PropertyChanged at
            // once, so a handler may see some fields already updated and others not.
            this.EnableConfigInputTypeByUser = bytes[382];
            this.ShowEQCount = bytes[390];
            this.ShowSPDIFOut = bytes[388] == (byte)1;

            this.InputCount = bytes[384];

            this.I2S_DO3 = bytes[394];

            this.ADCChip = bytes[396];
            this.DACChip = bytes[398];
            this.InputFactorType = bytes[400];
            this.DSPPlatform = bytes[402];
            this.SPDIFSource = bytes[404];
            this.BTClock = bytes[406];

            byte inputpos = 0;
            // Only types that have a slot are changed. HIGH_17, HIGH_18, LOW_17 and LOW_18 keep
            // the Position and Used values they had before. Support is not checked here, so an
            // unsupported type that has a slot is still updated from the image.
            for (int i = 0; i < this.inputTypeSettings.Count; i++)
            {
                IInputTypeSetting its = this.inputTypeSettings[i];

                ushort disp = this.getDisp(its.InputType);
                if (disp == 0)
                {
                    continue;
                }

                // For example, HIGH_3 has word 4247, so its byte is (4247 - 4096) * 2 = 302. A 0
                // there marks the input as unused, and a 3 gives Position 2.
                inputpos = bytes[(disp - DISP_BASE) * 2];

                if (inputpos == 0)//不支持
                {
                    its.Used = false;
                    its.Position = -1;
                  
                    continue;
                }
                its.Used = true;
                // The stored value is one-based. In an unchecked context, values of 130 and above
                // wrap to negative sbyte positions.
                its.Position = (sbyte)(inputpos - 1);
            }
        }


        private void fillString(byte[] dest, string value, ushort disp, ushort len)
        {
            // This uses the same offset formula as SetValueFromBytes, so a string written here is
            // read back from the same 16 bytes.
            dest.FillAt(value, (disp - DISP_BASE) * 2, len, Encoding.UTF8);
        }

        private void fillUShort(byte[] dest, ushort value, ushort disp)
        {
            // This writes a 16-bit value at the byte offset of the word. The byte order is decided
            // by FillAt with DataIntType.UINT16.
            dest.FillAt(value, (disp - DISP_BASE) * 2, DataIntType.UINT16);
        }

        /// <summary>
        /// HIGH and LOW inputs map by their distance from HIGH_1 or LOW_1, so this relies on each
        /// group being contiguous in InputType. HIGH_3 maps to 4245 + 2 = 4247. The block holds
        /// 16 of each, so HIGH_17, HIGH_18, LOW_17 and LOW_18 have no slot. Types not listed,
        /// including None, map to 0.
        /// </summary>
        private ushort getDisp(InputType inputType)
        {
            // A result of 0 means "no slot", and both callers skip types that return it.
            ushort disp = 0;
            if (inputType >= InputType.HIGH_1 && inputType <= InputType.HIGH_16)
            {
                disp = (ushort)((ushort)inputType - (ushort)InputType.HIGH_1 + DISP_INPUT_HIGH0);
            }
            else if (inputType >= InputType.LOW_1 && inputType <= InputType.LOW_16)
            {
                disp = (ushort)((ushort)inputType - (ushort)InputType.LOW_1 + DISP_INPUT_LOW0);
            }
            else
            {
                switch (inputType)
                {
                    case InputType.Bluetooth:
                        disp = DISP_INPUT_BLUETOOTH;
                        break;
                    case InputType.Coax1:
                        disp = DISP_INPUT_COAX1;
                        break;
                    case InputType.Coax2:
                        disp = DISP_INPUT_COAX2;
                        break;
                    case InputType.SPDIF:
                        disp = DISP_INPUT_SPDIF;
                        break;
                    case InputType.Optical1:
                        disp = DISP_INPUT_OPTICAL1;
                        break;
                    case InputType.Optical2:
                        disp = DISP_INPUT_OPTICAL2;
                        break;
                    case InputType.USB:
                        disp = DISP_INPUT_USB;
                        break;
                    case InputType.HDMI:
                        disp = DISP_INPUT_HDMI;
                        break;
                    case InputType.OTG:
                        disp = DISP_INPUT_OTG;
                        break;
                    case InputType.I2S:
                        disp = DISP_INPUT_I2S;
                        break;
                }
            }
            return disp;
        }

        public byte[] ToBytes()
        {
            // The new buffer starts all zero, so every byte not written below stays 0. The last
            // field written is BT_CLOCK, at bytes 406 to 407.
            byte[] bytes = new byte[600];

            this.fillString(bytes, this.Protocol, DISP_PROTOCAL, 16);
            this.fillString(bytes, this.CustomerCode, DISP_CUSTOMER_CODE, 16);
            this.fillString(bytes, this.CustomerModel, DISP_CUSTOMER_MODEL, 16);
            this.fillString(bytes, this.MCUVersion, DISP_MCU_VERSION, 16);
            this.fillString(bytes, this.HardwareModel, DISP_HARDWARE_VERSION, 16);
            // Byte-sized properties widen to ushort, so the high-order byte of each such word is
            // always zero in the value passed to FillAt.
            this.fillUShort(bytes, this.CustomerIdHigh, DISP_CUSTOMER_ID_HIGH);
            this.fillUShort(bytes, this.CustomerIdLow, DISP_CUSTOMER_ID_LOW);
            this.fillUShort(bytes, this.BTDefaultVol, DISP_BT_DEFAULT_VOL);
            this.fillUShort(bytes, this.OutputCount, DISP_OUTPUT_COUNT);
            this.fillUShort(bytes, this.EnableConfigInputTypeByUser, DISP_ENABLE_CONFIGINPUTTYPE_BYUSER);            
            this.fillUShort(bytes, this.ShowEQCount, DISP_SHOW_EQCOUNT);
            // The flag is written as 1 or 0, which matches the read side, where only 1 counts as
            // true.
            this.fillUShort(bytes, (ushort)(this.ShowSPDIFOut == true ? 1 : 0), DISP_SHOW_SPDIFOUT);          
            // This narrowing cast keeps only the low 16 bits when InputCount exceeds 65535 in an
            // unchecked context.
            this.fillUShort(bytes, (ushort)this.InputCount, DISP_INPUT_COUNT);
            this.fillUShort(bytes, this.I2S_DO3, DISP_I2S_DO3);
            this.fillUShort(bytes, this.ADCChip, DISP_ADC_CHIP);
            this.fillUShort(bytes, this.DACChip, DISP_DAC_CHIP);

            this.fillUShort(bytes, this.InputFactorType, DISP_INPUT_FACTOR_TYPE);

            this.fillUShort(bytes, this.DSPPlatform, DISP_DSP_PLATFORM);
            this.fillUShort(bytes, this.SPDIFSource, DISP_SPDIF_INSOURCE);
            this.fillUShort(bytes, this.BTClock, DISP_BT_CLOCK);

            foreach (IInputTypeSetting its in this.inputTypeSettings)
            {
                ushort disp = this.getDisp(its.InputType);
                // Types with no slot, and unsupported ones, whose slots other inputs use, are
                // left out.
                if (disp == 0 || !its.Support)
                {
                    continue;
                }
                // The slot holds a one-based position, the inverse of the read path. Position -1
                // becomes 0 (unused), and Position 2 becomes 3.
                this.fillUShort(bytes, (ushort)(its.Position + 1), disp);
            }


            return bytes;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
