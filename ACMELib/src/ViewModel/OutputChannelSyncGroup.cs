using System;
using System.Collections.ObjectModel;

namespace ACME.ViewModel
{
    /// <summary>
    /// 通道同步分组
    /// </summary>
    public class OutputChannelSyncGroup
    {
   
        /// <summary>
        /// 组标识 2Hz-L2/8Hz-R1等
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 通道集合
        /// </summary>
        public ObservableCollection<OutputChannelItem> Items { get; set; }

        /// <summary>
        /// Null means no main channel is set; zero is still a valid channel number.
        /// </summary>
        public Nullable<uint> MainChNo { get; set; }

    }

}
