/*
 * Holds one output channel placed in a position group: its number, an active flag, the channel
 * data and the output-type definition that chose its group.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ACME.Data;
using ACME;
using ACME.Interface;
using ACME.Base;
using PropertyChanged;

namespace ACME.ViewModel
{
    public class ChannelPositionVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public uint channelNo { get; set; }
        public bool Active { get; set; }
        public OutputChannelData channel { get; set; }
        public OutputTypeSelectVM Position { get; set; }
    }
}
