/*
 * Shared limits and defaults: fixed maximum counts as constants, and default EQ band tables of 15
 * and 31 rising values.
 */
namespace ACME.Base
{
    public class Consts
    {
        public const int MAX_EQCount = 31;
        public const int MAX_GainInCount = 22;
        public const int MAX_AnalogGainInCount =16;
        public const int MAX_GainOutCount = 18;
        public const int MAX_ScenarioCount = 6;
        public const int CalcFreqPointCount = 510;
        public const uint DefaultQValue = 30;
        public const int DefaultGain = 0;
        /// <summary>
        /// The two frequency tables are static arrays, not constants, so a change to an element is
        /// seen by every user; the 31-entry table matches MAX_EQCount.
        /// </summary>
        public static uint[] Default15EQFrequency = new uint[15] { 25, 40, 63, 100, 160, 250, 400, 630, 1000, 1600, 2500, 4000, 6300, 10000, 16000 };
        public static uint[] Default31EQFrequency = new uint[31] { 20,25,32,40,50,63,80,100,125,160,200,250,315,400,500,630,800,1000,1250,1600,2000,2500,3150,4000,5000,6300,8000,10000,12500,16000,20000 };

        /// <summary>
        /// The DEMO counts equal MAX_EQCount, MAX_GainInCount and MAX_GainOutCount, but they are
        /// mutable statics rather than constants.
        /// </summary>
        public static uint DEMO_EQCount = 31;
        public static uint DEMO_GainInCount = 22;
        public static uint DEMO_GainOutCount = 18;
        public static int DefaultNoiseLevel = -65;
    }
}
