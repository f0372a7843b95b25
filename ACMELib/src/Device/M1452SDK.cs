using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ACME.Base;
using ACME.Data;
using ACME.Interface;
using ACME.ViewModel;

namespace ACME.Device
{
    /// <summary>
    /// The M1452 box's SDK: a register protocol over the frames of README's "Wire format". Every
    /// setting is a 16-bit word at its place in README's "Address map", and the writes and the reads
    /// here follow that map only, so ReadAll finds what the writes put there. A call on a dummy,
    /// closed or silent device gives a failure result and never throws. notCheckDevice changes
    /// nothing: every call tries the device, and one that cannot be reached fails.
    /// </summary>
    public class M1452SDK : IDeviceSDK
    {
        #region Wire format
        private const byte SYNC1 = 0x55;
        private const byte SYNC2 = 0xAA;
        private const byte CMD_WRITE = 0x01;
        private const byte CMD_READ = 0x02;
        private const byte CMD_SAVE_SCENE = 0x10;
        private const byte CMD_LOAD_SCENE = 0x11;
        private const byte CMD_FACTORY_RESET = 0x12;
        private const byte CMD_UPDATE_MODE = 0x13;
        private const byte CMD_UPGRADE_BEGIN = 0x20;
        private const byte CMD_UPGRADE_ERASE = 0x21;
        private const byte CMD_UPGRADE_WRITE = 0x22;
        private const byte CMD_UPGRADE_READ = 0x23;
        private const byte CMD_UPGRADE_FINISH = 0x24;
        private const byte CMD_UPGRADE_REBOOT = 0x25;
        private const byte CMD_IDENTITY = 0x30;
        private const int FRAME_LENGTH = 65;
        private const int HEADER_LENGTH = 9;
        private const int MAX_WORDS = 28;
        private const int MAX_FLASH_BYTES = 52;
        /// <summary>
        /// Read tries of 10 ms for a reply; erasing flash takes longer than anything else.
        /// </summary>
        private const int REPLY_TRIES = 50;
        private const int ERASE_TRIES = 500;
        private const byte ERASE_SECTOR = 1;
        private const int ATTRIBUTE_SECTOR = 0x4000;
        private const int ATTRIBUTE_SECTOR_SIZE = 0x1000;
        /// <summary>
        /// UpgradeReadInfo reads the attribute page from 0x4000: its 0x1C-byte header starts at
        /// 0x4004 and the firmware name follows at offset 32.
        /// </summary>
        private const int ATTRIBUTE_READ_SIZE = 0x104;
        private const int PROGRESS_STEP = 1024;
        #endregion

        #region Address map
        private const ushort SETTINGS_PAGE = 0x1000;
        private const ushort SETTINGS_WORDS = 228;
        private const ushort REG_CURRENT_SCENE = 4101;
        private const ushort REG_MAIN_SOURCE = 4118;
        private const ushort REG_AUX_SOURCE = 4119;
        private const ushort REG_TOTAL_VOL = 4120;
        private const ushort REG_SUBWOOFER_VOL = 4121;
        private const ushort REG_HIGH_VOL = 4122;
        private const ushort REG_LOW_VOL = 4123;
        private const ushort REG_BT_VOL = 4124;
        private const ushort REG_USB_VOL = 4125;
        private const ushort REG_SPDIF_VOL = 4126;
        private const ushort REG_OTG_VOL = 4127;
        private const ushort REG_DEFAULT_SOURCE = 4129;
        /// <summary>
        /// Noise level, then noise hold on.
        /// </summary>
        private const ushort REG_NOISE_LEVEL = 4130;
        /// <summary>
        /// Attach time, then detach time.
        /// </summary>
        private const ushort REG_NOISE_TIME = 4132;
        private const ushort REG_BOOT_DELAY = 4134;
        /// <summary>
        /// Low word, then high word.
        /// </summary>
        private const ushort REG_PWM = 4135;
        private const ushort REG_MAIN_SOURCE_DEC = 4137;
        private const ushort REG_SPDIF_USE = 4138;
        /// <summary>
        /// Gate, gain, frequency, Q.
        /// </summary>
        private const ushort REG_BASS_BOOST = 4139;
        private const ushort REG_MANUFACTURE = 4194;
        private const ushort REG_MANUFACTURE_END = 4300;
        private const ushort REG_BT_DEFAULT_VOL = 4236;
        private const ushort REG_INPUT_HIGH = 4245;
        private const ushort REG_INPUT_LOW = 4261;
        private const ushort REG_OTG_CHARGE = 4292;
        private const ushort REG_ADC_TRIM = 0x10D4;
        private const int ADC_TRIMS = 16;

        private const ushort WORKING_SCENE = 0x2000;
        private const ushort SCENE_WORDS = 3212;
        private const uint DEFAULT_SCENE = 7;
        /// <summary>
        /// A scene's lock: flag, name (8 words), password (8 words).
        /// </summary>
        private const int AUTH_WORDS = 17;
        private const int AUTH_NAME = 1;
        private const int AUTH_PASSWORD = 9;
        private const int TEXT_BYTES = 16;
        private const int INPUTS = 22;
        private const int OUTPUTS = 18;
        private const int EXTRA_OUTPUTS = 2;
        private const int EQ_BANDS = 31;
        /// <summary>
        /// Offsets in a scene. Inputs: gain code at 2 x in, pan at 2 x in + 1.
        /// </summary>
        private const int SC_INPUT = 0x032;
        private const int SC_MIX = 0x05E;
        private const int SC_EXTRA_MIX = 0x1EA;
        /// <summary>
        /// Outputs: gain code at 2 x out, mute at 2 x out + 1.
        /// </summary>
        private const int SC_GAIN = 0x2FC;
        private const int SC_OUTPUT = 0x320;
        private const int OUTPUT_STRIDE = 16;
        private const int OUT_THROUGH = 0;
        private const int OUT_DELAY = 1;
        private const int OUT_PAN = 2;
        /// <summary>
        /// Output type, then its Pos, Side and Freq.
        /// </summary>
        private const int OUT_TYPE = 3;
        /// <summary>
        /// Each filter: type, frequency, slope.
        /// </summary>
        private const int OUT_HPF = 7;
        private const int OUT_LPF = 10;
        /// <summary>
        /// Each band: frequency, Q, gain.
        /// </summary>
        private const int SC_EQ = 0x440;
        private const int EQ_STRIDE = 96;
        private const int GAIN_0DB = 2000;
        #endregion

        #region Output roles
        /// <summary>
        /// Mix gain codes (2000 = 0 dB, 0.1 dB steps) of an input routed to a one-sided role (0 dB),
        /// and of each side routed to a centre or subwoofer role (-6 dB); 0 is off.
        /// </summary>
        private const uint ROUTE_GAIN = 2000;
        private const uint ROUTE_GAIN_BOTH = 1940;
        /// <summary>
        /// Crossover frequencies (Hz) between subwoofer and woofer, woofer and mid, mid and tweeter;
        /// 20 and 20000 leave a filter open.
        /// </summary>
        private const uint XOVER_SUB = 80;
        private const uint XOVER_LOW_MID = 500;
        private const uint XOVER_MID_HIGH = 3500;
        private const uint FREQ_OPEN_LOW = 20;
        private const uint FREQ_OPEN_HIGH = 20000;

        private static readonly InputType[] LeftInputs =
        {
            InputType.BT_LEFT, InputType.SPDIF_LEFT, InputType.USB_LEFT, InputType.OTG_LEFT, InputType.PLAYER_LEFT,
            InputType.HIGH_LEFT, InputType.LOW_LEFT
        };
        private static readonly InputType[] RightInputs =
        {
            InputType.BT_RIGHT, InputType.SPDIF_RIGHT, InputType.USB_RIGHT, InputType.OTG_RIGHT, InputType.PLAYER_RIGHT,
            InputType.HIGH_RIGHT, InputType.LOW_RIGHT
        };

