using System.ComponentModel;
using PropertyChanged;

namespace ACME.ViewModel
{
    /// <summary>
    /// Holds the distance and the resulting delay for one output channel.
    /// </summary>
    public class DelaySetting : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DelayCalcViewModel Parent;

        public uint ChNo { get; set; }

        public string ChName { get; set; }

        public double Distance { get; set; }

        public double DistanceDiff { get; set; }

        public uint Delay { get; set; }

        /// <summary>
        /// PropertyChanged.Fody calls this after Distance changes. Editing any one distance
        /// recalculates the delays of every channel.
        /// </summary>
        private void OnDistanceChanged()
        {
            // Parent must be set first. Init always sets it for the settings it creates. The delays
            // follow the unit the parent has selected.
            Parent.Calc(Parent.DelayUnit);
        }

    }
}
