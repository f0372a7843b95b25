// Stand-in for the Xceed WPF Toolkit (Xceed.Wpf.Toolkit), written from the project's callers:
// the common base the project looks input controls up by (FindChild<InputBase>, then Focus()).
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// Base of every input control here; the up-down controls derive from it.
    /// </summary>
    public abstract class InputBase : Control
    {
    }
}
