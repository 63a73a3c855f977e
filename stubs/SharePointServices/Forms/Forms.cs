// Stand-in for the SharePoint web services: the forms service (_vti_bin/Forms.asmx), describing
// the display, edit and new forms of the in-memory lists.
using System;
using System.Linq;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Forms
{
    public class Forms : SoapServiceProxy
    {
        public XmlNode GetFormCollection(string listName)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                XmlElement forms = SpXml.Root("Forms");
                foreach (var form in FormsOf(list))
                {
                    SpXml.Add(forms, "Form", "Type", form[0], "Url", form[1]);
                }
                return (XmlNode)forms;
            });
        }

        /// <summary>One form of the list, with the fields it shows (an edit or new form leaves out read-only fields).</summary>
        public XmlNode GetForm(string listName, string formUrl)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                string url = web.ToWebRelative(formUrl);
                string[] form = FormsOf(list).FirstOrDefault(f => f[1].Equals(url, StringComparison.OrdinalIgnoreCase));
                if (form == null)
                {
                    throw SpFault.Create("The form '" + formUrl + "' does not belong to list " + list.Title + ".");
                }
                XmlElement result = SpXml.Root("Form", "Type", form[0], "Url", form[1]);
                XmlElement fields = SpXml.Add(result, "Fields");
                foreach (SpField field in list.Fields.Where(f => form[0] == "DisplayForm" || !f.ReadOnly))
                {
                    SpXml.AddField(fields, field);
                }
                return (XmlNode)result;
            });
        }

        static string[][] FormsOf(SpList list)
        {
            return new[]
            {
                new[] { "DisplayForm", list.FormsFolder + "DispForm.aspx" },
                new[] { "EditForm", list.FormsFolder + "EditForm.aspx" },
                new[] { "NewForm", list.FormsFolder + (list.IsDocumentLibrary ? "Upload.aspx" : "NewForm.aspx") },
            };
        }
    }
}
