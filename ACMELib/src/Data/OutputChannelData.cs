using ACME.Base;
using ACME.Interface;
using System;
using System.Collections.Generic;
using ACME.ViewModel;
using System.Windows.Media;
using System.Linq;

namespace ACME.Data
{
    /// <summary>
    /// 公共输出通道对象。
    /// </summary>
    [Serializable]
    public class OutputChannelData : ViewModel.BaseViewModel, IOutputChannelData
    {
        /// <summary>
        /// Gets or sets the index of this output channel. Zero-base.
        /// </summary>
        public UInt32 OutputChannelNo
        {
            get { return outputChannelNo; }
            set
            {
                // The two display strings are derived from the number, so they are notified
                // together with it to keep bound views current.
                if (outputChannelNo != value)
                {
                    outputChannelNo = value;
                    this.Notify("DisplayChannelNo");
                    this.Notify("DisplayTextKey");
                    this.Notify("OutputChannelNo");
                }
            }
        }
        private uint outputChannelNo;

        /// <summary>
        /// 显示在输出通道上的字符，指示该输出通道的编号。
        /// One based.
        /// </summary>
        public string DisplayChannelNo
        {
            // Shown as one based: channel number 0 displays as "CH1".
            get { return "CH" + (OutputChannelNo + 1).ToString(); }
        }

        /// <summary>
        /// The resource key for displayed text. One based。
        /// </summary>
        public string DisplayTextKey
        {
            // Same one-based rule as DisplayChannelNo: channel number 2 gives the key "Text.CH3".
            get { return "Text.CH" + (OutputChannelNo + 1).ToString(); }
        }

        /// <summary>
        /// 均衡器段数(所有通道中最大的EQ count）。
        /// </summary>
        public UInt32 EQCount
        {
            get { return eqCount; }
            set
            {
                if (eqCount != value)
                {
                    eqCount = value;
                    this.Notify("EQCount");
                    // Changing the count discards every band and builds fresh defaults, so any
                    // band settings made before are lost.
                    this.initEq(null);
                }
            }
        }
        private uint eqCount;


        /// <summary>
        /// 声道增益数据 0.5dB step.
        /// </summary>
        public IGainSetting ChannelGain
        {
            get { return channelGain; }
            set
            {
                // Values that are not a GainSetting are stored as null, since the cast uses "as".
                if (object.Equals(this.ChannelGain, value)) return;
                this.channelGain = value as GainSetting;
                this.Notify("ChannelGain");
            }
        }
        private GainSetting channelGain;

        /// <summary>
        /// 声道平衡 (-100~100),other Module always 1.
        /// </summary>
        public int Pan
        {
            get { return pan; }
            set
            {
                if (pan != value)
                {
                    pan = value;
                    this.Notify("Pan");
                }
            }
        }
        /// <summary>
        /// Starts at 1, matching the value other modules always use.
        /// </summary>
        private int pan = 1;

        /// <summary>
        /// unit:ms.
        /// </summary>
        public UInt32 Delay
        {
            get { return delay; }
            set
            {
                if (delay != value)
                {
                    delay = value;
                    this.Notify("Delay");
                }
            }
        }
        private uint delay;

        /// <summary>
        /// Gets or sets the output path type, true=Through path. .
        /// </summary>
        public bool Through
        {
            get { return through; }
            set
            {
                if (through != value)
                {
                    through = value;
                    this.Notify("Through");
                }
            }
        }
        private bool through;

        /// <summary>
        /// 输出类型。
        /// </summary>
        public OutputType OutputType
        {
            get { return outputType; }
            set
            {
                if (outputType != value)
                {
                    outputType = value;
                    this.Notify("OutputType");
                }
            }
        }
        /// <summary>
        /// Set the output type.
        /// </summary>
        /// <param name="newType"></param>
        public void SetOutputType(OutputType newType, IOutputChannelData orig)
        {
            // The setter only notifies on a real change, so the extra notification below makes
            // sure listeners hear the call even when the type is unchanged.
            this.OutputType = newType;
            this.Notify("OutputType");
        }
        private OutputType outputType;


        /// <summary>
        /// List of the EQData. 
        /// </summary>
        public List<IEQData> EQDatas
        {
            get { return eqDatas; }
        }
        private List<IEQData> eqDatas;

