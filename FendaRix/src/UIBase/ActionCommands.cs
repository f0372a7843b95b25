/*
 * Holds one shared routed UI command for connecting, created once by the static constructor with
 * display text, name and owner type.
 */
using System.Windows.Input;

namespace ACME.UIBase
{
    /// <summary>
    /// 操作命令
    /// </summary>
    public class ActionCommands
    {
        /// <summary>
        /// 连接命令
        /// </summary>
        public static RoutedUICommand ConnectCommand { get; set; }
        static ActionCommands()
        {
            ConnectCommand = new RoutedUICommand("LJ", "Connect", typeof(ActionCommands));
        }
    }
}
