using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Management;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Policy;

using PrineNex.Common.Resources;
using PrineNex.Common.SharePoint;

namespace PrineNex.Common.Utils 
{
    /// <summary>
    /// Static helpers for shell icons, MIME and file types, path cleanup, folder walks and copies
    /// to a file store or SharePoint. The static caches are plain dictionaries with no locking, so
    /// callers are expected to stay on one thread.
    /// </summary>
    public class FileUtils
    {
        #region Private constants
        private const int SW_SHOW = 5;
        private const uint SEE_MASK_INVOKEIDLIST = 12;
        
        public static Dictionary<string, Image> _iconCache;

        public static Dictionary<string, string> _mimeCache;

        /// <summary>
        /// One shared MD5 instance serves every hash call; it is not guarded, so concurrent calls
        /// to the hashing helpers would share its state.
        /// </summary>
        private static MD5 md5 = MD5.Create();

        #endregion

        #region External functions
        [DllImport("shell32.dll")]
        private static extern Boolean ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        [DllImport("SHELL32.dll")]
        public static extern IntPtr ExtractIcon(int hInstance, string FileName, int iconIndex);

        [DllImport("SHELL32.dll")]
        public static extern IntPtr ExtractAssociatedIcon(int hInstance, string FileName, int iconIndex);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
        #endregion
        
        /// <summary>
        /// Shows the file properties.
        /// </summary>
        /// <param name="path">The path.</param>
        public static void ShowFileProperties(string path)
        {
            if (Directory.Exists(path) || File.Exists(path))
            {
                SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
                // The shell rejects the structure unless cbSize matches its marshalled size, so
                // this must be set after construction.
                info.cbSize = Marshal.SizeOf(info);
                info.lpVerb = "properties";
                info.lpFile = path;
                info.nShow = SW_SHOW;
                // The invoke-ID-list mask lets the "properties" verb open the shell property sheet
                // instead of launching the file.
                info.fMask = (uint)SEE_MASK_INVOKEIDLIST;
                ShellExecuteEx(ref info);
            }

        }

        /// <summary>
        /// Gets the file icon.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static Image GetFileIcon(string path)
        {
            string extension = Path.GetExtension(path);
            // Executables and icon files carry their own icon, so those are read from the file
            // itself; every other type is looked up by extension.
            if (extension.ToLower() != ".exe" && extension.ToLower() != ".ico")
            {
                return GetAssociatedIcon(extension);
            }
            else
            {
                return GetFileEXEIcon(path);
            }
        }

