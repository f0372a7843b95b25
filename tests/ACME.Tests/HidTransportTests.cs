/*
 * Tests the HID transport against an in-process DSP box, checking results in the box's memory and
 * in the frames it sends back. Each test builds a fresh box, opens a device on it, sends frames
 * built by Frame, and waits on the device's send queue before checking memory. Tests cover
 * closing, AllowCommunicate, broadcasts, the dummy device and scanning. Devices opened directly
 * skip the protocol check; only the scan test goes through a match rule.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ACME.Communicate;
using ACME.Device;
using ACME.Interface;
using DspStandIn;
using Xunit;

namespace ACME.Tests
{
    /// <summary>
    /// The HID transport (HIDDevice, HIDConnectPoint, HIDCommunicate) against the stand-in box,
    /// opened without the protocol check except by the scan, which asks the program's rule; frames
    /// as in README's "Wire format".
    /// </summary>
    public class HidTransportTests
    {
        /// <summary>
        /// Every test gets a new box, so its memory starts at zero and no state carries over
        /// between tests.
        /// </summary>
        private static DspBox NewBox()
        {
            return new DspBox(0x0102, 1, 3, "ACME", "DSP-1220", "2.1.0", "BT-5.0");
        }

        /// <summary>
        /// Passes no value for the last two constructor arguments and opens with false, so no
        /// protocol check runs before the test starts.
        /// </summary>
        private static HIDDevice Open(DspBox box)
        {
            var dev = new HIDDevice(new HIDConnectPoint(box), null, null);
            dev.Open(false);
            return dev;
        }

        /// <summary>
        /// Builds a 65-byte frame: byte 0 stays zero, bytes 1 and 2 hold the header, byte 3 the
        /// command, bytes 6 and 7 the address low byte first, and byte 8 the count. Words follow
        /// from byte 9, each low byte first. For example, Frame(0x01, 0x2010, 2, 0x1234, 2000)
        /// gives 10 20 02 at bytes 6 to 8, then 34 12 D0 07. More than 28 words would run past the
        /// array.
        /// </summary>
        private static byte[] Frame(byte cmd, ushort addr, byte count, params ushort[] words)
        {
            var f = new byte[65];
            f[1] = 0x55;
            f[2] = 0xAA;
            f[3] = cmd;
            f[6] = (byte)addr;
            f[7] = (byte)(addr >> 8);
            f[8] = count;
            for (int i = 0; i < words.Length; i++)
            {
                f[9 + 2 * i] = (byte)words[i];
                f[10 + 2 * i] = (byte)(words[i] >> 8);
            }
            return f;
        }

        /// <summary>
        /// Polls every 10 ms for up to about 2 s, then fails the test if queued frames are still
        /// unsent.
        /// </summary>
        private static void WaitQueue(HIDDevice dev)
        {
            for (int i = 0; i < 200 && !dev.IsQueueEmpty(); i++)
            {
                Thread.Sleep(10);
            }
            Assert.True(dev.IsQueueEmpty());
        }

        [Fact]
        public void Opened_box_is_connected_until_Close_ends_the_stream()
        {
            var box = NewBox();
            var dev = Open(box);
            Assert.True(dev.Connected);
            Assert.True(dev.ActualConnected);

            // After Close, queued writes, direct writes and reads are all dropped, so the box's
            // memory keeps its zero.
            dev.Close();
            Assert.False(dev.ActualConnected);
            Assert.True(dev.IsQueueEmpty());
            dev.WriteData(Frame(0x01, 0x2000, 1, 7));
            Assert.Null(dev.WriteAndRead(Frame(0x02, 0x2000, 1)));
            Assert.Equal(0, box.Memory[0x2000]);
        }

        [Fact]
        public void Written_frame_changes_the_box_memory_and_a_read_frame_brings_it_back()
        {
            var box = NewBox();
            var dev = Open(box);
            // Command 0x01 writes count words starting at the address, and 0x02 reads them back,
            // as these tests use them.
            dev.WriteData(Frame(0x01, 0x2010, 2, 0x1234, 2000));
            WaitQueue(dev);
            Assert.Equal(0x1234, box.Memory[0x2010]);
            Assert.Equal(2000, box.Memory[0x2011]);

            // a stale reply of the queued write is passed over: the reply taken is the read's
            var reply = dev.WriteAndRead(Frame(0x02, 0x2010, 2));
            // The read reply comes back in the same 65-byte layout, with the words from byte 9 low
            // byte first.
            Assert.Equal(65, reply.Length);
            Assert.Equal(0x02, reply[3]);
            Assert.Equal(0, reply[5]);
            Assert.Equal(0x1234, BitConverter.ToUInt16(reply, 9));
            Assert.Equal(2000, BitConverter.ToUInt16(reply, 11));
            dev.Close();
        }

        [Fact]
        public void Writes_while_AllowCommunicate_is_false_do_not_reach_the_box()
        {
            var box = NewBox();
            var dev = Open(box);
            // All three send paths are tried while sending is off: queued, unqueued, and
            // write-then-read.
            dev.AllowCommunicate = false;
            dev.WriteData(Frame(0x01, 0x1016, 1, 30));
            dev.WriteData(Frame(0x01, 0x1017, 1, 31), queue: false);
            Assert.Null(dev.WriteAndRead(Frame(0x01, 0x1018, 1, 32)));
            Assert.True(dev.IsQueueEmpty());
            // Gives any frame already handed on time to reach the box before its memory is
            // checked.
            Thread.Sleep(50);
            Assert.Equal(new ushort[] { 0, 0, 0 }, new[] { box.Memory[0x1016], box.Memory[0x1017], box.Memory[0x1018] });

            dev.AllowCommunicate = true;
            dev.WriteData(Frame(0x01, 0x1016, 1, 30));
            WaitQueue(dev);
            Assert.Equal(30, box.Memory[0x1016]);
            dev.Close();
        }

        [Fact]
        public void Broadcast_frames_go_to_BroadcastBuffer_unless_IgnoreNotify()
        {
            var box = NewBox();
            var dev = Open(box);
            // the box's frames come in order, so once a reply is back the broadcast before it is handled
            dev.IgnoreNotify = true;
            box.Broadcast(4118, 2);
            Assert.NotNull(dev.WriteAndRead(Frame(0x02, 4118, 1)));
            dev.IgnoreNotify = false;
            box.Broadcast(4120, 25);
            Assert.NotNull(dev.WriteAndRead(Frame(0x02, 4120, 1)));

            Assert.True(dev.BroadcastBuffer.TryDequeue(out byte[] frame));
            // read as MainWindowBase.ProcessBroadcast reads it
            Assert.Equal(4120, BitConverter.ToUInt16(frame, 6));
            Assert.Equal(25, frame[8]);
            Assert.Empty(dev.BroadcastBuffer);
            // a broadcast is no reply
            Assert.Null(dev.ReadData(false, 2));
            dev.Close();
        }

        [Fact]
        public void Dummy_device_stays_silent_with_its_queue_empty()
        {
            // A dummy device built on DummyAttribute reports itself unconnected and answers every
            // read with null.
            var dev = new HIDDevice(HIDConnectPoint.DummyAttribute, null, null) { IsDummy = true };
            dev.Open(true);
            dev.WriteData(Frame(0x01, 0x2000, 1, 1));
            Assert.False(dev.Connected);
            Assert.False(dev.ActualConnected);
            Assert.True(dev.IsQueueEmpty());
            Assert.Null(dev.WriteAndRead(Frame(0x02, 0x2000, 1)));
            Assert.Null(dev.ReadData());
            dev.Close();
        }

        [Fact]
        public void Scan_opens_the_box_the_program_rule_matches_and_its_point_knows_the_box_USB_path()
        {
            var rules = new List<IConnectPointMatchRule>() { new HIDMatchRuleForACME(new M1452Identity()) };
            // The list holds one box, so Scan has exactly one candidate for the rule to match.
            var comm = new HIDCommunicate(rules) { Devices = new DspDeviceList(NewBox()) };
            comm.Init();
            var dev = comm.Scan();
            Assert.True(dev.ActualConnected);
            Assert.Same(comm, dev.IODevice);
            Assert.True(dev.ConnectPoint.IsEqual(@"\\?\USB#VID_13AA&PID_1220#DSP0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}"));
            // This path differs only in the serial segment, so IsEqual compares the whole path,
            // not just the vendor and product part.
            Assert.False(dev.ConnectPoint.IsEqual(@"\\?\USB#VID_13AA&PID_1220#DSP0002#{a5dcbf10-6530-11d2-901f-00c04fb951ed}"));
            dev.Close();

            // With no boxes to open, Scan returns null.
            Assert.Null(new HIDCommunicate(rules) { Devices = new DspDeviceList() }.Scan());
        }
    }
}
