/*
 * Converts between objects and JSON text with DataContractJsonSerializer, passing UTF-8 bytes
 * through an in-memory stream.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace ACME.Web
{
    public class JsonHelper
    {
        /// <summary>
        /// T, not the runtime type of jsonObject, selects the data contract that is written.
        /// </summary>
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
                // The serializer writes UTF-8 bytes, which are decoded here into the returned
                // string.
                jsonString = Encoding.UTF8.GetString(stream.ToArray());
            }
            return jsonString;
        }
        public static T JsonToObject<T>(string json,Encoding encoding)
        {
            T obj = default(T);
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            // The JSON text is turned back into UTF-8 bytes for the serializer to read.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // Malformed JSON raises an exception instead of leaving default(T).
                obj=(T)ser.ReadObject(stream);
            }
            return obj;
        }
    }

}
