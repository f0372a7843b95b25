/*
 * Holds plain settings with no logic of their own: two public count fields start at 10 and 31,
 * UseOldPairSyncPolicy starts true, and every other property keeps its type's default.
 */
using ACME.Base;

namespace ACME {
    public class ContextSetting {
        public uint DefaultGainInCount = 10;
        public uint DefaultEQCount = 31;

        public string OEMCompanyName { get; set; }
        public string SupportModelPrefix { get; set; }

        public byte OEMHigh { get; set; }
        public byte[] OEMLow { get; set; }
        public bool SkipCheck { get; set; }

        public bool UseOldPairSyncPolicy { get; set; } = true;
        public bool Full { get; set; }
        public bool OnlySetId { get; set; }
        public bool UseConsole { get; set; }

        public string FixDemoModel { get; set; }
    }
}
