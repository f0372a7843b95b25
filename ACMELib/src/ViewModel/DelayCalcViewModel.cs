/*
 * Computes per-channel output delays that line up arrival times by comparing each channel's
 * distance with the farthest one and turning the shortfall into a delay. Init builds one
 * DelaySetting per gain output, each pointing back to this model, and those settings rerun Calc
 * when their distance changes.
 */
using ACME.Interface;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ACME.ViewModel
{
    public class DelayCalcViewModel : BaseViewModel
    {
        public uint Count { get; set; }

        public string DelayUnit { get; set; } = "cm";

        public System.Collections.Generic.List<DelaySetting> DelayOfChannel { get; set; } = [];

        public DelayCalcViewModel()
        {
            Count = 0;
        }
        public DelayCalcViewModel(IAudioAttribute description)
        {
            Init(description);
        }

        public void Init(Interface.IAudioAttribute description)
        {
            uint cntOut = description.GainOutCount;
            Count = cntOut;
            DelayOfChannel?.Clear();

            for (int i = 0; i < cntOut; ++i)
            {
                DelayOfChannel.Add(
                    new DelaySetting() { Parent = this, ChNo = (uint)i, ChName = $"CH{i + 1}" }
                    );
            }
        }

        public void Calc(string unit)
        {
            // Needs at least one setting, since Max throws on an empty list. With distances 120
            // and 80, the farthest channel gets DistanceDiff 0 and the nearer one 40, so only
            // nearer channels are delayed.
            var maxDist = DelayOfChannel.Max(x => x.Distance);

            DelayOfChannel.ForEach(x =>
            {
                x.DistanceDiff = maxDist > x.Distance ? maxDist - x.Distance : 0;
            });

            foreach (var dist in DelayOfChannel)
            {
                // For example, a 34 cm difference with unit "cm" gives 34 * 100 / 34 = 100 (1 ms).
                // Any other unit divides by 13.3858 instead, so a difference of 13.3858 gives 100.
                dist.Delay = (uint)Math.Round(dist.DistanceDiff * 100 / (unit == "cm" ? 34 : 13.3858), 0);
            }
        }
    }
}
