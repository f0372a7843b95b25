/*
 * Sends HTTP requests and returns the whole response body as a UTF-8 string, blocking until it has
 * been read. POST sends a JSON body with a 5-second timeout and an extra "server" header. GET
 * appends the data as a query string. Errors from creating the request or reading the response
 * propagate to the caller as exceptions.
 */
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
            // The length is the UTF-8 byte count, not the character count; "é" is one character
            // but two bytes. It must be set before the request stream is opened.
            request.ContentLength = postBytes.Length;
            // The request stream is closed before GetResponse, so the body has been fully sent by
            // then.
            using (Stream outputStream = request.GetRequestStream())
            {
                outputStream.Write(postBytes, 0, postBytes.Length);
            }

            string retStr;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream resStream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(resStream, encoding))
            {
                retStr = sr.ReadToEnd();
            }

            return retStr;
        }
        public static string HttpGet(string Url, string postDataStr)
        {
            // An empty postDataStr adds no "?"; "a=1" gives Url + "?a=1". The string is appended
            // unescaped, so the caller must encode it.
            HttpWebRequest request = (HttpWebRequest)WebRequest.
          Create(Url + (postDataStr == "" ? "" : "?") + postDataStr);
            request.Method = "GET";
            request.ContentType = "text/html;charset=UTF-8";

            string retString;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream myResponseStream = response.GetResponseStream())
            using (StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8")))
            {
                retString = myStreamReader.ReadToEnd();
            }

            return retString;
        }
    }
}
