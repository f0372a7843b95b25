/*
 * Builds the catalogue of loudspeaker output types offered in an output-channel type picker, and
 * works out for one shown channel which types are in use and which can still be chosen. The
 * constructor makes one OutputTypeSelectVM per OutputType value in a dictionary, then places those
 * same instances into display groups by position and back-links each grouped item to its group and
 * to this view model. RefreshStatus reads the device's channel list and writes three flags onto
 * every dictionary entry: used by the shown channel, used by any channel, and selectable now.
 * CurrentShowChNo must be set before RefreshStatus is called.
 */
using ACME.Base;
using System;
using ACME.Interface;
using System.Linq;
using System.Collections.Generic;
using PropertyChanged;


namespace ACME.ViewModel
{
    /// <summary>
    /// PropertyChanged.Fody weaves change notification into the public auto-properties, so bindings
    /// see a property being reassigned; changes inside the list or dictionary a property holds
    /// raise no notification from this class.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class OutputTypePopupViewVM
    {

        /// <summary>
        /// Index into IDeviceData.OutputChannelDatas of the channel whose picker is shown.
        /// RefreshStatus reads Value, so it throws InvalidOperationException while this is null,
        /// and the int cast must land inside the channel list.
        /// </summary>
        public uint? CurrentShowChNo { get; set; }
        public OutputTypeSelectGroup ActiveGroup { get; set; }
        /// <summary>
        /// Order of this list is the order the groups are added in the constructor.
        /// </summary>
        public List<OutputTypeSelectGroup> outputTypeSelectGroups { get; set; }
        /// <summary>
        /// Holds one OutputTypeSelectVM per output type. The group children reference these same
        /// objects, so flags that RefreshStatus writes through this dictionary are seen through the
        /// groups as well.
        /// </summary>
        public Dictionary<OutputType, OutputTypeSelectVM> outputTypeDefines { get; set; }
        /// <summary>
        /// Every value of the OutputType enum, read once per instance. Enum.GetValues returns them
        /// sorted by underlying value, not by declaration order.
        /// </summary>
        public OutputType[] AllOutputType { get; } = (OutputType[])Enum.GetValues(typeof(OutputType));

        /// <summary>
        /// All setup happens here, so a new instance already has its full catalogue, groups and
        /// back-links, and only needs CurrentShowChNo and a RefreshStatus call.
        /// </summary>
        public OutputTypePopupViewVM()
        {
            // A collection initializer calls Add, so a repeated key throws ArgumentException at
            // construction. ExcludeOutputType lists the types an entry blocks on other channels
            // while another channel holds it. Every single-band, two-band and ML left/right entry
            // lists only itself, so it can sit on one channel at a time. Full-range (HML), center,
            // subwoofer, surround, height and None entries have empty lists, so any number of
            // channels may share them. DisplayText is the short label shown inside a group, for
            // example 高频, and ItemText adds the position prefix, as in 前左高频.
            outputTypeDefines = new Dictionary<OutputType, OutputTypeSelectVM>()
            {
                { OutputType.None,new OutputTypeSelectVM { DisplayText="自定义",ItemText="自定义",OutputType=OutputType.None,Side=Side.None,Pos=Pos.None,ExcludeOutputType =new List<OutputType>()} },
                { OutputType.FrontLeftH,new OutputTypeSelectVM { DisplayText="高频",ItemText="前左高频",OutputType=OutputType.FrontLeftH,Side=Side.FrontLeft,Pos=Pos.Front,Freq=Freq.H,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontLeftH} } },
                { OutputType.FrontLeftM,new OutputTypeSelectVM { DisplayText="中频",ItemText="前左中频",OutputType=OutputType.FrontLeftM,Side=Side.FrontLeft,Pos=Pos.Front,Freq=Freq.M,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontLeftM} } },
                { OutputType.FrontLeftL,new OutputTypeSelectVM { DisplayText="低频",ItemText="前左低频",OutputType=OutputType.FrontLeftL,Side=Side.FrontLeft,Pos=Pos.Front,Freq=Freq.L,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontLeftL} } },
                { OutputType.FrontLeftHM,new OutputTypeSelectVM { DisplayText="中高频",ItemText="前左中高频",OutputType=OutputType.FrontLeftHM,Side=Side.FrontLeft,Pos=Pos.Front,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontLeftHM} } },
                { OutputType.FrontLeftML,new OutputTypeSelectVM { DisplayText="中低频",ItemText="前左中低频",OutputType=OutputType.FrontLeftML,Side=Side.FrontLeft,Pos=Pos.Front,Freq=Freq.ML,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontLeftML} } },
                { OutputType.FrontLeftHML,new OutputTypeSelectVM { DisplayText="全频",ItemText="前左全频",OutputType=OutputType.FrontLeftHML,Side=Side.FrontLeft,Pos=Pos.Front,Freq=Freq.HML,ExcludeOutputType =new List<OutputType>(){ } } },

                { OutputType.FrontRightH,new OutputTypeSelectVM { DisplayText="高频",ItemText="前右高频",OutputType=OutputType.FrontRightH,Side=Side.FrontRight,Pos=Pos.Front,Freq=Freq.H,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontRightH} } },
                { OutputType.FrontRightM,new OutputTypeSelectVM { DisplayText="中频",ItemText="前右中频",OutputType=OutputType.FrontRightM,Side=Side.FrontRight,Pos=Pos.Front,Freq=Freq.M,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontRightM} } },
                { OutputType.FrontRightL,new OutputTypeSelectVM { DisplayText="低频",ItemText="前右低频",OutputType=OutputType.FrontRightL,Side=Side.FrontRight,Pos=Pos.Front,Freq=Freq.L,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontRightL} } },
                { OutputType.FrontRightHM,new OutputTypeSelectVM { DisplayText="中高频",ItemText="前右中高频",OutputType=OutputType.FrontRightHM,Side=Side.FrontRight,Pos=Pos.Front,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontRightHM} } },
                { OutputType.FrontRightML,new OutputTypeSelectVM { DisplayText="中低频",ItemText="前右中低频",OutputType=OutputType.FrontRightML,Side=Side.FrontRight,Pos=Pos.Front,Freq=Freq.ML,ExcludeOutputType =new List<OutputType>(){ OutputType.FrontRightML} } },
                { OutputType.FrontRightHML,new OutputTypeSelectVM { DisplayText="全频",ItemText="前右全频",OutputType=OutputType.FrontRightHML,Side=Side.FrontRight,Pos=Pos.Front,Freq=Freq.HML,ExcludeOutputType =new List<OutputType>(){ } } },

                { OutputType.BackLeftH,new OutputTypeSelectVM { DisplayText="高频",ItemText="后左高频",OutputType=OutputType.BackLeftH,Side=Side.FrontLeft,Pos=Pos.Back,Freq=Freq.H,ExcludeOutputType =new List<OutputType>(){ OutputType.BackLeftH} } },
                { OutputType.BackLeftM,new OutputTypeSelectVM { DisplayText="中频",ItemText="后左中频",OutputType=OutputType.BackLeftM,Side=Side.FrontLeft,Pos=Pos.Back,Freq=Freq.M,ExcludeOutputType =new List<OutputType>(){ OutputType.BackLeftM} } },
                { OutputType.BackLeftL,new OutputTypeSelectVM { DisplayText="低频",ItemText="后左低频",OutputType=OutputType.BackLeftL,Side=Side.FrontLeft,Pos=Pos.Back,Freq=Freq.L,ExcludeOutputType =new List<OutputType>(){ OutputType.BackLeftL} } },
                { OutputType.BackLeftHM,new OutputTypeSelectVM { DisplayText="中高频",ItemText="后左中高频",OutputType=OutputType.BackLeftHM,Side=Side.FrontLeft,Pos=Pos.Back,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){ OutputType.BackLeftHM} } },
                { OutputType.BackLeftML,new OutputTypeSelectVM { DisplayText="中低频",ItemText="后左中低频",OutputType=OutputType.BackLeftML,Side=Side.FrontLeft,Pos=Pos.Back,Freq=Freq.ML,ExcludeOutputType =new List<OutputType>(){ OutputType.BackLeftML} } },
                { OutputType.BackLeftHML,new OutputTypeSelectVM { DisplayText="全频",ItemText="后左全频",OutputType=OutputType.BackLeftHML,Side=Side.FrontLeft,Pos=Pos.Back,Freq=Freq.HML,ExcludeOutputType =new List<OutputType>(){ } } },

                { OutputType.BackRightH,new OutputTypeSelectVM { DisplayText="高频",ItemText="后右高频",OutputType=OutputType.BackRightH,Side=Side.FrontRight,Pos=Pos.Back,Freq=Freq.H,ExcludeOutputType =new List<OutputType>(){OutputType.BackRightH} } },
                { OutputType.BackRightM,new OutputTypeSelectVM { DisplayText="中频",ItemText="后右中频",OutputType=OutputType.BackRightM,Side=Side.FrontRight,Pos=Pos.Back,Freq=Freq.M,ExcludeOutputType =new List<OutputType>(){OutputType.BackRightM}  } },
                { OutputType.BackRightL,new OutputTypeSelectVM { DisplayText="低频",ItemText="后右低频",OutputType=OutputType.BackRightL,Side=Side.FrontRight,Pos=Pos.Back,Freq=Freq.L,ExcludeOutputType =new List<OutputType>(){ OutputType.BackRightL } } },
                { OutputType.BackRightHM,new OutputTypeSelectVM { DisplayText="中高频",ItemText="后右中高频",OutputType=OutputType.BackRightHM,Side=Side.FrontRight,Pos=Pos.Back,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){ OutputType.BackRightHM} } },
                { OutputType.BackRightML,new OutputTypeSelectVM { DisplayText="中低频",ItemText="后右中低频",OutputType=OutputType.BackRightML,Side=Side.FrontRight,Pos=Pos.Back,Freq=Freq.ML,ExcludeOutputType =new List<OutputType>(){OutputType.BackRightML}  } },
                { OutputType.BackRightHML,new OutputTypeSelectVM { DisplayText="全频",ItemText="后右全频",OutputType=OutputType.BackRightHML,Side=Side.FrontRight,Pos=Pos.Back,Freq=Freq.HML,ExcludeOutputType =new List<OutputType>(){ } } },

                { OutputType.CenterH,new OutputTypeSelectVM { DisplayText="高频",ItemText="中置高频",OutputType=OutputType.CenterH,Side=Side.Center,Pos=Pos.Front,Freq=Freq.H,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.CenterM,new OutputTypeSelectVM { DisplayText="中频",ItemText="中置中频",OutputType=OutputType.CenterM,Side=Side.Center,Pos=Pos.Front,Freq=Freq.M,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.CenterL,new OutputTypeSelectVM { DisplayText="低频",ItemText="中置低频",OutputType=OutputType.CenterL,Side=Side.Center,Pos=Pos.Front,Freq=Freq.L,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.CenterHM,new OutputTypeSelectVM { DisplayText="中高频",ItemText="中置中高频",OutputType=OutputType.CenterHM,Side=Side.Center,Pos=Pos.Front,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.CenterML,new OutputTypeSelectVM { DisplayText="中低频",ItemText="中置中低频",OutputType=OutputType.CenterML,Side=Side.Center,Pos=Pos.Front,Freq=Freq.ML,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.CenterHML,new OutputTypeSelectVM { DisplayText="全频",ItemText="中置全频",OutputType=OutputType.CenterHML,Side=Side.Center,Pos=Pos.Front,Freq=Freq.HML,ExcludeOutputType =new List<OutputType>(){} } },


                { OutputType.RearCenterH,new OutputTypeSelectVM { DisplayText="高频",ItemText="后中置高频",OutputType=OutputType.RearCenterH,Side=Side.Center,Pos=Pos.Back,Freq=Freq.H,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.RearCenterM,new OutputTypeSelectVM { DisplayText="中频",ItemText="后中置中频",OutputType=OutputType.RearCenterM,Side=Side.Center,Pos=Pos.Back,Freq=Freq.M,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.RearCenterL,new OutputTypeSelectVM { DisplayText="低频",ItemText="后中置低频",OutputType=OutputType.RearCenterL,Side=Side.Center,Pos=Pos.Back,Freq=Freq.L,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.RearCenterHM,new OutputTypeSelectVM { DisplayText="中高频",ItemText="后中置中高频",OutputType=OutputType.RearCenterHM,Side=Side.Center,Pos=Pos.Back,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.RearCenterML,new OutputTypeSelectVM { DisplayText="中低频",ItemText="后中置中低频",OutputType=OutputType.RearCenterML,Side=Side.Center,Pos=Pos.Back,Freq=Freq.ML,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.RearCenterHML,new OutputTypeSelectVM { DisplayText="全频",ItemText="后中置全频",OutputType=OutputType.RearCenterHML,Side=Side.Center,Pos=Pos.Back,Freq=Freq.HML,ExcludeOutputType =new List<OutputType>(){} } },


                { OutputType.SUBL,new OutputTypeSelectVM { DisplayText="左",ItemText="左超低",OutputType=OutputType.SUBL,Side=Side.FrontLeft,Pos=Pos.Subwoofers,Freq=Freq.SUB,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.SUBR,new OutputTypeSelectVM { DisplayText="右",ItemText="右超低",OutputType=OutputType.SUBR,Side=Side.FrontRight,Pos=Pos.Subwoofers,Freq=Freq.SUB,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.SUB,new OutputTypeSelectVM { DisplayText="超低",OutputType=OutputType.SUB,Side=Side.None,Pos=Pos.Subwoofers,Freq=Freq.SUB,ExcludeOutputType =new List<OutputType>(){} } },

                { OutputType.SurroundL,new OutputTypeSelectVM { DisplayText="环绕前左",ItemText="环绕前左",OutputType=OutputType.SurroundL,Side=Side.FrontLeft,Pos=Pos.Side,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.SurroundR,new OutputTypeSelectVM { DisplayText="环绕前右",ItemText="环绕前右",OutputType=OutputType.SurroundR,Side=Side.FrontRight,Pos=Pos.Side,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.SurroundBackL,new OutputTypeSelectVM { DisplayText="环绕后左",ItemText="环绕后左",OutputType=OutputType.SurroundBackL,Side=Side.FrontLeft,Pos=Pos.Surround,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.SurroundBackR,new OutputTypeSelectVM { DisplayText="环绕后右",ItemText="环绕后右",OutputType=OutputType.SurroundBackR,Side=Side.FrontRight,Pos=Pos.Surround,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },


                { OutputType.HeightFrontL,new OutputTypeSelectVM { DisplayText="星空前左",ItemText="星空前左",OutputType=OutputType.HeightFrontL,Side=Side.FrontLeft,Pos=Pos.DolbyAtmos,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.HeightFrontR,new OutputTypeSelectVM { DisplayText="星空前右",ItemText="星空前右",OutputType=OutputType.HeightFrontR,Side=Side.FrontRight,Pos=Pos.DolbyAtmos,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },

                { OutputType.HeightRearL,new OutputTypeSelectVM { DisplayText="星空后左",ItemText="星空后左",OutputType=OutputType.HeightRearL,Side=Side.FrontLeft,Pos=Pos.DolbyAtmosRear,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.HeightRearR,new OutputTypeSelectVM { DisplayText="星空后右",ItemText="星空后右",OutputType=OutputType.HeightRearR,Side=Side.FrontRight,Pos=Pos.DolbyAtmosRear,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },

                { OutputType.HeightMiddleL,new OutputTypeSelectVM { DisplayText="星空中左",ItemText="星空中左",OutputType=OutputType.HeightMiddleL,Side=Side.FrontLeft,Pos=Pos.DolbyAtmosMiddle,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },
                { OutputType.HeightMiddleR,new OutputTypeSelectVM { DisplayText="星空中右",ItemText="星空中右",OutputType=OutputType.HeightMiddleR,Side=Side.FrontRight,Pos=Pos.DolbyAtmosMiddle,Freq=Freq.HM,ExcludeOutputType =new List<OutputType>(){} } },


            };
            // Groups are built after the dictionary because each child is fetched from it by key.
            outputTypeSelectGroups = new List<OutputTypeSelectGroup>();


            // Children come from the dictionary indexer, so a type missing from outputTypeDefines
            // throws KeyNotFoundException here. The order of the children is the order they are
            // listed.
            outputTypeSelectGroups.Add(new OutputTypeSelectGroup
            {
                Title = "前左",
                Side = Side.FrontLeft,
                Pos = Pos.Front,
                children = new List<OutputTypeSelectVM>
                {
                    outputTypeDefines[OutputType.FrontLeftH],
                    outputTypeDefines[OutputType.FrontLeftM],
                    outputTypeDefines[OutputType.FrontLeftL],
                    outputTypeDefines[OutputType.FrontLeftHM],
                    outputTypeDefines[OutputType.FrontLeftML],
                    outputTypeDefines[OutputType.FrontLeftHML]
            }
            });
            outputTypeSelectGroups.Add(new OutputTypeSelectGroup
            {
                Title = "前右",
                Side = Side.FrontRight,
                Pos = Pos.Front,
                children = new List<OutputTypeSelectVM>
                {
                    outputTypeDefines[OutputType.FrontRightH],
                    outputTypeDefines[OutputType.FrontRightM],
                    outputTypeDefines[OutputType.FrontRightL],
                    outputTypeDefines[OutputType.FrontRightHM],
                    outputTypeDefines[OutputType.FrontRightML],
                    outputTypeDefines[OutputType.FrontRightHML]
            }
            });

            // Back groups reuse Side.FrontLeft and Side.FrontRight for left and right. Pos.Back is
            // the only field that tells them apart from the front groups, and their entries follow
            // the same pattern.
            outputTypeSelectGroups.Add(new OutputTypeSelectGroup
            {
                Title = "后左",
                Side = Side.FrontLeft,
                Pos =Pos.Back,
                children = new List<OutputTypeSelectVM>
                {
                    outputTypeDefines[OutputType.BackLeftH],
                    outputTypeDefines[OutputType.BackLeftM],
                    outputTypeDefines[OutputType.BackLeftL],
                    outputTypeDefines[OutputType.BackLeftHM],
                    outputTypeDefines[OutputType.BackLeftML],
                    outputTypeDefines[OutputType.BackLeftHML]
                   }
            });
            // Right-hand mirror of the back-left group. Its side is FrontRight and its position is
            // Back.
            outputTypeSelectGroups.Add(new OutputTypeSelectGroup
            {
                Title = "后右",
                Side = Side.FrontRight,
                Pos = Pos.Back,
                children = new List<OutputTypeSelectVM>
                {
                    outputTypeDefines[OutputType.BackRightH],
                    outputTypeDefines[OutputType.BackRightM],
                    outputTypeDefines[OutputType.BackRightL],
                    outputTypeDefines[OutputType.BackRightHM],
                    outputTypeDefines[OutputType.BackRightML],
                    outputTypeDefines[OutputType.BackRightHML]
            }
            });
            // One group holds both front center (Pos.Front) and rear center (Pos.Back) entries,
            // four of each. CenterHM, CenterML, RearCenterHM and RearCenterML are in the
            // dictionary but are not children here.
            outputTypeSelectGroups.Add(new OutputTypeSelectGroup
            {
                Title = "中置",
                Side = Side.Center,
                Pos = Pos.Front,
                children = new List<OutputTypeSelectVM>
                {
                    outputTypeDefines[OutputType.CenterH],
                    outputTypeDefines[OutputType.CenterM],
                    outputTypeDefines[OutputType.CenterL],
                    outputTypeDefines[OutputType.CenterHML],

                    outputTypeDefines[OutputType.RearCenterH],
                    outputTypeDefines[OutputType.RearCenterM],
                    outputTypeDefines[OutputType.RearCenterL],
                    outputTypeDefines[OutputType.RearCenterHML],
                    }
            });

            // Left, right and combined subwoofer entries. The combined SUB entry has Side.None,
            // and all three have empty exclusion lists.
            outputTypeSelectGroups.Add(new OutputTypeSelectGroup
            {
                Title = "超低",
                Side = Side.None,
                Pos = Pos.Subwoofers,
                children = new List<OutputTypeSelectVM>
                {
                    outputTypeDefines[OutputType.SUBL],
                    outputTypeDefines[OutputType.SUBR],
                    outputTypeDefines[OutputType.SUB],

                }
            });
            // The group itself has Side.None and Pos.None. Each child carries its own side, and
            // the children use Pos.Side for the front pair and Pos.Surround for the back pair.
            outputTypeSelectGroups.Add(new OutputTypeSelectGroup
            {
                Title = "环绕",
                Side =Side.None,
                Pos = Pos.None,
                children = new List<OutputTypeSelectVM>
                {
                    outputTypeDefines[OutputType.SurroundL],
                    outputTypeDefines[OutputType.SurroundR],
                    outputTypeDefines[OutputType.SurroundBackL],
                    outputTypeDefines[OutputType.SurroundBackR]
                }
            });
            // Same pattern for the height speakers. The children split across Pos.DolbyAtmos,
            // DolbyAtmosRear and DolbyAtmosMiddle, two to each position.
            outputTypeSelectGroups.Add(new OutputTypeSelectGroup
            {
                Title = "星空",
                Side = Side.None,
                Pos = Pos.None,
                children = new List<OutputTypeSelectVM>
                {
                    outputTypeDefines[OutputType.HeightFrontL],
                    outputTypeDefines[OutputType.HeightFrontR],
                    outputTypeDefines[OutputType.HeightRearL],
                    outputTypeDefines[OutputType.HeightRearR],
                    outputTypeDefines[OutputType.HeightMiddleL],
                    outputTypeDefines[OutputType.HeightMiddleR]
                }
            });
            // Runs after every group exists, so each back-link points at a finished group. Entries
            // that appear in no group get no Belong and no root from this loop. Those are None and
            // the center and rear-center HM and ML entries.
            foreach (var g in outputTypeSelectGroups)
            {
                foreach (var item in g.children)
                {
                    // If the same item were listed in two groups, the later group would win,
                    // because Belong is overwritten.
                    item.Belong = g;
                    // Gives each grouped item a reference back to this view model alongside its
                    // group.
                    item.root = this;
                }
            }
        }

        public void ReCreateStatus(IDeviceData data)
        {
        }

        /// <summary>
        /// Two passes over every dictionary entry. The first records which channels use each type.
        /// The second decides selectability from those records, so the second pass depends on the
        /// first being complete for all entries.
        /// </summary>
        public void RefreshStatus(IDeviceData data)
        {
            // Nullable.Value throws if no channel is set. An index past the end of the channel
            // list throws from the list's indexer.
            var outputChannelData = data.OutputChannelDatas[(int)CurrentShowChNo.Value];
            // Pass one covers all entries, including those in no group, so every entry's Used and
            // UsedByThis are current before pass two reads them.
            foreach (var selectVM in outputTypeDefines.Values)
            {
                // True only for the single type currently stored on the shown channel.
                selectVM.UsedByThis = outputChannelData.OutputType == selectVM.OutputType;
                // Any also scans the shown channel, so Used is true whenever UsedByThis is. A type
                // held only by other channels still gets Used true and UsedByThis false.
                selectVM.Used = selectVM.UsedByThis || data.OutputChannelDatas.Any(it => it.OutputType == selectVM.OutputType);
            }
            // Must follow pass one in full. Pass two reads the Used and UsedByThis flags of other
            // entries, not just the one being set.
            foreach (var selectVM in outputTypeDefines.Values)
            {
                // A type stays selectable when the shown channel already has it, or when no type
                // held by another channel lists it in its ExcludeOutputType. For example, if
                // channel 0 is FrontLeftH and channel 2 is shown, the FrontLeftH entry has
                // UsedByThis false, Used true, and its own list contains FrontLeftH, so
                // CurrentCanSet becomes false. FrontLeftHML has an empty list and is listed by no
                // other entry, so it stays selectable even when other channels use it.
                selectVM.CurrentCanSet = selectVM.UsedByThis || !outputTypeDefines.Values.Any(it => !it.UsedByThis && it.Used && it.ExcludeOutputType.Contains(selectVM.OutputType));
            }
        }
    }
}
