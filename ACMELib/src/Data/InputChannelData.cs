/*
 * Holds the display state of one input channel: its zero-based number, flags for use, activity and
 * being affected, the input types offered, factor and trim values, and switch and pan settings.
 * Every setter writes and calls Notify only when the value differs, so repeating a value is
 * silent. The derived DisplayChannelNo label is announced whenever the number changes.
 */
using ACME.Base;
using ACME.Interface;
using ACME.ViewModel;
using System.Collections.ObjectModel;

namespace ACME.Data
{
    public class InputChannelData : BaseViewModel, IInputChannelData
    {
        private uint inputChannelNo;
        public uint InputChannelNo
        {
            get { return inputChannelNo; }
            set
            {
                if (inputChannelNo != value)
                {
                    inputChannelNo = value;
                    // DisplayChannelNo has no field of its own, so its change is announced here
                    // along with the number.
                    Notify(nameof(DisplayChannelNo));
                    Notify(nameof(InputChannelNo));
                }
            }
        }

        /// <summary>
        /// 用于界面上的输入通道子号从1开始，其他地方的序号都是从0开始
        /// </summary>
        public string DisplayChannelNo
        {
            // e.g. InputChannelNo 0 gives "IN1" and 3 gives "IN4".
            get { return string.Format("IN{0}", InputChannelNo + 1); }
        }

        private bool used;
        public bool Used
        {
            get { return used; }
            set
            {
                if (used != value)
                {
                    used = value;
                    this.Notify(nameof(Used));
                }
            }
        }

        private bool actived;
        public bool Actived
        {
            get { return actived; }
            set
            {
                if (actived != value)
                {
                    actived = value;
                    this.Notify(nameof(Actived));
                }
            }
        }

        private bool affected;
        public bool Affected
        {
            get { return affected; }
            set
            {
                if (affected != value)
                {
                    affected = value;
                    this.Notify(nameof(Affected));
                }
            }
        }

        /// <summary>
        /// 显示的输入通道类型，不一定是真实类型，但一定是通道支持的类型
        /// </summary>
        private ObservableCollection<InputType> inputTypes = new ObservableCollection<InputType>();
        /// <summary>
        /// Starts as an empty collection rather than null. Edits to its contents go through the
        /// collection's own change events, while this setter fires only when a different collection
        /// is assigned.
        /// </summary>
        public ObservableCollection<InputType> InputTypes
        {
            get { return inputTypes; }
            set
            {
                // ObservableCollection does not override Equals, so this compares references;
                // assigning the same instance is ignored even if its contents changed.
                if (!object.Equals(inputTypes, value))
                {
                    inputTypes = value;
                    Notify(nameof(InputTypes));
                }
            }
        }

        private InputTypeClass inputTypeClass;
        public InputTypeClass InputTypeClass
        {
            get { return inputTypeClass; }
            set
            {
                if (inputTypeClass != value)
                {
                    inputTypeClass = value;
                    Notify(nameof(InputTypeClass));
                }
            }
        }

        private int inputFactor;

        public int InputFactor
        {
            get { return inputFactor; }
            set
            {
                if (inputFactor != value)
                {
                    inputFactor = value;
                    Notify(nameof(InputFactor));
                }
            }
        }


        private int adcTrim;

        public int ADCTrim
        {
            get { return adcTrim; }
            set
            {
                if (adcTrim != value)
                {
                    adcTrim = value;
                    Notify(nameof(ADCTrim));
                }
            }
        }


        private bool allowSwitch;
        public bool AllowSwitch
        {
            get { return allowSwitch; }
            set
            {
                if (allowSwitch != value)
                {
                    allowSwitch = value;
                    Notify(nameof(AllowSwitch));
                }
            }
        }


        /// <summary>
        /// Both switch targets start as InputType.NA until set.
        /// </summary>
        private InputType switchHighAs = InputType.NA;
        public InputType SwitchHighAs
        {
            get { return switchHighAs; }
            set
            {
                if (switchHighAs != value)
                {
                    switchHighAs = value;
                    Notify(nameof(SwitchHighAs));
                }
            }
        }

        private InputType switchLowAs = InputType.NA;
        public InputType SwitchLowAs
        {
            get { return switchLowAs; }
            set
            {
                if (switchLowAs != value)
                {
                    switchLowAs = value;
                    Notify(nameof(SwitchLowAs));
                }
            }
        }

        private bool pan;
        public bool Pan
        {
            get { return pan; }
            set
            {
                if (pan != value)
                {
                    pan = value;
                    Notify(nameof(Pan));
                }
            }
        }

        /// <summary>
        /// Leaves every field at its initializer or type default, e.g. InputChannelNo 0 and an
        /// empty InputTypes.
        /// </summary>
        public InputChannelData()
        {
        }
    }


}
