/*
 * View model for one output-channel label in the mix-gain view; the SPDIF labels leave Channel
 * unset.
 */
using ACME.Base;
using ACME.Interface;
using PropertyChanged;
using System;
using System.ComponentModel;

namespace ACME.UIBase
{
    /// <summary>
    /// Fody's PropertyChanged weaver adds change notification to these auto-properties.
    /// </summary>
    [AddINotifyPropertyChangedInterface]

    public class OutputChannelLableViewModel: INotifyPropertyChanged
    {
        public bool SmallFontSize { get; set; }

        public bool HighLight { get; set; }

        public string DisplayNo { get; set; }

        public UInt32 OutputChannelNo { get; set; }

        public OutputType OutputType { get; set; }

        public IOutputChannelData Channel
        {
            get;set;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
