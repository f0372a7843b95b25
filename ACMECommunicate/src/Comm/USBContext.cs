/*
 * Manages one USB-attached device. Init moves State out of NoDriver, registers plug and unplug
 * watchers and scans; each scan fills FoundDevices and picks ConnectedDevice only when exactly one
 * unit answers. The arrive and remove handlers rescan when the event's first controller entry
 * matches the USB tag, then report through USBPlugEventAction. The flash read, write and erase
 * methods open the port on demand from ConnectedDevice and claim the shared IsUSBIdle flag. They
 * send a 9-byte header carrying DSP number, address and word count, check the device's reply, and
 * release the flag. Dispose removes the watchers only after Init has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACME.ExternDevice;
using System.Management;

namespace ACME.Comm
{
    public class USBContext : IDisposable
    {
        /// <summary>
        /// Result of a scan; NoDriver is the value before Init, and TooMore means more than one
        /// unit was found.
        /// </summary>
        public enum ConnectState
        {
            NoDriver = -1,
            None = 0,
            Success = 1,
            TooMore = 2
        }

        /// <summary>
        /// Device interface class that ScanUSBDevice passes to the enumeration.
        /// </summary>
        private Guid interfaceClassGuid = new Guid(USBIntfGUID);  //输出口GUID

        private const string USBIntfGUID = @"{37538c66-9584-42d3-9632-ebad0a230d13}";
        /// <summary>
        /// Verbatim string, so it holds a literal double backslash; it is compared against
        /// upper-cased event strings, so it must stay upper case.
        /// </summary>
        private const string USBTag = @"USB\\VID_0A67&PID_8F52";

        /// <summary>
        /// Timeout passed to WriteUSB and ReadUSB by write and erase; read uses its own shorter
        /// values.
        /// </summary>
        private const uint USBCOMMANDTIMEOUT = 500;
        /// <summary>
        /// Pause in milliseconds between a header and the next transfer in write and erase.
        /// </summary>
        private const int USBCOMMANDSLEEP = 20;
        public USBDevice USB { get; set; } = new USBDevice();
        public HIDD_VIDPID ConnectedDevice { get; set; }
        /// <summary>
        /// Stays NoDriver until Init runs, which IsInited and Dispose rely on.
        /// </summary>
        public ConnectState State { get; set; } = ConnectState.NoDriver;
        public List<HIDD_VIDPID> FoundDevices { get; set; } = new List<HIDD_VIDPID>();
        public int FoundCount
        {
            get
            {
                return FoundDevices?.Count ?? 0;
            }
        }

        public bool IsConnected
        {
            get
            {
                return State == ConnectState.Success;
            }
        }
        public bool IsInited
        {
            get
            {
                return State != ConnectState.NoDriver;
            }
        }
        public USBContext()
        {
        }

        /// <summary>
        /// 初始化连接
        /// </summary>
        /// <returns></returns>
        public ConnectState Init()
        {
            // Leaving NoDriver here marks the context as initialised, so Dispose will later remove
            // the watchers registered next.
            State = ConnectState.None;
            USB.AddUSBEventWatcher(new EventArrivedEventHandler(arriveHandle), new EventArrivedEventHandler(removeHandle), new TimeSpan(1000L));  //增加USB事件监视器
            ScanUSBDevice();
            return State;
        }
        public Action<string> ShowInfo { get; set; }
        /// <summary>
        /// 扫描USB设备
        /// </summary>
        /// <returns></returns>
        public ConnectState ScanUSBDevice()
        {
            // Every scan starts from an empty list and no selection, so a device that vanished is
            // dropped and State reflects only this pass; a null or empty result leaves State at
            // None.
            FoundDevices.Clear();
            ConnectedDevice = null;
            State = ConnectState.None;
            List<HIDD_VIDPID> vidpids = USB.GetDeviceVidPid(new Guid(), interfaceClassGuid, null);
            if (vidpids != null && vidpids.Count > 0)
            {
                FoundDevices.AddRange(vidpids);
                // With two or more units ConnectedDevice stays null, and a later flash call that
                // has to open the port returns false.
                if (vidpids.Count > 1)
                { State = ConnectState.TooMore; }
                else
                {
                    ConnectedDevice = vidpids[0];
                    State = ConnectState.Success;
                }
            }
            return State;
        }

        public Action<bool> USBPlugEventAction { get; set; }

        /// <summary>
        /// USB上线
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void arriveHandle(object obj, EventArrivedEventArgs e)
        {
            // Only the first controller entry is examined, and its Dependent or Antecedent string
            // must contain the tag.
            USBDevice.USBControllerDevice[] USBPorts = USBDevice.WhoUSBControllerDevice(e);
            if (USBPorts != null && USBPorts.Length > 0)
            {
                if (USBPorts[0].Dependent.ToUpper().Contains(USBTag) || USBPorts[0].Antecedent.ToUpper().Contains(USBTag))
                {
                    // Rescan before notifying so listeners see the updated FoundDevices,
                    // ConnectedDevice and State.
                    ScanUSBDevice();
                    USBPlugEventAction?.Invoke(true);
                }
            }
        }

        /// <summary>
        /// USB下线
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void removeHandle(object obj, EventArrivedEventArgs e)
        {
            USBDevice.USBControllerDevice[] USBPorts = USBDevice.WhoUSBControllerDevice(e);
            if (USBPorts != null && USBPorts.Length > 0)
            {
                if (USBPorts[0].Dependent.ToUpper().Contains(USBTag) || USBPorts[0].Antecedent.ToUpper().Contains(USBTag))
                {
                    // Rescan after unplug, which clears ConnectedDevice if the unit is gone, then
                    // report false.
                    ScanUSBDevice();
                    USBPlugEventAction?.Invoke(false);
                }
            }
        }
        /// <summary>
        /// 闪存区读取
        /// </summary>
        /// <param name="address"></param>
        /// <param name="nCount"></param>
        /// <param name="readData"></param>
        /// <returns></returns>
        public bool USBUserFlashRead(uint address, ushort nCount, ref byte[] readData, int dspNum = 0)
        {
            // nCount counts 4-byte words, so 16 words is the 64-byte limit in the message; a count
            // of 0 is not rejected.
            if (nCount > 16)
            {
                ShowInfo?.Invoke("Flash read package must't larger than 64 bytes!");
                return false;
            }
            // Opens lazily by product name; with no single selected device the port stays closed
            // and the method falls through to return false.
            if (!USB.IsUSBOpen && ConnectedDevice != null)
            {
                USB.OpenUSB(ConnectedDevice.ProductName, true);
            }
            if (USB.IsUSBOpen && USB.IsUSBIdle)
            {
                // IsUSBIdle acts as a busy flag: a call that finds it false returns false without
                // touching the port, and it is set back to true before every return inside this
                // block.
                USB.IsUSBIdle = false;
                int nResult = 0;
                int n = nCount;
                byte[] sendData = new byte[9];
                byte[] dataCheck = new byte[9];
                sendData[0] = 0xc6;    //读KS103指令
                sendData[1] = 0x39;    //DAT
                sendData[2] = (byte)dspNum;       //DSP编号
                // The address goes out little-endian in bytes 3 to 6 with only its low 30 bits
                // kept; for 0x01234567 the bytes are 0x67, 0x45, 0x23 and (0x01 & 0x3F) | 0xC0 =
                // 0xC1.
                sendData[3] = (byte)(address >> 0);    //地址
                sendData[4] = (byte)(address >> 8);    //地址
                sendData[5] = (byte)(address >> 16);    //地址
                sendData[6] = (byte)((address >> 24) & 0x3f);    //地址
                sendData[6] |= 0xC0;    //读KS103指令
                // Word count, low byte first; 16 gives 0x10 then 0x00.
                sendData[7] = (byte)n;  //数据长度
                sendData[8] = (byte)(n >> 8);  //数据长度
                USB.WriteUSB(sendData, 9, 10);
                // Short fixed pause before the echo read; read uses timeouts of 10 and 40 rather
                // than the class constants.
                System.Threading.Thread.Sleep(3);
                dataCheck = new byte[9];
                // The device echoes the 9-byte header; a first byte of 0xE0 or any mismatched byte
                // counts as failure.
                USB.ReadUSB(dataCheck, 9, 10);
                if (dataCheck[0] == 0xe0)
                    nResult = 1;
                else
                {
                    for (int i = 0; i < 9; i++)
                    {
                        if (sendData[i] != dataCheck[i])
                        {
                            nResult = 1;
                            break;
                        }
                    }
                }
                if (nResult == 0)
                {
                    // The data follows the echo as 4 bytes per word, so readData must hold at
                    // least 4 * nCount bytes. A data read that fails or times out is a failed read.
                    if (!USB.ReadUSB(readData, 4 * n, 40))
                        nResult = 1;
                }
                USB.IsUSBIdle = true;
                if (nResult == 1)
                {
                    ShowInfo?.Invoke("Usb ram read error!");
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 闪存区写入
        /// </summary>
        /// <param name="address"></param>
        /// <param name="nCount"></param>
        /// <param name="writeData"></param>
        /// <returns></returns>
        public bool USBUserFlashWrite(uint address, ushort nCount, byte[] writeData, int dspNum = 0)
        {
            if (nCount > 16)
            {
                ShowInfo?.Invoke("Flash write package must't larger than 64 bytes!");
                return false;
            }
            if (!USB.IsUSBOpen && ConnectedDevice != null)
            {
                USB.OpenUSB(ConnectedDevice.ProductName, true);
            }
            if (USB.IsUSBOpen && USB.IsUSBIdle)
            {
                USB.IsUSBIdle = false;
                int nResult = 0;
                int n = nCount;
                byte[] sendData = new byte[9];
                sendData[0] = 0xC7;    //写KS103指令
                sendData[1] = 0x38;    //DAT
                sendData[2] = (byte)dspNum;       //DSP编号
                sendData[3] = (byte)(address >> 0);    //地址
                sendData[4] = (byte)(address >> 8);    //地址
                sendData[5] = (byte)(address >> 16);    //地址
                sendData[6] = (byte)((address >> 24) & 0x3f);    //地址
                sendData[6] |= 0xC0;    //写KS103指令
                sendData[7] = (byte)n;  //数据长度
                sendData[8] = (byte)(n >> 8);  //数据长度
                // Header, pause, then the 4 * nCount payload bytes taken from writeData, so
                // writeData must hold at least that many.
                USB.WriteUSB(sendData, 9, USBCOMMANDTIMEOUT);
                System.Threading.Thread.Sleep(USBCOMMANDSLEEP);
                USB.WriteUSB(writeData, 4 * n, USBCOMMANDTIMEOUT);
                System.Threading.Thread.Sleep(USBCOMMANDSLEEP);
                byte[] dataCheck = new byte[1];
                // A single status byte decides the result: only 0xF0 means success, while 0xE0 or
                // any other value is failure.
                USB.ReadUSB(dataCheck, 1, USBCOMMANDTIMEOUT);
                if (dataCheck[0] == 0xe0)
                    nResult = 1;
                else
                {
                    if (dataCheck[0] != 0xF0)
                    {
                        nResult = 1;
                    }
                }
                USB.IsUSBIdle = true;
                if (nResult == 1)
                {
                    ShowInfo?.Invoke("Usb ram write error!");
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// FLASH擦除
        /// </summary>
        /// <param name="address"></param>
        /// <param name="nCount"></param>
        /// <returns></returns>
        public bool USBUserFlashErase(uint address, ushort nCount, int dspNum = 0)
        {
            if (!USB.IsUSBOpen && ConnectedDevice != null)
            {
                USB.OpenUSB(ConnectedDevice.ProductName, true);
            }
            if (USB.IsUSBOpen && USB.IsUSBIdle)
            {
                USB.IsUSBIdle = false;
                int nResult = 0;
                int n = nCount;
                byte[] sendData = new byte[9];
                byte[] dataCheck = new byte[9];
                sendData[0] = 0xc6;    //读KS103指令
                sendData[1] = 0x39;    //DAT
                sendData[2] = (byte)dspNum;       //DSP编号
                sendData[3] = (byte)(address >> 0);    //地址
                sendData[4] = (byte)(address >> 8);    //地址
                sendData[5] = (byte)(address >> 16);    //地址
                sendData[6] = (byte)((address >> 24) & 0x3f);    //地址
                // Same header layout as the read, but the top bits of byte 6 are 0x80 rather than
                // 0xC0.
                sendData[6] |= 0x80;    //写KS103指令
                sendData[7] = (byte)n;  //数据长度
                sendData[8] = (byte)(n >> 8);  //数据长度
                USB.WriteUSB(sendData, 9, USBCOMMANDTIMEOUT);
                System.Threading.Thread.Sleep(USBCOMMANDSLEEP);
                dataCheck = new byte[9];
                // Echo check as in the read: a first byte of 0xE0 or any header mismatch fails.
                USB.ReadUSB(dataCheck, 9, USBCOMMANDTIMEOUT);
                if (dataCheck[0] == 0xe0)
                    nResult = 1;
                else
                {
                    for (int i = 0; i < 9; i++)
                    {
                        if (sendData[i] != dataCheck[i])
                        {
                            nResult = 1;
                            break;
                        }
                    }
                }
                if (nResult == 0)
                {
                    byte[] data = new byte[4];
                    USB.ReadUSB(data, 4 * n, USBCOMMANDTIMEOUT);
                    // The reply passes only if its first byte is 0 and its next two bytes repeat
                    // address bytes 1 and 2 (bits 8 to 23) from the header.
                    if (data[0] != 0 || data[1] != sendData[4] || data[2] != sendData[5])
                    {
                        nResult = 1;
                    }
                }
                USB.IsUSBIdle = true;
                if (nResult == 1)
                {
                    ShowInfo?.Invoke("Usb ram read error!");
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        public void Dispose()
        {
            // Watchers exist only after Init, so a context that was never initialised skips
            // removal.
            if (IsInited)
                USB.RemoveUSBEventWatcher();
        }
    }
}