        /// <summary>
        /// HPF 数据.
        /// </summary>
        public IFilterData Hpf
        {
            get { return hpf; }
            set
            {
                if (object.Equals(this.Hpf, value)) return;
                // Values that are not an HpfFilterData are stored as null.
                this.hpf = value as HpfFilterData;
                this.Notify("Hpf");
            }
        }
        private HpfFilterData hpf;

        /// <summary>
        /// LPF 数据.
        /// </summary>
        public IFilterData Lpf
        {
            get { return lpf; }
            set
            {
                if (object.Equals(this.Lpf, value)) return;
                // Values that are not an LpfFilterData are stored as null.
                this.lpf = value as LpfFilterData;
                this.Notify("Lpf");
            }
        }
        private LpfFilterData lpf;

        /// <summary>
        /// Actived 将作用于Merger而不考虑Through值.
        /// </summary>
        public bool Actived
        {
            get { return actived; }
            set
            {
                if (actived != value)
                {
                    actived = value;
                    this.Notify("Actived");
                }
            }
        }
        private bool actived;

        /// <summary>
        /// Gets or sets a value indicating whether this output has been affected. Only for info display.
        /// </summary>
        public bool Affected
        {
            get { return affected; }
             set
            {
                if (affected != value)
                {
                    affected = value;
                    this.Notify("Affected");
                }
            }
        }
        private bool affected;

        /// <summary>
        /// Link with each other setting of Gain&amp;Mute.
        /// </summary>
        public bool Linking
        {
            get { return linking; }
            set
            {
                if (linking != value)
                {
                    linking = value;
                    this.Notify("Linking");
                }
            }
        }
        private bool linking;

        /// <summary>
        /// 连接组(当Gain&amp;Mute被连接的情况下)
        /// </summary>
        public string LinkGroup
        {
            get { return linkGroup; }
            set
            {
                if (String.Equals(linkGroup, value)) return;
                linkGroup = value;
                this.Notify("LinkGroup");
            }
        }
        private string linkGroup;

        /// <summary>
        /// Gets or sets a value indicating whether [delay linking].
        /// </summary>
        /// <value>
        /// <c>true</c> if [delay linking]; otherwise, <c>false</c>.
        /// </value>
        public bool DelayLinking
        {
            get { return delayLinking; }
            set
            {
                if (delayLinking != value)
                {
                    delayLinking = value;
                    this.Notify("DelayLinking");
                }
            }
        }
        private bool delayLinking;

        /// <summary>
        /// The delay link group
        /// </summary>
        public string DelayLinkGroup
        {
            get { return delayLinkGroup; }
            set
            {
                if (String.Equals(delayLinkGroup, value)) return;
                delayLinkGroup = value;
                this.Notify("DelayLinkGroup");
            }
        }
        private string delayLinkGroup;

        /// <summary>
        /// Gets or sets the channel link status.
        /// </summary>
        /// <value>
        /// The channel link status.
        /// </value>
        public ChannelLinkStatus GainLinkStatus
        {
            get { return gainLinkStatus; }
            set
            {
                // Equality goes through Object.Equals, so the result depends on how
                // ChannelLinkStatus compares.
                if (Object.Equals(gainLinkStatus, value)) return;
                gainLinkStatus = value;
                this.Notify("GainLinkStatus");
            }
        }
        private ChannelLinkStatus gainLinkStatus = new ChannelLinkStatus();

        /// <summary>
        /// Gets or sets the channel link status.
        /// </summary>
        /// <value>
        /// The channel link status.
        /// </value>
        public ChannelLinkStatus SyncLinkStatus
        {
            get { return syncLinkStatus; }
            set
            {
                if (Object.Equals(syncLinkStatus, value)) return;
                syncLinkStatus = value;
                this.Notify("SyncLinkStatus");
            }
        }
        private ChannelLinkStatus syncLinkStatus = new ChannelLinkStatus();

        /// <summary>
        /// Gets or sets the channel link status.
        /// </summary>
        /// <value>
        /// The channel link status.
        /// </value>
        public ChannelLinkStatus DelayLinkStatus
        {
            get { return delayLinkStatus; }
            set
            {
                if (Object.Equals(delayLinkStatus, value)) return;
                delayLinkStatus = value;
                this.Notify("DelayLinkStatus");
            }
        }
        private ChannelLinkStatus delayLinkStatus = new ChannelLinkStatus();

