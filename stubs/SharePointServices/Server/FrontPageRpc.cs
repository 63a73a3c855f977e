// Stand-in for the SharePoint web services: the FrontPage Server Extensions RPC methods
// (form-encoded POSTs to _vti_bin/shtml.dll/_vti_rpc and _vti_bin/_vti_aut/author.dll), answered
// from the in-memory server with "vermeer RPC packet" HTML replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;

namespace SharePointServices.Server
{
    internal static class FrontPageRpc
    {
        /// <summary>
        /// Runs one RPC call posted to the web at webUrl. The form fields end at the first newline;
        /// what follows (put document) is the file's content.
        /// </summary>
        public static byte[] Handle(SharePointServer server, string webUrl, byte[] body, string user)
        {
            int newline = Array.IndexOf(body, (byte)'\n');
            string header = Encoding.UTF8.GetString(body, 0, newline < 0 ? body.Length : newline);
            byte[] content = newline < 0 ? new byte[0] : body.Skip(newline + 1).ToArray();
            Dictionary<string, string> args = Split(header, '&').Select(p => p.Split(new[] { '=' }, 2))
                .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First().Length > 1 ? g.First()[1] : "");
            string method = Arg(args, "method");
            StringBuilder reply = new StringBuilder();
            reply.Append("<html><head><title>vermeer RPC packet</title></head>\n<body>\n<p>method=").Append(method).Append("\n");
            try
            {
                string name = method.Split(':')[0];
                if (name == "url to web url")
                {
                    string url = Arg(args, "url");
                    SpWeb found = server.FindWeb(server.Authority + url);
                    if (found == null)
                    {
                        throw SpFault.Create("There is no web at '" + url + "'.");
                    }
                    reply.Append("<p>webUrl=").Append(found.Path).Append("\n<p>fileUrl=").Append(found.ToWebRelative(url)).Append("\n");
                    return Finish(reply, null);
                }
                SpWeb web = server.FindWeb(webUrl);
                if (web == null || !web.Path.Equals(SpWeb.PathOf(webUrl), StringComparison.OrdinalIgnoreCase))
                {
                    throw SpFault.Create("There is no web at '" + webUrl + "'.");
                }
                switch (name)
                {
                    case "put document":
                        return PutDocument(web, args, content, user, reply);
                    case "remove documents":
                        return RemoveDocuments(web, args, reply);
                    case "move document":
                        return MoveDocument(web, args, user, reply);
                    case "checkout document":
                    case "checkin document":
                    case "set document meta-info":
                    case "get document":
                        return DocumentCall(web, name, args, user, reply);
                    case "list documents":
                        return ListDocuments(web, args, reply);
                    default:
                        throw SpFault.Create("The method '" + method + "' is not supported.");
                }
            }
            catch (SoapException e)
            {
                reply.Append("<p>status=\n<ul>\n<li>status=1\n<li>osstatus=0\n<li>msg=")
                    .Append(e.Message.Replace("<", "&lt;").Replace(">", "&gt;")).Append("\n<li>osmsg=\n</ul>\n");
                return Finish(reply, null);
            }
        }

        static byte[] PutDocument(SpWeb web, Dictionary<string, string> args, byte[] content, string user, StringBuilder reply)
        {
            Dictionary<string, string> document = Split(Unbracket(RawArg(args, "document")), ';')
                .Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            string documentName = Decode(document.ContainsKey("document_name") ? document["document_name"] : "");
            string putOption = Arg(args, "put_option");
            string path = web.ToWebRelative(documentName);
            SpList list = GetLibrary(web, path);
            SpItem item = list.PutFile(path, content, putOption.Contains("createdir"),
                putOption.Contains("overwrite") || putOption.Contains("edit"), user, Arg(args, "comment"));
            if (Arg(args, "keep_checked_out") == "true")
            {
                item.CheckedOutTo = user;
            }
            SetMetaInfo(item, document.ContainsKey("meta_info") ? document["meta_info"] : "");
            reply.Append("<p>message=successfully put document '").Append(path).Append("' as '").Append(path).Append("'\n");
            reply.Append("<p>document=\n<ul>\n");
            AppendDocument(reply, item);
            reply.Append("</ul>\n");
            return Finish(reply, null);
        }

