/*
 * Declares no members of its own, so it behaves exactly as DialogViewBase.
 */
using ACME.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace ACME.UIBase
{
    public class SuperBaseSetViewBase : DialogViewBase
    {
    }
}
