using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using HidSharp;
using ACME.Base;
using ACME.Interface;
using ErrorEventArgs = ACME.Base.ErrorEventArgs;

namespace ACME.Communicate
{
    /// <summary>
    /// The box over its HID stream (README, "Wire format"). A frame is a whole report, report id at
    /// byte 0. Written frames go through a queue that one thread sends; one thread reads, putting
    /// broadcast frames into BroadcastBuffer and every other frame into the replies. The transport
    /// numbers every frame it sends in byte 4, and WriteAndRead takes the reply with that number.
    /// The dummy device (demo mode) has no stream: it never talks and never throws.
    /// </summary>
    public class HIDDevice : IAudioDevice
    {
        private const byte CMD_BROADCAST = 0x80;
        /// <summary>
        /// Each read try waits this long (ms) for a reply.
        /// </summary>
        private const int READ_INTERVAL = 10;

        /// <summary>
        /// One open stream with its queues; Close drops it whole.
        /// </summary>
        private class Link
        {
            public HidStream Stream;
            public BlockingCollection<byte[]> Outgoing = new BlockingCollection<byte[]>();
            public BlockingCollection<byte[]> Replies = new BlockingCollection<byte[]>();
            public int Pending;
            public byte Sequence;
        }

        private Link link;

        public HIDDevice(HIDConnectPoint point, IAudioAttribute description, IDeviceSDK sdk)
        {
            ConnectPoint = point;
            DeviceDescription = description;
            DeviceSDK = sdk;
        }

        /// <summary>
        /// Frames the box sent by itself (head-unit changes), whole reports; dropped while
        /// IgnoreNotify is set.
        /// </summary>
        public ConcurrentQueue<byte[]> BroadcastBuffer { get; } = new ConcurrentQueue<byte[]>();

        #region IAudioDevice
        public IConnectManager IODevice { get; set; }
        public IConnectPointAttribute ConnectPoint { get; set; }
        public IAudioAttribute DeviceDescription { get; set; }
        public IDeviceSDK DeviceSDK { get; set; }
        public string DisplayModel { get; set; }
        public bool IsDummy { get; set; }
        public bool IsMock { get; set; }
        public bool Connected { get; set; }
        public bool ActualConnected
        {
            get { return !IsDummy && link != null && Connected; }
        }
        /// <summary>
        /// While false, frames written are dropped.
        /// </summary>
        public bool AllowCommunicate { get; set; } = true;
        public bool AllowRead { get; set; } = true;
        public bool AllowWrite { get; set; } = true;
        public bool IgnoreNotify { get; set; }

        public event EventHandler<ConnectionStateChangedArg> OnConnectionStateChanged;
        public event EventHandler<OnErrorArg> OnError;
        public event EventHandler<OnInfoArg> OnInfo;

        /// <summary>
        /// Opens the stream. With valid set, the SDK then reads the box's identity into the
        /// description (ReqFactoryVersion), and Connected tells whether it could; otherwise
        /// Connected tells whether the stream opened. A device left unconnected is closed.
        /// </summary>
        public void Open(bool valid, IAudioAttribute description = null)
        {
            if (description != null)
            {
                DeviceDescription = description;
            }
            Close();
            HidDevice hid = (ConnectPoint as HIDConnectPoint)?.Device;
            if (IsDummy || hid == null)
            {
                return;
            }
            try
            {
                Link l = new Link() { Stream = hid.Open() };
                l.Stream.ReadTimeout = 500;
                link = l;
                new Thread(() => ReadLoop(l)) { IsBackground = true, Name = "HID read" }.Start();
                new Thread(() => WriteLoop(l)) { IsBackground = true, Name = "HID write" }.Start();
                bool ok = true;
                if (valid)
                {
                    ErrorEventArgs r = DeviceSDK.ReqFactoryVersion(DeviceDescription, this, true);
                    ok = r != null && r.Reason == FailReason.SUCCESS;
                }
                Connected = ok;
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, new OnErrorArg(e.Message, -1));
            }
            if (!Connected)
            {
                Close();
            }
        }

        public void Close()
        {
            Link l = Interlocked.Exchange(ref link, null);
            Connected = false;
            if (l != null)
            {
                l.Outgoing.CompleteAdding();
                l.Replies.CompleteAdding();
                l.Stream.Dispose();
            }
        }

