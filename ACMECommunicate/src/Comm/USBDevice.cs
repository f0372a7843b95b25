/*
 * Finds present USB device interfaces with SetupAPI, opens one by its interface path, and moves
 * bytes to and from it with ReadFile and WriteFile bounded by a timeout, while two WMI watchers
 * report plug and unplug events. GetDeviceVidPid returns the paths in ProductName. OpenUSB stores
 * the single handle that WriteUSB and ReadUSB share through Transfer, so it must succeed before
 * any transfer; otherwise IsUSBOpen stays false and Transfer returns false at once. The watchers
 * do not depend on the handle: AddUSBEventWatcher starts them, RemoveUSBEventWatcher stops them,
 * and WhoUSBControllerDevice unpacks one event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using ACME.ExternDevice;

namespace ACME.Comm
{
    /// <summary>
    /// One USB unit reached through its device interface: SetupAPI finds the interface paths,
    /// CreateFile opens one, ReadFile and WriteFile move the bytes with a timeout, and WMI reports
    /// plug events. Windows only.
    /// </summary>
    public class USBDevice
    {
        /// <summary>
        /// The two ends of a Win32_USBControllerDevice association, as WMI writes them.
        /// </summary>
        public class USBControllerDevice
        {
            /// <summary>
            /// Both ends hold WMI object paths as strings, and each stays null when the event
            /// property is missing or is not a string, because WhoUSBControllerDevice reads them
            /// with as casts.
            /// </summary>
            public string Dependent;
            public string Antecedent;
        }

        /// <summary>
        /// Mirrors SP_DEVICE_INTERFACE_DATA; Size must hold the marshalled size before
        /// SetupDiEnumDeviceInterfaces, which GetDeviceVidPid sets once before its loop.
        /// </summary>
        private struct SpDeviceInterfaceData
        {
            internal int Size;
            internal Guid InterfaceClassGuid;
            internal int Flags;
            internal IntPtr Reserved;
        }

        /// <summary>
        /// Mirrors SP_DEVINFO_DATA; the detail call fills ClassGuid, which GetDeviceVidPid then
        /// compares against its classGuid filter.
        /// </summary>
        private struct SpDevinfoData
        {
            internal int Size;
            internal Guid ClassGuid;
            internal int DevInst;
            internal IntPtr Reserved;
        }

        /// <summary>
        /// SetupDiGetClassDevs flags: list only devices present now, and treat the GUID as a device
        /// interface class rather than a setup class.
        /// </summary>
        private const int DigcfPresent = 0x02;
        private const int DigcfDeviceinterface = 0x10;
        /// <summary>
        /// CreateFile access, sharing and creation values; sharing read and write lets other
        /// handles to the same interface stay open alongside this one.
        /// </summary>
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;
        private const uint FileShareRead = 0x01;
        private const uint FileShareWrite = 0x02;
        private const uint OpenExisting = 3;
        private const uint FileFlagOverlapped = 0x40000000;
        /// <summary>
        /// ERROR_IO_PENDING, the only failure code after which Transfer waits instead of returning
        /// false.
        /// </summary>
        private const int ErrorIoPending = 997;
        /// <summary>
        /// INVALID_HANDLE_VALUE, which SetupDiGetClassDevs returns on failure.
        /// </summary>
        private static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, int flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid, int memberIndex, ref SpDeviceInterfaceData deviceInterfaceData);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SpDeviceInterfaceData deviceInterfaceData, IntPtr deviceInterfaceDetailData, int deviceInterfaceDetailDataSize, out int requiredSize, ref SpDevinfoData deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(SafeFileHandle file, IntPtr buffer, int numberOfBytesToWrite, out int numberOfBytesWritten, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReadFile(SafeFileHandle file, IntPtr buffer, int numberOfBytesToRead, out int numberOfBytesRead, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetOverlappedResult(SafeFileHandle file, IntPtr overlapped, out int numberOfBytesTransferred, bool wait);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CancelIo(SafeFileHandle file);

        /// <summary>
        /// Written by OpenUSB and used by every Transfer, so each instance talks to one opened
        /// device at a time.
        /// </summary>
        private SafeFileHandle handle;
        /// <summary>
        /// Null until AddUSBEventWatcher runs and again after RemoveUSBEventWatcher.
        /// </summary>
        private ManagementEventWatcher insertWatcher;
        private ManagementEventWatcher removeWatcher;

        /// <summary>
        /// Reflects only the latest OpenUSB; Transfer refuses to run while it is false.
        /// </summary>
        public bool IsUSBOpen { get; private set; }
        /// <summary>
        /// Cleared by the caller while a command exchange runs.
        /// </summary>
        public bool IsUSBIdle { get; set; } = true;

        public USBDevice()
        {
        }

        /// <summary>
        /// Watches Win32_USBControllerDevice creation and deletion, polled by WMI every withinInterval.
        /// </summary>
        public bool AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            ManagementScope scope = new ManagementScope(@"root\CIMV2");
            // EnablePrivileges asks WMI to enable the caller's privileges for calls made through
            // this scope.
            scope.Options.EnablePrivileges = true;
            // The WITHIN interval makes WMI poll for changes, so an event can arrive up to
            // withinInterval after the device appears, e.g. 2 seconds late with a 2-second
            // interval.
            insertWatcher = new ManagementEventWatcher(scope, new WqlEventQuery("__InstanceCreationEvent", withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'"));
            insertWatcher.EventArrived += usbInsertHandler;
            // Start begins asynchronous delivery, so the handler runs on a WMI thread rather than
            // the caller's thread.
            insertWatcher.Start();
            removeWatcher = new ManagementEventWatcher(scope, new WqlEventQuery("__InstanceDeletionEvent", withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'"));
            removeWatcher.EventArrived += usbRemoveHandler;
            removeWatcher.Start();
            // Always true; a failed query or Start surfaces as an exception instead of a false
            // return.
            return true;
        }

        public void RemoveUSBEventWatcher()
        {
            // Either watcher may be null, e.g. before AddUSBEventWatcher, so each is checked; a
            // second call finds both null and does nothing.
            foreach (ManagementEventWatcher w in new ManagementEventWatcher[] { insertWatcher, removeWatcher })
            {
                if (w != null)
                {
                    w.Stop();
                    w.Dispose();
                }
            }
            insertWatcher = null;
            removeWatcher = null;
        }

        /// <summary>
        /// The controller association a plug event is about, or null when the event carries none.
        /// </summary>
        public static USBControllerDevice[] WhoUSBControllerDevice(EventArrivedEventArgs e)
        {
            // TargetInstance is the created or deleted object; the class check keeps events of
            // other classes from being read as controller associations.
            ManagementBaseObject mbo = e.NewEvent["TargetInstance"] as ManagementBaseObject;
            if (mbo != null && mbo.ClassPath.ClassName == "Win32_USBControllerDevice")
            {
                return new USBControllerDevice[] { new USBControllerDevice() { Dependent = mbo["Dependent"] as string, Antecedent = mbo["Antecedent"] as string } };
            }
            return null;
        }

        /// <summary>
        /// Every present device exposing interfaceGuid; classGuid, when not empty, keeps only
        /// devices of that setup class, and tag, when given, only paths containing it. ProductName
        /// is the interface path, which OpenUSB opens.
        /// </summary>
        public List<HIDD_VIDPID> GetDeviceVidPid(Guid classGuid, Guid interfaceGuid, string tag)
        {
            List<HIDD_VIDPID> found = new List<HIDD_VIDPID>();
            // The query uses interfaceGuid alone; the setup-class filter is applied per device
            // only after the detail call has filled devinfo.
            IntPtr deviceInfoSet = SetupDiGetClassDevs(ref interfaceGuid, IntPtr.Zero, IntPtr.Zero, DigcfPresent | DigcfDeviceinterface);
            // A failed query returns the empty list, which callers cannot tell apart from finding
            // no devices.
            if (deviceInfoSet == InvalidHandleValue)
                return found;
            try
            {
                SpDeviceInterfaceData interfaceData = new SpDeviceInterfaceData();
                interfaceData.Size = Marshal.SizeOf(interfaceData);
                // The loop ends at the first index where enumeration returns false, which happens
                // past the last interface or on any other error.
                for (int i = 0; SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref interfaceGuid, i, ref interfaceData); i++)
                {
                    SpDevinfoData devinfo = new SpDevinfoData();
                    // A fresh SP_DEVINFO_DATA with its Size set is needed for each interface's
                    // detail call.
                    devinfo.Size = Marshal.SizeOf(devinfo);
                    int size;
                    // This first call only asks for the required buffer size; it fails by design,
                    // so its return value is ignored.
                    SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref interfaceData, IntPtr.Zero, 0, out size, ref devinfo);
                    IntPtr detail = Marshal.AllocHGlobal(size);
                    try
                    {
                        // cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA_W: a DWORD and one character, aligned.
                        Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize);
                        // A failed second call skips this interface; continue still leaves through
                        // the finally, so the buffer is freed.
                        if (!SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref interfaceData, detail, size, out size, ref devinfo))
                            continue;
                        // The device path starts right after the 4-byte cbSize field of the detail
                        // structure.
                        string path = Marshal.PtrToStringAuto(detail + 4);
                        // Both filters run after the path is read; Guid.Empty for classGuid and
                        // null for tag each turn their filter off.
                        if (classGuid != Guid.Empty && devinfo.ClassGuid != classGuid)
                            continue;
                        // The match is case-insensitive because both sides are upper-cased; an
                        // empty tag matches every path.
                        if (tag != null && !path.ToUpper().Contains(tag.ToUpper()))
                            continue;
                        // A path without VID_ or PID_ gives 0 for that field, while the path
                        // itself is still kept.
                        found.Add(new HIDD_VIDPID() { VendorID = HexAfter(path, "VID_"), ProductID = HexAfter(path, "PID_"), ProductName = path });
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(detail);
                    }
                }
            }
            finally
            {
                // Runs on every exit, including exceptions thrown inside the loop.
                SetupDiDestroyDeviceInfoList(deviceInfoSet);
            }
            return found;
        }

        /// <summary>
        /// Reads the four characters after key as hex. For example, key "VID_" in a path containing
        /// "vid_1a2b&amp;pid_00ff" is found through the upper-cased copy, and "1a2b" is parsed to
        /// 0x1A2B. A missing key, fewer than four characters after it, or non-hex text gives 0.
        /// </summary>
        private static ushort HexAfter(string path, string key)
        {
            int at = path.ToUpper().IndexOf(key);
            ushort value = 0;
            if (at >= 0 && at + key.Length + 4 <= path.Length)
                ushort.TryParse(path.Substring(at + key.Length, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// Opens the interface path for reading and writing; overlapped lets the timeouts of
        /// ReadUSB and WriteUSB cut a transfer short.
        /// </summary>
        public bool OpenUSB(string productName, bool overlapped)
        {
            // With overlapped false, ReadFile and WriteFile block until done, so the timeout in
            // Transfer then has no effect.
            handle = CreateFile(productName, GenericRead | GenericWrite, FileShareRead | FileShareWrite, IntPtr.Zero, OpenExisting, overlapped ? FileFlagOverlapped : 0, IntPtr.Zero);
            // IsUSBOpen reflects only this latest open attempt.
            IsUSBOpen = !handle.IsInvalid;
            return IsUSBOpen;
        }

        public bool WriteUSB(byte[] data, int length, uint timeout)
        {
            return Transfer(true, data, length, timeout);
        }

        /// <summary>
        /// Fills data with up to length bytes.
        /// </summary>
        public bool ReadUSB(byte[] data, int length, uint timeout)
        {
            return Transfer(false, data, length, timeout);
        }

        private bool Transfer(bool write, byte[] data, int length, uint timeout)
        {
            if (!IsUSBOpen)
                return false;
            // Unmanaged blocks keep the data buffer and OVERLAPPED at fixed addresses while the
            // I/O is pending; both are freed only once the I/O has finished.
            IntPtr buffer = Marshal.AllocHGlobal(length);
            IntPtr overlapped = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeOverlapped)));
            // The system signals this event through the OVERLAPPED when the pending I/O completes.
            ManualResetEvent done = new ManualResetEvent(false);
            try
            {
                if (write)
                    Marshal.Copy(data, 0, buffer, length);
                // The rest of the structure is zero, including the offset fields.
                Marshal.StructureToPtr(new NativeOverlapped() { EventHandle = done.SafeWaitHandle.DangerousGetHandle() }, overlapped, false);
                int count;
                // On an overlapped handle the call usually returns false with ERROR_IO_PENDING; on
                // a synchronous handle it returns when done, with count already set.
                bool ok = write ? WriteFile(handle, buffer, length, out count, overlapped) : ReadFile(handle, buffer, length, out count, overlapped);
                // Any other error code leaves ok false, and the method returns false without
                // waiting.
                if (!ok && Marshal.GetLastWin32Error() == ErrorIoPending)
                {
                    // timeout is in milliseconds, and uint.MaxValue casts to -1, which WaitOne
                    // treats as infinite. After CancelIo, the result call below reports failure,
                    // so a transfer that timed out returns false.
                    if (!done.WaitOne((int)timeout))
                        CancelIo(handle);
                    // Waits for the cancel to land too, so the buffers are free to release.
                    ok = GetOverlappedResult(handle, overlapped, out count, true);
                }
                // A read copies back at most data.Length bytes, e.g. count 64 into a 32-byte array
                // copies 32; on failure data is left untouched.
                if (ok && !write)
                    Marshal.Copy(buffer, data, 0, Math.Min(count, data.Length));
                return ok;
            }
            finally
            {
                // Released only after the I/O is known to be finished, either synchronously or
                // through the waiting GetOverlappedResult.
                done.Dispose();
                Marshal.FreeHGlobal(overlapped);
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
