using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ACME.Web
{
    public class JsonHelper
    {
        public static string ObjectToJson<T>(object jsonObject,Encoding encoding=null)
        {
            if(encoding==null){
                encoding=Encoding.UTF8;
            }
            string jsonString = String.Empty;
            //创建一个stream存储Json字符串
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            using  (MemoryStream stream = new MemoryStream())
            {
                ser.WriteObject(stream, jsonObject);
                jsonString = encoding.GetString(stream.ToArray());
            }
            return jsonString;
        }
        public static T JsonToObject<T>(string json,Encoding encoding)
        {
            T obj = System.Activator.CreateInstance<T>();//创建类型T的实例
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream(encoding.GetBytes(json)))
            {
                obj=(T)ser.ReadObject(stream);
            }
            return obj;
        }
    }

}
