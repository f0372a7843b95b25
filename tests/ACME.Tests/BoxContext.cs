using System;
using System.Collections.Generic;
using System.Linq;
using ACME.Base;
using ACME.Communicate;
using ACME.Controller;
using ACME.Data;
using ACME.Device;
using ACME.Interface;
using ACME.ViewModel;
using DspStandIn;

namespace ACME.Tests
{
    /// <summary>
    /// The program's context without a window: App's MainViewModel and sync policy, and
    /// ConstructContext's steps as ACMESimpleContext680 takes them (the scan with the program's
    /// rule, DevData bound to the device, DeviceController, the auth and current-scene reads).
    /// With no box, a demo device as the context builds it.
    /// </summary>
    internal class BoxContext : BaseViewModel, IContext
    {
        /// <summary>
        /// Null when the context was built without a box; Words can only be used when a box was
        /// given.
        /// </summary>
        public readonly DspBox Box;
        public readonly MainViewModel Vm = new MainViewModel();
        /// <summary>
        /// These typed views cast the IContext properties that ConstructContext fills on every
        /// read, so they are usable only after the constructor has run.
        /// </summary>
        public DevData Data { get { return (DevData)ActiveDeviceData; } }
        public DeviceController DC { get { return (DeviceController)Controller; } }
        public HIDDevice Device { get { return (HIDDevice)ActiveDevice; } }
        public M1452SDK SDK { get { return (M1452SDK)Controller.SDK; } }

        /// <summary>
        /// The scanner that every ConstructContext call asks for a device. Its match rule comes
        /// from M1452Identity, so only a device that identity accepts is picked.
        /// </summary>
        private readonly HIDCommunicate comm;

        public BoxContext(DspBox box = null)
        {
            Box = box;
            comm = new HIDCommunicate(new List<IConnectPointMatchRule>() { new HIDMatchRuleForACME(new M1452Identity()) })
            {
                // Built with no argument, the list gives the scan nothing to find; the demo fact
                // shows that the context then ends up with a dummy device.
                Devices = box == null ? new DspDeviceList() : new DspDeviceList(box)
            };
            // The view model gets its context and sync configuration before ConstructContext runs,
            // because ConstructContext ends by calling InitSyncViewModel and SetAffected on it.
            Vm.CurrentSyncMode = SyncMode.DEFAULT;
            TopViewModel = Vm;
            Vm.Context = this;
            Vm.SyncLogicConfig = new SyncConfig_default();
            Vm.SyncLogicConfig.SetConfig(Vm);
            Vm.CurrentOVM = new OutputTypePopupViewVM();
            // Init comes before the first ConstructContext, which scans through comm.
            comm.Init();
            // "1618" becomes the demo device's DisplayModel; when a box is found it is not used.
            ConstructContext(true, "1618");
        }

        /// <summary>
        /// The box as the stand-in's tests use it: this build's customer id, protocol 1.3.
        /// </summary>
        public static DspBox NewBox()
        {
            // Customer id 0x0101 and protocol 1.3 are what the connect fact expects back as
            // CustomerId and "1.3".
            return new DspBox(0x0101, 1, 3, "ACME", "DSP-1220", "2.1.0", "BT-5.0");
        }

        /// <summary>
        /// A read waits for the write queue, so once it is back every queued write has reached the
        /// box.
        /// </summary>
        public void Flush()
        {
            // Reads one word at 0x1000 and throws it away; only the wait for the write queue
            // matters here.
            SDK.BatchReadCommand(Device, 0x1000, 1, true);
        }

        public ushort[] Words(int address, int count)
        {
            // Skip, Take and ToArray make a new array, so the result is a snapshot that later box
            // writes do not change.
            return Box.Memory.Skip(address).Take(count).ToArray();
        }

