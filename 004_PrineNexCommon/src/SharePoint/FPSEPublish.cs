/*
 * Talks to a SharePoint server over the FrontPage Server Extensions RPC protocol by posting
 * form-encoded method strings and reading plain-text replies. Most document operations first call
 * UrlToWebUrl, which asks the server root's shtml.dll for the document's web and its path relative
 * to that web, then post their method to that web's author.dll. PutDocument and DeleteDocument
 * take the web name from the caller instead, and MoveDocument posts to the server root. Every
 * request goes through the byte-array SendRequest, which attaches credentials from WebUtils for
 * the target address and returns the reply text. Replies are scanned for key=value lines, success
 * phrases or a msg= error text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using PrineNex.Common.Web;

namespace PrineNex.Common.SharePoint
{
    /// <summary>
    /// Holds no fields; each call builds its own addresses and request bodies, so calls need no
    /// particular order.
    /// </summary>
    internal class FPSEPublish
    {
        #region Public Methods

        public FPSEPublish()
        {
        }

        /// <summary>
        /// builds a webUrl and fileUrl from the uri that is passed in. This class extracts
        /// a few pieces of information it needs like the webUrl and fileUrl after making the
        /// proper method call to http://{server}/_vti_bin/shtml.dll/_vti_rpc using the url+to+web+url
        /// method.
        /// 
        /// fileUrl is the path relative to the webUrl.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="webUrl"></param>
        /// <param name="fileUrl"></param>
        public void UrlToWebUrl(string uri, out string webUrl, out string fileUrl)
        {
            Uri url = new Uri(uri);

            string requestBody = string.Format("method=url+to+web+url&url={0}&flags=0", url.AbsolutePath);
            string response = SendRequest(url.GetLeftPart(UriPartial.Authority) + "/_vti_bin/shtml.dll/_vti_rpc", requestBody);

            // Both values may come back null when a key is missing; a failed request has thrown
            // in SendRequest already.
            if (response == null)
            {
                throw new Exception("No reply from server for " + uri);
            }

            // Each value is read from the first "key=" in the reply up to the next newline, so the
            // same reply string serves both lookups.
            webUrl = GetReturnValue(ref response, "webUrl");
            fileUrl = GetReturnValue(ref response, "fileUrl");
        }

        private string ASCIIToUnicode(string ASCIIString)
        {
            UnicodeEncoding uc = new UnicodeEncoding();

            // Get Unicode bytes from the Unicode string.
            byte[] uniBytes = uc.GetBytes(ASCIIString);

            // Create a byte array to hold the new bytes.
            byte[] ubytes = new byte[uniBytes.Length * 2];

            // Insert the Unicode bytes at every other byte position.
            for (int i = 0; i < uniBytes.Length; i++)
            {
                ubytes[i * 2] = uniBytes[i];
                ubytes[i * 2 + 1] = 0;
            }

            // Convert the new byte[] into a string and return.
            return uc.GetString(ubytes);
        }

        public string PutDocument(string uri, string WebnameOnSharepoint, string FilenameOnSharepoint,
                                string fileName, string metaInfo)
        {
            // The caller supplies the web name and the document path directly, so no URL lookup
            // round trip is made before the upload.
            string response = null, filename = null;

            Uri url = new Uri(uri);
            string name = FilenameOnSharepoint;
            string webname = WebnameOnSharepoint;
            
            //    The document's URL path, as a double-quoted string
            string encodedName = HttpUtility.UrlEncode(name);

            if (metaInfo == null)
            {
                metaInfo = "";
            }

            if (!File.Exists(fileName))
            {
                throw new Exception("Could not find file" + fileName);
            }

            try
            {
                // The request is one text line ending in a newline, followed directly by the raw
                // file bytes; the document name is URL-encoded, while metaInfo is inserted
                // unchanged inside the brackets, so the caller must pass it already in the
                // server's meta_info form.
                string putOptionCreateDir = string.Format("method=put+document:6.0.2.5523&service_name=&document=" +
                                                  "[document_name={0};meta_info=[{1}]]&put_option=createdir" +
                                                  "&comment=&keep_checked_out=false\n", encodedName, metaInfo);

                ASCIIEncoding encoding = new ASCIIEncoding();
                MemoryStream ms = new MemoryStream();
                byte[] bytes = encoding.GetBytes(putOptionCreateDir);
                ms.Write(bytes, 0, bytes.Length); 

                // The file is copied in 4096-byte chunks after the header, so the body holds the
                // header bytes first and then the whole file.
                FileStream fsource = File.OpenRead(fileName);
                
                byte[] buffer = new byte[4096];
               
                int bytesInStream = fsource.Read(buffer, 0, buffer.Length);

                while (bytesInStream > 0)
                {
                    ms.Write(buffer, 0, bytesInStream);

                    bytesInStream = fsource.Read(buffer, 0, buffer.Length);
                }
                fsource.Close();
                string t = url.GetLeftPart(UriPartial.Authority) + webname + "/_vti_bin/_vti_aut/author.dll";
                
                WebUtils.GetHttpCredentials(t);
                
                response = SendRequest(t, ms.ToArray());
               
                ms.Close();
            }
            catch (Exception)
            {
                // Any failure while building or sending the request goes to the caller with its
                // cause.
                throw;
            }

            if (response == null)
            {
                throw new Exception("Could not upload file " + fileName + "\r\n" + uri);
            }

            // All three markers must be present for success; anything else is treated as a server
            // error reply.
            if (response.Contains("document_name=") & response.Contains("\n<li>meta_info") & response.Contains("successfully put document"))
            {
                int start = 0;
                int end = 0;
                // For a reply containing "document_name=Shared
                // Documents/report.doc\n<li>meta_info", the text between the markers is "Shared
                // Documents/report.doc" and the returned name is "report.doc".
                start = response.IndexOf("document_name=") + "document_name=".Length;
                end = response.IndexOf("\n<li>meta_info");
                filename = Path.GetFileName(response.Substring(start, end - start));
            }
            else
            {
                // The error text runs from just after "msg=" up to the next "<", and is thrown
                // together with the address.
                int start = response.IndexOf("msg=") + 4;
                string tempResponse = response.Substring(start);
                int end = tempResponse.IndexOf("<");

                throw new Exception(tempResponse.Substring(0, end) + "\r\n" + uri);
            }

            return filename;
        }

        public void CheckinDocument(string uri)
        {
            Uri url = new Uri(uri);

            string webUrl, fileUrl;
            UrlToWebUrl(uri, out webUrl, out fileUrl);

            // fileUrl is relative to webUrl, so the request goes to the author.dll of the web that
            // UrlToWebUrl reported; only a failed request is reported, through the exception from
            // SendRequest.
            string checkInDocument = string.Format("method=checkin+document:6.0.2.5523&service_name=&document_name={0}&comment=&keep_checked_out=false", HttpUtility.UrlEncode(fileUrl));
            SendRequest(url.GetLeftPart(UriPartial.Authority) + webUrl + "/_vti_bin/_vti_aut/author.dll", checkInDocument);
        }

        public void CheckoutDocument(string uri)
        {
            Uri url = new Uri(uri);

            string webUrl, fileUrl;
            UrlToWebUrl(uri, out webUrl, out fileUrl);

            string checkOut = string.Format("method=checkout+document:6.0.2.5523&service_name=/&document_name={0}&force=0&timeout=0",
                HttpUtility.UrlEncode(fileUrl));
            SendRequest(url.GetLeftPart(UriPartial.Authority) + webUrl + "/_vti_bin/_vti_aut/author.dll", checkOut);
        }

        public void SetDocsMetaInfo(string uri, string metaInfo)
        {
            Uri url = new Uri(uri);

            string webUrl, fileUrl;
            UrlToWebUrl(uri, out webUrl, out fileUrl);

            // metaInfo is placed inside the brackets without encoding, while the document name is
            // URL-encoded.
            string setMetaInfo = string.Format("method=set+document+meta-info:6.0.2.5523&service_name=&document_name={0}&meta_info=[{1}]", HttpUtility.UrlEncode(fileUrl), metaInfo);
            SendRequest(url.GetLeftPart(UriPartial.Authority) + webUrl + "/_vti_bin/_vti_aut/author.dll", setMetaInfo);
        }

        public void ListDocuments(string uri)
        {
            Uri url = new Uri(uri);

            string webUrl, fileUrl;
            UrlToWebUrl(uri, out webUrl, out fileUrl);

            string webUrlPath = url.Segments[url.Segments.Length - 1];
            if (webUrlPath.EndsWith("/"))
            {
                webUrlPath = webUrlPath.Substring(0, webUrlPath.Length - 1);
            }

            string listDocs = string.Format("method=list+documents:6.0.2.5523&service_name=/&listHiddenDocs=false&listExplorerDocs=false&listRecurse=true&listFiles=true&listFolders=true&listLinkInfo=true&listIncludeParent=true&listDerived=false&listBorders=false&listChildWebs=false&initialUrl={0}",
                webUrlPath);
            SendRequest(url.GetLeftPart(UriPartial.Authority) + webUrl + "/_vti_bin/_vti_aut/author.dll", listDocs);
        }

        public bool DeleteDocument(string uri, string WebnameOnSharepoint, string FilenameOnSharepoint, string fileName)
        {
            string response = null;

            Uri url = new Uri(uri);
        
            string webname = WebnameOnSharepoint;

            // The whole address, not a path relative to the web, is encoded and sent as the single
            // entry of url_list.
            string encUri = HttpUtility.UrlEncode(uri);

            try
            {
                string deleteStr = string.Format("method=remove+documents:6.0.2.5523&service_name=/&url_list=[{0}]", encUri);
                response = SendRequest(url.GetLeftPart(UriPartial.Authority) + webname + "/_vti_bin/_vti_aut/author.dll", deleteStr);
            }
            catch (Exception)
            {
                return false;
            }

            // A failed request has thrown and counts as not deleted; only the success text counts
            // as deleted.
            return response != null && response.Contains("successfully removed documents");
        }

        public void GetDocument(string uri)
        {
            Uri url = new Uri(uri);

            string webUrl, fileUrl;
            UrlToWebUrl(uri, out webUrl, out fileUrl);

            string getDocument = string.Format("method=get+document:6.0.2.5523&service_name=/&document_name={0}&old_theme_html=false&force=true&get_option=none&doc_version=&timeout=0",
                HttpUtility.UrlEncode(fileUrl));
            SendRequest(url.GetLeftPart(UriPartial.Authority) + webUrl + "/_vti_bin/_vti_aut/author.dll", getDocument);
        }

        /// <summary>
        /// Returns whether moving the document succeeded.
        /// </summary>
        /// <param name="oldUrl"></param>
        /// <param name="newUrl"></param>
        /// <returns></returns>
        public bool MoveDocument(string oldUrl, string newUrl)
        {
            string oldWebUrl, oldFileUrl;
            UrlToWebUrl(oldUrl, out oldWebUrl, out oldFileUrl);

            string newWebUrl, newFileUrl;
            UrlToWebUrl(newUrl, out newWebUrl, out newFileUrl);

            // The method name and service name are already percent-encoded here, and only the two
            // relative file paths go through UrlEncode; both lookups above are separate round
            // trips made before the move.
            string move = string.Format("method=move+document%3a6.0.2.5523&service_name=%2f&oldUrl={0}&newUrl={1}&url_list=" +
                "[]&rename_option=createdir,migrationsemantics&put_option=edit&docopy=false", 
                HttpUtility.UrlEncode(oldFileUrl), HttpUtility.UrlEncode(newFileUrl));

            // The move is posted to the server root of the old address, not to either document's
            // web.
            string result = SendRequest(new Uri(oldUrl).GetLeftPart(UriPartial.Authority) + "/_vti_bin/_vti_aut/author.dll", move);
            // A non-success HTTP status throws in SendRequest; a reply carrying an error message
            // counts as failure.
            return result != null && !result.Contains("msg=");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any failure, including a non-success HTTP status, throws with the failure as its inner
        /// exception and the request's address in its message.
        /// </summary>
        private string SendRequest(string uri, byte[] postBody)
        {
            string txt = null;
            try
            {
                WebRequest webRequest = WebRequest.Create(uri);

                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                // The server reads this header as well as the standard Content-Type, so both carry
                // the form-encoded type.
                webRequest.Headers.Add("X-Vermeer-Content-Type", "application/x-www-form-urlencoded");
                // Credentials are looked up for each target address, so different webs on one
                // server can use different credentials.
                webRequest.Credentials = WebUtils.GetHttpCredentials(uri);

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    using (MemoryStream ms = new MemoryStream(postBody))
                    {
                        ms.CopyTo(requestStream);
                    }
                }


                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    using (Stream responseStream = webResponse.GetResponseStream())
                    {
                        // The reply is decoded as UTF-8 whatever the server declares, and every
                        // stream and the response are disposed before returning.
                        using (StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            txt = streamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\r\n" + uri, ex);
            }

            return txt;
        }

        private string SendRequest(string uri, string postBody)
        {
            // Text bodies are sent as UTF-8 bytes; for plain ASCII method strings these are the
            // same bytes as the ASCII header built in PutDocument.
            UTF8Encoding encoding = new UTF8Encoding();

            return SendRequest(uri, encoding.GetBytes(postBody));
        }

        private string GetReturnValue(ref string response, string key)
        {
            // For the reply "webUrl=/sites/a\nfileUrl=docs/x.doc\n" and key "webUrl", the match is
            // at 0 and the value starts at 7.
            int iVal = response.IndexOf(key + "=");

            if (-1 == iVal)
            {
                return null;
            }

            iVal += key.Length + 1;

            // Continuing the example, the newline is at 15, so the value is the 8 characters
            // "/sites/a"; the value must be followed by a newline.
            int iEol = response.IndexOf("\n", iVal);
            return response.Substring(iVal, iEol - iVal);
        }

        #endregion
    }
}