        private static OutputTypePopupViewVM roles;
        #endregion

        #region Frames
        private static ErrorEventArgs Result(FailReason reason, object value = null)
        {
            return new ErrorEventArgs()
            {
                Reason = reason,
                ErrorCode = reason == FailReason.SUCCESS ? 0 : -1,
                ErrorMessage = reason == FailReason.SUCCESS ? null : reason.ToString(),
                Value = value
            };
        }

        private static byte[] NewFrame(byte command, int address = 0, int count = 0)
        {
            byte[] frame = new byte[FRAME_LENGTH];
            frame[1] = SYNC1;
            frame[2] = SYNC2;
            frame[3] = command;
            frame[6] = (byte)address;
            frame[7] = (byte)(address >> 8);
            frame[8] = (byte)count;
            return frame;
        }

        /// <summary>
        /// Sends the frame and waits for its reply; Value is the reply when the box's status is 0,
        /// else Reason is that status. No reply is DISCONNECT.
        /// </summary>
        private static ErrorEventArgs Exchange(IAudioDevice device, byte[] frame, int tryTimes = REPLY_TRIES)
        {
            byte[] reply = device.WriteAndRead(frame, FRAME_LENGTH - 1, false, tryTimes);
            if (reply == null || reply.Length < FRAME_LENGTH)
            {
                return Result(FailReason.DISCONNECT);
            }
            if (reply[5] != 0)
            {
                return Result((FailReason)reply[5]);
            }
            return Result(FailReason.SUCCESS, reply);
        }

        /// <summary>
        /// Writes words from address on, MAX_WORDS a frame. With waitReply each frame waits for the
        /// box's status; without, the frames go out (through the write queue, or at once when queue
        /// is false) and their replies are left for the caller to read, or for the next exchange to
        /// pass over.
        /// </summary>
        private static ErrorEventArgs WriteWords(IAudioDevice device, int address, IList<ushort> words, bool waitReply, bool queue = true)
        {
            if (!waitReply && !device.ActualConnected)
            {
                return Result(FailReason.DISCONNECT);
            }
            for (int at = 0; at < words.Count; at += MAX_WORDS)
            {
                int n = Math.Min(MAX_WORDS, words.Count - at);
                byte[] frame = NewFrame(CMD_WRITE, address + at, n);
                for (int i = 0; i < n; i++)
                {
                    frame[HEADER_LENGTH + 2 * i] = (byte)words[at + i];
                    frame[HEADER_LENGTH + 2 * i + 1] = (byte)(words[at + i] >> 8);
                }
                if (waitReply)
                {
                    ErrorEventArgs r = Exchange(device, frame);
                    if (r.Reason != FailReason.SUCCESS)
                    {
                        return r;
                    }
                }
                else
                {
                    device.WriteData(frame, FRAME_LENGTH - 1, queue);
                }
            }
            return Result(FailReason.SUCCESS);
        }

        private static ErrorEventArgs WriteWord(IAudioDevice device, int address, ushort value)
        {
            return WriteWords(device, address, new ushort[] { value }, false);
        }

        /// <summary>
        /// Reads count words from address on, MAX_WORDS a frame: their bytes, and the first reply's
        /// header; null when a frame fails.
        /// </summary>
        private static byte[] ReadBytes(IAudioDevice device, int address, int count, out byte[] header)
        {
            header = null;
            byte[] data = new byte[count * 2];
            for (int at = 0; at < count; at += MAX_WORDS)
            {
                int n = Math.Min(MAX_WORDS, count - at);
                ErrorEventArgs r = Exchange(device, NewFrame(CMD_READ, address + at, n));
                if (r.Reason != FailReason.SUCCESS)
                {
                    return null;
                }
                byte[] reply = (byte[])r.Value;
                if (header == null)
                {
                    header = new byte[HEADER_LENGTH];
                    Array.Copy(reply, header, HEADER_LENGTH);
                }
                Array.Copy(reply, HEADER_LENGTH, data, at * 2, n * 2);
            }
            return data;
        }

        private static ushort[] ReadWords(IAudioDevice device, int address, int count)
        {
            byte[] header;
            byte[] data = ReadBytes(device, address, count, out header);
            if (data == null)
            {
                return null;
            }
            return ByteArrayUtil.ByteArrToUShortArr(data);
        }

        private static ErrorEventArgs ReadWord(IAudioDevice device, int address)
        {
            ushort[] words = ReadWords(device, address, 1);
            return words == null ? Result(FailReason.DISCONNECT) : Result(FailReason.SUCCESS, words[0]);
        }

        private static ErrorEventArgs SceneCommand(IAudioDevice device, byte command, uint sceneNo)
        {
            return Exchange(device, NewFrame(command, 0, (int)sceneNo));
        }
        #endregion

        #region Encoding
        /// <summary>
        /// A signed value or an enum's number as its 16-bit two's complement.
        /// </summary>
        private static ushort ToWord(int value)
        {
            return (ushort)(short)Math.Max(short.MinValue, Math.Min(short.MaxValue, value));
        }

        private static ushort ToWord(uint value)
        {
            return (ushort)Math.Min(value, ushort.MaxValue);
        }

        private static ushort ToWord(bool value)
        {
            return (ushort)(value ? 1 : 0);
        }

        private static int ToInt(ushort word)
        {
            return (short)word;
        }

        private static ushort GainCode(int db)
        {
            return ToWord(GAIN_0DB + db * 10);
        }

        private static int GainDb(ushort code)
        {
            return (code - GAIN_0DB) / 10;
        }

        /// <summary>
        /// A text as 16 zero-padded UTF-8 bytes in 8 words; a longer text is cut to the field at a
        /// character boundary.
        /// </summary>
        private static ushort[] TextToWords(string text)
        {
            text = text ?? "";
            while (Encoding.UTF8.GetByteCount(text) > TEXT_BYTES)
            {
                text = text.Substring(0, text.Length - (char.IsLowSurrogate(text[text.Length - 1]) ? 2 : 1));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ushort[] words = new ushort[TEXT_BYTES / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                words[i / 2] |= (ushort)(bytes[i] << (8 * (i % 2)));
            }
            return words;
        }

        private static string WordsToText(ushort[] words, int at)
        {
            byte[] bytes = new byte[TEXT_BYTES];
            for (int i = 0; i < TEXT_BYTES; i++)
            {
                bytes[i] = (byte)(words[at + i / 2] >> (8 * (i % 2)));
            }
            int length = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, length < 0 ? TEXT_BYTES : length);
        }

        private static ushort SceneBase(uint sceneNo)
        {
            return (ushort)(WORKING_SCENE + sceneNo * 0x1000);
        }

        private static int OutputBlock(uint outputChannelNo)
        {
            return WORKING_SCENE + SC_OUTPUT + (int)outputChannelNo * OUTPUT_STRIDE;
        }

        /// <summary>
        /// The offset of the input factor option from the dB it stands for: 12 for a high or low
        /// input unless the description's InputFactorMode is 2, as InputFactorsView writes one
        /// channel.
        /// </summary>
        private static int FactorOffset(IAudioAttribute description, int inputChannelNo)
        {
            if (description.InputFactorMode == 2 || inputChannelNo >= description.InputChannelDatas.Count)
            {
                return 0;
            }
            InputTypeClass c = description.InputChannelDatas[inputChannelNo].InputTypeClass;
            return (c == InputTypeClass.HIGH || c == InputTypeClass.LOW) ? 12 : 0;
        }

