using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// The input configuration dialog; InputFactorsViewBase fills and saves it.
    /// </summary>
    public partial class InputFactorsView : InputFactorsViewBase
    {
        public InputFactorsView()
        {
            InitializeComponent();
        }
    }
}