        static byte[] RemoveDocuments(SpWeb web, Dictionary<string, string> args, StringBuilder reply)
        {
            List<string> docs = new List<string>();
            List<string> dirs = new List<string>();
            foreach (string raw in Split(Unbracket(RawArg(args, "url_list")), ';'))
            {
                string path = web.ToWebRelative(Decode(raw));
                SpItem item = web.FindItem(path);
                if (item == null)
                {
                    throw SpFault.Create("There is no file with URL '" + path + "' in this Web.");
                }
                item.List.Delete(item);
                (item.IsFolder ? dirs : docs).Add(path);
            }
            reply.Append("<p>message=successfully removed documents\n<p>removed_docs=\n<ul>\n");
            foreach (string doc in docs)
            {
                reply.Append("<ul>\n<li>document_name=").Append(doc).Append("\n</ul>\n");
            }
            reply.Append("</ul>\n<p>removed_dirs=\n<ul>\n");
            foreach (string dir in dirs)
            {
                reply.Append("<ul>\n<li>url=").Append(dir).Append("\n</ul>\n");
            }
            reply.Append("</ul>\n");
            return Finish(reply, null);
        }

        static byte[] MoveDocument(SpWeb web, Dictionary<string, string> args, string user, StringBuilder reply)
        {
            string oldUrl = web.ToWebRelative(Arg(args, "oldUrl"));
            string newUrl = web.ToWebRelative(Arg(args, "newUrl"));
            SpItem item = web.FindItem(oldUrl);
            if (item == null)
            {
                throw SpFault.Create("There is no file with URL '" + oldUrl + "' in this Web.");
            }
            if (web.FindListByUrl(newUrl) != item.List)
            {
                throw SpFault.Create("'" + newUrl + "' is not in the same list as '" + oldUrl + "'.");
            }
            item.List.Move(item, newUrl, Arg(args, "rename_option").Contains("createdir"), user);
            reply.Append("<p>message=successfully renamed URL '").Append(oldUrl).Append("' as '").Append(newUrl).Append("'\n");
            reply.Append("<p>status=HTTP/1.1 200 OK\n<p>document_list=\n<ul>\n");
            AppendDocument(reply, item);
            reply.Append("</ul>\n");
            return Finish(reply, null);
        }

        static byte[] DocumentCall(SpWeb web, string name, Dictionary<string, string> args, string user, StringBuilder reply)
        {
            string path = web.ToWebRelative(Arg(args, "document_name"));
            SpItem item = web.FindItem(path);
            if (item == null || item.IsFolder)
            {
                throw SpFault.Create("There is no file with URL '" + path + "' in this Web.");
            }
            byte[] content = null;
            switch (name)
            {
                case "checkout document":
                    if (item.CheckedOutTo != null && !item.CheckedOutTo.Equals(user, StringComparison.OrdinalIgnoreCase))
                    {
                        throw SpFault.Create("The file '" + path + "' is checked out for editing by " + item.CheckedOutTo + ".");
                    }
                    item.CheckedOutTo = user;
                    break;
                case "checkin document":
                    if (item.CheckedOutTo == null || !item.CheckedOutTo.Equals(user, StringComparison.OrdinalIgnoreCase))
                    {
                        throw SpFault.Create("The file '" + path + "' is not checked out to you.");
                    }
                    if (Arg(args, "keep_checked_out") != "true")
                    {
                        item.CheckedOutTo = null;
                    }
                    string comment = Arg(args, "comment");
                    if (comment.Length > 0)
                    {
                        item.CurrentVersion.Comments = comment;
                    }
                    break;
                case "set document meta-info":
                    SetMetaInfo(item, RawArg(args, "meta_info"));
                    item.Touch(user);
                    break;
                case "get document":
                    content = item.Content;
                    break;
            }
            reply.Append("<p>message=successfully ").Append(name.Split(' ')[0]).Append(" document '").Append(path).Append("'\n");
            reply.Append("<p>document=\n<ul>\n");
            AppendDocument(reply, item);
            reply.Append("</ul>\n");
            return Finish(reply, content);
        }

        static byte[] ListDocuments(SpWeb web, Dictionary<string, string> args, StringBuilder reply)
        {
            string folder = web.ToWebRelative(Arg(args, "initialUrl"));
            if (!web.IsFolder(folder))
            {
                throw SpFault.Create("There is no folder with URL '" + folder + "' in this Web.");
            }
            bool recurse = Arg(args, "listRecurse") == "true";
            List<SpItem> items = new List<SpItem>();
            List<string> dirs = new List<string>();
            Stack<string> pending = new Stack<string>();
            pending.Push(folder);
            while (pending.Count > 0)
            {
                foreach (var entry in web.EnumerateFolder(pending.Pop()))
                {
                    if (entry.Value == null || entry.Value.IsFolder)
                    {
                        dirs.Add(entry.Key);
                        if (recurse)
                        {
                            pending.Push(entry.Key);
                        }
                    }
                    else
                    {
                        items.Add(entry.Value);
                    }
                }
            }
            reply.Append("<p>document_list=\n<ul>\n");
            if (Arg(args, "listFiles") != "false")
            {
                foreach (SpItem item in items)
                {
                    reply.Append("<ul>\n");
                    AppendDocument(reply, item);
                    reply.Append("</ul>\n");
                }
            }
            reply.Append("</ul>\n<p>urldirs=\n<ul>\n");
            if (Arg(args, "listFolders") != "false")
            {
                foreach (string dir in dirs)
                {
                    reply.Append("<ul>\n<li>url=").Append(dir).Append("\n</ul>\n");
                }
            }
            reply.Append("</ul>\n");
            return Finish(reply, null);
        }