        /// <summary>
        /// The settings word that holds a line-in source's volume; 0 for a source without one.
        /// </summary>
        private static ushort VolumeRegister(LineInSourceType source)
        {
            if (source == LineInSourceType.HighFull)
            {
                return REG_HIGH_VOL;
            }
            if (source == LineInSourceType.LowFull)
            {
                return REG_LOW_VOL;
            }
            if (source == LineInSourceType.BlueTooth)
            {
                return REG_BT_VOL;
            }
            if (source == LineInSourceType.USB)
            {
                return REG_USB_VOL;
            }
            if (source == LineInSourceType.SPDIF)
            {
                return REG_SPDIF_VOL;
            }
            if (source == LineInSourceType.OTG)
            {
                return REG_OTG_VOL;
            }
            return 0;
        }
        #endregion

        #region Registers (M1452 only)
        /// <summary>
        /// Writes one word, through the write queue or, when queue is false, at once; the reply is
        /// left for the caller to read.
        /// </summary>
        public ErrorEventArgs WriteCommand(IAudioDevice device, ushort addr, ushort value, bool queue)
        {
            return WriteWords(device, addr, new ushort[] { value }, false, queue);
        }

        /// <summary>
        /// Writes values[i] to addrs[i]; consecutive addresses share a frame.
        /// </summary>
        public ErrorEventArgs WriteCommand(IAudioDevice device, List<ushort> addrs, List<ushort> values, bool queue)
        {
            return WriteRuns(device, addrs, values, false, queue);
        }

        private static ErrorEventArgs WriteRuns(IAudioDevice device, List<ushort> addrs, List<ushort> values, bool waitReply, bool queue)
        {
            ErrorEventArgs result = null;
            int start = 0;
            for (int i = 1; i <= addrs.Count; i++)
            {
                if (i < addrs.Count && addrs[i] == addrs[i - 1] + 1)
                {
                    continue;
                }
                result = WriteWords(device, addrs[start], values.GetRange(start, i - start), waitReply, queue);
                if (result.Reason != FailReason.SUCCESS)
                {
                    return result;
                }
                start = i;
            }
            return result;
        }

        /// <summary>
        /// Writes data as little-endian words from startAddr on (an odd last byte is a word's low
        /// byte), through the write queue or, when queue is false, at once.
        /// </summary>
        public ErrorEventArgs WriteSeqCommand(IAudioDevice device, ushort startAddr, byte[] data, bool queue)
        {
            ushort[] words = new ushort[(data.Length + 1) / 2];
            for (int i = 0; i < data.Length; i++)
            {
                words[i / 2] |= (ushort)(data[i] << (8 * (i % 2)));
            }
            return WriteWords(device, startAddr, words, false, queue);
        }

        /// <summary>
        /// Reads wordCount words from startAddr: their bytes, led by the first reply's 9 header
        /// bytes when dataOnly is false; null when the box cannot be read.
        /// </summary>
        public byte[] BatchReadCommand(IAudioDevice device, ushort startAddr, ushort wordCount, bool dataOnly)
        {
            byte[] header;
            byte[] data = ReadBytes(device, startAddr, wordCount, out header);
            if (data == null || dataOnly || header == null)
            {
                return data;
            }
            byte[] all = new byte[HEADER_LENGTH + data.Length];
            Array.Copy(header, all, HEADER_LENGTH);
            Array.Copy(data, 0, all, HEADER_LENGTH, data.Length);
            return all;
        }
        #endregion

        #region Reading the box
        public IDataDTO ReadAll(IAudioAttribute description, IAudioDevice device)
        {
            ushort[] page = ReadWords(device, SETTINGS_PAGE, SETTINGS_WORDS);
            ushort[] scene = page == null ? null : ReadWords(device, WORKING_SCENE, SCENE_WORDS);
            if (scene == null)
            {
                return null;
            }
            DataDTO dto = new DataDTO(description.GainInCount, description.GainOutCount, description.EQCount,
                description.MCUVersion, DataFromSource.DEVICE, description, description.ExtraOutputCount);
            FillSettings(dto, page);
            FillScene(dto, scene);
            return dto;
        }

        /// <summary>
        /// The settings page's values into the DTO: sources, volumes, noise hold, boot delay, PWM,
        /// bass boost, ADC trims, current scene.
        /// </summary>
        private static void FillSettings(IDataDTO dto, ushort[] page)
        {
            Func<int, ushort> word = reg => page[reg - SETTINGS_PAGE];
            dto.LineInSource = (LineInSourceType)ToInt(word(REG_MAIN_SOURCE));
            dto.AuxLineInSource = (LineInSourceType)ToInt(word(REG_AUX_SOURCE));
            dto.DefaultLineInSource = (DefaultLineInSourceType)ToInt(word(REG_DEFAULT_SOURCE));
            dto.TotalVolumn = word(REG_TOTAL_VOL);
            dto.SuperBaseVol = word(REG_SUBWOOFER_VOL);
            dto.HighLineInVol = word(REG_HIGH_VOL);
            dto.LowLineInVol = word(REG_LOW_VOL);
            dto.BTLineInVol = word(REG_BT_VOL);
            dto.USBLineInVol = word(REG_USB_VOL);
            dto.SPDIFLineInVol = word(REG_SPDIF_VOL);
            dto.OTGLineInVol = word(REG_OTG_VOL);
            dto.BTDefaultVol = word(REG_BT_DEFAULT_VOL);
            dto.NoiseLevel = ToInt(word(REG_NOISE_LEVEL));
            dto.NoiseLevelEnable = word(REG_NOISE_LEVEL + 1) != 0;
            dto.NoiseLevelAttachTime = word(REG_NOISE_TIME);
            dto.NoiseLevelDetachTime = word(REG_NOISE_TIME + 1);
            dto.BootVoiceDelay = (byte)word(REG_BOOT_DELAY);
            dto.PWMFrequency = (uint)(word(REG_PWM) | (word(REG_PWM + 1) << 16));
            dto.MainSourceDec = (byte)word(REG_MAIN_SOURCE_DEC);
            dto.SPDIFUseType = (byte)word(REG_SPDIF_USE);
            if (dto.BaseIncEQ != null)
            {
                dto.BaseIncEQ.GainBak = ToInt(word(REG_BASS_BOOST));
                dto.BaseIncEQ.BatchSet(word(REG_BASS_BOOST + 3), word(REG_BASS_BOOST + 2), ToInt(word(REG_BASS_BOOST + 1)));
            }
            for (int i = 0; i < ADC_TRIMS && i < dto.ADCTrim.Length; i++)
            {
                dto.ADCTrim[i] = (byte)Math.Max(0, Math.Min(byte.MaxValue, GainDb(word(REG_ADC_TRIM + i))));
            }
            ushort scene = word(REG_CURRENT_SCENE);
            if (scene >= 1 && scene < DEFAULT_SCENE)
            {
                dto.CurrentScenario = scene;
            }
            // The source lists are handed on whole by DevData.Clone, so each entry takes its
            // source's volume too.
            foreach (ILineInSource source in dto.AllowLineInSources.Concat(dto.AllowAuxLineInSources))
            {
                ushort reg = VolumeRegister(source.SrcType);
                if (reg != 0)
                {
                    source.Vol = word(reg);
                }
            }
        }

