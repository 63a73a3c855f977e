using System;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using PrineNex.Common.Windows.Forms;
using WebTreeTable = ILOG.Views.Web.UI.TreeTable;

namespace PrineNex.Tests.ILOGViews
{
    /// <summary>
    /// The page the host test serves (Table.aspx inherits it): a tree of parts in the web TreeTable,
    /// columns set on the first request only, and a log of the table's events.
    /// </summary>
    public class TablePage : Page
    {
        public class Part
        {
            public string Name { get; set; }
            public int Weight { get; set; }
            public string Note { get; set; }
        }

        Literal log;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Part bike = new Part { Name = "Bike", Weight = 9, Note = "Touring bike in steel" },
                wheel = new Part { Name = "Wheel", Weight = 2, Note = "28in" };
            DefaultTreeModel parts = new DefaultTreeModel();
            parts.Add(null, bike);
            parts.Add(bike, wheel);
            parts.Add(bike, new Part { Name = "Frame", Weight = 4, Note = "Steel frame with carbon fork" });
            parts.Add(wheel, new Part { Name = "Spoke", Weight = 1, Note = "" });

            WebTreeTable table = BehindLicenceCheck.CreateTable();
            table.ID = "Table";
            table.Width = Unit.Pixel(300);
            table.Height = Unit.Pixel(150);
            if (!IsPostBack)
            {
                table.RowHeadersVisible = false;
                table.Columns.Add(new TreeColumn("Part", "Name") { Width = 150, ShowToolTip = true });
                table.Columns.Add(new TableColumn("Weight", "Weight") { Width = 60 });
                table.Columns.Add(new TableColumn("Note", "Note") { Width = 60, ShowToolTip = true });
            }
            table.TreeModel = parts;
            table.Click += (s, a) => log.Text += "Click " + a.X + "," + a.Y + ";";
            table.NodeStateChanged += (s, a) => log.Text += "NodeStateChanged " + ((Part)a.Node).Name + " " + (s == table) + ";";
            table.SelectionChanged += (s, a) => log.Text += "SelectionChanged " + string.Join(",", table.GetSelection()) + ";";

            Control form = FindControl("form1");
            form.Controls.Add(table);
            log = new Literal { ID = "Log", EnableViewState = false };
            form.Controls.Add(log);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // On a postback the columns are back from the view state only now.
            foreach (TableColumn column in ((WebTreeTable)FindControl("form1").FindControl("Table")).Columns)
            {
                TreeColumn tree = column as TreeColumn;
                if (tree != null)
                {
                    tree.ExpandedButtonImage = new Bitmap(9, 9);
                    tree.CollapsedButtonImage = new Bitmap(9, 9);
                }
            }
        }
    }
}
