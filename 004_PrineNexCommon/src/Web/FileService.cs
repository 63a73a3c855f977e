using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;

using PrineNex.Common.Utils;

namespace PrineNex.Common.Web
{
    public class FileService
    {
        /// <summary>
        /// Upload a document for a given account and customer to the WASB Storage using the <see cref="DocumentService"/>.
        /// </summary>
        /// <param name="serviceUri"></param>
        /// <param name="accountId"></param>
        /// <param name="documentId"></param>
        /// <param name="pathToFile"></param>
        /// <param name="fileName"></param>
        /// <param name="contactId"></param>
        /// <param name="contactName"></param>
        public static void Upload(string serviceUri, Guid accountId, Guid documentId, string fileName, string pathToFile, Guid contactId, string contactName)
        {
            byte[] buffer = null;

            // Get the file to bytes and upload them to wasb
            using (var fileStream = File.OpenRead(pathToFile))
            {
                var fileInfo = new FileInfo(pathToFile);
                // The real content type is sent in the custom "ContentType" header, while the HTTP
                // Content-Type stays text/plain.
                var type = FileUtils.GetFileType(fileInfo.Extension);

                Stream fs = fileStream;
                fs.Seek(0, SeekOrigin.Begin);
                // The whole file is read into memory first, so ContentLength can be set before the
                // request stream is opened.
                buffer = new byte[fs.Length];

                var i = 0;
                while (i < fs.Length)
                {
                    buffer[i++] = Convert.ToByte(fs.ReadByte());
                }

                if (!serviceUri.EndsWith("/"))
                    serviceUri = serviceUri + "/";

                var webRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}{1}/{2}{3}", serviceUri, accountId, documentId, fileName));
                webRequest.Method = "POST";
                webRequest.ContentLength = buffer.Length;
                webRequest.ContentType = "text/plain";
                webRequest.Headers.Add("ContentType", type);

                // data for identification
                webRequest.Headers.Add("ContactId", contactId.ToString());
                // Sent as a raw header value, so the name must contain only characters that HTTP
                // headers allow.
                webRequest.Headers.Add("ContactName", contactName);

                using (var outStream = webRequest.GetRequestStream())
                {
                    outStream.Write(buffer, 0, buffer.Length);
                    outStream.Close();
                }
                webRequest.GetResponse().Close();
            }
        }

        /// <summary>
        /// Upload a document for a given account and customer to the WASB Storage using the <see cref="DocumentService"/>.
        /// </summary>
        /// <param name="serviceUri"></param>
        /// <param name="accountId"></param>
        /// <param name="documentId"></param>
        /// <param name="pathToFile"></param>
        /// <param name="fileName"></param>
        public static void Upload(string serviceUri, Guid accountId, Guid documentId, string fileName, string pathToFile)
        {
            // Anonymous uploads are identified by an empty Guid and the name "Unknown".
            Upload(serviceUri, accountId, documentId, fileName, pathToFile, Guid.Empty, "Unknown");
        }

        /// <summary>
        /// Download a document from the WASB Storage
        /// </summary>
        /// <param name="serviceUri"></param>
        /// <param name="accountId"></param>
        /// <param name="documentId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Stream Download(string serviceUri, Guid accountId, Guid documentId, string fileName)
        {
            Stream retValue = new MemoryStream();

            if (!serviceUri.EndsWith("/"))
                serviceUri = serviceUri + "/";

            var request = (HttpWebRequest)WebRequest.Create(string.Format("{0}{1}/{2}{3}", serviceUri, accountId, documentId, fileName));
            // The live response stream is returned, and the caller owns it and must dispose it. A
            // non-success status makes GetResponse throw a WebException.
            var response = request.GetResponse().GetResponseStream();
            if (response.CanRead)
            {
                return response;
            }
            response.Dispose();

            return retValue;
        }

        /// <summary>
        /// Download a document and save it tob the path specified
        /// </summary>
        /// <param name="serviceUri"></param>
        /// <param name="accountId"></param>
        /// <param name="documentId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static void Download(string serviceUri, Guid accountId, Guid documentId, string fileName, string pathToSave)
        {
            var stream = Download(serviceUri, accountId, documentId, fileName);
            if (stream.CanRead)
            {
                // Create truncates the file, so an existing file at this path is replaced
                // entirely.
                var fs = File.Open(pathToSave, FileMode.Create);
                int i;
                byte[] buffer = new byte[8192];
                while ((i = stream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    fs.Write(buffer, 0, i);
                }
                fs.Close();
            }
            stream.Close();
            return;
        }

        /// <summary>
        /// Deletes a Blob identified by filename, account and customer from the BLOB service
        /// </summary>
        /// <param name="serviceUri"></param>
        /// <param name="accountId"></param>
        /// <param name="documentId"></param>
        /// <param name="fileName"></param>
        public static void Delete(string serviceUri, Guid accountId, Guid documentId, string fileName)
        {

            if (!serviceUri.EndsWith("/"))
                serviceUri = serviceUri + "/";
            var webRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}{1}/{2}{3}", serviceUri, accountId, documentId, fileName));
            // Deletion goes through POST with an empty body to the same address as the document,
            // not through an HTTP DELETE.
            webRequest.Method = "POST";
            webRequest.ContentLength = 0;

            // A failing status throws from GetResponse, so reaching this point means the service
            // accepted the request.
            using (var webResponse = webRequest.GetResponse() as HttpWebResponse)
            {
                var response = webResponse.StatusCode;
            }

        }
    }
}
