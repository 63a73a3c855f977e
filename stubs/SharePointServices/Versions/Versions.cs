// Stand-in for the SharePoint web services: the versions service (_vti_bin/Versions.asmx),
// listing, deleting and restoring the versions of the in-memory files.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Versions
{
    public class Versions : SoapServiceProxy
    {
        /// <summary>The versions of a file (URL absolute or web-relative), the current one ("@" before its label) first.</summary>
        public XmlNode GetVersions(string fileName)
        {
            return Call(web => Report(GetFile(web, fileName)));
        }

        /// <summary>Deletes one earlier version; the current version cannot be deleted.</summary>
        public XmlNode DeleteVersion(string fileName, string fileVersion)
        {
            return Call(web =>
            {
                SpItem file = GetFile(web, fileName);
                SpVersion version = GetVersion(file, fileVersion);
                if (version == file.CurrentVersion)
                {
                    throw SpFault.Create("The current version of '" + fileName + "' cannot be deleted.");
                }
                file.Versions.Remove(version);
                return Report(file);
            });
        }

        /// <summary>Deletes all versions but the current one.</summary>
        public XmlNode DeleteAllVersions(string fileName)
        {
            return Call(web =>
            {
                SpItem file = GetFile(web, fileName);
                file.Versions.RemoveAll(v => v != file.CurrentVersion);
                return Report(file);
            });
        }

        /// <summary>Makes a copy of an earlier version the new current version.</summary>
        public XmlNode RestoreVersion(string fileName, string fileVersion)
        {
            return Call(web =>
            {
                SpItem file = GetFile(web, fileName);
                SpVersion version = GetVersion(file, fileVersion);
                if (file.CheckedOutTo != null && !file.CheckedOutTo.Equals(User, StringComparison.OrdinalIgnoreCase))
                {
                    throw SpFault.Create("The file '" + fileName + "' is checked out for editing by " + file.CheckedOutTo + ".");
                }
                file.AddVersion(version.Content, User, "Restored from version " + version.Label);
                return Report(file);
            });
        }

        static SpItem GetFile(SpWeb web, string fileName)
        {
            SpItem file = web.FindItem(fileName);
            if (file == null || file.IsFolder)
            {
                throw SpFault.Create("The file '" + fileName + "' does not exist.");
            }
            return file;
        }

        static SpVersion GetVersion(SpItem file, string label)
        {
            SpVersion version = file.Versions.FirstOrDefault(v => v.Label == (label ?? "").TrimStart('@'));
            if (version == null)
            {
                throw SpFault.Create("Version " + label + " of '" + file.Url + "' does not exist.");
            }
            return version;
        }

        static XmlNode Report(SpItem file)
        {
            XmlElement results = SpXml.Root("results");
            SpXml.Add(results, "list", "id", file.List.Id);
            SpXml.Add(results, "versioning", "enabled", "1");
            foreach (SpVersion version in file.Versions.AsEnumerable().Reverse())
            {
                bool current = version == file.CurrentVersion;
                int major = int.Parse(version.Label.Split('.')[0], CultureInfo.InvariantCulture);
                SpXml.Add(results, "result", "version", (current ? "@" : "") + version.Label,
                    "url", current ? file.AbsoluteUrl : file.List.Web.Url + "/_vti_history/" + major * 512 + "/" + file.Url,
                    "created", version.Created, "createdBy", version.CreatedBy, "size", version.Content.Length, "comments", version.Comments);
            }
            return results;
        }
    }
}
