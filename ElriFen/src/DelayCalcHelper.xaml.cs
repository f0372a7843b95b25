using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// The delay calculator dialog; DelayCalc computes the delays and writes them on Save.
    /// </summary>
    public partial class DelayCalcHelper : DelayCalc
    {
        public DelayCalcHelper()
        {
            InitializeComponent();
        }
    }
}
