/*
 * Drives a device flash view that programs a chosen bin file into device flash, reads flash
 * regions back into files, and reboots the device. Each handler takes the SDK and device from the
 * controller and reports through ShowLog. Progress goes to the progress bar that the overriding
 * properties hand to the base view. Flash writing, saving and EQ saving all require
 * LastBinMoreChannel to be set, and its true or false value picks the fixed addresses, lengths and
 * erase table used. Writing erases first and sends data only once the erase succeeds, in blocks of
 * 4096 bytes.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using ACME.UIBase;
using System.IO;
using ACME.Interface;
using ACME.Base;

namespace ACME
{
    /// <summary>
    /// UpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateView : UpdateViewBase
    {
        /// <summary>
        /// Path of the last file picked in the write dialog; it is set only when the dialog is
        /// confirmed, just before the file is read.
        /// </summary>
        protected string FlashFileName;

        public UpdateView()
        {
            InitializeComponent();

            // Collapsed removes the flashOp element from the layout when the view is built.
            this.flashOp.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// These overrides hand the base view the controls declared in this view's markup, so
        /// shared code such as ShowLog and progress updates reaches this view's own log, scroller,
        /// progress bar, label and button.
        /// </summary>
        public override System.Windows.Controls.TextBlock UpdateLogText
        {
            get { return this.UpdateLog; }
        }

        protected override System.Windows.Controls.ScrollViewer ScrollLog
        {
            get { return this.ScrollUpdateLog; }
        }

        protected override System.Windows.Controls.ProgressBar UpdateProgressBar
        {
            get { return this.UpdateProg; }
        }

        protected override System.Windows.Controls.TextBlock BinFileNameLabel
        {
            get { return this.txtBinFileName; }
        }

        protected override System.Windows.Controls.Button SelectFileButton
        {
            get { return this.btnSelectFile; }
        }

        private void OnWriteFlashClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // A null LastBinMoreChannel means no bin layout is known yet, so nothing is selected,
            // erased or written.
            if (LastBinMoreChannel == null) { ShowLog(UIStrings.FlashToolViewModel_UpgradeBinNotInit); return; }
            IDeviceSDK sdk = this.controller.SDK;
            IAudioDevice device = this.controller.Device;

            Microsoft.Win32.OpenFileDialog selectedFile;
            selectedFile = new OpenFileDialog();
            selectedFile.Filter = UIStrings.FlashToolViewModel_UpgradeBinSelect_Filter;
            // If the title resource is not found, TryFindResource yields null and the built-in
            // string is used instead.
            selectedFile.Title = this.TryFindResource(UIStrings.FlashToolViewModel_UpgradeBinSelect_Title)?.ToString() ?? ACME.Resources.Strings.UpgradeBinSelect_Title;
            if (selectedFile.ShowDialog() == true) 
            {
                FlashFileName = selectedFile.FileName;
                ShowLog(UIStrings.FlashToolViewModel_UpgradeSelectFile + Path.GetFileName(FlashFileName));
            }
            else
            {
                // A cancelled dialog stops here, before anything is erased on the device.
                return;
            }

            byte[] rawData = ReadBinFile(FlashFileName);
            string localizedMessage = null;
            // An unreadable or empty file is reported and ends the method before any erase.
            if (rawData == null || rawData.Length == 0)
            {
                localizedMessage = this.TryFindResource(UIStrings.FlashToolViewModel_UpgradeDataNull)?.ToString();
                ShowLog(localizedMessage);
                return;
            }

            //flash 操作Base地址及范围定义
            int[][] Method1Index = new int[][]
            {
                new int[]{401408, 65536, 3},
                new int[]{458752, 32768, 2},
            };

            // Each row holds three integers handed to Erase; a true LastBinMoreChannel selects
            // Method1Index and a false one selects this table.
            int[][] Method2Index = new int[][]
            {
                new int[]{442368, 32768, 2},
                new int[]{454656, 32768, 2},
            };

            // The write base equals the first value in the first row of whichever table is chosen
            // for the erase.
            int DefaultAddress = LastBinMoreChannel == true ? 401408 : 442368;

            int EQMethodIndex = LastBinMoreChannel == true ? 0 : 1;

            // Writing starts only if Erase returns true; on false the method ends without logging
            // anything further here.
            if (this.Erase(device, sdk, EQMethodIndex == 0 ? Method1Index : Method2Index))
            {

                localizedMessage = this.TryFindResource(UIStrings.FlashToolViewModel_UpgradeProcessing)?.ToString() ?? ACME.Resources.Strings.UpgradeProcessing;
                this.UpdateProgressBar.Value = 0;
                // The progress bar counts bytes, from 0 up to the file length.
                this.UpdateProgressBar.Maximum = rawData.Length;
                ShowLog(localizedMessage);

                int offset = 0;
                ACME.Base.ErrorEventArgs r = null;
                byte[] block = new byte[4 * 1024];
                while (offset < rawData.Length)
                {
                    // The last block is shrunk to the remainder: a 10000-byte file is written as
                    // 4096 bytes at offset 0, 4096 at offset 4096 and 1808 at offset 8192.
                    if ((rawData.Length - offset) < block.Length)
                    {
                        block = new byte[rawData.Length - offset];
                    }
                    Buffer.BlockCopy(rawData, offset, block, 0, block.Length);
                    // Each block goes to DefaultAddress plus offset. The callback turns the
                    // address it reports back into a byte count for the progress bar. The empty
                    // Background-priority Invoke lets the dispatcher render pending updates while
                    // this handler still occupies the UI thread.
                    r = sdk.UpgradeWrite(device, block, DefaultAddress + offset, block.Length, address => { UpdateProgressBar.Value = address - DefaultAddress; System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { })); });
                    // A failed write stops the loop and is shown instead of the completion.
                    if (r?.Reason != FailReason.NoError)
                        break;
                    offset += block.Length;
                }

                // r is always assigned, since the data is not empty. NoError on the last write
                // logs completion, and anything else logs the error text.
                ShowLog(r?.Reason == FailReason.NoError ? UIStrings.FlashToolViewModel_UpgradeComplete : "Text.Error");
            }

        }

        private void ReadAll(object sender, System.Windows.RoutedEventArgs e)
        {
            IDeviceSDK sdk = this.controller.SDK;
            IAudioDevice device = this.controller.Device;
            // Reads 4096 bytes at a fixed address; the returned result is discarded, so nothing is
            // shown or saved here.
            sdk.UpgradeRead(device, 466944, 4 * 1024);
        }

        protected virtual void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Same precondition as flash writing: without a known bin layout the addresses below
            // cannot be chosen.
            if (LastBinMoreChannel == null) { ShowLog(UIStrings.FlashToolViewModel_UpgradeBinNotInit); return; }
            IDeviceSDK sdk = this.controller.SDK;
            IAudioDevice device = this.controller.Device;

            SaveFileDialog save = new SaveFileDialog();
            save.DefaultExt = FileInputOutput.BIN_FILE_EXTENSION;
            save.CheckPathExists = true;
            save.Filter = UIStrings.FlashToolViewModel_UpgradeBinSelect_Filter;
            // Cancelling the save dialog ends the handler without reading from the device.
            if (save.ShowDialog() == true)
            {
                try
                {
                    ShowLog(UIStrings.FlashToolViewModel_UpgradeReading);

                    // Yields to the dispatcher so the reading message is drawn before the blocking
                    // read.
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                    int DefaultAddress = LastBinMoreChannel == true ? 401408 : 442368; // <= 上传所有 不要改动
                    int ReadLength = LastBinMoreChannel == true ? 8192 : 4096; // <= 上传所有 不要改动

                    // Reads eleven blocks of ReadLength from DefaultAddress: 11 × 8192 = 90112
                    // bytes when LastBinMoreChannel is true, and 11 × 4096 = 45056 bytes when it
                    // is false.
                    ACME.Base.ErrorEventArgs readback = sdk.UpgradeRead(device, DefaultAddress, ReadLength * 11);

                    ShowLog(readback != null && readback.Reason == FailReason.NoError ? UIStrings.FlashToolViewModel_UpgradeReadSucceed : "Message.SaveFileFail");
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));

                    // Only a successful read creates the file, and FileMode.Create overwrites any
                    // existing file of that name.
                    if (readback != null && readback.Reason == FailReason.NoError)
                    {
                        using (Stream fileStream = new FileStream(save.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                        {
                            try
                            {
                                // A failure in the cast, the write or the resource lookup is
                                // rethrown as an IOException with the save-error prefix, which the
                                // outer catch then logs.
                                binaryWriter.Write((byte[])readback.Value);
                                string message = this.FindResource(UIStrings.FlashToolViewModel_UpgradeSave).ToString() + save.FileName;
                                ShowLog(message);
                            }
                            catch (System.Exception ex)
                            {
                                throw new IOException(UIStrings.FileSave_Error + ex.Message);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure from the read, the file or the rethrown IOException ends here as
                    // a log line instead of propagating to the caller.
                    ShowLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// Follows ButtonSave_Click step for step, but reads a single ReadLength block from a
        /// different start address and offers the Filter8CHEQ file filter.
        /// </summary>
        protected virtual void ButtonSaveEQ8_Click(object sender, RoutedEventArgs e)
        {
            if (LastBinMoreChannel == null) { ShowLog(UIStrings.FlashToolViewModel_UpgradeBinNotInit); return; }
            IDeviceSDK sdk = this.controller.SDK;
            IAudioDevice device = this.controller.Device;

            SaveFileDialog save = new SaveFileDialog();
            save.DefaultExt = FileInputOutput.BIN_FILE_EXTENSION;
            save.CheckPathExists = true;
            save.Filter = UIStrings.FlashToolViewModel_UpgradeBinSelect_Filter8CHEQ;
            if (save.ShowDialog() == true)
            {
                try
                {
                    ShowLog(UIStrings.FlashToolViewModel_UpgradeReading);

                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));

                    int DefaultAddress = LastBinMoreChannel == true ? 417792 : 450560;
                    int ReadLength = LastBinMoreChannel == true ? 8192 : 4096;

                    // One block only: 8192 bytes from 417792 when LastBinMoreChannel is true, or
                    // 4096 bytes from 450560 when it is false.
                    ACME.Base.ErrorEventArgs readback = sdk.UpgradeRead(device, DefaultAddress, ReadLength);

                    ShowLog(readback != null && readback.Reason == FailReason.NoError ? UIStrings.FlashToolViewModel_UpgradeReadSucceed : "Message.SaveFileFail");
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));

                    if (readback != null && readback.Reason == FailReason.NoError)
                    {
                        using (Stream fileStream = new FileStream(save.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                        {
                            try
                            {
                                binaryWriter.Write((byte[])readback.Value);
                                string message = this.FindResource(UIStrings.FlashToolViewModel_UpgradeSave).ToString() + save.FileName;
                                ShowLog(message);
                            }
                            catch (System.Exception ex)
                            {
                                throw new IOException(UIStrings.FileSave_Error + ex.Message);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ShowLog(ex.Message);
                }
            }
        }

        private void BeginReboot(object sender, System.Windows.RoutedEventArgs e)
        {
            IDeviceSDK sdk = this.controller.SDK;
            IAudioDevice device = this.controller.Device;
            // CloseMe runs right after UpgradeReboot returns, without checking any result.
            sdk.UpgradeReboot(device);
            this.CloseMe();
        }
    }
}
