// Stand-in for the SharePoint web services: the list data retrieval service (_vti_bin/DspSts.asmx),
// querying the rows of an in-memory list. The request travels in the versions and request headers
// and a QueryRequest naming the list and a CAML Where.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.ListDataRetrieval
{
    public class Versions
    {
        public string[] version;
    }

    public enum DocumentType
    {
        content,
        schema
    }

    public enum MethodType
    {
        query
    }

    public class RequestHeader
    {
        public DocumentType document;
        public MethodType method;
    }

    public class DspQuery
    {
        public XmlNode Where;
    }

    public class DSQuery
    {
        /// <summary>The list: "/list[@id='{GUID}']", "/list[@title='Name']" or a list's title or ID.</summary>
        public string select;
        public DspQuery Query;
    }

    public class QueryRequest
    {
        public DSQuery dsQuery;
    }

    public class StsAdapter : SoapServiceProxy
    {
        public Versions versions;
        public RequestHeader request;

        /// <summary>
        /// Service version "1.0" only. A content request gives the matching rows, each field an
        /// attribute; a schema request gives the list's fields.
        /// </summary>
        public XmlNode Query(QueryRequest queryRequest)
        {
            if (versions == null || versions.version == null || !versions.version.Contains("1.0"))
            {
                throw SpFault.Create("The service supports version 1.0 only.");
            }
            if (request == null || queryRequest == null || queryRequest.dsQuery == null)
            {
                throw SpFault.Create("The request header and query are required.");
            }
            return Call(web =>
            {
                string select = queryRequest.dsQuery.select ?? "";
                Match match = Regex.Match(select, @"@(id|title)\s*=\s*['""]([^'""]*)['""]");
                SpList list = web.GetList(match.Success ? match.Groups[2].Value : select.Trim('/'));
                XmlElement response = SpXml.Root("dsQueryResponse", "status", "success");
                if (request.document == DocumentType.schema)
                {
                    XmlElement fields = SpXml.Add(response, "Fields");
                    foreach (SpField field in list.Fields)
                    {
                        SpXml.AddField(fields, field);
                    }
                    return (XmlNode)response;
                }
                XmlNode where = queryRequest.dsQuery.Query == null ? null : queryRequest.dsQuery.Query.Where;
                XmlElement rows = SpXml.Add(response, "Rows");
                foreach (SpItem item in list.Query(where, null, true, 0))
                {
                    XmlElement row = SpXml.Add(rows, "Row");
                    foreach (SpField field in list.Fields)
                    {
                        string value = item.Get(field.Name);
                        if (!string.IsNullOrEmpty(value))
                        {
                            row.SetAttribute(field.Name, value);
                        }
                    }
                }
                return (XmlNode)response;
            });
        }
    }
}
