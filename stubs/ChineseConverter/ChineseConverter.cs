// Stand-in for Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter,
// written from the project's callers (App.xaml.cs): converts simplified Chinese to traditional
// through Windows' own LCMapStringEx. Windows only.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter
{
    public enum ChineseConversionDirection
    {
        SimplifiedToTraditional
    }

    public static class ChineseConverter
    {
        private const uint LCMAP_TRADITIONAL_CHINESE = 0x04000000;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int LCMapStringEx(string lpLocaleName, uint dwMapFlags, string lpSrcStr, int cchSrc, [Out] char[] lpDestStr, int cchDest, IntPtr lpVersionInformation, IntPtr lpReserved, IntPtr sortHandle);

        public static string Convert(string text, ChineseConversionDirection direction)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            uint flags = LCMAP_TRADITIONAL_CHINESE;
            // The first call asks for the length of the result, the second fills it.
            int length = LCMapStringEx("zh-CN", flags, text, text.Length, null, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (length == 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            char[] result = new char[length];
            length = LCMapStringEx("zh-CN", flags, text, text.Length, result, result.Length, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (length == 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return new string(result, 0, length);
        }
    }
}
