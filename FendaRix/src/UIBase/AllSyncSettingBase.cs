/*
 * Base window for dialogs holding two integer settings, BaseFromChn1 and BaseFromChn2. Cancel
 * closes it with DialogResult false, and OK closes it with true.
 */
using ACME.Interface;
using System.Windows;
using System.Windows.Controls;

namespace ACME.UIBase
{
    public class AllSyncSettingBase : System.Windows.Window
    {
        public int BaseFromChn1{ get; set; }
        public int BaseFromChn2 { get; set; }

        protected void Cancel()
        {
            this.DialogResult = false;
            this.Close();
        }

        protected void OK()
        {
            this.DialogResult = true;
            this.Close();
        }

    }
}
