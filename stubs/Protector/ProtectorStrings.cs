// Stand-in for the protector's string call, written from the project's caller
// (OEMMainWindow_SME: the number names a hidden string used as an Application.Properties key).
// The code hides strings there: this stand-in decodes none and holds none of them. It gives back
// the number itself as text, a stable key that is not the hidden string.
using System.Globalization;

namespace Kr9DmnVvZivhpn76Jn
{
    public static class iTP36k3PrtO0S5LTWN
    {
        public static string sZtFBVEhmw(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
