/*
 * Code-behind that adds nothing beyond loading its markup over SuperBaseSetViewBase.
 */
using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// SuperBaseSet.xaml 的交互逻辑
    /// </summary>
    public partial class SuperBaseSetView : SuperBaseSetViewBase
    {
        public SuperBaseSetView()
        {
            InitializeComponent();
        }
    }
}