        /// <summary>
        /// Gets or sets the current show channel link status.
        /// </summary>
        /// <value>
        /// The current show link status.
        /// </value>
        public ChannelLinkStatus CurrentShowLinkStatus
        {
            get { return currentShowLinkStatus; }
            set
            {
                if (Object.Equals(currentShowLinkStatus, value)) return;
                currentShowLinkStatus = value;
                this.Notify("CurrentShowLinkStatus");
            }
        }
        private ChannelLinkStatus currentShowLinkStatus = new ChannelLinkStatus();

        /// <summary>
        /// Gets or sets the color of the channel.
        /// </summary>
        /// <value>
        /// The color of the channel.
        /// </value>
        public Color ChannelColor
        {
            get { return channelColor; }
            set
            {
                if (Object.Equals(channelColor, value)) return;
                channelColor = value;
                this.Notify("ChannelColor");
            }
        }
        private Color channelColor = Colors.Transparent;

        private IAudioAttribute audioDesc;

        private void initEq(IAudioAttribute desc)
        {
            // A null argument falls back to the descriptor kept by the constructor, so the EQCount
            // setter can rebuild the bands without being given one. The list is replaced before
            // the null check, so with no descriptor EQDatas becomes an empty list rather than
            // keeping the old bands.
            desc = desc ?? this.audioDesc;
            eqDatas = new List<IEQData>((int)eqCount);
            if (desc == null) return;
            // j walks DefaultEQFrequency but stops at its last entry, so extra bands reuse the
            // final default frequency. With EQCount 5 and three default frequencies, bands 3 and 4
            // both take the third frequency.
            for (uint i = 0, j = 0; i < this.EQCount; i++)
            {
                // Each band carries this channel's number and its own index i, and points back to
                // this channel through Channel.
                var o = new EQData(outputChannelNo, i, desc.DefaultEQFrequency[j], desc.DefaultQValue)
                {
                    Channel = this,
                    MinQ = desc.MinQValue
                };
                eqDatas.Add(o);
                if (j < desc.DefaultEQFrequency.Length - 1)
                {
                    j++;
                }
            }
        }

        /// <summary>
        /// 构造函数，这里指定的OutputChannelNo必须与数组中的对象对应，不要搞错.
        /// </summary>
        /// <param name="outputChannelNo">实际的输出通道号，0 based</param>
        /// <param name="desc">音频属性描述.</param>
        public OutputChannelData(uint outputChannelNo, IAudioAttribute desc)
        {
            // Fields are set directly so no change notification fires while the object is being
            // built.
            this.outputChannelNo = outputChannelNo;
            this.eqCount = desc.EQCount;
            this.audioDesc = desc;
            // A null first argument is passed as the leading identifier; the channel number and
            // the descriptor's default output gain fill the rest.
            this.channelGain = new GainSetting(default(uint?), outputChannelNo, desc.DefaultOutputGain, false)
            {
                Channel = this
            };
            // Default HPF: 20 Hz at 12 dB per octave.
            this.hpf = new HpfFilterData { ChannelNo = outputChannelNo, FilterType = FilterType.HPF, Frequency = 20, FilterSloper = FilterSloperValue.SLOPE_12dB_Oct, Channel = this };
            // Default LPF: 20000 Hz at 12 dB per octave.
            this.lpf = new LpfFilterData { ChannelNo = outputChannelNo, FilterType = FilterType.LPF, Frequency = 20000, FilterSloper = FilterSloperValue.SLOPE_12dB_Oct, Channel = this };
            // The EQ count is assigned to the field above, so bands are built once here rather
            // than through the EQCount setter.
            this.initEq(desc);
            // Set through the property, so a notification is raised if the default differs from
            // the field's initial value.
            this.OutputType = getDefaultOutputType(outputChannelNo);
        }

