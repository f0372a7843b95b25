using ACME.Base;
using ACME.Communicate;
using ACME.Device;
using ACME.Interface;
using DspStandIn;
using Xunit;

namespace ACME.Tests
{
    /// <summary>
    /// The identities that pick the box and describe it, and DeviceDescription's rules.
    /// </summary>
    public class DeviceDescriptionTests
    {
        private static HIDConnectPoint BoxPoint()
        {
            return new HIDConnectPoint(new DspBox(0x0102, 1, 3, "ACME", "DSP-1220", "2.1.0", "BT-5.0"));
        }

        [Fact]
        public void Identities_match_the_box_on_VID_PID_and_report_lengths()
        {
            var identity = new M1452Identity();
            HIDConnectPoint box = BoxPoint();
            Assert.True(identity.IsMatch(box));
            Assert.False(identity.IsMatch(new HIDConnectPoint() { VendorID = 0x13AA, ProductID = 0x1220, InputReportByteLength = 64, OutputReportByteLength = 65 }));
            Assert.False(identity.IsMatch(new HIDConnectPoint() { VendorID = 0x13AA, ProductID = 0x1221, InputReportByteLength = 65, OutputReportByteLength = 65 }));
            Assert.True(identity.IsMatch(@"\\?\usb#vid_13aa&pid_1220#dsp0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}"));
            Assert.False(identity.IsMatch(@"\\?\usb#vid_13ab&pid_1220#dsp0001"));
            Assert.False(identity.IsMatch((string)null));
            Assert.True(new HIDMatchRuleForACME(identity).IsMatch(@"\\?\USB#VID_13AA&PID_1220#X"));

            Assert.Null(identity.GetDefaultDescription(HIDConnectPoint.DummyAttribute));
            Assert.Null(new HIDMatchRuleForACME(identity).CreateDevice(HIDConnectPoint.DummyAttribute));
            var desc = (DeviceDescription)identity.GetDefaultDescription(box);
            Assert.Equal(typeof(M1452SDK), desc.DevClass);
            Assert.Equal(20u, desc.GainInCount);
            Assert.Equal(18u, desc.GainOutCount);
            Assert.Equal(6u, desc.ScenarioCount);
            Assert.Equal(0, desc.InputPositions[InputType.HIGH_1]);
            Assert.Equal(16, desc.InputPositions[InputType.BT_L]);
            Assert.Equal(19, desc.InputPositions[InputType.SPDIF_R]);
            Assert.IsType<M1452SDK>(identity.GetDeviceSDK(box));

            // the update identity counts its sources from 1
            var update = (DeviceDescription)new M1452UpdateIdentity().GetDefaultDescription(box);
            Assert.Equal(22u, update.GainInCount);
            Assert.Equal(1, update.InputPositions[InputType.HIGH_1]);
            Assert.Equal(17, update.InputPositions[InputType.BT_LEFT]);
        }

        [Fact]
        public void DataCompatible_needs_the_customer_id_version_and_protocol()
        {
            var desc = (DeviceDescription)new M1452Identity().GetDefaultDescription(BoxPoint());
            desc.CustomerId = 0x0102;
            desc.MCUVersion = "2.1.A";
            desc.Protocol = "1.3";
            Assert.True(desc.DataCompatible("2.1.a", "1.3", 1, 2));
            Assert.False(desc.DataCompatible("2.1.A", "1.3", 2, 2));
            Assert.False(desc.DataCompatible("2.1.A", "1.3", 1, 3));
            Assert.False(desc.DataCompatible("2.1.B", "1.3", 1, 2));
            Assert.False(desc.DataCompatible("2.1.A", "1.4", 1, 2));
            Assert.False(desc.DataCompatible(null, "1.3", 1, 2));
        }

        [Fact]
        public void IfSupport_answers_by_the_rule_name_before_a_colon()
        {
            var desc = (DeviceDescription)new M1452Identity().GetDefaultDescription(BoxPoint());
            Assert.True(desc.IfSupport("encrypt").Support);
            Assert.True(desc.IfSupport("encrypt:anything").Support);
            Assert.True(desc.IfSupport("otgcharge").Support);
            Assert.False(desc.IfSupport("noiselevel2").Support);
            Assert.False(desc.IfSupport("voltagesensor").Support);
            Assert.False(desc.IfSupport("no such rule").Support);

            Assert.True(desc.IfSupport("user_set_aux").Support);
            desc.EnableConfigInputTypeByUser = 0;
            Assert.False(desc.IfSupport("user_set_aux").Support);

            Assert.True(desc.IfSupport("more_than_10in").Support);
            desc.ProtocalGainInCount = 10;
            Assert.False(desc.IfSupport("more_than_10in").Support);
        }
    }
}
