/*
 * Code-behind for a dialog view whose constructor only loads its XAML through InitializeComponent.
 */
using ACME.Interface;
using System.Windows;
using System.Windows.Controls;

namespace ACME.UIBase
{
    /// <summary>
    /// UserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl1 : DialogViewBase
    {
        public UserControl1()
        {
            InitializeComponent();
        }
    }
}
