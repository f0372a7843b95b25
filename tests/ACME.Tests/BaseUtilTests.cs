/*
 * Each fact builds its own small arrays or numbers, runs the ACME.Base byte-array extensions
 * (FillAt, GetString, GetUTF8String, GetUShort) or CalcUtils' gain conversion on them, and
 * compares exact bytes or values. The facts share no state, so they can run in any order.
 */
using System;
using ACME.Base;
using Xunit;

namespace ACME.Tests
{
    /// <summary>
    /// The byte and number conversions that the upgrade's attribute page, the scene files and the
    /// relative gain links rest on.
    /// </summary>
    public class BaseUtilTests
    {
        [Fact]
        public void FillAt_writes_little_endian_fields_and_cuts_off_at_the_end()
        {
            var arr = new byte[6];
            // 0x1234 is stored low byte first, as 0x34 then 0x12. The UINT32 write that follows
            // puts 0xCD, 0xAB at bytes 2 and 3.
            arr.FillAt((ushort)0x1234, 0);
            arr.FillAt((ushort)0xABCD, 2, DataIntType.UINT32);
            Assert.Equal(new byte[] { 0x34, 0x12, 0xCD, 0xAB, 0, 0 }, arr);

            // -2 as a 16-bit two's-complement value is 0xFFFE, so bytes 4 and 5 become 0xFE, 0xFF.
            arr.FillAt(-2, 4, DataIntType.INT16);
            Assert.Equal(new byte[] { 0xFE, 0xFF }, new[] { arr[4], arr[5] });

            // As UINT16 only the low 16 bits of 0x12345 are kept: 0x2345 gives 0x45, 0x23, and the
            // 0x1 above them is dropped.
            arr.FillAt(0x12345u, 0, DataIntType.UINT16);
            Assert.Equal(new byte[] { 0x45, 0x23 }, new[] { arr[0], arr[1] });

            // Past the end nothing is written and nothing throws.
            arr.FillAt(5, 0x11, 0x22, 0x33);
            // Written from index 5 of a 6-byte array, only 0x11 fits. 0x22 and 0x33 would fall
            // past the end.
            Assert.Equal(0x11, arr[5]);
            // Index 6 equals the length, so the whole write lies past the end; the fact passes as
            // long as this does not throw.
            arr.FillAt((byte)9, 6);
        }

        [Fact]
        public void Strings_are_padded_cut_and_end_at_zero_or_erased_bytes()
        {
            var arr = new byte[8];
            arr.FillAt("ABCDEFGHIJ", 0, 4);
            // The ten-character string is cut to the 4-byte field. Bytes 4 to 7 were already zero,
            // so this also shows nothing past the field is touched.
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43, 0x44, 0, 0, 0, 0 }, arr);

            arr.FillAt("XY", 4, 3);
            // The 3-byte field holds "XY" and a trailing zero, and the read stops at that zero.
            Assert.Equal("XY", arr.GetString(4, 3));

            var flash = new byte[] { 0x36, 0x38, 0x31, 0x32, 0xFF, 0x41, 0x41, 0x41 };
            // The 0xFF at index 4 ends the read, so only the first four bytes make the string,
            // even though 7 were allowed.
            Assert.Equal("6812", flash.GetString(0, 7));
            // A zero-length field gives an empty string rather than throwing.
            Assert.Equal("", flash.GetString(0, 0));

            // A field that ends at the array's last byte keeps that byte.
            Assert.Equal("AAA", flash.GetString(5, 3));
            // The two bytes 0xC3, 0xA9 at index 1 decode together as one character.
            Assert.Equal("\u00e9", new byte[] { 0x41, 0xC3, 0xA9 }.GetUTF8String(1, 2));
        }

        [Fact]
        public void GetUShort_reads_either_byte_order_and_past_the_end_gives_zero()
        {
            var bytes = new byte[] { 0x02, 0x01, 0xFE, 0xFF, 7, 0 };
            // With false the first byte is the high one: 0x02, 0x01 reads as 0x0201.
            Assert.Equal(0x0201, bytes.GetUShort(0, false));
            // The default order is little-endian: 0xFE, 0xFF reads as 0xFFFE.
            Assert.Equal(0xFFFE, bytes.GetUShort(2u));
            // At index 5 a second byte would lie past the end of the 6-byte array, and the result
            // is 0.
            Assert.Equal(0, bytes.GetUShort(5));
        }

        [Fact]
        public void Gain_codes_are_tenths_of_a_dB_around_2000_clamped_to_their_range()
        {
            // A code is 2000 plus tenths of a dB: 1875 is (1875 - 2000) / 10 = -12.5 dB, and back
            // again.
            Assert.Equal(-12.5, CalcUtils.GainToDB(1875));
            Assert.Equal(1875u, CalcUtils.DBToGain(-12.5));
            // Codes below 1350 are clamped: 100 reads as 1350, which is (1350 - 2000) / 10 = -65
            // dB.
            Assert.Equal(-65.0, CalcUtils.GainToDB(100));
            // -80 dB would be 1200 and is raised to the floor of 1350.
            Assert.Equal(1350u, CalcUtils.DBToGain(-80));
            // +6 dB would be 2060 and is held at the ceiling of 2000, that is 0 dB.
            Assert.Equal(2000u, CalcUtils.DBToGain(6));
        }
    }
}
