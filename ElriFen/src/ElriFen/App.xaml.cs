/*
 * Keeps one running instance per user session and then builds the main window. The static
 * constructor runs first: it reads a named shared-memory block that holds the previous instance's
 * process id and name, kills that process, or, when the id and name do not match, other processes
 * whose module InternalName has a fixed prefix. It then deletes leftover update executables and
 * writes the current process into the block. The Startup handler builds the context and main view
 * model, picks the start language, sync configuration and main window type from build properties
 * and reflection, checks for updates, constructs the device context on a background worker while
 * pumping the dispatcher, and shows the window. Language text flows from LoadLanguage into the
 * Properties entries config_language and config_language_tra, and ArrangeLanguageItems copies the
 * latter into the application resources; CultureKey_Changed runs that chain again when the view
 * model's culture changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using NLog;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;
using ACME.ViewModel;
using ACME.Interface;
using ACME.Base;
using Microsoft.Win32;
using FendaRix.Util;
using Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Windows.Controls;

namespace ElriFen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IApp
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Held in a static field for the life of the process, so the named mapping stays open and
        /// the id and name written into it remain readable by the next instance that opens it by
        /// name.
        /// </summary>
        private static System.IO.MemoryMappedFiles.MemoryMappedFile appRunningFile = null;

        /// <summary>
        /// Created in the Startup handler, handed to the main view model and passed to the main
        /// window's constructor through Activator.
        /// </summary>
        public IContext context { get; set; }

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool AttachConsole(int dwProcessId);

        [DllImport("Kernel32.dll")]
        public static extern bool AllocConsole();

        [DllImport("Kernel32.dll")]
        public static extern bool FreeConsole();

        /// <summary>
        /// Runs once, before the Startup handler or any other App member is used. It either ends
        /// the process with exit code -2 when discovery of a running instance throws, or leaves the
        /// shared block describing this process.
        /// </summary>
        static App()
        {
            SoftwareInfo softwareInfo = ACME.Web.UpdateHelper.GetSoftwareInfo();
            bool useArgument = System.Environment.GetCommandLineArgs().Contains("/A");

            // The mapping name below formats OEMLow[0] with "X2", so a first element of 10
            // contributes "0A" to the name.
            logger.Info("Enter App Static Constructor");

            // The "Local\\" prefix puts the mapping in the session namespace, which a standard
            // user may create in, so one instance runs per user session. The name is scoped by tag
            // and OEM ids, so builds for different OEMs do not collide.
            string runningFileName = $"Local\\{softwareInfo.TagString}_{softwareInfo.OEMHigh}_{softwareInfo.OEMLow[0].ToString("X2")}";
            logger.Info("runningFile name");

            // Captured once so the fallback scan can skip this process by id and the name written
            // to the block belongs to this process.
            Process current = Process.GetCurrentProcess();


            // With /A on the command line, discovery waits 1500 ms first; without it the lookup
            // starts at once.
            if (useArgument)
            {
                Thread.Sleep(1500);
            }

            try
            {
                // Step 0. Find Running Process
                try
                {
                    // OpenExisting throws FileNotFoundException when no instance has created the
                    // mapping yet. That is swallowed, so appRunningFile stays null and the whole
                    // kill step is skipped.
                    appRunningFile = MemoryMappedFile.OpenExisting(runningFileName);
                }
                catch (FileNotFoundException) {
                }
                
                
                if (appRunningFile != null)
                {
                    logger.Info($"Running File exists");
                    using (var accessor = appRunningFile.CreateViewAccessor())
                    {
                        // Block layout, as written at the end of this constructor: a 32-bit
                        // process id at offset 0, then the UTF-8 process name from offset 4; 60
                        // bytes of name are read back.
                        int procId = accessor.ReadInt32(0);
                        byte[] name_bytes = new byte[60];
                        try
                        {
                            // A failed read is ignored and name_bytes keeps its zero bytes.
                            accessor.ReadArray<byte>(4, name_bytes, 0, 60);
                        }
                        catch (Exception)
                        {
                            
                        }
                        string procName = ACME.Base.ByteArrayUtil.GetUTF8String(name_bytes, 0, 60);
                        Process runningProcess = null;

                        try
                        {
                            // GetProcessById throws when no process has that id, for example when
                            // the recorded instance has already exited; runningProcess then stays
                            // null and the fallback scan runs.
                            runningProcess = Process.GetProcessById(procId);
                        }
                        catch { }

                        // Both id and name must match before killing, because the id can belong to
                        // an unrelated process once the old instance has exited.
                        if (runningProcess != null && runningProcess.ProcessName == procName)
                        {
                            try
                            {
                                // Kill can fail, for example when access is denied or the process
                                // exits in between; such errors are ignored.
                                runningProcess.Kill();
                            }
                            catch { }
                        }
                        else
                        {
                            // Fallback when the recorded id is stale or mismatched: every other
                            // process whose main module's InternalName starts with "ElriFen" is
                            // killed. The current process is skipped by id so the new instance
                            // never kills itself.
                            Process[] proceses = Process.GetProcesses();
                            foreach (Process proc in proceses)
                            {
                                if (proc.Id == current.Id)
                                {
                                    continue;
                                }
                                try
                                {
                                    // Reading MainModule throws for processes this one cannot
                                    // inspect; the catch skips them and the scan goes on.
                                    if (proc.MainModule?.FileVersionInfo.InternalName?.StartsWith("ElriFen") ?? false)
                                    {
                                        proc.Kill();
                                    }
                                }
                                catch { }
                            }

                        }
                        
                    }
                    // Process.Kill does not wait for the target to exit, so this pause gives the
                    // old instance time to end before this one takes over the block.
                    Thread.Sleep(1500);
                }
            }
            catch (Exception e)
            {
                // Any other failure during discovery ends the process with exit code -2 before the
                // Startup handler can run.
                logger.Error($"Discovery Running File {e.Message}");
                System.Environment.Exit(-2);
                return;
            }
            

            
            // clean existing temp file:
            try
            {
                // Leftover files named by TempExeName and RenameExeName in ExePath are deleted;
                // any failure, such as a file still in use, is ignored and startup goes on.
                SoftwareInfo si = ACME.Web.UpdateHelper.GetSoftwareInfo();
                if (System.IO.File.Exists(si.ExePath + "\\" + si.TempExeName))
                {
                    System.IO.File.Delete(si.ExePath + "\\" + si.TempExeName);
                }
                if (System.IO.File.Exists(si.ExePath + "\\" + si.RenameExeName))
                {
                    System.IO.File.Delete(si.ExePath + "\\" + si.RenameExeName);
                }
            }
            catch { }

            // Step 1. New One
            logger.Info($"Create/Open runningFile");
            // CreateOrOpen reuses the mapping while any handle to it is still open and otherwise
            // creates a 100-byte one; in both cases the fields are written below.
            appRunningFile = MemoryMappedFile.CreateOrOpen(runningFileName, 100, MemoryMappedFileAccess.ReadWrite);
            // Step 2. Write process id to runningFile

            using (var accessor = appRunningFile.CreateViewAccessor())
            {
                int id = Process.GetCurrentProcess().Id;
                logger.Info($"current process id {id}");
                accessor.Write(0, id);
                // The name's UTF-8 bytes go right after the id, at the offset the next instance
                // reads from.
                byte[] name_bytes = System.Text.Encoding.UTF8.GetBytes(current.ProcessName);

                accessor.WriteArray<byte>(4, name_bytes, 0, name_bytes.Length);
            }
        }

        /// <summary>
        /// Order matters here: the view model must exist before language and sync setup, language
        /// resources must be applied before any splash text is looked up, and the context must be
        /// constructed before the main window is created with it.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Registered first, so exceptions raised later on the UI thread reach the handler.
            DispatcherUnhandledException += App_DispatcherUnhandledException;

            // FixDemoModel also decides, after a failed connect, whether the user picks a model or
            // this configured value is used.
            ACME.ContextSetting settings = new ACME.ContextSetting()
            {
                OEMCompanyName = ACME.Rex.BuildProperties.OEMCompanyName,
                SupportModelPrefix = ACME.Rex.BuildProperties.OEMModelPrefix,
                DefaultEQCount = 31,
                DefaultGainInCount = 10,
                FixDemoModel = ACME.Rex.BuildProperties.FixDemoModel,
                OEMHigh = ACME.Rex.BuildProperties.OEMCustomIdHigh,
                OEMLow = ACME.Rex.BuildProperties.OEMCustomIdLow
        };

            Version version = Assembly.GetEntryAssembly().GetName().Version;
            // Stored as a string resource so XAML can look up AppVersion.
            Current.Resources["AppVersion"] = version.ToString();
            logger.Info("Initialize main context");

            context = new ACME.ACMESimpleContext680(settings);

            

            // This class's FindResource(string) returns null instead of throwing when the key is
            // absent.
            MainViewModel vm = this.FindResource("MainView") as MainViewModel;
            vm.CurrentSyncMode = SyncMode.DEFAULT;
            // Name values are what language selection below matches against ("zh-CN", "zh-TW",
            // "en"), and Key values are what CultureKey_Changed receives; English has Key "en-US"
            // but Name "en".
            vm.SupportLang.Add(new KeyNamePair() { Key = "zh-CN", Name = "zh-CN", DisplayText = "简体中文" });
            vm.SupportLang.Add(new KeyNamePair() { Key = "zh-TW", Name = "zh-TW", DisplayText = "繁体中文" });
            vm.SupportLang.Add(new KeyNamePair() { Key = "en-US", Name = "en", DisplayText = "English" });
            vm.UseWiderFilterFreq = false;



            // Attached before CultureKey is assigned at the end of language selection, so a change
            // notification raised for that assignment reaches CultureKey_Changed.
            vm.PropertyChanged += CultureKey_Changed;
            context.TopViewModel = vm;
            vm.Context = context;



            App.logger.Info("Configure MainViewModel");
            FendaRix.Util.SystemUIUtil.GetScreenScale();
            System.Windows.Size screenActualSize = FendaRix.Util.SystemUIUtil.GetScreenActualSize();

            // With the thresholds below, a 1366 x 768 screen gives HighDentity and EnoughHeight
            // true and a 1024 x 600 screen gives both false; without a primary screen both flags
            // keep the view model's values.
            if (System.Windows.Forms.Screen.PrimaryScreen != null)
            {
                if (screenActualSize.Width >= 1280)
                {
                    vm.HighDentity = true;
                }
                else
                {
                    vm.HighDentity = false;
                }

                if (screenActualSize.Height >= 720)
                {
                    vm.EnoughHeight = true;
                }
                else
                {
                    vm.EnoughHeight = false;
                }
            }


            App.logger.Info("Initialize SyncLogicConfig");

            
            // An empty InitLanguage is derived from the UI culture and narrowed to zh-CN, zh-TW or
            // en, so fr-FR gives en and zh-HK gives zh-TW. A configured value outside those three
            // shuts the application down.
            String uiculture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            bool initFinished = false;
            String initlanguageString = ACME.Rex.BuildProperties.InitLanguage;
            if (StringUtil.IsNullOrEmpty(initlanguageString))
            {
                string fullyLanguage = FullyLanguageString(uiculture, "en");
                if (fullyLanguage != "zh-CN" && fullyLanguage != "zh-TW")
                {
                    fullyLanguage = "en";
                }
                initlanguageString = fullyLanguage;
            }
            else
            {
                if(initlanguageString != "zh-TW" && initlanguageString!="zh-CN" && initlanguageString != "en")
                {
                    App.logger.Error("Unsupported init language :");
                    Application.Current.Shutdown();
                    return;
                }
            }
            string initlanguageResourceName = @"/ACMELib;component/langs/lang." + initlanguageString + ".xaml";
            // Called with updateResourceToAppProperty true, so the file becomes
            // Properties["config_language"] and a copy becomes "config_language_tra"; nothing
            // reaches the application resources until ArrangeLanguageItems runs.
            this.LoadLanguage(initlanguageResourceName, true, true, true);

            // Returns false when config_language_tra was never stored, as when the language file
            // failed to load, and startup then stops.
            initFinished = ArrangeLanguageItems();
            if (!initFinished)
            {
                App.logger.Error($"Can't initialize App: Language Items not ready {initFinished}");
                Application.Current.Shutdown();
                return;
            }
            // StartLanguage "Init" reuses the init language; an empty value is derived from the UI
            // culture with the init language as fallback, so de-DE with init en gives en; any
            // other value is used as given.
            String languageString = ACME.Rex.BuildProperties.StartLanguage;
            if (languageString == "Init")
            {
                languageString = initlanguageString;
            }
            else
            {
                if (StringUtil.IsNullOrEmpty(languageString))
                {
                    languageString = FullyLanguageString(uiculture, initlanguageString);
                }
            }

            // Match the language item:
            KeyNamePair item = vm.SupportLang.FirstOrDefault(x => x.Name == languageString);
            // An unmatched start language falls back to the init language's item; for example
            // StartLanguage "de" with init "en" selects the English item.
            if (item == null)
            {
                item = vm.SupportLang.FirstOrDefault(x => x.Name == initlanguageString);
                if (item == null)
                {
                    App.logger.Error("Can't initialize App:the language to start not available");
                    Application.Current.Shutdown();
                    return;
                }
            }

            // The Key, such as "en-US", is assigned rather than the Name, because
            // CultureKey_Changed maps Keys to language files.
            vm.CultureKey = item.Key;
            App.logger.Info("Restore language in UI"); // resource key is Key

            // Setup Sync Logic
            bool willLoadViewType = false;
            // types comes from the assembly holding BuildProperties and supplies the fallback main
            // window and the sync setting types; appTypes comes from this executable and is
            // searched for OEM sync configs and windows.
            Type[] types = typeof(ACME.Rex.BuildProperties).Assembly.GetTypes();
            Type[] appTypes = null;
            try
            {
                // If the executing assembly fails to load some types, appTypes stays null and the
                // FirstOrDefault calls below throw.
                appTypes = Assembly.GetExecutingAssembly().GetTypes();
            }
            catch(ReflectionTypeLoadException ex)
            {
                Console.WriteLine(ex.Message);
                logger.Error(ex.Message);
                foreach (Exception loaderException in ex.LoaderExceptions)
                {
                    Console.WriteLine(loaderException.Message);
                    logger.Error(loaderException.Message);
                }

            }

            App.logger.Info("Load Synchronous Sound Logic");
            string syncname = ACME.Rex.BuildProperties.OEMSyncLogic;
            if (StringUtil.IsNullOrEmpty(syncname))
            {
                syncname = @"_default";
            }

            // An empty OEMSyncLogic gives the type name SyncConfig_default. A name that is not
            // found, or a type that does not implement ISyncConfig, falls back to the built-in
            // default config, and a found type needs a public parameterless constructor for
            // Activator.
            string syncTypeName = "SyncConfig" + syncname;

            Type confType = appTypes.FirstOrDefault(x => x.Name == syncTypeName);

            ISyncConfig syncConfig = null;
            if (confType != null && typeof(ISyncConfig).IsAssignableFrom(confType))
            {
                syncConfig = (ISyncConfig)Activator.CreateInstance(confType);
            }
            else
            {
                syncConfig = new ACME.SyncConfig_default_18();
            }


            vm.SyncLogicConfig = syncConfig;
            syncConfig.SetConfig(vm);

            App.logger.Info("Load Windows Controller");
            
            string OEMMainWindow = ACME.Rex.BuildProperties.OEMMainWindowClass;
            Console.WriteLine(OEMMainWindow);
            string windowTheme = ACME.Rex.BuildProperties.OEMThemeName;
            if (!StringUtil.IsNullOrEmpty(windowTheme))
            {
                // A theme name such as "blue" becomes the upper-cased prefix plus "BLUE", which
                // names the theme file loaded below; an empty name selects the default theme file.
                windowTheme = ("ACME" + windowTheme).ToUpper();
            }
            else
            {
                windowTheme = "ACMEDEFAULT";
            }


            if (!StringUtil.IsNullOrEmpty(OEMMainWindow))
            {
                logger.Info($"found OEM main window {OEMMainWindow}");

                // Among this executable's MainWindowBase subclasses whose names contain the
                // configured name, an exact match wins, then a suffix, then any containment; with
                // "Lite", MainWindowLite beats LiteMainWindow on the suffix test. Only when none
                // is found is the other assembly searched, by containment alone.
                IEnumerable<Type> founds = appTypes.Where(x => x.IsSubclassOf(typeof(ACME.UIBase.MainWindowBase)) && x.Name.Contains(OEMMainWindow));

                Type foundType = null;
                if (founds.Count() > 0)
                {
                    foundType = founds.FirstOrDefault(x => x.Name == OEMMainWindow);
                    if(foundType == null)
                    {
                        foundType = founds.FirstOrDefault(x => x.Name.EndsWith(OEMMainWindow));
                    }
                    if(foundType == null)
                    {
                        foundType = founds.FirstOrDefault(x => x.Name.Contains(OEMMainWindow));
                    }
                }
                
                if (foundType != null)
                    context.MainFormType = foundType;
                else
                    context.MainFormType = types.FirstOrDefault(x => x.IsSubclassOf(typeof(ACME.UIBase.MainWindowBase)) && x.Name.Contains(OEMMainWindow));
            }

            // A MainFormType that is already set, by the OEM search or otherwise, is kept;
            // otherwise the default main window type is used below.
            if (context.MainFormType != null)
            {
                willLoadViewType = true;
            }

            // The first subclass found in the BuildProperties assembly wins, so with several
            // candidates the assembly's type order decides.
            context.PairSyncSettingFromType = types.FirstOrDefault(p => p.IsSubclassOf(typeof(ACME.UIBase.PairSyncSettingBase))) ?? typeof(ACME.PairSyncSetting);
            context.AllSyncSettingFromType = types.FirstOrDefault(p => p.IsSubclassOf(typeof(ACME.UIBase.AllSyncSettingBase))) ?? typeof(ACME.AllSyncSetting);

            if (!willLoadViewType) context.MainFormType = typeof(ACME.MainWindow);

            logger.Info("Apply Startup Style");
            // Load Style
            this.InitResource(@"/FendaRix;component/Theme/" + windowTheme + ".xaml", true, false);
            this.InitResource(@"/FendaRix;component/Theme/DevX.xaml", true, false);
            // Load into UI loading
            ACME.Splash splash = null;
            // The update check runs only when the system reports a connection; otherwise splash
            // stays null and is created for the init step below.
            if (InternetGetConnectedState(out _, 0))
            {
                App.logger.Info("Look for new version");
                splash = new ACME.Splash(TryFindResource("showUpdateCheck").ToString());
                splash.Show();
                try
                {
                    var result = ACME.Web.UpdateHelper.GetUpdateInfo(ACME.Web.UpdateHelper.GetSoftwareInfo());
                    Console.WriteLine(result.ToString());
                    App.logger.Info($"Result of Check Update {result.ToString()}");
                    if (result.Result == ACME.Web.CheckUpdateValue.SUCCESS && result.HasUpdate)
                    {
                        splash.Hide();
                        ACME.UpdatePC updatePC = new ACME.UpdatePC();
                        updatePC.Setup(ACME.Web.UpdateHelper.GetSoftwareInfo(), result);
                        // ShowDialog returns bool?, so only an explicit false counts as declined.
                        // A declined forced update shuts down, and the finally block still hides
                        // the splash as the return leaves the try.
                        if (updatePC.ShowDialog() == false && result.MustForceUpdate)
                        {
                            App.logger.Info($"MustForceUpdate = true");
                            this.Shutdown();
                            return;
                        }
                    }
                }
                catch (Exception excep)
                {
                    App.logger.Error(excep.Message);
                }
                finally
                {
                    splash.Hide();
                }
            }

            // Set here and again after MainWindow is assigned, so closing the main window ends the
            // application.
            this.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;

            App.logger.Info("Construct Model Context");
            // The same worker runs DoWork at most twice. The delegate captures fixModel and
            // connectResult as variables, so the second run sees the model chosen below and the UI
            // thread reads the result only after IsBusy turns false.
            BackgroundWorker worker = new BackgroundWorker();
            ACME.Base.ConnectDeviceResult connectResult = ACME.Base.ConnectDeviceResult.NA;
            
            string fixModel = "";
            if (splash == null)
            {
                splash = new ACME.Splash(this.TryFindResource("showInit").ToString());
            }
            else
            {
                // A splash left over from the update check is reused with new text rather than a
                // second one being opened.
                splash.CenterText = this.TryFindResource("showInit").ToString();
            }
            splash.Show();

            logger.Info("Enter do constructor on background thread");
            worker.DoWork += delegate (object o, DoWorkEventArgs args)
            {
                // Each run repeats InitContext before ConstructContext; the first run passes an
                // empty fixModel.
                context.InitContext(false);
                logger.Info($"Enter context.ConstructContext");
                connectResult = context.ConstructContext(true, fixModel);
            };
            // BackgroundWorker catches an exception thrown in DoWork and hands it to
            // RunWorkerCompleted; the last run's error is rethrown below into the catch that logs it.
            Exception workError = null;
            worker.RunWorkerCompleted += delegate (object o, RunWorkerCompletedEventArgs args)
            {
                workError = args.Error;
            };
            // construct context
            try
            {
                worker.RunWorkerAsync();
                while (worker.IsBusy)
                {
                    // 通过框架提供的功能，在等待的过程中让出控制权，这样可以显示动画等操作。
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                }
                // On any result other than Success the user picks a model unless FixDemoModel is
                // configured, and cancelling the dialog uses "Demo"; the second run's result is
                // not checked again.
                if (connectResult != ConnectDeviceResult.Success)
                {
                    splash.Hide();
                    if (StringUtil.IsNullOrEmpty(settings.FixDemoModel))
                    {
                        App.logger.Info("Wait to select a model");
                        ACME.SelectModelWindow sw = new ACME.SelectModelWindow("Demo");
                        sw.ModelSelected = "Demo";
                        if (sw.ShowDialog() == true)
                        {
                            fixModel = sw.ModelSelected;
                        }
                        else
                        {
                            fixModel = "Demo";
                        }
                    }
                    else
                    {
                        fixModel = settings.FixDemoModel;
                    }
                    

                    App.logger.Info("Init Context Again, with fix model " + fixModel + " for demo device");
                    worker.RunWorkerAsync();
                    while (worker.IsBusy)
                    {
                        // 通过框架提供的功能，在等待的过程中让出控制权，这样可以显示动画等操作。
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                    }
                }
                if (workError != null) throw workError;
            }
            catch (Exception excep)
            {
                logger.Error("constructor exception on work thread" + excep.Message);
            }


            App.logger.Info("Construct context finished");

            try
            {
                // Activator needs a public constructor on MainFormType that takes the context as
                // its single argument.
                object form = null;
                try
                {
                    form = Activator.CreateInstance(context.MainFormType, context);
                }
                catch (System.Exception exp)
                {
                    try
                    {
                        (form as Window)?.Close();
                    }
                    catch { }
                    // Activator wraps constructor failures in TargetInvocationException; the inner
                    // exception is rethrown so the outer log shows the real cause. Other failures
                    // (no matching constructor, no type) have none and are rethrown as they are.
                    throw exp.InnerException ?? exp;
                }


                // If the created object is not a MainWindowBase, MainWindow becomes null, the
                // property accesses below throw into the catch that logs them, and the null check
                // before Show then logs that no main window exists.
                MainWindow = form as ACME.UIBase.MainWindowBase;
                this.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;

                
                // When the height is short the window is pinned to the top and centred
                // horizontally: a 1366-wide screen and a 1200-wide window give Left (1366 - 1200)
                // / 2 = 83.
                if (vm.EnoughHeight == true)
                {
                    MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                else
                {
                    MainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    MainWindow.Top = 0;
                    MainWindow.Left = (SystemParameters.PrimaryScreenWidth - MainWindow.Width) / 2;
                }
            }
            catch (System.Exception excep)
            {
                App.logger.Error(excep, $"Main Form Initialize Exception: {excep.Message} StackStrace {excep.StackTrace}");
            }
            
            // Closed in every outcome, before the main window is shown.
            splash.Close();

            if (MainWindow != null)
            {
                try
                {
                    App.logger.Info($"Start Program");
                    MainWindow?.Show();
                }
                catch (Exception exp)
                {
                    App.logger.Error(exp, $"mainwindow icon loading failed, error {exp.Message}");
                    Console.WriteLine(exp.ToString());
                }
            }
            else
            {
                App.logger.Error($"Abort Reason: No MainWindow Available");
            }


        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

        /// <summary>
        /// FileVersionTooHighException shows a localized message with the file and app versions and
        /// is marked handled. Other exceptions, except NotSupportedException and
        /// IndexOutOfRangeException, show a generic box and are handled too. Those two types stay
        /// unhandled, so WPF's default behavior applies. Every case is logged.
        /// </summary>
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            FileVersionTooHighException fvthe = e.Exception as FileVersionTooHighException;

            if (fvthe != null)
            {
                ACME.MessageBox d = new ACME.MessageBox(string.Format(FindResource("loadTooHighVersionFile").ToString(), fvthe.FileVersion, fvthe.AppVersion), "", MessageBoxImage.Error);
                d.ShowDialog();
                e.Handled = true;
            }
            else if (!(e.Exception is NotSupportedException) && !(e.Exception is IndexOutOfRangeException))
            {
                System.Windows.MessageBox.Show("Application Unhandled Exception:\n" + e.Exception.Message, "Application Error", MessageBoxButton.OK, MessageBoxImage.Error);
                e.Handled = true;
            }
            logger.Error($"Fatal, Main Application Exception:{e.Exception.Message}" + " StackStrace " + e.Exception.StackTrace);
        }

        /// <summary>
        /// Return Control Full Language String
        /// like zh-CN or zh-TW
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        String FullyLanguageString(String input, String defaultOut = "en")
        {
            if (StringUtil.IsNullOrEmpty(input))
            {
                return defaultOut;
            }
            
            // Examples: "zh-HK" gives zh-TW, "zh-SG" or "zh-Hans" gives zh-CN, a bare "zh" gives
            // zh-CN, "en-GB" gives en, and "fr-FR" or an empty input gives defaultOut.
            string[] strs = input.Split('-');

            switch (strs[0])
            {
                case "zh":
                    if (strs.Length > 1)
                    {
                        string region = strs[1];
                        switch (region)
                        {
                            case "CN":
                            case "SG":
                                {
                                    return "zh-CN";
                                }
                            case "TW":
                            case "HK":
                            case "MO":
                                {
                                    return "zh-TW";
                                }
                            default:
                                return "zh-CN";
                        }
                    }
                    else return "zh-CN";
                case "en":
                    return "en";
                default:
                    return defaultOut;
            }
        }

        void CultureKey_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CultureKey")
            {
                // The prefix checks turn English and the three European keys into full codes, such
                // as "en-GB" into "en-US". The switch then maps the code to a file code, and
                // anything unlisted, such as "fr-FR" or null, loads zh-CN.
                string cultureKey = (this.FindResource("MainView") as MainViewModel).CultureKey;
                if (cultureKey?.StartsWith("en", StringComparison.OrdinalIgnoreCase) ?? false)
                {
                    cultureKey = "en-US";
                }
                else if (cultureKey?.StartsWith("de", StringComparison.OrdinalIgnoreCase) ?? false)
                {
                    cultureKey = "de-DE";
                }
                if (cultureKey?.StartsWith("es", StringComparison.OrdinalIgnoreCase) ?? false)
                {
                    cultureKey = "es-ES";
                }
                if (cultureKey?.StartsWith("it", StringComparison.OrdinalIgnoreCase) ?? false)
                {
                    cultureKey = "it-IT";
                }
                string filename = "";
                string scrollViewerFilename = "";
                string languageCode;
                switch (cultureKey)
                {
                    case "zh-CN":
                    case "zh-SG":
                        languageCode = "zh-CN";
                        break;
                    case "zh-TW":
                    case "zh-HK":
                    case "zh-MO":
                        languageCode = "zh-TW";
                        break;
                    case "en-US":
                        languageCode = "en";
                        break;
                    case "es-ES":
                        languageCode = "es";
                        break;
                    case "de-DE":
                        languageCode = "de";
                        break;
                    case "it-IT":
                        languageCode = "it";
                        break;
                    default:
                        languageCode = "zh-CN";
                        break;
                }
                
                // Example: Key "zh-HK" loads lang.zh-TW.xaml and langscrollviewer.zh-TW.xaml.
                filename = @"/ACMELib;component/langs/lang." + languageCode + ".xaml";
                scrollViewerFilename = @"/ACMELib;component/langs/langscrollviewer." + languageCode + ".xaml";
            
                (MainWindow as ACME.UIBase.MainWindowBase)?.ShowLoading(TryFindResource("loadingLanguage").ToString(), true, true);
                // Order matters: the main file call rebuilds config_language_tra from
                // config_language and then overlays its own keys, the scroll viewer file is
                // overlaid without a rebuild, and only ArrangeLanguageItems pushes the result into
                // the application resources while the loading overlay is shown.
                LoadLanguage(filename, true, true, false);
                LoadLanguage(scrollViewerFilename, true, false, false);
                
                ArrangeLanguageItems();
            (MainWindow as ACME.UIBase.MainWindowBase)?.LangChanged();
                (MainWindow as ACME.UIBase.MainWindowBase)?.HideLoading();


            }
        }

        /// <summary>
        /// Merges a language dictionary into the Properties entries rather than the live resources.
        /// With updateResourceToAppProperty it stores the raw dictionary as config_language and a
        /// copy as config_language_tra. Otherwise, with switchToTraChinese, it first rebuilds
        /// config_language_tra from config_language and then writes the new file's keys over it.
        /// When switchToS2T is set, every copied value goes through ToString and the
        /// simplified-to-traditional converter.
        /// </summary>
        void LoadLanguage(string filename, bool isHot = true, bool switchToTraChinese = true, bool updateResourceToAppProperty = false)
        {
            Console.WriteLine("Try load Language File ~ :" + filename);
            logger.Info("Try load Language File ~ :" + filename);

            bool switchToS2T = false;

            if (filename.ToLower().Contains(@"/ACMELib;") && isHot)
            {
                filename = filename.Replace(@"/ACMELib;", @"pack://application:,,,/ACMELib;");
                switchToS2T = true;
            }


            bool loadLanguageResourceFlag = false;

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            try
            {
                // isHot selects a relative URI kind. A load failure is logged and leaves both
                // Properties entries untouched, yet the success line at the end is still written.
                resourceDictionary.Source = new Uri(filename, isHot ? UriKind.Relative : UriKind.Absolute);
                loadLanguageResourceFlag = true;
            }
            catch (Exception exp)
            {
                logger.Error(exp.Message);
            }

            if (loadLanguageResourceFlag)
            {

                if (updateResourceToAppProperty)
                {
                    Properties["config_language"] = resourceDictionary;
                    ResourceDictionary tradSimpResourceDictionary= new ResourceDictionary();
                    foreach (var item in resourceDictionary.Keys)
                    {
                        tradSimpResourceDictionary[item] = switchToS2T ? ChineseConverter.Convert(resourceDictionary[item].ToString(), ChineseConversionDirection.SimplifiedToTraditional) : resourceDictionary[item];
                    }
                    Properties["config_language_tra"] = tradSimpResourceDictionary;
                }
                else
                {
                    if (switchToTraChinese)
                    {
                        ResourceDictionary tresourceDictionary = new ResourceDictionary();
                        ResourceDictionary t_futureSimp = Properties["config_language"] as ResourceDictionary;
                        if (t_futureSimp != null)
                        {
                            foreach (var item in t_futureSimp.Keys)
                            {
                                tresourceDictionary[item] = switchToS2T ? ChineseConverter.Convert(t_futureSimp[item].ToString(), ChineseConversionDirection.SimplifiedToTraditional) : t_futureSimp[item];
                            }
                        }
                        Properties["config_language_tra"] = tresourceDictionary;
                    }

                    // When config_language_tra does not exist and no rebuild was requested, the
                    // loaded file's keys are dropped.
                    ResourceDictionary t = Properties["config_language_tra"] as ResourceDictionary;
                    if (t != null)
                    {
                        foreach (var item in resourceDictionary.Keys)
                        {
                            t[item] = switchToS2T ? ChineseConverter.Convert(resourceDictionary[item].ToString(), ChineseConversionDirection.SimplifiedToTraditional) : resourceDictionary[item];
                        }
                    }

                }

            }

            Console.WriteLine("Try load Language File ~ :" + filename + " Success");
            logger.Info("Try load Language File ~ :" + filename + " Success");
        }

        /// <summary>
        /// Copies every key of config_language_tra into the application resources, replacing
        /// existing values and leaving other keys as they were. Returns false when the entry is
        /// missing or a copy throws.
        /// </summary>
        bool ArrangeLanguageItems()
        {
            Console.WriteLine("Apply Language into main resource");
            logger.Info("Apply Language into main resource");
            ResourceDictionary ld = Properties["config_language_tra"] as ResourceDictionary;
            if (ld != null)
            {
                try
                {
                    foreach (var item in ld.Keys)
                    {
                        this.Resources[item] = ld[item];
                    }
                    Console.WriteLine($"Switch to normal language success");
                    logger.Info($"Switch to normal language success");
                    return true;
                }
                catch (Exception excep)
                {
                    logger.Error(excep.Message);
                    return false;
                }
            }
            else
            {
                logger.Info($"Language Items not available, application must quit immediately");
                return false;
            }
        }

        /// <summary>
        /// Unlike LoadLanguage, writes straight into the application resources and stores
        /// config_language only when asked. Returns whether the copy finished, a value the theme
        /// calls in Startup ignore.
        /// </summary>
        bool InitResource(string filename, bool isHot = true, bool updateResourceToAppProperty = false)
        {
            logger.Info("Try load Language File ~ :" + filename);
            bool switchToS2T = false;

            // Theme files under FendaRix do not match "/ACMELib;" and are applied without
            // conversion.
            if (filename.ToLower().Contains(@"/ACMELib;") && isHot)
            {
                filename = filename.Replace(@"/ACMELib;", @"pack://application:,,,/ACMELib;");
                switchToS2T = true;
            }

            bool apply = false;
            bool loadLanguageResourceFlag = false;

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            try
            {
                resourceDictionary.Source = new Uri(filename, isHot ? UriKind.Relative : UriKind.Absolute);
                loadLanguageResourceFlag = true;
            }
            catch (Exception exp)
            {
                logger.Error(exp.Message);
            }

            if (loadLanguageResourceFlag)
            {
                if (updateResourceToAppProperty)
                {
                    Properties["config_language"] = resourceDictionary;
                }

                try
                {
                    foreach (var item in resourceDictionary.Keys)
                    {
                        this.Resources[item] = switchToS2T ? ChineseConverter.Convert(resourceDictionary[item].ToString(), ChineseConversionDirection.SimplifiedToTraditional) : resourceDictionary[item];
                    }
                    apply = true;
                }
                catch (Exception excep)
                {
                    logger.Error(excep.Message);
                }
            }

            logger.Info("Try load Language File ~ :" + filename + " Success");
            return apply;
        }

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

        /// <summary>
        /// Consulted before the update check; the connection flags returned through conState are
        /// discarded there.
        /// </summary>
        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(out int conState, int reader);

        /// <summary>
        /// For string keys this overload is chosen over the inherited FindResource(object), and it
        /// returns null instead of throwing when the key is missing.
        /// </summary>
        public object FindResource(string name)
        {
            return TryFindResource(name);
        }

        /// <summary>
        /// Sets one key directly in the application resources; the next ArrangeLanguageItems
        /// overwrites it when config_language_tra holds the same key.
        /// </summary>
        public void UpdataLanguageItem(string key, string value)
        {
            this.Resources[key] = value;
        }
    }
}
