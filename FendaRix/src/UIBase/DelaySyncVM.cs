/*
 * View model for a delay-sync view with two observable lists. The PropertyChanged weaver adds
 * change notification to the DelayGroupList property, not the Group field.
 */
using System.Collections.ObjectModel;
using PropertyChanged;
using ACME.Interface;
using System.Windows;

namespace ACME.UIBase
{
    [AddINotifyPropertyChangedInterface]
    public class DelaySyncVM
    {
        public ObservableCollection<DelayGroupDisplay> DelayGroupList { get; set; } = new ObservableCollection<DelayGroupDisplay>();

        public ObservableCollection<DisplayChannelGroup> Group = new ObservableCollection<DisplayChannelGroup>();
    }
}
