using ACME.Communicate;
using ACME.Device;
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
            // The connect point takes its VID, PID and report lengths from the box, which reports
            // 65-byte input and output reports.
            return new HIDConnectPoint(BoxContext.NewBox());
        }

        [Fact]
        public void Identities_match_the_box_on_VID_PID_and_report_lengths()
        {
            var identity = new M1452Identity();
            HIDConnectPoint box = BoxPoint();
            Assert.True(identity.IsMatch(box));
            // Right VID and PID but a 64-byte input report is refused, so the report lengths are
            // part of the match.
            Assert.False(identity.IsMatch(new HIDConnectPoint() { VendorID = 0x13AA, ProductID = 0x1220, InputReportByteLength = 64, OutputReportByteLength = 65 }));
            // Only the PID differs here (0x1221), and it is refused.
            Assert.False(identity.IsMatch(new HIDConnectPoint() { VendorID = 0x13AA, ProductID = 0x1221, InputReportByteLength = 65, OutputReportByteLength = 65 }));
            // A device path matches on the vid_ and pid_ parts, even with a trailing interface
            // GUID.
            Assert.True(identity.IsMatch(@"\\?\usb#vid_13aa&pid_1220#dsp0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}"));
            Assert.False(identity.IsMatch(@"\\?\usb#vid_13ab&pid_1220#dsp0001"));
            // A null path gives false rather than an exception.
            Assert.False(identity.IsMatch((string)null));
            // Through the rule, an upper-case path matches too, so the path match ignores case.
            Assert.True(new HIDMatchRuleForACME(identity).IsMatch(@"\\?\USB#VID_13AA&PID_1220#X"));

            // The dummy attribute gets no description, and the rule creates no device for it.
            Assert.Null(identity.GetDefaultDescription(HIDConnectPoint.DummyAttribute));
            Assert.Null(new HIDMatchRuleForACME(identity).CreateDevice(HIDConnectPoint.DummyAttribute));
        }

        [Fact]
        public void DataCompatible_needs_the_customer_id_version_and_protocol()
        {
            // The description's identity fields are overwritten so the comparisons below have
            // known values.
            var desc = (DeviceDescription)new M1452Identity().GetDefaultDescription(BoxPoint());
            desc.CustomerId = 0x0102;
            desc.MCUVersion = "2.1.A";
            desc.Protocol = "1.3";
            // The version compares without case ("2.1.a" against "2.1.A"). The last two arguments
            // must equal CustomerId 0x0102 split into its high byte 1 and low byte 2.
            Assert.True(desc.DataCompatible("2.1.a", "1.3", 1, 2));
            // A high byte of 2 does not match 0x0102.
            Assert.False(desc.DataCompatible("2.1.A", "1.3", 2, 2));
            // A low byte of 3 does not match either.
            Assert.False(desc.DataCompatible("2.1.A", "1.3", 1, 3));
            Assert.False(desc.DataCompatible("2.1.B", "1.3", 1, 2));
            Assert.False(desc.DataCompatible("2.1.A", "1.4", 1, 2));
        }

        [Fact]
        public void IfSupport_answers_by_the_rule_name_before_a_colon()
        {
            var desc = (DeviceDescription)new M1452Identity().GetDefaultDescription(BoxPoint());
            Assert.True(desc.IfSupport("encrypt").Support);
            // Text after a colon is ignored, so "encrypt:anything" answers as "encrypt".
            Assert.True(desc.IfSupport("encrypt:anything").Support);
            Assert.True(desc.IfSupport("otgcharge").Support);
            Assert.False(desc.IfSupport("noiselevel2").Support);
            Assert.False(desc.IfSupport("voltagesensor").Support);
            // A name that is not a rule gives an unsupported answer rather than an error.
            Assert.False(desc.IfSupport("no such rule").Support);

            Assert.True(desc.IfSupport("user_set_aux").Support);
            // user_set_aux follows EnableConfigInputTypeByUser; setting it to 0 turns the rule
            // off.
            desc.EnableConfigInputTypeByUser = 0;
            Assert.False(desc.IfSupport("user_set_aux").Support);

            Assert.True(desc.IfSupport("more_than_10in").Support);
            // With a protocol input count of exactly 10 the "more than 10 inputs" rule is off.
            desc.ProtocalGainInCount = 10;
            Assert.False(desc.IfSupport("more_than_10in").Support);
        }
    }
}
