/*
 * Event data that carries the connect-point identity of an arriving or removed device.
 */
using System;

namespace ACME.Interface
{
    public class DeviceNotificationArgs : EventArgs
    {
        public IConnectPointIdentity DeviceId;
    }
}
