// Stand-in for the ILOG table auto-format dialog (no served package provides it): lists the preset
// schemes and gives back the row of the one chosen. Only the scheme properties the edited control
// type has are offered.
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ILOG.Views.Windows.Forms.Design.Resources;

namespace ILOG.Views.Windows.Forms.Design
{
    /// <summary>
    /// Lets the user pick an auto-format scheme for a table.
    /// </summary>
    public class TreeTableAutoFormatDialog : Form
    {
        private readonly DataTable _schemes;
        private readonly ListBox _list;

        /// <summary>
        /// Creates the dialog for <paramref name="table"/>, whose designed control is of type
        /// <paramref name="controlType"/>.
        /// </summary>
        public TreeTableAutoFormatDialog(Control table, Type controlType)
        {
            _schemes = TreeTableAutoFormats.Create();
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(controlType);
            for (int i = _schemes.Columns.Count - 1; i >= 0; i--)
            {
                string name = _schemes.Columns[i].ColumnName;
                if (name != TreeTableAutoFormats.SchemeName && properties[name] == null)
                    _schemes.Columns.RemoveAt(i);
            }

            Text = "Auto Format";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 200);

            _list = new ListBox();
            _list.Name = "schemes";
            _list.Bounds = new Rectangle(8, 8, 244, 150);
            foreach (DataRow row in _schemes.Rows)
                _list.Items.Add(row[TreeTableAutoFormats.SchemeName]);

            Button ok = new Button();
            ok.Name = "ok";
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Bounds = new Rectangle(96, 166, 75, 25);

            Button cancel = new Button();
            cancel.Name = "cancel";
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Bounds = new Rectangle(177, 166, 75, 25);

            Controls.Add(_list);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Gets the row of the chosen scheme, or null when none is chosen.
        /// </summary>
        public DataRow SelectedData
        {
            get { return _list.SelectedIndex >= 0 ? _schemes.Rows[_list.SelectedIndex] : null; }
        }
    }
}
