/*
 * One speaker-position group: a side and position pair plus the channels placed in it, whose
 * collection is never replaced, only emptied and refilled.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ACME;
using ACME.Interface;
using ACME.Base;
using PropertyChanged;

namespace ACME.ViewModel
{
    public class PositionGroupVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ChannelPositionVM> Channels { get; } = [];
        public Side Side { get; set; }
        public Pos Pos { get; set; }
    }
}
