/*
 * Dialog that offers a program update; Setup must be called with the current software info and a
 * check result before it is used. The first click on the update button downloads through
 * UpdateHelper. When the download finishes, the file's size and hash are checked, the running
 * executable is moved aside, and the download is copied into its place. After that succeeds,
 * Updated turns the same button into a restart. Cancel stays disabled whenever the result demands
 * a forced update.
 */
using ACME.Web;
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using ACME.Base;
using ACME.ViewModel;

namespace ACME
{
    /// <summary>
    /// UpdatePC.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePC : Window
    {
        /// <summary>
        /// Setup assigns these; Updated switches the update button from download to restart.
        /// </summary>
        SoftwareInfo Info;
        CheckUpdateResult Result;
        bool Updated;

        public UpdatePC()
        {
            InitializeComponent();
        }


        public void Setup(SoftwareInfo info, CheckUpdateResult param)
        {
            this.Info = info;
            this.Result = param;
            // A forced update cannot be dismissed with Cancel.
            this.btnCancel.IsEnabled = !param.MustForceUpdate;
            this.DataContext = Result;
            this.txtCurrVer.Text = info.Version.ToString();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (!Updated)
            {
                var updateHelper = new UpdateHelper();
                // Only WAITING starts a download; with no update or no URL, the dialog stays as it
                // is.
                if (updateHelper.DownloadNewer(Info, Result) == CheckUpdateValue.WAITING)
                {
                    progress.Value = 0;
                    progress.Maximum = 100;
                    // Both buttons stay disabled until the finally in DownloadCompleted re-enables
                    // them.
                    btnCancel.IsEnabled = btnUpdate.IsEnabled = false;

                    updateHelper.DownloadPercent = (e1) =>
                    {
                        // ProgressPercentage runs from 0 to 100, matching Maximum.
                        progress.Value = e1.ProgressPercentage;
                    };

                    updateHelper.DownloadCompleted = (e1) =>
                    {
                        try
                        {
                            // Errors and cancellation end the handler early; the finally below
                            // still re-enables the buttons.
                            if (e1.Error != null)
                            {
                                this.message.Text = e1.Error.Message;
                                return;
                            }
                            if (e1.Cancelled)
                            {
                                this.message.Text = this.TryFindResource("S_UPDATEUSERCANCEL").ToString();
                                return;
                            }

                            // The same path DownloadNewer writes to.
                            string expect = Info.ExePath + @"\" + Info.TempExeName;
                            if (File.Exists(expect))
                            {
                                using (var md5 = MD5.Create())
                                {
                                    using (var sha1 = SHA1.Create())
                                    {
                                        using (var stream = File.OpenRead(expect))
                                        {
                                            // Size is checked first, so a mismatch fails without
                                            // any hashing.
                                            if (Result.FileSize != stream.Length)
                                            {
                                                this.message.Text = this.TryFindResource("S_FILECHECKCODEFAIL").ToString();
                                                return;
                                            }
                                            bool pass = false;
                                            // SHA1 is used when the server sent one, and MD5 only
                                            // without SHA1; when neither hash branch applies, the
                                            // size check alone decides. Only one hash is computed,
                                            // so the stream is still at its start.
                                            if (!StringUtil.IsNullOrEmpty(Result.SHA1))
                                            {
                                                var sha1bytes = sha1.ComputeHash(stream);
                                                pass = Result.SHA1.ToLower() == BitConverter.ToString(sha1bytes).Replace("-", "").ToLower();
                                            }
                                            else if (!StringUtil.IsNullOrEmpty(Result.MD5) && !Result.MD5.Equals("00000000000000000000000000000000", StringComparison.OrdinalIgnoreCase))
                                            {
                                                var md5bytes = md5.ComputeHash(stream);
                                                pass = Result.MD5.ToLower() == BitConverter.ToString(md5bytes).Replace("-", "").ToLower();
                                            }
                                            else
                                            {
                                                pass = true;
                                            }
                                            if (!pass)
                                            {
                                                this.message.Text = this.TryFindResource("S_FILECHECKCODEFAIL").ToString();
                                                this.btnCancel.IsEnabled = !Result.MustForceUpdate;
                                                return;
                                            }

                                            this.message.Text = this.TryFindResource("S_FILECHECKCODEPASS").ToString();
                                        }
                                    }
                                }
                                string oldPath = Info.ExePath + @"\" + Info.RenameExeName;
                                // A leftover from an earlier update is deleted so the move below
                                // has a free target.
                                if (File.Exists(oldPath))
                                    File.Delete(oldPath);
                                try
                                {
                                    // A failed move is ignored; the copy below then throws because
                                    // File.Copy does not overwrite, and the outer catch shows that
                                    // message.
                                    File.Move(Info.FullPath, oldPath);
                                }
                                catch { }
                                
                                // The download stays in place under TempExeName after the copy.
                                File.Copy(expect, Info.FullPath);
                            }
                            else
                            {
                                this.message.Text = this.TryFindResource("S_FILECHECKCODEFAIL").ToString();
                                return;
                            }
                            // Set only after the copy succeeds, so a later click restarts instead
                            // of downloading again.
                            this.Updated = true;
                            btnUpdate.Content = this.TryFindResource("S_SOFTWARERESTART").ToString();
                        }
                        catch (Exception ex)
                        {
                            this.message.Text = ex.Message;
                        }
                        finally
                        {
                            // Runs on every exit, the early returns included.
                            btnUpdate.IsEnabled = true;
                            btnCancel.IsEnabled = !Result.MustForceUpdate;
                        }
                    };
                }
            }
            else
            {
                {
                    // Starts Environment.ProcessPath again with no arguments through the shell,
                    // then ends this process with exit code 0.
                    var process = new System.Diagnostics.Process();
                    process.StartInfo = new System.Diagnostics.ProcessStartInfo(Environment.ProcessPath, "");
                    process.StartInfo.UseShellExecute = true;
                    process.Start();
                    System.Environment.Exit(0);
                }
            }
        }
    }
}
