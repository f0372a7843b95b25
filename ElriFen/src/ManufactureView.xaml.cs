/*
 * Lets a user view, edit and move the manufacturing setting of the connected audio device.
 * InitShow builds a ManufactureSetting view model from the device's data description and binds it,
 * and OK writes that model to the device through the controller. Export and Open file save and
 * reload a setting block plus a remark, and Download sends the block that Open file loaded. Backup
 * and the bulk import handler instead talk to the device through M1452SDK directly, reading or
 * writing the setting page and seven scene blocks at fixed addresses. Results reach the user as
 * toasts via ShowLog.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ACME.UIBase;
using Microsoft.Win32;
using ACME;
using ACME.Data;
using ACME.Device;
using System.Diagnostics.Contracts;
using ACME.Interface;
using ACME.Base;


namespace ACME
{
    /// <summary>
    /// ManufactureView.xaml 的交互逻辑
    /// </summary>
    public partial class ManufactureView : DialogViewBase
    {
        /// <summary>
        /// View model shared by every handler; it persists across InitShow calls until ClearContext
        /// sets it back to null.
        /// </summary>
        private ManufactureSetting _vm;

        public ManufactureSetting Vm
        {
            get { return _vm; }
            set { _vm = value; }
        }

        /// <summary>
        /// Set only by the bulk import handler, to the path the user picked.
        /// </summary>
        protected string FlashFileName;

        /// <summary>
        /// Scene block that btnOpenFile_Click takes from a file and btnDownload_Click sends; it
        /// stays null until a file of at least 7024 bytes has been opened.
        /// </summary>
        private byte[] _firmwareManufacture;

        public ManufactureView()
        {
            InitializeComponent();

            // Vm is still null here, so the bindings have no source until InitShow assigns one.
            DataContext = Vm;
        }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);

            var daAudioAttr = controller.DeviceData.DataDescription;

            // The view model is filled from the device description only when none exists, so edits
            // survive reopening the dialog until ClearContext drops them.
            if ( Vm == null )
            {
                Vm = new ManufactureSetting(daAudioAttr);
                // add 2021-7-2 复制量产模式上限值
                Vm.InputCount = daAudioAttr.GainInCount;
                Vm.InputCoundMax = (byte)daAudioAttr.ProtocalGainInCount;
                Vm.AnalogInputCount = daAudioAttr.AnalogGainInCount;
                Vm.OutputCount = (byte)daAudioAttr.GainOutCount;
                Vm.OutputCountMax = (byte)daAudioAttr.ProtocalGainOutCount;
                Vm.CustomerCode = daAudioAttr.CustomerPrefix;
                Vm.CustomerModel = daAudioAttr.CustomerModel;
                // The 16-bit customer id is split into two bytes, e.g. 0x1234 gives CustomerIdHigh
                // 0x12 and CustomerIdLow 0x34.
                Vm.CustomerIdHigh = (byte)(daAudioAttr.CustomerId >> 8);
                Vm.CustomerIdLow = (byte)(daAudioAttr.CustomerId & 0xff);
                Vm.HardwareModel = daAudioAttr.HardwareModel;
                Vm.MCUVersion = daAudioAttr.MCUVersion;
                Vm.Protocol = daAudioAttr.Protocol;
                Vm.BTDefaultVol = (byte)daAudioAttr.DefaultBTVolumn;
                Vm.ShowEQCount = daAudioAttr.ShowEQCount;
                Vm.EnableConfigInputTypeByUser = daAudioAttr.EnableConfigInputTypeByUser;
                Vm.ShowSPDIFOut = daAudioAttr.ShowSPDIFOut;
                Vm.OTGChargable = daAudioAttr.OTGChargeEnabled;
                Vm.I2S_DO3 = daAudioAttr.I2S_DO3;
                Vm.ADCChip = daAudioAttr.ADCChip;
                Vm.DACChip = daAudioAttr.DACChip;
                Vm.InputFactorType = daAudioAttr.InputFactorMode;
                Vm.DSPPlatform = daAudioAttr.DSPPlatform;
                Vm.SPDIFSource = daAudioAttr.SPDIFSource;
                Vm.BTClock = daAudioAttr.BTClock;
            }

            // Both mode flags are reset on each InitShow, and the visibility and enabled states
            // below are chosen from them.
            Vm.Full = false;
            Vm.OnlySetId = false;
            if ( Vm.Full )
            {
                this.IdHighLabel.Visibility = this.IdLowLabel.Visibility = this.spinIdHigh.Visibility = Visibility.Visible;
                btnAllExport.Visibility = Visibility.Visible;
            }
            else
            {
                this.IdHighLabel.Visibility = this.IdLowLabel.Visibility = this.spinIdHigh.Visibility = Visibility.Collapsed;
                btnAllExport.Visibility = Visibility.Collapsed;
            }

            // In this mode only the id fields stay editable; controls that change other settings
            // or move files are disabled or hidden.
            if ( Vm.OnlySetId )
            {
                this.txtCustomerCode.IsEnabled = false;
                this.txtCustomerModel.IsEnabled = false;
                this.txtHardwareModel.IsEnabled = false;
                this.spinOutputCount.IsEnabled = false;
                this.spinBTDefaultVol.IsEnabled = false;
                this.txtRemark.IsEnabled = false;
                this.InputTypeSetting1.IsEnabled = false;//设置输入配置
                this.InputTypeSetting2.IsEnabled = false;
                this.InputTypeSetting3.IsEnabled = false;
                pnlExtraOptions.Visibility = Visibility.Collapsed;
                btnExport.Visibility = Visibility.Collapsed;
                btnOpenFile.Visibility = Visibility.Collapsed;
                btnDownload.Visibility = Visibility.Collapsed;
            }

            // Setting null first forces WPF to rebind every control, since assigning the same
            // instance again would not raise a change.
            this.DataContext = null;
            this.DataContext = Vm;

        }

        public override void ClearContext()
        {
            base.ClearContext();
            // Dropping the view model makes the next InitShow rebuild it from the current device
            // description.
            Vm = null;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            foreach ( var inputTypeSetting in Vm.inputTypeSettings )
            {
            }


            // add 2021-6-29 读保存量产设置
            var err = controller.WriteManufactorSetting( Vm );
            // The whole view model is written in one controller call, and only FailReason.NONE
            // counts as success.
            if ( err.Reason == FailReason.NONE )
            {
                this.ShowLog ( new OnInfoArg ( "WRITESETTING_OK", LogInfoLevel.INFO, new object[ 0 ] ) );
            }
            else
            {
                this.ShowLog ( new OnInfoArg ( "WRITESETTING_ERR", LogInfoLevel.ERROR, new object[ 0 ] ) );
            }
        }

        private void btnSaveToDefaultScene_Click(object sender, RoutedEventArgs e)
        {
            // Stores the current setting as scene 7 through the default-scene call, the same slot
            // the bulk import fills last. A disconnect gets its own message, and any other failure
            // gets the generic write error.
            var err = controller.SaveToDefaultScenario(7);
            if ( err.Reason == FailReason.NONE )
            {
                this.ShowLog ( new OnInfoArg ( "MSG_238", LogInfoLevel.INFO, new object[ 0 ] ) );
            }
            else
            if ( err.Reason == FailReason.DISCONNECT)
            {
                string msg = "MSG_239";
                this.ShowLog(new OnErrorArg(msg, err.ErrorCode));
            }
            else
            {
                string msg = "WRITESETTING_ERR";
                this.ShowLog ( new OnErrorArg ( msg, err.ErrorCode ) );
            }
        }

        /// <summary>
        /// Saves the controller's export of the view model, followed by the remark, to a file the
        /// user picks.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // store dialog
            SaveFileDialog dialog = new SaveFileDialog();
            // Default file extension
            dialog.DefaultExt = ".BIN";
            // Show save file dialog box
            dialog.CheckPathExists = true;
            dialog.Filter = this.FindResource ( "FILEFILTER_BIN" ).ToString();

            Nullable<bool> result = dialog.ShowDialog ();

            // Process save file dialog box results
            if ( result == true )
            {
                try
                {                    
                    // The controller builds the byte pages to save. A null result or any failure
                    // reason skips the file block entirely, so no file is created.
                    var err = controller.ExportManufactor(Vm);
                    if ( err != null && err.Reason == FailReason.NONE )
                    {
                        // Save document
                        using ( Stream stream = new FileStream ( dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None ) )
                        {
                            using ( BinaryWriter bw = new BinaryWriter ( stream ) )
                            {
                                try
                                {
                                    // 写入设置页信息
                                    var temp_list = ( err.Value as List<byte[]> );
                                    // Each page is written raw with no length prefix, so a reader
                                    // must know the page sizes in advance.
                                    foreach ( var item in temp_list )
                                    {
                                        bw.Write ( item );
                                    }

                                    // 保存量产文件信息
                                    bw.Write ( StringUtil.IsNullOrEmpty ( Vm.Remark ) ? "" : Vm.Remark );

                                    // The remark above went through BinaryWriter.Write(string),
                                    // which prefixes it with its length; btnOpenFile_Click reads
                                    // it back with ReadString after the first 7024 bytes.
                                    var msgStr = ( ( string ) FindResource ( "WRITESETTING_OK" ) );
                                    this.ShowLog ( new OnInfoArg ( msgStr + "," + dialog.FileName, LogInfoLevel.INFO, new object[ 0 ] ) );
                                }
                                catch ( Exception ex )
                                {
                                    // Any write error is rethrown as an IOException, which the
                                    // outer catch turns into an error toast; the file may be left
                                    // partly written.
                                    throw new System.IO.IOException("FILE WRITE ERROR! ERR：" + ex.Message);
                                }
                            }
                        }
                    }                    
                    else
                    {
                        this.ShowLog ( new OnInfoArg ( "Message.SaveFileFail", LogInfoLevel.ERROR, new object[ 0 ] ) );
                    }
                }
                catch ( Exception ex )
                {
                    this.ShowLog ( new OnInfoArg ( ex.Message, LogInfoLevel.ERROR ) );
                }
            }
        }
        /// <summary>
        /// 备份
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAllExport_Click(object sender, RoutedEventArgs e)
        {
            // If the SDK is not an M1452SDK, the as-cast yields null and the first read throws,
            // which the catch below shows as an error.
            IDeviceSDK _sdk = controller.SDK;
            IAudioDevice _device = controller.Device;
            M1452SDK m1452sdk = _sdk as M1452SDK;

            // store dialog
            var dialog = new SaveFileDialog();
            // Default file extension
            dialog.DefaultExt = ".BIN";
            // Show save file dialog box
            dialog.CheckPathExists = true;
            dialog.Filter = "BIN files (*.BIN)|*.BIN";

            var result = dialog.ShowDialog();

            // Process save file dialog box results
            if ( result == true )
            {
                // The wait cursor is restored in the finally block whether the backup succeeds or
                // fails.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    ShowLog( new OnInfoArg ( "备份开始", LogInfoLevel.INFO ) );

                     // Running an empty delegate at Background priority lets the dispatcher finish
                     // pending higher-priority work, such as drawing the toast and the wait
                     // cursor, before the blocking reads start.
                     Application.Current.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Background, new Action ( delegate
                    {
                    } ) );                           


                    //读设置
                    byte[] reply;
                    // The setting page is read from address 0x1000 and copied into the front of a
                    // 600-byte block whose remainder stays zero, so the file starts with a fixed
                    // 600-byte header. A reply longer than 600 bytes makes Array.Copy throw into
                    // the outer catch.
                    ushort size = 228;
                    reply = m1452sdk.BatchReadCommand ( _device, 0x00001000, size, true );

                    byte[] fw = new byte[600];
                    System.Array.Copy ( reply, fw, reply.Length );

                    //写入设置固件
                    using ( Stream stream = new FileStream ( dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None ) )
                    {
                        using ( BinaryWriter bw = new BinaryWriter ( stream ) )
                        {
                            try
                            {
                                bw.Write ( fw );

                                //读量产
                                for ( int i = 0; i < 7; i++ )
                                {
                                    // Scene i is read from address 0x1000 * (i + 3), so the seven
                                    // reads run from 0x3000 up to 0x9000 in steps of 0x1000; each
                                    // reply is appended as it arrives.
                                    var sceneReply = m1452sdk.BatchReadCommand ( _device, ( ushort ) ( 0x00001000 * ( i+3 ) ), 3212, true );
                                    bw.Write ( sceneReply );
                                }

                                var msgStr = FindResource ( "WRITESETTING_OK" ).ToString();
                                this.ShowLog ( new OnInfoArg ( msgStr + "," + dialog.FileName, LogInfoLevel.INFO, new object[ 0 ] ) );
                            }
                            catch ( Exception ex )
                            {
                                // 写入失败
                                throw new System.IO.IOException("FILE WRITE ERROR! ERR：" + ex.Message);
                            }
                        }
                    }
                }
                catch ( Exception exp )
                {
                    ShowLog(new OnInfoArg(exp.Message, LogInfoLevel.ERROR));
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAllImport_Click(object sender, RoutedEventArgs e)
        {
            // As in the backup, every device write here goes through the SDK cast to M1452SDK.
            IDeviceSDK m_sdk = controller.SDK;
            IAudioDevice m_device = controller.Device;
            M1452SDK m1452sdk = m_sdk as M1452SDK;

            // store dialog
            OpenFileDialog dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                Filter = "BIN files (*.BIN)|*.BIN",
                //设置标题
                Title = this.TryFindResource ( "TRYLOADFILE" )?.ToString () ?? "Load From file"
            };

            // Cancelling the dialog returns before anything is read or sent to the device.
            if ( dialog.ShowDialog() == true )
            {
                FlashFileName = dialog.FileName;
            }
            else
            {
                return;
            }

            // Process open file dialog box results
            using ( FileStream fs = new FileStream ( dialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read ) )
            {
                using ( BinaryReader br = new BinaryReader ( fs ) )
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    try
                    {
                        // The file must hold at least 45568 bytes: 600 header bytes plus seven
                        // scene blocks of 6424 bytes. Any bytes beyond that are ignored.
                        if ( br.BaseStream.Length < 45568 )
                        {
                            throw new Exception("File length Error!");
                        }

                        byte[] fw = br.ReadBytes ( 45568 );

                        if ( fw == null )
                        {
                            throw new Exception("Corrupt device setting file!");
                        }

                        if ( fw == null || fw.Length == 0 )
                        {
                            var err = TryFindResource ( "ERROR_FW_EMPTY" )?.ToString ();
                            throw new Exception(err);
                        }

                        //先加载设置页
                        //写入Length
                        var length = ByteArrayUtil.GetUShort(fw, 4, true);
                        // The ushort at offset 4 of the file is written to address 4098 before the
                        // header blocks are sent.
                        m1452sdk.WriteCommand ( m_device, 4098, length, true );
                        //写入Header设置
                        var temp = new byte[380];
                        // Bytes 44..423 of the file go to address 4118 and bytes 424..455 to
                        // address 4308, so the two header copies are contiguous in the file.
                        Array.Copy(fw, 44, temp, 0, 380);
                        m1452sdk.WriteSeqCommand(m_device, 4118, temp, false);

                        var temp2 = new byte[32];
                        Array.Copy(fw, 424, temp2, 0, 32);
                        m1452sdk.WriteSeqCommand(m_device, 4308, temp2, false);

                        //设置量产场景写入
                        //获取量产文件中的当前场景
                        var currentscenario = ByteArrayUtil.GetUShort(fw, 10, true);
                        // Values of 0, or 7 and above, are mapped to 1, and the next line sets 1
                        // anyway, so the scene made current at the end is 1 whatever the file
                        // holds.
                        if ( currentscenario <= 0 ||
                             currentscenario >= 7 )
                        {
                            currentscenario = 1;
                        }
                        //强制从1开始
                        currentscenario = 1;

                        // clear acm
                        m_device.ReadData ( false, 100, 64 );

                        var scemp = new byte[ 6424 ];

                        for ( ushort i = 0; i < 7 ; i++ )
                        {
                            // Scene i starts at 600 + i * 6424, so scene 0 is at 600 and scene 6
                            // is at 39144, ending exactly at byte 45568, the length checked above.
                            // Each scene is staged at address 8192 before it is saved.
                            Array.Copy ( fw, 600 + i * 3212 * 2, scemp, 0,
                                         6424 );                            
                            

                            m1452sdk.WriteSeqCommand ( m_device, 8192, scemp, false );

                            //强制延时以确保下一条写入命令不会被阻塞导致使设备死机导致写入失败
                            System.Threading.Thread.Sleep ( 120 );

                            ACME.Base.ErrorEventArgs err_save;
                            // Scenes 1 to 6 are saved with SaveToScenario, while the seventh (i =
                            // 6) is saved as scene 7 through SaveToDefaultScenario. The first
                            // failed save aborts the loop, leaving the earlier scenes already
                            // stored.
                            if ( i < 6 )
                            {
                                err_save = controller.SaveToScenario ( (uint)i + 1, false );
                            }
                            else
                            {
                                err_save = controller.SaveToDefaultScenario ( (uint)i + 1 );
                            }
                            if ( err_save.Reason != FailReason.NONE )
                            {
                                throw new Exception("WRITESETTING_ERR");
                            }

                            // A further one-second pause follows each save, so the seven scenes
                            // take at least about 7 × 1.12 ≈ 7.8 seconds.
                            System.Threading.Thread.Sleep(1000);
                        }

                        // Scene 1 is made current after all seven scenes are stored. A failed save or
                        // load is thrown to the catch below, which shows it instead of the success toast.
                        var err_scenario = m1452sdk.WriteCurrentScenario ( currentscenario, m_device );

                        Console.WriteLine("scenario write result:"+ err_scenario.Reason.ToString() );
                        // The result is printed to the console as well as checked.
                        if ( err_scenario.Reason != FailReason.NONE )
                        {
                            throw new Exception("WRITESETTING_ERR");
                        }
                        // clear acm
                        m_device.ReadData ( false, 100, 64 );

                        var msgStr = FindResource ( "DOWNLOADFW_OK" ).ToString();
                        ShowLog ( new OnInfoArg ( msgStr, LogInfoLevel.INFO ) );
                    }
                    catch(Exception exp )
                    {
                        // Any failure, including the length check and a failed save, is shown as
                        // an error toast that carries the exception text.
                        this.ShowLog(new OnErrorArg(exp.Message, 0));
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        /// <summary>
        /// Expects a file whose first 7024 bytes are a 600-byte setting page followed by a
        /// 6424-byte scene block, then a length-prefixed remark.
        /// </summary>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            // store dialog
            OpenFileDialog dialog = new OpenFileDialog();
            // Default file extension
            dialog.DefaultExt = ".BIN";
            // Show save file dialog box
            dialog.CheckFileExists = true;
            dialog.Filter = this.FindResource ( "FILEFILTER_BIN" ).ToString();

            bool? result = dialog.ShowDialog ();

            // Process open file dialog box results
            if ( result == true )
            {
                // Open document
                using ( FileStream fs = new FileStream ( dialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read ) )
                {
                    using ( BinaryReader br = new BinaryReader ( fs ) )
                    {
                        try
                        {
                            // A short file also clears any block loaded earlier, so
                            // btnDownload_Click then refuses to send anything.
                            if ( br.BaseStream.Length < 7024 )
                            {
                                _firmwareManufacture = null;
                                throw new Exception("File length Error!");
                            }

                            var fullData = br.ReadBytes(7024);

                            if ( fullData == null )
                            {
                                throw new Exception("Corrupt device setting file!");
                            }

                            // 取出量产页数据
                            _firmwareManufacture = new byte[6424];
                            // Bytes 600..7023 are kept for btnDownload_Click; 600 + 6424 = 7024 is
                            // the full length read above.
                            Array.Copy ( fullData, 600, _firmwareManufacture, 0, 6424 );

                            // 把属性赋值到对应的控件变量中
                            Vm.SetValueFromBytes(fullData);
                            // When not in full mode, the high id byte is replaced by the context's
                            // OEM setting, overriding the value from the file.
                            if (!Vm.Full)
                            {
                                Vm.CustomerIdHigh = Context.Setting.OEMHigh;
                            }
                            
                            // The remark follows the 7024 bytes. If the file ends there,
                            // ReadString throws EndOfStreamException, which is reported as an
                            // error even though the view model and scene block are already
                            // updated.
                            Vm.Remark = br.ReadString();

                            var msgStr = FindResource("DOWNLOADFW_OK").ToString();
                            ShowLog(new OnInfoArg(msgStr, LogInfoLevel.INFO, new object[0]));
                        }
                        catch ( Exception exp )
                        {
                            ShowLog ( new OnErrorArg ( exp.Message, 0 ) );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the scene block loaded by btnOpenFile_Click, then writes the current view model
        /// the way btnOK_Click does.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // 直接取出量产页数据进行写入
            if ( _firmwareManufacture == null || _firmwareManufacture.Length == 0 || _firmwareManufacture.Length != 6424 )
            {
                // The length must be exactly 6424, which also rules out null and empty, so nothing
                // is sent before a file has been opened.
                ShowLog ( new OnInfoArg ( "WRITESETTING_ERR2", LogInfoLevel.ERROR, new object[ 0 ] ) );
                return;
            }


            var  op = controller.DownloadManufactor(_firmwareManufacture);
            if ( op.Reason == FailReason.NONE )
            {
                var msgStr = "DOWNLOADFW_OK2";
                this.ShowLog(new OnInfoArg(msgStr, LogInfoLevel.INFO, new object[0]));
            }
            else
            {
                var msgStr = "WRITESETTING_ERR";
                this.ShowLog(new OnInfoArg(msgStr, LogInfoLevel.ERROR, new object[0]));
            }
            
            // This runs whatever the download result, so the settings write and its own toast
            // follow even after a failed download.
            btnOK_Click(sender,e);
        }


        /// <summary>
        /// 显示信息提示
        /// </summary>
        /// <param name="e"></param>
        protected void ShowLog(OnInfoArg e)
        {
            // Only the argument's runtime type picks the style: an OnErrorArg shows as an error,
            // while an OnInfoArg with LogInfoLevel.ERROR still shows as information.
            base.Context.ShowToast
                (
                     e.Message,
                    (( e is OnErrorArg ) ? MessageBoxType.Error : MessageBoxType.Information)
                );

        }
    }
}
