/*
 * Base dialog window carrying a nullable BaseFromLeft choice. Cancel closes it with DialogResult
 * false and OK with true, the value ShowDialog returns.
 */
using ACME.Interface;
using System.Windows;
using System.Windows.Controls;

namespace ACME.UIBase
{
    public class PairSyncSettingBase : System.Windows.Window
    {
        public bool? BaseFromLeft { get; set; }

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
