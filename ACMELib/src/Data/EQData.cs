/*
 * Holds one equalizer band for a channel: a Q value, a centre frequency and a signed gain, each
 * clamped to a fixed range in its setter, plus default and backup copies. Setters call Notify only
 * when the stored value changes. Frequency and Gain also report IfDefaultValue when it flips,
 * except while BatchSet has InBatchMode on; BatchSet then sends one IfDefaultValue and one "Batch"
 * notification at the end. SetDefault and Restore work as a pair around GainBak: one zeroes the
 * gain, the other brings it back.
 */
using ACME.Interface;
using ACME.ViewModel;

namespace ACME.Data
{
    public class EQData : BaseViewModel, ACME.Interface.IEQData
    {
        /// <summary>
        /// Fields are written directly, so the constructor arguments skip the Frequency and QValue
        /// clamps and raise no notifications. Backup then records the starting gain of 0 in
        /// GainBak.
        /// </summary>
        public EQData(uint channelNo, uint seq, uint frq, uint defaultQ)
        {
            ChannelNo = channelNo;
            No = seq;
            this.frequency = frq;
            this.qValue = this.defaultQ = defaultQ;
            this.gain = 0;

            this.DefaultFrequency = frq;

            this.Backup();
        }

        /// <summary>
        /// 对应的输出通道
        /// </summary>
        public ACME.Interface.IOutputChannelData Channel { get; set; }
        private uint channelNo;
        public uint ChannelNo
        {
            get { return channelNo; }
            set
            {
                if (channelNo != value)
                {
                    channelNo = value;
                    this.Notify("ChannelNo");
                }
            }
        }

        /// <summary>
        /// Lower bound used by the QValue setter; its upper bound of 1500 is fixed in that setter.
        /// </summary>
        public uint MinQ { get; set; } = 27;

        private uint no;
        public uint No
        {
            get { return no; }
            set { no = value; }
        }
        /// <summary>
        /// One-based label for the zero-based No, e.g. No 0 shows as "1".
        /// </summary>
        public string DisplayNo
        {
            get { return (No + 1).ToString(); }
        }


        private uint defaultFrequency;
        public uint DefaultFrequency
        {
            get { return defaultFrequency; }
            set { defaultFrequency = value; }
        }

        private uint defaultQ;
        public uint DefaultQ
        {
            get { return defaultQ; }
            set
            {
                if (defaultQ != value)
                {
                    defaultQ = value;
                    this.Notify("DefaultQ");
                    this.Notify("IfDefaultValue");
                }
            }
        }

        private uint qValue;
        public uint QValue
        {
            get { return qValue; }
            set
            {
                // Clamps into MinQ..1500 before comparing, e.g. 10 becomes 27 and 2000 becomes
                // 1500; a clamped value equal to the current one raises nothing.
                if (value < this.MinQ)
                {
                    value = this.MinQ;
                }
                else if (value > 1500)
                {
                    value = 1500;
                }

                if (qValue != value)
                {
                    qValue = value;
                    this.Notify("QValue");
                }
            }
        }

        private uint frequency;
        public uint Frequency
        {
            get { return frequency; }
            set
            {
                // Clamps into 20..20000, e.g. 5 is stored as 20 and 25000 as 20000.
                if (value < 20)
                {
                    value = 20;
                }
                else if (value > 20000)
                {
                    value = 20000;
                }

                if (frequency != value)
                {
                    bool old_val = this.IfDefaultValue;

                    frequency = value;
                    this.Notify("Frequency");

                    if (!this.InBatchMode && old_val != this.IfDefaultValue)
                    {
                        this.Notify("IfDefaultValue");
                    }
                }
            }
        }


        private int gain;
        public int Gain
        {
            get
            {
                return gain;
            }
            set
            {
                // Clamps into -120..120, e.g. 150 is stored as 120 and -200 as -120.
                if (value < -120)
                {
                    value = -120;
                }
                else if (value > 120)
                {
                    value = 120;
                }

                if (gain != value)
                {
                    // Read before the write so the setter can tell whether IfDefaultValue flipped,
                    // e.g. gain going from 0 to 5; in batch mode that notification is left to
                    // BatchSet.
                    bool old_val = this.IfDefaultValue;

                    gain = value;
                    this.Notify("Gain");

                    if (!this.InBatchMode && old_val != this.IfDefaultValue)
                    {
                        this.Notify("IfDefaultValue");
                    }
                }
            }
        }

        /// <summary>
        /// 通过BatchSet设置多个参数时对其为true
        /// </summary>
        public bool InBatchMode { get; set; }

        /// <summary>
        /// Applies all three values through their clamping setters in the order Q, frequency, gain.
        /// </summary>
        public void BatchSet(uint q, uint frq, int g)
        {
            this.InBatchMode = true;

            bool old_val = this.IfDefaultValue;
            try
            {
                this.QValue = q;
                this.Frequency = frq;
                this.Gain = g;
            }
            finally
            {
                // Cleared in finally so a throwing setter cannot leave InBatchMode on; the
                // exception still propagates and the closing notifications below are not sent.
                this.InBatchMode = false;
            }

            this.Notify("Batch");

            if (old_val != this.IfDefaultValue)
            {
                this.Notify("IfDefaultValue");
            }
        }

        public bool IfDefaultValue
        {
            // Depends only on gain, so gain 0 counts as default whatever the Q or frequency.
            get { return this.gain == 0; }
        }

        /// <summary>
        /// Saves the current gain before zeroing it so Restore can return it, e.g. gain 6 gives
        /// GainBak 6 and Gain 0. With gain already 0 nothing happens and the earlier backup is
        /// kept.
        /// </summary>
        public void SetDefault()
        {
            if (!this.IfDefaultValue)
            {
                this.Backup();
                this.Gain = 0;
            }
        }


        /// <summary>
        /// Backup stores only the gain, so these two are not written by this class's methods.
        /// </summary>
        public uint QValueBak { get; set; }
        public uint FrequencyBak { get; set; }

        private int gainBak;
        public int GainBak
        {
            get
            {
                return gainBak;
            }
            set
            {
                if (gainBak != value)
                {
                    gainBak = value;
                    this.Notify("GainBak");
                }
            }
        }
        public void Backup()
        {
            this.GainBak = this.gain;
        }

        /// <summary>
        /// Acts only while gain is 0, so a gain changed since SetDefault is kept; e.g. after
        /// SetDefault from 6, Restore sets Gain back to 6.
        /// </summary>
        public void Restore()
        {
            if (this.IfDefaultValue)
            {
                this.Gain = this.GainBak;
            }
        }

        public void SetAllDefault()
        {
            // Uses the defaults from the constructor and leaves GainBak untouched, so a later
            // Restore returns the last backed-up gain.
            BatchSet(this.defaultQ, this.defaultFrequency, 0);
        }

        private bool disable;
        public bool Disable
        {
            get { return disable; }
            set
            {
                if (disable != value)
                {
                    disable = value;
                    this.Notify("Disable");
                }
            }
        }

        private bool currentActive;
        public bool CurrentActive
        {
            get { return currentActive; }
            // Unlike the other setters, this one notifies on every assignment, even when the value
            // is unchanged.
            set
            {
                this.currentActive = value;
                this.Notify("CurrentActive");
            }
        }
    }
}
