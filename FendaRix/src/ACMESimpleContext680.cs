/*
 * Finds, connects and rebuilds the single active audio device for a WPF app, and reports its
 * connection state. The constructor tries to take a system-wide updater semaphore and builds one
 * HID connect manager; that manager matches the update identity only when the semaphore was taken.
 * The constructor also normalizes the model prefix and binds toast notifications to the main
 * window. InitContext must run first so the managers are inited. ConstructContext then scans those
 * managers under a second named semaphore, picks a supported device or builds a demo one, wraps it
 * in new device data, and binds a controller to both. DeviceArrival and DeviceRemoved respond to
 * hot-plug tags by retrying ConstructContext or closing the device, then raise
 * OnConnectionStateChanged. ActiveDevice, ActiveDeviceData and Controller persist across
 * reconnects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using ACME;
using ACME.Base;
using ACME.Device;
using ACME.Data;
using ACME.ViewModel;
using ACME.Controller;
using ACME.UIBase;
using System.Windows.Threading;
using NLog;
using ACME.Interface;
using ACME.Communicate;
using System.Threading;
using ToastNotifications;
using ToastNotifications.Core;
using ToastNotifications.Lifetime;
using ToastNotifications.Messages;
using ToastNotifications.Position;

namespace ACME
{
    /// <summary>
    /// Every settable property compares the new value with the old one and calls Notify only on a
    /// change, so assigning the same value refreshes no bindings; reference-typed properties
    /// compare with object.Equals.
    /// </summary>
    public class ACMESimpleContext680 : BaseViewModel, IContext, IDisposable
    {
        private Type aboutFormType;
        private Type mainFormType;
        private Type pairSyncSettingFromType;
        private Type allSyncSettingFromType;
        private Action onRelink;
        private IController controller;
        private IViewModel topViewModel;
        private IDeviceData activeDeviceData;
        private IAudioDevice activeDevice;

        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool AttachConsole(int dwProcessId);
        /// <summary>
        /// AllocConsole and FreeConsole are what ShowConsole calls to give the process its own
        /// console window or to detach from it.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool AllocConsole();
        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();

        public Type AboutFormType { get => aboutFormType; set { if (aboutFormType == value) return; aboutFormType = value; Notify(nameof(AboutFormType)); } }

        public Type MainFormType { get => mainFormType; set { if (mainFormType == value) return; mainFormType = value; Notify(nameof(MainFormType)); } }

        public Type PairSyncSettingFromType { get => pairSyncSettingFromType; set { if (pairSyncSettingFromType == value) return; pairSyncSettingFromType = value; Notify(nameof(PairSyncSettingFromType)); } }

        public Type AllSyncSettingFromType { get => allSyncSettingFromType; set { if (allSyncSettingFromType == value) return; allSyncSettingFromType = value; Notify(nameof(AllSyncSettingFromType)); } }

        /// <summary>
        /// OnRelink is invoked near the end of each ConstructContext that builds or rebinds a
        /// device, after the controller and the view model have been updated.
        /// </summary>
        public Action OnRelink { get => onRelink; set { if (object.Equals(onRelink, value)) return; onRelink = value; Notify(nameof(OnRelink)); } }

        /// <summary>
        /// The constructor replaces this list with one holding a single HIDCommunicate. InitContext
        /// and ConstructContext iterate it, and DeviceArrival checks every manager's match rules
        /// against the tag.
        /// </summary>
        public List<IConnectManager> ConnectTypes { get; } = new List<IConnectManager>();

        public List<IDeviceSDK> DeviceSDKs { get; } = new List<IDeviceSDK>(5);

        private List<IDeviceData> deviceDatas = new List<IDeviceData>();
        public List<IDeviceData> DeviceDatas { get => deviceDatas; set { if (object.Equals(deviceDatas, value)) return; deviceDatas = value; Notify(nameof(DeviceDatas)); } }
        public IController Controller { get => controller; set { if (object.Equals(controller, value)) return; controller = value; Notify(nameof(Controller)); } }
        /// <summary>
        /// Setting supplies the OEM high and low ids that IsSupport tests; the constructor
        /// upper-cases its model prefix.
        /// </summary>
        public ContextSetting Setting { get; }

        public IViewModel TopViewModel { get => topViewModel; set { if (object.Equals(topViewModel, value)) return; topViewModel = value; Notify(nameof(TopViewModel)); } }

        private bool mustUpgrade = false;
        /// <summary>
        /// DeviceMustUpgrade is recomputed on each ConstructContext that reaches the controller
        /// step, and is otherwise left as it was.
        /// </summary>
        public bool DeviceMustUpgrade { get => mustUpgrade; set { if (this.mustUpgrade == value) return; mustUpgrade = value; Notify(nameof(DeviceMustUpgrade)); } }

        private bool canUpdate = false;
        /// <summary>
        /// CanUpdate is true only when this instance took the updater semaphore within 400 ms. It
        /// decides three things: whether the update identity is matched, whether Dispose releases
        /// the semaphore, and whether an update-mode device is closed at the end of
        /// ConstructContext.
        /// </summary>
        public bool CanUpdate { get => canUpdate; set { if (this.canUpdate == value) return; canUpdate = value; Notify(nameof(CanUpdate)); } }

        #region Internal
        private bool firstInit = true;
        private Notifier toast;
        /// <summary>
        /// A named semaphore with a count of 1, held from construction until Dispose by the one
        /// instance that acquired it.
        /// </summary>
        private Semaphore updater;
        #endregion

        public ACMESimpleContext680(ContextSetting setting)
        {
            // Because the semaphore is named it is shared by every process. The first instance
            // keeps it, so a second running instance sees CanUpdate false once the 400 ms wait
            // times out.
            updater = new Semaphore(1, 1, "ACMEUPDATER16_", out bool created);
            CanUpdate = updater.WaitOne(400);
            var hids = new List<IConnectPointMatchRule>() { new HIDMatchRuleForACME(new M1452Identity()) };
            // Only the instance holding the updater matches devices in update mode, so only one
            // process at a time can connect to such a device.
            if (CanUpdate) hids.Add(new HIDMatchRuleForACME(new M1452UpdateIdentity()));
            ConnectTypes = new List<IConnectManager>() { new HIDCommunicate(hids)};

            // A null or empty prefix becomes "DSP", and any other prefix is upper-cased: "dsp2"
            // becomes "DSP2". The caller's setting object is changed in place.
            setting.SupportModelPrefix = (setting.SupportModelPrefix.IsNullOrEmpty() ? "DSP" : setting.SupportModelPrefix).ToUpper();
            Setting = setting;

            // Application.Current.MainWindow must already exist here. Toasts appear 10 units from
            // its top-left corner, each lasts 3 seconds, and at most 5 are kept.
            toast = new Notifier(cfg =>
            {
                cfg.PositionProvider = new WindowPositionProvider(Application.Current.MainWindow,  Corner.TopLeft, 10d, 10d);
                cfg.LifetimeSupervisor = new TimeAndCountBasedLifetimeSupervisor(TimeSpan.FromSeconds(3), MaximumNotificationCount.FromCount(5));
                cfg.Dispatcher = Application.Current.Dispatcher;
            });
        }

        #region IContext
        public IDeviceData ActiveDeviceData { get => activeDeviceData; set { if (object.Equals(activeDeviceData, value)) return; activeDeviceData = value; Notify(nameof(ActiveDeviceData)); } }

        private bool stopListen = false;
        /// <summary>
        /// StopListen only suppresses the disconnect toast in DeviceRemoved; the NotConnected event
        /// is raised either way.
        /// </summary>
        public bool StopListen { get => stopListen; set { if (this.stopListen == value) return; stopListen = value; Notify(nameof(StopListen)); } }

        public IAudioDevice ActiveDevice { get => activeDevice; set { if (object.Equals(activeDevice, value)) return; activeDevice = value; Notify(nameof(ActiveDevice)); } }
        #endregion

        #region 方法
        public void InitContext(bool openSilent = false)
        {
            // 初始化通讯方式
            logger.Info($"初始化:初始化通讯方式");
            #region HID
            // Only managers that are not yet inited are tried, so calling InitContext again
            // retries earlier failures.
            foreach (var connMgr in ConnectTypes.Where(x => !x.Inited))
            {
                try
                {
                    logger.Info($"初始化:通讯方式 {connMgr.GetType().Name} 检测");
                    connMgr.Init();
                }
                catch (Exception e)
                {
                    logger.Error($"初始化:通讯方式初始化失败 {connMgr.GetType().Name} {e.Message}");
                    // A manager that throws is left marked not inited, so ConstructContext skips
                    // it and the next InitContext tries it again.
                    if (connMgr.Inited) connMgr.Inited = false;
                }
            }
            #endregion
        }

        /// <summary>
        /// With force true a demo device is built whenever no supported hardware is found. Without
        /// a demo model name the method returns early with NotFound or NotSupported, or NA when no
        /// manager is inited.
        /// </summary>
        public ConnectDeviceResult ConstructContext(bool force = true, string forceDummyDescription = null   )
        {
            // 判断有没有连接设备
            logger.Info("初始化:创建上下文");
            // This named semaphore makes connect attempts from every process run one at a time.
            // The wait is 20 seconds; on timeout the method returns SingnalLightFailed without
            // touching the device. The handle is disposed when the method returns.
            using var singalLight = new Semaphore(1, 1, $"ACME_DATA");
            var acquired = singalLight.WaitOne(20000);
            var result = ConnectDeviceResult.NA;
            if (!acquired)
            {
                result = ConnectDeviceResult.SingnalLightFailed;
                logger.Error("初始化:创建连接信号灯失败");
            }
            else
            {
                logger.Info("初始化:创建连接信号灯成功");
                try
                {
                    // Dispatcher.Invoke is synchronous, so the loading overlay is already shown
                    // before scanning starts, even when this runs off the UI thread as it does
                    // from DeviceArrival.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (Application.Current.MainWindow is MainWindowBase mainWindow) mainWindow.ShowLoading(null, true, true);
                    }));
                    // With the default force of true, a demo device is built unless a supported
                    // device is found. With force false, a demo device is built only when there is
                    // no ActiveDevice from an earlier call.
                    bool useDummy = ActiveDevice == null || force;
                    IAudioDevice tempDevice = null;
                    #region HID
                    // The first supported device stops the loop. Otherwise result reflects the
                    // last manager scanned: if one manager finds an unsupported device
                    // (NotSupported) and a later one finds nothing, the result is NotFound.
                    foreach (var connMgr in ConnectTypes.Where(x => x.Inited))
                    {
                        logger.Info($"初始化:通过 {connMgr.GetType().Name} 查找设备");
                        var device = connMgr.Scan();
                        if (device != null)
                        {
                            logger.Info($"初始化:通过 {connMgr.GetType().Name} 找到设备");
                            if (IsSupport(device.DeviceDescription))
                            {
                                logger.Info($"初始化: 设备校验成功");
                                tempDevice = device;
                                useDummy = false;
                                result = ConnectDeviceResult.Success;
                                break;
                            }
                            else
                            {
                                logger.Info($"初始化: 设备校验失败 {device.DeviceDescription.CustomerId}");
                                result = ConnectDeviceResult.NotSupported;
                            }

                        }
                        else
                        {
                            logger.Info($"初始化:通过 {connMgr.GetType().Name} 没有发现设备");
                            result = ConnectDeviceResult.NotFound;
                            device?.Close();
                        }
                    }

                    // On failure with a demo model name, execution goes on and ActiveDevice keeps
                    // its previous value.
                    if (result == ConnectDeviceResult.Success)
                    {
                        ActiveDevice = tempDevice;
                    }
                    else
                    {
                        // This early return still runs the finally block, which releases the
                        // semaphore and hides the overlay, but it skips the update-mode check
                        // after the block.
                        if (forceDummyDescription.IsNullOrEmpty())
                        {
                            logger.Info($"初始化:未指定演示型号, 退出线程");
                            return result;
                        }
                    }

                    #endregion

                    // When useDummy is false and no device was found, the existing ActiveDevice is
                    // rebound to new device data and the controller. This happens only with force
                    // false, an earlier device present, and a demo name given.
                    if (useDummy)
                    {
                        logger.Info($"初始化:开始创建演示设备上下文, 指定型号为:{forceDummyDescription}");
                        var connectPoint = HIDConnectPoint.DummyAttribute;
                        var description = DeviceDescription.DummyDescription;
                        if (!forceDummyDescription.IsNullOrEmpty())
                        {
                            // Each known name sets the three channel counts; for example "1212"
                            // gives 16 gain inputs, 12 of them analog, and 12 gain outputs. An
                            // unknown name keeps the DummyDescription counts but still gets
                            // protocol version 21 and default input types.
                            switch (forceDummyDescription)
                            {
                                case "810":
                                    {
                                        description.GainInCount = 12;
                                        description.AnalogGainInCount = 8;
                                        description.GainOutCount = 10;
                                    }
                                    break;
                                case "812":
                                    {
                                        description.GainInCount = 12;
                                        description.AnalogGainInCount = 8;
                                        description.GainOutCount = 12;
                                    }
                                    break;
                                case "1012":
                                    {
                                        description.GainInCount = 14;
                                        description.AnalogGainInCount = 10;
                                        description.GainOutCount = 12;
                                    }
                                    break;
                                case "1212":
                                    {
                                        description.GainInCount = 16;
                                        description.AnalogGainInCount = 12;
                                        description.GainOutCount = 12;
                                    }
                                    break;
                                case "1216":
                                    {
                                        description.GainInCount = 16;
                                        description.AnalogGainInCount = 12;
                                        description.GainOutCount = 16;
                                    }
                                    break;
                                case "1618":
                                    {
                                        description.GainInCount = 20;
                                        description.AnalogGainInCount = 16;
                                        description.GainOutCount = 18;
                                    }
                                    break;
                            }
                            description.ProtocolVersion = 21;
                            logger.Info($"初始化:设置演示设备规格完成");
                            description.SetDefaultInputTypes();
                            logger.Info($"初始化:设置演示设备默认输入源完成");
                        }
                        // The demo device gets its own new M1452SDK, and DisplayModel keeps the
                        // chosen name for display.
                        ActiveDevice = new HIDDevice(connectPoint, description, new M1452SDK() { }) { IsDummy = true, DisplayModel = forceDummyDescription };
                        logger.Info($"初始化:演示设备创建完成");
                    }

                    // New device data is created on every call, even for the same device, and it
                    // replaces ActiveDeviceData.
                    ActiveDeviceData = new DevData(this, ActiveDevice.DeviceDescription)
                    {
                        BoundDevice = ActiveDevice,
                        Bound = true,
                    };
                    logger.Info($"初始化:上下文数据结构创建完成");
                    // The controller is created once, with its Context set to this object. Later
                    // calls reuse it and point it at the new device, data and SDK, and point the
                    // data back at it.
                    if (Controller == null)
                    {
                        Controller = new DeviceController(ActiveDevice, ActiveDeviceData, ActiveDevice.DeviceSDK);
                        Controller.Context = this;
                    }
                    else
                    {
                        ActiveDeviceData.Controller = Controller;
                        
                        Controller.Device = ActiveDevice;
                        Controller.DeviceData = ActiveDeviceData;
                        Controller.SDK = ActiveDevice.DeviceSDK;
                    }
                    logger.Info($"初始化:控制器创建完成");
                    var vm = TopViewModel as MainViewModel;
                    // The upgrade check runs only when the device has data enabled and is actually
                    // connected; in every other case the flag is cleared.
                    if (ActiveDevice.DeviceDescription.DataEnable && ActiveDevice.ActualConnected && MustUpgrade(ActiveDevice.DeviceDescription.FirmwareVersion.ToString()))
                    {
                        DeviceMustUpgrade = true;

                    }
                    else
                    {
                        DeviceMustUpgrade = false;
                    }
                    if (ActiveDevice.DeviceDescription.DataEnable)
                    {
                        logger.Info($"初始化:开始读设备数据");
                        Controller.ReadAuthEnvInfo();
                        logger.Info($"初始化:读鉴权信息完成");
                        // Scenario numbers are 1-based, so scenario 3 checks Auth[2]. A scenario
                        // of 0 or less reads nothing. Data is read only when that scenario is not
                        // encrypted or has been unlocked, and the check runs after
                        // ReadAuthEnvInfo.
                        var scno = ActiveDeviceData.CurrentScenario;
                        if (scno > 0 && (!ActiveDeviceData.Auth[(int)scno - 1].IsEncrypted || ActiveDeviceData.Auth[(int)scno - 1].IsUnLock))
                        {
                            logger.Info($"初始化:无锁, 读场景{scno}数据");
                            Controller.ReadCurrentData();
                        }
                    }
                    if (vm != null)
                    {
                        vm.InitSyncViewModel();
                        vm.SetAffected();
                        logger.Info($"初始化:联调VM创建完成");
                    }

                    if (OnRelink != null)
                    {
                        OnRelink();
                        logger.Info($"初始化:调用重连Action完成");
                    }

                    // This throws if TopViewModel is not a MainViewModel; the catch below then
                    // logs it and reports ErrorFail.
                    if (!Application.Current.Properties.Contains("fixWidth"))
                    (TopViewModel as MainViewModel).Notify(nameof(MainViewModel.PreferWidth));

                }
                catch (Exception e)
                {
                    logger.Error(e.Message);
                    // Any exception from scanning, building or reading becomes ErrorFail; the
                    // finally block still releases the semaphore.
                    result = ConnectDeviceResult.ErrorFail;
                }
                finally
                {
                    // Release is reached only in the branch where WaitOne succeeded, so it pairs
                    // with that one acquisition.
                    singalLight?.Release();
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        if (Application.Current.MainWindow is MainWindowBase mainWindow) mainWindow.HideLoading();
                    }));
                }
            }

            // This check runs after every path except the early return, including a failed
            // semaphore wait with an earlier device. An update-mode device is closed when this
            // instance lacks the updater, and even a Success result becomes SingnalLightFailed.
            if (ActiveDevice?.DeviceDescription.UpdateEnable ?? false)
            {
                if (!CanUpdate)
                {
                    ActiveDevice.Close();
                    result = ConnectDeviceResult.SingnalLightFailed;
                }
            }

            return result;
        }

#endregion
        static NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();

        public event EventHandler OnDataBindingChanged;
        public event EventHandler<ConnectionStateChangedArg> OnConnectionStateChanged;

        /// <summary>
        /// The updater is released only when the constructor took it (CanUpdate); releasing it
        /// twice throws.
        /// </summary>
        public void Dispose()
        {
            if (CanUpdate) updater?.Release();
            ActiveDevice?.Close();
        }

        #region Static

        /// <summary>
        /// Checks run in order: update mode, then the DEMO customer prefix, then the OEM ids. An
        /// OEMHigh of 255 accepts any device. Otherwise the high id must equal OEMHigh and the low
        /// id must be in OEMLow: with OEMHigh 3 and OEMLow {7}, ids 3/7 pass and 3/8 fail.
        /// </summary>
        public bool IsSupport(IAudioAttribute description)
        {
            if (description.UpdateEnable) return true;
            if (description.CustomerPrefix == "DEMO") return true;
            if (Setting.OEMHigh == 255 || (Setting.OEMHigh == description.CustomerIdHigh && Setting.OEMLow.Contains(description.CustomerIdLow))) return true;
            return false;
        }

        public bool MustUpgrade(string mcu)
        {
            // No firmware name asks for an upgrade: the result is always false.
            return false;
        }

        public void RegisterCommunicateInterface(IConnectManager comm)
        {

        }

        public bool UnregisterCommunicateInterface(IConnectManager comm)
        {
            return true;
        }

        public void RegisiterDeviceInterface(IDeviceSDK sdk)
        {

        }

        public bool UnregisterDeviceInterface(IDeviceSDK sdk)
        {
            return true;
        }

        public void DeviceArrival(string tag)
        {
            // A tag that matches no manager's rules is ignored entirely, so the current device
            // stays open.
            bool supported = ConnectTypes.Exists(x => x.DeviceMatchRules.Exists(it => it.IsMatch(tag)));
            if (supported)
            {
                // The current device is closed first, and the thread then sleeps 3 seconds before
                // any connect attempt.
                ActiveDevice?.Close();
                ShowToast("Message.TryConnecting", MessageBoxType.Info);
                Thread.Sleep(3000);
                // Up to three attempts are made. Success or NotSupported ends the loop; NotFound,
                // SingnalLightFailed and ErrorFail retry at once.
                for (int i = 0; i < 3; i++)
                {
                    Console.WriteLine($"Try connection {i + 1} time");
                    var result = ConstructContext();
                    if (result == ConnectDeviceResult.Success)
                    {
                        OnConnectionStateChanged?.Invoke(this, new ConnectionStateChangedArg() { CurrentState = ConnectionState.ConnectedAndNormal });
                        break;
                    }
                    else if (result == ConnectDeviceResult.NotSupported)
                    {
                        break;
                    }
                }
                // NotConnected is raised whenever the device is not connected after the loop,
                // including after NotSupported or when ActiveDevice is null.
                if (ActiveDevice?.Connected != true)
                    OnConnectionStateChanged?.Invoke(this, new ConnectionStateChangedArg() { CurrentState = ConnectionState.NotConnected });
            }
        }
        public void DeviceRemoved(string tag)
        {
            // Only a tag equal to the active device's connect point counts; a null ActiveDevice
            // makes the test false.
            if (ActiveDevice?.ConnectPoint.IsEqual(tag) ?? false)
            {
                ActiveDevice.Close();
                if (!StopListen)
                {
                    ShowToast("Message.DeviceDisconnected", MessageBoxType.Error);
                }
                OnConnectionStateChanged?.Invoke(this, new ConnectionStateChangedArg() { CurrentState = ConnectionState.NotConnected });
            }
        }

        #endregion

        #region Helpers
        /// <summary>
        /// The process is always detached from its current console first, so true ends with a newly
        /// allocated console and false with none.
        /// </summary>
        public void ShowConsole(bool open)
        {
            FreeConsole();
            if (open)
            {
                AllocConsole();
            }
        }

        #endregion

        /// <summary>
        /// message is a resource key: it is replaced by the resource text when one is found and
        /// shown as given otherwise. toastType is cast to MessageBoxImage by its numeric value.
        /// </summary>
        public void ShowToast(string message, MessageBoxType toastType = MessageBoxType.Info)
        {
            var image = (MessageBoxImage)toastType;
            if (toast == null)
            {
                // This dialog path shows the raw key, because the resource lookup below is
                // skipped.
                new MessageBox(message, "Text.Tip", image).ShowDialog();
                return;
            }
            var res = Application.Current.TryFindResource(message);
            if (res != null) message = res.ToString();
            // A type outside these four cases shows nothing.
            switch (toastType)
            {
                case MessageBoxType.Error: toast.ShowError(message); return;
                case MessageBoxType.Info: toast.ShowInformation(message); return;
                case MessageBoxType.Warning: toast.ShowWarning(message); return;
                case MessageBoxType.Success: toast.ShowSuccess(message); return;
            }

        }

        public object FindResource(string resourceKey)
        {
            // TryFindResource returns null when the key is not found, instead of throwing.
            return Application.Current.TryFindResource(resourceKey);
        }
    }
}
