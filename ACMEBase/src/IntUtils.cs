/*
 * Maps a boxed integer's exact runtime type to the matching DataIntType, returning NAN for null
 * and for every type that is not one of the eight integer types.
 */
namespace ACME.Base {
    public class IntUtils {
        public static DataIntType CheckIntType(object val) {
            if (val == null) {
                return DataIntType.NAN;
            }
            // Matching is by exact type, so a boxed enum, char, bool or float gives NAN even when
            // it holds an integral value: (object)(byte)5 gives UBYTE, but (object)5 gives INT32.
            var type = val.GetType();
            if (type == typeof(byte)) {
                return DataIntType.UBYTE;
            } else if (type == typeof(sbyte)) {
                return DataIntType.BYTE;
            } else if (type == typeof(ushort)) {
                return DataIntType.UINT16;
            } else if (type == typeof(short)) {
                return DataIntType.INT16;
            } else if (type == typeof(uint)) {
                return DataIntType.UINT32;
            } else if (type == typeof(int)) {
                return DataIntType.INT32;
            } else if (type == typeof(ulong)) {
                return DataIntType.UINT64;
            } else if (type == typeof(long)) {
                return DataIntType.INT64;
            } else {
                return DataIntType.NAN;
            }
        }
    }
}
