/*
 * Holds one gain and mute pair tied to an input channel number, an output channel number or both;
 * a null number leaves that side out. Each setter calls Notify only on an actual change, and both
 * constructors assign through the setters.
 */
using ACME.Interface;
using ACME.ViewModel;

namespace ACME.Data
{
    public class GainSetting : BaseViewModel, IGainSetting
    {
        /// <summary>
        /// 输入通道编号，null表示不考虑输入通道
        /// </summary>
        private uint? inputChannelNo;
        public uint? InputChannelNo
        {
            get { return inputChannelNo; }
            set
            {
                if (inputChannelNo != value)
                {
                    inputChannelNo = value;

                    this.Notify(nameof(InputChannelNo));
                }
            }
        }

        /// <summary>
        /// 输出通道编号，null表示不考虑输出通道
        /// </summary>
        private uint? outputChannelNo;
        public uint? OutputChannelNo
        {
            get { return outputChannelNo; }
            set
            {
                if (outputChannelNo != value)
                {
                    outputChannelNo = value;
                    this.Notify(nameof(OutputChannelNo));
                }
            }
        }


        private OutputChannelData channel;
        public OutputChannelData Channel
        {
            get { return channel; }
            set
            {
                // object.Equals handles null on either side, so clearing an already null channel
                // raises nothing.
                if (!object.Equals(channel, value))
                {
                    channel = value;
                    this.Notify(nameof(Channel));
                }
            }
        }

        /// <summary>
        /// Starting gain kept when the two-argument constructor is used.
        /// </summary>
        private uint gain = 2000;

        public uint Gain
        {
            get { return gain; }
            set
            {
                if (gain != value)
                {
                    gain = value;
                    this.Notify(nameof(Gain));
                }
            }
        }

        private bool mute = false;

        public bool Mute
        {
            get { return mute; }
            set
            {
                if (mute != value)
                {
                    mute = value;
                    this.Notify(nameof(Mute));
                }
            }
        }

        /// <summary>
        /// Leaves Gain at 2000 and Mute false.
        /// </summary>
        public GainSetting(uint? iNo, uint? oNo)
        {
            this.InputChannelNo = iNo;
            this.OutputChannelNo = oNo;
        }

        /// <summary>
        /// Passing 2000 or false here raises no notification, because those are already the stored
        /// values.
        /// </summary>
        public GainSetting(uint? iNo, uint? oNo, uint g, bool m)
        {
            this.InputChannelNo = iNo;
            this.OutputChannelNo = oNo;
            this.Gain = g;
            this.Mute = m;
        }
    }
}