        /// <summary>
        /// Image to byte array.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns></returns>
        public static Byte[] ImageToByte(Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Saving as PNG gives a fixed byte form, so equal pictures give equal hashes in
                // ImageToMd5.
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Images to MD5.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns></returns>
        public static Guid ImageToMd5(Image image)
        {
            Byte[] data = ImageToByte(image);
            // An MD5 digest is 16 bytes, exactly the size a Guid takes, so the hash becomes a Guid
            // with no padding or truncation.
            return new Guid(md5.ComputeHash(data));
        }
        /// <summary>
        /// Strings to MD5.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static Guid StringToGuid(string text)
        {
            // Encoding.Default is the machine's ANSI code page, so the same text can give a
            // different Guid on machines with other code pages.
            return new Guid(md5.ComputeHash(Encoding.Default.GetBytes(text)));
        }

        /// <summary>
        /// Gets the icon for the specified extension.
        /// </summary>
        /// <param name="extension">Extension, including the dot: .bat</param>
        /// <returns></returns>
        private static Image GetAssociatedIcon(string extension)
        {
            if(_iconCache==null)
            {
                _iconCache = new Dictionary<string, Image>();
            }

            Image img = null;
            // A cached entry may hold null, meaning no icon could be extracted; that null is
            // returned without touching the registry again.
            if (_iconCache.TryGetValue(extension, out img) == true)
            {
                if (img != null)
                {
                    // The caller gets a clone so that disposing or changing the returned image
                    // leaves the cached original intact.
                    Image imageClone = (Image)img.Clone();
                    imageClone.Tag = string.Empty;
                    return imageClone;
                }
                return null;//img may be null -> set tag
            }

            Microsoft.Win32.RegistryKey root = null;
            Microsoft.Win32.RegistryKey curVerKey = null;
            Microsoft.Win32.RegistryKey iconKey = null;
            Microsoft.Win32.RegistryKey iconPath = null;
            try
            {
                root = Microsoft.Win32.Registry.ClassesRoot;
                iconKey = root.OpenSubKey(extension);

                if (iconKey == null) return null;
                
                string FileDescriptionClass = iconKey.GetValue("") as string;
                if (FileDescriptionClass == null) return null;

                // A CurVer subkey points to the current versioned class, and its DefaultIcon is
                // the one the shell uses.
                curVerKey = root.OpenSubKey(FileDescriptionClass + "\\CurVer");
                if (curVerKey != null)
                    FileDescriptionClass = curVerKey.GetValue("") as string;

                string icon = FileDescriptionClass + "\\DefaultIcon";

                iconPath = root.OpenSubKey(icon);
                if (iconPath != null)
                {
                    var iconPathValue = iconPath.GetValue("") as string;

                    if (iconPathValue != null)
                    {
                        // A DefaultIcon value looks like "file,index", for example "shell32.dll,3"
                        // gives file "shell32.dll" and index 3; surrounding quotes are removed
                        // first.
                        iconPathValue = iconPathValue.Replace("\"", "");
                        string[] arr = iconPathValue.Split(',');
                        string iconfile = arr[0];
                        // With no comma the first icon, index 0, is used. A non-numeric index
                        // makes Convert throw here.
                        int index = arr.Length > 1 ? Convert.ToInt32(arr[1]) : 0;

                        Image outValue = GetFileEXEIcon(iconfile, index);
                        // Only a successful registry lookup is cached, and null results are cached
                        // too, so a repeated lookup skips the registry.
                        if (!_iconCache.ContainsKey(extension))
                        {
                            _iconCache.Add(extension, outValue);
                        }
                        return outValue;
                    }
                }
                return null;
            }
            finally
            {
                if (root != null)
                    root.Close();
                if (curVerKey != null)
                    curVerKey.Close();
                if (iconKey != null)
                    iconKey.Close();
                if (iconPath != null)
                    iconPath.Close();
            }
        }
        /// <summary>
        /// Gets the type of the MIME.
        /// </summary>
        /// <param name="info">The file information.</param>
        /// <returns></returns>
        public static string GetMimeType(FileInfo info)
        {
           return GetMimeType(info.Extension);
        }

        /// <summary>
        /// Gets the type of the MIME.
        /// </summary>
        /// <param name="extension">The extension with dot.</param>
        /// <returns></returns>
        public static string GetMimeType(string extension)
        {
            if (_mimeCache == null)
            {
                _mimeCache = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string mimeTypes =
                    BinaryUtils.GetEmbeddedResourceString(typeof (FileUtils),
                        "PrineNex.Common.Utils.mimetypes.txt");
                // Line breaks are turned into tabs so lines and tab-separated entries split the
                // same way. Each entry is "x;mime;ext1,ext2", and only the third field's
                // extensions are keys.
                string[] entries = mimeTypes.Replace("\r\n", "\t").Split('\t');
                foreach (string entry in entries)
                {
                    if (!string.IsNullOrEmpty(entry))
                    {
                        string[] pattern = entry.Split(';');
                        if (pattern.Length >= 3)
                        {
                            string[] extensions = pattern[2].Split(',');
                            foreach (string extn in extensions)
                            {
                                string fileExt = extn.Trim();
                                // When an extension appears more than once, the first MIME type
                                // listed in the resource wins.
                                if (!_mimeCache.ContainsKey(fileExt))
                                {
                                    _mimeCache.Add(fileExt, pattern[1]);
                                }
                            }
                        }
                    }
                }
            }

            string outValue = string.Empty;
            if (_mimeCache.TryGetValue(extension, out outValue))
                return outValue;
            // An unknown extension comes back as the extension itself, not as null or an empty
            // string.
            return extension;
        }

        /// <summary>
        /// Gets the file EXE icon.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        private static Image GetFileEXEIcon(string path)
        {
            return GetFileEXEIcon(path, 0);
        }
        /// <summary>
        /// Gets the file EXE icon.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="iconIndex">Index of the icon.</param>
        /// <returns></returns>
        private static Image GetFileEXEIcon(string path, int iconIndex)
        {
            if (!File.Exists(path))
            {
                // A bare file name such as "shell32.dll" is retried under the system32 folder.
                path = @"C:\Windows\system32\" + path;//its could be a zero flag file so we need the correct system path

                try
                {
                    // A colon after the second character means the original value was already
                    // rooted, such as "D:\x", so the prefixed path is invalid; null is returned.
                    if (path.IndexOf(':', 2) != -1 || !File.Exists(path)) return null;
                }
                catch (NotSupportedException)
                {
                    return null;
                }
            }

            IntPtr iconPtr = ExtractIcon(0, path, iconIndex);

            if (iconPtr == IntPtr.Zero) return null;

            try
            {
                using (Bitmap bmp = Bitmap.FromHicon(iconPtr))
                {
                    // Every icon is scaled to 16x16. The temporary bitmap is disposed and only the
                    // resized copy is returned.
                    return ImageUtils.ResizeImage(bmp, new Size(16, 16), true);
                }
            }
            finally
            {
                DestroyIcon(iconPtr);
            }
        }

        /// <summary>
        /// Maps a lower-case, dot-prefixed extension to its registry description; GetFileType fills
        /// it.
        /// </summary>
        public static Dictionary<string, string> _fileTypeCache;

        public static Dictionary<string, string> FileTypeCache
        {
            get
            {
                if (_fileTypeCache == null)
                {
                    _fileTypeCache = new Dictionary<string, string>();
                }
                return _fileTypeCache;
            }
        }

        /// <summary>
        /// Parents are created before children, recursing all the way to the root. Creating a
        /// folder that already exists is skipped.
        /// </summary>
        public static void EnsureDirectory(DirectoryInfo oDirInfo)
        {
            if (oDirInfo.Parent != null)
            {
                EnsureDirectory(oDirInfo.Parent);
            }

            if (!oDirInfo.Exists)
            {
                oDirInfo.Create();
            }
        }

        /// <summary>
        /// Removes all invalid chars from the path and makes the path valid.
        /// </summary>
        /// <param name="sourceFile">The source file.</param>
        /// <param name="replaceInvalidCharactersBy">The replace invalid character by.</param>
        /// <returns></returns>
        public static string CleanFileName(string sourceFile, string replaceInvalidCharactersBy)
        {
            string returnvalue = sourceFile.Trim();

            //Check, if path is UNC
            bool pathIsUnc = returnvalue.StartsWith(@"\\");

            bool hasTrailingBackslash = returnvalue.EndsWith(@"\");
            while(returnvalue.EndsWith(@"\"))
            {
                returnvalue = returnvalue.Remove(returnvalue.Length-1);
            }

            List<string> pathParts = new List<string>();
            pathParts.AddRange(returnvalue.Split(@"\".ToCharArray()[0]));

            //Remove blankpaths
            for (int i=pathParts.Count-1; i>=0; i--)
            {
                if(string.IsNullOrEmpty(pathParts[i]))
                {
                    pathParts.RemoveAt(i);
                }
            }
            
            for(int i=0; i<=pathParts.Count-1; i++)
            {
                //Check, if the first pathitem is a driveletter
                if (i == 0 && pathIsUnc == false && pathParts[i].Length == 2 && Char.IsLetter(pathParts[i][0]) && pathParts[i][1] == ':')
                {
                    //OK, dont touch the drive like f:
                }
                else
                {
                    // The colon flag is passed but ReplaceInvalidCharacters does not read it, so
                    // colons are replaced in every segment except an untouched drive letter.
                    pathParts[i] = ReplaceInvalidCharacters(replaceInvalidCharactersBy, pathParts[i], pathIsUnc || i != 0);
                }
            }

            returnvalue = "";
            if (pathIsUnc)
            {
                returnvalue = @"\\" + string.Join(@"\", pathParts.ToArray());
            }
            else
            {
                returnvalue = string.Join(@"\", pathParts.ToArray());
            }
            

            return returnvalue;
        }


        /// <summary>
        /// Replaces the invalid characters.
        /// </summary>
        /// <param name="replaceBy">The replace by.</param>
        /// <param name="inputString">The input string.</param>
        /// <param name="replaceColon">if set to <c>true</c> [replace colon].</param>
        /// <returns></returns>
        public static string ReplaceInvalidCharacters(string replaceBy, string inputString, bool replaceColon)
        {
            inputString = inputString.Replace("<", replaceBy);
            inputString = inputString.Replace(">", replaceBy);
            inputString = inputString.Replace(":", replaceBy);
            inputString = inputString.Replace("\"", replaceBy);
            inputString = inputString.Replace(@"\", replaceBy);
            inputString = inputString.Replace("/", replaceBy);
            
            

            inputString = inputString.Replace("|", replaceBy);

            inputString = inputString.Replace("?", replaceBy);
            inputString = inputString.Replace("*", replaceBy);

            return inputString;
        }

        /// <summary>
        /// Copies a file into a folder without overwriting: "a.txt" becomes "a (1).txt", then "a
        /// (2).txt", until a free name is found. It returns the path written.
        /// </summary>
        public static string CopyVersionateFileToFileStore(string sourceFile, string destinationDirectory)
        {
            string returnValue = "";

            string fileFolder = destinationDirectory;

            // Ensure the directory does exist
            EnsureDirectory(new DirectoryInfo(fileFolder));

            // Copy the file into this folder 
            string sourceFileName = Path.GetFileName(sourceFile).Trim(); 
            if (!fileFolder.EndsWith("\\")) fileFolder = fileFolder + "\\"; 

            string destinationFile = Path.Combine(fileFolder, sourceFileName);

            int index = 1;

            while (new FileInfo(destinationFile).Exists)
            {
                destinationFile = Path.Combine(fileFolder,  Path.GetFileNameWithoutExtension(sourceFileName) + " (" + index.ToString() + ")" + Path.GetExtension(sourceFileName));
                index = index + 1;
                if (index > 9999)
                {
                    // Stops after 9999 numbered versions so a flooded folder cannot make the
                    // search loop forever.
                    throw new Exception("Too many versions. Check destination");
                }
            }

            try
            {
                // Overwrite is allowed but should never trigger, because the loop above chose a
                // name that did not exist; another writer could still create that name between the
                // check and the copy.
                File.Copy(sourceFile, destinationFile, true); // Overwrite -> it will only be an existing version 
                returnValue = destinationFile;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Convert a file path to URI/URL
        /// </summary>
        /// <param name="path">path</param>
        public static string ConvertPathToUri(string path)
        {
            return path.Replace("\\", "/");
        }

        public static string BuildSPSDocumentLibraryUrl(string site, string docLib)
        {
            string combinedDoclibUri = SharePointExplorer.CheckDocumentLibraryExists(site, docLib);
            return combinedDoclibUri;
        }

        public static string BuildSPSSubFolders(string spsProjectSubfolders, string spsDocumentSubfolders)
        {
            string strProject = SharePointExplorer.RemoveStartingEndingSlash(spsProjectSubfolders.Trim());
            string strDocument = SharePointExplorer.RemoveStartingEndingSlash(spsDocumentSubfolders.Trim());

            return SharePointExplorer.BuildCombinedSubfolder(strProject, strDocument);
        }

        public static string ToDirectoryPath(string path)
        {
            // Adds a trailing separator only when missing, so "C:\a" becomes "C:\a\" and "C:\a\"
            // stays the same.
            return IsDirectoryPath(path) ? path : path + Path.DirectorySeparatorChar;
        }

        public static bool IsDirectoryPath(string path)
        {
            return path.EndsWith(new string(Path.DirectorySeparatorChar, 1));
        }
        /// <summary>
        /// Gives the URL a trailing "/" and drops one leading "/", so "/docs" becomes "docs/",
        /// ready to have a relative name appended.
        /// </summary>
        public static string ToUrlDirectoryPath(string path)
        {
            if (!IsUrlDirectoryPath(path))
                path += "/";

            if (path.StartsWith("/"))
                path = path.Substring(1, path.Length - 1);

            return path;
        }

        public static bool IsUrlDirectoryPath(string path)
        {
            return path.EndsWith("/");
        }

        public static bool IsUrlFilePath(string path)
        {
            return !IsUrlDirectoryPath(path);
        }

        public static bool IsFilePath(string path)
        {
            return !IsDirectoryPath(path);
        }

        /// <summary>
        /// A null or false isUrl means a file path. A leading separator is stripped from the name
        /// because Path.Combine would otherwise return the name alone as a rooted path.
        /// </summary>
        public static string AppendPath(string folder, string filename, bool? isUrl)
        {
            if (isUrl == true)
            {
                folder = ToUrlDirectoryPath(folder);
                if (filename.StartsWith("/"))
                    filename = filename.Substring(1);
                return folder + filename;
            }
            else
            {
                if (filename.StartsWith("\\"))
                    filename = filename.Substring(1);
                return Path.Combine(folder, filename);
            }
        }

        /// <summary>
        /// Copy a file to versioned file store -> different target Host
        /// </summary>
        /// <param name="sourceFile">source file</param>
        /// <param name="site">Name of site collection</param>
        /// <param name="docLib">Name of document library</param>
        /// <param name="spsProjectSubfolders">Project subfolders</param>
        /// <param name="spsDocumentSubfolders">Document subfolders</param>
        /// <param name="returncode">return code</param>
        /// <returns></returns>
        public static string CopyVersionateFileToSPSStore(string sourceFile, string site, string docLib, string spsProjectSubfolders, string spsDocumentSubfolders, ref CopyToStoreResult returncode)
        {
            string returnValue = "";
            SharePointExplorer spsExplorer = new SharePointExplorer();

            string spsHostUri = site;
            string spsDocumentLibraryUrl = BuildSPSDocumentLibraryUrl(site, docLib);

            // Ensure URI will be saved as a single subfolder
            spsDocumentSubfolders = ConvertPathToUri(spsDocumentSubfolders);

            string spsMeetingFolder = BuildSPSSubFolders(spsProjectSubfolders, spsDocumentSubfolders);

            // Use subfolder only if given
            if (!(string.IsNullOrEmpty(spsMeetingFolder)) && !SharePointExplorer.CheckFolderNames(spsMeetingFolder))
            {
                returncode = CopyToStoreResult.FolderInvalid;
                return returnValue;
            }

            if (!string.IsNullOrEmpty(spsDocumentLibraryUrl))
            {
                string combinedFolder = spsExplorer.CreateSubFolders(new Uri(spsHostUri), new Uri(spsDocumentLibraryUrl), spsMeetingFolder);

                // OK, if sps structure is not created, sps call end up with exceptions
                if (string.IsNullOrEmpty(spsMeetingFolder) || !string.IsNullOrEmpty(combinedFolder))
                {
                    returnValue = spsExplorer.UploadDocument(new Uri(spsHostUri), new Uri(spsDocumentLibraryUrl),
                        combinedFolder, Path.GetFileName(sourceFile), sourceFile, "");

                    // The upload signals failure with either an empty string or text starting with
                    // "Error:".
                    if (!string.IsNullOrEmpty(returnValue) && !returnValue.StartsWith("Error:"))
                    {
                        returncode = CopyToStoreResult.Ok;
                    }
                    else
                    {
                        returncode = CopyToStoreResult.UploadFailed;
                    }        
                }
                else
                {
                    returncode = CopyToStoreResult.SubfolderNotCreated;
                }
            }
            else
            {
                returncode = CopyToStoreResult.SiteOrDoclibInvalid;
            }
            return returnValue;
        }

        public static string GetFileType(string extension)
        {
            extension = extension.ToLower();
            // Accepts "txt" or ".TXT" and makes both ".txt", matching the cache key form.
            if (! extension.StartsWith(".")) extension = "." + extension;

            // check cache first              
            if (FileTypeCache.ContainsKey(extension))
            {
                string outValue = "";
                if (FileTypeCache.TryGetValue(extension, out outValue))
                    return outValue;
            }

            string extensionClass = ""; string extensionDesc = ""; 
            try
            {
                // open extension in root key
                Microsoft.Win32.RegistryKey regExtension =  Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"\" + extension, false);
                if (regExtension != null)
                {
                    // open extension class
                    extensionClass = regExtension.GetValue("", string.Empty).ToString();
                    regExtension = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"\" + extensionClass, false);
                    if (regExtension != null)
                    {
                        // get extension description                   
                        extensionDesc = regExtension.GetValue("", string.Empty).ToString();
                        FileTypeCache.Add(extension, extensionDesc);
                    }
                }
            }
            catch (Exception)
            {
                // ignore
            }

            // return extension description
            return extensionDesc;
        }

        /// <summary>
        /// Gets all files in a directory and all files in all folders recursive.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <returns></returns>
        public static List<FileInfo> GetAllFiles(string directoryPath, List<string> pathToLong)
        {
            List<FileInfo> fi = new List<FileInfo>();
            // Mapped drives are resolved to UNC first, so the returned FileInfo paths use server
            // names.
            DirectoryInfo di = new DirectoryInfo(FileUtils.GetUniversalName(directoryPath.Trim()));

            GetDirsFiles(di, fi, pathToLong);
            return fi;
        }

        /// <summary>
        /// Used to iterate through directories and subdirectories and fetch out the file info objects for each directory
        /// </summary>
        /// <param name="d"> The parent Directory info object whose files are to be extracted</param>
        /// <param name="fi">An empty arraylist of file info objects to work with.</param>
        private static void GetDirsFiles(DirectoryInfo d, List<FileInfo> fi, List<string> pathToLong)
        {
            if (!d.Exists)
                return;
            FileInfo[] fFiles = null;
            DirectoryInfo[] dFiles = null;
            try
            {
                try
                {
                    fFiles = d.GetFiles("*.*");
                    dFiles = d.GetDirectories("*.*");
                }
                catch (PathTooLongException)
                {
                    // A path that is too long records the parent folder, not the folder itself. On
                    // a drive root, Parent is null and this line throws.
                    pathToLong.Add(d.Parent.FullName);
                }
                if (fFiles != null)
                {
                    //The following will add files normally
                    foreach (FileInfo f in fFiles)
                    {
                        try
                        {
                            string filepath = f.FullName;

                            // Hidden, temporary and system files are skipped.
                            if (f.Attributes.HasFlag(FileAttributes.Hidden)
                                || f.Attributes.HasFlag(FileAttributes.Temporary)
                                || f.Attributes.HasFlag(FileAttributes.System))
                            {
                                //Temporary files are not interessting
                                continue;
                            }

                            fi.Add(f);
                        }
                        catch (PathTooLongException)
                        {
                            pathToLong.Add(d.FullName);
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }

            //The following adds files if there are any subdirectories
            if (dFiles != null)
            {
                foreach (DirectoryInfo di in dFiles)
                {
                    GetDirsFiles(di, fi, pathToLong); //This is where every thing ties in
                }
            }
        }

        /// <summary>
        /// Gets all subdirectories in a directory.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <returns></returns>
        public static List<DirectoryInfo> GetAllSubDirectories(string directoryPath)
        {
            List<DirectoryInfo> subDirectories = new List<DirectoryInfo>();
            DirectoryInfo di = new DirectoryInfo(directoryPath.Trim());
            GetDirectories(di, subDirectories);
            return subDirectories;
        }

        /// <summary>
        /// Used to iterate through directories and subdirectories and fetch out the file info objects for each directory
        /// </summary>
        /// <param name="d"> The parent Directory info object whose files are to be extracted</param>
        /// <param name="subDirectories">An empty list of DirInfo objects to work with.</param>
        private static void GetDirectories(DirectoryInfo d, List<DirectoryInfo> subDirectories)
        {
            if (!d.Exists)
                return;
            DirectoryInfo[] directories = null;
            try
            {
                directories = d.GetDirectories();

                // A folder with no subfolders ends the recursion here.
                if (directories == null || directories.Length == 0)
                    return;

                subDirectories.AddRange(directories);

            }
            catch (UnauthorizedAccessException)
            {
            }

            if (directories != null && directories.Length > 0)
            {
                foreach (DirectoryInfo di in directories)
                {
                    GetDirectories(di, subDirectories);
                }
            }
        }

        /// <summary>
        /// Gets a folder name from the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="isInternetLink">if set to <c>true</c> [is internet link].</param>
        /// <returns></returns>
        public static string GetFolderName(string path, bool isInternetLink)
        {
            if (isInternetLink)
            {
                Uri uri = new Uri(path);
                string value = string.Format("{0}://{1}", uri.Scheme, uri.Authority);
                for (int i = 0; i < uri.Segments.Length - 1; i++)
                {
                    value += uri.Segments[i];
                }
                path = value;
            }
            else
            {
                // A path that does not exist is treated as a file and its parent folder is
                // returned.
                if (!Directory.Exists(path))
                    path = new FileInfo(path).Directory.FullName;
            }
            return path;
        }

        /// <summary>
        /// Gets the subfolder of the specified path relative to the root level.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="rootLevel"></param>
        public static string GetSubFolderFromRootLevel(string path, DirectoryInfo rootLevel)
        {
            FileInfo currentDirectory = new FileInfo(path);
            string currentLevel = string.Empty;
            string fullFolderPath;

            if (Directory.Exists(path))
                fullFolderPath = currentDirectory.FullName;
            else
                fullFolderPath = currentDirectory.Directory.FullName;

            if (fullFolderPath.ToLowerInvariant() != rootLevel.FullName.ToLowerInvariant())
                currentLevel = fullFolderPath.ToLower().ReplaceFirst(rootLevel.FullName.ToLower(), "").Trim(new char[] { '\\' }).Trim(new char[] { '/' });

            return currentLevel;
        }

        /// <summary>
        /// Gets the name of the folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string GetFolderName(string path)
        {
            // Handles both "/" and "\" so the same code serves URLs and file paths; a path with
            // neither comes back unchanged.
            int length = path.LastIndexOfAny(new char[] { '/', '\\' });
            if (length != -1)
            {
                path = path.Substring(length + 1);
            }
            return path;
        }


        /// <summary>
        /// Gets a parent name from the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string GetParent(string path)
        {
            int length = path.LastIndexOfAny(new char[] { '/', '\\' });
            if (length != -1)
            {
                path = path.Substring(0, length);
            }
            return path;
        }

        public static void DeleteIfFileExist(string tempPath)
        {
            if (File.Exists(tempPath))
                File.Delete(tempPath);
        }

        /// <summary>
        /// Deletes the folder if it exists.
        /// </summary>
        /// <param name="di">The folder.</param>
        public static void DeleteIfFolderExist(DirectoryInfo di)
        {
            if (di.Exists)
                di.Delete(true);
        }

        /// <summary>
        /// Deletes the folder if it exists.
        /// </summary>
        /// <param name="tempPath">The path of the folder to delete.</param>
        public static void DeleteIfFolderExist(string tempPath)
        {
            FileUtils.DeleteIfFolderExist(new DirectoryInfo(tempPath));
        }

        /// <summary>
        /// Makes the full path relative to the specified base path.
        /// </summary>
        /// <param name="fullPath">The absolute path to make relative.</param>
        /// <param name="relPath">The absolute base path.</param>
        /// <param name="pathSeperator">The separator of the returned path.</param>
        /// <returns></returns>
        public static string MakeRelative(string fullPath, string relPath, char pathSeperator)
        {
            Uri fullUri = new Uri(fullPath, UriKind.Absolute);
            Uri baseUri = new Uri(relPath, UriKind.Absolute);
            string relativePath = Uri.UnescapeDataString(baseUri.MakeRelativeUri(fullUri).ToString());
            // Any separator other than '/' yields the platform separator, whatever character was
            // passed.
            if (pathSeperator != '/')
                return relativePath.Replace('/', Path.DirectorySeparatorChar);
            return relativePath;
        }

        [DllImport("mpr.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern Int32 WNetGetUniversalName(string lpLocalPath,
            [MarshalAs(UnmanagedType.U4)] Int32 dwInfoLevel, IntPtr lpBuffer,
            [MarshalAs(UnmanagedType.U4)] ref Int32 lpBufferSize);

        private const Int32 UNIVERSAL_NAME_INFO_LEVEL = 0x00000001;
        private const Int32 REMOTE_NAME_INFO_LEVEL = 0x00000002;
        private const Int32 ERROR_MORE_DATA = 234;
        private const Int32 NOERROR = 0;

        /// <summary>
        /// Determines universal name for the specified local path.
        /// </summary>
        /// <param name="localPath">The local path.</param>
        /// <returns></returns>
        public static string GetUniversalName(string localPath)
        {
            String retVal = null;

            IntPtr lpBuff = IntPtr.Zero;
            try
            {
                Int32 dwSize = 0;
                // The first call passes a dummy buffer with size 0 only to learn the needed size.
                // Any result other than "more data", such as a local drive that is not mapped,
                // returns the input unchanged.
                if (WNetGetUniversalName(localPath, UNIVERSAL_NAME_INFO_LEVEL, (IntPtr)IntPtr.Size, ref dwSize) != ERROR_MORE_DATA)
                    return localPath;

                // Allocate the memory.
                lpBuff = Marshal.AllocCoTaskMem(dwSize);


                // Obtain the remote name.
                if (WNetGetUniversalName(localPath, UNIVERSAL_NAME_INFO_LEVEL, lpBuff, ref dwSize) != NOERROR)
                    return localPath;

                // The buffer begins with a UNIVERSAL_NAME_INFO structure, a pointer to the string,
                // and the string follows it, so reading starts one pointer size past the start.
                retVal = Marshal.PtrToStringAnsi((IntPtr)((Int64)lpBuff + IntPtr.Size));
            }
            finally
            {
                // Free the memory.
                Marshal.FreeCoTaskMem(lpBuff);
            }

            // Remove a trailing backslash.
            if (retVal.EndsWith(@"\"))
            {
                retVal = retVal.Substring(0, retVal.Length - 1);
            }

            return retVal;
        }

        /// <summary>
        /// Moves the file content of a ASP.net file upload control to a specific file path 
        /// </summary>
        /// <param name="file">filepost</param>
        /// <param name="filePath">Path where the content should be copied to</param>
        public static void WriteFileContentTo(HttpPostedFileBase file, string filePath)
        {
            if(file != null && file.ContentLength > 0)
            {
                // File.Create truncates an existing file, so no old trailing bytes remain.
                using (var stream = File.Create(filePath))
                {
                    file.InputStream.CopyTo(stream);
                }
            }                      
        }

        /// <summary>
        /// Create a temporary windows folder next to temp path with a unique id
        /// </summary>
        /// <returns>Path of created folder</returns>
        public static string CreateWindowsTempFolder()
        {
            string tmpPath = Path.GetTempPath();
            // The dashes are removed, giving a 32-character hex folder name.
            string folder = Guid.NewGuid().ToString().Replace("-","");
            return ToDirectoryPath(Directory.CreateDirectory(Path.Combine(tmpPath, folder)).FullName);
        }

        /// <summary>
        /// Creates a temporary windows folder next to the windows temp path with a unique id | exception -> access denied issues
        /// </summary>
        /// <param name="fileName">Filename of the temporary file</param>
        /// <returns>Path of temp path</returns>
        public static string CreateTempFileInFolder(string fileName)
        {
            string path = Path.Combine(CreateWindowsTempFolder(), fileName);
            using (File.Create(path)){}
            return path;
        }

        public static void AddFilePermissionFullControl(FileInfo fInfo, SecurityIdentifier sid)
        {
            //add read access for the application
            // specify access control
            FileSecurity fSecurity = fInfo.GetAccessControl();
            FileSystemAccessRule fsRule = new FileSystemAccessRule(sid,
                FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
            fSecurity.AddAccessRule(fsRule);
            fInfo.SetAccessControl(fSecurity);
        }

        public static void HandleCopyToError(string sourceFile, CopyToStoreResult result)
        {
            Tuple<string, string> errorMsg = GetCopyToError(sourceFile, result);

            if (errorMsg != null)
            {
                MessageBox.Show(errorMsg.Item1, errorMsg.Item2,
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Maps a failed result to a message and caption pair; Ok and any unlisted result give
        /// null, and the caller then shows nothing.
        /// </summary>
        public static Tuple<string, string> GetCopyToError(string file, CopyToStoreResult result)
        {
            switch (result)
            {
                case CopyToStoreResult.UploadFailed:
                    return new Tuple<string, string>(
                        Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_UPLOAD_ERROR_FILENAME") +
                        file + "\r\n" + Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_UPLOAD_ERROR_GOSSIP"),
                        Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_UPLOAD_ERROR_CAPTION"));

                case CopyToStoreResult.UploadBlobFileFailed:
                    return new Tuple<string, string>(
                        Resources.IQResourceManager.StringResources.GetString("UploadToAzureFailed"),
                        Resources.IQResourceManager.StringResources.GetString("GARRATO_APP_TITLE"));

                case CopyToStoreResult.FileNotExists:
                    return new Tuple<string, string>(Resources.IQResourceManager.StringResources.GetString("FileNotExists") + " " + file,
                        Resources.IQResourceManager.StringResources.GetString("GARRATO_APP_TITLE"));

                case CopyToStoreResult.SubfolderNotCreated:
                    return new Tuple<string, string>(Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_THE_FOLDER") +
                        Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_COULD_NOT_CREATE_FOLDER_TEXT"),
                        Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_COULD_NOT_CREATE_FOLDER_CAPTION"));

                case CopyToStoreResult.SiteOrDoclibInvalid:
                    return new Tuple<string, string>(Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_ACCESS_DENIED_OR_UNAVAILABLE"),
                        Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_ACCESS_ERROR_CAPTION"));

                case CopyToStoreResult.FolderInvalid:
                    return new Tuple<string, string>(Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_INVALID_PATH_TEXT")
                            + Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_INVALID_PATH_SUBFOLDERBLANK"),
                        Resources.IQResourceManager.StringResources.GetString("SHAREPOINT_INVALID_PATH_CAPTION"));
            }

            return null;
        }
    }
}
