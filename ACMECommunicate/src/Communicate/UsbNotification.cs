/*
 * Subscribes window handles to Windows device-change messages for the USB device interface class,
 * and decodes the message data those windows receive. Registration builds a filter in unmanaged
 * memory and passes it to RegisterDeviceNotification. It then records the returned handle beside
 * its window in a shared list, which both unregister overloads search to release it. GetDevDesc
 * reads the lParam pointer of such a message as the same structure layout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ACME.Communicate
{
    public static class UsbNotification
    {
        /// <summary>
        /// Managed mirror of the native device-interface broadcast header; struct fields marshal in
        /// declaration order by default.
        /// </summary>
        private struct DevBroadcastDeviceinterface
        {
            internal int Size;
            internal int DeviceType;
            internal int Reserved;
            internal Guid ClassGuid;
            /// <summary>
            /// Holds only the first character of the device name; the rest of the zero-terminated
            /// string follows in the same native block, which is why GetDevDesc reads past the
            /// struct.
            /// </summary>
            internal short Name;
        }

        public const int DbtDevicearrival = 0x8000; // system detected a new device        
        public const int DbtDeviceremovecomplete = 0x8004; // device is gone      
        public const int WmDevicechange = 0x0219; // device change event      
        private const int DbtDevtypDeviceinterface = 5;

        private static readonly Guid GuidDevinterfaceUSBDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED"); // USB devices

        /// <summary>
        /// Holds one entry per window handle, since registering an already listed window returns
        /// early; entries leave only through UnregisterUsbDeviceNotification.
        /// </summary>
        private static List<HandleInfo> notificationHandles = new List<HandleInfo>();

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            foreach (HandleInfo hInfo in notificationHandles)
            {
                if (hInfo.WindowHandle == windowHandle)
                    return;
            }

            // DeviceType together with ClassGuid limits notifications to interfaces of the USB
            // device class.
            var devBroadcastDeviceInterface = new DevBroadcastDeviceinterface
            {
                DeviceType = DbtDevtypDeviceinterface,
                Reserved = 0,
                ClassGuid = GuidDevinterfaceUSBDevice,
                Name = 0
            };

            // The API reads Size to know the filter length; SizeOf gives the padded layout, 32
            // bytes here.
            devBroadcastDeviceInterface.Size = Marshal.SizeOf(devBroadcastDeviceInterface);

            var devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(devBroadcastDeviceInterface.Size);
            Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, true);

            // Flags 0 asks for notifications to arrive as window messages to windowHandle.
            var deviceNotificationHandle = RegisterDeviceNotification(windowHandle, devBroadcastDeviceInterfaceBuffer, 0);

            // Freed straight after the call; only the returned handle is kept.
            Marshal.FreeHGlobal(devBroadcastDeviceInterfaceBuffer);

            HandleInfo hInfoNew = new HandleInfo()
            {
                WindowHandle = windowHandle,
                NotifyHandle = deviceNotificationHandle
            };
            notificationHandles.Add(hInfoNew);
        }

        public static void UnregisterUsbDeviceNotification()
        {
            if (notificationHandles.Count > 0)
            {
                // Releases the most recently registered window, so repeated calls unwind
                // registrations in reverse order; an empty list does nothing.
                UnregisterUsbDeviceNotification(notificationHandles[notificationHandles.Count - 1].WindowHandle);
            }
        }

        public static void UnregisterUsbDeviceNotification(IntPtr windowHandle)
        {
            HandleInfo hInfo = notificationHandles.Find(it => it.WindowHandle == windowHandle);
            // A window never registered, or already released, is ignored.
            if (hInfo != null)
            {
                UnregisterDeviceNotification(hInfo.NotifyHandle);
                notificationHandles.Remove(hInfo);
            }
        }

        public static string GetDevDesc(IntPtr lp)
        {
            var devBroadcastDeviceInterface = (DevBroadcastDeviceinterface)Marshal.PtrToStructure(lp,
                typeof(DevBroadcastDeviceinterface));
            int headerSize = Marshal.SizeOf(devBroadcastDeviceInterface);
            int nameOffset = (int)Marshal.OffsetOf(typeof(DevBroadcastDeviceinterface), "Name");

            // A Size no larger than the header means no name follows, so the class GUID is
            // returned instead.
            if (devBroadcastDeviceInterface.Size > headerSize)
            {
                // The string starts at the Name field, offset 28 (the header is padded to 32). The
                // character count divides the bytes from there, less the closing zero, by two, which
                // assumes two-byte characters. Example: Size 40 gives (40 - 28 - 2) / 2 = 5
                // characters.
                return Marshal.PtrToStringAuto(lp + nameOffset, (devBroadcastDeviceInterface.Size - nameOffset - 2) / 2);
            }
            return devBroadcastDeviceInterface.ClassGuid.ToString();
        }
    }
}