        /// <summary>
        /// The working scene's values into the DTO: every output channel, the mix and the extra
        /// mix.
        /// </summary>
        private static void FillScene(IDataDTO dto, ushort[] scene)
        {
            for (uint ch = 0; ch < dto.OutCount && ch < OUTPUTS; ch++)
            {
                IOutputChannelData o = dto.OutputChannelDatas[ch];
                int block = SC_OUTPUT + (int)ch * OUTPUT_STRIDE;
                o.OutputType = (OutputType)ToInt(scene[block + OUT_TYPE]);
                o.Through = scene[block + OUT_THROUGH] != 0;
                o.Delay = scene[block + OUT_DELAY];
                o.Pan = ToInt(scene[block + OUT_PAN]);
                o.ChannelGain.Gain = scene[SC_GAIN + 2 * ch];
                o.ChannelGain.Mute = scene[SC_GAIN + 2 * ch + 1] != 0;
                o.Hpf.BatchSet((FilterType)ToInt(scene[block + OUT_HPF]), scene[block + OUT_HPF + 1], (FilterSloperValue)ToInt(scene[block + OUT_HPF + 2]));
                o.Lpf.BatchSet((FilterType)ToInt(scene[block + OUT_LPF]), scene[block + OUT_LPF + 1], (FilterSloperValue)ToInt(scene[block + OUT_LPF + 2]));
                int eqBlock = SC_EQ + (int)ch * EQ_STRIDE;
                for (int band = 0; band < o.EQDatas.Count && band < EQ_BANDS; band++)
                {
                    o.EQDatas[band].BatchSet(scene[eqBlock + 3 * band + 1], scene[eqBlock + 3 * band], ToInt(scene[eqBlock + 3 * band + 2]));
                }
            }
            // DevData keeps the mix input-major (input x outputs + output) and Clone copies it by
            // index, so the DTO's array is filled in that order.
            for (uint inch = 0; inch < dto.InCount && inch < INPUTS; inch++)
            {
                for (uint outch = 0; outch < dto.OutCount && outch < OUTPUTS; outch++)
                {
                    dto.InoutChannelDatas[inch * dto.OutCount + outch].Gain = scene[SC_MIX + outch * INPUTS + inch];
                }
            }
            for (int x = 0; dto.ExtraMixGain != null && x < dto.ExtraMixGain.Length && x < EXTRA_OUTPUTS; x++)
            {
                for (int inch = 0; inch < dto.ExtraMixGain[x].Count && inch < INPUTS; inch++)
                {
                    dto.ExtraMixGain[x][inch].Gain = scene[SC_EXTRA_MIX + x * INPUTS + inch];
                }
            }
        }

        public ErrorEventArgs ReqEnvSetting(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            ushort[] page = ReadWords(device, SETTINGS_PAGE, SETTINGS_WORDS);
            if (page == null)
            {
                return Result(FailReason.DISCONNECT);
            }
            int scenes = (int)Math.Min(description.ScenarioCount, (uint)dto.Auth.Length);
            AuthSetting[] auth = new AuthSetting[scenes];
            for (int j = 0; j < scenes; j++)
            {
                ErrorEventArgs r = RequestSceneAuth(device, (uint)j + 1, notCheckDevice);
                if (r.Reason != FailReason.SUCCESS)
                {
                    return r;
                }
                auth[j] = (AuthSetting)r.Value;
            }
            FillSettings(dto, page);
            for (int j = 0; j < scenes; j++)
            {
                dto.Auth[j] = auth[j];
                dto.ScenarioName[j] = auth[j].Name;
            }
            return Result(FailReason.SUCCESS);
        }

        /// <summary>
        /// The current scene (1-6) into data.CurrentScenario when data is given; null when it
        /// cannot be read or the box has none yet.
        /// </summary>
        public uint? ReadCurrentScenario(IAudioDevice device, IDeviceData data = null)
        {
            ErrorEventArgs r = ReadWord(device, REG_CURRENT_SCENE);
            if (r.Reason != FailReason.SUCCESS)
            {
                return null;
            }
            uint scene = (ushort)r.Value;
            if (scene < 1 || scene >= DEFAULT_SCENE)
            {
                return null;
            }
            if (data != null)
            {
                data.CurrentScenario = scene;
            }
            return scene;
        }

        /// <summary>
        /// Value is the total volume.
        /// </summary>
        public ErrorEventArgs ReqTotalVol(IAudioDevice device, bool notCheckDevice)
        {
            ErrorEventArgs r = ReadWord(device, REG_TOTAL_VOL);
            return r.Reason == FailReason.SUCCESS ? Result(FailReason.SUCCESS, (int)(ushort)r.Value) : r;
        }

        /// <summary>
        /// Value is the main source.
        /// </summary>
        public ErrorEventArgs ReqLineInSource(IAudioDevice device, bool notCheckDevice)
        {
            ErrorEventArgs r = ReadWord(device, REG_MAIN_SOURCE);
            return r.Reason == FailReason.SUCCESS ? Result(FailReason.SUCCESS, (LineInSourceType)ToInt((ushort)r.Value)) : r;
        }

        /// <summary>
        /// Value is the default line-in source.
        /// </summary>
        public ErrorEventArgs ReqDefaultLineInSource(IAudioDevice device, bool notCheckDevice)
        {
            ErrorEventArgs r = ReadWord(device, REG_DEFAULT_SOURCE);
            return r.Reason == FailReason.SUCCESS ? Result(FailReason.SUCCESS, (DefaultLineInSourceType)ToInt((ushort)r.Value)) : r;
        }

        /// <summary>
        /// Value is the noise level.
        /// </summary>
        public ErrorEventArgs ReqNoiseLevel(IAudioDevice device, bool notCheckDevice)
        {
            ErrorEventArgs r = ReadWord(device, REG_NOISE_LEVEL);
            return r.Reason == FailReason.SUCCESS ? Result(FailReason.SUCCESS, ToInt((ushort)r.Value)) : r;
        }

        /// <summary>
        /// Value is the box's Bluetooth version, also put into the device's description.
        /// </summary>
        public ErrorEventArgs ReadBTVersion(IAudioDevice device, bool notCheckDevice)
        {
            ErrorEventArgs r = Exchange(device, NewFrame(CMD_IDENTITY));
            if (r.Reason != FailReason.SUCCESS)
            {
                return r;
            }
            string version = ((byte[])r.Value).GetString(50, 14);
            if (device.DeviceDescription != null)
            {
                device.DeviceDescription.BTVersion = version;
            }
            return Result(FailReason.SUCCESS, version);
        }

        /// <summary>
        /// Fills the description from the box's identity block: customer id and prefix, protocol,
        /// model, MCU and Bluetooth versions, and whether the box is in update mode.
        /// </summary>
        public ErrorEventArgs ReqFactoryVersion(IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            ErrorEventArgs r = Exchange(device, NewFrame(CMD_IDENTITY));
            if (r.Reason != FailReason.SUCCESS)
            {
                return r;
            }
            byte[] identity = (byte[])r.Value;
            description.CustomerId = BitConverter.ToUInt16(identity, 9);
            description.ProtocolMajor = identity[11];
            description.ProtocolMinor = identity[12];
            description.Protocol = String.Format("{0}.{1}", identity[11], identity[12]);
            description.ProtocolVersion = (uint)(identity[11] * 16 + identity[12]);
            description.UpdateEnable = identity[13] == 1;
            description.CustomerPrefix = identity.GetString(14, 8);
            string model = identity.GetString(22, 14);
            description.CustomerModel = model;
            description.HardwareModel = model;
            description.MajorModelString = model;
            description.DisplayModelString = model;
            description.MCUVersion = identity.GetString(36, 14);
            Version firmware;
            if (Version.TryParse(description.MCUVersion, out firmware))
            {
                description.FirmwareVersion = firmware;
            }
            description.BTVersion = identity.GetString(50, 14);
            return Result(FailReason.SUCCESS, description);
        }

        /// <summary>
        /// Scene n's lock as an AuthSetting in Value.
        /// </summary>
        public ErrorEventArgs RequestSceneAuth(IAudioDevice device, UInt32 sceneNo, Boolean notCheckDevice)
        {
            ushort[] words = ReadWords(device, SceneBase(sceneNo), AUTH_WORDS);
            if (words == null)
            {
                return Result(FailReason.DISCONNECT);
            }
            AuthSetting auth = new AuthSetting()
            {
                No = sceneNo,
                Flag = (byte)words[0],
                Name = WordsToText(words, AUTH_NAME),
                Pw = WordsToText(words, AUTH_PASSWORD)
            };
            auth.IsUnLock = !auth.IsEncrypted;
            return Result(FailReason.SUCCESS, auth);
        }

