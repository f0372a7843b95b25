/*
 * Two bindable view models. MixGainViewModel represents one gain entry linking an input channel
 * number to an output channel number, with that pair's gain setting and display flags.
 * InSourceLableViewModel represents a label for one input source. Both hold state only, with no
 * logic. The PropertyChanged attribute has the PropertyChanged weaver add INotifyPropertyChanged
 * and raise change notification from the setters, so bound views update when values are assigned.
 */
using ACME.Interface;
using PropertyChanged;
using System;
namespace ACME.UIBase
{

    /// <summary>
    /// MixGain的ViewModel
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class MixGainViewModel
    {
        /// <summary>
        /// 高亮显示
        /// </summary>
        public bool HighLight
        {
            get
            {
                return this.highlight;
            }
            set
            {
                // Each setter stores only a changed value, so assigning the current value again
                // leaves the field and any notification untouched.
                if (this.highlight != value)
                {
                    this.highlight = value;
                }
            }
        }

        /// <summary>
        /// 额外的增益单元
        /// </summary>
        public bool IsExtra
        {
            get
            {
                return this.isExtra;
            }
            set
            {
                if (this.isExtra != value)
                {
                    this.isExtra = value;
                }
            }
        }

        /// <summary>
        /// 输出通道号
        /// </summary>
        public uint OutputChannelNo
        {
            get
            {
                return this.outputChannelNo;
            }
            set
            {
                // The unsigned type allows 0 to uint.MaxValue, and the setter applies no further
                // range check against any channel count.
                if (this.outputChannelNo != value)
                {
                    this.outputChannelNo = value;
                }
            }
        }

        /// <summary>
        /// 输入通道号
        /// </summary>
        public uint InputChannelNo
        {
            get
            {
                return this.inputChannelNo;
            }
            set
            {
                if (this.inputChannelNo != value)
                {
                    this.inputChannelNo = value;
                }
            }
        }

        /// <summary>
        /// 增益设置
        /// </summary>
        public IGainSetting Gain
        {
            get
            {
                return this.gain;
            }
            set
            {
                // object.Equals is true for the same instance, for two nulls, or when the
                // implementation's Equals override says so. Any other value, including null over
                // an existing setting, replaces the stored one.
                if (!object.Equals(this.gain, value))
                {
                    this.gain = value;
                }
            }
        }

        /// <summary>
        /// 输出通道号
        /// </summary>
        private uint outputChannelNo;

        /// <summary>
        /// 输入通道号
        /// </summary>
        private uint inputChannelNo;

        /// <summary>
        /// 增益设置
        /// </summary>
        private IGainSetting gain;
        /// <summary>
        /// 高亮显示
        /// </summary>
        private bool highlight;

        /// <summary>
        /// 额外的增益单元
        /// </summary>
        private bool isExtra;




    }

    /// <summary>
    /// Label state for one input source: its channel number, the channel data it shows, and display
    /// flags for highlighting and a smaller name font.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class InSourceLableViewModel
    {
        /// <summary>
        /// 音源名称使用小号字体显示
        /// </summary>
        public bool SmallFontSize
        {
            get
            {
                return this.smallFontSize;
            }
            set
            {
                if (this.smallFontSize != value)
                {
                    this.smallFontSize = value;
                }
            }
        }

        /// <summary>
        /// 高亮显示
        /// </summary>
        public bool HighLight
        {
            get
            {
                return this.highlight;
            }
            set
            {
                if (this.highlight != value)
                {
                    this.highlight = value;
                }
            }
        }

        /// <summary>
        /// 输入通道号
        /// </summary>
        public uint InputChannelNo
        {
            get
            {
                return this.inputChannelNo;
            }
            set
            {
                if (this.inputChannelNo != value)
                {
                    this.inputChannelNo = value;
                }
            }
        }

        /// <summary>
        /// 输入通道
        /// </summary>
        public IInputChannelData Channel
        {
            get
            {
                return this.channel;
            }
            set
            {
                // Same rule as Gain: two nulls count as equal, so clearing an already empty
                // Channel is a no-op.
                if (!object.Equals(this.channel, value))
                {
                    this.channel = value;
                }
            }
        }

        /// <summary>
        /// 音源名称使用小号字体显示
        /// </summary>
        private bool smallFontSize;

        /// <summary>
        /// 高亮显示
        /// </summary>
        private bool highlight;

        /// <summary>
        /// 输入通道号
        /// </summary>
        private uint inputChannelNo;

        /// <summary>
        /// 输入通道
        /// </summary>
        private IInputChannelData channel;
    }
}
