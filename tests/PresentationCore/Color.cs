// Test-only stand-in for WPF's PresentationCore, not WPF: the Color that OutputChannelData holds
// (compared with Equals, hashed with GetHashCode) and Colors.Transparent, its starting value.
namespace System.Windows.Media
{
    public struct Color
    {
        internal uint Argb;

        public override bool Equals(object obj)
        {
            return obj is Color c && c.Argb == Argb;
        }

        public override int GetHashCode()
        {
            return (int)Argb;
        }
    }

    public static class Colors
    {
        public static Color Transparent
        {
            get { return new Color() { Argb = 0x00FFFFFF }; }
        }
    }
}
