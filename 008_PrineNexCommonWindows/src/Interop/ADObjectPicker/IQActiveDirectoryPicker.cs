using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Windows.Domain;

namespace PrineNex.Common.Windows.ADObjectPicker
{
    /// <summary>
    /// Dialog to pick users and groups of a directory. The name typed in is looked up (ambiguous
    /// name resolution) on TargetComputer among the kinds ScopeType allows; the picked objects come
    /// back in ReturnValues as ADS paths or distinguished names, as ReturnFormat says.
    /// </summary>
    public class IQActiveDirectoryPicker : CommonDialog
    {
        public adPickerUplevelFilter UplevelFilter { get; set; }

        public adPickerDownlevelFilter DownlevelFilter { get; set; }

        public adPickerScopeType ScopeType { get; set; }

        public adPickerScopeFormat ScopeFormat { get; set; }

        public adPickerOptions Options { get; set; }

        public adPickerReturnFormat ReturnFormat { get; set; }

        /// <summary>
        /// The directory server (or domain) searched.
        /// </summary>
        public string TargetComputer { get; set; }

        /// <summary>
        /// A string array of the picked objects after OK; empty before.
        /// </summary>
        public object ReturnValues { get; private set; }

        public IQActiveDirectoryPicker()
        {
            Reset();
        }

        public override void Reset()
        {
            UplevelFilter = 0;
            DownlevelFilter = 0;
            ScopeType = adPickerScopeType.ADPICKER_SCOPETYPE_USER;
            ScopeFormat = 0;
            Options = 0;
            ReturnFormat = adPickerReturnFormat.ADSPLT_RETURNFORMAT_ADSPATH;
            TargetComputer = Environment.MachineName;
            ReturnValues = new string[0];
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            using (var form = new PickerForm(this))
            {
                if (form.ShowDialog(Control.FromHandle(hwndOwner)) != DialogResult.OK)
                {
                    return false;
                }

                ReturnValues = form.Picked.Select(ToReturnValue).ToArray();
                return true;
            }
        }

        /// <summary>
        /// LDAP filter for the typed name and the object kinds of ScopeType.
        /// </summary>
        internal string BuildFilter(string name)
        {
            var kinds = new List<string>();
            if ((ScopeType & adPickerScopeType.ADPICKER_SCOPETYPE_USER) != 0)
            {
                kinds.Add("(&(objectCategory=person)(objectClass=user))");
            }
            if ((ScopeType & (adPickerScopeType.ADSPLT_SCOPE_BUILTIN_GROUPS | adPickerScopeType.ADSPLT_SCOPE_DEFAULT_GLOBAL_GROUPS
                | adPickerScopeType.ADSPLT_SCOPE_DEFAULT_UNIVERSAL_GROUPS | adPickerScopeType.ADSPLT_SCOPE_DL_ONLY | adPickerScopeType.ADSPLT_SCOPE_GLOBAL_ONLY)) != 0)
            {
                kinds.Add("(objectClass=group)");
            }
            return "(&(anr=" + QueryGlobalAddressList.EscapeLdapFilterValue(name) + ")(|" + string.Concat(kinds) + "))";
        }

        /// <summary>
        /// Finds the matching objects; each result is its distinguished name.
        /// </summary>
        internal List<string> Search(string name)
        {
            using (var root = new DirectoryEntry("LDAP://" + TargetComputer))
            using (var searcher = new DirectorySearcher(root, BuildFilter(name), new[] { "distinguishedName" }, SearchScope.Subtree))
            using (var results = searcher.FindAll())
            {
                return results.Cast<SearchResult>().Select(r => (string)r.Properties["distinguishedName"][0]).ToList();
            }
        }

        internal string ToReturnValue(string distinguishedName)
        {
            if ((ReturnFormat & adPickerReturnFormat.ADSPLT_RETURNFORMAT_ADSPATH) == 0)
            {
                return distinguishedName;
            }
            return (ReturnFormat & adPickerReturnFormat.ADPICKER_RETURNFORMAT_SERVER) != 0
                ? "LDAP://" + TargetComputer + "/" + distinguishedName
                : "LDAP://" + distinguishedName;
        }

        /// <summary>
        /// Name box, search button, result list and OK/Cancel.
        /// </summary>
        internal class PickerForm : Form
        {
            private readonly IQActiveDirectoryPicker _picker;
            internal readonly TextBox NameBox = new TextBox { Name = "txtName", Dock = DockStyle.Top };
            internal readonly Button SearchButton = new Button { Name = "btnSearch", Text = "Search", Dock = DockStyle.Top };
            internal readonly ListBox Results = new ListBox { Name = "lstResults", Dock = DockStyle.Fill };
            internal readonly Label Message = new Label { Name = "lblMessage", Dock = DockStyle.Bottom };

            public PickerForm(IQActiveDirectoryPicker picker)
            {
                _picker = picker;
                Text = picker.TargetComputer;
                Results.SelectionMode = (picker.Options & adPickerOptions.ADPICKER_MULTISELECT) != 0 ? SelectionMode.MultiExtended : SelectionMode.One;
                var ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                var cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                SearchButton.Click += (s, e) => RunSearch();
                Controls.AddRange(new Control[] { Results, SearchButton, NameBox, Message, ok, cancel });
                AcceptButton = ok;
                CancelButton = cancel;
            }

            internal IEnumerable<string> Picked
            {
                get { return Results.SelectedItems.Cast<string>(); }
            }

            internal void RunSearch()
            {
                Results.Items.Clear();
                Message.Text = string.Empty;
                try
                {
                    Results.Items.AddRange(_picker.Search(NameBox.Text).Cast<object>().ToArray());
                }
                catch (Exception ex)
                {
                    // An unreachable directory leaves the list empty and says why.
                    Message.Text = ex.Message;
                }
            }
        }
    }
}
