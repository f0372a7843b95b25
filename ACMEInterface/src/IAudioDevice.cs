/*
 * Declares the contract for exchanging raw byte packets with a connected audio unit, along with
 * its connect point, description and SDK. Single packets go through WriteData, ReadData and the
 * combined WriteAndRead, and multi-packet transfers have their own pair of calls. One
 * ReadMultiPackData overload also takes a FileStream. In these signatures the packet length
 * defaults to 64 bytes and the retry count to 10. Connection, error and info changes are exposed
 * as events, and separate flags gate communication, reading and writing.
 */
using System;
using ACME.Base;
using System.IO;
using System.Windows;

namespace ACME.Interface
{
    public interface IAudioDevice
    {
        /// <summary>
        /// 它由一个Connect打开
        /// </summary>
        IConnectManager IODevice { get; set; }
        IConnectPointAttribute ConnectPoint { get; set; }//可以提供自身信息，用于扫描
        IAudioAttribute DeviceDescription { get; set; }
        IDeviceSDK DeviceSDK { get; set; }
        /// <summary>
        /// The description argument is optional and defaults to null.
        /// </summary>
        void Open(bool valid, IAudioAttribute description = null);//这里的参数用于数据由上至下传递
        void Close();
        //操作
        string DisplayModel { get; set; }
        bool IsDummy { get; set; }
        bool IsMock { get; set; }

        void WriteData(byte[] Buf, byte bufferLength = 64, bool queue = true);
        byte[] WriteAndRead(byte[] Buf, byte bufferLength = 64, bool syncRead = false, int tryTimes = 10, byte readLength = 64);
        byte[] ReadData(bool syncRead = false, int tryTimes = 10, byte readLength = 64);
        byte[] ReadMultiPackData(bool syncRead = false, int tryTimes = 10, byte packCount = 1, bool ignoreFirstByte = true);
        byte[] ReadMultiPackData(FileStream rs, bool syncRead = false, int tryTimes = 10, byte packCount = 1, bool ignoreFirstByte = true);
        void WriteMultiPackData(byte[] Buf, bool queue = true);

        event EventHandler<ConnectionStateChangedArg> OnConnectionStateChanged;
        event EventHandler<OnErrorArg> OnError;
        event EventHandler<OnInfoArg> OnInfo;


        bool Connected { get; set; }
        /// <summary>
        /// This is read-only, unlike Connected, which callers can also set.
        /// </summary>
        bool ActualConnected { get; }
        bool AllowCommunicate { get; set; }
        bool AllowRead { get; set; }
        bool AllowWrite { get; set; }//有些DEMO版不允许WRITE，只允许READ
        bool IgnoreNotify { get; set; }
        bool IsQueueEmpty();
    }
}
