// Stand-in for the ToastNotifications library, written from the project's caller
// (ACMESimpleContext680): what the configuration action sets.
using System.Windows.Threading;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;

namespace ToastNotifications.Core
{
    public class NotifierConfiguration
    {
        public WindowPositionProvider PositionProvider { get; set; }

        public TimeAndCountBasedLifetimeSupervisor LifetimeSupervisor { get; set; }

        /// <summary>
        /// The dispatcher the toasts are made on; unset, the application's.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }
    }
}
