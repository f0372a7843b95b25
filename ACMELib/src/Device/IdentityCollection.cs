/*
 * Describes how to recognise one family of HID audio boards and how to build its default device
 * description. The abstract base matches a connect point by VID, PID and 65-byte input and output
 * report lengths, or a device-path tag by its "VID_xxxx&PID_xxxx" text. Each of the two concrete
 * identities returns fixed IDs and builds a DeviceDescription of channel counts, allowed sources
 * and filter slopes. It then maps input types to source positions. Both subclasses report the same
 * VID, PID and report lengths, so the match checks alone cannot tell them apart; the caller's
 * choice of identity decides which description is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACME.Communicate;
using ACME.Interface;
using ACME.Base;

namespace ACME.Device
{
    /// <summary>
    /// All manufacturers have its own indentification to mark they own product.
    /// There will be an unique PID, VID for one FW hardware design.
    /// They identification can be tracked by the firmware version or pcb board version
    /// </summary>
    public abstract class ACMEIdentity : IHIDIdentity, IConnectPointIdentity
    {
        /// <summary>
        /// Nullable, and a null PID never equals a non-null product ID in IsMatch.
        /// </summary>
        public abstract ushort? PID { get; set; }

        public abstract ushort? VID { get; set; }

        /// <summary>
        /// In both subclasses this returns null when the attribute does not match.
        /// </summary>
        public abstract IAudioAttribute GetDefaultDescription(IConnectPointAttribute attr);

        public abstract IDeviceSDK GetDeviceSDK(IConnectPointAttribute attr);

        /// <summary>
        /// Each subclass writes its own table of input-type-to-source positions into the given
        /// description.
        /// </summary>
        public abstract void SetDefaultInputTypes(DeviceDescription desc);

        public string ProductName { get; set; }

        public string ModelNo
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string SerialNo
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string IDTag
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string VersionString
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string Manufacturer
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// IsMatch requires the connect point's input report length to equal this value; a subclass
        /// overrides it to match a board with different report sizes.
        /// </summary>
        public virtual int IN_reportByteLength
        {
            get
            {
                return 65;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public virtual int OUT_reportByteLength
        {
            get
            {
                return 65;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ushort VersionNumber { get; set; }

        /// <summary>
        /// HIDMatchRuleForACME.CreateDevice reads this and opens the device with protocol checking
        /// turned off when it is true.
        /// </summary>
        public virtual bool SkipOpenCheck { get; set; }

        /// <summary>
        /// Try to check PID, VID, Report length is match.
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public bool IsMatch(IConnectPointAttribute attribute)
        {
            // The as-cast yields null for anything that is not an HIDConnectPoint, so such
            // attributes fall through to false.
            HIDConnectPoint connectPoint = attribute as HIDConnectPoint;
            if (connectPoint != null)
            {
                // All four values must agree. A null VID or PID on this identity makes its
                // comparison false, so the whole check fails.
                if (connectPoint.VendorID == VID
                    && connectPoint.ProductID == PID
                    && connectPoint.InputReportByteLength == IN_reportByteLength
                    && connectPoint.OutputReportByteLength == OUT_reportByteLength)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Try to check id is match with my PID,VID.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool IsMatch(string tag)
        {
            if (tag != null)
            {
                // With VID 0x13AA and PID 0x1220 the pattern is "VID_13AA&PID_1220". A null VID or
                // PID formats as empty text, leaving "VID_" or "PID_" with nothing after it.
                string match = string.Format("VID_{0:X4}&PID_{1:X4}", VID, PID);
                // Upper-casing the tag, whatever the current culture, lets lower-case device paths
                // match the upper-case hex pattern.
                return tag.ToUpperInvariant().Contains(match);
            }
            return false;
        }
    }

    /// <summary>
    /// We order a new board that modifily the ICs and memory capacity.
    /// </summary>
    public class M1452Identity : ACMEIdentity
    {
        public override ushort? VID
        {
            get
            {
                return 0x13AA;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override ushort? PID
        {
            get
            {
                return 0x1220;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds a new description on every call and ties it to the given attribute.
        /// </summary>
        public override IAudioAttribute GetDefaultDescription(IConnectPointAttribute attr)
        {
            // Also returns null for non-HID attributes, because IsMatch rejects them.
            if (IsMatch(attr) == false)
            {
                return null;
            }

            // Compared with the update identity, this one sets ProtocolVersion 19, 20 gain inputs,
            // DefaultQValue 430 and MinQValue 27. It also allows S/PDIF as an aux source and
            // explicitly turns off OTG and S/PDIF output display. DefaultEQFrequency takes the
            // 15-band table only when DEMO_EQCount is exactly 15; any other count gets the 31-band
            // table.
            DeviceDescription desc = new DeviceDescription()
            {
                DevClass = typeof(M1452SDK),
                ProtocolVersion = 19,
                Attr = attr,

                GainInCount = 20,//20 dsp inputs, 2 are unused.
                AnalogGainInCount = 16,//20 dsp inputs, 2 are unused.
                GainOutCount = 18,//18 dsp outputs, two are virtual channels. We useless.
                ProtocalGainOutCount = 18,//18 dsp outputs, two are virtual channels. We hate this.
                ProtocalAnalogGainInCount = 16,
                ProtocalGainInCount = 22, //22 dsp inputs! 20 real and 2 fake.We love the 2 fake choosen sc!nario.
                ScenarioCount = 6,

                EQCount = Consts.DEMO_EQCount,// 15// 31
                DefaultEQFrequency = Consts.DEMO_EQCount == 15 ? Consts.Default15EQFrequency : Consts.Default31EQFrequency,
                ExtraOutputCount = 2,
                DefaultQValue = 430,
                MinQValue = 27,
                DefaultBTVolumn = 30,
                DefaultInputGain = 0,
                DefaultOutputGain = 2000,

                AllowTotalVolumnSetting = true,

                AllowLineInSourceTypeSetting = true,
                AllowLineInSourceType = new List<LineInSourceType>()
                                            {                                                
                                                LineInSourceType.High,
                                                LineInSourceType.Low,
                                                LineInSourceType.BT,
                                                LineInSourceType.USB,
                                                LineInSourceType.S_PDIF,
                                } ,

                                AllowAuxLineInSourceType = new List<LineInSourceType>()
                                            {
                                                LineInSourceType.NoAux,
                                                LineInSourceType.High,
                                                LineInSourceType.Low,

                                                LineInSourceType.S_PDIF,
                                },
                AllowNoiseLevel = true,
                AllowAuxLineInSourceTypeSetting = true,

                AllowBlueTooth = true,
                AllowSPDIF = true,
                AllowUSB = true,
                AllowOTG = false,
                ShowSPDIFOut = false,


                Dummy = false,
                ForTest = false,
                DataEnable = true,
                UpdateEnable = false,
                NoiseLevelSwitchExists = true,
                EnableConfigInputTypeByUser= 2,
                AllowFilterSloper = new List<FilterSloperValue> () {
                    FilterSloperValue.dB2MoreFiltOctaveSlop,
                    FilterSloperValue.dB4MoreFiltOctaveSlop,
                    FilterSloperValue.dB8MoreFiltOctaveSlop,
                    FilterSloperValue.dB12MoreFiltOctaveSlop,
                    FilterSloperValue.dB16MoreFiltOctaveSlop,
                    FilterSloperValue.dB24MoreFiltOctaveSlop,
                    FilterSloperValue.dB36MoreFiltOctaveSlop,
                    FilterSloperValue.dB48MoreFiltOctaveSlop,
                    FilterSloperValue.dB96MoreFiltOctaveSlop,
                },
            };
            // Every input type except error starts at position -1 before the defaults are applied,
            // so any type not placed afterwards keeps -1.
            foreach ( InputType typeValue in Enum.GetValues(typeof(InputType)))//For enum convert switch
            {
                if (typeValue != InputType.error)
                    desc.InputPositions[typeValue] = -1;
            }
            // This calls the description's own parameterless SetDefaultInputTypes, not the
            // override below in this class.
            desc.SetDefaultInputTypes();

            // desc.Attr is the same HIDConnectPoint object the caller passed, so the caller's
            // attribute also gets this MachineNumber.
            desc.Attr.MachineNumber = desc.DisplayModelString;
             
            return desc;
        }

        /// <summary>
        /// A new SDK object on every call; the attribute is ignored.
        /// </summary>
        public override IDeviceSDK GetDeviceSDK(IConnectPointAttribute attr)
        {
            return new M1452SDK();
        }

        /// <summary>
        /// Positions here are zero-based. The left high and Bluetooth inputs share position 16, and
        /// the right pair shares 17. LOW_RIGHT goes to 18 and LOW_LEFT to 19.
        /// </summary>
        public override void SetDefaultInputTypes(DeviceDescription desc)
        {
            desc.PutInputTypeToSource(16, InputType.HIGH_LEFT);
            desc.PutInputTypeToSource(16, InputType.BT_LEFT);
            desc.PutInputTypeToSource(18, InputType.LOW_RIGHT);
            desc.PutInputTypeToSource(17, InputType.HIGH_RIGHT);
            desc.PutInputTypeToSource(17, InputType.BT_RIGHT);
            desc.PutInputTypeToSource(19, InputType.LOW_LEFT);


            // HIGH_1 to HIGH_14 fill positions 0 to 13; for example, i = 3 parses "HIGH_3" and
            // places it at 2. Names the enum lacks are skipped by TryParse.
            for (int i = 1; i <= 14; i++)
            {
                InputType t;
                if (Enum.TryParse<InputType>(String.Format("HIGH_{0}", i), out t))
                {
                    desc.PutInputTypeToSource(i - 1, t);
                }
            }
            // LOW_1 and LOW_2 follow the high inputs at positions 14 and 15.
            for (int i = 1; i <= 2; i++)
            {
                InputType t;
                if (Enum.TryParse<InputType>(String.Format("LOW_{0}", i), out t))
                {
                    desc.PutInputTypeToSource(i - 1 + 14, t);
                }
            }
        }

    }

    /// <summary>
    /// We order a new board that modifily the ICs and memory capacity.
    /// </summary>
        public class M1452UpdateIdentity : ACMEIdentity
    {
        public override ushort? VID
        {
            get
            {
                return 0x13AA;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override ushort? PID
        {
            get
            {
                return 0x1220;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Same matching rule as M1452Identity: returns null on any mismatch, otherwise a new
        /// description tied to the attribute.
        /// </summary>
        public override IAudioAttribute GetDefaultDescription(IConnectPointAttribute attr)
        {
            if (IsMatch(attr) == false)
            {
                return null;
            }

            // Differs from M1452Identity: 22 gain inputs, DefaultQValue 43, no ProtocolVersion or
            // MinQValue, no S/PDIF in the aux list, and OTG and S/PDIF output left at whatever
            // DeviceDescription gives by default.
            DeviceDescription desc = new DeviceDescription()
            {
                DevClass = typeof(M1452SDK),
                Attr = attr,

                GainInCount = 22,//20 dsp inputs
                AnalogGainInCount = 16,//20 dsp inputs
                GainOutCount = 18,//18 dsp outputs, two are virtual channels. We useless.
                ProtocalGainOutCount = 18,//18 dsp outputs, two are virtual channels. We hate this.
                ProtocalAnalogGainInCount = 16,
                ProtocalGainInCount = 22, //22 dsp inputs! 20 real and 2 fake.We love the 2 fake choosen sc!nario.
                ScenarioCount = 6,

                EQCount = Consts.DEMO_EQCount,// 15// 31
                DefaultEQFrequency = Consts.DEMO_EQCount == 15 ? Consts.Default15EQFrequency : Consts.Default31EQFrequency,
                ExtraOutputCount = 2,
                DefaultQValue = 43,
                DefaultBTVolumn = 30,
                DefaultInputGain = 0,
                DefaultOutputGain = 2000,

                AllowTotalVolumnSetting = true,

                AllowLineInSourceTypeSetting = true,
                AllowLineInSourceType = new List<LineInSourceType>()
                                            {                                                
                                                LineInSourceType.High,
                                                LineInSourceType.Low,
                                                LineInSourceType.BT,
                                                LineInSourceType.USB,
                                                LineInSourceType.S_PDIF,
                                } ,

                                AllowAuxLineInSourceType = new List<LineInSourceType>()
                                            {
                                                LineInSourceType.NoAux,
                                                LineInSourceType.High,
                                                LineInSourceType.Low,
                                },
                AllowNoiseLevel = true,
                AllowAuxLineInSourceTypeSetting = true,


                AllowBlueTooth = true,
                AllowSPDIF = true,
                AllowUSB = true,


                Dummy = false,
                ForTest = false,
                DataEnable = true,
                UpdateEnable = false,
                NoiseLevelSwitchExists = true,
                AllowFilterSloper = new List<FilterSloperValue> () {
                    FilterSloperValue.dB2MoreFiltOctaveSlop,
                    FilterSloperValue.dB4MoreFiltOctaveSlop,
                    FilterSloperValue.dB8MoreFiltOctaveSlop,
                    FilterSloperValue.dB12MoreFiltOctaveSlop,
                    FilterSloperValue.dB16MoreFiltOctaveSlop,
                    FilterSloperValue.dB24MoreFiltOctaveSlop,
                    FilterSloperValue.dB36MoreFiltOctaveSlop,
                    FilterSloperValue.dB48MoreFiltOctaveSlop,
                    FilterSloperValue.dB96MoreFiltOctaveSlop,
                },
            };
            // Unlike M1452Identity, unplaced input types start at position 0 here, not -1.
            foreach (InputType typeValue in Enum.GetValues(typeof(InputType)))//For enum convert switch
            {
                if (typeValue != InputType.error)
                    desc.InputPositions[typeValue] = 0;
            }
            // Calls this class's override directly, so the one-based table below is the one
            // applied.
            SetDefaultInputTypes(desc);
            // As in M1452Identity, this writes MachineNumber onto the caller's own attribute
            // object.
            desc.Attr.MachineNumber = desc.DisplayModelString;

            return desc;
        }

        public override IDeviceSDK GetDeviceSDK(IConnectPointAttribute attr)
        {
            return new M1452SDK();
        }

        /// <summary>
        /// Positions here are one higher than in M1452Identity. Left high and Bluetooth share 17,
        /// the right pair shares 18, LOW_RIGHT goes to 19 and LOW_LEFT to 20.
        /// </summary>
        public override void SetDefaultInputTypes(DeviceDescription desc)
        {
            desc.PutInputTypeToSource(17, InputType.HIGH_LEFT);
            desc.PutInputTypeToSource(17, InputType.BT_LEFT);
            desc.PutInputTypeToSource(19, InputType.LOW_RIGHT);
            desc.PutInputTypeToSource(18, InputType.HIGH_RIGHT);
            desc.PutInputTypeToSource(18, InputType.BT_RIGHT);
            desc.PutInputTypeToSource(20, InputType.LOW_LEFT);


            for (int i = 1; i <= 14; i++)
            {
                InputType t;
                if (Enum.TryParse<InputType>(String.Format("HIGH_{0}", i), out t))
                {
                    // HIGH_i goes to position i, so HIGH_1 to HIGH_14 fill 1 to 14 and none of
                    // these calls places anything at 0.
                    desc.PutInputTypeToSource(i , t);
                }
            }
            for (int i = 1; i <= 2; i++)
            {
                InputType t;
                if (Enum.TryParse<InputType>(String.Format("LOW_{0}", i), out t))
                {
                    // LOW_1 and LOW_2 land at 15 and 16, just after the high inputs.
                    desc.PutInputTypeToSource(i + 14, t);
                }
            }
        }

    }

}
