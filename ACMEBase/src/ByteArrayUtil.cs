/*
 * Extension helpers that write bytes, integers, booleans and strings into a buffer at an offset,
 * read strings and 16-bit values back, and compare, slice and hex-dump arrays. Most writes go
 * through FillAt(arr, index, params byte[]), which stops wherever the destination or the source
 * ends first. The write helpers change the array in place and return it, so calls can chain.
 * Integer writes use BitConverter, so byte order follows the machine, little-endian on usual
 * platforms; GetUShort reads the same way unless big-endian is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ACME.Base {
    public static class ByteArrayUtil {
        /// <summary>
        /// 将指定值替换至数组内，从零开始
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="value"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] FillAt(this byte[] arr, byte value, int index = 0) {
            // An index at or past the end leaves the array unchanged.
            if (index < arr.Length) {
                arr[index] = value;
            }
            return arr;
        }
        /// <summary>
        /// 将值替换至数组内，从零开始
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] FillBytesAt(this byte[] arr, params byte[] value) {
            // Writes value from index 0, e.g. {1,2} into a 4-byte array changes only arr[0] and
            // arr[1].
            return FillAt(arr, 0, value);
        }

        public static byte[] FillAt(this byte[] arr, params byte[] value) {
            return FillAt(arr, 0, value);
        }

        public static byte[] FillAt(this byte[] arr, int index, params byte[] value) {
            // Copies the smaller of arr.Length - index and value.Length bytes: index 3, a 4-byte
            // value and a 5-byte array write only value[0] and value[1] into arr[3] and arr[4],
            // and the rest is dropped.
            for (int i = index, j = 0; i < arr.Length && j < value.Length; i++, j++) {
                arr[i] = value[j];
            }
            return arr;
        }

        public static byte[] FillAt(this byte[] arr, ushort value, int index = 0, DataIntType intType = DataIntType.UINT16) {
            switch (intType) {
                case DataIntType.UBYTE:
                    // Only the low byte is kept: 0x1234 is written as 0x34.
                    return FillAt(arr, (byte)value, index);
                case DataIntType.UINT16:
                    var valArray = BitConverter.GetBytes(value);
                    return FillAt(arr, index, valArray);
                case DataIntType.UINT32:
                    // Writes the two bytes of the ushort, then two zero bytes at index + 2, so the
                    // value fills a 4-byte field with its upper half cleared; 0x1234 at index 0
                    // gives 34 12 00 00 on a little-endian machine.
                    return FillAt(FillAt(arr, index, BitConverter.GetBytes(value)), index + 2, new byte[2]);
                default:
                    return arr;
            }
        }
        public static byte[] FillAt(this byte[] arr, uint value, int index = 0, DataIntType intType = DataIntType.UINT32) {
            if (intType == DataIntType.UINT32) {
                var valArray = BitConverter.GetBytes(value);
                return FillAt(arr, index, valArray);
            } else {
                // Any type other than UINT32 truncates the value to 16 bits and writes two bytes,
                // e.g. 0x00012345 becomes 0x2345.
                return FillAt(arr, (ushort)value, index, DataIntType.UINT16);
            }
        }
        public static byte[] FillAt(this byte[] arr, int value, int index = 0, DataIntType intType = DataIntType.INT32) {
            if (intType == DataIntType.INT32) {
                FillAt(arr, index, BitConverter.GetBytes(value));
            } else {
                // Any type other than INT32 writes the value cast to short, keeping only the low
                // 16 bits, so 70000 is written as 4464.
                FillAt(arr, index, BitConverter.GetBytes((short)value));
            }
            return arr;
        }


        public static byte[] FillAt(this byte[] arr, bool value, int index) {
            if (index < arr.Length) {
                arr[index] = (byte)(value ? 1 : 0);
            }
            return arr;
        }

        public static byte[] FillAt(this byte[] arr, string value, int index, int length = 0, Encoding encoding = null) {
            if (value == null) {
                value = "";
            }
            if (encoding == null) {
                encoding = Encoding.ASCII;
            }
            var d = encoding.GetBytes(value);
            byte[] t;
            // A null value becomes empty and the default encoding is ASCII. With length 5, "AB"
            // becomes 41 42 00 00 00; a longer encoding is kept whole here and is cut to length by
            // the copy count below.
            if (d.Length < length) {
                t = new byte[length];
                d.CopyTo(t, 0);
            } else {
                t = d;
            }
            // Length 0 copies the full encoding, otherwise exactly length bytes. Array.Copy does
            // not clip as the loop overload does, so a field running past the end of arr throws.
            Array.Copy(t, 0, arr, index, (length == 0) ? t.Length : length);
            return arr;
        }

        public static byte[] FillArrFromArr(this byte[] dest, byte[] src, int destStart, int srcStart = 0, int count = 0) {
            // Count 0 means the rest of src from srcStart. The loop below stops at the end of dest
            // but not at the end of src, so count must fit within src.
            if (count == 0) {
                count = src.Length - srcStart;
            }
            for (int d = destStart, s = 0; d < dest.Length && s < count; d++, s++) {
                dest[d] = src[s + srcStart];
            }
            return dest;
        }

        /// <summary>
        /// 将数组转为十六进制的可打印字符串
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static string toHexString(this byte[] arr, int index = 0, int length = 0) {
            // Length 0 means from index to the end of the array.
            if (length == 0) {
                length = arr.Length - index;
            }
            var ret = BitConverter.ToString(arr, index, length).Replace('-', ' ');
            // Each byte takes three characters, so 48 characters are 16 bytes. Longer dumps are
            // split into lines of 16 bytes, the first led by one tab and the others by three; 20
            // bytes give one full line, a newline, three tabs and then the last 4 bytes.
            if (length > 16) {
                var sb = new StringBuilder("\t");
                for (int i = 0; i < ret.Length; i += 48) {
                    if (i > 0) {
                        sb.Append("\t\t\t");
                    }
                    if (i + 48 < ret.Length) {
                        sb.Append(ret.Substring(i, 48));
                        sb.Append("\n");
                    } else {
                        sb.Append(ret.Substring(i));
                    }
                }
                ret = sb.ToString();
            } else {
                ret = "\t" + ret;
            }
            return ret;
        }

        public static string GetString(this byte[] arr, int index = 0, int length = 0) {
            if (length == 0) {
                return "";
            }
            // A window that runs past the end is clipped to the array; length 0 above returns
            // empty rather than reading to the end.
            if (index + length > arr.Length) {
                length = arr.Length - index;
            }
            // Stops at the first 0x00 or 0xFF byte, so a field padded with either reads only up to
            // its text: 41 42 00 43 gives "AB".
            for (int i = 0; i < length; i++) {
                var b = arr[i + index];
                if (b == 0 || b == 0xff) {
                    length = i;
                    break;
                }
            }
            return Encoding.ASCII.GetString(arr, index, length).Trim('\xff').Trim('\0');
        }

        public static string GetUTF8String(this byte[] arr, int index = 0, int length = 0) {
            if (length == 0) {
                return "";
            }
            if (index + length > arr.Length) {
                length = arr.Length - index;
            }
            // Uses the same clipping and 0x00/0xFF stop as GetString but decodes as UTF-8 without
            // trimming. Neither byte occurs inside a valid UTF-8 multi-byte character, so the stop
            // never splits one.
            for (int i = 0; i < length; i++) {
                var b = arr[i + index];
                if (b == 0 || b == 0xff) {
                    length = i;
                    break;
                }
            }
            return Encoding.UTF8.GetString(arr, index, length);
        }
        public static ushort GetUShort(this byte[] arr, int index, bool little_e = true) {
            // Two bytes are needed from index, so an index at or past Length - 1 returns 0 instead
            // of throwing. Big-endian takes arr[index] as the high byte, so 12 34 gives 0x1234,
            // while the default reads in machine order, giving 0x3412 on little-endian.
            if (index < arr.Length - 1) {
                if (little_e) {
                    return BitConverter.ToUInt16(arr, index);
                } else {
                    return (ushort)(arr[index] * 256 + arr[index + 1]);
                }
            }
            return 0;
        }
        public static ushort GetUShort(this byte[] arr, uint index, bool little_e = true) {
            if (index < arr.Length - 1) {
                if (little_e) {
                    return BitConverter.ToUInt16(arr, (int)index);
                } else {
                    return (ushort)(arr[(int)index] * 256 + arr[(int)index + 1]);
                }
            }
            return 0;
        }
        public static bool CompairSame(this byte[] arr, byte[] sample, int length = 0, int start = 0) {
            // A null or empty sample never matches, even against an empty arr.
            if (sample == null || sample.Length == 0) {
                return false;
            }
            // Length 0 compares all of sample. A length longer than sample, or a window past the
            // end of arr, returns false instead of throwing: arr {1,2,3} with sample {2,3} at
            // start 1 gives true.
            if (length == 0) {
                length = sample.Length;
            }
            if (arr.Length < start + length || sample.Length < length) {
                return false;
            }
            for (int i = 0; i < length; i++) {
                if (arr[start + i] != sample[i]) {
                    return false;
                }
            }
            return true;
        }

        public static byte[] UShortArrToByteArr(ushort[] arr) {
            var ret = new byte[arr.Length * 2];
            for (int i = 0; i < arr.Length; i++) {
                // Each value takes two bytes at i * 2 in machine order, so {0x1234} gives 34 12 on
                // a little-endian machine; ByteArrToUShortArr reads them back the same way.
                FillAt(ret, arr[i], i * 2, DataIntType.UINT16);
            }
            return ret;
        }

        public static ushort[] ByteArrToUShortArr(byte[] arr) {
            // An odd trailing byte is dropped, so 5 bytes give 2 values.
            var ret = new ushort[arr.Length / 2];
            for (int i = 0; i < ret.Length; i++) {
                ret[i] = arr.GetUShort(i * 2);
            }
            return ret;
        }

        public static byte[] Slice(this byte[] arr, int start, int length) {
            // A non-positive length or a start past the end returns a full copy of arr, not an
            // empty array.
            if (length <= 0 || start >= arr.Length) {
                var ret1 = new byte[arr.Length];
                Array.Copy(arr, ret1, arr.Length);
                return ret1;
            }
            // The result keeps the requested length even when fewer bytes remain, so the tail
            // stays zero: start 3 and length 4 on a 5-byte array give arr[3], arr[4], 0, 0.
            var ret = new byte[length];
            if (start + length > arr.Length) {
                length = arr.Length - start;
            }
            Array.Copy(arr, start, ret, 0, length);
            return ret;
        }
    }
}
