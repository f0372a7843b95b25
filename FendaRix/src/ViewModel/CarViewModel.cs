/*
 * Models the car diagram of output positions. It keeps one OutputCarViewItem per OutputType value,
 * each holding the output channels placed there, whether the position is shown and whether it
 * holds the selected channel. The CarViewModel constructor builds the whole dictionary up front,
 * so the position properties and Locaition lookups find every defined OutputType. Refresh is the
 * main entry point. It empties all positions, sorts a device's output channels into them by
 * OutputType, shows only positions that received channels and finally marks the selected one.
 */
using ACME;
using ACME.Base;
using ACME.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace ACME.ViewModel
{
    /// <summary>
    /// 小车的可视化单元项
    /// </summary>
    public class OutputCarViewItem : BaseViewModel
    {
        /// <summary>
        /// 输出通道类型
        /// </summary>
        public OutputType OutputType
        {
            get
            {
                return this.output;
            }
            set
            {
                // Unlike the other setters this one raises no notification; the CarViewModel
                // constructor sets it right after creating the item.
                if (this.output == value)
                {
                    return;
                }
                this.output = value;
            }
        }

        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool CurrentSelected
        {
            get
            {
                return this.selected;
            }
            set
            {
                if (this.selected != value)
                {
                    this.selected = value;
                    this.Notify("CurrentSelected");
                }
            }
        }
        /// <summary>
        /// 是否显示这个通道，如果这个通道下面没有设备数据，就不显示
        /// </summary>
        public Visibility CurrentCanShow
        {
            get
            {
                return this.canShow;
            }
            set
            {
                if (this.canShow != value)
                {
                    this.canShow = value;
                    this.Notify("CurrentCanShow");
                }
            }
        }

        /// <summary>
        /// 车上某个位置标识
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.Notify("Title");
                }
            }
        }

        /// <summary>
        /// 该通道下的输出列表设备数据
        /// </summary>
        public ObservableCollection<IOutputChannelData> Data
        {
            get
            {
                return this.data;
            }
            set
            {
                if (!object.Equals(this.data, value))
                {
                    this.data = value;
                    this.Notify("Data");
                }
            }
        }

        private OutputType output;

        private bool selected = false;

        /// <summary>
        /// Positions start collapsed, so a position stays hidden until Refresh finds channels for
        /// it.
        /// </summary>
        private Visibility canShow = Visibility.Collapsed;

        /// <summary>
        /// The collection starts empty and is cleared in place rather than replaced. Bindings
        /// therefore keep the same instance and learn of changes through the collection's own
        /// events.
        /// </summary>
        private ObservableCollection<ACME.Interface.IOutputChannelData> data = new ObservableCollection<IOutputChannelData>();

        private string title;
    }

    public class CarViewModel : BaseViewModel
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public CarViewModel()
        {
            // Every defined OutputType gets an item. The indexer assignment, unlike Add, cannot
            // throw if a value repeats.
            foreach (OutputType type in Enum.GetValues(typeof(OutputType)))
            {
                var item = new OutputCarViewItem();
                item.OutputType = type;
                outputLocation[type] = item;
            }
        }

        /// <summary>
        /// 车上位置单元
        /// </summary>
        public OutputCarViewItem FL
        {
            get
            {
                // These accessors return the same instances for the object's lifetime and raise no
                // notification. The constructor fills the dictionary once and nothing in this
                // class replaces its entries.
                return Locaition[OutputType.FL];
            }

        }
        public OutputCarViewItem FR
        {
            get
            {
                return Locaition[OutputType.FR];
            }
        }
        public OutputCarViewItem RL
        {
            get
            {
                return Locaition[OutputType.RL];
            }
        }
        public OutputCarViewItem RR
        {
            get
            {
                return Locaition[OutputType.RR];
            }
        }
        public OutputCarViewItem BL
        {
            get
            {
                return Locaition[OutputType.BL];
            }
        }
        public OutputCarViewItem BR
        {
            get
            {
                return Locaition[OutputType.BR];
            }
        }
        public OutputCarViewItem MID
        {
            get
            {
                return Locaition[OutputType.MID];
            }
        }
        public OutputCarViewItem SINGLE
        {
            get
            {
                return Locaition[OutputType.SINGLE];
            }
        }

        /// <summary>
        /// 车上所有位置列表
        /// </summary>
        public Dictionary<OutputType, OutputCarViewItem> Locaition
        {
            get
            {
                return outputLocation;
            }
        }

  

        /// <summary>
        /// 清空车上所有设备数据
        /// </summary>
        public void Clear()
        {
            foreach (OutputCarViewItem cv in outputLocation.Values)
            {
                // Only the channel lists are emptied; the selection and visibility flags stay
                // until Refresh recomputes them.
                cv.Data.Clear();
            }
        }

        /// <summary>
        /// 选择了的通道改变
        /// </summary>
        /// <param name="current"></param>
        public void SelectedChannelChanged(IOutputChannelData current)
        {
            foreach (OutputCarViewItem cv in outputLocation.Values)
            {
                // Matches by position, not by channel. With current at FR, the FR item is selected
                // and all others are cleared; a null current clears every item.
                cv.CurrentSelected = current != null && current.OutputType == cv.OutputType;
            }
        }

        /// <summary>
        /// 是否显示输出通道数据
        /// </summary>
        public bool ShowChannelData
        {
            get
            {
                return showOutData;
            }
            set
            {
                if (this.showOutData != value)
                {
                    this.showOutData = value;
                    this.Notify("ShowChannelData");
                }
            }
        }

        /// <summary>
        /// 刷新具体的通道数据
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="curr"></param>
        public void Refresh(IDeviceData dev, IOutputChannelData curr = null)
        {
            // dev is required. Clearing first ensures channels from a previously shown device do
            // not remain.
            this.Clear();
            foreach (IOutputChannelData data in dev.OutputChannelDatas)
            {
                try
                {
                    // Any exception while placing a channel, such as an OutputType with no
                    // dictionary entry, is swallowed. That channel is left out while the rest are
                    // still placed.
                    this.Locaition[data.OutputType].Data.Add(data);
                }
                catch (Exception)
                { }
            }
            foreach (OutputCarViewItem cvi in this.Locaition.Values)
            {
                // Example: a device with two FL channels and one MID channel leaves FL and MID
                // visible and every other position collapsed.
                if (cvi.Data.Count == 0)
                    cvi.CurrentCanShow = Visibility.Collapsed;
                else
                    cvi.CurrentCanShow = Visibility.Visible;
            }
            // Selection runs last, after the lists are rebuilt; passing no curr clears every
            // selection.
            this.SelectedChannelChanged(curr);
        }

        private Dictionary<OutputType, OutputCarViewItem> outputLocation = new Dictionary<OutputType, OutputCarViewItem>();

        private bool showOutData = true;
    }
}
