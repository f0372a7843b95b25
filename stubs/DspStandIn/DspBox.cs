// Stand-in for the DSP box (USB HID, VID 0x13AA, PID 0x1220, 65-byte reports). It is not the real
// box: it holds a memory of 16-bit words and a flash, and answers the frames of README's
// "Wire format" section, which it decodes itself. Its identity is what its creator gives it.
using System;
using System.Collections.Generic;
using System.Text;
using HidSharp;

namespace DspStandIn
{
    /// <summary>
    /// The box as a HidSharp HidDevice. Open() gives a DspStream; every frame written to a stream is
    /// answered on that stream, and Broadcast sends a frame to every open stream.
    /// </summary>
    public class DspBox : HidDevice
    {
        public const int ReportLength = 65;
        public const int MaxWords = 28;
        public const int MaxFlashBytes = 52;
        public const ushort SettingsPage = 0x1000;
        public const ushort CurrentSceneWord = 0x1005;
        public const ushort ManufactureStart = 4194;
        public const int ManufactureWords = 106;
        public const ushort WorkingScene = 0x2000;
        public const int SceneWords = 3212;
        public const int DefaultScene = 7;
        public const int AttributePage = 0x4004;

        /// <summary>
        /// Word memory, word address = index.
        /// </summary>
        public readonly ushort[] Memory = new ushort[0x10000];
        public readonly byte[] Flash = new byte[0x80000];

        public ushort CustomerId { get; }
        public byte ProtocolMajor { get; }
        public byte ProtocolMinor { get; }
        public string CustomerPrefix { get; }
        public string Model { get; }
        public string MCUVersion { get; }
        public string BTVersion { get; }
        public string SerialNumber { get; }
        public bool UpdateMode { get; private set; }

        private readonly List<DspStream> streams = new List<DspStream>();

        public DspBox(ushort customerId, byte protocolMajor, byte protocolMinor, string customerPrefix, string model,
            string mcuVersion, string btVersion, string serialNumber = "DSP0001")
        {
            CustomerId = customerId;
            ProtocolMajor = protocolMajor;
            ProtocolMinor = protocolMinor;
            CustomerPrefix = customerPrefix;
            Model = model;
            MCUVersion = mcuVersion;
            BTVersion = btVersion;
            SerialNumber = serialNumber;
            for (int i = 0; i < Flash.Length; i++)
            {
                Flash[i] = 0xFF;
            }
        }

        public static ushort SceneAddress(int n)
        {
            return (ushort)(WorkingScene + n * 0x1000);
        }

        /// <summary>
        /// A change made on the head unit: the register takes the value and every open stream gets
        /// a broadcast frame.
        /// </summary>
        public void Broadcast(ushort register, byte value)
        {
            byte[] frame = new byte[ReportLength];
            frame[1] = Frame.Sync1;
            frame[2] = Frame.Sync2;
            frame[3] = Frame.Broadcast;
            frame[6] = (byte)register;
            frame[7] = (byte)(register >> 8);
            frame[8] = value;
            lock (this)
            {
                Memory[register] = value;
                foreach (DspStream s in streams)
                {
                    s.Deliver(frame);
                }
            }
        }

        /// <summary>
        /// Runs one request frame and gives the reply, or null for a frame without the fixed header.
        /// </summary>
        internal byte[] Answer(byte[] request)
        {
            if (request.Length < 9 || request[1] != Frame.Sync1 || request[2] != Frame.Sync2)
            {
                return null;
            }
            byte[] reply = new byte[ReportLength];
            Array.Copy(request, reply, 9);
            lock (this)
            {
                reply[5] = Run(request, reply);
            }
            return reply;
        }

        private byte Run(byte[] q, byte[] r)
        {
            int addr = q[6] | (q[7] << 8);
            int count = q[8];
            switch (q[3])
            {
                case Frame.WriteWords:
                case Frame.ReadWords:
                    if (count > MaxWords)
                        return Frame.BadLength;
                    if (addr + count > Memory.Length)
                        return Frame.OutOfIndex;
                    for (int i = 0; i < count; i++)
                    {
                        if (q[3] == Frame.WriteWords)
                        {
                            Memory[addr + i] = (ushort)(q[9 + 2 * i] | (q[10 + 2 * i] << 8));
                        }
                        else
                        {
                            r[9 + 2 * i] = (byte)Memory[addr + i];
                            r[10 + 2 * i] = (byte)(Memory[addr + i] >> 8);
                        }
                    }
                    return Frame.Ok;
                case Frame.SaveScene:
                case Frame.LoadScene:
                    if (count < 1 || count > DefaultScene)
                        return Frame.BadParam;
                    if (q[3] == Frame.SaveScene)
                        Array.Copy(Memory, WorkingScene, Memory, SceneAddress(count), SceneWords);
                    else
                        Array.Copy(Memory, SceneAddress(count), Memory, WorkingScene, SceneWords);
                    if (count != DefaultScene)
                        Memory[CurrentSceneWord] = (ushort)count;
                    return Frame.Ok;
                case Frame.FactoryReset:
                    ushort[] manufacture = new ushort[ManufactureWords];
                    Array.Copy(Memory, ManufactureStart, manufacture, 0, ManufactureWords);
                    Array.Clear(Memory, SettingsPage, 0x1000);
                    Array.Copy(manufacture, 0, Memory, ManufactureStart, ManufactureWords);
                    for (int n = 0; n < DefaultScene; n++)
                    {
                        Array.Copy(Memory, SceneAddress(DefaultScene), Memory, SceneAddress(n), SceneWords);
                    }
                    Memory[CurrentSceneWord] = 1;
                    return Frame.Ok;
                case Frame.UpdateMode:
                    UpdateMode = true;
                    return Frame.Ok;
                case Frame.ReadIdentity:
                    r[9] = (byte)CustomerId;
                    r[10] = (byte)(CustomerId >> 8);
                    r[11] = ProtocolMajor;
                    r[12] = ProtocolMinor;
                    r[13] = (byte)(UpdateMode ? 1 : 0);
                    PutText(r, 14, 8, CustomerPrefix);
                    PutText(r, 22, 14, Model);
                    PutText(r, 36, 14, MCUVersion);
                    PutText(r, 50, 14, BTVersion);
                    return Frame.Ok;
            }
            return RunUpgrade(q, r, count);
        }

