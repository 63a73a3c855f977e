/*
 * Wraps SharePoint web-service calls and an FPSEPublish publisher to check, create and browse
 * document libraries and folders, and to upload, delete and move documents. Static helpers
 * validate naming rules and clean file names before they reach the server. Methods that query the
 * server first assign the static SharePoint.WebServiceSharePointHost, so later calls use that
 * site; CheckListExists and GetListValuesByColumn assign nothing and use whichever site was set
 * last. An upload resolves its paths with GetWebnameAndFileNameOnSharepoint and probes the target
 * with GetObjectType. On a name collision, UploadDocument calls itself with a numbered file name
 * and counts its attempts on the instance.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System;
using System.Collections.Generic;
using static PrineNex.Common.Resources.IQResourceManager;
using PrineNex.Common.Utils;

namespace PrineNex.Common.SharePoint
{
    /// <summary>
    /// The only instance state these methods use is the upload retry counter, so separate instances
    /// keep separate retry sequences.
    /// </summary>
    public class SharePointExplorer
    {
        private Uri _sharePointBaseSite;
        /// <summary>
        /// Counts the renamed upload attempts UploadDocument has made on this instance. Nothing
        /// here resets it, so it keeps growing across uploads that use the same instance.
        /// </summary>
        private int _documentUploadTryNumber;
        private string _documentLibraryRule;
        private string _folderRule;
        private Uri _selectedProjectSite;

        private Uri SharePointBaseSite
        {
            get { return _sharePointBaseSite; }
            set { _sharePointBaseSite = value; }
        }

        private int DocumentUploadTryNumber
        {
            get { return _documentUploadTryNumber; }
            set { _documentUploadTryNumber = value; }
        }

        private string DocumentLibraryRule
        {
            get { return _documentLibraryRule; }
            set { _documentLibraryRule = value; }
        }

        private string FolderRule
        {
            get { return _folderRule; }
            set { _folderRule = value; }
        }

        private Uri SelectedProjectSite
        {
            get { return _selectedProjectSite; }
            set { _selectedProjectSite = value; }
        }

        #region -------------------- CHECKS SECTION --------------------
        
        /// <summary>
        /// Points the shared host at QueryURI and takes the "Url" attribute of the first child node
        /// of the sub-web collection as the root site, always returned with a trailing "/". Having
        /// no sub-web nodes, or no "Url" attribute, ends in an exception that the caller must
        /// handle.
        /// </summary>
        public Uri GetRootServerSiteURI(Uri QueryURI)
        {
            SharePoint.WebServiceSharePointHost = QueryURI.ToString();
            string result =
                Convert.ToString(SharePoint.WebsGetAllSubWebCollection().ChildNodes[0].Attributes["Url"].Value);
            // The trailing slash makes the result compare equal to a site URI that was given with
            // a trailing slash, as CheckSharePointSiteUri requires.
            if (!result.EndsWith("/"))
            {
                result += "/";
            }

            return new Uri(result);
        }
        /// <summary>
        /// True only when the given address is itself the root site the server reports. Any
        /// failure, including a malformed URI or an unreachable server, gives false.
        /// </summary>
        public static bool CheckSharePointSiteUri(string UriToCheck)
        {
            Uri tempUri = null;

            if (!UriToCheck.EndsWith("/"))
            {
                UriToCheck += "/";
            }

            // Unescaping first and escaping both sides later means the comparison is not affected
            // by whether the caller passed "%20" or a literal space.
            UriToCheck = Uri.UnescapeDataString(UriToCheck);

            var explorer = new SharePointExplorer();

            try
            {
                tempUri = explorer.GetRootServerSiteURI(new Uri(UriToCheck));
            }

            catch
            {
                return false;
            }

            // Both sides are escaped the same way and lower-cased, so the comparison ignores case.
            // For example, ".../Site/" given and ".../site/" reported count as a match.
            string tempString = Uri.EscapeUriString(tempUri.ToString());
            UriToCheck = Uri.EscapeUriString(UriToCheck);

            UriToCheck = UriToCheck.ToLower();

            if (tempString.ToLower().Equals(UriToCheck))
            {
                return true;
            }
         
            return false;
        }
        /// <summary>
        /// String wrapper around the instance check. It returns the library URI as text, or "" on
        /// any error. When the list exists but is not a document library, the instance method
        /// returns null, calling ToString on it throws, and the catch turns that into "" as well.
        /// </summary>
        public static string CheckDocumentLibraryExists(string ProjectSite, string DocumentLibraryFolder) 
        {
            string tempreturn = "";
            var explorer = new SharePointExplorer();
            try
            {
                tempreturn = explorer.CheckDocumentLibraryExists(new Uri(ProjectSite), DocumentLibraryFolder).ToString();
            }

            catch
            {
                return "";
            }
            return tempreturn;
        }
        /// <summary>
        /// Unlike CheckDocumentLibraryExists, this wrapper has no catch, so a failed list creation
        /// reaches the caller as an exception.
        /// </summary>
        public static string CreateDocumentLibrary(string ProjectSite, string DocumentLibraryFolder)
        {
            var explorer = new SharePointExplorer();
            return explorer.CreateDocumentLibraryFolder(new Uri(ProjectSite), DocumentLibraryFolder).ToString();
        }
        /// <summary>
        /// The three placeholders are removed before the checks, so their angle brackets don't fail
        /// the rule. What is left must be non-empty, must not start with "_", and must avoid each
        /// listed character, including ".", "-" and ",".
        /// </summary>
        public static bool CheckDocumentLibraryRule(string InputRule)
        {
            //remove allowed variables
            InputRule = InputRule.Replace("<PROJECT_NAME>", "");
            InputRule = InputRule.Replace("<PROJECT_NUMBER>", "");
            InputRule = InputRule.Replace("<COMPANY_NAME>", "");

            //check for illegal characters and starting with "_"
            if (string.IsNullOrEmpty(InputRule) || InputRule.StartsWith("_") || InputRule.Contains(@"/") ||
                InputRule.Contains(@"\") || InputRule.Contains(":") || InputRule.Contains("?") || InputRule.Contains("*")
                || InputRule.Contains("|") || InputRule.Contains(">") || InputRule.Contains("<") || InputRule.Contains("\"") 
                || InputRule.Contains("%") || InputRule.Contains("#") || InputRule.Contains("{") || InputRule.Contains("}") 
                || InputRule.Contains("&") || InputRule.Contains("~") || InputRule.Contains("\x007F") || InputRule.Contains(".") 
                || InputRule.Contains(",") || InputRule.Contains("-") || InputRule.Contains("[") || InputRule.Contains("]") 
                || InputRule.Contains("+") || InputRule.Contains("(") || InputRule.Contains(")") || InputRule.Contains("^"))
            {
                // Example: "<PROJECT_NAME>" alone becomes "" and is rejected.
                // "<PROJECT_NAME>_Docs" becomes "_Docs" and is rejected for its leading
                // underscore.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns each listed character into "_", one character for one, so the length stays the
        /// same. "." and "/" are kept, so extensions and path separators survive, while "\" is
        /// replaced.
        /// </summary>
        public static string WashInvalidSharepointCharacters(string InputString)
        {
            InputString = InputString.Replace("%", "_");
            InputString = InputString.Replace("#", "_");
            InputString = InputString.Replace("{", "_");
            InputString = InputString.Replace("}", "_");
            InputString = InputString.Replace("&", "_");
            InputString = InputString.Replace("~", "_");
            InputString = InputString.Replace("\x007F", "_");
            InputString = InputString.Replace(",", "_");
            InputString = InputString.Replace("[", "_");
            InputString = InputString.Replace("]", "_");
            InputString = InputString.Replace("+", "_");
            InputString = InputString.Replace("(", "_");
            InputString = InputString.Replace(")", "_");
            InputString = InputString.Replace("^", "_");

            InputString = InputString.Replace(@"\", "_");
            InputString = InputString.Replace(":", "_");
            InputString = InputString.Replace("?", "_");
            InputString = InputString.Replace("*", "_");
            InputString = InputString.Replace("|", "_");
            InputString = InputString.Replace(">", "_");
            InputString = InputString.Replace("<", "_");
            InputString = InputString.Replace("\"", "_");

            return InputString;
        }

        ///<summary>
        ///Replaces characters that are not allowed in a SharePoint file name with "_".
        ///</summary>
        ///<returns>the cleaned file name</returns>
        public static string CleanFilenameForSharepoint(string InputString)
        {
            // Unlike WashInvalidSharepointCharacters, this also replaces "." and "/" and leaves
            // "\" alone. An extension is therefore flattened: "a.docx" becomes "a_docx".
            InputString = InputString.Replace("%", "_");
            InputString = InputString.Replace("#", "_");
            InputString = InputString.Replace("{", "_");
            InputString = InputString.Replace("}", "_");
            InputString = InputString.Replace("&", "_");
            InputString = InputString.Replace("~", "_");
            InputString = InputString.Replace("\x007F", "_");
            InputString = InputString.Replace(".", "_");
            InputString = InputString.Replace(",", "_");
            InputString = InputString.Replace("[", "_");
            InputString = InputString.Replace("]", "_");
            InputString = InputString.Replace("+", "_");
            InputString = InputString.Replace("(", "_");
            InputString = InputString.Replace(")", "_");
            InputString = InputString.Replace("^", "_");

            InputString = InputString.Replace(@"/", "_");
            InputString = InputString.Replace(":", "_");
            InputString = InputString.Replace("?", "_");
            InputString = InputString.Replace("*", "_");
            InputString = InputString.Replace("|", "_");
            InputString = InputString.Replace(">", "_");
            InputString = InputString.Replace("<", "_");
            InputString = InputString.Replace("\"", "_");

            return InputString;
        }

        /// <summary>
        /// Deletes the listed characters instead of replacing them, so the name gets shorter. "#",
        /// ",", "^" and "." are kept. Example: "Plan (v2)[final].docx" becomes "Plan v2final.docx".
        /// </summary>
        public static string WashFilenameToUpload(string InputString)
        {
            InputString = InputString.Replace("%", "");
            InputString = InputString.Replace("{", "");
            InputString = InputString.Replace("}", "");
            InputString = InputString.Replace("&", "");
            InputString = InputString.Replace("~", "");
            InputString = InputString.Replace("\x007F", "");
            InputString = InputString.Replace("[", "");
            InputString = InputString.Replace("]", "");
            InputString = InputString.Replace("+", "");
            InputString = InputString.Replace("(", "");
            InputString = InputString.Replace(")", "");

            return InputString;
        }

        //check a rule for invalid characters
        public static bool CheckDocumentFolderRule(string InputRule)
        {
            // Same placeholder removal as CheckDocumentLibraryRule, but then only the folder-name
            // check applies. Single "/" separators and an empty result are allowed here.
            InputRule = InputRule.Replace("<PROJECT_NAME>", "");
            InputRule = InputRule.Replace("<PROJECT_NUMBER>", "");
            InputRule = InputRule.Replace("<COMPANY_NAME>", "");

            return CheckFolderNames(InputRule);
        }

        /// <summary>
        /// Rejects "//" because it would mean an empty folder name between separators. A single "/"
        /// passes as a separator.
        /// </summary>
        public static bool CheckFolderNames(string Folders)
        {
            if (Folders.Contains(@"\") || Folders.Contains(":") || Folders.Contains("?") || Folders.Contains("*")
                || Folders.Contains("|") || Folders.Contains(">") || Folders.Contains(@"//") || Folders.Contains("<") || Folders.Contains("\""))
            {
                return false;
            }

            return true;
        }
        #endregion 

        #region -------------------- UPLOAD/DOWNLOAD SECTION --------------------
        /// <summary>
        /// Removes at most one "/" or "\" from each end: "//a//" becomes "/a/", and "/" becomes "".
        /// An empty string is returned unchanged.
        /// </summary>
        public static string RemoveStartingEndingSlash(string input)
        {
            string temp = input;

            if (temp.StartsWith("/") || temp.StartsWith("\\"))
            {
                temp = temp.Substring(1);
            }

            if (temp.EndsWith("/") || temp.EndsWith("\\"))
            {
                temp = temp.Substring(0, temp.Length - 1);
            }

            return temp;


        }

        /// <summary>
        /// Joins the two parts with "/" only when both are non-empty. When DocumentSubfolders is
        /// null or empty, ProjectSubfolders is returned as given, which may itself be null or
        /// empty.
        /// </summary>
        public static string BuildCombinedSubfolder(string ProjectSubfolders, string DocumentSubfolders)
        {
            string combined = "";

            if (string.IsNullOrEmpty(DocumentSubfolders))
            {
                combined = ProjectSubfolders;
            }

            if (!string.IsNullOrEmpty(DocumentSubfolders) && !string.IsNullOrEmpty(ProjectSubfolders))
            {
                combined = ProjectSubfolders + "/" + DocumentSubfolders;
            }

            if (!string.IsNullOrEmpty(DocumentSubfolders) && string.IsNullOrEmpty(ProjectSubfolders))
            {
                combined = DocumentSubfolders;
            }

            return combined;
        }

        /// <summary>
        /// Creates the list on the site and returns the list's RootFolder (a server-relative path)
        /// resolved against the site URI, ending in "/". The value 101 is passed as the list template.
        /// </summary>
        public Uri CreateDocumentLibraryFolder(Uri BaseURI, string Name)
        {
            // The site URI is normalised to end in "/" so it is used as a folder base, both as the
            // host and as the base of the relative URI below.
            string temp = BaseURI.ToString();
            if (!temp.EndsWith("/"))
            {
                temp = temp + "/";
            }

            // The shared host must point at the target site before the list is created there.
            SharePoint.WebServiceSharePointHost = temp;

            // create the subproject document library  --> LISTS
            string libraryUriString = SharePoint.ListsAddList(Name, "GarraTo Document Library", 101).Attributes["RootFolder"].Value;

            if (!temp.EndsWith("/"))
            {
                temp = temp + "/";
            }

            // Standard Uri resolution applies. If RootFolder starts with "/", it replaces the
            // whole path of the site URI instead of being appended to it.
            return new Uri(new Uri(temp), libraryUriString + "/");
        }
        /// <summary>
        /// Finds the list by name, then confirms through the site's list collection that its
        /// BaseType contains "DocumentLibrary". On success it returns the site URI plus the last
        /// segment of the list's RootFolder and a "/". A failed lookup propagates as an exception.
        /// </summary>
        public Uri CheckDocumentLibraryExists(Uri BaseURI, string Name)
        {
            //Check if Name and maybe the foldername is existing in the known lists
            string temp = BaseURI.ToString();

            if (!temp.EndsWith("/"))
            {
                temp = temp + "/";
            }

            XmlNode XmlSPResult = null;

            string foldername = null;

            try
            {
                SharePoint.WebServiceSharePointHost = temp;

                XmlSPResult = SharePoint.ListsGetList(Name);
            }

            catch
            {
                throw;
            }

            // RootFolder is the list's folder path, and ID is its GUID. The GUID is needed later
            // to find the same list in the list collection.
            string rootFolder = XmlSPResult.Attributes["RootFolder"].Value;
            var ID = new Guid(XmlSPResult.Attributes["ID"].Value);

            // remove all begining characters until the last '/'
            if (rootFolder.Contains("/"))
            {
                // Only the last path segment is kept. For a RootFolder of "web/Docs", foldername
                // is "Docs".
                string[] rootFolderParts = rootFolder.Split('/');
                foldername = rootFolderParts[(rootFolderParts.Length - 1)];
            }


            // The list collection is keyed by InternalName in the form "{GUID}". The upper-case
            // GUID in braces matches that form.
            XmlNode temp2 = SharePoint.SiteDataGetListCollection();

            string path = "//SharePoint/Lists/SharePointServices.SiteData._sList[@InternalName='{" +
                          ID.ToString().ToUpper() + "}']";

            // check for existence
            if (temp2.SelectSingleNode(path).Attributes["BaseType"].Value.Contains("DocumentLibrary") == false)
            {
                // A list that exists but is not a document library gives null rather than a URI.
                return null;
            }

            if (!temp.EndsWith("/"))
            {
                temp = temp + "/";
            }

            return new Uri(temp + foldername + "/");
        }

        /// <summary>
        /// Uploads a document to the document library of a Sharepoint Collaboration site
        /// </summary>
        /// <param name="SharepointSite">Sharepoint Base Uri to the Site</param>
        /// <param name="DocLibUrlToPut">Uri of the document library</param>
        /// <param name="Subfolders">path of subfolders, if needed (like subproject1/subproject2/...)</param>
        /// <param name="Filename">Filename to be uploaded</param>
        /// <param name="FileUrlToGet">Path to file on local disk</param>
        /// <param name="Metadata">Metadata for attachments</param>
        /// <returns>the URL of the uploaded file, an error message or an empty string, if upload failed</returns>
        public string UploadDocument(Uri SharepointSite, Uri DocLibUrlToPut, string Subfolders, string Filename, string FileUrlToGet, string Metadata)
        {
            // These locals are filled through the ref parameters of
            // GetWebnameAndFileNameOnSharepoint.
            string webnameOnSharepoint = "";
            string fileNameOnSharepoint = "";
            string sharepointUrlToUpload = "";
            int objectType = 0;
            string uploadedFilename = "";


            //clean the supplied strings
            // The number added by a previous try keeps its parentheses.
            string retryMarker = " (" + DocumentUploadTryNumber.ToString() + ")";
            // On a retry, the file name carries " (n)" from the previous attempt. Washing the
            // whole name would delete those parentheses, so only the parts before and after the
            // marker are washed. Example: on try 2, "Report (2).docx" becomes wash("Report") + "
            // (2)" + wash(".docx").
            int retryMarkerIndex = DocumentUploadTryNumber > 0 ? Filename.LastIndexOf(retryMarker) : -1;
            Filename = retryMarkerIndex >= 0
                ? WashFilenameToUpload(Filename.Substring(0, retryMarkerIndex)) + retryMarker + WashFilenameToUpload(Filename.Substring(retryMarkerIndex + retryMarker.Length))
                : WashFilenameToUpload(Filename);

            var publisher = new FPSEPublish();

            try
            {
                // Subfolders is passed by ref and comes back ending in "/", unless it was empty or
                // "/". The return value at the end relies on that changed value.
                GetWebnameAndFileNameOnSharepoint(ref SharepointSite, ref DocLibUrlToPut, ref Subfolders, ref Filename, ref sharepointUrlToUpload, ref webnameOnSharepoint, ref fileNameOnSharepoint);

                //check for existence
                objectType = GetObjectType(SharepointSite, DocLibUrlToPut, Subfolders + Filename);


            }

            catch
            {
                // Any exception while resolving paths or probing gives "", the same result as a
                // failed upload.
                return "";
            }

            // The value comes from GetObjectType. 0 means nothing exists at the path, and 1 to 3
            // mean something already occupies that name.
            switch (objectType)
            {
                //New Document, it does not exist
                case 0:

                    //Upload Document New File
                    try
                    {
                        // An empty result from PutDocument is treated as a failed upload and gives
                        // "". Only an exception gives an "Error:" message.
                        if (!string.IsNullOrEmpty(publisher.PutDocument(sharepointUrlToUpload, webnameOnSharepoint, fileNameOnSharepoint, FileUrlToGet, Metadata)))
                        {
                            uploadedFilename = Filename;
                        }
                        else
                        {
                            return "";
                        }
                    }
                    catch (Exception e2)
                     {
                         return "Error:" + e2.Message;
                     }
                    break;

                //File exists, try to solve the problem
                case 1:
                // A folder, a file, or an entry of unknown type with the same name are all handled
                // alike, as a name collision.
                case 2:
                case 3:
                    
                    //if a error occurred try to upload the same filename with a different number up to 500 times
                    DocumentUploadTryNumber++;

                    // The counter was already incremented, so up to 500 renamed names are tried
                    // before giving up.
                    if (DocumentUploadTryNumber > 500)
                    {
                        return "Error: upload retries exhausted";
                    }

                    // Subfolders now ends in "/". Trimming it keeps the recursive call from
                    // appending a second slash.
                    string Subfolders2 = RemoveStartingEndingSlash(Subfolders);

                    //generate a new Filename, with an increased number in paranthesis
                    string newFileNameToUpload = "";

                    // Example: on the first retry, "Report.docx" becomes "Report (1).docx". On the
                    // second, " (1).docx" is replaced by " (2).docx", giving "Report (2).docx".
                    if (DocumentUploadTryNumber.Equals(1))
                    {
                        newFileNameToUpload = Path.GetFileNameWithoutExtension(Filename) + " (" + DocumentUploadTryNumber.ToString() + ")" +
                                              Path.GetExtension(Filename);
                    }
                    else
                    {
                        string oldnumber = " (" + (DocumentUploadTryNumber - 1).ToString() + ")" +
                                              Path.GetExtension(Filename);
                        string newnumber = " (" + DocumentUploadTryNumber.ToString() + ")" +
                                              Path.GetExtension(Filename);

                        if (!Filename.Contains(oldnumber))
                        {
                            newFileNameToUpload = Path.GetFileNameWithoutExtension(Filename) + newnumber;
                        }
                        else
                        {
                        // Otherwise the previous number is swapped in place. If the old marker is
                        // missing, the number is appended to the name without its extension.
                        newFileNameToUpload = Filename.Replace(oldnumber, newnumber);
                        }
                    }

                   // The recursive call reuses this instance, so it sees the raised
                   // DocumentUploadTryNumber, and its result is returned as-is.
                   return UploadDocument(SharepointSite, DocLibUrlToPut, Subfolders2, newFileNameToUpload, FileUrlToGet, Metadata);

                default:
                    return "";
            }

            if (!string.IsNullOrEmpty(uploadedFilename))
            {
                // Builds the address from the library URI, the slash-terminated Subfolders and the
                // name that was actually uploaded, which may carry a " (n)" marker.
                return DocLibUrlToPut + Subfolders + uploadedFilename;
            }
            
            return "";
        }

        /// <summary>
        /// Derives three values by ref: the web path, the library-relative file path, and the full
        /// upload URL. It also rewrites Subfolders in place. Callers such as GetObjectType pass
        /// their locals in a different order, so parameter positions matter more than local names.
        /// </summary>
        public void GetWebnameAndFileNameOnSharepoint(ref Uri SharepointSite, ref Uri DocLibUrlToPut, ref string Subfolders, ref string Filename, ref string SharepoinUrlToUpload, ref string WebnameOnSharepoint, ref string FilenameOnSharepoint)
        {
            // LocalPath is the path part of the site URI, for example "/web/". The trailing slash
            // is removed to give "/web".
            WebnameOnSharepoint = SharepointSite.LocalPath; //%2fwebname/
            if (WebnameOnSharepoint.EndsWith("/"))
            {
                WebnameOnSharepoint = WebnameOnSharepoint.Substring(0, WebnameOnSharepoint.Length - 1);
            }

            // Subfolders gets a separator before the file name is appended. "/" is excluded so the
            // path never gets "//".
            if (!string.IsNullOrEmpty(Subfolders) && !Subfolders.Equals("/"))
            {
                Subfolders = Subfolders + "/";
            }

            string DocLibUrlToPutTemp = DocLibUrlToPut.ToString();
            string SharepointSiteTemp = SharepointSite.ToString();
            // Assumes the library URI starts with the site URI. For a library "<site>Docs/", temp1
            // becomes "Docs/".
            string temp1 = DocLibUrlToPutTemp.Substring(SharepointSiteTemp.Length); //X/webname from X/webname/doclibname (remove the slash at the end)
            FilenameOnSharepoint = temp1 + Subfolders + Filename; // X /webname / doclibname / subfolders / Filename
            if (FilenameOnSharepoint.StartsWith("/"))
            {
                FilenameOnSharepoint = FilenameOnSharepoint.Substring(1);
            }

            // The full URL is built from the rewritten Subfolders, so it already contains the
            // separator.
            SharepoinUrlToUpload = DocLibUrlToPut + Subfolders + Filename;
        }
        
        /// <summary>
        /// deletes a document on a sharepoint site (recursively empty directories are being deleted)
        /// </summary>
        /// <param name="SharepointSite">the URI of the site where the file to be deleted is located</param>
        /// <param name="DocLibUrl">the URI of the document library on ths SP site</param>
        /// <param name="Subfolders">subfolders beneath the document library</param>
        /// <param name="FilenameToDelete">filename that should be deleted</param>
        /// <returns></returns>
        public bool DeleteDocument(Uri SharepointSite, Uri DocLibUrl, string Subfolders, string FilenameToDelete)
        {
            // Filled through the ref parameters of GetWebnameAndFileNameOnSharepoint, just as in
            // UploadDocument.
            string webnameOnSharepoint = "";
            string filenameOnSharepoint = "";
            string sharepointFilenameToDelete = "";
            bool success = false;



            //if Subfolders end with "/" remove that
            if (Subfolders.EndsWith("/"))
            {
                // The trailing slash is removed because GetWebnameAndFileNameOnSharepoint adds one
                // again.
                Subfolders = Subfolders.Substring(0, Subfolders.Length - 1);
            }

            // With no subfolders and a library URI lacking a trailing "/", "/" becomes the
            // separator between library and file. GetWebnameAndFileNameOnSharepoint leaves "/"
            // unchanged.
            if (string.IsNullOrEmpty(Subfolders) && !DocLibUrl.ToString().EndsWith("/"))
            {
                Subfolders = "/";
            }

            var publisher = new FPSEPublish();

            try
            {
                GetWebnameAndFileNameOnSharepoint(ref SharepointSite, ref DocLibUrl, ref Subfolders, ref FilenameToDelete, ref sharepointFilenameToDelete, ref webnameOnSharepoint, ref filenameOnSharepoint);

                //delete file with FPSE mechanism
                success = publisher.DeleteDocument(sharepointFilenameToDelete, webnameOnSharepoint, filenameOnSharepoint, FilenameToDelete); 
            }

            catch
            {
                // Path or publisher exceptions turn into false, like an unsuccessful delete.
                return false;
            }


            return success;
        }
        /// <summary>
        /// Static pass-through to the publisher. It does not set the shared host.
        /// </summary>
        public static bool MoveDocumentOrFolder(string oldFilepath, string newFilepath)
        {
            var publisher = new FPSEPublish();

            return publisher.MoveDocument(oldFilepath, newFilepath);


        }
        /// <summary>
        /// Reduces the Absolute Uri to name where available
        /// </summary>
        /// <param name="InputUri"></param>
        /// <returns></returns>
        public static string GetLastSegmentOfUri(Uri InputUri)
        {
            // Takes the last URI segment without its slash: a URI ending "/Docs/" gives "Docs".
            return InputUri.Segments[InputUri.Segments.Length - 1].Replace("/", "");
        }
        
        /// <summary>
        /// loads all documents and subfolders beneath a subfolder of a document library of a sharepoint project site
        /// </summary>
        /// <param name="sharePointLibrary">the name of the library from the project template</param>
        /// <param name="sharePointSite">the whole URI of the project main site</param>
        /// <param name="subfolderPath">the subfolder path to filter by</param>
        /// <returns>the list rows of all documents and subfolders beneath the subfolder</returns>
        public List<XmlNode> LoadDocumentFolder(Uri sharePointSite, string sharePointLibrary, string subfolderPath)
        {
            // Builds a filter prefix from site URI, library folder name and subfolder path, then
            // keeps every list row whose encoded absolute URL starts with that prefix.
            string listResponse = null;

            //check the ending for backslash
            string sharepointsitetemp = sharePointSite.ToString();
            if (!sharepointsitetemp.EndsWith("/"))
            {
                sharepointsitetemp += "/";
            }

            // The site URI is rebuilt with a trailing slash, so the filter prefix joins without a
            // missing separator.
            sharePointSite = new Uri(sharepointsitetemp);

            //create subfolderpath for entering into the search on sharepoint, add a preceeding / and add a trailing /
            if (!subfolderPath.StartsWith("/"))
            {
                // The subfolder path is wrapped in slashes. "A" becomes "/A/", so the folder's own
                // row does not match, and neither does a sibling such as "AB".
                subfolderPath = "/" + subfolderPath;
            }

            if (!subfolderPath.EndsWith("/"))
            {
                subfolderPath = subfolderPath + "/";
            }

            // The shared host is set here, and CheckDocumentLibraryExists and GetListGuid each set
            // it again to the same site before their calls.
            SharePoint.WebServiceSharePointHost = sharepointsitetemp;

            // get the right document library
            string rootSubfolder = GetLastSegmentOfUri(CheckDocumentLibraryExists(sharePointSite, sharePointLibrary)); 

            // Reads the list items by GUID, asking for up to 100000 rows, so larger libraries are
            // cut off.
            var listGuid = GetListGuid(sharePointSite, sharePointLibrary);

            var viewfields = string.Empty;

            string query = string.Empty;

            //get the whole list of a sharepoint project site, containing all files and folders.
            listResponse = SharePoint.SiteDataGetListItems(listGuid.ToString(), viewfields, query, 100000);

            // The z prefix maps to the rowset namespace, so "//z:row" finds the item rows.
            var sharepointDocument = new XmlDocument();
            sharepointDocument.LoadXml(listResponse);

            var SPMngr = new XmlNamespaceManager(sharepointDocument.NameTable);
            SPMngr.AddNamespace("sp", "http://schemas.microsoft.com/sharepoint/soap/");
            SPMngr.AddNamespace("z", "#RowsetSchema");

            XmlNodeList mylist = sharepointDocument.SelectNodes("//z:row", SPMngr);

            //filter by subfolders
            string filterUri = sharePointSite.AbsoluteUri + rootSubfolder + Uri.EscapeUriString(subfolderPath);

            var result = new List<XmlNode>();

            if (0 < mylist.Count)
            {
                // Walks every sibling of the first row, which covers all rows in the same rowset.
                foreach (XmlNode current in mylist[0].ParentNode.ChildNodes)
                {
                    // The URL is escaped again and lower-cased. Escaping turns an existing "%20"
                    // into "%2520", so that is folded back to "%20" to match the single-escaped
                    // filter.
                    if (Uri.EscapeUriString(current.Attributes["ows_EncodedAbsUrl"].Value).ToLower().Replace("%2520", "%20").StartsWith(filterUri.ToLower()))
                    {
                        result.Add(current);
                    }
                }
            }
            return result;

        }
        /// <summary>
        /// Parses the list's "Name" attribute as the GUID. A failed web call gives default(Guid)
        /// instead of an exception, but a bad attribute value still throws.
        /// </summary>
        private Guid GetListGuid(Uri sharePointSite, string listName)
        {
            XmlNode response = null;

            try
            {
                SharePoint.WebServiceSharePointHost = sharePointSite.ToString();
                response = SharePoint.ListsGetList(listName);
            }
            catch { return default(Guid); }

            // new Guid throws FormatException if "Name" is not in GUID form.
            return new Guid(response.Attributes["Name"].Value);
        }

        /// <summary>
        /// creates an empty file and uploads it as subfolder
        /// </summary>
        /// <param name="sharePointSite">Uri of the project site</param>
        /// <param name="sharePointLibrary">Uri of the document library</param>
        /// <param name="subfolderPath">the new subfolder path to be created</param>
        /// <returns></returns>
        public string CreateSubFolders(Uri sharePointSite, Uri sharePointLibrary, string subfolderPath)
        {
            // Walks the path one level at a time, "A/B" as "A", then "A/B", and creates each level
            // that is missing. It returns the path when it finishes, and "" for an empty path or
            // when a level is blocked.
            if (!string.IsNullOrEmpty(subfolderPath))
            {
                String workingPath = null;

                // ensure that the documentlibrary is ending in a */"
                if (!sharePointLibrary.OriginalString.EndsWith("/"))
                {
                    sharePointLibrary = new Uri(sharePointLibrary.OriginalString + "/");
                }

                // create empty file
                var path = System.IO.Path.GetTempFileName();
                // The temp file is the content uploaded as the placeholder document "_".
                var file = new StreamWriter(path);
                file.WriteLine("Folder created by GarraTo");
                file.Close();

                List<string> pathParts = new List<string>();
                // Empty segments from leading, trailing or doubled slashes are kept. They are
                // joined into the working path like any other segment.
                pathParts.AddRange(subfolderPath.Split('/'));

                foreach (var currentPathPart in pathParts)
                {
                    if (!string.IsNullOrEmpty(workingPath))
                    {
                        workingPath = workingPath + "/" + currentPathPart;
                    }
                    else
                    {
                        workingPath = currentPathPart;
                    }


                    // The parent levels are handled first, so each check sees the folders created
                    // in earlier steps.
                    switch (GetObjectType(sharePointSite, sharePointLibrary, workingPath))
                    {
                        //the folder not existing
                        case 0:
                            // A document named "_" is uploaded into the missing folder path and
                            // then deleted. The folder is left in place, with no placeholder file
                            // in it.
                            UploadDocument(sharePointSite, sharePointLibrary, workingPath, "_", path, "");
                            DeleteDocument(sharePointSite, sharePointLibrary, workingPath, "_");
                            break;
                        case 1:
                            //the folder exists
                            break;
                        // A file, or an entry of unknown type, at a folder's name stops the walk
                        // with "".
                        case 2:
                            //the object is a file that already exists
                            return "";
                        case 3:
                            //the object type cannot be checked
                            return "";
                        default:
                            return "";


                    }
                }
                // A failure to delete the temp file is ignored, so it cannot change the result.
                try
                {
                    System.IO.File.Delete(path);
                }
                catch
                {}

                return subfolderPath;
            }
            return "";
        }


        /// <summary>
        /// Checks if the name on sharepoint is folder or a file
        /// </summary>
        /// <param name="SharepointSite">Uri of sharepoint site</param>
        /// <param name="DocLibUrlToCheck">Uri of doclib</param>
        /// <param name="SubfoldersAndName">Subfolders and name of file or folder to check (from doclib on)</param>
        /// <returns>0: no such object is existing
        ///          1: is existing as Folder
        ///          2: is existing as File
        ///          3: is existing but a type cannot be determined</returns>
        private int GetObjectType(Uri SharepointSite, Uri DocLibUrlToCheck, string SubfoldersAndName)
        {
            // The ref arguments are in a different order from the parameters. sharePointUrl
            // receives the library-relative path of the item, and the file name argument is empty.
            string webnameOnSharepoint = "";
            string sharePointUrl = "";
            string sharepointFilenameToCheck = "";
            string filenameOnSharepoint = "";
            // Example: library "<site>Docs/" with "A/B.txt" gives a sharePointUrl of
            // "Docs/A/B.txt/".
            GetWebnameAndFileNameOnSharepoint(ref SharepointSite, ref DocLibUrlToCheck, ref SubfoldersAndName, ref sharepointFilenameToCheck, ref filenameOnSharepoint, ref webnameOnSharepoint, ref sharePointUrl);

            // The trailing "/" added by the path helper is removed, leaving "Docs/A/B.txt".
            if (sharePointUrl.EndsWith("/"))
            {
                sharePointUrl = sharePointUrl.Substring(0, sharePointUrl.Length - 1);
            }

            List<string> pathParts = new List<string>();
            pathParts.AddRange(sharePointUrl.Split('/'));
            // Dropping the last segment leaves the parent folder, "Docs/A", which is the folder
            // that gets enumerated.
            pathParts.RemoveAt((pathParts.Count - 1));

            string webString = "";
            foreach (string part in pathParts)
            {
                if (!string.IsNullOrEmpty(webString))
                {
                    webString = webString + "/" + part;
                }
                else
                {
                    webString = part;
                }
            }
            // Get document details
            XmlNode rsp = null;

            try
            {
                SharePoint.WebServiceSharePointHost = SharepointSite.ToString();
                rsp = SharePoint.SiteDataEnumerateFolder(webString);
            }

            catch
            {
                // Failure to enumerate the parent, for example because it does not exist, counts
                // as "not existing" (0).
                return 0;
            }



            // Looks for an entry whose Url equals the full item path exactly. The match is
            // case-sensitive and depends on the server's spelling.
            string path = "//SharePoint/Folders/SharePointServices.SiteData._sFPUrl[@Url='" + sharePointUrl + "']";
            XmlNode temp = rsp.SelectSingleNode(path);

            if (temp == null)
            {
                return 0;
            }


            // The IsFolder text decides the answer. Anything that contains neither "True" nor
            // "False" gives 3.
            if (temp.Attributes["IsFolder"].Value.Contains("True"))
            {
                return 1;
            }
            else if (temp.Attributes["IsFolder"].Value.Contains("False"))
            {
                return 2;
            }

            return 3;


        }

        /// <summary>
        /// Counts exact matches of one character. An empty input gives 0.
        /// </summary>
        public int CountOccurancesOfCharInString(string Input, char SearchForChar)
        {
            int count = 0;
            foreach (char current in Input)
            {
                if (SearchForChar == current)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Loads all subfolders according to document library and subfolderpath.
        /// </summary>
        /// <returns>if nonrecursive, returns all sub folder entries, if recursive, returns "/subfolder1/subfolder2"</returns>
        public List<string> LoadSubfolders(Uri SharePointSiteUri, string DocumentLibrary, string SubfolderPath, bool recursive)
        {
            // Lists the direct child folders of the library path, and with recursive also the
            // deeper levels.
            var returnValue = new List<string>();

            // The caller's relative path is kept because recursion builds child paths from it, not
            // from the library-prefixed path.
            string originalSubfolderPath = SubfolderPath;

            string SharePointSite = SharePointSiteUri.ToString();

            if (!SharePointSite.EndsWith("/"))
            {
                SharePointSite += "/";
            }
            // The subfolder path is combined with the library name to form the path the folder
            // enumeration expects.
            SubfolderPath = FileUtils.BuildSPSSubFolders(DocumentLibrary, SubfolderPath);

            try
            {
                SharePoint.WebServiceSharePointHost = SharePointSite;
                XmlNode result = SharePoint.SiteDataEnumerateFolder(SubfolderPath);


                string SubfolderPathEndedWithSlash;

                if (!SubfolderPath.EndsWith("/"))
                {
                    SubfolderPathEndedWithSlash = SubfolderPath + "/";
                }
                else
                {
                    SubfolderPathEndedWithSlash = SubfolderPath;
                }


                // Only entries flagged as folders are kept, so files are skipped.
                string path = "//SharePoint/Folders/SharePointServices.SiteData._sFPUrl[@IsFolder='True']";

                foreach (XmlNode item in result.SelectNodes(path))
                {
                    
                    // Assumes each Url starts with the enumerated path plus "/". Cutting that
                    // prefix leaves the child name, for example "X".
                    string url = item.Attributes["Url"].Value.Substring(SubfolderPathEndedWithSlash.Length);
                    returnValue.Add(url);

                    // handle recursive load
                    if (recursive)
                    {
                        // Child results are prefixed with the parent name, giving entries such as
                        // "X" and "X/Y". The list therefore holds each folder relative to the
                        // starting path.
                        List<string> subItems = LoadSubfolders(SharePointSiteUri, DocumentLibrary, originalSubfolderPath + "/" + url, recursive);
                        if (subItems != null && subItems.Count > 0)
                        {
                            foreach (string subItem in subItems)
                            {
                                returnValue.Add(url + "/" + subItem);
                            }
                        }
                    }

                }

            }

            catch (Exception e)
            {
                throw e;
            }


            return returnValue;
        }
        /// <summary>
        /// The incoming SPSDocumentLibrary is replaced by the value GetURLForLibrary derives from
        /// ProjectDocumentFolder.
        /// </summary>
        public string[] GetSPSSubFoldersNames(string SPSSite, string SPSDocumentLibrary, string SPSSubfolders, string ProjectDocumentFolder, bool recursive)
        {
            SPSDocumentLibrary = GetURLForLibrary(ProjectDocumentFolder, SPSSite, SPSSubfolders);

            string SPSSite2 = SPSSite;

            List<string> returnValue = new List<string>();

            string SPSSubfolders2 = RemoveStartingEndingSlash(SPSSubfolders);


            try
            {
                // "\" is always the first entry and stands for the root of the library itself.
                returnValue.Add(@"\");
                returnValue.AddRange(LoadSubfolders(new Uri(SPSSite2), SPSDocumentLibrary, SPSSubfolders2, recursive));
                return returnValue.ToArray();
            }
            catch (Exception e)
            {
                // Errors are shown in a message box, not thrown. The list has "\" and nothing
                // more, because AddRange runs only after LoadSubfolders has returned.
                MessageBox.Show(StringResources.GetString("SHAREPOINT_UNABLE_TO_READ_PATH") + e.Message, StringResources.GetString("SHAREPOINT_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Hand);

            }

            return returnValue.ToArray();
        }
        /// <summary>
        /// Builds a table that maps each folder's full path to its own last name. Errors are shown
        /// in a message box, and whatever was added before the error is returned.
        /// </summary>
        public Hashtable GetSPSSubFoldersNameAndPath(string SPSSite, string SPSDocumentLibrary, string SPSSubfolders, bool recursive)
        {
            Hashtable returnValue = new Hashtable();
            string SPSSite2 = SPSSite;

            List<string> result = new List<string>();

            string SPSSubfolders2 = RemoveStartingEndingSlash(SPSSubfolders);


            try
            {
                // Unlike GetSPSSubFoldersNames, the library argument is used as given and no "\"
                // root entry is added.
                result.AddRange(LoadSubfolders(new Uri(SPSSite2), SPSDocumentLibrary, SPSSubfolders2, recursive));

                foreach (string temp in result)
                {
                    // The last segment is found by the last "/". "X/Y" gives "/Y", which becomes
                    // "Y" once the slash is removed.
                    int? lastIndexOfSlash = temp.LastIndexOf(@"/");
                    string tempString;
                    if (lastIndexOfSlash != null && lastIndexOfSlash >= 0)
                    {
                        tempString = temp.Substring((int)lastIndexOfSlash);
                    }
                    else
                    {
                        tempString = temp;
                    }

                    tempString = tempString.Replace("/", "");
                    // Hashtable.Add throws on a repeated key. A repeated path ends the loop and
                    // goes to the message box.
                    returnValue.Add((SPSSite2 + SPSDocumentLibrary + "/" + SPSSubfolders2 + "/" + temp), tempString);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(StringResources.GetString("SHAREPOINT_UNABLE_TO_READ_PATH") + e.Message, StringResources.GetString("SHAREPOINT_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return returnValue;
        }

        public static bool CheckListExists(string ListName)
        {
            // Searches the list collection of whichever site the shared host was last set to,
            // matching on Title.
            XmlNode rsp = SharePoint.SiteDataGetListCollection();
            return rsp.SelectSingleNode("//SharePointServices.SiteData._sList[@Title='" + ListName + "']") != null;
        }

        public Dictionary<string, Dictionary<string, string>> GetListValuesByColumn(string ListName, List<string> columns)
        {
            // Get list data
            XmlNode response = SharePoint.ListsGetList(ListName);
            // Fetches up to 10000 items of the list, addressed by its "Name" attribute.
            string responseList = SharePoint.SiteDataGetListItems(response.Attributes["Name"].Value, "", "", 10000);

            /* result e.g.
             <s:Schema>
              <s:AttributeType name="owshiddenversion" rs:name="_UIVersion" rs:number="1" rs:nullable="true" rs:hidden="true" rs:rowordinal="0" rs:originalattname="_UIVersion" rs:sscolname="_UIVersion" rs:sourceid="_UIVersion" rs:baseschemaversion="3" rs:custom="true">
                <s:datatype dt:type="i4" dt:maxLength="4" rs:precision="10" />
              </s:AttributeType>
              <s:AttributeType name="ows_ID" rs:name="ID" rs:number="2" rs:nullable="true" rs:hidden="true" rs:rowordinal="1" rs:primarykey="true" rs:keycolumn="true" rs:autoincrementbase="0" rs:autoincrement="true" rs:scale="0" rs:sscolname="ID" rs:sourceid="ID" rs:baseschemaversion="3" rs:custom="true">
                <s:datatype dt:type="i4" dt:maxLength="4" rs:precision="10" dt:autoincrement="10000" dt:autoincrementstep="1" dt:autoincrementbase="0" />
              </s:AttributeType>
              <s:AttributeType name="ows_ContentTypeId" rs:name="Content Type ID" rs:number="3" rs:nullable="true" rs:hidden="true" rs:rowordinal="2" rs:sealed="true" rs:sscolname="ContentTypeId" rs:sourceid="ContentTypeId" rs:baseschemaversion="3" rs:custom="true">
                <s:datatype dt:type="id" dt:maxLength="514" rs:precision="10" rs:fixedlength="true" />
              </s:AttributeType>
              <s:AttributeType name="ows_Title" rs:name="Title" rs:number="4" rs:nullable="true" rs:fieldstatus="1" rs:rowordinal="3" rs:cansortby="true" rs:canfilterby="true" rs:keepunique="true" rs:sscolname="Title" rs:sourceid="Title" rs:baseschemaversion="3" rs:custom="true">
                <s:datatype dt:type="i2" dt:maxLength="2" rs:precision="5" />
              </s:AttributeType>
            </s:Schema>
            <z:rowset>
              <z:row ows_MetaInfo="1;#" ows__UIVersion="512" ows_ID="9" ows_ContentTypeId="0x0100708BBD55BA68D348BBF320A42CFE1C5F" ows_Title="Test10 EN Translation" ows_MultipleText="Multiline Text11 EN" ows__ModerationStatus="0" ows_GUID="{53B2400A-3E30-4C5D-8DAB-405DD4CD8D5D}" />
              <z:row ows_MetaInfo="1;#" ows__UIVersion="512" ows_ID="19" ows_ContentTypeId="0x0100708BBD55BA68D348BBF320A42CFE1C5F" ows_Title="Test12" ows_MultipleText="Multiline Text12" ows__ModerationStatus="0" ows_GUID="{84F0D179-E4EA-450A-B6FE-7FFDFE9E15CA}" />
            </z:rowset>*/
            var sharepointList = new XmlDocument();
            sharepointList.LoadXml(responseList);

            var SPMngr = new XmlNamespaceManager(sharepointList.NameTable);
            SPMngr.AddNamespace("z", "#RowsetSchema");
            SPMngr.AddNamespace("s", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882");
            SPMngr.AddNamespace("rs", "urn:schemas-microsoft-com:rowset");

            // Each requested display name is mapped to its attribute name in the schema. Example:
            // "Title" maps to "ows_Title". If any column is missing, the result is null.
            List<string> optimizedNodeNames = new List<string>();
            foreach (var column in columns)
            {
                string path = "//s:AttributeType[@rs:name='" + column + "']";
                XmlNode node = sharepointList.SelectSingleNode(path, SPMngr);

                if (node != null)
                {
                    string attributeString = node.Attributes["name"].Value;
                    if (attributeString != null)
                    {
                        optimizedNodeNames.Add(attributeString);
                    }
                    else
                    {
                        // all given columns must be avail
                        return null;
                    }
                }
                else
                {
                    //all given columns must be avail
                    return null;
                }
            }

            // The result is keyed by each row's ows_GUID. The inner dictionary maps the requested
            // display names to their values.
            var values = new Dictionary<string, Dictionary<string, string>>();
            
            for (int i = 0; i < optimizedNodeNames.Count; i++)
            {
                // Only rows that carry the attribute are selected, so a row without that attribute
                // gets no entry for that column.
                string nodePath = "//z:row[@" + optimizedNodeNames[i] + "]";
                XmlNodeList nodeList = sharepointList.SelectNodes(nodePath, SPMngr);

                string guidString = "";

                foreach (XmlNode node in nodeList)
                {
                    // Assumes each row has ows_GUID, as the sample rows show. A row can appear
                    // under several columns and shares one inner dictionary.
                    guidString = node.Attributes["ows_GUID"].Value;
                    if (!values.ContainsKey(guidString))
                    {
                        values[guidString] = new Dictionary<string, string>();
                    }

                    // If the same column is asked for twice, the second pass overwrites the value
                    // with the same text, and no exception is raised.
                    if (!values[guidString].ContainsKey(columns[i]))
                    {
                        values[guidString].Add(columns[i], node.Attributes[optimizedNodeNames[i]].Value);
                    }
                    else
                    {
                        values[guidString][columns[i]] = node.Attributes[optimizedNodeNames[i]].Value;
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Derives the library part of a document-folder URL. It removes every occurrence of the
        /// site URL, then one trailing copy of the subfolders, then one trailing "/". Example:
        /// folder "&lt;site&gt;Lib/Sub" with subfolders "Sub" gives "Lib/Sub", then "Lib/", then
        /// "Lib".
        /// </summary>
        public static string GetURLForLibrary(string projectDocumentFolder, string projectSharepointSite, string projectSubfolders)
        {
            string SPSDocumentLibrary = projectDocumentFolder.Replace(projectSharepointSite, "");

            // if we remove the site url stuff the rest could be something like /GarraToProjectXXX/SubprojectXXX/Folder/SubFolder/SubProjectSubFolder
            // to be sure remove all backward parts until we get to the root GarraToProjectXXX
            if (SPSDocumentLibrary.Length > 1)
            {
                // The trim works only when the subfolders are literally the end of the string.
                // Otherwise they stay in the result.
                if (SPSDocumentLibrary.EndsWith(projectSubfolders))
                {
                    SPSDocumentLibrary = SPSDocumentLibrary.Substring(0,
                                                                      SPSDocumentLibrary.Length - projectSubfolders.Length);
                }

                // Results of length 0 or 1 skip both trims. For example, "/" is returned
                // unchanged.
                if (SPSDocumentLibrary.EndsWith("/"))
                {
                    SPSDocumentLibrary = SPSDocumentLibrary.Substring(0, SPSDocumentLibrary.Length - 1);
                }
            }

            return SPSDocumentLibrary;
        }
        #endregion
    }
}
