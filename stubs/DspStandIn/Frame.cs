// Stand-in for the DSP box: the codes of README's "Wire format" section, as the box reads them.
namespace DspStandIn
{
    public static class Frame
    {
        public const byte Sync1 = 0x55;
        public const byte Sync2 = 0xAA;

        public const byte WriteWords = 0x01;
        public const byte ReadWords = 0x02;
        public const byte SaveScene = 0x10;
        public const byte LoadScene = 0x11;
        public const byte FactoryReset = 0x12;
        public const byte UpdateMode = 0x13;
        public const byte UpgradeBegin = 0x20;
        public const byte UpgradeErase = 0x21;
        public const byte UpgradeWrite = 0x22;
        public const byte UpgradeRead = 0x23;
        public const byte UpgradeFinish = 0x24;
        public const byte UpgradeReboot = 0x25;
        public const byte ReadIdentity = 0x30;
        public const byte Broadcast = 0x80;

        public const byte Ok = 0;
        public const byte WrongFunction = 2;
        public const byte BadParam = 4;
        public const byte BadLength = 5;
        public const byte NotSupport = 9;
        public const byte OutOfIndex = 12;
        public const byte BadCrc = 13;
    }
}