        /// <summary>
        /// Reads each input's factor option and ADC trim into the description's input channels.
        /// </summary>
        public ErrorEventArgs ReqBatchInputFactors(IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            ushort[] inputs = ReadWords(device, WORKING_SCENE + SC_INPUT, 2 * INPUTS);
            ushort[] trims = inputs == null ? null : ReadWords(device, REG_ADC_TRIM, ADC_TRIMS);
            if (trims == null)
            {
                return Result(FailReason.DISCONNECT);
            }
            foreach (IInputChannelData input in description.InputChannelDatas)
            {
                int ch = (int)input.InputChannelNo;
                if (ch >= INPUTS)
                {
                    continue;
                }
                input.InputFactor = GainDb(inputs[2 * ch]) + FactorOffset(description, ch);
                if (ch < ADC_TRIMS)
                {
                    input.ADCTrim = GainDb(trims[ch]);
                }
            }
            return Result(FailReason.SUCCESS);
        }
        #endregion

        #region Writing settings
        public ErrorEventArgs WriteTotalVolumn(int vol, IAudioDevice device)
        {
            return WriteWord(device, REG_TOTAL_VOL, ToWord(vol));
        }

        /// <summary>
        /// sourceType Aux sets the aux source; any other value the main source.
        /// </summary>
        public ErrorEventArgs WriteLineInSource(LineInSourceType lineInSource, byte sourceType, IAudioDevice device)
        {
            ushort reg = sourceType == (byte)LineInSourceType.Aux ? REG_AUX_SOURCE : REG_MAIN_SOURCE;
            return WriteWord(device, reg, ToWord((int)lineInSource));
        }

        public ErrorEventArgs WriteLineInSourceVolumn(int vol, byte sourceType, IAudioDevice device)
        {
            ushort reg = VolumeRegister((LineInSourceType)sourceType);
            if (reg == 0)
            {
                return Result(FailReason.BADPARAM);
            }
            return WriteWord(device, reg, ToWord(vol));
        }

        public ErrorEventArgs WriteDefaultLineInSource(DefaultLineInSourceType lineInSource, IAudioDevice device)
        {
            return WriteWord(device, REG_DEFAULT_SOURCE, ToWord((int)lineInSource));
        }

        public ErrorEventArgs WriteMainSourceDec(Byte value, IAudioDevice device)
        {
            return WriteWord(device, REG_MAIN_SOURCE_DEC, value);
        }

        public ErrorEventArgs WriteSuperBaseVol(Byte value, IAudioDevice device)
        {
            return WriteWord(device, REG_SUBWOOFER_VOL, value);
        }

        /// <summary>
        /// The bass boost: gate (the band's GainBak), gain, frequency, Q.
        /// </summary>
        public ErrorEventArgs WriteBaseIncEQ(IEQData eq, IAudioDevice device)
        {
            return WriteWords(device, REG_BASS_BOOST, new ushort[] { ToWord(eq.GainBak), ToWord(eq.Gain), ToWord(eq.Frequency), ToWord(eq.QValue) }, false);
        }

        public ErrorEventArgs WriteBootVoiceDelay(byte delay, IAudioDevice device)
        {
            return WriteWord(device, REG_BOOT_DELAY, delay);
        }

        public ErrorEventArgs WriteNoiseLevel(int noiseLevel, bool enabled, IAudioDevice device)
        {
            return WriteWords(device, REG_NOISE_LEVEL, new ushort[] { ToWord(noiseLevel), ToWord(enabled) }, false);
        }

        public ErrorEventArgs WriteNoiseLevelTime(UInt16 attach, UInt16 detach, IAudioDevice device)
        {
            return WriteWords(device, REG_NOISE_TIME, new ushort[] { attach, detach }, false);
        }

        public ErrorEventArgs WritePWM(uint pwm, IAudioDevice device)
        {
            return WriteWords(device, REG_PWM, new ushort[] { (ushort)pwm, (ushort)(pwm >> 16) }, false);
        }

        public ErrorEventArgs WriteSPDIFUseType(byte type, IAudioDevice device)
        {
            return WriteWord(device, REG_SPDIF_USE, type);
        }

        /// <summary>
        /// The manufacture block as ToBytes lays it out, all but the OTG charging word 4292, which
        /// ToBytes leaves empty.
        /// </summary>
        public ErrorEventArgs WriteManufactorSetting(IManufactureSetting data, IAudioDevice device)
        {
            byte[] bytes = data.ToBytes();
            ushort[] words = new ushort[REG_MANUFACTURE_END - REG_MANUFACTURE];
            for (int i = 0; i < words.Length; i++)
            {
                words[i] = BitConverter.ToUInt16(bytes, (REG_MANUFACTURE - SETTINGS_PAGE + i) * 2);
            }
            int before = REG_OTG_CHARGE - REG_MANUFACTURE;
            ErrorEventArgs r = WriteWords(device, REG_MANUFACTURE, words.Take(before).ToArray(), true);
            if (r.Reason != FailReason.SUCCESS)
            {
                return r;
            }
            return WriteWords(device, REG_OTG_CHARGE + 1, words.Skip(before + 1).ToArray(), true);
        }

        /// <summary>
        /// One byte an input slot: HIGH_1.. in the first half, LOW_1.. in the second, each the
        /// channel + 1 that carries it or 0; they become the manufacture block's input positions.
        /// </summary>
        public ErrorEventArgs WriteInputChannelInputType(Byte[] inputTypeValue, IAudioDevice device, bool notCheckDevice)
        {
            int n = inputTypeValue.Length / 2;
            ErrorEventArgs r = WriteWords(device, REG_INPUT_HIGH, inputTypeValue.Take(n).Select(v => (ushort)v).ToArray(), true);
            if (r.Reason != FailReason.SUCCESS)
            {
                return r;
            }
            return WriteWords(device, REG_INPUT_LOW, inputTypeValue.Skip(n).Select(v => (ushort)v).ToArray(), true);
        }

        /// <summary>
        /// One factor option an input, from input 0 on, each written as its gain code; the input
        /// pans between them stay.
        /// </summary>
        public ErrorEventArgs WriteBatchInputFactor(byte[] factors, IAudioDevice device, bool notCheckDevice)
        {
            List<ushort> addrs = new List<ushort>();
            List<ushort> values = new List<ushort>();
            for (int ch = 0; ch < factors.Length && ch < INPUTS; ch++)
            {
                addrs.Add((ushort)(WORKING_SCENE + SC_INPUT + 2 * ch));
                values.Add(GainCode(factors[ch] - FactorOffset(device.DeviceDescription, ch)));
            }
            return WriteRuns(device, addrs, values, true, true);
        }

        public ErrorEventArgs SetInputChannelPan(IAudioDevice device, uint inchNo, Boolean pan)
        {
            return WriteWord(device, WORKING_SCENE + SC_INPUT + 2 * (int)inchNo + 1, ToWord(pan));
        }
        #endregion

        #region Writing the working scene
        public ErrorEventArgs WriteGainInValue(uint inputChannelNo, uint gainValue, IAudioDevice device)
        {
            return WriteWord(device, WORKING_SCENE + SC_INPUT + 2 * (int)inputChannelNo, ToWord(gainValue));
        }

        /// <summary>
        /// The address does not depend on gainInCount: the scene always has room for 22 inputs.
        /// </summary>
        public ErrorEventArgs WriteGainOutValue(uint outputChannelNo, uint gainValue, uint gainInCount, IAudioDevice device)
        {
            return WriteWord(device, WORKING_SCENE + SC_GAIN + 2 * (int)outputChannelNo, ToWord(gainValue));
        }

