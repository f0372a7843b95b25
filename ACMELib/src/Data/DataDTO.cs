/*
 * Holds one snapshot of a device's settings as plain stored values. The constructor sizes the
 * channel arrays from the counts it is given and fills them. It builds an input-by-output gain
 * matrix, one output-channel entry per output, optional extra mix rows, one auth entry per
 * scenario and the lists of allowed line-in sources. The source lists depend on the flags of the
 * given device description, or of the dummy description when none is passed. Every other member is
 * a settable value or a fixed-size buffer with a default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ACME.Base;
using ACME.Device;
using ACME.Interface;

namespace ACME.Data
{
    /// <summary>
    /// DO NOT PUT LOGIC INTO THIS CLASS, JUST STORE!!! 
    /// NO VALUE RANGE CHECK EITHER!!!!
    /// </summary>
    public class DataDTO : IDataDTO
    {
        /// <summary>
        /// 0: Read from device
        /// 1: Read from profile
        /// 2: Read from template
        /// 3: User new create
        /// </summary>
        public DataFromSource From
        {
            get;
            set;
        }

        /// <summary>
        /// Total eq bands in device
        /// </summary>
        public uint EQCount
        {
            get;
            set;
        }

        //Basic Setting
        /// <summary>
        /// Hardware Input channels
        /// </summary>
        public uint InCount
        {
            get;
            set;
        }

        /// <summary>
        /// Hardware Output channels
        /// </summary>
        public uint OutCount
        {
            get;
            set;
        }



        /// <summary>
        /// Current scenario number
        /// </summary>
        public uint CurrentScenario { get; set; }

        /// <summary>
        /// Firmware version
        /// </summary>
        public string MCUVersion { get; set; }


        /// <summary>
        /// OUT EQ (if exists, 15 or 31 EQ band), VOLUMN, MUTE etc.
        /// </summary>
        public IOutputChannelData[] OutputChannelDatas
        {
            get;
            set;
        }

        /// <summary>
        /// IN/OUT MIX gain
        /// </summary>
        public IGainSetting[] InoutChannelDatas
        {
            get;
            set;
        }

        /// <summary>
        /// Each instance starts with its own EQData built from fixed constructor arguments;
        /// replacing it through the setter drops that default.
        /// </summary>
        public IEQData BaseIncEQ
       {
           get;
           set;
       } = new EQData(0, 0, 20, 0);


       public string BTVersion
       {
           get;
           set;
       }


        /// <summary>
        /// Input source channel default no
        /// </summary>
        public DefaultLineInSourceType DefaultLineInSource
        {
            get;
            set;
        }

        /// <summary>
        /// Has no initializer, so it starts at the enum's default value, unlike LineInSource, which
        /// starts at High.
        /// </summary>
        public LineInSourceType AuxLineInSource 
        {
            get;
            set;
        }

        public byte MainSourceDec { get; set; }

        /// <summary>
        /// Get-only and created once, so callers fill this one dictionary in place; its keys are
        /// unique, so each source type maps to at most one scene number.
        /// </summary>
        public Dictionary<LineInSourceType, int> SourcePairScenes { get; } = new Dictionary<LineInSourceType, int>();

        /// <summary>
        /// Starts at 100; nothing in this class limits the range.
        /// </summary>
        public int TotalVolumn { get; set; } = 100;

        public LineInSourceType LineInSource { get; set; } = LineInSourceType.High;

        /// <summary>
        /// These defaults run before the constructor body, so the LineInSource entries built there
        /// copy 60, 60, 30, 60, 60 and 60 into Vol. Later changes to these properties do not reach
        /// those entries.
        /// </summary>
        public int HighLineInVol { get; set; } = 60;

        public int LowLineInVol { get; set; } = 60;

        public int USBLineInVol { get; set; } = 30;

        public int BTLineInVol { get; set; } = 60;

        public int SPDIFLineInVol { get; set; } = 60;


        public int BTDefaultVol { get; set; } = 60;

        public int SuperBaseVol { get; set; } = 60;


        public int OTGLineInVol { get; set; } = 60;
        public int PlayerLineInVol { get; set; } = 60;

        /// <summary>
        /// Filled by the constructor from the description flags; the setter can swap in a whole new
        /// collection.
        /// </summary>
        public ObservableCollection<ILineInSource> AllowLineInSources { get; set; } = new ObservableCollection<ILineInSource>();

        public ObservableCollection<ILineInSource> AllowAuxLineInSources { get; set; } = new ObservableCollection<ILineInSource>();


        #region noise features
        //Noise state

        /// <summary>
        /// Noise Level check
        /// </summary>
        public int NoiseLevel { get; set; } = Consts.DefaultNoiseLevel;

        /// <summary>
        /// Noise enable switch
        /// </summary>
        public bool NoiseLevelEnable
        { get; set; }

        /// <summary>
        /// Noise level boot voice delay
        /// </summary>
        public byte BootVoiceDelay
        { get; set; }

        /// <summary>
        /// Noise level record time
        /// </summary>
        public ushort NoiseLevelAttachTime { get; set; } = 2000;

        /// <summary>
        /// Noise level release time
        /// </summary>
        public ushort NoiseLevelDetachTime { get; set; } = 100;

        #endregion

        /// <summary>
        /// Exactly 10 slots, all null at first; get-only, so the length cannot change but the
        /// entries can.
        /// </summary>
        public string[] ScenarioName { get; } = new string[10];

        /// <summary>
        /// Auth setting
        /// </summary>
        public AuthSetting[] Auth { get; set; } = new AuthSetting[Consts.MAX_ScenarioCount];

        /// <summary>
        /// Manufacturer seriesNo
        /// </summary>
        public SerialNo SerialNo { get; set; } = new SerialNo();

        /// <summary>
        /// 20 bytes, all zero until filled; like ADCTrim, the array itself cannot be replaced.
        /// </summary>
        public byte[] InputSourceFactor { get; } = new byte[20];

        public byte[] ADCTrim { get; } = new byte[20];


        /// <summary>
        /// The constructor does not set this; its extraCount parameter only sizes ExtraMixGain, so
        /// this stays 0 until assigned.
        /// </summary>
        public uint ExtraOutputCount { get; set; }

        /// <summary>
        /// MCU channel mix usage, saved in device by iputput order. 
        /// </summary>
        public List<IGainSetting>[] ExtraMixGain { get; }

        public uint PWMFrequency { get; set; }

        // For total SPDIF out
        public byte SPDIFUseType { get; set; }

        public int CurrentVoltage { get; set; } 

        public int CurrentTemperature { get; set; } 

        /// <summary>
        /// Counts of zero are accepted and give empty arrays. The same counts are stored in
        /// InCount, OutCount and EQCount, so these properties match the array sizes until someone
        /// changes them.
        /// </summary>
        public DataDTO(uint inCount, uint outCount, uint eqCount, string mcu, DataFromSource from = DataFromSource.MCU, IAudioAttribute deviceDescription = null,uint extraCount = 0)
        {
            // With no description passed, the dummy description's Allow flags decide which line-in
            // sources appear below.
            IAudioAttribute desc = deviceDescription ?? DeviceDescription.DummyDescription;
            From = from;
            InCount = inCount;
            OutCount = outCount;
            EQCount = eqCount;
            MCUVersion = mcu;

           

            // The matrix is flat and output-major: entry i * inCount + j holds input j to output
            // i. For example, with inCount 4 and outCount 2, output 1 and input 3 land at index 7,
            // and the array has 8 entries.
            InoutChannelDatas = new GainSetting[inCount * outCount];
            for (uint i = 0; i < outCount; i++)
            {
                for (uint j = 0; j < inCount; j++)
                {
                    InoutChannelDatas[i * inCount + j] = new GainSetting(j, i);
                }
            }

            // One entry per hardware output, each built with the same description.
            OutputChannelDatas = new OutputChannelData[outCount];
            for (uint i = 0; i < outCount; i++)
            {
                OutputChannelDatas[i] = new OutputChannelData(i, desc);
            }

            // With extraCount 0, ExtraMixGain stays null rather than empty. Otherwise each extra
            // row gets inCount gains tagged with (input j, extra index i).
            if (extraCount > 0)
            {
                ExtraMixGain = new List<IGainSetting>[extraCount];
                for (uint i = 0; i < extraCount; i++)
                {
                    ExtraMixGain[i] = new List<IGainSetting>();
                    for (uint j = 0; j < inCount; j++)
                    {
                        ExtraMixGain[i].Add(new GainSetting(j, i));
                    }
                }
            }


            // Auth was already allocated by its initializer, so every slot exists here; entries
            // are numbered from 1, not 0.
            for (uint i = 0; i < Consts.MAX_ScenarioCount; i++)
            {
                Auth[i] = new AuthSetting()
                {
                    No = i + 1
                };
            }

            // Added before any description check, so the aux list always holds at least this
            // entry, even if the description allows no source.
            AllowAuxLineInSources.Add(new LineInSource()
            {
                SrcType = LineInSourceType.NoAux,//hack for clear "no line" item
                IsAllow = true,
            });

            // High and Low go into both the main and aux lists. Bluetooth, USB, S/PDIF and OTG
            // below go only into the main list. The lists follow the order of these checks.
            if (desc.AllowHigh)
            {
                AllowLineInSources.Add(new LineInSource() {
                    SrcType = LineInSourceType.High,
                    IsAllow = true,
                    Vol = HighLineInVol,
                });
                AllowAuxLineInSources.Add(new LineInSource()
                {
                    SrcType = LineInSourceType.High,
                    IsAllow = true,
                    Vol = HighLineInVol,
                });
            } 
            if (desc.AllowLow)
            {
                AllowLineInSources.Add(new LineInSource() {
                    SrcType = LineInSourceType.Low, 
                    IsAllow = true,
                    Vol = LowLineInVol,
                });
                AllowAuxLineInSources.Add(new LineInSource() { 
                    SrcType = LineInSourceType.Low, 
                    IsAllow = true,
                    Vol = LowLineInVol,
                });
            }
            if (desc.AllowBlueTooth)  
            {
                AllowLineInSources.Add(new LineInSource() {
                    SrcType = LineInSourceType.BT,
                    IsAllow = true,
                    Vol = BTLineInVol,
                });
            } 
            // USB is the one source whose default volume is 30 rather than 60.
            if (desc.AllowUSB)  
            {
                AllowLineInSources.Add(new LineInSource() {
                    SrcType = LineInSourceType.USB,
                    IsAllow = true,
                    Vol = USBLineInVol,
                });
            }
            if (desc.AllowSPDIF) 
            {
                AllowLineInSources.Add(new LineInSource() {
                    SrcType = LineInSourceType.S_PDIF,
                    IsAllow = true, 
                    Vol=SPDIFLineInVol,
                });
            }
            if (desc.AllowOTG)  
            {
                AllowLineInSources.Add(new LineInSource() {
                    SrcType = LineInSourceType.OTG,
                    IsAllow = true,
                    Vol = OTGLineInVol,
                });
            }

        }

    }
}
