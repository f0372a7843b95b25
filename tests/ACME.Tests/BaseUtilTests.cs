using System;
using ACME.Base;
using Xunit;

namespace ACME.Tests
{
    /// <summary>
    /// The byte and number conversions that the wire format, the scene files and the views rest on.
    /// </summary>
    public class BaseUtilTests
    {
        [Fact]
        public void FillAt_writes_little_endian_fields_and_cuts_off_at_the_end()
        {
            var arr = new byte[6];
            arr.FillAt((ushort)0x1234, 0);
            arr.FillAt((ushort)0xABCD, 2, DataIntType.UINT32);
            Assert.Equal(new byte[] { 0x34, 0x12, 0xCD, 0xAB, 0, 0 }, arr);

            arr.FillAt(-2, 4, DataIntType.INT16);
            Assert.Equal(new byte[] { 0xFE, 0xFF }, arr.Slice(4, 2));

            arr.FillAt(0x12345u, 0, DataIntType.UINT16);
            Assert.Equal(new byte[] { 0x45, 0x23 }, arr.Slice(0, 2));

            // Past the end nothing is written and nothing throws.
            arr.FillAt(5, 0x11, 0x22, 0x33);
            Assert.Equal(0x11, arr[5]);
            arr.FillAt((byte)9, 6);
        }

        [Fact]
        public void Strings_are_padded_cut_and_end_at_zero_or_erased_bytes()
        {
            var arr = new byte[8];
            arr.FillAt("ABCDEFGHIJ", 0, 4);
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43, 0x44, 0, 0, 0, 0 }, arr);

            arr.FillAt("XY", 4, 3);
            Assert.Equal("XY", arr.GetString(4, 3));

            var flash = new byte[] { 0x36, 0x38, 0x31, 0x32, 0xFF, 0x41, 0x41, 0x41 };
            Assert.Equal("6812", flash.GetString(0, 7));
            Assert.Equal("", flash.GetString(0, 0));
        }

        [Fact]
        public void Words_convert_both_ways_and_reads_past_the_end_give_zero()
        {
            var words = new ushort[] { 0x0102, 0xFFFE, 7 };
            var bytes = ByteArrayUtil.UShortArrToByteArr(words);
            Assert.Equal(new byte[] { 0x02, 0x01, 0xFE, 0xFF, 7, 0 }, bytes);
            Assert.Equal(words, ByteArrayUtil.ByteArrToUShortArr(bytes));
            Assert.Equal(2, ByteArrayUtil.ByteArrToUShortArr(new byte[5]).Length);

            Assert.Equal(0x0201, bytes.GetUShort(0, false));
            Assert.Equal(0xFFFE, bytes.GetUShort(2u));
            Assert.Equal(0, bytes.GetUShort(5));
        }

        [Fact]
        public void Slice_compare_and_copy_keep_their_lengths()
        {
            var arr = new byte[] { 1, 2, 3, 4 };
            Assert.Equal(new byte[] { 3, 4, 0 }, arr.Slice(2, 3));
            Assert.Equal(arr, arr.Slice(0, 0));

            Assert.True(arr.CompairSame(new byte[] { 2, 3 }, 0, 1));
            Assert.False(arr.CompairSame(new byte[] { 3, 4, 5 }, 0, 2));
            Assert.False(arr.CompairSame(null));

            var dest = new byte[5];
            dest.FillArrFromArr(arr, 2, 1);
            Assert.Equal(new byte[] { 0, 0, 2, 3, 4 }, dest);
        }

        [Theory]
        [InlineData(2000u, 0.0)]
        [InlineData(1875u, -12.5)]
        [InlineData(1350u, -65.0)]
        [InlineData(100u, -65.0)]
        public void Gain_codes_are_tenths_of_a_dB_around_2000(uint code, double db)
        {
            Assert.Equal(db, CalcUtils.GainToDB(code));
            Assert.Equal(Math.Max(code, 1350u), CalcUtils.DBToGain(db));
        }

        [Fact]
        public void Gain_conversions_clamp_to_their_ranges()
        {
            Assert.Equal(2000u, CalcUtils.DBToGain(6));
            Assert.Equal(0.0, CalcUtils.Gain1000ToDB(5000));
            Assert.Equal(-6.0, CalcUtils.Gain1000ToDB(2048));
            Assert.Equal(-60.0, CalcUtils.Gain1000ToDB(0));
            Assert.Equal(4096u, CalcUtils.DBToGain1000(3));
            Assert.Equal(0u, CalcUtils.DBToGain1000(-80));
            Assert.Equal(2053u, CalcUtils.DBToGain1000(-6));
        }

        [Fact]
        public void CheckIntType_matches_the_exact_runtime_type()
        {
            Assert.Equal(DataIntType.UBYTE, IntUtils.CheckIntType((byte)1));
            Assert.Equal(DataIntType.INT16, IntUtils.CheckIntType((short)1));
            Assert.Equal(DataIntType.UINT32, IntUtils.CheckIntType(1u));
            Assert.Equal(DataIntType.INT64, IntUtils.CheckIntType(1L));
            Assert.Equal(DataIntType.NAN, IntUtils.CheckIntType(1.0m));
            Assert.Equal(DataIntType.NAN, IntUtils.CheckIntType(null));
        }
    }
}