        /// <summary>
        /// Buf[0] is the report id and bufferLength bytes follow it; the report is padded with
        /// zeros to the output report length.
        /// </summary>
        public void WriteData(byte[] Buf, byte bufferLength = 64, bool queue = true)
        {
            Link l = link;
            if (l == null || !AllowCommunicate)
            {
                return;
            }
            byte[] report = ToReport(Buf, bufferLength);
            if (!queue)
            {
                Send(l, report);
                return;
            }
            Interlocked.Increment(ref l.Pending);
            try
            {
                l.Outgoing.Add(report);
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref l.Pending);
            }
        }

        /// <summary>
        /// Sends the frame once the queue has gone out and gives its reply (report id first, then
        /// readLength bytes), or null when none came within tryTimes tries.
        /// </summary>
        public byte[] WriteAndRead(byte[] Buf, byte bufferLength = 64, bool syncRead = false, int tryTimes = 10, byte readLength = 64)
        {
            Link l = link;
            if (l == null || !AllowCommunicate)
            {
                return null;
            }
            while (l.Pending > 0 && link == l)
            {
                Thread.Sleep(1);
            }
            byte[] reply;
            while (l.Replies.TryTake(out reply))
            {
                // replies nobody read
            }
            int seq = Send(l, ToReport(Buf, bufferLength));
            DateTime end = DateTime.UtcNow.AddMilliseconds(tryTimes * READ_INTERVAL);
            while (seq >= 0 && Take(l, end, out reply))
            {
                if (reply[4] == seq)
                {
                    return Cut(reply, readLength);
                }
            }
            return null;
        }

        /// <summary>
        /// The next reply, or null when none came within tryTimes tries. Replies always come
        /// through the reading thread, so syncRead changes nothing.
        /// </summary>
        public byte[] ReadData(bool syncRead = false, int tryTimes = 10, byte readLength = 64)
        {
            Link l = link;
            byte[] reply;
            if (l == null || !Take(l, DateTime.UtcNow.AddMilliseconds(tryTimes * READ_INTERVAL), out reply))
            {
                return null;
            }
            return Cut(reply, readLength);
        }

        public byte[] ReadMultiPackData(bool syncRead = false, int tryTimes = 10, byte packCount = 1, bool ignoreFirstByte = true)
        {
            throw new NotImplementedException();
        }

        public byte[] ReadMultiPackData(FileStream rs, bool syncRead = false, int tryTimes = 10, byte packCount = 1, bool ignoreFirstByte = true)
        {
            throw new NotImplementedException();
        }

        public void WriteMultiPackData(byte[] Buf, bool queue = true)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True when every queued frame has gone out; always for a closed or dummy device.
        /// </summary>
        public bool IsQueueEmpty()
        {
            Link l = link;
            return l == null || Volatile.Read(ref l.Pending) == 0;
        }
        #endregion

        private static int ReportLength(int length)
        {
            return length > 0 ? length : 65;
        }

        private byte[] ToReport(byte[] buf, byte bufferLength)
        {
            byte[] report = new byte[ReportLength(ConnectPoint?.OutputReportByteLength ?? 0)];
            Array.Copy(buf, report, Math.Min(Math.Min(buf.Length, bufferLength + 1), report.Length));
            return report;
        }

        private static byte[] Cut(byte[] reply, byte readLength)
        {
            byte[] r = new byte[Math.Min(reply.Length, readLength + 1)];
            Array.Copy(reply, r, r.Length);
            return r;
        }

        /// <summary>
        /// Numbers the frame and writes it; gives the number, or -1 when the stream failed.
        /// </summary>
        private int Send(Link l, byte[] report)
        {
            lock (l)
            {
                report[4] = ++l.Sequence;
                try
                {
                    l.Stream.Write(report, 0, report.Length);
                    return report[4];
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is TimeoutException)
                {
                    OnError?.Invoke(this, new OnErrorArg(e.Message, -1));
                    return -1;
                }
            }
        }

        private static bool Take(Link l, DateTime end, out byte[] reply)
        {
            reply = null;
            int wait = (int)(end - DateTime.UtcNow).TotalMilliseconds;
            return wait > 0 && l.Replies.TryTake(out reply, wait);
        }

        private void WriteLoop(Link l)
        {
            foreach (byte[] report in l.Outgoing.GetConsumingEnumerable())
            {
                if (link == l)
                {
                    Send(l, report);
                }
                Interlocked.Decrement(ref l.Pending);
            }
        }

        private void ReadLoop(Link l)
        {
            byte[] buf = new byte[ReportLength(ConnectPoint?.InputReportByteLength ?? 0)];
            while (link == l)
            {
                int n;
                try
                {
                    n = l.Stream.Read(buf, 0, buf.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    // closed, or the box is gone
                    if (link == l)
                    {
                        Close();
                    }
                    return;
                }
                if (n < 9)
                {
                    continue;
                }
                byte[] frame = new byte[n];
                Array.Copy(buf, frame, n);
                if (frame[3] == CMD_BROADCAST)
                {
                    if (!IgnoreNotify)
                    {
                        BroadcastBuffer.Enqueue(frame);
                    }
                }
                else
                {
                    try
                    {
                        l.Replies.Add(frame);
                    }
                    catch (InvalidOperationException)
                    {
                        return;
                    }
                }
            }
        }
    }
}
