using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using PrineNex.Common.Utils;

namespace PrineNex.Common.Web
{
    /// <summary>
    /// HTTP helpers: credentials for a web address, and XML (data contract) requests.
    /// </summary>
    public static class WebUtils
    {
        /// <summary>
        /// The credentials used for requests to the address: those of the current user.
        /// </summary>
        public static ICredentials GetHttpCredentials(string url)
        {
            return GetHttpCredentials(new Uri(url));
        }

        public static ICredentials GetHttpCredentials(Uri uri)
        {
            return CredentialCache.DefaultCredentials;
        }

        /// <summary>
        /// Sends a GET request and reads the XML answer as T. A failing request throws its
        /// WebException.
        /// </summary>
        public static T SendHttpGetRequest<T>(Uri uri, Dictionary<HttpRequestHeader, string> header)
        {
            HttpWebRequest request = CreateRequest(uri, "GET", header);
            return ReadResponse<T>(request);
        }

        /// <summary>
        /// Sends data as an XML POST body and reads the XML answer as T.
        /// </summary>
        public static T SendHttpPostRequest<T>(Uri uri, object data, Dictionary<HttpRequestHeader, string> header)
        {
            HttpWebRequest request = CreateRequest(uri, "POST", header);
            byte[] body = BinaryUtils.SerializeObject(data, Serializer.XML) ?? new byte[0];
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return ReadResponse<T>(request);
        }

        private static HttpWebRequest CreateRequest(Uri uri, string method, Dictionary<HttpRequestHeader, string> header)
        {
            HttpWebRequest request = WebRequest.CreateHttp(uri);
            request.Method = method;
            request.ContentType = "application/xml";
            request.Accept = "application/xml";
            request.Credentials = GetHttpCredentials(uri);
            if (header != null)
            {
                foreach (KeyValuePair<HttpRequestHeader, string> pair in header)
                {
                    request.Headers[pair.Key] = pair.Value;
                }
            }
            return request;
        }

        private static T ReadResponse<T>(HttpWebRequest request)
        {
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                byte[] content = BinaryUtils.StreamToArray(stream);
                if (content.Length == 0)
                    return default(T);
                return BinaryUtils.DeserializeObject<T>(content, Serializer.XML);
            }
        }
    }
}
