/*
 * Asks an update server whether the running program or the connected hardware has a newer version,
 * and downloads a new executable in the background. GetSoftwareInfo describes the entry assembly
 * and applies the -local and -remote switches to the static host, so it should run before any
 * server call. The static lastLogId links the calls: the software check stores the id the server
 * returns, and the hardware check and UploadBootLog send it back. DownloadNewer fetches the file a
 * result names and forwards progress and completion to the instance's delegates.
 */
using ACME.Base;
using ACME.Rex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace ACME.Web
{
    /// <summary>
    /// 通用返回检查更新结果体
    /// </summary>
    public class CheckUpdateResult
    {
        /// <summary>
        /// 获取检查更新状态
        /// </summary>
        public CheckUpdateValue Result { get; set; }
        /// <summary>
        /// 获取一个值，该值指示是否有更新
        /// </summary>
        public bool HasUpdate;
        /// <summary>
        /// 获取一个值，该值指示是否需要强制更新
        /// </summary>
        public bool MustForceUpdate;
        /// <summary>
        /// 获取或设置当前软件类型
        /// </summary>
        public SoftwareType Type;
        /// <summary>
        /// 获取或设置可用更新软件版本
        /// </summary>
        public Version AvailableVersion { get; set; }
        /// <summary>
        /// 获取或设置可用更新下载连接
        /// </summary>        
        public string DownloadURL { get; set; }
        /// <summary>
        /// 获取或设置更新描述
        /// </summary>
        public string UpdateDescription { get; set; }
        /// <summary>
        /// 获取或设置可用更新软件的文件尺寸
        /// </summary>
        public long FileSize { get; set; }
        /// <summary>
        /// 获取或设置可用更新软件的MD5
        /// </summary>
        public string MD5 { get; set; }
        /// <summary>
        /// 获取或设置可用更新软件的SHA1
        /// </summary>
        public string SHA1 { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMessage;
        /// <summary>
        /// 日志id，从服务器返回，提交log时使用；
        /// </summary>
        public int LogId { get; set; }
        /// <summary>
        /// 返回函数返回信息
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("返回状态:" + Result);
            if (MustForceUpdate)
                builder.Append(string.Format("强制更新 {0}", AvailableVersion));
            else if (HasUpdate)
                builder.Append(string.Format("有更新 {0}", AvailableVersion));
            else
                builder.Append("已经最新版");
            // The download line depends on HasUpdate alone, so a forced result with HasUpdate
            // false prints none.
            if (HasUpdate)
            {
                builder.Append('\n');
                builder.Append(string.Format("下载地址:{0}, 文件大小:{1}, MD5:{2}", DownloadURL, FileSize, MD5));
            }
            return builder.ToString();
        }
    }



    /// <summary>
    /// SUCCESS is the first member and so the enum default, which a result deserialized without a
    /// Result value ends up with.
    /// </summary>
    public enum CheckUpdateValue
    {
        /// <summary>
        /// 执行成功
        /// </summary>
        SUCCESS,
        /// <summary>
        /// 网络不可用
        /// </summary>
        NET_FAIL,
        /// <summary>
        /// 从服务器获取更新信息失败
        /// </summary>
        INFO_FAIL,
        /// <summary>
        /// 正在下载
        /// </summary>
        WAITING,
    }


    /// <summary>
    /// 自动更新器
    /// </summary>
    public class UpdateHelper
    {

        /// <summary>
        /// GetSoftwareInfo rewrites both strings together; host prefixes the API paths, and
        /// hostWithSlash prefixes relative download URLs.
        /// </summary>
        public static string host = "http://upgrade.example:8000";
        public static string hostWithSlash = "http://upgrade.example:8000/";
        /// <summary>
        /// Null until a software check stores an id. It is static, so every caller in the process
        /// shares it.
        /// </summary>
        static int? lastLogId = null;
        /// <summary>
        /// 获取当前运行软件的信息
        /// </summary>
        /// <returns></returns>
        public static SoftwareInfo GetSoftwareInfo()
        {
            var args = Environment.GetCommandLineArgs();
            // The switches are checked in order, so with both present -remote wins.
            if (args.Any(x => x.Equals("-local", StringComparison.OrdinalIgnoreCase))) {
                host = "http://localhost:8150";
                hostWithSlash = host + "/";
            }
            if (args.Any(x => x.Equals("-remote", StringComparison.OrdinalIgnoreCase))) {
                host = "http://upgrade.example:8000";
                hostWithSlash = host + "/";
            }
                    
            var entry=Assembly.GetEntryAssembly();
            SoftwareInfo softwareInfo = new SoftwareInfo();
            softwareInfo.Type = SoftwareType.THIS_EXE;
            softwareInfo.FullPath = entry.Location;
            softwareInfo.ExeName = Path.GetFileName(softwareInfo.FullPath);
            softwareInfo.PureName = Path.GetFileNameWithoutExtension(softwareInfo.FullPath);          
            softwareInfo.ExePath = Path.GetDirectoryName(softwareInfo.FullPath);
            // Both names sit in ExePath: UpdatePC moves the running file to RenameExeName, and
            // DownloadNewer saves the download as TempExeName.
            softwareInfo.RenameExeName = "temp_old.tmp";//更新时当前运行的EXE改名为
            softwareInfo.TempExeName = "newer.exe";//下载的新的EXE 临时文件名
            /*==============================================*/
            //软件特征码
            /*==============================================*/
            softwareInfo.OEMHigh = BuildProperties.OEMCustomIdHigh;
            // A new array filled element by element, so the info does not share the build-time
            // array.
            softwareInfo.OEMLow = new int[BuildProperties.OEMCustomIdLow.Length];
            for (int z = 0; z < softwareInfo.OEMLow.Length; z++)
            {
                softwareInfo.OEMLow[z] = BuildProperties.OEMCustomIdLow[z];
            }           
            //tagString
            softwareInfo.TagString = BuildProperties.OEMTag;
            //版本信息
            softwareInfo.Version = entry.GetName().Version;
            //文件尺寸MD5 SHA1
            using (MD5 md5 = MD5.Create())
            {
                using (SHA1 sha1 = SHA1.Create())
                {
                    using (FileStream fsRead = File.OpenRead(softwareInfo.FullPath))
                    {
                        softwareInfo.FileSize = fsRead.Length;
                        // Hashes are lower-case hex without dashes, e.g. bytes AB 01 become
                        // "ab01".
                        softwareInfo.SHA1 = System.BitConverter.ToString(sha1.ComputeHash(fsRead)).Replace("-", "").ToLower();
                        // The stream is rewound because the first hash read it to the end; without
                        // this, the MD5 would be of no data.
                        fsRead.Position = 0;
                        softwareInfo.MD5 = System.BitConverter.ToString(md5.ComputeHash(fsRead)).Replace("-", "").ToLower();
                    }
                }
            }
            return softwareInfo;
        }

        /// <summary>
        /// 检查更新返回信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static CheckUpdateResult GetUpdateInfo(SoftwareInfo info)
        {
            // Serialized with Json.NET defaults, so the server receives SoftwareInfo's public
            // member names.
            string json = JsonConvert.SerializeObject(info);
            string response = null;
            try
            {        
                response = HttpHelper.HttpPost(host + "/api/UpdateManage/software", json);
                // A "404" body counts as the server being offline and is reported as NET_FAIL,
                // like any thrown network error.
                if(response == "404"){
                    throw new Exception("升级服务器不在线");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Only this path fills ErrMessage, with the URL and the exception text; the other
                // failures leave it null.
                return new CheckUpdateResult { Result = CheckUpdateValue.NET_FAIL, ErrMessage = "访问地址:"+host + "/api/UpdateManage/software, 错误信息:" + ex.Message };
            }
            try
            {
                // An unparsable body, a missing code or a wrong type lands in the catch below and
                // becomes INFO_FAIL.
                JObject o = (JObject)JsonConvert.DeserializeObject(response);
                int code = (int)o.GetValue("code");
                if (code == 0)//无更新
                {
                    try
                    {
                        // For code 0, data is read as the log id; when it is missing or not an
                        // integer, the earlier lastLogId is kept.
                        lastLogId = (int)o.GetValue("data");
                    }
                    catch
                    {

                    }
                    return new CheckUpdateResult
                    {
                        Result = CheckUpdateValue.SUCCESS,
                        HasUpdate = false
                    };
                }
                else if (code == 1)//有更新
                {
                    // For code 1, data holds the whole result, HasUpdate and MustForceUpdate
                    // included, so those come from the server; fields it omits keep their
                    // defaults.
                    var returnValue = o.GetValue("data").ToObject<CheckUpdateResult>();                    
                    // An omitted LogId stores 0, not null.
                    lastLogId = returnValue.LogId;
                    return returnValue;
                }
                else
                {
                    return new CheckUpdateResult { Result = CheckUpdateValue.INFO_FAIL };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new CheckUpdateResult { Result = CheckUpdateValue.INFO_FAIL };
            }
        }


        /// <summary>
        /// 检查更新返回信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static CheckUpdateResult GetUpdateInfo(HardwareInfo info)
        {
            // Attaches the id from the latest software check, or null if there was none; this
            // method never changes lastLogId.
            info.LastLogId = lastLogId;
            string json = JsonConvert.SerializeObject(info);            
            string response = null;
            try
            {
                // A "404" body is not special here; it fails the JObject cast below and becomes
                // INFO_FAIL.
                response = HttpHelper.HttpPost(host + "/api/UpdateManage/hardware" , json);
            }
            catch (Exception)
            {
                return new CheckUpdateResult { Result = CheckUpdateValue.NET_FAIL };
            }
            try
            {
                JObject o = (JObject)JsonConvert.DeserializeObject(response);
                int code = (int)o.GetValue("code");
                if (code == 0)//无更新
                {
                    return new CheckUpdateResult
                    {
                        Result = CheckUpdateValue.SUCCESS,
                        HasUpdate = false
                    };
                }
                else if (code == 1)//有更新
                {
                    // Unlike the software check, this path does not store the returned LogId.
                    return o.GetValue("data").ToObject<CheckUpdateResult>();
                }
                else
                {
                    return new CheckUpdateResult { Result = CheckUpdateValue.INFO_FAIL };
                }
            }
            catch (Exception)
            {
                return new CheckUpdateResult { Result = CheckUpdateValue.INFO_FAIL };
            }
        }

        /// <summary>
        /// Sends lastLogId, null when no check has stored one, with the log text. A failed post is
        /// returned as "error:" plus the message, not thrown.
        /// </summary>
        public static string UploadBootLog(string logText) {
            string data = JsonConvert.SerializeObject(new JObject {
                ["LastLogId"] = lastLogId,
                ["LogText"] = logText,
            });
            try {                
                HttpHelper.HttpPost(host + "/api/UpdateManage/UploadLog", data);
                return "ok"; 
            }
            catch (Exception ex) {
                return "error:" + ex.Message;
            }            
        }
        
        
        /// <summary>
        /// The WebClient event handlers below call these; events raised while a delegate is null
        /// are dropped.
        /// </summary>
        public Action<DownloadProgressChangedEventArgs> DownloadPercent;

        public Action<AsyncCompletedEventArgs> DownloadCompleted;

        /// <summary>
        /// 根据检查返回的结果, 自动下载
        /// </summary>
        /// <param name="result"></param>
        /// <param name="info"></param>
        public CheckUpdateValue DownloadNewer(SoftwareInfo info, CheckUpdateResult result)
        {
            // INFO_FAIL here means there is nothing to download, not a server failure.
            if (!result.HasUpdate)
                return CheckUpdateValue.INFO_FAIL;
            if (string.IsNullOrEmpty(result.DownloadURL))
                return CheckUpdateValue.INFO_FAIL;
            // Each call creates its own WebClient, so callers use a fresh UpdateHelper per
            // download.
            WebClient client = new WebClient();
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(WebClient_DownloadProgressChanged);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(WebClient_DownloadFileCompleted);
            // DownloadURL is relative to hostWithSlash, e.g. "files/app.exe" is appended to it.
            // The file goes to ExePath plus TempExeName, replacing any earlier download.
            client.DownloadFileAsync(new Uri(hostWithSlash + result.DownloadURL), info.ExePath + "\\" + info.TempExeName);
            // Returns at once; errors, cancellation and success are reported only through
            // DownloadCompleted.
            return CheckUpdateValue.WAITING;
        }
        void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (DownloadCompleted != null)
                DownloadCompleted(e);
        }

        void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (DownloadPercent != null)
                DownloadPercent(e);
        }
    }
    /// <summary>
    /// Same shape as the reply the check methods parse by hand: code and data, plus msg and time.
    /// </summary>
    public struct WebCheckUpdateResult
    {
        public int code;
        public string msg;
        public long time;
        public CheckUpdateResult data;
    }
}
