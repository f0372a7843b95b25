using ACME.Base;
using ACME.Communicate;
using ACME.Data;
using ACME.Device;
using ACME.Interface;
using ACME.ViewModel;
using FendaRix.Util;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using ErrorEventArgs = ACME.Base.ErrorEventArgs;

namespace ACME.UIBase
{
    /// <summary>
    /// Abstract base: every virtual control property below returns null here, so a subclass
    /// overrides those it has and must supply the ones used without a null check, such as
    /// SelectGroupMenu, viewMixInoutGain, DialogViewContainer, WaitingDialogView and the filter
    /// combos.
    /// </summary>
    public abstract class MainWindowBase : Window
    {
        /// <summary>
        /// Time of the last key that ComboBox_PreviewKeyDown let through; it starts at construction
        /// time, so a key pressed within 100 ms of window creation is swallowed.
        /// </summary>
        protected DateTime lastKeyDown = DateTime.Now;

        #region ----初始化----

        /// <summary>
        /// Stores the context before anything reads this.Controller, because that property goes
        /// through the context. Then it builds the about view model, subscribes to connection,
        /// power and refresh events, binds every command that does not concern scenes, and
        /// registers the channel mute hot keys. Scene commands are added later by
        /// OnInitComponentFinished, once the subclass controls they touch exist.
        /// </summary>
        public MainWindowBase(IContext ctx)
        {

            logger.Info("创建主窗体：构造");

            // A null context and a context without a controller are both logged, naming which one
            // was missing, and both throw ArgumentNullException for ctx.
            if (ctx == null || ctx.Controller == null)
            {
                logger.Error("创建主窗体:失败" + (ctx == null ? "上下文为空" : "控制器为空"));
                throw new ArgumentNullException("ctx");
            }

            context = ctx;
            // OnRelink lets the context rebuild every binding of this window whenever it replaces
            // the device data.
            ctx.OnRelink = new Action(ReConstructBinding);

            // TopViewModel must be a MainViewModel: Vm is used throughout the class without a null
            // check.
            Vm = ctx.TopViewModel as MainViewModel;
            // The output-type view model is taken from the window resources under ChTypeVM,
            // replacing the instance made by the field initializer. It is handed to the main view
            // model as CurrentOVM, so both work on the same object.
            oVm = this.FindResource("ChTypeVM") as OutputTypePopupViewVM;
            Vm.CurrentOVM = oVm;

            object[] copyrightAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
            string prgCopyRight = (copyrightAttributes[0] as AssemblyCopyrightAttribute).Copyright;

            string prgPath = Assembly.GetEntryAssembly().Location;
            // The executable's last write time is shown as the program date, formatted yyyy-MM-dd.
            FileInfo fi = new FileInfo(prgPath);

            // CustomId is empty when the supported model prefix is TST. Otherwise it is the OEM
            // high value in two hex digits and the OEM low values joined by commas, e.g. OEMHigh
            // 0x1A with OEMLow 3 and 5 gives " (1A_3,5)". Device fields are read from the current
            // DataDescription and may be stale until ShowAbout refreshes them.
            aboutVm = new AboutViewModel()
            {
                PrgVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(),
                CustomId = context.Setting.SupportModelPrefix == "TST" ? "" : $" ({context.Setting.OEMHigh:X2}_{string.Join(",", context.Setting.OEMLow)})",
                PrgVersionDate = fi.LastWriteTime.ToString("yyyy-MM-dd"),
                PrgCopyright = prgCopyRight,
                DeviceModel = this.Controller.DeviceData.DataDescription.MajorModelString,
                DeviceVersion = this.Controller.DeviceData.DataDescription.MCUVersion,
                CustomerModel = this.Controller.DeviceData.DataDescription.CustomerModel,
                Protocol = this.Controller.DeviceData.DataDescription.Protocol,
                BTVersion = this.Controller.DeviceData.DataDescription.BTVersion,
                Connected = this.Controller.Device.ActualConnected,
                WindowClosed = true,
                InUpdateMode = false
            };
            logger.Info("创建主窗体：构造关于VM成功");

            // These three subscriptions are removed again in OnClosing; the power handler is
            // static on SystemEvents, so it must be removed to let the window go.
            ctx.OnConnectionStateChanged += new EventHandler<ConnectionStateChangedArg>(Ctx_OnConnectionStateChanged);
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            // NeedRefresh only redraws the EQ curve, through Controller_NeedRefresh.
            this.Controller.NeedRefresh += Controller_NeedRefresh;

            // 连接命令
            this.CommandBindings.Add(new CommandBinding(ConnectCommand, (s, e) => ToggleConnectState()));
            // In update mode the About command shows the update view instead; see ShowAbout.
            this.CommandBindings.Add(new CommandBinding(AboutCommand, (s, e) => ShowAbout()));

            #region 重置

            // 通道重置命令
            this.CommandBindings.Add(new CommandBinding(ResetChannelCommand, (s, e) => ResetChannel(ChannelList.SelectedItem as IOutputChannelData)));
            // Resets every output channel and then reassigns output types by channel number; see
            // ResetAllChannel.
            this.CommandBindings.Add(new CommandBinding(ResetAllChannelCommand, (s, e) => ResetAllChannel()));
            // Clearing the settings asks first in a Yes/No box owned by this window. The loading
            // overlay is shown before the controller call and closed after it, and the call runs
            // on the UI thread in between.
            this.CommandBindings.Add(new CommandBinding(SetEmptyCommand, (s, e) =>
            {
                MessageBox mb = new MessageBox("Message.ConfirmOutputTypeSetEmpty", "Text.Tip", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                mb.Owner = this;
                if (mb.ShowDialog().GetValueOrDefault())
                {
                    ShowLoading();
                    this.Controller.ClearSetting();
                    ShowLoading(null, false);
                }
            }));
            // Same confirm-then-load pattern as SetEmptyCommand, but it calls SetDefaultSetting
            // instead of ClearSetting.
            this.CommandBindings.Add(new CommandBinding(SetDefaultCommand, (s, e) =>
            {
                MessageBox mb = new MessageBox("Message.ConfirmOutputTypeSetDefault", "Text.Tip", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                mb.Owner = this;
                if (mb.ShowDialog().GetValueOrDefault())
                {
                    ShowLoading();
                    this.Controller.SetDefaultSetting();
                    ShowLoading(null, false);
                }
            }));

            // EQ重置命令
            this.CommandBindings.Add(new CommandBinding(ResetEQCommand, (s, e) => ResetEQ(e.Parameter as IEQData)));
            // Resets all bands of the selected channel after confirmation; ResetAllEQ may still
            // refuse while the channel belongs to a sync group of two or more channels.
            this.CommandBindings.Add(new CommandBinding(ResetAllEQCommand, (s, e) => 
            {
                MessageBox mb = new MessageBox("Message.ConfirmResetEQ", "Text.Tip", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                mb.Owner = this;
                if (mb.ShowDialog().GetValueOrDefault())
                {
                    ShowLoading();
                    ResetAllEQ(ChannelList.SelectedItem as IOutputChannelData);
                    ShowLoading(null, false);
                }
            }));

            // 全部静音
            this.CommandBindings.Add(new CommandBinding(MuteAllCommand, (s, e) => MuteAll()));

            // 通道静音命令
            this.CommandBindings.Add(new CommandBinding(MuteCommand, (s, e) => MuteToggle((UInt32)e.Parameter)));

            // 全部通过
            this.CommandBindings.Add(new CommandBinding(ThroughAllCommand, (s, e) => ThroughAll()));

            // 重置输入增益
            this.CommandBindings.Add(new CommandBinding(ResetAllInputGainCommand, (s, e) => ResetAllInputGain()));
            #endregion

            // 弹出并同步组
            this.CommandBindings.Add(new CommandBinding(ShowPairSyncCommand, (s, e) => TogglePairSyncState()));

            // 全同步
            this.CommandBindings.Add(new CommandBinding(ShowAllSyncCommand, (s, e) => ToggleAllSyncState()));

            // 输入增益命令
            this.CommandBindings.Add(new CommandBinding(ShowInputSettingCommand, (s, e) => ShowDialogView(InputFactorsViewControl, true)));

            // 冻结频率命令
            this.CommandBindings.Add(new CommandBinding(FreezeCommand, (s, e) => SetFreezeFreqMode(e.Parameter as Nullable<bool>)));
            // Ctrl+F10 raises OpenConsoleCommand from anywhere in this window.
            KeyBinding openConsole = new KeyBinding(OpenConsoleCommand, Key.F10, ModifierKeys.Control);
            this.InputBindings.Add(openConsole);

            // The command parameter must be a LineInSourceType value; the new source is written
            // straight into the device data.
            this.CommandBindings.Add(new CommandBinding(ChangeLineInSourceCommand, (s, e) => this.Controller.DeviceData.LineInSource = (LineInSourceType)e.Parameter));
            // Same as the line-in source command, but it sets the AUX source.
            this.CommandBindings.Add(new CommandBinding(ChangeAuxLineInSourceCommand, (s, e) => this.Controller.DeviceData.AuxLineInSource = (LineInSourceType)e.Parameter));
            // The parameter is the chosen OutputType; SetOutputType applies it to the channel
            // whose type drop-down was opened last.
            this.CommandBindings.Add(new CommandBinding(SetOutputTypeCommand, (s, e) => 
            {
                SetOutputType(e.OriginalSource, (OutputType)e.Parameter);
            }));
            // Adds or removes a channel's curve as an extra (aux) curve on the graph, following
            // the toggle button's new checked state. The parameter is the 0-based channel number
            // and indexes OutputChannelDatas directly.
            this.CommandBindings.Add(new CommandBinding(ToggleChannelCurveCommand, (s, e) => 
            {
                ToggleButton tb = e.OriginalSource as ToggleButton;
                if (tb != null)
                {
                    UInt32 chNo = (UInt32)e.Parameter;
                    IOutputChannelData channel = this.Controller.DeviceData.OutputChannelDatas[(Int32)chNo];

                    if (tb.IsChecked.GetValueOrDefault())
                        graphic.AddAux(channel);
                    else
                        graphic.RemoveAux(channel);
                }
            }));
            // SelectGroupMenu.Tag holds the channel whose sync button opened the menu (set in
            // btnSyncGroup_Click), and the parameter is the group name. When the gain sync group
            // is auto-active the channel joins that group and nothing else happens; in every other
            // case it joins the general sync group and SetAffected runs.
            this.CommandBindings.Add(new CommandBinding(SelectSyncGroupCommand, (s, e) => 
            {
                IOutputChannelData cnl = SelectGroupMenu.Tag as IOutputChannelData;
                if (cnl != null)
                {
                    if (Vm.SyncGainGroupVM.AutoActive)
                    {
                        Vm.SyncGainGroupVM.SetChToGroup(cnl.OutputChannelNo, e.Parameter.ToString());
                    }
                    else if (Vm.SyncGroupVM.AutoActive)
                    {
                        Vm.SyncGroupVM.SetChToGroup(cnl.OutputChannelNo, e.Parameter.ToString());
                        SetAffected();
                    }
                    else
                    {
                        Vm.SyncGroupVM.SetChToGroup(cnl.OutputChannelNo, e.Parameter.ToString());
                        SetAffected();
                    }
                }
            }));
            // After the groups are set to default, SetupChannelSyncStatus brings each channel's
            // link display in line with them.
            this.CommandBindings.Add(new CommandBinding(SetDefaultSyncGroupCommand, (s, e) => 
            {
                Vm.SyncGroupVM.SetDefault();
                Vm.SyncGroupVM.SetupChannelSyncStatus(this.Controller.DeviceData);
            }));
            // Empties all groups and then refreshes each channel's sync status in the same way.
            this.CommandBindings.Add(new CommandBinding(ResetSyncGroupCommand, (s, e) => 
            {
                Vm.SyncGroupVM.SetEmpty();
                Vm.SyncGroupVM.SetupChannelSyncStatus(this.Controller.DeviceData);
            }));
            // The delay sync group choice uses a named handler because it walks up the visual tree
            // from the clicked button; see SelectDelaySyncGroup_Executed.
            this.CommandBindings.Add(new CommandBinding(SelectDelaySyncGroupCommand, SelectDelaySyncGroup_Executed));

            // 快捷键注册
            RegisterHotKey();

            logger.Info("创建主窗体：构造函数成功");
        }

        /// <summary>
        /// 子类在InitializeComponent之后调用：子类提供的各控件此时才存在
        /// </summary>
        protected void OnInitComponentFinished()
        {
            // The scene commands come first, because the first binding may already load scene 1
            // through LoadCommand (CheckLock).
            initSceneCommands();
            // A subclass may lack EQList; when it has one, the list shows the eqs collection,
            // which ReboundChannel fills with the selected channel's bands.
            if (EQList != null)
                EQList.ItemsSource = eqs;
            // Vm changes drive the window width, the window height and the car view; this handler
            // is removed in OnClosing.
            Vm.PropertyChanged += Vm_PropertyChanged;
            // The context announced PreferWidth when it was built, before this window listened.
            if (!Application.Current.Properties.Contains("fixWidth"))
                Vm_PropertyChanged(Vm, new System.ComponentModel.PropertyChangedEventArgs(nameof(MainViewModel.PreferWidth)));

            // Frames the box sends by itself wait in the HID device's broadcast queue; this timer
            // takes them on the UI thread.
            DispatcherTimer broadcastTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(100) };
            // ProcessBroadcast takes at most one frame per tick, so the queue drains at up to ten
            // frames a second.
            broadcastTimer.Tick += ProcessBroadcast;
            broadcastTimer.Start();

            // The first full binding pass. It ends in CheckLock or the update view, and CheckLock
            // may load scene 1 through the LoadCommand added above.
            ReConstructBinding();
            // The start-up language was loaded before this window existed, so its texts are set
            // here once; later switches come through LangChanged.
            UILanguageUpdate();
            logger.Info("主窗体：初始化控件完成");
        }

        /// <summary>
        /// Scene commands take a 1-based scene number, which the drop-down menus pass as a string.
        /// Export and Import treat a null parameter as all scenes, while Load and Put fall back to
        /// the current scene.
        /// </summary>
        public static RoutedUICommand ExportCommand { get; } = new RoutedUICommand("Export", "Export", typeof(MainWindowBase));
        public static RoutedUICommand ImportCommand { get; } = new RoutedUICommand("Import", "Import", typeof(MainWindowBase));
        public static RoutedUICommand LoadCommand { get; } = new RoutedUICommand("LoadScene", "LoadScene", typeof(MainWindowBase));
        public static RoutedUICommand PutCommand { get; } = new RoutedUICommand("PutScene", "PutScene", typeof(MainWindowBase));
        /// <summary>
        /// One NLog logger shared by every instance of this class.
        /// </summary>
        private static NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 添加快捷键 
        /// </summary>
        protected void RegisterHotKey()
        {
            // Adds one key binding per gain output, each sending MuteCommand with the output's
            // 0-based number. Output i uses the digit (i + 1) mod 10, with 0 standing for ten: i =
            // 0 gives Ctrl+1 and i = 9 gives Ctrl+0. From i = 10 on Alt is added, so i = 10 gives
            // Ctrl+Alt+1 and i = 19 gives Ctrl+Alt+0.
            for (UInt32 i = 0; i < this.Controller.Device.DeviceDescription.GainOutCount; i++)
            {
                Key key = Key.None;
                if ((i + 1) % 10 == 0)
                    key = Key.D0;
                else
                    key = (Key)((Int32)Key.D1 + ((i + 1) % 10 - 1));

                ModifierKeys modi = ModifierKeys.None;
                if (i > 9)
                    modi = ModifierKeys.Control | ModifierKeys.Alt;
                else
                    modi = ModifierKeys.Control;

                KeyBinding keyBinding = new KeyBinding(MuteCommand, key, modi);
                // The parameter is boxed as UInt32, which matches the (UInt32) cast in the
                // MuteCommand handler; a boxed Int32 would fail that cast.
                keyBinding.CommandParameter = i;

                this.InputBindings.Add(keyBinding);
            }
        }

        /// <summary>
        /// 快速键在ComboBox变化上的问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handles Up and Down itself, so the selection wraps around at both ends and moves at
            // most once per KeyDelayLimit milliseconds. Other keys are only subject to the time
            // limit.
            ComboBox cb = sender as ComboBox;

            if (cb != null)
            {
                Int32 cnt = cb.Items.Count;
                if (cnt < 0) return;

                DateTime t = DateTime.Now;
                // Any key, not only the arrows, that comes within 100 ms of the last accepted key
                // is marked handled and does nothing. A swallowed key does not restart the
                // interval, so holding a key moves the selection one step per 100 ms at most.
                if ((t - lastKeyDown).TotalMilliseconds < KeyDelayLimit)
                {
                    e.Handled = true;
                }
                else
                {
                    lastKeyDown = t;
                    if (e.Key == Key.Up)
                    {
                        // Up from the first item, or from no selection (-1), wraps to the last
                        // item; e.g. with 3 items index 0 becomes 2.
                        if (cb.SelectedIndex > 0)
                            cb.SelectedIndex--;
                        else
                            cb.SelectedIndex = cnt - 1;
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Down)
                    {
                        // Down from the last item wraps to 0; from no selection (-1) it moves to
                        // 0.
                        if (cb.SelectedIndex != cnt - 1)
                            cb.SelectedIndex++;
                        else
                            cb.SelectedIndex = 0;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// 快速切换限制时间
        /// </summary>
        public const int KeyDelayLimit = 100;

        #region ----SDK动态渲染内容----
        /// <summary>
        /// 锁的关闭按钮
        /// </summary>
        protected virtual Button BtnCloseLock { get => null; }

        /// <summary>
        /// 语言选择下拉2：隐藏未登录时显示的语言切换菜单
        /// </summary>
        protected virtual ComboBox CultureCombo2 { get => null; }

        /// <summary>
        /// 场景锁图像验证
        /// </summary>
        protected virtual LockSceneView LockSceneViewControl { get => null; }

        /// <summary>
        /// 场景锁核其他操作:如隐藏视图切换
        /// </summary>
        protected virtual StackPanel LockSceneOtherOpControl { get => null; }

        /// <summary>
        /// 场景锁全屏遮罩
        /// </summary>
        protected virtual Grid UnlockMaskGrid { get => null; }

        /// <summary>
        /// 文件菜单
        /// </summary>
        protected virtual ContextMenu FileMenu { get => null; }

        /// <summary>
        /// 加载场景菜单
        /// </summary>
        protected virtual ContextMenu LoadFromMenu { get => null; }

        /// <summary>
        /// Second load-scene menu. ReCreateDropDownMenus points it at the same item collection as
        /// LoadFromMenu whenever it exists.
        /// </summary>
        protected virtual ContextMenu LoadFromMenu2 { get => null; }

        /// <summary>
        /// 保存场景菜单
        /// </summary>
        protected virtual ContextMenu PutToMenu { get => null; }


        /// <summary>
        /// 文件菜单的导出按钮
        /// </summary>
        protected virtual MenuItem ExportFileMenu { get => null; }

        /// <summary>
        /// 文件菜单的导入按钮
        /// </summary>
        protected virtual MenuItem ImportFileMenu { get => null; }
        #endregion

        #region ----场景菜单----
        /// <summary>
        /// 初始化场景相关命令，需要在子类子视图加载之后调用，用以保证各视图都已经初始化
        /// </summary>
        private void initSceneCommands()
        {
            // Export with no parameter first reads every scene's info so that the Auth flags are
            // current. If any scene is encrypted and still locked, nothing is exported and an
            // error toast is shown. With a scene number, an unlocked or unencrypted scene is saved
            // at once; a locked one opens the password mask with SaveToFile as the confirm action
            // and HideUnlock as the fail action.
            this.CommandBindings.Add(new CommandBinding(ExportCommand, (s, e) =>
            {
                if (e.Parameter == null)
                {
                    // 全部导出
                    for (UInt32 i = 0; i < this.Controller.DeviceData.DataDescription.ScenarioCount; i++)
                    {
                        this.Controller.ReadSceneInfo(i + 1);
                    }
                    if (this.Controller.DeviceData.Auth.Any(it => it.IsEncrypted && !it.IsUnLock))
                    {
                        ShowLog(new OnErrorArg("存在加密场景, 不能批量导出", 0));
                    }
                    else
                        SaveToFile(null);
                }
                else
                {
                    // 指定场景
                    UInt32 sceneNo = Convert.ToUInt32(e.Parameter);
                    // Auth is indexed by scene number minus one, so scene 1 is Auth[0].
                    if (this.Controller.DeviceData.Auth[(Int32)sceneNo - 1].IsUnLock || !this.Controller.DeviceData.Auth[(Int32)sceneNo - 1].IsEncrypted)
                        SaveToFile(sceneNo);
                    else
                    {
                        // showOtherControl is false, so only the password box shows, and canClose
                        // is true, so the user may dismiss the mask.
                        ShowUnlock(sceneNo, true, false, SaveToFile, HideUnlock, true);
                    }
                }
            }));

            // Importing all scenes needs no unlock. For a single scene its info is read first, and
            // the scene is imported at once when unlocked, otherwise after a correct password in
            // the mask. Every path handles the result the same way: UserCancel does nothing,
            // NoError or PartialError loads the scene again and shows success, and anything else
            // shows the failure with its error code.
            this.CommandBindings.Add(new CommandBinding(ImportCommand, (s, e) =>
            {
                if (e.Parameter == null)
                {
                    // 全部导入
                    ErrorEventArgs result = RestoreFromFile(null);
                    if (result.Reason == FailReason.UserCancel)
                        return;
                    else if (result.Reason == FailReason.NoError || result.Reason == FailReason.PartialError)
                    {
                        // After a full import the current scene is loaded again through
                        // LoadCommand, so the editor reads the imported values.
                        LoadCommand.Execute(this.Controller.DeviceData.CurrentScenario, null);
                        String msg = this.FindResource("Message.ImportSuccess").ToString();
                        ShowLog(new OnInfoArg(msg, LogInfoLevel.Normal));
                    }
                    else
                        ShowLog(new OnErrorArg(this.FindResource("Message.FileImportFail").ToString(), result.ErrorCode));
                }
                else
                {
                    // 单一场景
                    UInt32 sn = Convert.ToUInt32(e.Parameter);
                    this.Controller.ReadSceneInfo(sn);
                    if (this.Controller.DeviceData.Auth[(Int32)sn - 1].IsUnLock)
                    {
                        ErrorEventArgs result = RestoreFromFile(sn);
                        if (result.Reason == FailReason.UserCancel)
                            return;
                        else if (result.Reason == FailReason.NoError || result.Reason == FailReason.PartialError)
                        {
                            // The window passes itself as the command target here, so the load
                            // starts from the window that owns the binding.
                            LoadCommand.Execute(sn, s as IInputElement);
                            String msg = this.FindResource("Message.ImportSuccess").ToString();
                            ShowLog(new OnInfoArg(msg, LogInfoLevel.Normal));
                        }
                        else
                            ShowLog(new OnErrorArg(this.FindResource("Message.FileImportFail").ToString(), result.ErrorCode));
                    }
                    else
                    {
                        ShowUnlock(sn, true, false,
                            p =>
                            {
                                ErrorEventArgs result = RestoreFromFile(p);
                                if (result.Reason == FailReason.UserCancel)
                                    return;
                                else if (result.Reason == FailReason.NoError || result.Reason == FailReason.PartialError)
                                {
                                    LoadCommand.Execute(sn, null);
                                    String msg = this.FindResource("Message.ImportSuccess").ToString();
                                    ShowLog(new OnInfoArg(msg, LogInfoLevel.Normal));
                                }
                                else
                                    ShowLog(new OnErrorArg(this.FindResource("Message.FileImportFail").ToString(), result.ErrorCode));
                            },
                            HideUnlock, true);
                    }
                }
            }));

            // 加载场景配置
            this.CommandBindings.Add(new CommandBinding(LoadCommand, (s, e) =>
            {
                // A missing or unparsable parameter leaves sn at 0, which stands for the current
                // scene; e.g. "3" loads scene 3 and null loads the current scene again.
                UInt32 sn = 0;
                if (e.Parameter != null) UInt32.TryParse(e.Parameter.ToString(), out sn);
                if (sn == 0) sn = Controller.DeviceData.CurrentScenario;

                // The load runs only while the controller is Free. A busy controller or a scene
                // outside 1..ScenarioCount is ignored without a message.
                if (this.Controller.WorkingState == DeviceWorkingState.Free)
                {
                    if (sn >= 1 && sn <= this.Controller.DeviceData.DataDescription.ScenarioCount)
                    {
                        ShowLoading(null, true);
                        try
                        {
                            // The result of the switch only decides whether the menus are
                            // highlighted below; failures show no message here.
                            ErrorEventArgs result = this.Controller.SetCurrentScenario(sn, false);

                            // CheckLock runs after every switch, even a failed one, so a locked
                            // target scene raises the password mask before the user can edit it.
                            CheckLock();
                            if (result.Reason == FailReason.NoError || result.Reason == FailReason.PartialError)
                            {
                                RefreshMenusHighLight(sn);
                            }
                        }
                        finally
                        {
                            // The finally closes the loading overlay even when the switch throws.
                            ShowLoading(null, false);
                        }
                    }
                }
            }));

            // Saving to a scene reads its info first so that the unlock state is fresh. A locked
            // scene must be unlocked through the mask before PutToScene runs; a scene outside
            // 1..ScenarioCount is ignored.
            this.CommandBindings.Add(new CommandBinding(PutCommand, (s, e) =>
            {
                UInt32 sn = 0;
                if (e.Parameter != null) UInt32.TryParse(e.Parameter.ToString(), out sn);
                if (sn == 0) sn = Controller.DeviceData.CurrentScenario;

                if (sn >= 1 && sn <= this.Controller.DeviceData.DataDescription.ScenarioCount)
                {
                    Controller.ReadSceneInfo(sn);
                    if (this.Controller.DeviceData.Auth[(Int32)sn - 1].IsUnLock)
                        PutToScene(sn);
                    else
                    {
                        ShowUnlock(sn, true, false, PutToScene, HideUnlock, true);
                    }
                }
            }));

            // 场景解锁验证
            if (LockSceneViewControl != null)
            {
                // Password check used by the mask. An unencrypted scene always passes, and an
                // encrypted one passes only when the text equals Auth.Pw exactly. A pass sets
                // IsUnLock on that scene; a miss shows an error toast and returns PasswordWrong.
                LockSceneViewControl.OnCheckAuth = (sn, pw) =>
                {
                    var d = this.Controller.DeviceData;
                    var auth = d.Auth[(Int32)sn - 1];
                    if (!auth.IsEncrypted || pw == auth.Pw)
                    {
                        auth.IsUnLock = true;
                        return new ErrorEventArgs() { Reason = FailReason.NoError };
                    }
                    else
                    {
                        ShowLog(new OnErrorArg("Message.WrongPassword", 0));
                        return new ErrorEventArgs() { Reason = FailReason.PasswordWrong };
                    }
                };
                // Closing the mask from inside the view only hides it and leaves the scene locked.
                LockSceneViewControl.Close = HideUnlock;
            }
        }

        /// <summary>
        /// 场景相关命令组件
        /// </summary>
        ObservableCollection<MenuSource> loadFromMenuSource = new ObservableCollection<MenuSource>();
        /// <summary>
        /// Each of the four collections is cleared and refilled in place by ReCreateDropDownMenus,
        /// so menus bound to them once keep showing the current entries.
        /// </summary>
        ObservableCollection<MenuSource> putToMenuSource = new ObservableCollection<MenuSource>();
        ObservableCollection<MenuSource> importFileMenuSource = new ObservableCollection<MenuSource>();
        ObservableCollection<MenuSource> exportFileMenuSource = new ObservableCollection<MenuSource>();

        /// <summary>
        /// 重新创建保存场景，加载场景，导入场景，导出场景的DropDown Menu
        /// </summary>
        private void ReCreateDropDownMenus()
        {
            // Each menu text is the localized scenario label, the 1-based scene number and the
            // scene name; e.g. label Scene, number 2 and name Club give "Scene2 Club".
            String txtScen = RexText("Text.Scenario");

            loadFromMenuSource.Clear();
            putToMenuSource.Clear();
            importFileMenuSource.Clear();
            exportFileMenuSource.Clear();

            // Nothing is built while DataEnable is false, and the collections then stay empty.
            if (this.Controller.DeviceData.DataDescription.DataEnable)
            {
                // Six entries are built per menu, reading Auth[0] to Auth[5], so Auth must hold at
                // least six scenes.
                for (UInt32 i = 0; i < 6; i++)
                {
                    String aName = this.Controller.DeviceData.Auth[(Int32)i].Name;
                    String mName = String.Format("{0}{1} {2}", txtScen, i + 1, aName);

                    // Load and Put entries carry Tag 1, Import and Export entries Tag 2. The four
                    // entries of a scene share its name, its current flag and its lock flag.
                    loadFromMenuSource.Add(new MenuSource()
                    {
                        Index = i + 1,
                        Name = mName,
                        Command = LoadCommand,
                        CommandParameter = (i + 1).ToString(),
                        IsCurrent = (this.Controller.DeviceData.CurrentScenario == i + 1),
                        IsLocked = this.Controller.DeviceData.Auth[(Int32)i].IsEncrypted,
                        Tag = 1
                    });

                    putToMenuSource.Add(new MenuSource()
                    {
                        Index = i + 1,
                        Name = mName,
                        Command = PutCommand,
                        CommandParameter = (i + 1).ToString(),
                        IsCurrent = (this.Controller.DeviceData.CurrentScenario == i + 1),
                        IsLocked = this.Controller.DeviceData.Auth[(Int32)i].IsEncrypted,
                        Tag = 1
                    });

                    importFileMenuSource.Add(new MenuSource()
                    {
                        Index = i + 1,
                        Name = mName,
                        Command = ImportCommand,
                        CommandParameter = (i + 1).ToString(),
                        IsCurrent = (this.Controller.DeviceData.CurrentScenario == i + 1),
                        IsLocked = this.Controller.DeviceData.Auth[(Int32)i].IsEncrypted,
                        Tag = 2
                    });

                    exportFileMenuSource.Add(new MenuSource()
                    {
                        Index = i + 1,
                        Name = mName,
                        Command = ExportCommand,
                        CommandParameter = (i + 1).ToString(),
                        IsCurrent = (this.Controller.DeviceData.CurrentScenario == i + 1),
                        IsLocked = this.Controller.DeviceData.Auth[(Int32)i].IsEncrypted,
                        Tag = 2
                    });
                }

                // 确保各界面可用时才运行
                if (LoadFromMenu != null)
                {
                    // ItemsSource is set only on the first pass, and later passes just refill the
                    // same collections. This branch also needs PutToMenu, ExportFileMenu and
                    // ImportFileMenu, which must exist whenever LoadFromMenu does.
                    if (LoadFromMenu.ItemsSource == null)
                    {
                        LoadFromMenu.ItemsSource = loadFromMenuSource;
                        PutToMenu.ItemsSource = putToMenuSource;
                        ExportFileMenu.ItemsSource = exportFileMenuSource;
                        ImportFileMenu.ItemsSource = importFileMenuSource;
                    }
                }
                if (LoadFromMenu2 != null)
                    LoadFromMenu2.ItemsSource = loadFromMenuSource;

                // Marks in Auth which scene is current by comparing each entry's No with
                // CurrentScenario.
                foreach (var itm in this.Controller.DeviceData.Auth)
                {
                    itm.IsCurrent = itm.No == this.Controller.DeviceData.CurrentScenario;
                }
            }
        }

        /// <summary>
        /// 设置场景菜单
        /// </summary>
        /// <param name="idx">当前使用场景索引 - ：1开始</param>
        protected virtual void RefreshMenusHighLight(UInt32 idx)
        {
            // Updates the existing entries in place instead of rebuilding them. Every entry's
            // current flag follows idx, and the entries for idx also take the scene's latest name
            // and lock flag; e.g. after scene 2 is saved under a new name, only the four scene-2
            // entries change their text.
            if (this.Controller.DeviceData.DataDescription.DataEnable)
            {
                String txtScen = RexText("Text.Scenario");

                // 刷新一次属性
                AuthSetting auth = null;
                // idx is unsigned, so for idx 0 the subtraction wraps to UInt32.MaxValue and fails
                // the length test. The else branch then clears every current mark.
                if (idx - 1 >= 0 && idx - 1 < this.Controller.DeviceData.Auth.Length)
                    auth = this.Controller.DeviceData.Auth[idx - 1];

                if (auth != null)
                {
                    Boolean enc = auth.IsEncrypted;
                    String nm = auth.Name;
                    String mName = String.Format("{0}{1} {2}", txtScen, idx, nm);

                    foreach (var itm in loadFromMenuSource)
                    {
                        itm.IsCurrent = itm.Index == idx;
                        if (itm.Index == idx)
                        {
                            itm.Name = mName;
                            itm.IsLocked = enc;
                        }
                    }

                    foreach (var itm in putToMenuSource)
                    {
                        itm.IsCurrent = itm.Index == idx;
                        if (itm.Index == idx)
                        {
                            itm.Name = mName;
                            itm.IsLocked = enc;
                        }
                    }

                    foreach (var itm in importFileMenuSource)
                    {
                        itm.IsCurrent = itm.Index == idx;
                        if (itm.Index == idx)
                        {
                            itm.Name = mName;
                            itm.IsLocked = enc;
                        }
                    }

                    foreach (var itm in exportFileMenuSource)
                    {
                        itm.IsCurrent = itm.Index == idx;
                        if (itm.Index == idx)
                        {
                            itm.Name = mName;
                            itm.IsLocked = enc;
                        }
                    }
                }
                else
                {
                    foreach (var itm in loadFromMenuSource)
                    {
                        itm.IsCurrent = false;
                    }
                    foreach (var itm in putToMenuSource)
                    {
                        itm.IsCurrent = false;
                    }
                    foreach (var itm in importFileMenuSource)
                    {
                        itm.IsCurrent = false;
                    }
                    foreach (var itm in exportFileMenuSource)
                    {
                        itm.IsCurrent = false;
                    }
                }
            }
        }

        /// <summary>
        /// 只关闭屏蔽层
        /// </summary>
        protected void HideUnlock()
        {
            // Hides the mask but leaves the lock view's callbacks and text as they are; ShowUnlock
            // sets them again the next time it shows.
            UnlockMaskGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示解锁框, targetSceneNo为解锁场景编号
        /// </summary>
        /// <param name="targetSceneNo"></param>
        protected void ShowUnlock(UInt32 targetSceneNo, Boolean isShowOrHide = true, Boolean showOtherControl = true, Action<UInt32?> AfterUnlock = null, Action AfterFail = null, Boolean canClose = true)
        {
            // Passing false for isShowOrHide only hides the mask. Otherwise the lock view is
            // filled for the target scene, its password box is cleared, and its confirm and fail
            // callbacks are replaced, so callbacks from an earlier showing are dropped.
            if (!isShowOrHide)
            {
                UnlockMaskGrid.Visibility = Visibility.Collapsed;
                return;
            }

            String txtScen = RexText("Text.Scenario");
            // canClose sets the lock view's own close button; CheckLock passes false, so the
            // locked current scene cannot be dismissed.
            LockSceneViewControl.btnCloseLock.Visibility = canClose ? Visibility.Visible : Visibility.Collapsed;
            LockSceneViewControl.SceneNo = targetSceneNo;
            LockSceneViewControl.TitleText = String.Format("{0}{1}", txtScen, targetSceneNo);
            LockSceneViewControl.SceneName = this.Controller.DeviceData.Auth[(Int32)targetSceneNo - 1].Name;
            LockSceneViewControl.txtPassword.Text = "";
            LockSceneViewControl.OnConfirm = AfterUnlock;
            LockSceneViewControl.OnFail = AfterFail;

            if (isShowOrHide)
            {
                // showOtherControl shows the extra controls beside the password box. The scene
                // commands pass false and CheckLock passes true.
                if (showOtherControl)
                {
                    LockSceneOtherOpControl.Visibility = Visibility.Visible;
                }
                else
                {
                    LockSceneOtherOpControl.Visibility = Visibility.Collapsed;
                }
                UnlockMaskGrid.Visibility = Visibility.Visible;
                // Focus goes to the password box so the user can type at once.
                LockSceneViewControl.txtPassword.Focus();
            }
            else
                UnlockMaskGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 统一处理弹出菜单事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonSaveTo_Click(Object sender, RoutedEventArgs e)
        {
            // Opens the button's own context menu, placed relative to the button. The three button
            // handlers here and ButtonReset_Click work the same way and need the sender to carry a
            // ContextMenu.
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.ContextMenu.PlacementTarget = fe;
                fe.ContextMenu.IsOpen = true;
            }
        }

        protected void ButtonLoadFrom_Click(Object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.ContextMenu.PlacementTarget = fe;
                fe.ContextMenu.IsOpen = true;
            }
        }

        protected void ButtonFile_Click(Object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.ContextMenu.PlacementTarget = fe;
                fe.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Closing the lock from its close button only hides the mask; the scene stays locked.
        /// </summary>
        protected virtual void CloseLockClick(Object sender, EventArgs e)
        {
            this.HideUnlock();
        }

        /// <summary>
        /// After an OK/Cancel confirmation, factory reset mode is entered only when the device is
        /// connected; with no connection the confirmation has no effect.
        /// </summary>
        public virtual void ResetClick(Object sender, EventArgs e)
        {
            MessageBox mb = new MessageBox("Message.ConfirmResetDefault", "Message.Confirm", MessageBoxImage.Exclamation, MessageBoxButton.OKCancel);
            if (mb.ShowDialog().GetValueOrDefault())
            {
                if (this.Controller.Device.Connected)
                {
                    this.Controller.EnterResetFactoryMode();
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void LoadOtherClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 保存场景
        /// </summary>
        /// <param name="scenNo"></param>
        protected virtual void SaveScenarioTo(UInt32 scenNo)
        {
            // Saves the editor's settings into the given scene and reports the result as a toast:
            // success, the controller's own error message, or Message.SaveFileFail when that
            // message is empty. The finally closes the loading overlay even when saving throws.
            ErrorEventArgs result = null;
            ShowLoading();
            try
            {
                if (scenNo < 0)
                    result = Controller.SaveToScenario();
                else
                    result = Controller.SaveToScenario(scenNo, true);

                if (result.Reason == FailReason.NoError)
                    context.ShowToast("Message.SaveSuccess", MessageBoxType.Success);
                else
                    context.ShowToast(StringUtil.IsNullOrEmpty(result.ErrorMessage) ? "Message.SaveFileFail" : result.ErrorMessage, MessageBoxType.Error);
            }
            finally
            {
                ShowLoading(null, false);
            }
        }

        /// <summary>
        /// 保存到文件
        /// </summary>
        protected virtual void SaveToFile(UInt32? scene)
        {
            // Also used as the confirm action of the unlock mask, so it hides the mask first. A
            // null scene exports every scene; a scene number exports only that scene and suggests
            // its name as the file name.
            HideUnlock();
            SaveFileDialog sf = new SaveFileDialog();
            // acme is the default extension added when the user types a name without one; the
            // filter text comes from the FileFilter resource.
            sf.DefaultExt = "acme";
            sf.CheckPathExists = true;

            if (scene != null)
                sf.FileName = this.Controller.DeviceData.Auth[(Int32)scene.Value - 1].Name;

            sf.Filter = this.FindResource("FileFilter").ToString();
            if (sf.ShowDialog().GetValueOrDefault())
            {
                ShowLoading();
                try
                {
                    try
                    {
                        // Export returns the file content in Value as a list of byte blocks, which
                        // are written one after another in list order. A null result, or any
                        // reason other than NoError, writes nothing and shows no message.
                        ErrorEventArgs result = Controller.Export(scene);

                        if (result != null && result.Reason == FailReason.NoError)
                        {
                            var blocks = result.Value as List<byte[]>;

                            // FileMode.Create overwrites an existing file, and FileShare.None
                            // keeps other processes from opening it while it is written.
                            using (System.IO.Stream fs = new FileStream(sf.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                            {
                                using (BinaryWriter bw = new BinaryWriter(fs))
                                {
                                    try
                                    {
                                        foreach (var item in blocks) bw.Write(item);
                                        String msg = this.FindResource("Message.ExportSuccess").ToString();
                                        ShowLog(new OnInfoArg($"{msg}:{sf.FileName}", LogInfoLevel.Normal));
                                    }
                                    catch (Exception ex)
                                    {
                                        // A write failure is thrown again as an IOException with
                                        // the cause in its message, and the outer catch shows it
                                        // as an error toast with code -1.
                                        throw new IOException("导出文件失败, 出错原因:" + ex.Message);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowLog(new OnErrorArg(ex.Message, -1));
                    }
                }
                finally
                {
                    // The loading overlay closes whether or not the export worked.
                    ShowLoading(null, false);
                }
            }
        }

        protected virtual ErrorEventArgs RestoreFromFile(UInt32? scene)
        {
            // Asks for a file and imports it into one scene or into all scenes. The file must be a
            // 600-byte header followed by whole 6424-byte scene blocks; e.g. six scenes make 600 +
            // 6 * 6424 = 39144 bytes.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "acme";
            dialog.CheckFileExists = true;
            dialog.Filter = this.FindResource("FileFilter").ToString();
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                ErrorEventArgs result = null;

                // Message.Dealing is looked up with TryFindResource, so a missing key leaves
                // ShowLoading to pick its own default text.
                ShowLoading(this.TryFindResource("Message.Dealing")?.ToString());
                try
                {
                    using (FileStream fs = new FileStream(dialog.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        using (System.IO.BinaryReader br = new System.IO.BinaryReader(fs))
                        {
                            var description = this.Controller.DeviceData.DataDescription;
                            var fSize = br.BaseStream.Length;

                            // A size that does not leave whole blocks after the header is rejected
                            // before anything is read. The exception messages thrown in this
                            // method are resource key strings, passed on to ShowLog by the catch
                            // below.
                            if ((fSize - 600) % 6424 != 0)
                            {
                                throw new Exception("Message.FileSizeNotCompatable");
                            }

                            byte oemHigh = 0, oemLow = 0;
                            var scenCnt = (Int32)(fSize - 600) / 6424;

                            // A full import needs exactly as many blocks as the device has scenes;
                            // a single-scene import accepts any count that passes the checks
                            // below.
                            if (scene == null && scenCnt != description.ScenarioCount)
                            {
                                throw new Exception("Message.FileSizeNotCompatable");
                            }

                            var header = br.ReadBytes(600);
                            // Header fields used for the compatibility check: a 16-byte version
                            // string at offset 248, a 16-byte protocol string at offset 196, and
                            // the OEM high and low bytes at offsets 228 and 230.
                            var version = ByteArrayUtil.GetString(header, 248, 16);
                            var protocol = ByteArrayUtil.GetString(header, 196, 16);
                            oemHigh = header[228];
                            oemLow = header[230];

                            // DataDescription.DataCompatible decides whether this header fits the
                            // connected device. A mismatch stops the import before any scene is
                            // written.
                            if (!description.DataCompatible(version, protocol, oemHigh, oemLow))
                                throw new Exception("Message.FileNotCompatable");

                            if (scene != null)
                            {
                                // 指定场景
                                Byte[] oneScene;
                                // A one-scene file goes into the chosen scene whatever scene it
                                // was exported from. A larger file must hold at least that many
                                // blocks, and the blocks in front are skipped; e.g. scene 3 skips
                                // 2 * 6424 = 12848 bytes and reads the third block.
                                if (scenCnt == 1)
                                {
                                    oneScene = br.ReadBytes(6424);
                                    result = this.Controller.Import(scene, oneScene);
                                }
                                else
                                {
                                    if (scenCnt < scene.Value) throw new Exception("Message.FileSizeNotCompatable");

                                    br.ReadBytes(6424 * ((Int32)scene.Value - 1));
                                    oneScene = br.ReadBytes(6424);
                                    result = this.Controller.Import(scene, oneScene);
                                }

                                // Scene data is written first and the header's device info second;
                                // a failure in either step aborts with ImportFailed.
                                if (result.Reason != FailReason.NoError)
                                    throw new Exception("Message.ImportFailed");
                                result = this.Controller.ImportDeviceInfo(header);
                                if (result.Reason != FailReason.NoError)
                                    throw new Exception("Message.ImportFailed");
                            }
                            else
                            {
                                // 全部
                                if (scenCnt < description.ScenarioCount) throw new Exception("Message.FileSizeNotCompatable");

                                // Block i of the file goes to scene i + 1: scene numbers count
                                // from 1, as in the single-scene branch above.
                                for (UInt32 i = 0; i < description.ScenarioCount; i++)
                                {
                                    Byte[] oneScene = br.ReadBytes(6424);
                                    result = this.Controller.Import(i + 1, oneScene);
                                    if (result.Reason != FailReason.NoError)
                                        throw new Exception("Message.ImportFailed");
                                }
                                // The device info from the header is imported once, after every
                                // scene has gone in.
                                result = this.Controller.ImportDeviceInfo(header);
                                if (result.Reason != FailReason.NoError)
                                    throw new Exception("Message.ImportFailed");
                            }
                        }
                    }

                    // Menus are rebuilt only on full success, so names and lock flags from the
                    // file appear in the drop-downs once every scene's auth is read back.
                    if (result != null && result.Reason == FailReason.NoError)
                    {
                        Controller.ReadAuthInfo();
                        ReCreateDropDownMenus();
                        RefreshMenusHighLight(Controller.DeviceData.CurrentScenario);
                    }

                    // Execution reaches this line only when every step returned NoError, so the
                    // result here is a success.
                    return result;
                }
                catch (Exception ex)
                {
                    // The failure is shown here and the method then falls through to return
                    // UserCancel, so the import commands show no second message for it.
                    ShowLog(new OnErrorArg(ex.Message, -1));
                }
                finally
                {
                    // HideLoading closes the overlay only if it is still the current dialog.
                    HideLoading();
                }
            }

            // Also the result when the user cancels the file dialog.
            return new ErrorEventArgs() { Reason = FailReason.UserCancel };
        }
        #endregion

        #region ----场景操作----

        /// <summary>
        /// 放置场景到指定编号
        /// </summary>
        /// <param name="sceneNo"></param>
        private void PutToScene(UInt32? sceneNo)
        {
            // Also used as an unlock confirm action, so it hides the mask first. On devices that
            // support encryption, the save dialog lets the user rename the scene and set or clear
            // its password before saving. Otherwise the scene is saved at once under its current
            // name.
            HideUnlock();
            if (this.Controller.DeviceData.DataDescription.IfSupport(Compatible.Encrypt).Support)
            {
                String confirmText = RexText("Message.ConfirmSaveScene");
                String scenarioText = RexText("Text.Scenario");
                // The prompt is the localized confirm text, then the scene number and " ?"; e.g.
                // scene 4 gives the confirm text followed by "4 ?".
                String infoText = String.Format("{0}{1} ?", confirmText, sceneNo);

                SaveSceneViewControl.InfoText = infoText;
                SaveSceneViewControl.SceneTitle = String.Format("{0}{1}", scenarioText, sceneNo);
                var devdata = this.Controller.DeviceData;
                AuthSetting auth = devdata.Auth[(Int32)sceneNo.Value - 1];
                SaveSceneViewControl.TextValue = auth.Name;
                SaveSceneViewControl.IfEncrypt = auth.IsEncrypted;
                SaveSceneViewControl.txtPassword.Text = "";
                SaveSceneViewControl.OKText = this.FindResource("Text.OK").ToString();
                SaveSceneViewControl.CancelText = this.FindResource("Text.Cancel").ToString();
                // On confirm, the dialog values are copied into both ScenarioName and the scene's
                // Auth entry before SaveScenarioTo runs, and the menus are refreshed after it.
                // Flag is 1 when the scene is encrypted and 0 otherwise, and an unencrypted scene
                // gets an empty password.
                SaveSceneViewControl.OnConfirm = () =>
                {
                    devdata.ScenarioName[(Int32)sceneNo.Value - 1] = SaveSceneViewControl.TextValue;
                    auth.Name = SaveSceneViewControl.TextValue;
                    auth.Flag = (Byte)(SaveSceneViewControl.IfEncrypt ? 1 : 0);
                    if (SaveSceneViewControl.IfEncrypt)
                    {
                        auth.Pw = SaveSceneViewControl.Pwd;
                    }
                    else
                        auth.Pw = "";

                    SaveScenarioTo(sceneNo.Value);
                    RefreshMenusHighLight(sceneNo.Value);
                };

                // The save dialog is shown without its close button.
                ShowDialogView(SaveSceneViewControl, false);
            }
            else
            {
                SaveScenarioTo(sceneNo.Value);
                RefreshMenusHighLight(sceneNo.Value);
            }
        }

        /// <summary>
        /// 解锁后强制刷新数据
        /// </summary>
        /// <param name="sn"></param>
        private void ReadDataAfterUnlock(UInt32? sn)
        {
            // Confirm action of the mask raised by CheckLock: once the current scene is unlocked,
            // the controller reads its data again.
            HideUnlock();
            this.Controller.ReadCurrentData();
        }

        /// <summary>
        /// 解锁后保存场景
        /// </summary>
        /// <param name="sn"></param>
        private void SaveToSceneAfterUnlock(UInt32? sn)
        {
            // Hides the mask and saves into the given scene; sn must have a value.
            HideUnlock();
            PutToScene(sn.Value);
        }
        #endregion

        #region ----虚函数----
        /// <summary>
        /// Hook asked by CheckLock before it shows the mask for a locked current scene. Returning
        /// false leaves the scene locked with no prompt.
        /// </summary>
        protected virtual Boolean MustShowUnlockNow()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// 加载类时调用，需要在子类第一次调用获取场景信息(必须)后调用本方法
        /// </summary>
        protected void CheckLock()
        {
            // Nothing is checked in update mode. With no current scene (0), scene 1 is loaded
            // through LoadCommand, whose handler calls CheckLock again after the switch. A current
            // scene that is encrypted and still locked raises the mask with no close button;
            // otherwise a mask still visible from earlier is hidden.
            var data = this.Controller.DeviceData;

            if (data.DataDescription.UpdateEnable)
                return;

            if (data.CurrentScenario == 0)
            {
                LoadCommand.Execute(1, this);
            }
            else
            {
                // CurrentScenario is 1-based, so scene n is Auth[n - 1].
                AuthSetting s = data.Auth[data.CurrentScenario - 1];
                if (s.IsEncrypted && !s.IsUnLock && MustShowUnlockNow())
                {
                    ShowUnlock(data.CurrentScenario, true, true, ReadDataAfterUnlock, null, false);
                }
                else if (UnlockMaskGrid?.Visibility == Visibility.Visible)
                    HideUnlock();
            }
        }
        #endregion

        #region ----数据绑定关系建立----
        /// <summary>
        /// 当前通道
        /// </summary>
        protected virtual OutputChannelData CurrentChannel
        {
            // Null when nothing is selected or when the selected item is not an OutputChannelData.
            get => ChannelList.SelectedItem as OutputChannelData;
        }

        /// <summary>
        /// 主窗体视图模型
        /// </summary>
        public MainViewModel Vm;
        /// <summary>
        /// Curve drawing object, created once by ReInitCurveCanvas. It stays null until CurveCanvas
        /// exists, so several handlers check it first.
        /// </summary>
        protected EQGraphic graphic;
        /// <summary>
        /// Car view model, refreshed by RefreshCarView, told of channel switches by ReboundChannel
        /// and given localized titles by UILanguageUpdate.
        /// </summary>
        protected ACME.ViewModel.CarViewModel cv = new ACME.ViewModel.CarViewModel();
        /// <summary>
        /// Replaced in the constructor by a filled instance; ShowAbout refreshes its device fields
        /// each time it shows.
        /// </summary>
        protected AboutViewModel aboutVm = new AboutViewModel();
        /// <summary>
        /// Replaced in the constructor by the ChTypeVM resource instance.
        /// </summary>
        protected OutputTypePopupViewVM oVm = new OutputTypePopupViewVM();
        protected DelayCalcViewModel dVm = new DelayCalcViewModel();
        /// <summary>
        /// Upper and lower dB limits for calculating and for drawing the graph's horizontal lines,
        /// passed to SetHorDBLinesLimit; subclasses may change them before ReInitCurveCanvas runs.
        /// </summary>
        protected Int32 GraphicCalcUp = 20;
        protected Int32 GraphicCalcDown = -20;
        protected Int32 GraphicDrawUp = 20;
        protected Int32 GraphicDrawDown = -20;
        private Int32 tick = 0;

        /// <summary>
        /// 当前显示的对话框
        /// </summary>
        public DialogViewBase CurrentDialogView = null;

        /// <summary>
        /// 设备版本升降级后，固件和uiblock之间不兼容，因此会重新实例化uiblock。此时需要自动跳转到输入源矩阵界面
        /// </summary>
        public Boolean ShowMixViewAfterReconnect = false;

        /// <summary>
        /// 主窗体数据上下文
        /// </summary>
        public IContext context;
        /// <summary>
        /// Set while ToggleConnectState is working, so a second click during a connect or
        /// disconnect is ignored.
        /// </summary>
        private Boolean connectionHandling = false;
        /// <summary>
        /// Point on the curve canvas being edited; its Tag holds the EQData or FilterData it stands
        /// for.
        /// </summary>
        private EQTextBlock ActivePoint = null;
        /// <summary>
        /// Q handle currently or last dragged.
        /// </summary>
        private QHandle ActiveHandle = null;
        /// <summary>
        /// Mouse position inside the point at mouse down, kept so that dragging preserves the
        /// point's offset from the cursor.
        /// </summary>
        private Point origMouseDownPoint = new Point(0, 0);
        /// <summary>
        /// Band list shown by EQList. ReboundChannel swaps its contents for each selected channel
        /// and keeps the same collection object.
        /// </summary>
        private ObservableCollection<IEQData> eqs = new ObservableCollection<IEQData>();
        protected IController Controller
        {
            // Null until a context is set; every member here reaches the device through it.
            get => context?.Controller;
        }

        protected virtual Viewbox OuterViewbox { get; set; }

        /// <summary>
        /// 该控件渲染后大小可能在渲染过程中改变,子类需要提供重绘
        /// </summary>
        protected virtual Canvas CurveCanvas { get; set; }

        /// <summary>
        /// Output channel list, whose selection is the current channel.
        /// </summary>
        protected virtual ListBox ChannelList { get => null; }

        /// <summary>
        /// EQ列表
        /// </summary>
        protected virtual ListBox EQList { get => null; }
        #endregion
        #region -----矩阵-----
        /// <summary>
        /// 混音界面
        /// </summary>
        protected virtual MixGainViewBase viewMixInoutGain { get => null; }
        /// <summary>
        /// Matrix label list; RefreshItemSource refreshes its view after a language change.
        /// </summary>
        protected virtual ListBox InSourceLabelList { get => null; }
        protected virtual ListBox InOutGainList { get => null; }
        #endregion

        #region ----公共控件----
        #region ----虚属性----
        /// <summary>
        /// Filter slope and type combos; RefreshItemSource and ChannelIsChanged use them without a
        /// null check, so subclasses must supply them.
        /// </summary>
        protected virtual ComboBox HpfFilterCombo { get => null; }
        protected virtual ComboBox HpfSloperCombo { get => null; }
        protected virtual ComboBox LpfFilterCombo { get => null; }
        protected virtual ComboBox LpfSloperCombo { get => null; }
        protected virtual ComboBox DefaultLineInCombo { get => null; }
        protected virtual ComboBox CurrentLineInCombo { get => null; }
        protected virtual ComboBox CurrentAuxLineInCombo { get => null; }
        protected virtual Canvas CarCanvas { get => null; }
        protected virtual ComboBox CultureCombo { get => null; }
        protected virtual ComboBox NoiseLevelCombo { get => null; }
        /// <summary>
        /// Host for the single dialog shown by ShowDialogView; it is used without a null check.
        /// </summary>
        protected virtual Grid DialogViewContainer { get => null; }
        /// <summary>
        /// About and update views used by ShowAbout and ShowUpdate.
        /// </summary>
        protected virtual AboutViewBase AboutViewControl { get => null; }
        protected virtual UpdateViewBase UpdateViewControl { get => null; }
        protected virtual DialogViewBase ManufactureViewControl { get => null; }
        /// <summary>
        /// Loading overlay reused by ShowLoading and HideLoading.
        /// </summary>
        protected virtual DialogViewBase WaitingDialogView { get => null; }
        /// <summary>
        /// Save dialog used by PutToScene on devices that support encryption.
        /// </summary>
        protected virtual SaveSceneView SaveSceneViewControl { get => null; }
        protected virtual InputFactorsViewBase InputFactorsViewControl { get => null; }
        protected virtual DelayCalc DelayCalcControl { get => null; }
        protected virtual DelaySync DelaySyncControl { get => null; }
        protected virtual SuperBaseSetViewBase BaseIncView { get => null; }
        #region ----Sync----
        protected virtual SyncGroupViewBase SyncGruopViewControl { get => null; }
        /// <summary>
        /// Sync group pop-up menu. ReConstructBinding and UILanguageUpdate fill it without a null
        /// check, and its Tag carries the channel for SelectSyncGroupCommand.
        /// </summary>
        protected virtual ContextMenu SelectGroupMenu { get => null; }
        #endregion
        #region ----曲线----
        protected virtual CurveSelector CurveSelectorControl { get => null; }
        #endregion
        #region ----对话框----
        /// <summary>
        /// Title bar, close button and title text of the dialog host; ShowDialogView sets their
        /// visibility and text for each view.
        /// </summary>
        protected virtual UIElement DialogTitleBar { get => null; }

        protected virtual Button ButtonCloseDialog { get => null; }

        protected virtual TextBlock DialogTitleTextBlock { get => null; }
        #endregion
        #endregion
        #region ----公共命令----
        /// <summary>
        /// 关于
        /// </summary>
        public static RoutedUICommand AboutCommand { get; } = new RoutedUICommand("About", "About", typeof(MainWindowBase));

        /// <summary>
        /// 连接或断开连接
        /// </summary>
        public static RoutedUICommand ConnectCommand { get; } = new RoutedUICommand("Connect", "Connect", typeof(MainWindowBase));

        /// <summary>
        /// 重置当前通道
        /// </summary>
        public static RoutedUICommand ResetChannelCommand { get; } = new RoutedUICommand("Reset Channel", "ResetChannel", typeof(MainWindowBase));

        /// <summary>
        /// 全通道重置
        /// </summary>
        public static RoutedUICommand ResetAllChannelCommand { get; } = new RoutedUICommand("Reset All Channel", "ResetAllChannel", typeof(MainWindowBase));
        /// <summary>
        /// 当前频响重置
        /// </summary>
        public static RoutedUICommand ResetEQCommand { get; } = new RoutedUICommand("Reset EQ", "ResetEQ", typeof(MainWindowBase));
        /// <summary>
        /// Resets all bands of the selected channel after confirmation.
        /// </summary>
        public static RoutedUICommand ResetAllEQCommand { get; } = new RoutedUICommand("Reset All EQ", "ResetAllEQ", typeof(MainWindowBase));

        /// <summary>
        /// 全静音通道
        /// </summary>
        public static RoutedUICommand MuteAllCommand { get; } = new RoutedUICommand("Mute All", "Mute all", typeof(MainWindowBase));

        /// <summary>
        /// 全部通过
        /// </summary>
        public static RoutedUICommand ThroughAllCommand { get; } = new RoutedUICommand("Through All", "Through all", typeof(MainWindowBase));

        /// <summary>
        /// 通道静音
        /// </summary>
        public static RoutedUICommand MuteCommand { get; } = new RoutedUICommand("Mute", "Mute", typeof(MainWindowBase));

        /// <summary>
        /// 重置输入增益
        /// </summary>
        public static RoutedUICommand ResetAllInputGainCommand { get; } = new RoutedUICommand("Reset All Input", "ResetAllInput", typeof(MainWindowBase));

        #region 同步命令

        /// <summary>
        /// 弹出并同步
        /// </summary>
        public static RoutedUICommand ShowPairSyncCommand { get; } = new RoutedUICommand("Show Pair Sync", "ShowPairSync", typeof(MainWindowBase));

        /// <summary>
        /// 全同步
        /// </summary>
        public static RoutedUICommand ShowAllSyncCommand { get; } = new RoutedUICommand("Show All Sync", "ShowAllSync", typeof(MainWindowBase));
        #endregion

        /// <summary>
        /// 显示和标记输入配置
        /// </summary>
        public static RoutedUICommand ShowInputSettingCommand { get; } = new RoutedUICommand("Show Input Setting", "ShowInputSetting", typeof(MainWindowBase));

        /// <summary>
        /// 冻结调频
        /// </summary>
        public static RoutedUICommand FreezeCommand { get; } = new RoutedUICommand("Set freeze", "SetFreeze", typeof(MainWindowBase));

        /// <summary>
        /// 设定通道类型
        /// </summary>
        public static RoutedUICommand SetOutputTypeCommand { get; } = new RoutedUICommand("SetOutputType", "SetOutputType", typeof(MainWindowBase));

        /// <summary>
        /// 修改输入源
        /// </summary>
        public static RoutedUICommand ChangeLineInSourceCommand { get; } = new RoutedUICommand("Change In Source", "ChangeLineInSource", typeof(MainWindowBase));

        /// <summary>
        /// 修改AUX
        /// </summary>
        public static RoutedUICommand ChangeAuxLineInSourceCommand { get; } = new RoutedUICommand("Change Aux Source", "ChangeAuxLineInSource", typeof(MainWindowBase));

        /// <summary>
        /// 设置为默认
        /// </summary>
        public static RoutedUICommand SetDefaultCommand { get; } = new RoutedUICommand("Set Default", "SetDefault", typeof(MainWindowBase));

        /// <summary>
        /// 设置为空
        /// </summary>
        public static RoutedUICommand SetEmptyCommand { get; } = new RoutedUICommand("Clear Setting", "SetEmpty", typeof(MainWindowBase));

        /// <summary>
        /// 控制台
        /// </summary>
        public static RoutedUICommand OpenConsoleCommand { get; } = new RoutedUICommand("Open Console", "OpenConsole", typeof(MainWindowBase));

        /// <summary>
        /// Parameter: the 0-based channel number whose curve is added to or removed from the graph.
        /// </summary>
        public static RoutedUICommand ToggleChannelCurveCommand { get; } = new RoutedUICommand("Toggle Curve", "ToggleCurve", typeof(MainWindowBase));

        /// <summary>
        /// Parameter: the sync group name; SelectGroupMenu.Tag supplies the channel.
        /// </summary>
        public static RoutedUICommand SelectSyncGroupCommand { get; } = new RoutedUICommand("Select Sync Group", "SelectSyncGroup", typeof(MainWindowBase));

        public static RoutedUICommand SetDefaultSyncGroupCommand { get; } = new RoutedUICommand("Set the Sync Group to default", "SetSyncGroup", typeof(MainWindowBase));
        public static RoutedUICommand ResetSyncGroupCommand { get; } = new RoutedUICommand("Clear the Sync Group setting", "ResetSyncGroup", typeof(MainWindowBase));

        /// <summary>
        /// Raised by group buttons inside the channel list; the button's content is the group name.
        /// </summary>
        public static RoutedUICommand SelectDelaySyncGroupCommand { get; } = new RoutedUICommand("Select Delay Sync Group", "SelectDelaySyncGroup", typeof(MainWindowBase));
        #endregion
        #endregion

        #region 控件变化监听/事件派发
        /// <summary>
        /// Radius of a curve point, used to turn the grab offset into the point's centre while
        /// dragging.
        /// </summary>
        protected virtual Double PointRadiu { get => 7.0; }

        /// <summary>
        /// Q值拖拽手柄的最大距离
        /// </summary>
        private const Double QSMAX = 75;

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        protected virtual void SetWideOrNarrow()
        {
        }

        /// <summary>
        /// The curve canvas is built once the layout has loaded, so that actual sizes are known. A
        /// device that must be upgraded gets a modal error box.
        /// </summary>
        protected void MainWindowBase_Loaded(Object sender, RoutedEventArgs e)
        {
            ReInitCurveCanvas();
            if (context.DeviceMustUpgrade)
            {
                MessageBox mb = new MessageBox("Text.MCUMustUpgrade", "Text.Tip", MessageBoxImage.Error, MessageBoxButton.OK);
                mb.ShowDialog();
            }
        }

        /// <summary>
        /// 获取必要的元素,但该元素并不总发生变化
        /// </summary>
        protected virtual void SetGraphicsParam(EQGraphic graphic)
        {
        }

        /// <summary>
        /// Does nothing until the subclass supplies CurveCanvas. The graphic object is created only
        /// once and afterwards just resized and redrawn. The drawing width is the MainArea grid
        /// width less 45 (1200 less 45 without MainArea) and the height is the canvas height less
        /// 30; e.g. a 1400-wide MainArea gives 1355.
        /// </summary>
        protected virtual void ReInitCurveCanvas()
        {
            if (CurveCanvas == null)
            {
                return;
            }

            if (graphic == null)
            {
                // The band count is fixed at creation from the device's EQCount;
                // DataDesc_PropertyChanged updates it when the description changes.
                graphic = new EQGraphic(CurveCanvas, (Int32)this.Controller.DeviceData.EQCount, true, true)
                {
                    FindResource = s => this.FindResource(s),
                    PointRadiu = PointRadiu
                };
            }
            var mainArea = this.FindChildByName<Grid>("MainArea");
            graphic.CanvasAreaWidth = (mainArea?.ActualWidth??1200) - 45;
            graphic.CanvasAreaHeight = (CurveCanvas?.ActualHeight??560) - 30;

            // Order of the steps: Init, subclass parameters, dB limits and axes, and then the
            // active channel is bound and drawn.
            graphic.Init();
            SetGraphicsParam(graphic);

            graphic.SetHorDBLinesLimit(GraphicCalcUp, GraphicCalcDown, GraphicDrawUp, GraphicDrawDown);
            graphic.DrawCoordinate();
            // The drawn channel comes from Vm.ActiveChNo, so the graph follows the channel
            // selected last.
            var channel = this.Controller.DeviceData.OutputChannelDatas[(Int32)this.Vm.ActiveChNo];

            graphic.CurrentChannel = channel;
            graphic.BoundPointToChannel();

            graphic.DrawOne(channel);
            logger.Info("主窗体：调用重建曲线Canvas成功");
        }

        /// <summary>
        /// Looks up a named element in this window's name scope; the result is null when the name
        /// is missing or the element has another type.
        /// </summary>
        public T FindChildByName<T>(string name) where T : class
        {
            return this.FindName(name) as T;
        }

        /// <summary>
        /// 当绑定数据变化后需要执行重新绑定哦
        /// 该方法将在设备连接关系建立之时调用其他方法之前调用
        /// </summary>
        public virtual void ReConstructBinding()
        {
            // DataContext is assigned only when it is a different object, which avoids rebinding
            // the whole window to the same data.
            var d = Controller.DeviceData;
            if (this.DataContext != d)
                this.DataContext = d;
            // The about view gets its view model here on every pass.
            if (AboutViewControl != null)
            {
                AboutViewControl.DataContext = aboutVm;
            }

            // Each handler is removed before it is added, since this also runs again on the same
            // device data (after an input type switch), which would otherwise add it twice.
            d.PropertyChanged -= DataDesc_PropertyChanged;
            d.PropertyChanged += DataDesc_PropertyChanged;
            // Each output channel, its high- and low-pass filters and every EQ band report changes
            // to Data_PropertyChanged, which redraws that channel's curve.
            for (Int32 i = 0; i < d.OutCount; i++)
            {
                IOutputChannelData data = d.OutputChannelDatas[i];
                data.PropertyChanged -= Data_PropertyChanged;
                data.PropertyChanged += Data_PropertyChanged;
                data.Hpf.PropertyChanged -= Data_PropertyChanged;
                data.Hpf.PropertyChanged += Data_PropertyChanged;
                data.Lpf.PropertyChanged -= Data_PropertyChanged;
                data.Lpf.PropertyChanged += Data_PropertyChanged;
                for (Int32 h = 0; h < data.EQCount; h++)
                {
                    data.EQDatas[h].PropertyChanged -= Data_PropertyChanged;
                    data.EQDatas[h].PropertyChanged += Data_PropertyChanged;
                }
            }

            // When the combo already shows the same source list, it is only rebound to refresh its
            // items; a new list replaces ItemsSource.
            if (DefaultLineInCombo != null)
            {
                if (DefaultLineInCombo.ItemsSource == d.DataDescription.AllowLineInSourceType)
                    ControlUtil.Rebind(DefaultLineInCombo);
                else
                    DefaultLineInCombo.ItemsSource = d.DataDescription.AllowLineInSourceType;
            }
            if (CurrentAuxLineInCombo != null)
            {
                if (CurrentAuxLineInCombo.ItemsSource == d.DataDescription.AllowAuxLineInSourceType)
                    ControlUtil.Rebind(CurrentAuxLineInCombo);
                else
                    CurrentAuxLineInCombo.ItemsSource = d.DataDescription.AllowAuxLineInSourceType;
            }
            if (ChannelList != null)
                ChannelList.ItemsSource = d.OutputChannelDatas;

            // Hooks the None button inside each channel item to OutputType_Checked.
            RegisterTemplateEvent();

            // Aux curves are cleared and the EQ curve is redrawn against the new data.
            CurveSelectorControl?.ReBind(true);
            graphic?.ClearAux();
            graphic?.DrawEQCurve(true);

            if (ChannelList != null)
            {
                // Clearing the selection and then setting index 0 makes SelectionChanged fire even
                // when index 0 was already selected, so the first channel is loaded again through
                // ReboundChannel.
                ChannelList.SelectedIndex = -1;
                ChannelList.SelectedIndex = 0;
            }

            // Scene menus are rebuilt from the new Auth data.
            ReCreateDropDownMenus();

            // Removes each menu item whose CommandParameter is set, walking backwards so that a
            // removal does not shift items not yet visited. Items without a parameter stay, and
            // the new group items are inserted from index 1 on, after the first item that remains.
            for (Int32 i = SelectGroupMenu.Items.Count - 1; i >= 0; i--)
            {
                var menuItem = SelectGroupMenu.Items[i] as MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.CommandParameter == null || menuItem.CommandParameter.ToString() == "")
                        continue;
                    SelectGroupMenu.Items.Remove(menuItem);
                }
            }
            String syncText = RexText("Text.Sync");
            // Adds one item per sync group, headed by the localized sync label and its number,
            // e.g. Sync1 to Sync4 for four groups, each painted with the brush from resource
            // SyncGroupBrush1 to SyncGroupBrush4.
            for (int i = 1; i <= Vm.SyncGroupVM.GroupCount; i++)
            {
                MenuItem mi = new MenuItem()
                {
                    Header = syncText + i.ToString(),
                    Command = SelectSyncGroupCommand,
                    CommandParameter = i.ToString()
                };
                mi.Background = this.TryFindResource(String.Format("SyncGroupBrush{0}", i)) as SolidColorBrush;
                SelectGroupMenu.Items.Insert(i, mi);
            }

            // In update mode the update view is shown instead of checking the scene lock.
            if (context.ActiveDevice.DeviceDescription.UpdateEnable)
            {
                ShowUpdate();
            }
            else
            {
                CheckLock();
            }
            // viewMixInoutGain must be supplied by the subclass, since the mix view is redrawn
            // here without a check.
            viewMixInoutGain.ReDraw();

            logger.Info("主窗体：调用重建Binding成功");

            // The flag is cleared before it is used, so the switch to the mix view happens once
            // each time the flag is set.
            if (ShowMixViewAfterReconnect)
            {
                ShowMixViewAfterReconnect = false;
                ShowLog(new OnInfoArg("Message.InputSourceChangedAlert", LogInfoLevel.Normal));
                SwitchToMixView(true);
            }
        }

        /// <summary>
        /// 注册通道模板中按钮的事件
        /// </summary>
        private void RegisterTemplateEvent()
        {
            // Finds the button named btnNone in each channel item's visual tree and hooks its
            // Click to OutputType_Checked.
            var lbis = ControlUtil.FindChildren<ListBoxItem>(ChannelList, null);
            foreach (var item in lbis)
            {
                var btn = ControlUtil.FindChild<Button>(item, "btnNone");
                if (btn != null)
                {
                    btn.Click += OutputType_Checked;
                }
            }
        }

        /// <summary>
        /// 刷新部分ItemSource，使得地点可以再次选择
        /// </summary>
        private void RefreshItemSource()
        {
            // 重排IIRFilter下拉框
            ControlUtil.Rebind(HpfFilterCombo);
            // Rebinds the filter and source combos so that their items are generated again;
            // LangChanged calls this after texts have changed.
            ControlUtil.Rebind(HpfSloperCombo);
            // 重排IIRFilter下拉框
            ControlUtil.Rebind(LpfFilterCombo);
            ControlUtil.Rebind(LpfSloperCombo);
            if (DefaultLineInCombo != null)
                ControlUtil.Rebind(DefaultLineInCombo);
            if (CurrentAuxLineInCombo != null)
                ControlUtil.Rebind(CurrentAuxLineInCombo);
            if (CurrentLineInCombo != null)
                ControlUtil.Rebind(CurrentLineInCombo);

            // 刷新通道类型文字
            var lbis = ControlUtil.FindChildren<ListBoxItem>(ChannelList, null);
            foreach (var item in lbis)
            {
                // Each channel item's type text is pushed again from its source, so the item
                // template must contain a TextBlock named typeComboText with a bound Text.
                var tb = ControlUtil.FindChild<TextBlock>(item, "typeComboText");
                var be = BindingOperations.GetBindingExpression(tb, TextBlock.TextProperty);
                be.UpdateTarget();
            }

            // 矩阵刷新
            var s = InSourceLabelList?.ItemsSource;
            if (s != null)
            {
                // Only a ListCollectionView source is refreshed, which also applies its filter
                // again.
                var v = s as ListCollectionView;
                if (v != null)
                {
                    v.Refresh();
                }
            }
        }

        protected virtual void SwitchToMixView(bool on_off)
        {
        }

        /// <summary>
        /// DelayUnit redraws the car view; PreferWidth resizes the window and rebuilds the curve
        /// canvas; EnoughHeight sets the height to 700 and redraws the active channel.
        /// </summary>
        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DelayUnit":
                    RefreshCarView();
                    break;

                case nameof(MainViewModel.PreferWidth):
                    {
                        this.Width = Vm.PreferWidth;
                        if (graphic != null)
                            ReInitCurveCanvas();
                    }
                    break;

                case nameof(MainViewModel.EnoughHeight):
                    {
                        this.Height = 700;
                        if (graphic != null)
                            graphic.DrawOne(this.Controller.DeviceData.OutputChannelDatas[(Int32)Vm.ActiveChNo]);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Runs when the device data reports a new DataDescription. It hooks every channel's bands,
        /// sets the graph to the new band count, binds the points again and then loads the selected
        /// channel again through ReboundChannel.
        /// </summary>
        private void DataDesc_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DataDescription")
            {
                System.Console.WriteLine("设备规格更新,重新初始化界面绑定");
                var data = Controller.DeviceData;
                foreach (var item in data.OutputChannelDatas)
                {
                    foreach (var item2 in item.EQDatas)
                        item2.PropertyChanged += Data_PropertyChanged;
                }
                graphic.EQCount = (Int32)data.EQCount;
                graphic.Init();
                graphic.BoundPointToChannel();

                ReboundChannel();
            }
        }

        protected virtual void SetupBeforeShow()
        {
        }

        /// <summary>
        /// 由子类确定初始化什么,在连接发生变化时重新调用
        /// </summary>
        protected virtual void InitBinding()
        {
        }

        /// <summary>
        /// 语言设置变化后由子类确定执行什么方法
        /// </summary>
        protected virtual void UILanguageUpdate()
        {
            // The window title uses resource Text.Title16, then Text.Title, and when both are
            // empty or missing the OEM company name from the settings.
            Console.WriteLine("语言:手动更新部分UI文字");

            String str = RexText("Text.Title16");
            if (StringUtil.IsNullOrEmpty(str))
                str = RexText("Text.Title");
            if (StringUtil.IsNullOrEmpty(str))
                Title = context.Setting.OEMCompanyName;
            else
                Title = str;

            if (cv != null)
            {
                // Car location titles come from application resources named OutputType. followed
                // by each location's output type.
                foreach (var item in cv.Locaition)
                    item.Value.Title = System.Windows.Application.Current.TryFindResource("OutputType." + item.Value.OutputType.ToString())?.ToString();
            }

            // Scene menus and sync group items are rebuilt in the same way as in
            // ReConstructBinding, so they take the new language.
            ReCreateDropDownMenus();
            for (Int32 i = SelectGroupMenu.Items.Count - 1; i >= 0; i--)
            {
                var menuItem = SelectGroupMenu.Items[i] as MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.CommandParameter == null || menuItem.CommandParameter.ToString() == "")
                        continue;
                    SelectGroupMenu.Items.Remove(menuItem);
                }
            }
            String syncText = RexText("Text.Sync");
            for (int i = 1; i <= Vm.SyncGroupVM.GroupCount; i++)
            {
                MenuItem mi = new MenuItem()
                {
                    Header = syncText + i.ToString(),
                    Command = SelectSyncGroupCommand,
                    CommandParameter = i.ToString()
                };
                mi.Background = this.TryFindResource(String.Format("SyncGroupBrush{0}", i)) as SolidColorBrush;
                SelectGroupMenu.Items.Insert(i, mi);
            }

            // 更新输出类型对话框中的UI文本
            if (oVm != null)
            {
                // Every type's display text comes from OutputType.<type>, then the eight group
                // titles are set by fixed position, so outputTypeSelectGroups must hold at least
                // eight groups.
                foreach (var item in oVm.outputTypeDefines.Keys)
                {
                    oVm.outputTypeDefines[item].DisplayText = RexText("OutputType." + item.ToString());
                }
                oVm.outputTypeSelectGroups[0].Title = RexText("OutputType.FRONTLEFT");
                oVm.outputTypeSelectGroups[1].Title = RexText("OutputType.FRONTRIGHT");
                oVm.outputTypeSelectGroups[2].Title = RexText("OutputType.REARLEFT");
                oVm.outputTypeSelectGroups[3].Title = RexText("OutputType.REARRIGHT");
                oVm.outputTypeSelectGroups[4].Title = RexText("OutputType.MIDDLE");
                oVm.outputTypeSelectGroups[5].Title = RexText("OutputType.BASE");
                oVm.outputTypeSelectGroups[6].Title = RexText("OutputType.SURROUND");
                oVm.outputTypeSelectGroups[7].Title = RexText("OutputType.STAR");
            }

            Console.WriteLine("语言:手动更新部分UI文字结束");
        }

        /// <summary>
        /// Resource lookup that returns an empty string for a missing key, where FindResource would
        /// throw.
        /// </summary>
        private String RexText(String resKey)
        {
            String txt = "";
            Object resource = this.TryFindResource(resKey);
            if (resource != null)
                txt = resource.ToString();

            return txt;
        }

        /// <summary>
        /// 由子类确定需要执行的更新
        /// </summary>
        public virtual void LangChanged()
        {
            // Texts are updated first, then combos and lists are rebound.
            UILanguageUpdate();
            RefreshItemSource();
        }

        protected void MinButton_Click(Object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        protected void MaxButton_Click(Object sender, RoutedEventArgs e)
        {
            // Maximizing limits the window to the monitor's working area divided by the screen
            // scale and stores how far the content must scale. E.g. a working area 2560 wide at
            // scale 1.5 is 1706.7 units, and with a restored width of 1280 ScaleX is about 1.33.
            // Restoring sets both scales back to 1.
            if (WindowState == WindowState.Normal)
            {
                var sc = System.Windows.Forms.Screen.FromHandle(windowHandle);
                float scale = SystemUIUtil.GetScreenScale();
                this.MaxHeight = sc.WorkingArea.Height / scale;
                this.MaxWidth = sc.WorkingArea.Width / scale;

                WindowState = WindowState.Maximized;
                Vm.ShowWindowMax = true;
                Vm.ScaleX = sc.WorkingArea.Width / scale / RestoreBounds.Width;
                Vm.ScaleY = this.MaxHeight / RestoreBounds.Height;
            }
            else
            {
                WindowState = WindowState.Normal;
                Vm.ShowWindowMax = false;
                Vm.ScaleX = Vm.ScaleY = 1;
            }
        }

        protected void CloseButton_Click(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Only a change to Connected is handled: subclass bindings, the scene menus and the
        /// current-scene highlight are refreshed, and a device that must be upgraded gets an error
        /// box.
        /// </summary>
        protected virtual void Ctx_OnConnectionStateChanged(Object sender, ConnectionStateChangedArg e)
        {
            if (e.CurrentState == ConnectionState.Connected)
            {
                InitBinding();
                ReCreateDropDownMenus();
                RefreshMenusHighLight(Controller.DeviceData.CurrentScenario);
                if (context.DeviceMustUpgrade)
                {
                    MessageBox mb = new MessageBox("Text.MCUMustUpgrade", "Text.Tip", MessageBoxImage.Error, MessageBoxButton.OK);
                    mb.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Redraws the EQ curve when the controller asks for it; nothing happens before the graph
        /// exists.
        /// </summary>
        protected virtual void Controller_NeedRefresh(object sender, EventArgs e)
        {
            graphic?.DrawEQCurve(true);
        }

        /// <summary>
        /// Removes the subscriptions made by the constructor and ReConstructBinding from the
        /// context, the view model, SystemEvents and the device data.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (context != null)
                context.OnConnectionStateChanged -= Ctx_OnConnectionStateChanged;
            if (Vm != null)
                Vm.PropertyChanged -= Vm_PropertyChanged;
            SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            if (Controller != null)
            {
                this.Controller.NeedRefresh -= Controller_NeedRefresh;
                var d = Controller.DeviceData;
                d.PropertyChanged -= DataDesc_PropertyChanged;
                for (Int32 i = 0; i < d.OutCount; i++)
                {
                    IOutputChannelData channel = d.OutputChannelDatas[i];
                    channel.PropertyChanged -= Data_PropertyChanged;
                    channel.Hpf.PropertyChanged -= Data_PropertyChanged;
                    channel.Lpf.PropertyChanged -= Data_PropertyChanged;
                    for (int h = 0; h < channel.EQCount; h++)
                    {
                        channel.EQDatas[h].PropertyChanged -= Data_PropertyChanged;
                    }
                }
            }
        }
        #endregion

        #region ----子增件的下行通知----
        /// <summary>
        /// 刷新缩略图
        /// </summary>
        protected void RefreshCarView()
        {
            // Refreshes the car view for the device data and the current channel.
            cv.Refresh(this.Controller.DeviceData, CurrentChannel);
        }

        protected virtual void ShowLog(ACME.Base.OnInfoArg e)
        {
            // An OnErrorArg shows as an error toast and any other OnInfoArg as an information
            // toast; the level is not used.
            context.ShowToast(e.Message, e is OnErrorArg ? MessageBoxType.Error : MessageBoxType.Information);
        }

        protected void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 在处理设备中的数据时，不引发图形对调用的反馈，防止死循环
            if ((this.Controller.WorkingState == DeviceWorkingState.ParsingCommand || this.Controller.WorkingState == DeviceWorkingState.Receiving)
                || Vm.SyncState != default(DeviceSyncState))
                return;

            // A sync state other than the default also suppresses redraws. For a channel only
            // OutputType and Through matter: the first refreshes the car view and the second
            // redraws that channel. Filter and band changes redraw the channel they belong to.
            if (sender is OutputChannelData)
            {
                if (e.PropertyName == "OutputType")
                    RefreshCarView();
                if (e.PropertyName == "Through")
                    graphic.DrawOne(sender as OutputChannelData);
            }
            else if (sender is HpfFilterData)
            {
                graphic.DrawOne((sender as HpfFilterData).Channel);
            }
            else if (sender is LpfFilterData)
            {
                graphic.DrawOne((sender as LpfFilterData).Channel);
            }
            else if (sender is EQData)
            {
                graphic.DrawOne((sender as EQData).Channel);
            }
        }

        /// <summary>
        /// On suspend the device is closed. On resume, a real (non-dummy) device that is no longer
        /// connected is reconnected under the loading overlay, and a failure shows ConnectFail.
        /// </summary>
        protected void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
                Controller?.Device.Close();
            else if (e.Mode == PowerModes.Resume)
            {
                if (!Controller.Device.DeviceDescription.Dummy && !Controller.Device.Connected)
                {
                    ShowLoading();
                    try
                    {
                        context.ConstructContext(true);
                    }
                    catch
                    {
                        HideLoading();
                        ShowLog(new OnErrorArg("Message.ConnectFail", -1));
                    }
                    finally
                    {
                        HideLoading();
                    }
                }
            }
        }

        protected void ButtonReset_Click(Object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.ContextMenu.PlacementTarget = fe;
                fe.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// 快速键在输入框下的问题
        /// </summary>
        protected void MainWindowBase_PreviewKeyDown(Object sender, KeyEventArgs e)
        {
            // F11 clears the console; Console.Clear throws when the process has no console, and
            // that error is dropped.
            if (e.Key == Key.F11)
            {
                try
                {
                    System.Console.Clear();
                }
                catch { }
            }
            //隐藏场景面板时阻止tab键切换焦点
            if (e.Key == Key.Tab || e.Key == Key.OemBackTab)
            {
                // While the lock view is visible, Tab and OemBackTab are swallowed so that focus
                // cannot move with the keyboard.
                if (LockSceneViewControl.Visibility == Visibility.Visible)
                {
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region ----事件处理----
        #region ----连接处理----
        /// <summary>
        /// 连接按键点击事件:增加防止重复点击的逻辑
        /// </summary>
        protected virtual void ToggleConnectState()
        {
            // For a mock device the context is rebuilt with false, and a failure closes any dialog
            // and shows ConnectFail. A connected device is closed after a Yes/No confirmation, and
            // a disconnected one is connected under the loading overlay. The finally clears
            // connectionHandling on every path, including the early return.
            if (connectionHandling)
                return;

            if (this.Controller.Device != null)
            {
                try
                {
                    connectionHandling = true;
                    if (this.Controller.Device.IsMock)
                    {
                        try
                        {
                            context.ConstructContext(false);
                        }
                        catch
                        {
                            ShowDialogView(null);
                            ShowLog(new OnErrorArg("Message.ConnectFail", -1));
                        }
                        return;
                    }

                    if (this.Controller.Device.Connected)
                    {
                        MessageBox mb = new MessageBox("Message.ConfirmDisconnect", "Text.Tip", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                        mb.Owner = this;
                        if (mb.ShowDialog().GetValueOrDefault())
                            this.Controller.Device.Close();
                    }
                    else
                    {
                        ShowLoading();
                        try
                        {
                            context.ConstructContext(true);
                        }
                        catch
                        {
                            HideLoading();
                            ShowLog(new OnErrorArg("Message.ConnectFail", -1));
                        }
                        finally
                        {
                            HideLoading();
                        }
                    }
                }
                catch { }
                finally
                {
                    connectionHandling = false;
                }
            }
        }
        #endregion

        #region ----重置/复位----
        /// <summary>
        /// Works as a toggle: a band already at its default values calls Restore, and any other
        /// band is set to default. A null band is ignored.
        /// </summary>
        protected virtual void ResetEQ(IEQData eq)
        {
            if (eq != null)
            {
                if (eq.IfDefaultValue)
                    eq.Restore();
                else
                    eq.SetDefault();
            }
        }

        /// <summary>
        /// Allowed when no sync is active, or when the channel's group in the active sync (the
        /// general sync checked before the pair sync) has fewer than two channels; otherwise an
        /// error toast is shown.
        /// </summary>
        protected virtual void ResetAllEQ(IOutputChannelData channel)
        {
            Boolean availableToDo = false;
            if (!Vm.SyncGroupVM.Active && !Vm.SyncPairGroupVM.Active)
                availableToDo = true;
            else
            {
                ISyncGroupViewModel syncVm;
                if (Vm.SyncGroupVM.Active)
                    syncVm = Vm.SyncGroupVM;
                else
                    syncVm = Vm.SyncPairGroupVM;
                var defVm = syncVm.Defines.FirstOrDefault(it => it.Items.Any(x => x.ChNo == channel.OutputChannelNo));
                if (defVm == null || defVm.Items.Count < 2)
                    availableToDo = true;
            }

            if (!availableToDo)
                ShowLog(new OnErrorArg("Message.CanNotResetWhenSync", -1));
            else if (channel != null)
            {
                if (this.Controller.WorkingState == DeviceWorkingState.Free)
                {
                    // Sending marks the controller busy, so LoadCommand and ProcessBroadcast skip
                    // their work until the finally sets the state back to Free.
                    this.Controller.WorkingState = DeviceWorkingState.Sending;

                    // Bands are set to default while the state is Sending and are then written in
                    // one batch below.
                    foreach (var item in channel.EQDatas)
                        item.SetAllDefault();

                    try
                    {
                        // The whole channel EQ is written in one batch, then the same batch is
                        // repeated for every channel the sync settings would propagate to. A
                        // failed write on a connected box is shown.
                        ErrorEventArgs ret = this.Controller.WriteBatchEQ(channel.OutputChannelNo);
                        if (Vm.SyncGroupVM.Active || Vm.SyncPairGroupVM.Active)
                        {
                            var lst = Vm.GetWillSyncChannel(channel, this.Controller.DeviceData, GroupType.EQ);
                            if (lst != null)
                            {
                                foreach (IOutputChannelData item in lst)
                                {
                                    ErrorEventArgs r = this.Controller.WriteBatchEQ(item.OutputChannelNo);
                                    if (r.Reason != FailReason.NoError) ret = r;
                                }
                            }
                        }
                        if (ret.Reason != FailReason.NoError && this.Controller.Device.ActualConnected)
                            ShowLog(new OnErrorArg("Text.Error", ret.ErrorCode));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.Controller.WorkingState = DeviceWorkingState.Free;
                    }
                }
            }
        }

        /// <summary>
        /// 全部通过判别
        /// </summary>
        protected virtual void ThroughAll()
        {
            // Through is switched off only when every channel already has it; otherwise it is set
            // on all of them, e.g. 3 of 4 channels through gives all 4 through.
            if (this.Controller.DeviceData.OutputChannelDatas.All(it => it.Through))
                this.Controller.WriteThroughAll(false);
            else
                this.Controller.WriteThroughAll(true);
        }

        /// <summary>
        /// 全静音判断
        /// </summary>
        protected virtual void MuteAll()
        {
            // Same rule for mute: when all channels are muted all are unmuted, otherwise all are
            // muted.
            if (this.Controller.DeviceData.OutputChannelDatas.All(it => it.ChannelGain.Mute))
                this.Controller.WriteMuteAll(false);
            else
                this.Controller.WriteMuteAll(true);
        }

        /// <summary>
        /// 单通道静音
        /// </summary>
        protected virtual void MuteToggle(UInt32 channelNo)
        {
            // Channel numbers at or above OutCount are ignored; the hot keys send 0-based numbers
            // up to GainOutCount - 1.
            if (channelNo >= 0 && channelNo < this.Controller.DeviceData.OutCount)
            {
                var channel = this.Controller.DeviceData.OutputChannelDatas[(Int32)channelNo];
                if (channel != null)
                {
                    channel.ChannelGain.Mute = !channel.ChannelGain.Mute;
                }
            }
        }

        /// <summary>
        /// 重置对应输出通道
        /// </summary>
        /// <param name="channel"></param>
        protected virtual void ResetChannel(IOutputChannelData channel)
        {
            // Only bands not yet at their defaults are reset. An exception stops the remaining
            // steps and is dropped.
            if (channel != null)
            {
                try
                {
                    foreach (var item in channel.EQDatas.Where(x => !x.IfDefaultValue))
                        item.SetDefault();

                    // These are the reset defaults: gain 0 dB (code 2000), unmuted, zero delay, pan
                    // 1, not through, a 20 Hz Butterworth high-pass and a 20 kHz Linkwitz-Riley
                    // low-pass.
                    channel.ChannelGain.Gain = 2000;
                    channel.ChannelGain.Mute = false;
                    channel.Delay = 0;
                    channel.Pan = 1;
                    channel.Through = false;

                    channel.Hpf.BatchSet(FilterType.Butterworth, 20, FilterSloperValue.e6bBPO);
                    channel.Lpf.BatchSet(FilterType.LinkwitzRiley, 20000, FilterSloperValue.e6bBPO);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 重置所有通道
        /// </summary>
        protected virtual void ResetAllChannel()
        {
            // Each channel is reset first and its output type is set after that.
            foreach (IOutputChannelData channel in this.Controller.DeviceData.OutputChannelDatas)
            {
                ResetChannel(channel);
                // Channels 0-4 get the output type with the same number. Every later channel gets
                // NONE.
                channel.OutputType = (OutputType)(channel.OutputChannelNo < 5 ? (Int32)channel.OutputChannelNo : (Int32)OutputType.NONE);
            }
        }

        /// <summary>
        /// 重置输入增益
        /// </summary>
        protected virtual void ResetAllInputGain()
        {
            // Every input gain goes back to 2000, the same code ResetChannel uses, and is unmuted.
            foreach (GainSetting inCh in this.Controller.DeviceData.InoutChannelDatas)
            {
                inCh.Gain = 2000;
                inCh.Mute = false;
            }
        }

        /// <summary>
        /// 设置冻结锁定模式
        /// </summary>
        /// <param name="mode"></param>
        protected virtual void SetFreezeFreqMode(Nullable<Boolean> mode)
        {
            // A value sets freeze directly; null toggles it.
            if (mode != null)
                Vm.IfFreezeFreq = mode.Value;
            else
                Vm.IfFreezeFreq = !Vm.IfFreezeFreq;
        }

        #endregion

        #region ----同步命令----

        /// <summary>
        /// Stops an active pair sync and lets SetAffected run; otherwise opens the pair sync setup.
        /// </summary>
        protected virtual void TogglePairSyncState()
        {
            if (Vm.SyncPairGroupVM.Active)
            {
                Vm.SyncPairGroupVM.Active = false;
                SetAffected();
            }
            else
            {
                ShowPairSyncSetting();
            }
        }

        protected virtual void ShowPairSyncSetting()
        {
            // Pair groups are built from the device data first. If no group holds two or more
            // channels, a tip is shown and no dialog opens.
            Vm.SyncPairGroupVM.SetPairGroup(this.Controller.DeviceData);
            if (!Vm.SyncPairGroupVM.Defines.Any(it => it.Items.Count > 1))
            {
                ShowLog(new OnErrorArg("Tip.NoPairFound", -1));
                return;
            }
            else
            {
                // The dialog class comes from the context and is constructed with the controller;
                // pair sync starts only when the dialog returns true.
                PairSyncSettingBase win = Activator.CreateInstance(context.PairSyncSettingFromType, this.Controller) as PairSyncSettingBase;
                win.Owner = this;
                if ((Boolean)win.ShowDialog())
                {
                    Vm.SyncPairGroupVM.StartSync(this.Controller.DeviceData);
                }
            }
        }

        protected virtual void ToggleAllSyncState()
        {
            // UIType picks the style: 0 toggles through a setup dialog, 1 shows the sync group
            // view, and 2 toggles without a dialog. Any other value does nothing.
            switch (Vm.SyncGroupVM.UIType)
            {
                case 0:
                    if (Vm.SyncGroupVM.Active)
                    {
                        Vm.SyncGroupVM.Active = false;
                        SetAffected();
                    }
                    else
                    {
                        ShowAllSyncSetting();
                    }
                    break;

                case 1:
                    ShowDialogView(SyncGruopViewControl);
                    break;

                case 2:
                    if (Vm.SyncGroupVM.Active)
                    {
                        Vm.SyncGroupVM.Active = false;
                        SetAffected();
                    }
                    else
                    {
                        Vm.SyncGroupVM.StartSync(this.Controller.DeviceData);
                    }
                    break;
            }
        }

        /// <summary>
        /// Exceptions, including a failed construction of the dialog, are written to the console.
        /// </summary>
        protected virtual void ShowAllSyncSetting()
        {
            try
            {
                AllSyncSettingBase win = Activator.CreateInstance(context.AllSyncSettingFromType, this.Controller) as AllSyncSettingBase;
                if ((Boolean)win.ShowDialog())
                {
                    Vm.SyncGroupVM.StartSync(this.Controller.DeviceData);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        protected virtual void SetAffected()
        {
            Vm.SetAffected();
        }
        #endregion
        #region ----左侧图形菜单----
        /// <summary>
        /// Delay sync is started in the view model before its dialog is shown.
        /// </summary>
        protected virtual void DelaySync_Click(object sender, RoutedEventArgs e)
        {
            Vm.StartDelaySync();
            ShowDialogView(DelaySyncControl);
        }

        protected virtual void btnSyncGroup_Click(object sender, RoutedEventArgs e)
        {
            // With more than one group, the group menu opens at the button and its Tag keeps the
            // button's channel for SelectSyncGroupCommand. With a single group the click toggles:
            // a channel that is not linking joins group "1", and a linking one gets the empty
            // group name and leaves.
            if (Vm.SyncGroupVM.GroupCount > 1)
            {
                SelectGroupMenu.PlacementTarget = sender as FrameworkElement;
                SelectGroupMenu.IsOpen = true;
                SelectGroupMenu.Tag = (sender as FrameworkElement).DataContext;
            }
            else
            {
                ISyncGroupViewModel model;
                if (Vm.SyncGainGroupVM.AutoActive)
                    model = Vm.SyncGainGroupVM;
                else
                    model = Vm.SyncGroupVM;
                var item = (sender as FrameworkElement).DataContext as OutputChannelData;
                if (item != null)
                {
                    String targetGroup = "";
                    if (!item.CurrentShowLinkStatus.Linking)
                        targetGroup = "1";

                    model.SetChToGroup(item.OutputChannelNo, targetGroup);
                    // A gain group may carry delay with it: when IncludeDelay is set and the delay
                    // group is auto-active, the channel is put in the same delay group. For any
                    // other group type SetAffected runs.
                    if (model.Type == GroupType.Gain)
                    {
                        if (model.IncludeDelay && Vm.SyncDelayGroupVM.AutoActive)
                        {
                            Vm.SyncDelayGroupVM.SetChToGroup(item.OutputChannelNo, targetGroup);
                        }
                    }
                    else
                    {
                        Vm.SetAffected();
                    }
                }
            }
        }

        protected virtual void ShowAbout(Boolean update = false)
        {
            // In update mode the update view is shown instead. Otherwise the about view model is
            // refreshed from the device description and connection state (built anew if it is
            // missing), update is passed on as InUpdateMode, and the view is shown.
            if (context.ActiveDevice.DeviceDescription.UpdateEnable)
            {
                ShowUpdate();
                return;
            }

            object[] copyrightAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
            string prgCopyRight = (copyrightAttributes[0] as AssemblyCopyrightAttribute).Copyright;
            string prgPath = Assembly.GetEntryAssembly().Location;
            FileInfo fi = new FileInfo(prgPath);

            // The device description must be a DeviceDescription; its DisplayVersion is shown as
            // the protocol here.
            DeviceDescription ds = this.Controller.Device.DeviceDescription as DeviceDescription;
            if (aboutVm == null)
                aboutVm = new AboutViewModel()
                {
                    PrgVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(),
                    CustomId = context.Setting.SupportModelPrefix == "TST" ? "" : $" ({context.Setting.OEMHigh:X2}_{string.Join(",", context.Setting.OEMLow)})",
                    PrgVersionDate = fi.LastWriteTime.ToString("yyyy-MM-dd"),
                    PrgCopyright = prgCopyRight,
                    DeviceModel = ds.MajorModelString,
                    DeviceVersion = ds.MCUVersion,
                    CustomerModel = ds.CustomerModel,
                    Protocol = ds.DisplayVersion,
                    BTVersion = ds.BTVersion,
                    Connected = this.Controller.Device.ActualConnected,
                    WindowClosed = true,
                    InUpdateMode = update
                };
            else
            {
                aboutVm.DeviceModel = ds.MajorModelString;
                aboutVm.DeviceVersion = ds.MCUVersion;
                aboutVm.CustomerModel = ds.CustomerModel;
                aboutVm.Protocol = ds.DisplayVersion;
                aboutVm.BTVersion = ds.BTVersion;
                aboutVm.Connected = this.Controller.Device.ActualConnected;
                aboutVm.InUpdateMode = update;
            }

            AboutViewControl.Context = context;
            AboutViewControl.Vm = aboutVm;
            ShowDialogView(AboutViewControl);
        }

        protected virtual void ShowUpdate()
        {
            // The context is handed to the update view only when it changed, and devices are
            // rescanned before the view is shown.
            if (UpdateViewControl.Context != context)
                UpdateViewControl.Context = context;

            UpdateViewControl.ReScan(null, null);

            ShowDialogView(UpdateViewControl);
        }
        #endregion
        #region ----图形处理----
        /// <summary>
        /// 设置活动点
        /// </summary>
        public void SetActiveEQPoint(EQTextBlock tb)
        {
            // Picking the active point again does nothing. Otherwise the old point stops being
            // active and dragging, the new one becomes active, and the Q handles are attached to
            // it; null clears the active point.
            if (ActivePoint != null)
            {
                if (ActivePoint == tb)
                    return;
                ActivePoint.IsDragging = ActivePoint.IsActive = false;
            }
            ActivePoint = tb;
            if (ActivePoint != null)
                ActivePoint.IsActive = true;
            graphic.ConnectQHandle(tb);
        }

        /// <summary>
        /// 设置活动点
        /// </summary>
        public void SetActiveEQPoint(ACME.Interface.IEQData eqData)
        {
            if (ActivePoint != null)
            {
                if (ActivePoint.Tag == eqData)
                    return;
                ActivePoint.IsDragging = ActivePoint.IsActive = false;
            }
            // Finds the canvas point whose Tag is this band; when there is none the active point
            // becomes null.
            EQTextBlock tb = graphic.canvas.Children.OfType<EQTextBlock>().FirstOrDefault(x => x.Tag == eqData);
            ActivePoint = tb;
            if (ActivePoint != null)
                ActivePoint.IsActive = true;
            graphic.ConnectQHandle(ActivePoint);
        }

        /// <summary>
        /// 设置激活的频率段参数
        /// </summary>
        public void GainUD_GotFocus(Object sender, RoutedEventArgs e)
        {
            // Focusing a band's editor makes its curve point and the channel's active band follow
            // it.
            FrameworkElement source = sender as FrameworkElement;
            if (source != null)
            {
                EQData eqd = source.DataContext as EQData;
                if (eqd != null)
                {
                    SetActiveEQPoint(eqd);
                    eqd.Channel.SetActiveEQ(eqd);
                }
            }
        }

        /// <summary>
        /// 鼠标在canvas的Mouse Down
        /// </summary>
        protected void curvePanel_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            // A click on an EQ point selects the band in EQList, scrolls to it, makes it the
            // active band and focuses its gain editor; disabled bands ignore the click. A click on
            // a filter point clears the active band and activates the point. In both cases the
            // grab offset is saved, point dragging starts, and any handle drag stops.
            EQTextBlock tb = e.Source as EQTextBlock;
            if (tb != null)
            {
                EQData eqData = tb.Tag as EQData;
                if (eqData != null)
                {
                    if (eqData.Disable)
                        return;
                    EQList.SelectedItem = eqData;

                    EQList.ScrollToCenterOfView(eqData);
                    eqData.Channel.SetActiveEQ(eqData);
                    SetActiveEQPoint(tb);

                    // The gain editor is found in the list container at index No, so a band's No
                    // must equal its index in EQList.
                    DependencyObject container = EQList.ItemContainerGenerator.ContainerFromIndex((int)eqData.No);
                    var gainBox = ControlUtil.FindChild<Xceed.Wpf.Toolkit.Primitives.InputBase>(container, "GainUD");

                    gainBox?.Focus();
                }
                else
                {
                    FilterData filter = tb.Tag as FilterData;
                    if (filter != null)
                    {
                        filter.Channel.SetActiveEQ(null);
                        SetActiveEQPoint(tb);
                    }
                }

                origMouseDownPoint = e.GetPosition((IInputElement)e.Source);
                ActivePoint.IsDragging = true;

                if (ActiveHandle != null)
                    ActiveHandle.IsDragging = false;
            }
            else
            {
                // A click on a Q handle makes it the dragged handle and stops point dragging.
                QHandle qh = e.Source as QHandle;
                if (qh != null)
                {
                    if (ActiveHandle != qh)
                    {
                        if (ActiveHandle != null)
                        {
                            ActiveHandle.IsDragging = false;
                        }

                        ActiveHandle = qh;
                    }

                    ActiveHandle.IsDragging = true;
                    if (ActivePoint != null)
                        ActivePoint.IsDragging = false;
                }
            }
        }

        /// <summary>
        /// 显示频响 - 子类需要实现该方法
        /// </summary>
        protected virtual void ShowHideMouseValue(Boolean show = true)
        {
        }

        /// <summary>
        /// 显示频响 - 子类需要实现该方法
        /// </summary>
        protected virtual void ShowMouseValue(UInt32 freq, Int32 gain)
        {
        }

        /// <summary>
        /// 鼠标在图表内移动事件
        /// </summary>
        protected void curvePanel_MouseMove(Object sender, MouseEventArgs e)
        {
            // Positions are made relative to the plot area by subtracting the canvas's reserved
            // left and top margins.
            if (graphic == null)
                return;
            Point ptPanel = e.GetPosition(graphic.canvas);
            double dblX = ptPanel.X - graphic.CanvasXReservedLeft;
            double dblY = ptPanel.Y - graphic.CanvasYReservedTop;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (ActivePoint != null && ActivePoint.IsDragging)
                {
                    // Removing the grab offset and adding the radius gives the point's centre, so
                    // the point does not jump under the cursor.
                    dblX = dblX - origMouseDownPoint.X + PointRadiu;
                    dblY = dblY - origMouseDownPoint.Y + PointRadiu;
                    EQData eq = ActivePoint.Tag as EQData;
                    if (eq != null)
                    {
                        // Gain is ten times the height above yCenter in ratioY units, truncated;
                        // e.g. yCenter 200, y 150 and ratioY 5 give 10 * 50 / 5 = 100.
                        var gain = (int)(10 * ((graphic.yCenter - dblY) / graphic.ratioY));

                        // With the frequency frozen, only the gain follows the mouse.
                        if (!Vm.IfFreezeFreq)
                        {
                            // The frequency axis is logarithmic: f = f0 * e^(x / ratioX), where f0
                            // is the first calculated frequency point; the value is rounded to one
                            // decimal and then truncated. E.g. f0 20 and x = ratioX * ln 10 give
                            // 200.
                            UInt32 targetFreq = (UInt32)Math.Round(Math.Pow(Math.E, dblX / graphic.ratioX + Math.Log(graphic.CalculateFreqPoint[0])), 1);
                            eq.BatchSet(eq.QValue, targetFreq, gain);
                        }
                        else
                            eq.Gain = gain;

                        ShowMouseValue(eq.Frequency, gain);
                    }
                    else
                    {
                        // A filter point moves only in frequency.
                        var filter = ActivePoint.Tag as FilterData;
                        if (filter != null)
                        {
                            UInt32 targetFreq = (UInt32)Math.Round(Math.Pow(Math.E, dblX / graphic.ratioX + Math.Log(graphic.CalculateFreqPoint[0])), 1);
                            filter.Frequency = targetFreq;
                        }
                    }
                }
                else if (ActiveHandle?.IsDragging ?? false)
                {
                    // Q handle drag: xa is the horizontal distance from the point's centre on the
                    // handle's side less 10, held to 0..75, and Q = (75 - xa) * 20. E.g. 30 units
                    // out gives xa 20 and Q 1100, 85 or more gives 0, and within 10 gives 1500.
                    EQTextBlock parentPoint = ActiveHandle.ParentPoint;
                    Double correct = Canvas.GetLeft(parentPoint) + PointRadiu;
                    Double xa = 0;
                    if (ActiveHandle.HandleSide == HorizontalAlignment.Left)
                    {
                        xa = correct - ptPanel.X - 10;
                    }
                    else
                        xa = ptPanel.X - correct - 10;
                    if (xa < 0)
                        xa = 0;
                    if (xa >= QSMAX)
                        xa = QSMAX;

                    Double x = QSMAX - xa;
                    (ActivePoint.Tag as EQData).QValue = (UInt32)(x * 20);
                }
            }
            else
            {
                // With no button held, the frequency and gain under the cursor are shown, using
                // the same formulas without the grab offset.
                ShowHideMouseValue();

                var gain = (int)(10 * ((graphic.yCenter - dblY) / graphic.ratioY));
                UInt32 targetFreq = (UInt32)Math.Round(Math.Pow(Math.E, dblX / graphic.ratioX + Math.Log(graphic.CalculateFreqPoint[0])), 1);
                ShowMouseValue(targetFreq, gain);
            }
        }

        /// <summary>
        /// 鼠标在canvas的Mouse Up
        /// </summary>
        protected void curvePanel_MouseUp(Object sender, MouseButtonEventArgs e)
        {
            // Releasing the button ends any point or handle drag.
            if (ActivePoint != null)
            {
                ActivePoint.IsDragging = false;
            }
            if (ActiveHandle != null)
                ActiveHandle.IsDragging = false;
        }

        protected void curvePanel_MouseWheel(Object sender, MouseWheelEventArgs e)
        {
            if (ActivePoint != null)
            {
                EQData eq = ActivePoint.Tag as EQData;
                if (eq != null)
                {
                    // Each wheel event moves Q by 20 up or down, held to 0..1200; e.g. 1190 up
                    // becomes 1200 and 10 down becomes 0.
                    int q = (int)eq.QValue;

                    if (e.Delta > 0)
                        q += 20;
                    else
                        q -= 20;

                    if (q < 0)
                        q = 0;
                    else if (q > 1200)
                        q = 1200;

                    eq.QValue = (UInt32)q;
                }
            }
        }
        #endregion

        #region ----USB热拔插处理 - 100ms----
        /// <summary>
        /// Windows device-change message and its device-arrival and removal-complete codes.
        /// </summary>
        private const Int32 WM_DEVICECHANGE = 0x0219;
        private const Int32 DBT_DEVICEARRIVAL = 0x8000;
        private const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004;

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // The window handle exists from this point on, so the message hook and USB
            // notification are registered here; the notification is unregistered in OnClosed.
            base.OnSourceInitialized(e);

            // 获取窗体句柄
            HwndSource hwndSource = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            if (hwndSource != null)
            {
                this.windowHandle = hwndSource.Handle;
                // 添加处理程序
                hwndSource.AddHook(this.HwndHandler);

                UsbNotification.RegisterUsbDeviceNotification(this.windowHandle);

                // 窗体超出工作区时最大化显示
                var sc = System.Windows.Forms.Screen.FromHandle(windowHandle);
                float scale = SystemUIUtil.GetScreenScale();
                Size workSize = new Size(sc.WorkingArea.Width / scale, sc.WorkingArea.Height / scale);
                // A window larger than the scaled working area is moved to the top-left corner and
                // maximized.
                if (this.Width > workSize.Width || this.Height > workSize.Height)
                {
                    this.Left = this.Top = 0;
                    MaxButton_Click(null, null);
                }
            }
        }

        /// <summary>
        /// 主窗体句柄
        /// </summary>
        private IntPtr windowHandle;

        protected override void OnClosed(EventArgs e)
        {
            UsbNotification.UnregisterUsbDeviceNotification();
            base.OnClosed(e);
        }
        /// <summary>
        /// 主窗体热插拔处理程序
        /// </summary>
        private IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            // Only device-change messages are handled, and an arrival waits 300 ms on the UI
            // thread before the device is read. handled stays false so every message keeps its
            // normal processing.
            if (msg == WM_DEVICECHANGE)
            {
                switch ((Int32)wparam)
                {
                    case DBT_DEVICEREMOVECOMPLETE:
                        Usb_DeviceRemoved(lparam);
                        break;
                    case DBT_DEVICEARRIVAL:
                        {
                            Thread.Sleep(300);
                            Usb_DeviceAdded(lparam);
                        }
                        break;
                }
            }

            handled = false;
            return IntPtr.Zero;
        }

        private void Usb_DeviceRemoved(IntPtr lp)
        {
            // Both USB handlers read the device description from the message and pass it to the
            // context.
            var tag = UsbNotification.GetDevDesc(lp);
            context.DeviceRemoved(tag);
        }

        private void Usb_DeviceAdded(IntPtr lp)
        {
            var tag = UsbNotification.GetDevDesc(lp);
            context.DeviceArrival(tag);
        }
        #endregion

        #region ----其他事件处理----
        /// <summary>
        /// 当前channel触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ChannelList_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the channel items, such as their
            // combo boxes, so only the list's own selection change loads a channel.
            if (sender == e.OriginalSource)
                ReboundChannel();
        }

        /// <summary>
        /// 子类可以调用的通道切换方法
        /// </summary>
        public void ReboundChannel()
        {
            // Loads the selected channel into the editor. Its bands fill eqs (added the first
            // time, replaced by index afterwards), the active point is cleared, and the graph and
            // car view switch to it. The old active channel is marked inactive before
            // Vm.ActiveChNo moves, and the new one is marked active and not affected before
            // SetAffected runs.
            OutputChannelData newChannel = ChannelList.SelectedItem as OutputChannelData;
            if (newChannel != null)
            {
                IDeviceData d = this.context.ActiveDeviceData;
                newChannel.SetActiveEQ(null);
                if (eqs.Count == 0)
                {
                    for (int i = 0; i < newChannel.EQCount; i++)
                        eqs.Add(newChannel.EQDatas[i]);
                }
                else
                {
                    for (int i = 0; i < newChannel.EQCount; i++)
                        eqs[i] = newChannel.EQDatas[i];
                }

                if (ActivePoint != null)
                {
                    ActivePoint.IsActive = false;
                    ActivePoint.IsDragging = false;
                    ActivePoint = null;
                }

                if (graphic != null)
                {
                    graphic.CurrentChannel = newChannel;
                }
                cv.SelectedChannelChanged(newChannel);
                d.OutputChannelDatas[(Int32)Vm.ActiveChNo].Actived = false;
                Vm.ActiveChNo = newChannel.OutputChannelNo;
                newChannel.Actived = true;

                newChannel.Affected = false;
                SetAffected();
                ChannelIsChanged(newChannel);
            }
        }

        /// <summary>
        /// 切换新通道后需要做个性化处理的方法
        /// </summary>
        /// <param name="channel"></param>
        protected virtual void ChannelIsChanged(IOutputChannelData channel)
        {
            // The base version only selects the high- and low-pass slopes of the new channel.
            this.HpfSloperCombo.SelectedValue = channel.Hpf.FilterSloper;
            this.LpfSloperCombo.SelectedValue = channel.Lpf.FilterSloper;
        }
        #region ----弹出对话框处理----
        private void SelectDelaySyncGroup_Executed(object s, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The group button sits inside a nested list item, so the channel is the
                // DataContext of the second ListBoxItem above the button. The button's content is
                // the group: X, or the group the channel already links to, means no group, so
                // clicking the current group removes the channel from it. Any exception is
                // dropped.
                Button b = e.OriginalSource as Button;
                if (b != null)
                {
                    var lsItem = ControlUtil.FindParent<ListBoxItem>(b);
                    if (lsItem != null) lsItem = ControlUtil.FindParent<ListBoxItem>(lsItem);
                    if (lsItem != null)
                    {
                        var channel = lsItem.DataContext as IOutputChannelData;
                        if (channel != null)
                        {
                            String targetGroup = b.Content.ToString();
                            if (targetGroup.ToUpper() == "X")
                                targetGroup = "";
                            else if (targetGroup == (channel as OutputChannelData)?.DelayLinkStatus.LinkingGroup)
                                targetGroup = "";

                            Vm.SyncDelayGroupVM.SetChToGroup(channel.OutputChannelNo, targetGroup);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #region ----重置、复位----
        private void StartSyncGroup()
        {
            Vm.SyncGroupVM.StartSync(this.Controller.DeviceData);
        }
        #region ----总音量处理----
        /// <summary>
        /// Broadcast command codes, compared with the 16-bit value at byte offset 6 of each frame.
        /// </summary>
        private const UInt16 CMD_CUSTOM_TERM_SRC = 4118;
        private const UInt16 CMD_CUSTOM_AUX_SRC = 4119;
        private const UInt16 CMD_CUSTOM_TERM_VOL = 4120;
        private const UInt16 CMD_CUSTOM_SUBW_VOL = 4121;
        private const UInt16 CMD_CUSTOM_AUX_VOL = 4122;
        private const UInt16 CMD_CUSTOM_VIDIO_VOL = 4123;
        private const UInt16 CMD_CUSTOM_BT_VOL = 4124;
        private const UInt16 CMD_CUSTOM_USB_VOL = 4125;
        private const UInt16 CMD_CUSTOM_COAX_VOL = 4126;
        private const UInt16 CMD_CUSTOM_OTG_VOL = 4127;
        private const UInt16 CMD_CUSTOM_SLAVE_VOL = 4128;

        /// <summary>
        /// Works only when total volume setting is allowed, the device is actually connected and
        /// the controller is Free. It sets Receiving while it applies a frame, so
        /// Data_PropertyChanged skips redraws, and the finally sets the state back to Free.
        /// </summary>
        private void ProcessBroadcast(object sender, EventArgs e)
        {
            if (Controller?.DeviceData?.DataDescription?.AllowTotalVolumnSetting == true && Controller?.Device?.ActualConnected == true)
            {
                if (this.Controller.WorkingState == DeviceWorkingState.Free)
                {
                    this.Controller.WorkingState = DeviceWorkingState.Receiving;

                    try
                    {
                        byte[] buffer = null;
                        var hid = Controller?.Device as HIDDevice;
                        if (hid != null)
                        {
                            // At most one frame is taken per tick; an empty queue just leads to
                            // the finally.
                            if (hid.BroadcastBuffer.TryDequeue(out buffer))
                            {
                                // The first 16 bytes of each frame are written to the console in
                                // hex with a timestamp.
                                System.Console.WriteLine("~~~" + System.DateTime.Now.ToString("HH:mm:ss.fff") + " 广播: " + ByteArrayUtil.toHexString(buffer, 0, 16));

                                // The command is the UInt16 at bytes 6 and 7 in the machine's byte
                                // order; for every handled command the value is the byte at offset
                                // 8.
                                UInt16 cmd = BitConverter.ToUInt16(buffer, 6);
                                var d = this.Controller.DeviceData;

                                switch (cmd)
                                {
                                    case CMD_CUSTOM_TERM_SRC:
                                        d.LineInSource = (LineInSourceType)buffer[8];
                                        // Only sources whose current flag is wrong are changed, so
                                        // the matching source ends up current and the others not,
                                        // without writing flags that are already right.
                                        foreach (ILineInSource li in d.AllowLineInSources)
                                        {
                                            if (li.IsCurrent && li.SrcType != d.LineInSource)
                                                li.IsCurrent = false;
                                            else if (!li.IsCurrent && li.SrcType == d.LineInSource)
                                                li.IsCurrent = true;
                                        }

                                        break;

                                    case CMD_CUSTOM_AUX_SRC:
                                        d.AuxLineInSource = (LineInSourceType)buffer[8];
                                        foreach (ILineInSource li in d.AllowAuxLineInSources)
                                        {
                                            if (li.IsCurrent && li.SrcType != d.AuxLineInSource)
                                                li.IsCurrent = false;
                                            else if (!li.IsCurrent && li.SrcType == d.AuxLineInSource)
                                                li.IsCurrent = true;
                                        }

                                        break;

                                    case CMD_CUSTOM_TERM_VOL:
                                        d.TotalVolumn = buffer[8];
                                        break;

                                    // Each line-in volume is stored both in its DeviceData field
                                    // and on the matching source entry, when that source is
                                    // present.
                                    case CMD_CUSTOM_AUX_VOL:
                                        d.HighLineInVol = buffer[8];
                                        var box0Source = d.AllowLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.Box0);
                                        if (box0Source != null)
                                            box0Source.Vol = buffer[8];
                                        break;

                                    case CMD_CUSTOM_VIDIO_VOL:
                                        d.LowLineInVol = buffer[8];
                                        var box1Source = d.AllowLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.Box1);
                                        if (box1Source != null)
                                            box1Source.Vol = buffer[8];
                                        break;

                                    case CMD_CUSTOM_BT_VOL:
                                        d.BTLineInVol = buffer[8];
                                        var btSource = d.AllowLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.BT);
                                        if (btSource != null)
                                            btSource.Vol = buffer[8];
                                        break;

                                    case CMD_CUSTOM_USB_VOL:
                                        d.USBLineInVol = buffer[8];
                                        var usbSource = d.AllowLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.UsbAudio);
                                        if (usbSource != null)
                                            usbSource.Vol = buffer[8];
                                        break;

                                    case CMD_CUSTOM_OTG_VOL:
                                        d.OTGLineInVol = buffer[8];
                                        var otgSource = d.AllowLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.OTG);
                                        if (otgSource != null)
                                            otgSource.Vol = buffer[8];
                                        break;

                                    case CMD_CUSTOM_COAX_VOL:
                                        d.SPDIFLineInVol = buffer[8];
                                        var spdifSource = d.AllowLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.SPDIF);
                                        if (spdifSource != null)
                                            spdifSource.Vol = buffer[8];
                                        break;

                                    // The slave volume frame is taken from the queue and ignored.
                                    case CMD_CUSTOM_SLAVE_VOL:
                                        break;

                                    case CMD_CUSTOM_SUBW_VOL:
                                        d.SuperBaseVol = buffer[8];
                                        break;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.Controller.WorkingState = DeviceWorkingState.Free;
                    }
                }
            }
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #region 快捷键对应功能
        /// <summary>
        /// 基线频响
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void BtnBaseIncEQ_Click(Object sender, RoutedEventArgs e)
        {
            ShowDialogView(this.BaseIncView);
        }
        /// <summary>
        /// 进入设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void EnterManufactMode_Click(Object sender, RoutedEventArgs e)
        {
            this.ShowDialogView(this.ManufactureViewControl);
        }
        #endregion
        #region ----窗体操作----
        protected void LeftTopBorder_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // Toggles HighDentity in the view model, except while the window is maximized.
            if (!(WindowState == WindowState.Maximized))
            {
                Vm.HighDentity = !Vm.HighDentity;
            }
        }

        protected virtual void Window_MouseMove(Object sender, MouseEventArgs e)
        {
            // With the left button down in the top 50 units, the window is dragged unless the
            // press came from a canvas, a path, an ellipse, a slider or any control. DragMove
            // throws InvalidOperationException when the button is no longer down, and that error
            // is dropped.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!((e.OriginalSource is Canvas || e.OriginalSource is System.Windows.Shapes.Path || e.OriginalSource is Ellipse || e.OriginalSource is ACME.ExtControl.LbSlider) || e.OriginalSource is Control))
                    if (e.GetPosition(this).Y < 50)
                    {
                        try
                        {
                            DragMove();
                        }
                        catch (Exception)
                        {
                        }
                    }
            }
        }

        protected virtual void Window_MouseDblClick(Object sender, MouseButtonEventArgs e)
        {
            // A double click in the top 50 units that is not on a canvas, path or ellipse toggles
            // maximize.
            if (!((e.OriginalSource is Canvas || e.OriginalSource is System.Windows.Shapes.Path || e.OriginalSource is Ellipse)))
                if (e.GetPosition(this).Y < 50)
                {
                    MaxButton_Click(sender, e);
                }
        }

        /// <summary>
        /// 双击禁用逻辑
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        protected virtual void StopDblClick(Object s, MouseButtonEventArgs e)
        {
            // Marks the double click handled so it goes no further.
            e.Handled = true;
        }
        #region ----弹窗----
        /// <summary>
        /// 关闭对话框
        /// </summary>
        protected void CloseDialog_Click(Object sender, RoutedEventArgs e)
        {
            CloseDialogView();
        }

        public void CloseDialogView(Boolean force = false)
        {
            // Without force, the dialog closes itself through CloseMe and may refuse, and the
            // container is hidden only when the dialog went away. With force the dialog is dropped
            // without being asked. With no dialog, the container is just hidden.
            if (CurrentDialogView != null)
            {
                if (!force)
                {
                    CurrentDialogView.CloseMe();
                    // CloseMe内部可能已将当前对话框置空或隐藏
                    if (CurrentDialogView == null || CurrentDialogView.Visibility != Visibility.Visible)
                    {
                        CurrentDialogView = null;
                        DialogViewContainer.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    CurrentDialogView = null;
                    DialogViewContainer.Visibility = Visibility.Collapsed;
                }
            }
            else
                DialogViewContainer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 在弹框VIEW控件的外部定义Grid布局容器设置边框
        /// </summary>
        /// <param name="view"></param>
        public void ShowDialogView(DialogViewBase view, Boolean showClose = true, Boolean showTitle = true)
        {
            // Showing the current dialog again does nothing. Another open dialog is closed first,
            // and if it refuses to close the new one is not shown. A null view only closes the
            // current dialog, which is how ShowLoading and HideLoading hide the overlay.
            if (CurrentDialogView != null)
            {
                if (CurrentDialogView == view)
                    return;
                CloseDialogView();
                if (CurrentDialogView != null)
                    return;
            }

            if (view != null)
            {
                CurrentDialogView = view;
                // InitShow receives the context before the view becomes visible.
                CurrentDialogView.InitShow(context);
                CurrentDialogView.Visibility = Visibility.Visible;
                DialogViewContainer.Visibility = Visibility.Visible;
                // showClose and showTitle set the close button and title bar for this view, and
                // the title text comes from the view's Text.
                ButtonCloseDialog.Visibility = showClose ? Visibility.Visible : Visibility.Collapsed;
                DialogTitleBar.Visibility = showTitle ? Visibility.Visible : Visibility.Collapsed;
                if (showTitle)
                    DialogTitleTextBlock.Text = CurrentDialogView.Text;
            }
        }

        public void ShowLoading(String info = null, Boolean isShowOrHide = true, Boolean showClose = true)
        {
            // The text is the info (Message.Dealing when empty) and Message.PleaseWait joined by a
            // comma, e.g. "Saving, please wait". Hiding calls ShowDialogView(null), which closes
            // whatever dialog is current, not only the overlay.
            if (StringUtil.IsNullOrEmpty(info))
            {
                Object dealing = this.TryFindResource("Message.Dealing");
                if (dealing != null)
                    info = dealing.ToString();
            }
            String res = "";
            Object pleaseWait = this.TryFindResource("Message.PleaseWait");
            if (pleaseWait != null)
                res = pleaseWait.ToString();
            if (isShowOrHide)
            {
                WaitingDialogView.Text = info + ", " + res;
                ShowDialogView(WaitingDialogView, false, false);
                // An empty Invoke at Render priority lets queued work of Render priority or higher
                // run first, so the overlay is laid out and painted before the caller's blocking
                // work goes on on the UI thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                { }));
            }
            else
            {
                ShowDialogView(null);
            }
        }

        public void HideLoading()
        {
            // Closes only the loading overlay; another dialog on screen stays open.
            if (CurrentDialogView == WaitingDialogView)
                ShowDialogView(null);
        }

        protected virtual void InoutListViewSource_Filter(Object sender, FilterEventArgs e)
        {
            // Input channels pass when Used. Gain settings pass when their input channel, found by
            // InputChannelNo in the description, is Used. Other items keep the default acceptance.
            var inputChannel = e.Item as IInputChannelData;
            if (inputChannel != null)
                e.Accepted = inputChannel.Used;
            else
            {
                var gain = e.Item as IGainSetting;
                if (gain != null)
                {
                    var d = this.Controller.DeviceData;
                    e.Accepted = d.DataDescription.InputChannelDatas[(int)(gain.InputChannelNo.Value)].Used;
                }
            }
        }

        protected virtual void OutputListGroup1_Filter(Object sender, FilterEventArgs e)
        {
            if (e.Item is IOutputChannelData channel)
            {
                // The output lists split off the last two channels: with OutCount 10, group 1
                // holds channels 0 to 7 and group 2 holds channels 8 and 9.
                e.Accepted = channel.OutputChannelNo < (this.Controller.DeviceData.OutCount - 2);
            }
        }

        protected virtual void OutputListGroup2_Filter(Object sender, FilterEventArgs e)
        {
            if (e.Item is IOutputChannelData channel)
            {
                // Second half of the split done in OutputListGroup1_Filter.
                e.Accepted = channel.OutputChannelNo >= (this.Controller.DeviceData.OutCount - 2);
            }
        }
        #endregion
        #region ----类型选择事件响应----
        /// <summary>
        /// 输出类型选择界面展开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OutputType_DropDownOpened(Object sender, EventArgs e)
        {
            // Stores which channel's type drop-down is open in CurrentShowChNo, which the type
            // selection handlers use, and refreshes the dialog's status from the device data.
            ComboBox source = (ComboBox)sender;
            OutputChannelData data = (OutputChannelData)(source?.DataContext);

            if (data != null)
            {
                oVm.CurrentShowChNo = data.OutputChannelNo;
                oVm.RefreshStatus(this.Controller.DeviceData);
            }

            var typeVm = oVm.outputTypeDefines[data.OutputType];

            // The first group that offers the channel's current type becomes the active group, or
            // null when no group does.
            var matchedGroup = oVm.outputTypeSelectGroups.FirstOrDefault(it => it.children.Any(x => x.OutputType == data.OutputType));
            oVm.ActiveGroup = matchedGroup;
        }

        /// <summary>
        /// 类型选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OutputType_Checked(Object sender, RoutedEventArgs e)
        {
            // Closes the drop-down and gives the channel stored in CurrentShowChNo the chosen
            // type. Errors are dropped, and the controller state is set to Free afterwards in
            // every case.
            ToggleButton rb = sender as ToggleButton;
            OutputTypeSelectVM outputType = rb.DataContext as OutputTypeSelectVM;

            ComboBox cb = ControlUtil.FindTemplateParent<ComboBox>(rb);
            if (cb != null) cb.IsDropDownOpen = false;

            try
            {
                this.Controller.DeviceData.OutputChannelDatas[(Int32)oVm.CurrentShowChNo].OutputType = outputType.OutputType;
            }
            catch (Exception)
            {
            }
            finally
            {
                this.Controller.WorkingState = DeviceWorkingState.Free;
            }
        }

        private void SetOutputType(object sender, OutputType type)
        {
            // Command version of OutputType_Checked; the sender must sit inside a ComboBox
            // template, since the combo is used without a null check.
            ComboBox cb = ControlUtil.FindTemplateParent<ComboBox>(sender as FrameworkElement);
            cb.IsDropDownOpen = false;
            try
            {
                this.Controller.DeviceData.OutputChannelDatas[(Int32)oVm.CurrentShowChNo].OutputType = type;
            }
            catch
            {

            }
            finally
            {
                this.Controller.WorkingState = DeviceWorkingState.Free;
            }
        }

        protected virtual void SetOutputTypeNone_Click(Object sender, RoutedEventArgs e)
        {
            // Closes the drop-down and sets the stored channel's type to NONE.
            Button btn = sender as Button;
            ComboBox cb = ControlUtil.FindTemplateParent<ComboBox>(btn);
            cb.IsDropDownOpen = false;
            this.Controller.DeviceData.OutputChannelDatas[(Int32)oVm.CurrentShowChNo].OutputType = OutputType.NONE;
        }
        #endregion
        #region ----输入信息----
        protected virtual void SetInputFactors_Click(Object sender, RoutedEventArgs e)
        {
            // The save callback is set only once, and it rebuilds every binding after input
            // factors are saved.
            if (InputFactorsViewControl.OnSave == null)
            {
                InputFactorsViewControl.OnSave = () =>
                {
                    ReConstructBinding();
                };
            }
            ShowDialogView(InputFactorsViewControl);
        }
        #endregion
        #region ----设置延时----
        /// <summary>
        /// 通道控制界面中的延时计算器在上文中的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void DelayCalc_Click(Object sender, RoutedEventArgs e)
        {
            ShowDialogView(DelayCalcControl);
        }
        #endregion
        #endregion

    }
}
