/*
 * Base dialog that flashes firmware into a connected audio device through the context's SDK and
 * logs each step. On connect, ReScan reads the current firmware name and records whether it is a
 * multi-channel build; it may also preselect an embedded .BIN package as BinFileName. BeginUpdate
 * erases three flash regions and writes the image in 64 KB chunks from 0x8000. It then writes a
 * header with lengths, checksums and the package name at 0x4004, finishes, may import embedded EQ
 * data, and reboots the device. BeginVerify reads flash back and compares it with the file.
 * Subclasses supply the log, progress and file controls.
 */
using ACME.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using System.Threading;
using ACME.Base;
using ErrorEventArgs = ACME.Base.ErrorEventArgs;
using System.Reflection;
using System.IO.Ports;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ACME.UIBase
{
    public class UpdateViewBase : DialogViewBase
    {
        public override IContext Context
        {
            get { return context; }
            set
            {
                if (context != value)
                {
                    // The handler moves from the previous context to the new one, so an old
                    // context raises no events into this view.
                    if (context != null)
                        context.OnConnectionStateChanged -= ConnectionStateChanged;
                    context = value;

                    context.OnConnectionStateChanged += ConnectionStateChanged;
                }
            }
        }

        /// <summary>
        /// Runs on each connection change of the current context. A disconnect is only logged. A
        /// connect on an updatable context is logged and reruns ReScan, so the firmware name and
        /// package choice are refreshed.
        /// </summary>
        void ConnectionStateChanged(object s, ConnectionStateChangedArg e)
        {
            if (e.CurrentState == ConnectionState.Disconnected)
            {
                ShowLog("Message.DeviceDisconnected");
            }
            else if (e.CurrentState == ConnectionState.Connected && context.CanUpdate)
            {
                ShowLog("Message.OneDevice");
                ReScan(null, null);
            }
        }

        //UpdateLogText显示升级步骤、状态
        public virtual TextBlock UpdateLogText { get; }
        protected virtual ScrollViewer ScrollLog { get; }

        //升级进度条
        protected virtual ProgressBar UpdateProgressBar { get; }

        //固件包文件名
        protected virtual TextBlock BinFileNameLabel { get; }
        protected virtual Button SelectFileButton { get; }

        //是否正在升级
        protected bool Updating { get; set; } = false;
        /// <summary>
        /// Null until ReScan reads a firmware name; then it is true when that name contains "6812".
        /// ImportEQFile refuses to run while it is null and otherwise uses it to choose flash
        /// addresses.
        /// </summary>
        protected bool? LastBinMoreChannel { get; set; } = null;
        string bfname = "";
        /// <summary>
        /// Holds either a file system path or an embedded resource name starting with
        /// "FendaRix.Resources"; ReadBinFile and BeginUpdate tell the two apart by that prefix.
        /// Setting it also writes the value to BinFileNameLabel, so that control must exist.
        /// </summary>
        public string BinFileName
        {
            get { return bfname; }
            set
            {
                bfname = value;
                BinFileNameLabel.Text = bfname;
            }
        }

        #region func
        public override bool CanClose()
        {
            if (Updating)
                return false;
            return true;
        }

        //点击开始升级按钮
        protected void BeginUpdateDevice(object sender, RoutedEventArgs e)
        {
            // With no package chosen yet, the file dialog opens; if it is cancelled, the name
            // stays empty and the second check stops here.
            if (string.IsNullOrEmpty(BinFileName))
                OnSelectBinFileClick(sender, null);
            if (string.IsNullOrEmpty(BinFileName))
                return;

            // The update also needs a connected active device; a null Context makes the whole
            // expression null, which also returns.
            if (Context?.ActiveDevice.Connected != true)
                return;

            BeginUpdate();
        }

        protected void BeginVerify(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(BinFileName))
                OnSelectBinFileClick(sender, null);
            if (string.IsNullOrEmpty(BinFileName))
                return;

            byte[] bs = ReadBinFile(BinFileName);

            string str = null;
            if (bs == null || bs.Length == 0)
            {
                str = this.TryFindResource("Message.ReadBinFileFail")?.ToString();
                ShowLog(str);
            }
            else
            {
                str = this.TryFindResource("Message.ReadBinFileSuccess")?.ToString();
                ShowLog(string.Format("{0}={1}", str, bs.Length));

                // Verification compares flash from 0x8000, the address where BeginUpdate starts
                // writing the image, so a verify right after an update checks the same bytes.
                Verify(Context.ActiveDevice, Context.Controller.SDK, bs, 0x8000);
            }
        }

        //重新扫描
        public void ReScan(object sender, RoutedEventArgs e)
        {
            // Only a present SDK, a connected device and a description that allows updates lead to
            // reading the firmware info; otherwise only the enter-update-mode line is logged.
            if (Context.Controller?.SDK != null && Context.ActiveDevice.Connected
                && Context.ActiveDevice.DeviceDescription.UpdateEnable)
            {
                UpdateLogText.Text = "";

                //读取当前固件名
                var er = Context.Controller.SDK.UpgradeReadInfo(Context.ActiveDevice);
                if (er.Reason == FailReason.NoError)
                {
                    byte[] result = (byte[])er.Value;

                    // The firmware name is decoded from byte 32 onward of the info block.
                    string curBinFileName = ByteArrayUtil.GetString(result, 32, result.Length-32);

                    Console.WriteLine(ByteArrayUtil.toHexString(result, 0, 0));
                    Console.WriteLine(curBinFileName);

                    string str = this.TryFindResource("Text.CurrentBinFile")?.ToString();
                    ShowLog(str + ":" + curBinFileName);

                    // This flag later decides where ImportEQFile writes: names containing "6812"
                    // select the 0x62000/0x66000 layout, and other names select the
                    // 0x6C000/0x6E000 layout.
                    LastBinMoreChannel = curBinFileName.Contains("6812");

                    // When the context says this firmware must be upgraded, the first embedded
                    // resource ending in .BIN (any case) becomes the package and manual selection
                    // is hidden. If no such resource is found, the previous name and button state
                    // are kept. Otherwise the button is shown and the name is cleared, so the user
                    // must pick a file.
                    if (context.MustUpgrade(curBinFileName))
                    {
                        string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                        var nameDefault = names.FirstOrDefault(x => x.ToUpper().EndsWith(".BIN"));
                        if (!StringUtil.IsNullOrEmpty(nameDefault))
                        {
                            SelectFileButton.Visibility = System.Windows.Visibility.Collapsed;//内置包，不显示UI上的选择按钮
                            BinFileName = nameDefault;
                        }
                    }
                    else
                    {
                        SelectFileButton.Visibility = System.Windows.Visibility.Visible;
                        BinFileName = "";
                    }
                }
            }

            string str2 = this.TryFindResource("Message.EnterUpdateMode")?.ToString();
            ShowLog("[" + str2 + "]");
        }

        public void ShowLog(string log)
        {
            ShowLog(log, true);
        }
        //显示升级日志
        public void ShowLog(string log, bool addBR)
        {
            //如果是资源名转一下
            string str = this.TryFindResource(log)?.ToString();
            // A log argument that matches a resource key is replaced by the resource text; any
            // other string is shown as is, so callers may pass either keys such as "Text.Error" or
            // ready text.
            if (str != null)
                log = str;

            UpdateLogText.Inlines.Add(log);
            if (addBR)
                UpdateLogText.Inlines.Add(new LineBreak());

            // Scrolling after each entry keeps the newest line in view.
            ScrollLog.ScrollToEnd();
        }

        //选择升级包
        public void OnSelectBinFileClick(object sender, EventArgs e)
        {
            // The dialog opens in the folder of the running executable.
            string initDir = Assembly.GetEntryAssembly().Location;
            initDir = Path.GetDirectoryName(initDir);
            var ofd = new OpenFileDialog()
            {
                InitialDirectory = initDir,
                Filter = this.TryFindResource("BINFileFilter")?.ToString() ?? "BIN文件 | *.bin",
                Title = this.TryFindResource("Text.UpdateBinSelect")?.ToString() ?? "选择文件",
            };
            // Cancelling leaves BinFileName unchanged.
            if (ofd.ShowDialog().GetValueOrDefault())
            {
                BinFileName = ofd.FileName;

                string str = this.TryFindResource("Message.SelectedUpdateFile")?.ToString();
                ShowLog("[" + str + "]: " + Path.GetFileName(ofd.FileName));
            }
        }

        //开始固件升级
        public void BeginUpdate()
        {
            byte[] bs = ReadBinFile(BinFileName);

            string str = null;
            if (bs == null || bs.Length == 0)
            {//文件读取失败
                str = this.TryFindResource("Message.ReadBinFileFail")?.ToString();
                ShowLog(str);
            }
            else //正常
            {
                str = this.TryFindResource("Message.ReadBinFileSuccess")?.ToString();
                ShowLog(string.Format("{0}={1}", str, bs.Length));

                var sdk = Context.Controller.SDK;
                var dev= Context.ActiveDevice;

                str = this.TryFindResource("Text.BeginUpgrade")?.ToString() ?? "开始升级";
                ShowLog(str);

                //数据区
                var r = sdk.UpgradeBegin(dev);
                bool eraseOK = false;
                // Each erase triple is an address, a size and a third value passed as a byte to
                // UpgradeErase. Together the three triples cover 0x8000 up to 0x2FFFF, starting at
                // the same 0x8000 base the image is written to.
                if (r?.Reason == FailReason.NoError)
                {
                    //升级前先刷除
                    //0x8000           
                    //0x10000因要刷页面5，应有64KB足够
                    //0x20000
                    eraseOK = Erase(dev, sdk, new int[][] { new int[] { 0x8000, 0x8000, 2 },
                    new int[] { 0x10000, 0x10000, 3 }, new int[] { 0x20000, 0x10000, 3 } }); 
                }

                // When begin or erase fails, or a write fails, no header is written and the box is
                // not rebooted; the dialog stays open.
                if (eraseOK)
                {
                    str = this.TryFindResource("Message.BeginWrite")?.ToString() ?? "开始写入";
                    UpdateProgressBar.Value = 0;
                    UpdateProgressBar.Maximum = bs.Length;
                    ShowLog(str);

                    int pos = 0;
                    // Chunks are 0x10000 bytes except the last. Example: a 0x18000-byte image is
                    // sent as 0x10000 bytes at 0x8000, then in a new 0x8000-byte buffer at
                    // 0x18000. A failed write breaks out with r holding the error.
                    byte[] datas = new byte[0x10000];
                    while (pos < bs.Length)
                    {
                        if (bs.Length - pos < 0x10000)
                        {
                            datas = new byte[bs.Length - pos];
                        }
                        Buffer.BlockCopy(bs, pos, datas, 0, datas.Length);
                        r = sdk.UpgradeWrite(dev, datas, 0x8000 + pos, datas.Length, (idx) => 
                        {
                            // The callback's idx is treated as an absolute flash address, so
                            // subtracting the 0x8000 base gives bytes written, matching Maximum =
                            // bs.Length. The empty Background-priority dispatcher call lets
                            // pending rendering run, so the bar repaints during this blocking
                            // loop.
                            UpdateProgressBar.Value = idx-0x8000;
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                        });
                        if (r?.Reason != FailReason.NoError)
                            break;
                        pos += datas.Length;
                    }
                }
                // eraseOK is false when UpgradeBegin or any erase failed; otherwise r holds the
                // result of the last chunk written.
                if (!eraseOK || r?.Reason != FailReason.NoError)
                {
                    ShowLog("Text.Error");
                    return;
                }

                //固件包attribute页
                byte[] attr = new byte[256];
                // Bytes of the 256-byte header that are not set below stay 0xFF.
                for (int i = 0; i < 256; i++)
                    attr[i] = 0xFF;

                //四字节固件数据长度
                attr.FillAt((uint)0x8000, 0x00, DataIntType._4byte).
                FillAt((uint)bs.Length, 0x04, DataIntType._4byte);

                //固件校验和，计算方式：字节求和与四字节求和
                uint sum1 = 0, sum2 = 0;
                // sum1 adds every byte; sum2 adds one word, read by BitConverter, at each offset
                // divisible by 4. Example: a 6-byte image adds bytes 0–5 to sum1 and adds two
                // words to sum2, from offsets 0 and 4.
                for (int i = 0; i < bs.Length; i++)
                {
                    sum1 += bs[i];
                    if (i % 4 == 0)
                    {
                        // BitConverter.ToUInt32 needs four bytes from i, so the last partial word
                        // of an image whose length is not a multiple of 4 is padded with zeros.
                        byte[] word = new byte[4];
                        Buffer.BlockCopy(bs, i, word, 0, Math.Min(4, bs.Length - i));
                        sum2 += BitConverter.ToUInt32(word, 0);
                    }
                }
                // Both sums are stored with the 2-byte field type, at offsets 0x08 and 0x0C.
                attr.FillAt(sum1, 0x08, DataIntType._2byte).
                    FillAt(sum2, 0x0c, DataIntType._2byte);

                //保留
                attr.FillAt((uint)0x20007FFC, 0x10, DataIntType._4byte).FillAt((uint)305419896, 0x14, DataIntType._4byte);


                // The header layout is: 0x00 write base, 0x04 image length, 0x08 and 0x0C sums,
                // 0x10 and 0x14 fixed values, 0x18 and 0x19 fixed bytes, 0x1A name length, and
                // from 0x1C the name.
                attr[0x18] = 5;
                attr[0x19] = 28;//开始写入的度值
                byte[] nameBinFile = null;
                // Embedded packages store their resource name without the "FendaRix.Resources."
                // prefix; files store just the file name, UTF-8 encoded.
                if (BinFileName.StartsWith("FendaRix.Resources"))
                    nameBinFile = Encoding.UTF8.GetBytes(BinFileName.Replace("FendaRix.Resources.", ""));
                else
                    nameBinFile = Encoding.UTF8.GetBytes(Path.GetFileName(BinFileName));

                //固件文件名长度
                attr.FillAt((ushort)nameBinFile.Length, 0x1a, DataIntType._1byte);
                // The header checksum covers only bytes 0x00–0x1B, summed before the name is
                // copied in, and is passed to UpgradeFinish below.
                sum1 = 0;
                for (int i = 0; i < 0x1c; i++)
                {
                    sum1 += attr[i];
                }

                Buffer.BlockCopy(nameBinFile, 0, attr, 0x1c, nameBinFile.Length);

                // Only the fixed 0x1C bytes plus the name are written, not the whole 256-byte
                // page; for example, a 10-byte name gives a 38-byte write to 0x4004.
                byte[] wData = new byte[0x1c+ nameBinFile.Length];
                Buffer.BlockCopy(attr, 0, wData, 0, wData.Length);

                // Success is logged, and the box rebooted, only when this write and UpgradeFinish
                // both succeed.
                r = sdk.UpgradeWrite(dev, wData, 0x4004, wData.Length, null);

                //设备上的数据索引
                if (r?.Reason == FailReason.NoError)
                    r = sdk.UpgradeFinish(dev, (int)sum1);
                if (r?.Reason != FailReason.NoError)
                {
                    ShowLog("Text.Error");
                    return;
                }

                str = this.TryFindResource("Message.WriteFinish")?.ToString() ?? "升级成功";
                ShowLog(str);

                //不同通道数需要导入eq模块
                if (BinFileName.StartsWith("FendaRix.Resources"))
                {
                    // Only embedded packages import EQ data, using the first resource ending in
                    // .eq8; ImportEQFile relies on LastBinMoreChannel from the last ReScan.
                    string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                    var nameDefault = names.FirstOrDefault(x => x.EndsWith(".eq8"));
                    if (!StringUtil.IsNullOrEmpty(nameDefault))
                    {
                        ImportEQFile(nameDefault);
                    }
                }

                //重启到运行区
                Thread.Sleep(1000);
                // The one-second pause runs on the UI thread before the reboot request. The reboot
                // result is not checked, and the dialog closes either way.
                sdk.UpgradeReboot(dev);

                CloseMe();
            }
        }

        #endregion

        #region
        //读bin文件
        protected byte[] ReadBinFile(string path)
        {
            // Names starting with "FendaRix.Resources" are read as manifest resources of this
            // assembly; anything else is treated as a file path. Any exception or a missing file
            // yields an empty array, which callers treat as a read failure.
            if (path.StartsWith("FendaRix.Resources"))
            {
                try
                {
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path))
                    {
                        using (var br = new BinaryReader(stream))
                        {
                            return br.ReadBytes((int)stream.Length);
                        }
                    }
                }
                catch
                {
                    return new byte[0];
                }
            }
            else
            {
                FileInfo fi = new FileInfo(path);
                if (fi.Exists)
                {
                    try
                    {
                        using (FileStream fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read))
                        {
                            using (var reader = new BinaryReader(fs))
                            {
                                return reader.ReadBytes((int)(fi.Length));
                            }
                        }
                    }
                    catch
                    {
                        return new byte[0];
                    }
                }
            }

            return new byte[0];
        }

        /// <summary>
        /// Erases each region through UpgradeErase and logs its address and size in hex. It keeps
        /// going after a failed region so every result is logged, and returns false if any region
        /// failed.
        /// </summary>
        protected bool Erase(IAudioDevice dev, IDeviceSDK sdk, int[][] eraseRegions)
        {
            bool r = true;

            var eraseBeginStr = this.TryFindResource("Message.BeginErase")?.ToString() ?? "开始刷除";
            string errStr = this.TryFindResource("Message.EraseFail")?.ToString() ?? "刷除失败";
            string erasedStr = this.TryFindResource("Message.EraseFinish")?.ToString() ?? "刷除完成";

            ShowLog(string.Format("{0}: {1}...", DateTime.Now, eraseBeginStr));
            ErrorEventArgs err;
            for (int i = 0; i < eraseRegions.Length; i++)
            {
                int[] item = eraseRegions[i];
                err = sdk.UpgradeErase(dev, item[0], item[1], (byte)item[2]);
                if (err?.Reason == FailReason.NoError)
                    ShowLog(string.Format("{0:X4} size:{1:X4} {2}", item[0], item[1], erasedStr));
                else
                {
                    ShowLog(string.Format("{0:X4} size:{1:X4} {2}", item[0], item[1], errStr));
                    r = false;
                }
            }

            return r;
        }

        //flash读校验
        private bool Verify(IAudioDevice dev, IDeviceSDK sdk, byte[] orig, uint address)
        {
            // Reads flash in 1024-byte blocks from address and compares them with orig, stopping
            // at the first mismatch or failed read. Example: a 2500-byte file gives count = (2500
            // + 1023) / 1024 = 3 reads. In the third read only bytes 2048–2499 are compared, and
            // the length check skips the rest of the block.
            uint bufferLen = 1024;

            var beginStr = this.TryFindResource("Message.BeginVerify")?.ToString() ?? "开始校验";
            string errStr = this.TryFindResource("Message.VerifyFail")?.ToString() ?? "校验失败";
            string okStr = this.TryFindResource("Message.VerifyFinish")?.ToString() ?? "校验完成";

            ShowLog(string.Format("{0}: {1}...", DateTime.Now, beginStr));

            ErrorEventArgs err;
            var origLen = (uint)orig.Length;
            var count = (origLen + (bufferLen - 1)) / bufferLen;
            UpdateProgressBar.Maximum = count;
            UpdateProgressBar.Value = 0;
            for (uint i = 0; i < count; i++)
            {
                var pos = i * bufferLen;
                err = sdk.UpgradeRead(dev, (int)(address + pos), (int)bufferLen);
                if (err?.Reason == FailReason.NoError)
                {
                    byte[] data = (byte[])err.Value;
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (j + pos >= orig.Length)
                        {
                            break;
                        }
                        if (data[j] != orig[j + pos])
                        {
                            ShowLog(string.Format("{0}: {1}", DateTime.Now, errStr));
                            return false;
                        }
                    }
                }
                else
                {
                    ShowLog(string.Format("{0}: {1}", DateTime.Now, errStr));
                    return false;
                }
                UpdateProgressBar.Value++;
                // Yielding to the dispatcher every tenth block lets the progress bar repaint
                // during the loop.
                if (i % 10 == 0)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                }
            }
            ShowLog(string.Format("{0}: {1}", DateTime.Now, okStr));
            return true;
        }

        protected void ImportEQFile(string FlashFileName)
        {
            // The channel flag comes from ReScan; without it the flash layout cannot be chosen, so
            // nothing is erased or written.
            if (!LastBinMoreChannel.HasValue)
            {
                ShowLog("错误: 不能分析通道数量");
                return;
            }

            // The device and SDK come from the controller field here, not from Context as in
            // BeginUpdate.
            var sdk = controller.SDK;
            var dev = controller.Device;

            byte[] bs = ReadBinFile(FlashFileName);

            string str = null;
            if (bs == null || bs.Length == 0)
            {//文件读取失败
                str = this.TryFindResource("Message.ReadBinFileFail")?.ToString();
                ShowLog(str);
            }
            else //正常
            {

                bool eraseOK = false;
                int[][] eraseRegions;
                // The start address and erase regions depend on the file extension and the channel
                // flag. An .eq8 file goes to 0x66000 on multi-channel firmware and to 0x6E000
                // otherwise; other files go to 0x62000 or 0x6C000.
                int startAddress = LastBinMoreChannel.Value ? 0x62000 : 0x6C000;
                if (FlashFileName.ToLower().EndsWith("eq8"))
                {
                    if (LastBinMoreChannel.Value)
                    {
                        startAddress = 0x66000;
                        eraseRegions = new int[][] {
                            new int[]{0x66000,65536,3},
                            new int[]{ 0x76000,0x1000,1},
                            new int[]{ 0x77000,0x1000,1},
                        };
                    }
                    else
                    {
                        startAddress = 0x6E000;
                        eraseRegions = new int[][] {
                            new int[]{0x6E000,0x1000,1},
                            new int[]{ 0x6F000,0x1000,1},
                            new int[]{ 0x70000,0x1000,1},
                            new int[]{ 0x71000,0x1000,1},
                            new int[]{ 0x72000,0x1000,1},
                            new int[]{ 0x73000,0x1000,1},
                            new int[]{ 0x74000,0x1000,1},
                            new int[]{ 0x75000,0x1000,1},
                            new int[]{ 0x76000,0x1000,1},
                        };
                    }
                }
                else
                {
                    if (LastBinMoreChannel.Value)
                    {
                        eraseRegions = new int[][] {
                            new int[]{ 0x62000,0x10000,3},
                            new int[]{ 0x70000,0x8000,2},
                        };
                    }
                    else
                    {
                        eraseRegions = new int[][] {
                            new int[]{ 0x6C000,0x8000,2},
                            new int[]{ 0x6F000,0x8000,2},
                        };
                    }
                }

                eraseOK = Erase(dev, sdk, eraseRegions);

                if (eraseOK)
                {
                    str = this.TryFindResource("Message.BeginWrite")?.ToString() ?? "开始写入";
                    UpdateProgressBar.Value = 0;
                    UpdateProgressBar.Maximum = bs.Length;
                    ShowLog(str);

                    int pos = 0;
                    // The EQ data is written in 4 KB chunks, smaller than the 64 KB used for
                    // firmware. A failed write stops the import.
                    ErrorEventArgs r = null;
                    byte[] datas = new byte[0x1000];
                    while (pos < bs.Length)
                    {
                        if (bs.Length - pos < 0x1000)
                        {
                            datas = new byte[bs.Length - pos];
                        }
                        Buffer.BlockCopy(bs, pos, datas, 0, datas.Length);

                        // As in BeginUpdate, idx is treated as an absolute address, so subtracting
                        // startAddress gives the progress offset.
                        r = sdk.UpgradeWrite(dev, datas, startAddress + pos, datas.Length, (idx) =>
                        {
                            UpdateProgressBar.Value = idx - startAddress;
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                        });
                        if (r?.Reason != FailReason.NoError)
                            break;
                        pos += datas.Length;
                    }

                    // r would stay null only if the loop never ran, but bs is non-empty here, so
                    // at least one write has run.
                    ShowLog(r?.Reason == FailReason.NoError ? "导入完成" : "Text.Error");
                }
            }
        }
        #endregion

    }
}