        static SpList GetLibrary(SpWeb web, string path)
        {
            SpList list = web.FindListByUrl(path);
            if (list == null || !list.IsDocumentLibrary)
            {
                throw SpFault.Create("There is no document library for '" + path + "' in this Web.");
            }
            return list;
        }

        /// <summary>Sets the fields named in a meta_info list "[name;TYPE|value;...]"; vti_title is the Title.</summary>
        static void SetMetaInfo(SpItem item, string rawMetaInfo)
        {
            List<string> parts = Split(Unbracket(rawMetaInfo), ';');
            for (int i = 0; i + 1 < parts.Count; i += 2)
            {
                string key = Decode(parts[i]);
                string value = Decode(parts[i + 1]);
                value = value.Substring(value.IndexOf('|') + 1);
                SpField field = item.List.FindField(key == "vti_title" ? "Title" : key);
                if (field != null && !field.ReadOnly)
                {
                    item.Values[field.Name] = value;
                }
            }
        }

        static void AppendDocument(StringBuilder reply, SpItem item)
        {
            reply.Append("<li>document_name=").Append(item.Url).Append("\n<li>meta_info=\n<ul>\n");
            Meta(reply, "vti_timecreated", "TR", item.Created.ToUniversalTime().ToString("dd MMM yyyy HH:mm:ss -0000", CultureInfo.InvariantCulture));
            Meta(reply, "vti_timelastmodified", "TR", item.Modified.ToUniversalTime().ToString("dd MMM yyyy HH:mm:ss -0000", CultureInfo.InvariantCulture));
            Meta(reply, "vti_author", "SR", item.Author);
            Meta(reply, "vti_modifiedby", "SR", item.Editor);
            if (!item.IsFolder)
            {
                Meta(reply, "vti_filesize", "IR", item.Content.Length.ToString(CultureInfo.InvariantCulture));
                Meta(reply, "vti_sourcecontrolversion", "SR", "V" + item.CurrentVersion.Label);
            }
            if (item.CheckedOutTo != null)
            {
                Meta(reply, "vti_sourcecontrolcheckedoutby", "SR", item.CheckedOutTo);
            }
            foreach (var value in item.Values)
            {
                Meta(reply, value.Key == "Title" ? "vti_title" : value.Key, "SW", value.Value);
            }
            reply.Append("</ul>\n");
        }

        static void Meta(StringBuilder reply, string key, string type, string value)
        {
            reply.Append("<li>").Append(key).Append("\n<li>").Append(type).Append("|").Append(value).Append("\n");
        }

        static byte[] Finish(StringBuilder reply, byte[] content)
        {
            reply.Append("</body>\n</html>\n");
            byte[] text = Encoding.UTF8.GetBytes(reply.ToString());
            return content == null ? text : text.Concat(content).ToArray();
        }

        static string RawArg(Dictionary<string, string> args, string name)
        {
            string value;
            return args.TryGetValue(name, out value) ? value : "";
        }

        static string Arg(Dictionary<string, string> args, string name)
        {
            return Decode(RawArg(args, name));
        }

        static string Decode(string value)
        {
            return HttpUtility.UrlDecode(value ?? "", Encoding.UTF8);
        }

        static string Unbracket(string value)
        {
            return value.StartsWith("[") && value.EndsWith("]") ? value.Substring(1, value.Length - 2) : value;
        }

        /// <summary>Splits on separator where it is not inside [brackets]; empty parts are dropped.</summary>
        static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0;
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || text[i] == separator && depth == 0)
                {
                    if (i > start)
                    {
                        parts.Add(text.Substring(start, i - start));
                    }
                    start = i + 1;
                }
                else if (text[i] == '[')
                {
                    depth++;
                }
                else if (text[i] == ']')
                {
                    depth--;
                }
            }
            return parts;
        }
    }
}
