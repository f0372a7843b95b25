using System;

namespace ACME.Communicate
{
    /// <summary>
    /// A window registered by UsbNotification and the notification handle it was given.
    /// </summary>
    public class HandleInfo
    {
        public IntPtr WindowHandle;
        public IntPtr NotifyHandle;
    }
}
