/*
 * Bindable group holding an index, a display name, and left and right lists of output channel
 * data. Both lists start empty, so neither is null unless a caller assigns null.
 */
using ACME.Interface;
using System;
using System.Collections.Generic;
using PropertyChanged;

namespace ACME.UIBase
{
    [AddINotifyPropertyChangedInterface]
    public class DisplayChannelGroup
    {
        public int Index { get; set; }
        public string DisplayName { get; set; }
        public List<IOutputChannelData> LeftChannels 
        {
            get { return this.leftChannels; }
            set { this.leftChannels = value; }
        }


        public List<IOutputChannelData> RightChannels
        {
            get { return this.rightChannels; }
            set { this.rightChannels = value; }
        }

        List<IOutputChannelData> leftChannels = new List<IOutputChannelData>();
        List<IOutputChannelData> rightChannels = new List<IOutputChannelData>();


    }
}