        /// <summary>
        /// The counts only bound the channel numbers: the mix always has 22 inputs an output.
        /// </summary>
        public ErrorEventArgs WriteGainMixValue(uint inputChannelNo, uint outputChannelNo, uint gainValue, uint gainInCount, uint gainOutCount, IAudioDevice device)
        {
            return WriteWord(device, WORKING_SCENE + SC_MIX + (int)(outputChannelNo * INPUTS + inputChannelNo), ToWord(gainValue));
        }

        public ErrorEventArgs WriteExtraMixGain(uint inputChannelNo, uint outputChannelNo, uint gainValue, IAudioDevice device)
        {
            return WriteWord(device, WORKING_SCENE + SC_EXTRA_MIX + (int)(outputChannelNo * INPUTS + inputChannelNo), ToWord(gainValue));
        }

        /// <summary>
        /// The output's mix column, from data's mix (input-major, as DevData keeps it).
        /// </summary>
        public ErrorEventArgs WriteChannelMixGain(uint outputChannelNo, IDeviceData data, IAudioDevice device, bool notCheckDevice)
        {
            ushort[] column = new ushort[Math.Min(data.InCount, INPUTS)];
            for (uint inch = 0; inch < column.Length; inch++)
            {
                column[inch] = ToWord(data.InoutChannelDatas[inch * data.OutCount + outputChannelNo].Gain);
            }
            return WriteWords(device, WORKING_SCENE + SC_MIX + (int)outputChannelNo * INPUTS, column, true);
        }

        public ErrorEventArgs WritePan(uint outputChannelNo, int panValue, IAudioDevice device)
        {
            return WriteOutputWords(outputChannelNo, OUT_PAN, device, false, ToWord(panValue));
        }

        public ErrorEventArgs WriteDelay(uint outputChannelNo, uint delayValue, IAudioDevice device)
        {
            return WriteOutputWords(outputChannelNo, OUT_DELAY, device, false, ToWord(delayValue));
        }

        public ErrorEventArgs WriteThrough(uint outputChannelNo, bool ifThrough, IAudioDevice device)
        {
            return WriteOutputWords(outputChannelNo, OUT_THROUGH, device, false, ToWord(ifThrough));
        }

        public ErrorEventArgs WriteThrough(bool[] ifThrough, IAudioDevice device)
        {
            ErrorEventArgs r = Result(FailReason.SUCCESS);
            for (uint ch = 0; ch < ifThrough.Length && r.Reason == FailReason.SUCCESS; ch++)
            {
                r = WriteThrough(ch, ifThrough[ch], device);
            }
            return r;
        }

        public ErrorEventArgs WriteMute(uint outputChannelNo, bool ifMute, IAudioDevice device)
        {
            return WriteWord(device, WORKING_SCENE + SC_GAIN + 2 * (int)outputChannelNo + 1, ToWord(ifMute));
        }

        /// <summary>
        /// The type and the Pos, Side and Freq of its role.
        /// </summary>
        public ErrorEventArgs WriteOuputType(uint outputChannelNo, OutputType outputType, IAudioDevice device, Pos pos, Side side, Freq freq)
        {
            return WriteOutputWords(outputChannelNo, OUT_TYPE, device, false,
                ToWord((int)outputType), ToWord((int)pos), ToWord((int)side), ToWord((int)freq));
        }

        public ErrorEventArgs WriteHPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper, IDeviceData data, IAudioDevice device)
        {
            return WriteOutputWords(outputChannelNo, OUT_HPF, device, false, ToWord((int)filterType), ToWord(frequency), ToWord((int)sloper));
        }

