/*
 * Holds a crossover filter's type, corner frequency and slope for an output channel, and keeps
 * AllowSlopers, the slope choices offered, in step with the type. Changing FilterType into one of
 * four types removes SLOPERML from AllowSlopers and resets the slope to SLOPER0 if it is no longer
 * listed. Leaving that group puts SLOPERML back. BatchSet applies type, frequency and slope in
 * that order, and LpfFilterData and HpfFilterData reuse all of this unchanged.
 */
using ACME.Base;
using ACME.Interface;
using ACME.ViewModel;
using System.Collections.ObjectModel;

namespace ACME.Data
{
    public class FilterData : BaseViewModel, IFilterData
    {
        private const uint freqMin = 20;
        private const uint freqMax = 20000;

        private uint channelNo;
        public uint ChannelNo
        {
            get { return channelNo; }
            set
            {
                if (channelNo != value)
                {
                    channelNo = value;
                    Notify(nameof(ChannelNo));
                }
            }
        }

        private IOutputChannelData channel;
        public IOutputChannelData Channel
        {
            get { return channel; }
            set
            {
                if (!object.Equals(channel, value))
                {
                    channel = value;
                    Notify(nameof(Channel));
                }
            }
        }

        private FilterType filterType;
        public FilterType FilterType
        {
            get { return filterType; }
            set
            {
                if (filterType != value)
                {
                    var old = filterType;
                    filterType = value;
                    Notify(nameof(FilterType));

                    if (filterType == FilterType.BUTTERWORTH || filterType == FilterType.LEGRENZ || filterType == FilterType.BESSEL || filterType == FilterType.LINKWITZTRANS)
                    {
                        // A move between two types of the group calls Remove again, which does
                        // nothing when SLOPERML is already absent.
                        AllowSlopers.Remove(FilterSloperValue.SLOPERML);
                        if (!AllowSlopers.Contains(this.sloper)) { this.FilterSloper = FilterSloperValue.SLOPER0; }
                    }
                    else if (old == FilterType.BUTTERWORTH || old == FilterType.LEGRENZ || old == FilterType.BESSEL || old == FilterType.LINKWITZTRANS)
                    {
                        // Index 1 restores SLOPERML to its starting place right after SLOPER0.
                        // This runs only when leaving the group, so a move between two types
                        // outside it changes nothing.
                        AllowSlopers.Insert(1, FilterSloperValue.SLOPERML);
                    }
                }
            }
        }

        private uint frequency = 20;
        public uint Frequency
        {
            get { return frequency; }
            set
            {
                // The outer test skips clamping for an unchanged value; the inner test catches a
                // value that clamps to the current one, e.g. 25000 when 20000 is already stored.
                if (frequency != value)
                {
                    if (value > freqMax)
                    {
                        value = freqMax;
                    }
                    else if (value < freqMin)
                    {
                        value = freqMin;
                    }

                    if (frequency != value)
                    {
                        frequency = value;
                        Notify(nameof(Frequency));
                    }
                }
            }
        }

        private FilterSloperValue sloper;
        /// <summary>
        /// Accepts any value; the setter does not check it against AllowSlopers.
        /// </summary>
        public FilterSloperValue FilterSloper
        {
            get { return sloper; }
            set
            {
                if (sloper != value)
                {
                    sloper = value;
                    Notify(nameof(FilterSloper));
                }
            }
        }

        /// <summary>
        /// 通过BatchSet设置多个参数时对其为true
        /// </summary>
        public bool InBatchMode { get; set; }

        /// <summary>
        /// Starts with every slope listed, with SLOPERML at index 1.
        /// </summary>
        public ObservableCollection<FilterSloperValue> AllowSlopers { get; } = new ObservableCollection<FilterSloperValue>() { FilterSloperValue.SLOPER0, FilterSloperValue.SLOPERML, FilterSloperValue.SLOPER1, FilterSloperValue.SLOPER2, FilterSloperValue.SLOPER3, FilterSloperValue.SLOPER4, FilterSloperValue.SLOPER5, FilterSloperValue.SLOPER6, FilterSloperValue.SLOPER7 };

        public void BatchSet(FilterType t, uint frq, FilterSloperValue s)
        {
            this.InBatchMode = true;
            try
            {
                // Type goes first so its slope adjustment runs before s, which is then stored as
                // given.
                this.FilterType = t;
                this.Frequency = frq;
                this.FilterSloper = s;
            }
            finally
            {
                this.InBatchMode = false;
            }
            this.Notify("Batch");
        }
    }

    /// <summary>
    /// Adds no members; LPF and HPF data differ from FilterData only by their type.
    /// </summary>
    public class LpfFilterData : FilterData
    {
        public LpfFilterData()
        {
        }
    }

    public class HpfFilterData : FilterData
    {
        public HpfFilterData()
        {
        }
    }
}
