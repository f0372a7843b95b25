/*
 * Shared application state. It holds the registered connection managers and device SDKs, the
 * device data list, the active device with its data, and the controller. Registration comes in
 * Register/Unregister pairs, and each Unregister method returns a bool. Device arrival and removal
 * are reported by string tag, and connection state changes are exposed as an event. The types of
 * several forms are held as settable properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ACME.Base;

namespace ACME.Interface
{
    public interface IContext: IViewModel, INotifyPropertyChanged, IDisposable
    {
        ContextSetting Setting { get; }
        IViewModel TopViewModel { get; set; }
        List<IConnectManager> ConnectTypes { get; }
        event EventHandler OnDataBindingChanged;
        List<IDeviceSDK> DeviceSDKs { get; }
        List<IDeviceData> DeviceDatas { get; set; }
        IController Controller { get; }//主控制器构造时挂接
        IAudioDevice ActiveDevice { get; set; }
        IDeviceData ActiveDeviceData { get; set; }
        bool DeviceMustUpgrade { get; set; }//标记connect device是否需要升级
        bool MustUpgrade(string MCUVersionString);
        object FindResource(string resourceKey);
        void RegisterCommunicateInterface(IConnectManager comm);
        bool UnregisterCommunicateInterface(IConnectManager comm);
        void RegisiterDeviceInterface(IDeviceSDK sdk);
        bool UnregisterDeviceInterface(IDeviceSDK sdk);
        void InitContext(bool openSilent = false);
        /// <summary>
        /// When only force is passed, forceDummyDescription defaults to null.
        /// </summary>
        ConnectDeviceResult ConstructContext(bool force, string forceDummyDescription = null);
        bool IsSupport(IAudioAttribute description);

        void DeviceArrival(string tag);
        void DeviceRemoved(string tag);

        System.Action OnRelink { get; set; }
        bool StopListen { get; set; }

        event EventHandler<ConnectionStateChangedArg> OnConnectionStateChanged;
        bool CanUpdate { get; set; }

        void ShowConsole(bool open);
        void ShowToast(string message, MessageBoxType toastType);
        Type AboutFormType { get; set; }
        Type MainFormType { get; set; }
        Type PairSyncSettingFromType { get; set; }
        Type AllSyncSettingFromType { get; set; }
    }
}
