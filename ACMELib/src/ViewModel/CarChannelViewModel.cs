/*
 * Sorts a device's output channels into nineteen fixed speaker-position groups by matching each
 * channel's output-type definition against a group's side and position. The constructor fixes the
 * group list and its order. Refresh empties every group through Clear and then refills the groups
 * from the device data, reading the definitions from the provider passed to the constructor. No
 * two groups share a side and position pair, so a channel lands in at most one group, and a
 * channel whose definition matches none is left out.
 */
using System.Collections.ObjectModel;
using ACME;
using ACME.Data;
using ACME.Interface;
using ACME.Base;
using PropertyChanged;
using System.Linq;
using NLog;

namespace ACME.ViewModel
{
    public class CarChannelViewModel : BaseViewModel
    {
        /// <summary>
        /// Replaced in the constructor by a list of the nineteen position properties, so iterating
        /// Groups reaches the same instances exposed as FL, FR and the others.
        /// </summary>
        public ObservableCollection<PositionGroupVM> Groups = [];

        /// <summary>
        /// Supplies outputTypeDefines, whose reference is read again on each Refresh.
        /// </summary>
        private OutputTypePopupViewVM define;

        public PositionGroupVM FL { get; } = new PositionGroupVM() { Side = Side.LEFT, Pos = Pos.FRONT };
        public PositionGroupVM FR { get; } = new PositionGroupVM() { Side = Side.RIGHT, Pos = Pos.FRONT };
        public PositionGroupVM RL { get; } = new PositionGroupVM() { Side = Side.LEFT, Pos = Pos.REAR };
        public PositionGroupVM RR { get; } = new PositionGroupVM() { Side = Side.RIGHT, Pos = Pos.REAR };
        public PositionGroupVM BL { get; } = new PositionGroupVM() { Side = Side.LEFT, Pos = Pos.FULLWIDTH };
        public PositionGroupVM BR { get; } = new PositionGroupVM() { Side = Side.RIGHT, Pos = Pos.FULLWIDTH };
        public PositionGroupVM MID { get; } = new PositionGroupVM() { Side = Side.CENTRE, Pos = Pos.FRONT };
        public PositionGroupVM RMID { get; } = new PositionGroupVM() { Side = Side.CENTRE, Pos = Pos.REAR };
        public PositionGroupVM FLSur { get; } = new PositionGroupVM() { Side = Side.LEFT, Pos = Pos.FRONTSIDE };
        public PositionGroupVM FRSur { get; } = new PositionGroupVM() { Side = Side.RIGHT, Pos = Pos.FRONTSIDE };
        public PositionGroupVM RLSur { get; } = new PositionGroupVM() { Side = Side.LEFT, Pos = Pos.REARSIDE };
        public PositionGroupVM RRSur { get; } = new PositionGroupVM() { Side = Side.RIGHT, Pos = Pos.REARSIDE };
        public PositionGroupVM STARFL { get; } = new PositionGroupVM() { Side = Side.LEFT, Pos = Pos.STARFRONT };
        public PositionGroupVM STARFR { get; } = new PositionGroupVM() { Side = Side.RIGHT, Pos = Pos.STARFRONT };
        public PositionGroupVM STARCL { get; } = new PositionGroupVM() { Side = Side.LEFT, Pos = Pos.STARFULLWIDTH };
        public PositionGroupVM STARCR { get; } = new PositionGroupVM() { Side = Side.RIGHT, Pos = Pos.STARFULLWIDTH };
        public PositionGroupVM STARRL { get; } = new PositionGroupVM() { Side = Side.LEFT, Pos = Pos.STARREAR };
        public PositionGroupVM STARRR { get; } = new PositionGroupVM() { Side = Side.RIGHT, Pos = Pos.STARREAR };
        public PositionGroupVM BASE { get; } = new PositionGroupVM() { Side = Side.NA, Pos = Pos.FULLWIDTH };

        public CarChannelViewModel(OutputTypePopupViewVM define)
        {
            this.define = define;
            Groups = new ObservableCollection<PositionGroupVM>()
            {
                FL, FR,
                RL, RR,
                BL, BR,
                MID, RMID,
                FLSur, FRSur,
                RLSur, RRSur,
                STARFL, STARFR,
                STARCL,STARCR,
                STARRL,STARRR,
                BASE
            };
        }

        /// <summary>
        /// Empties each group's channel list but keeps the group objects themselves in place.
        /// </summary>
        public void Clear()
        {
            foreach (var g in Groups)
            {
                g.Channels.Clear();
            }
        }

        public void SelectedChannelChanged(IOutputChannelData current)
        {
        }

        public bool ShowChannelData { get; set; } = true;

        /// <summary>
        /// Each channel's OutputType must have an entry in outputTypeDefines, since every channel
        /// is looked up for every group. Within a group, channels keep their order from
        /// OutputChannelDatas. For example, a channel whose definition is LEFT and REARSIDE ends up
        /// only in RLSur.
        /// </summary>
        public void Refresh(IDeviceData devData)
        {
            Clear();
            var outputTypeDefines = define.outputTypeDefines;
            foreach (PositionGroupVM grp in Groups)
            {
                foreach (IOutputChannelData ch in devData.OutputChannelDatas.Where(x => outputTypeDefines[x.OutputType].Side == grp.Side && outputTypeDefines[x.OutputType].Pos == grp.Pos))
                {
                    // channel is null when the data object is not an OutputChannelData, and every
                    // entry starts inactive.
                    grp.Channels.Add(
                           new ChannelPositionVM()
                           {
                               channelNo = ch.OutputChannelNo,
                               Active = false,
                               channel = ch as OutputChannelData,
                               Position = outputTypeDefines[ch.OutputType]
                           }
                           );
                }
            }
        }
    }
}
