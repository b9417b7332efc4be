using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;

namespace VPNConnectionService
{
    /// <summary>
    /// Client of the head-office service: each call posts { operation, className, methodName, parameters }
    /// to the service's URL and reads back { result, parameters } or the exception the service raised.
    /// </summary>
    public class VPNServiceClient
    {
        private readonly string url;

        public VPNServiceClient(string url)
        {
            if (string.IsNullOrEmpty(url))
                throw new InvalidOperationException("The head-office service URL is not configured (ConfigSub #CM644 CURL).");
            this.url = url;
        }

        public object Call(string operation, string className, string methodName, ref object[] parameters)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/octet-stream";
            using (Stream body = request.GetRequestStream())
                formatter.Serialize(body, new object[] { operation, className, methodName, parameters });
            object reply;
            using (WebResponse response = request.GetResponse())
            using (Stream body = response.GetResponseStream())
                reply = formatter.Deserialize(body);
            Exception error = reply as Exception;
            if (error != null)
                throw new Exception(error.Message, error);
            object[] answer = (object[])reply;
            if (parameters != null && answer[1] != null)
                parameters = (object[])answer[1];
            return answer[0];
        }
    }
}