        /// <summary>
        /// The boot loader's commands: only in update mode. Flash addresses are byte addresses.
        /// </summary>
        private byte RunUpgrade(byte[] q, byte[] r, int count)
        {
            if (q[3] < Frame.UpgradeBegin || q[3] > Frame.UpgradeReboot)
                return Frame.WrongFunction;
            if (!UpdateMode)
                return Frame.NotSupport;
            long start = BitConverter.ToUInt32(q, 9);
            switch (q[3])
            {
                case Frame.UpgradeErase:
                    long length = BitConverter.ToUInt32(q, 13);
                    if (start + length > Flash.Length)
                        return Frame.OutOfIndex;
                    for (long i = start; i < start + length; i++)
                    {
                        Flash[i] = 0xFF;
                    }
                    break;
                case Frame.UpgradeWrite:
                case Frame.UpgradeRead:
                    if (count > MaxFlashBytes)
                        return Frame.BadLength;
                    if (start + count > Flash.Length)
                        return Frame.OutOfIndex;
                    Array.Copy(q, 9, r, 9, 4);
                    for (int i = 0; i < count; i++)
                    {
                        // Programming flash only clears bits: a byte must be erased before it is written.
                        if (q[3] == Frame.UpgradeWrite)
                            Flash[start + i] &= q[13 + i];
                        else
                            r[13 + i] = Flash[start + i];
                    }
                    break;
                case Frame.UpgradeFinish:
                    uint sum = 0;
                    for (int i = 0; i < 0x1C; i++)
                    {
                        sum += Flash[AttributePage + i];
                    }
                    if (sum != (uint)start)
                        return Frame.BadCrc;
                    break;
                case Frame.UpgradeReboot:
                    UpdateMode = false;
                    break;
            }
            return Frame.Ok;
        }

        private static void PutText(byte[] r, int at, int size, string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text ?? "");
            Array.Copy(b, 0, r, at, Math.Min(b.Length, size));
        }

        internal void Detach(DspStream s)
        {
            lock (this)
            {
                streams.Remove(s);
            }
        }

        #region HidDevice
        /// <summary>
        /// Unlike HidSharp's own devices, this opens no operating-system handle: it ignores
        /// openConfig and returns an in-memory DspStream. The stream is added to the box's list so
        /// that Broadcast reaches it until Dispose detaches it.
        /// </summary>
        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig)
        {
            DspStream s = new DspStream(this);
            lock (this)
            {
                streams.Add(s);
            }
            return s;
        }

        public override string DevicePath
        {
            // This path is made up and no device in the operating system has it, unlike the paths
            // a HidSharp scan gives. Nothing opens it, because OpenDeviceDirectly never reads it.
            get { return @"\\?\dsp-stand-in#vid_13aa&pid_1220#" + SerialNumber; }
        }

        public override int VendorID
        {
            get { return 0x13AA; }
        }

        public override int ProductID
        {
            get { return 0x1220; }
        }

        public override int ReleaseNumberBcd
        {
            get { return 0x0100; }
        }

        public override string GetFileSystemName()
        {
            return DevicePath;
        }

        public override string GetFriendlyName()
        {
            return "DSP stand-in " + Model;
        }

        public override string GetManufacturer(GetStringFlags flags)
        {
            return CustomerPrefix;
        }

        public override string GetProductName(GetStringFlags flags)
        {
            return Model;
        }

        public override string GetSerialNumber(GetStringFlags flags)
        {
            return SerialNumber;
        }

        public override int GetMaxInputReportLength()
        {
            return ReportLength;
        }

        public override int GetMaxOutputReportLength()
        {
            return ReportLength;
        }

        public override int GetMaxFeatureReportLength()
        {
            return 0;
        }
        #endregion
    }
}