        public ConnectDeviceResult ConstructContext(bool force, string forceDummyDescription = null)
        {
            // A null result means no device matched, and the demo device below is built instead.
            ActiveDevice = comm.Scan();
            if (ActiveDevice == null)
            {
                // The demo layout is 20 inputs, 16 of them analog, 18 outputs and protocol 21; the
                // demo fact checks the 18 outputs.
                var description = DeviceDescription.DummyDescription;
                description.GainInCount = 20;
                description.AnalogGainInCount = 16;
                description.GainOutCount = 18;
                description.ProtocolVersion = 21;
                description.SetDefaultInputTypes();
                ActiveDevice = new HIDDevice(HIDConnectPoint.DummyAttribute, description, new M1452SDK()) { IsDummy = true, DisplayModel = forceDummyDescription };
            }
            // A new DevData is made on every call, so a reconnect drops the data of the previous
            // device.
            ActiveDeviceData = new DevData(this, ActiveDevice.DeviceDescription) { BoundDevice = ActiveDevice, Bound = true };
            // The first call creates the controller. Later calls, such as the rescan after
            // entering update mode, keep the same controller and point it at the new device, data
            // and SDK, so DC keeps returning one object.
            if (Controller == null)
            {
                Controller = new DeviceController(ActiveDevice, ActiveDeviceData, ActiveDevice.DeviceSDK) { Context = this };
            }
            else
            {
                ActiveDeviceData.Controller = Controller;
                Controller.Device = ActiveDevice;
                Controller.DeviceData = ActiveDeviceData;
                Controller.SDK = ActiveDevice.DeviceSDK;
            }
            if (ActiveDevice.DeviceDescription.DataEnable)
            {
                // The current-scene check below reads CurrentScenario and Auth after this read.
                Controller.ReadAuthEnvInfo();
                var scno = ActiveDeviceData.CurrentScenario;
                // Scenes are numbered from 1, so scene 3's auth is Auth[2]. The working data is
                // read only for an unlocked scene or one with no password; the locked-scene fact
                // shows the gain staying at 2100 until the unlock.
                if (scno > 0 && (!ActiveDeviceData.Auth[(int)scno - 1].IsEncrypted || ActiveDeviceData.Auth[(int)scno - 1].IsUnLock))
                {
                    Controller.ReadCurrentData();
                }
            }
            Vm.InitSyncViewModel();
            Vm.SetAffected();
            // A demo device counts as NotFound even though the context is fully built.
            return ActiveDevice.IsDummy ? ConnectDeviceResult.NotFound : ConnectDeviceResult.Success;
        }

        public void Dispose()
        {
            // The null check covers ActiveDevice never having been set.
            ActiveDevice?.Close();
        }

        #region IContext, as far as the controller and the data ask
        /// <summary>
        /// As App builds it from this build's values.
        /// </summary>
        public ContextSetting Setting { get; } = new ContextSetting()
        {
            OEMCompanyName = Rex.BuildProperties.OEMCompanyName,
            SupportModelPrefix = Rex.BuildProperties.OEMModelPrefix,
            FixDemoModel = Rex.BuildProperties.FixDemoModel,
            OEMHigh = Rex.BuildProperties.OEMCustomIdHigh,
            OEMLow = Rex.BuildProperties.OEMCustomIdLow
        };
        public IViewModel TopViewModel { get; set; }
        public List<IConnectManager> ConnectTypes { get; } = new List<IConnectManager>();
        public event EventHandler OnDataBindingChanged;
        public List<IDeviceSDK> DeviceSDKs { get; } = new List<IDeviceSDK>();
        public List<IDeviceData> DeviceDatas { get; set; } = new List<IDeviceData>();
        public IController Controller { get; set; }
        public IAudioDevice ActiveDevice { get; set; }
        public IDeviceData ActiveDeviceData { get; set; }
        public bool DeviceMustUpgrade { get; set; }
        /// <summary>
        /// Always false, so no connected box is ever treated as needing an upgrade.
        /// </summary>
        public bool MustUpgrade(string MCUVersionString) { return false; }
        /// <summary>
        /// Gives the key itself back, so a resource lookup yields its key string.
        /// </summary>
        public object FindResource(string resourceKey) { return resourceKey; }
        public void RegisterCommunicateInterface(IConnectManager comm) { }
        public bool UnregisterCommunicateInterface(IConnectManager comm) { return true; }
        public void RegisiterDeviceInterface(IDeviceSDK sdk) { }
        public bool UnregisterDeviceInterface(IDeviceSDK sdk) { return true; }
        public void InitContext(bool openSilent = false) { }
        /// <summary>
        /// Every description counts as supported.
        /// </summary>
        public bool IsSupport(IAudioAttribute description) { return true; }
        public void DeviceArrival(string tag) { }
        public void DeviceRemoved(string tag) { }
        public Action OnRelink { get; set; }
        public bool StopListen { get; set; }
        public event EventHandler<ConnectionStateChangedArg> OnConnectionStateChanged;
        public bool CanUpdate { get; set; }
        public void ShowConsole(bool open) { }
        public void ShowToast(string message, MessageBoxType toastType) { }
        public Type AboutFormType { get; set; }
        public Type MainFormType { get; set; }
        public Type PairSyncSettingFromType { get; set; }
        public Type AllSyncSettingFromType { get; set; }
        #endregion
    }
}
