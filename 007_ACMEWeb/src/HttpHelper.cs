using System.Text;
using System.Net;
using System.IO;

namespace ACME.Web
{
    class HttpHelper
    {
        public static string HttpPost(string Url, string postDataStr)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Timeout = 5000;
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Headers.Add("server", "true");
            Encoding encoding = Encoding.UTF8;
            byte[] postBytes = encoding.GetBytes(postDataStr);
            request.ContentLength = postBytes.Length;
            Stream outputStream = request.GetRequestStream();
            outputStream.Write(postBytes, 0, postBytes.Length);
            outputStream.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream resStream = response.GetResponseStream();
            StreamReader sr = new StreamReader(resStream, encoding);
            string retStr = sr.ReadToEnd();
            sr.Close();
            resStream.Close();

            return retStr;
        }
        public static string HttpGet(string Url, string postDataStr)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.
          Create(Url + (postDataStr == "" ? "" : "?") + postDataStr);
            request.Method = "GET";
            request.ContentType = "text/html;charset=UTF-8";

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream myResponseStream = response.GetResponseStream();
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
            string retString = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            myResponseStream.Close();

            return retString;
        }
    }
}