        /// <summary>
        /// Copy All data to some other.
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="copyAll"></param>
        /// <param name="copyEQ"></param>
        /// <param name="copyFilter"></param>
        /// <param name="copyGain"></param>
        public void CopyTo(IOutputChannelData dest, bool copyAll = true, bool copyEQ = true, bool copyFilter = true, bool copyGain = true)
        {
            // copyAll only covers type, pan, delay and pass-through; filters, gain and EQ follow
            // their own flags whatever copyAll is.
            if (copyAll)
            {
                dest.OutputType = this.OutputType;
                dest.Pan = this.Pan;
                dest.Delay = this.Delay;
                dest.Through = this.Through;
            }
            if (copyFilter)
            {
                // BatchSet copies values into the destination's existing filter objects instead of
                // sharing this channel's instances, so the two channels stay independent.
                dest.Hpf.BatchSet(this.hpf.FilterType, this.hpf.Frequency, this.hpf.FilterSloper);
                dest.Lpf.BatchSet(this.lpf.FilterType, this.lpf.Frequency, this.lpf.FilterSloper);
            }
            if (copyGain)
            {
                // Gain and mute are written onto the destination's own gain object, so its channel
                // binding is kept.
                dest.ChannelGain.Gain = this.channelGain.Gain;
                dest.ChannelGain.Mute = this.channelGain.Mute;
            }
            if (copyEQ)
            {
                // The destination's band list is rebuilt to this channel's count before the loop,
                // so the indices used below exist in dest.EQDatas when its list is built the same
                // way.
                dest.EQCount = this.EQCount;
                for (int i = 0; i < this.eqCount; i++)
                {
                    // Only Q, frequency and gain are copied; each destination band keeps its own
                    // channel and band numbers.
                    dest.EQDatas[i].BatchSet(this.eqDatas[i].QValue, this.eqDatas[i].Frequency, this.eqDatas[i].Gain);
                }
            }
        }
        /// <summary>
        /// 根据规则获得该通道的默认Output Type.
        /// </summary>
        /// <param name="chNo"></param>
        /// <returns></returns>
        public static OutputType getDefaultOutputType(uint chNo)
        {
            // Every channel currently gets EMPTY whatever its number.
            return OutputType.EMPTY;
        }

        /// <summary>
        /// Sets the empty to OutputType. 会导致自动调用SetOutputType方法.
        /// </summary>
        /// <param name="force">如果为true则强行调用SetOutputType(OutputType.EMPTY, null),用于Master输出初始化</param>
        public void SetEmpty(bool force)
        {
            // Skipped when already EMPTY unless forced, so the type is not reapplied needlessly.
            if (this.OutputType != OutputType.EMPTY || force)
            {
                this.SetOutputType(OutputType.EMPTY, null);
            }
        }

        /// <summary>
        /// Sets the default to OutputType if need.
        /// </summary>
        /// <param name="force">if set to <c>true</c> [force].</param>
        public void SetDefault(bool force)
        {
            // Only applied to channels that already have a type, unless forced.
            if (this.OutputType != OutputType.EMPTY || force)
            {
                this.SetOutputType(getDefaultOutputType(this.OutputChannelNo), null);
            }
        }

        public void SetActiveEQ(uint EQNo)
        {
            // 将其它EQ对象设置为inactive.
            foreach (var o in this.eqDatas)
            {
                // Every band except the chosen one is switched off first, so at most one band is
                // active afterwards.
                if (o.No != EQNo && o.CurrentActive)
                {
                    o.CurrentActive = false;
                }
            }
            // 将当前EQ对象设置为active.
            if (0 <= EQNo && EQNo < this.eqDatas.Count && (!this.eqDatas[(int)EQNo].CurrentActive)) // Sometimes it isn't. because it isn't shown.
            {
                // An out-of-range number still clears every band and leaves none active.
                this.eqDatas[(int)EQNo].CurrentActive = true;
            }
        }

        public void SetActiveEQ(IEQData eq)
        {
            // 将其它EQ对象设置为inactive.
            foreach (var o in this.eqDatas)
            {
                // Matching is by reference, so an equal but separate band object counts as another
                // band and is switched off.
                if (object.ReferenceEquals(o, eq) == false && o.CurrentActive)
                {
                    o.CurrentActive = false;
                }
            }
            // 将当前EQ对象设置为active.
            if (this.eqDatas.Contains(eq) && (!eq.CurrentActive)) // Sometimes it isn't. because it isn't shown.
            {
                // A band that is not in this channel's list is not activated, so all bands end up
                // inactive.
                eq.CurrentActive = true;
            }
        }
    }
}