        public ErrorEventArgs WriteLPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper, IDeviceData data, IAudioDevice device)
        {
            return WriteOutputWords(outputChannelNo, OUT_LPF, device, false, ToWord((int)filterType), ToWord(frequency), ToWord((int)sloper));
        }

        public ErrorEventArgs WriteEQ(uint outputChannelNo, uint EQNo, uint qValue, uint frequency, int gainValue, IAudioDevice device)
        {
            return WriteWords(device, WORKING_SCENE + SC_EQ + (int)(outputChannelNo * EQ_STRIDE + 3 * EQNo),
                new ushort[] { ToWord(frequency), ToWord(qValue), ToWord(gainValue) }, false);
        }

        /// <summary>
        /// Every band of the output, from band 0 on.
        /// </summary>
        public ErrorEventArgs WriteBatchEQ(uint outputChannelNo, List<IEQData> eqData, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            ushort[] words = eqData.SelectMany(eq => new ushort[] { ToWord(eq.Frequency), ToWord(eq.QValue), ToWord(eq.Gain) }).ToArray();
            return WriteWords(device, WORKING_SCENE + SC_EQ + (int)outputChannelNo * EQ_STRIDE, words, true);
        }

        public ErrorEventArgs WriteBatchThrough(bool ifThrough, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            ErrorEventArgs r = Result(FailReason.SUCCESS);
            for (uint ch = 0; ch < description.GainOutCount && r.Reason == FailReason.SUCCESS; ch++)
            {
                r = WriteOutputWords(ch, OUT_THROUGH, device, true, ToWord(ifThrough));
            }
            return r;
        }

        public ErrorEventArgs WriteBatchMute(bool ifMute, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            ErrorEventArgs r = Result(FailReason.SUCCESS);
            for (int ch = 0; ch < description.GainOutCount && r.Reason == FailReason.SUCCESS; ch++)
            {
                r = WriteWords(device, WORKING_SCENE + SC_GAIN + 2 * ch + 1, new ushort[] { ToWord(ifMute) }, true);
            }
            return r;
        }

        private ErrorEventArgs WriteOutputWords(uint outputChannelNo, int offset, IAudioDevice device, bool waitReply, params ushort[] words)
        {
            return WriteWords(device, OutputBlock(outputChannelNo) + offset, words, waitReply);
        }

        /// <summary>
        /// Every output's type becomes EMPTY (no role) and the mix is cleared.
        /// </summary>
        public ErrorEventArgs ClearSetting(IAudioDevice device)
        {
            ushort[] empty = { ToWord((int)OutputType.EMPTY), ToWord((int)Pos.NONE), ToWord((int)Side.NONE), ToWord((int)Freq.NONE) };
            for (uint ch = 0; ch < OUTPUTS; ch++)
            {
                ErrorEventArgs r = WriteOutputWords(ch, OUT_TYPE, device, true, empty);
                if (r.Reason != FailReason.SUCCESS)
                {
                    return r;
                }
            }
            return WriteWords(device, WORKING_SCENE + SC_MIX, new ushort[INPUTS * OUTPUTS], true);
        }

        /// <summary>
        /// The default scene becomes the working scene; the current scene number stays.
        /// </summary>
        public ErrorEventArgs SetDefaultSetting(IAudioDevice device)
        {
            return WriteCurrentScenario(DEFAULT_SCENE, device);
        }

        /// <summary>
        /// Everything data holds, as the per-setting writes send it.
        /// </summary>
        public ErrorEventArgs WriteAll(IDeviceData data, IAudioDevice device)
        {
            WriteLineInSource(data.LineInSource, 0, device);
            WriteLineInSource(data.AuxLineInSource, (byte)LineInSourceType.Aux, device);
            WriteWords(device, REG_TOTAL_VOL, new ushort[] { ToWord(data.TotalVolumn), ToWord(data.SuperBaseVol),
                ToWord(data.HighLineInVol), ToWord(data.LowLineInVol), ToWord(data.BTLineInVol), ToWord(data.USBLineInVol),
                ToWord(data.SPDIFLineInVol), ToWord(data.OTGLineInVol) }, false);
            WriteDefaultLineInSource(data.DefaultLineInSource, device);
            WriteNoiseLevel(data.NoiseLevel, data.NoiseLevelEnable, device);
            WriteNoiseLevelTime(data.NoiseLevelAttachTime, data.NoiseLevelDetachTime, device);
            WriteBootVoiceDelay(data.BootVoiceDelay, device);
            WritePWM(data.PWMFrequency, device);
            WriteMainSourceDec(data.MainSourceDec, device);
            WriteSPDIFUseType(data.SPDIFUseType, device);
            WriteBaseIncEQ(data.BaseIncEQ, device);
            foreach (IOutputChannelData o in data.OutputChannelDatas)
            {
                uint ch = o.OutputChannelNo;
                OutputTypeSelectVM role = Role(o.OutputType);
                WriteGainOutValue(ch, o.ChannelGain.Gain, data.InCount, device);
                WriteMute(ch, o.ChannelGain.Mute, device);
                WriteThrough(ch, o.Through, device);
                WriteDelay(ch, o.Delay, device);
                WritePan(ch, o.Pan, device);
                WriteOuputType(ch, o.OutputType, device, role?.Pos ?? Pos.NONE, role?.Side ?? Side.NONE, role?.Freq ?? Freq.NONE);
                WriteHPF(ch, o.Hpf.FilterType, o.Hpf.Frequency, o.Hpf.FilterSloper, data, device);
                WriteLPF(ch, o.Lpf.FilterType, o.Lpf.Frequency, o.Lpf.FilterSloper, data, device);
                WriteBatchEQ(ch, o.EQDatas, data.DataDescription, device, true);
                WriteChannelMixGain(ch, data, device, true);
            }
            for (uint x = 0; data.ExtraMixGain != null && x < data.ExtraMixGain.Length; x++)
            {
                for (uint inch = 0; inch < data.ExtraMixGain[x].Count; inch++)
                {
                    WriteExtraMixGain(inch, x, data.ExtraMixGain[x][(int)inch].Gain, device);
                }
            }
            return Result(FailReason.SUCCESS);
        }
        #endregion

        #region Scenes
        public ErrorEventArgs SaveToScenario(uint scenarioNo, IAudioDevice device)
        {
            return SceneCommand(device, CMD_SAVE_SCENE, scenarioNo);
        }

        /// <summary>
        /// Saves the working scene to scene n (the default scene is 7); the default scene keeps no
        /// lock or name, so a factory reset locks no scene.
        /// </summary>
        public ErrorEventArgs SaveToDefaultScenario(uint scenarioNo, IAudioDevice device)
        {
            ErrorEventArgs r = SaveToScenario(scenarioNo, device);
            if (r.Reason != FailReason.SUCCESS || scenarioNo != DEFAULT_SCENE)
            {
                return r;
            }
            return WriteWords(device, SceneBase(DEFAULT_SCENE), new ushort[AUTH_WORDS], true);
        }

        /// <summary>
        /// Loads scene n into the working scene.
        /// </summary>
        public ErrorEventArgs WriteCurrentScenario(uint scenarioNo, IAudioDevice device)
        {
            return SceneCommand(device, CMD_LOAD_SCENE, scenarioNo);
        }

        /// <summary>
        /// Puts the lock into the working scene, where the save of scene n that follows (at once
        /// when saveScene is set) takes it along.
        /// </summary>
        public ErrorEventArgs SetSceneAuth(IAudioDevice device, uint sceneNo, byte flag, string sceneName, string pw, bool saveScene)
        {
            ushort[] name = TextToWords(sceneName);
            ushort[] password = TextToWords(pw);
            ushort[] words = new ushort[] { flag }.Concat(name).Concat(password).ToArray();
            ErrorEventArgs r = WriteWords(device, WORKING_SCENE, words, true);
            if (r.Reason != FailReason.SUCCESS || !saveScene)
            {
                return r;
            }
            return SaveToScenario(sceneNo, device);
        }

        /// <summary>
        /// Renames scene n where it is kept, and in the working scene too when n is the current
        /// scene.
        /// </summary>
        public ErrorEventArgs WriteScenarioName(uint scenarioNo, string name, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            ushort[] words = TextToWords(name);
            ErrorEventArgs r = WriteWords(device, SceneBase(scenarioNo) + AUTH_NAME, words, true);
            if (r.Reason == FailReason.SUCCESS && ReadCurrentScenario(device) == scenarioNo)
            {
                r = WriteWords(device, WORKING_SCENE + AUTH_NAME, words, true);
            }
            return r;
        }

        public ErrorEventArgs EnterResetFactoryMode(IAudioDevice device)
        {
            return Exchange(device, NewFrame(CMD_FACTORY_RESET));
        }
        #endregion

        #region Update mode and upgrade
        /// <summary>
        /// The box enters its boot loader; its description then says so.
        /// </summary>
        public ErrorEventArgs EnterUpdateMode(IAudioDevice device)
        {
            ErrorEventArgs r = Exchange(device, NewFrame(CMD_UPDATE_MODE));
            if (r.Reason == FailReason.SUCCESS && device.DeviceDescription != null)
            {
                device.DeviceDescription.UpdateEnable = true;
            }
            return r;
        }

        /// <summary>
        /// Starts an upgrade and erases the attribute sector: the upgrade writes its page at 0x4004
        /// and flash only clears bits.
        /// </summary>
        public ErrorEventArgs UpgradeBegin(IAudioDevice device)
        {
            ErrorEventArgs r = Exchange(device, NewFrame(CMD_UPGRADE_BEGIN));
            if (r.Reason != FailReason.SUCCESS)
            {
                return r;
            }
            return UpgradeErase(device, ATTRIBUTE_SECTOR, ATTRIBUTE_SECTOR_SIZE, ERASE_SECTOR);
        }

        public ErrorEventArgs UpgradeErase(IAudioDevice device, int startAddress, int length, Byte mode)
        {
            byte[] frame = NewFrame(CMD_UPGRADE_ERASE);
            frame.FillAt(startAddress, 9);
            frame.FillAt(length, 13);
            frame[17] = mode;
            return Exchange(device, frame, ERASE_TRIES);
        }

        /// <summary>
        /// Writes length bytes of data at startAddress; update_status gets the flash address
        /// reached, every kilobyte and at the end.
        /// </summary>
        public ErrorEventArgs UpgradeWrite(IAudioDevice device, byte[] data, int startAddress, int length, Action<int> update_status)
        {
            for (int pos = 0; pos < length; pos += MAX_FLASH_BYTES)
            {
                int n = Math.Min(MAX_FLASH_BYTES, length - pos);
                byte[] frame = NewFrame(CMD_UPGRADE_WRITE, 0, n);
                frame.FillAt(startAddress + pos, 9);
                Array.Copy(data, pos, frame, 13, n);
                ErrorEventArgs r = Exchange(device, frame);
                if (r.Reason != FailReason.SUCCESS)
                {
                    return r;
                }
                if (update_status != null && ((pos + n) / PROGRESS_STEP != pos / PROGRESS_STEP || pos + n == length))
                {
                    update_status(startAddress + pos + n);
                }
            }
            return Result(FailReason.SUCCESS);
        }

        /// <summary>
        /// Value is the length bytes read from startAddress.
        /// </summary>
        public ErrorEventArgs UpgradeRead(IAudioDevice device, int startAddress, int length)
        {
            byte[] data = new byte[length];
            for (int pos = 0; pos < length; pos += MAX_FLASH_BYTES)
            {
                int n = Math.Min(MAX_FLASH_BYTES, length - pos);
                byte[] frame = NewFrame(CMD_UPGRADE_READ, 0, n);
                frame.FillAt(startAddress + pos, 9);
                ErrorEventArgs r = Exchange(device, frame);
                if (r.Reason != FailReason.SUCCESS)
                {
                    return r;
                }
                Array.Copy((byte[])r.Value, 13, data, pos, n);
            }
            return Result(FailReason.SUCCESS, data);
        }

        /// <summary>
        /// Value is the attribute page read from 0x4000: the firmware name at offset 32.
        /// </summary>
        public ErrorEventArgs UpgradeReadInfo(IAudioDevice device)
        {
            return UpgradeRead(device, ATTRIBUTE_SECTOR, ATTRIBUTE_READ_SIZE);
        }

        /// <summary>
        /// checkSum: the byte sum of the attribute page's header; the box refuses another.
        /// </summary>
        public ErrorEventArgs UpgradeFinish(IAudioDevice device, int checkSum)
        {
            byte[] frame = NewFrame(CMD_UPGRADE_FINISH);
            frame.FillAt(checkSum, 9);
            return Exchange(device, frame);
        }

        /// <summary>
        /// The box leaves update mode; its description then says so.
        /// </summary>
        public ErrorEventArgs UpgradeReboot(IAudioDevice device)
        {
            ErrorEventArgs r = Exchange(device, NewFrame(CMD_UPGRADE_REBOOT));
            if (r.Reason == FailReason.SUCCESS && device.DeviceDescription != null)
            {
                device.DeviceDescription.UpdateEnable = false;
            }
            return r;
        }

        public ErrorEventArgs ReadFlash(uint startAddr, uint length, IAudioDevice device)
        {
            return UpgradeRead(device, (int)startAddr, (int)length);
        }

        public ErrorEventArgs WriteFlash(uint startAddr, uint length, IAudioDevice device, Byte[] data)
        {
            return UpgradeWrite(device, data, (int)startAddr, (int)length, null);
        }

        public ErrorEventArgs EraseFlash(uint startAddr, uint length, IAudioDevice device)
        {
            return UpgradeErase(device, (int)startAddr, (int)length, ERASE_SECTOR);
        }
        #endregion

        #region Output roles
        /// <summary>
        /// The output type popup's role of a type (its Side, Pos and Freq); null for a type without
        /// one.
        /// </summary>
        private static OutputTypeSelectVM Role(OutputType type)
        {
            if (roles == null)
            {
                roles = new OutputTypePopupViewVM();
            }
            OutputTypeSelectVM role;
            return roles.outputTypeDefines.TryGetValue(type, out role) ? role : null;
        }

        /// <summary>
        /// -1 for an input whose types are left ones, 1 for right ones, 0 for neither or both.
        /// HIGH_n and LOW_n are left for odd n.
        /// </summary>
        private static int InputSide(IInputChannelData input)
        {
            bool left = false;
            bool right = false;
            foreach (InputType t in input.InputTypes)
            {
                if (LeftInputs.Contains(t))
                {
                    left = true;
                }
                else if (RightInputs.Contains(t))
                {
                    right = true;
                }
                else if ((t >= InputType.HIGH_1 && t <= InputType.HIGH_18) || (t >= InputType.LOW_1 && t <= InputType.LOW_18))
                {
                    int n = t >= InputType.LOW_1 ? t - InputType.LOW_1 : t - InputType.HIGH_1;
                    left |= n % 2 == 0;
                    right |= n % 2 == 1;
                }
            }
            return left == right ? 0 : (left ? -1 : 1);
        }

        /// <summary>
        /// HPF and LPF frequencies of a band (README, "Address map"); false for no band.
        /// </summary>
        private static bool Crossover(Freq band, out uint hpf, out uint lpf)
        {
            hpf = FREQ_OPEN_LOW;
            lpf = FREQ_OPEN_HIGH;
            if (band == Freq.H)
            {
                hpf = XOVER_MID_HIGH;
            }
            else if (band == Freq.M)
            {
                hpf = XOVER_LOW_MID;
                lpf = XOVER_MID_HIGH;
            }
            else if (band == Freq.L)
            {
                hpf = XOVER_SUB;
                lpf = XOVER_LOW_MID;
            }
            else if (band == Freq.HM)
            {
                hpf = XOVER_LOW_MID;
            }
            else if (band == Freq.ML)
            {
                hpf = XOVER_SUB;
                lpf = XOVER_MID_HIGH;
            }
            else if (band == Freq.SUB)
            {
                lpf = XOVER_SUB;
            }
            else if (band != Freq.HML)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The output's mix column for its new role: a left role takes the left inputs, a right
        /// role the right ones, a centre or subwoofer role both sides at half; None and EMPTY clear
        /// it, Mix and types without a role leave it.
        /// </summary>
        public void SetChannelOutputTypeAffectMix(IDeviceData deviceData, uint channelNo, OutputType outputType)
        {
            if (outputType == OutputType.Mix)
            {
                return;
            }
            OutputTypeSelectVM role = Role(outputType);
            bool clear = outputType == OutputType.EMPTY || (role != null && role.Pos == Pos.None);
            if (role == null && !clear)
            {
                return;
            }
            IList<IInputChannelData> inputs = deviceData.DataDescription.InputChannelDatas;
            for (uint inch = 0; inch < deviceData.InCount && inch < inputs.Count; inch++)
            {
                uint index = inch * deviceData.OutCount + channelNo;
                uint gain = 0;
                if (!clear)
                {
                    int side = InputSide(inputs[(int)inch]);
                    if (role.Side == Side.FrontLeft)
                    {
                        gain = side < 0 ? ROUTE_GAIN : 0;
                    }
                    else if (role.Side == Side.FrontRight)
                    {
                        gain = side > 0 ? ROUTE_GAIN : 0;
                    }
                    else
                    {
                        gain = side != 0 ? ROUTE_GAIN_BOTH : 0;
                    }
                }
                deviceData.InoutChannelDatas[index].Gain = gain;
            }
        }

        /// <summary>
        /// The output's HPF and LPF frequencies for its role's band; the filters keep their type and
        /// slope. Roles without a band leave them.
        /// </summary>
        public void SetChannelOutputTypeAffectFilter(IDeviceData deviceData, uint channelNo, OutputType outputType)
        {
            OutputTypeSelectVM role = Role(outputType);
            uint hpf, lpf;
            if (role == null || !Crossover(role.Freq, out hpf, out lpf))
            {
                return;
            }
            IOutputChannelData ch = deviceData.OutputChannelDatas[channelNo];
            ch.Hpf.BatchSet(ch.Hpf.FilterType, hpf, ch.Hpf.FilterSloper);
            ch.Lpf.BatchSet(ch.Lpf.FilterType, lpf, ch.Lpf.FilterSloper);
        }
        #endregion

        #region Not used
        public ErrorEventArgs ParseReceiveData(Byte[] data, IDeviceData deviceData)
        {
            throw new NotImplementedException();
        }

        public IDataDTO ReadAllData(IAudioAttribute description, IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs SaveToScenario(IAudioDevice device)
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

        public ErrorEventArgs ReqBaseIncEQ(IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBatchMixGain(byte index, byte[] mixGain, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs WriteBatchThrough(bool[] ifThrough, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
        {
            throw new NotImplementedException();
        }

        public byte[] ManufactorSettingToBytes(IManufactureSetting data)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqBatchChannelData(IDataDTO dto, IAudioAttribute description, IAudioDevice device, bool notCheckDevice)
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

        public ErrorEventArgs UpgradeWriteInfo(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeSendBuffer(IAudioDevice device, byte[] data, int startIndex, int length)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs UpgradeGetResult(IAudioDevice device)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReqGainInValue(uint inputChannelNo, IAudioDevice device, bool notCheckDevice)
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

        public void GetSuccess()
        {
            throw new NotImplementedException();
        }

        public void GetFailed(Byte[] errorData)
        {
            throw new NotImplementedException();
        }

        public Boolean IgnoreFirstByte
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public int FactoryVersionPackageCount
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public int FactorySettingPackageCount
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public List<Byte[]> ReqFactorySettingHead()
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
        #endregion
    }
}
