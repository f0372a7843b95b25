// Stand-in for the DSP box: the HidStream of one open connection to it. A written report is
// answered by the box at once; the answer, and any broadcast, waits here until it is read.
using System;
using System.Collections.Concurrent;
using System.Threading;
using HidSharp;

namespace DspStandIn
{
    public class DspStream : HidStream
    {
        private readonly DspBox box;
        private readonly BlockingCollection<byte[]> input = new BlockingCollection<byte[]>();

        internal DspStream(DspBox box) : base(box)
        {
            this.box = box;
            ReadTimeout = 3000;
            WriteTimeout = 3000;
        }

        public override int ReadTimeout { get; set; }
        public override int WriteTimeout { get; set; }

        internal void Deliver(byte[] report)
        {
            try
            {
                input.Add(report);
            }
            catch (InvalidOperationException)
            {
                // closed meanwhile: the report is lost, as on a real unplug
            }
        }

        /// <summary>
        /// Gives the next input report, report id first; TimeoutException when none comes in time.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            byte[] report;
            if (input.TryTake(out report, ReadTimeout))
            {
                int n = Math.Min(count, report.Length);
                Array.Copy(report, 0, buffer, offset, n);
                return n;
            }
            if (input.IsCompleted)
            {
                throw new ObjectDisposedException(nameof(DspStream));
            }
            throw new TimeoutException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (input.IsAddingCompleted)
            {
                throw new ObjectDisposedException(nameof(DspStream));
            }
            byte[] report = new byte[count];
            Array.Copy(buffer, offset, report, 0, count);
            byte[] reply = box.Answer(report);
            if (reply != null)
            {
                Deliver(reply);
            }
        }

        public override void GetFeature(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void SetFeature(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            box.Detach(this);
            input.CompleteAdding();
            base.Dispose(disposing);
        }
    }
}
