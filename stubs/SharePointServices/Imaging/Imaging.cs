// Stand-in for the SharePoint web services: the imaging service (_vti_bin/Imaging.asmx), working
// on the files and folders of the in-memory picture (and other document) libraries.
using System;
using System.Linq;
using System.Web.Services.Protocols;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Imaging
{
    public class Imaging : SoapServiceProxy
    {
        /// <summary>The picture libraries of the addressed web.</summary>
        public XmlNode ListPictureLibrary()
        {
            return Call(web =>
            {
                XmlElement lists = SpXml.Root("Lists");
                foreach (SpList list in web.Lists.Where(l => l.TemplateId == 109))
                {
                    SpXml.Add(lists, "List", "Name", list.Id, "Title", list.Title, "Url", web.Url + "/" + list.RootFolder, "Description", list.Description);
                }
                return (XmlNode)lists;
            });
        }

        /// <summary>The web and the list an absolute URL lies in.</summary>
        public XmlNode CheckSubwebAndList(string url)
        {
            return Call(web =>
            {
                SpWeb target = web.Server.GetWeb(url);
                SpList list = target.FindListByUrl(url);
                return (XmlNode)SpXml.Root("Result", "WebUrl", target.Url, "ListName", list == null ? "" : SpXml.Text(list.Id),
                    "ListUrl", list == null ? "" : target.Url + "/" + list.RootFolder, "IsPictureLibrary", list != null && list.TemplateId == 109);
            });
        }

        /// <summary>Makes "New Folder" (or "New Folder (n)" when taken) in parentFolder of the library.</summary>
        public XmlNode CreateNewFolder(string strListName, string strParentFolder)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                string parent = FolderUrl(list, strParentFolder);
                string name = "New Folder";
                for (int i = 2; list.FindByUrl(parent + "/" + name) != null; i++)
                {
                    name = "New Folder (" + i + ")";
                }
                SpItem folder = list.CreateFolder(parent + "/" + name, false, User);
                return (XmlNode)SpXml.Root("Folder", "Name", folder.Name, "Url", folder.AbsoluteUrl);
            });
        }

        public XmlNode Upload(string strListName, string strFolder, byte[] bytes, string fileName, bool fOverWriteIfExist)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                SpItem file = list.PutFile(FolderUrl(list, strFolder) + "/" + fileName, bytes, false, fOverWriteIfExist, User, null);
                return (XmlNode)SpXml.Root("Upload", "Name", file.Name, "Url", file.AbsoluteUrl);
            });
        }

        public XmlNode Delete(string strListName, string strFolder, string[] itemFileNames)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                string folder = FolderUrl(list, strFolder);
                return Each(itemFileNames, name =>
                {
                    SpItem item = GetFile(list, folder, name);
                    list.Delete(item);
                    return "";
                });
            });
        }

        /// <summary>
        /// The files' content as base64. Only originals are kept here: another downloadType gives
        /// the original when fetchOriginalIfNotAvailable, else an error for that file.
        /// </summary>
        public XmlNode Download(string strListName, string strFolder, string[] itemFileNames, uint type, bool fFetchOriginalIfNotAvailable)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                string folder = FolderUrl(list, strFolder);
                XmlElement downloads = SpXml.Root("Downloads");
                foreach (string name in itemFileNames ?? new string[0])
                {
                    XmlElement download = SpXml.Add(downloads, "Download", "Name", name);
                    SpItem item = list.FindByUrl(folder + "/" + name);
                    if (item == null || item.IsFolder)
                    {
                        download.SetAttribute("Error", "The file does not exist.");
                    }
                    else if (type != 0 && !fFetchOriginalIfNotAvailable)
                    {
                        download.SetAttribute("Error", "Only the original of the picture is stored.");
                    }
                    else
                    {
                        download.SetAttribute("Url", item.AbsoluteUrl);
                        download.InnerText = Convert.ToBase64String(item.Content);
                    }
                }
                return (XmlNode)downloads;
            });
        }

        public XmlNode GetItemsByIds(string strListName, uint[] ids)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                return Rows(list, list.Items.Where(i => (ids ?? new uint[0]).Contains((uint)i.Id)));
            });
        }

        public XmlNode GetItemsXMLData(string strListName, string strFolder, string[] itemFileNames)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                string folder = FolderUrl(list, strFolder);
                return Rows(list, (itemFileNames ?? new string[0]).Select(n => list.FindByUrl(folder + "/" + n)).Where(i => i != null));
            });
        }

        /// <summary>The files and folders directly in the folder.</summary>
        public XmlNode GetListItems(string strListName, string strFolder)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                return Rows(list, list.Query(null, FolderUrl(list, strFolder), false, 0));
            });
        }

        /// <summary>Renames the files given as elements with OldFileName and NewFileName attributes.</summary>
        public XmlNode Rename(string strListName, string strFolder, XmlElement request)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                string folder = FolderUrl(list, strFolder);
                XmlElement results = SpXml.Root("results");
                XmlElement[] entries = request == null ? new XmlElement[0]
                    : new[] { request }.Concat(request.GetElementsByTagName("*").OfType<XmlElement>()).ToArray();
                foreach (XmlElement entry in entries.Where(e => e.HasAttribute("OldFileName")))
                {
                    XmlElement result = SpXml.Add(results, "result", "OldFileName", entry.GetAttribute("OldFileName"), "NewFileName", entry.GetAttribute("NewFileName"));
                    try
                    {
                        list.Move(GetFile(list, folder, entry.GetAttribute("OldFileName")), folder + "/" + entry.GetAttribute("NewFileName"), false, User);
                        result.SetAttribute("code", "0");
                    }
                    catch (SoapException e)
                    {
                        result.SetAttribute("code", "1");
                        result.InnerText = e.Message;
                    }
                }
                return (XmlNode)results;
            });
        }

        static SpItem GetFile(SpList list, string folder, string name)
        {
            SpItem item = list.FindByUrl(folder + "/" + name);
            if (item == null)
            {
                throw SpFault.Create("The file '" + name + "' does not exist in " + folder + ".");
            }
            return item;
        }

        /// <summary>A folder given relative to the library (or already starting with its root folder) as a web-relative URL.</summary>
        static string FolderUrl(SpList list, string folder)
        {
            string path = (folder ?? "").Trim('/');
            if (path.Length == 0)
            {
                return list.RootFolder;
            }
            return path.StartsWith(list.RootFolder + "/", StringComparison.OrdinalIgnoreCase) || path.Equals(list.RootFolder, StringComparison.OrdinalIgnoreCase)
                ? path : list.RootFolder + "/" + path;
        }

        static XmlNode Each(string[] names, Func<string, string> action)
        {
            XmlElement results = SpXml.Root("results");
            foreach (string name in names ?? new string[0])
            {
                XmlElement result = SpXml.Add(results, "result", "name", name);
                try
                {
                    action(name);
                    result.SetAttribute("code", "0");
                }
                catch (SoapException e)
                {
                    result.SetAttribute("code", "1");
                    result.InnerText = e.Message;
                }
            }
            return results;
        }

        static XmlNode Rows(SpList list, System.Collections.Generic.IEnumerable<SpItem> items)
        {
            XmlElement root = SpXml.RowsetRoot("listitems", SpXml.SoapNs);
            SpXml.AddRows(root, items, list.Fields);
            return root;
        }
    }
}
