// Stand-in for the ToastNotifications library, written from the project's caller
// (ACMESimpleContext680.ShowToast): one call per kind of toast, told apart by colour.
using System.Windows.Media;

namespace ToastNotifications.Messages
{
    public static class NotifierExtensions
    {
        public static void ShowError(this Notifier notifier, string message)
        {
            notifier.Show(message, Color.FromRgb(0xC6, 0x28, 0x28));
        }

        public static void ShowInformation(this Notifier notifier, string message)
        {
            notifier.Show(message, Color.FromRgb(0x15, 0x65, 0xC0));
        }

        public static void ShowWarning(this Notifier notifier, string message)
        {
            notifier.Show(message, Color.FromRgb(0xEF, 0x6C, 0x00));
        }

        public static void ShowSuccess(this Notifier notifier, string message)
        {
            notifier.Show(message, Color.FromRgb(0x2E, 0x7D, 0x32));
        }
    }
}
