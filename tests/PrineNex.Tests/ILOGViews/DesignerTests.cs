using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ILOG.Views.Web.UI.Design;
using ILOG.Views.Windows.Forms.Design;
using PrineNex.Common.Windows.Forms;
using Xunit;
using WebTreeTable = ILOG.Views.Web.UI.TreeTable;

namespace PrineNex.Tests.ILOGViews
{
    [Collection("Gantt WinForms")]
    public class DesignerTests
    {
        /// <summary>
        /// The design surface's side of the web control designer; the count of refreshes stands for
        /// the design view. Mono leaves the web ControlDesigner unimplemented (its constructor and
        /// UpdateDesignTimeHtml throw NotImplementedException), so this one is made without running
        /// its constructor.
        /// </summary>
        class SurfaceDesigner : System.Web.UI.Design.ControlDesigner
        {
            public int Refreshes;

            public override void UpdateDesignTimeHtml()
            {
                Refreshes++;
            }
        }

        [Designer(typeof(DialogDesigner))]
        public class PartDialog : Form
        {
            public string Part { get; set; }
        }

        // Job 3: the smart-tag actions of the web TreeTable at design time: "Edit Columns..." opens
        // the columns' collection editor (a column is added), "Auto Format..." applies the chosen
        // scheme to the table and refreshes the design view; the Default scheme resets the colours.
        [Fact]
        public void ActionListEditsColumnsAndAppliesAutoFormat()
        {
            WebTreeTable table = BehindLicenceCheck.CreateTable();
            table.InnerControl.EndInit();
            new Container().Add(table, "Table1");
            SurfaceDesigner designer = (SurfaceDesigner)FormatterServices.GetUninitializedObject(typeof(SurfaceDesigner));
            TreeTableActionList actions = new TreeTableActionList(table, designer);
            DesignerActionItemCollection items = actions.GetSortedActionItems();
            Assert.Equal(2, items.Count);

            TestForms.WhenOpens<Form>(form => form.Text.EndsWith("Collection Editor"), form => { Click(form, "Add"); Click(form, "OK"); });
            Invoke(actions, items[0]);
            Assert.IsType<TableColumn>(Assert.Single(table.Columns));

            TestForms.WhenOpens<Form>(form => form is TreeTableAutoFormatDialog, form => Choose(form, "Colorful"));
            Invoke(actions, items[1]);
            Assert.Equal(Color.LightYellow, table.BackColor);
            Assert.Equal(Color.Gold, table.HeaderForeColor);
            Assert.Equal(GridLineStyle.Dot, table.GridLineStyle);
            Assert.Equal(1, designer.Refreshes);

            TestForms.WhenOpens<Form>(form => form is TreeTableAutoFormatDialog, form => Choose(form, "Default"));
            Invoke(actions, items[1]);
            Assert.Equal(SystemColors.Window, table.BackColor);
            Assert.Equal(GridLineStyle.Solid, table.GridLineStyle);
            Assert.Equal(2, designer.Refreshes);
        }

        // Job 4: on a design surface, a dialog's properties seen through its designer lack the form
        // properties DialogDesigner hides; its own properties and the other form properties stay.
        [Fact]
        public void DialogDesignerHidesFormProperties()
        {
            using (DesignSurface surface = new DesignSurface(typeof(UserControl)))
            {
                IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
                PartDialog dialog = (PartDialog)host.CreateComponent(typeof(PartDialog), "partDialog");
                Assert.IsType<DialogDesigner>(host.GetDesigner(dialog));

                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(dialog);
                foreach (string hidden in new[] { "BackColor", "Size", "FormBorderStyle", "AcceptButton", "TopMost", "Font" })
                    Assert.Null(properties[hidden]);
                foreach (string kept in new[] { "Part", "Text", "StartPosition", "Name" })
                    Assert.NotNull(properties[kept]);
            }
        }

        /// <summary>
        /// Runs an action item as the smart-tag panel does: the action list's method of the item's
        /// name (Mono leaves DesignerActionMethodItem.Invoke unimplemented).
        /// </summary>
        static void Invoke(DesignerActionList actions, DesignerActionItem item)
        {
            MethodInfo method = actions.GetType().GetMethod(((DesignerActionMethodItem)item).MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method.Invoke(actions, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static void Choose(Form dialog, string scheme)
        {
            ListBox schemes = (ListBox)dialog.Controls.Find("schemes", true)[0];
            schemes.SelectedItem = scheme;
            Click(dialog, "OK");
        }

        static void Click(Control parent, string text)
        {
            Button button = TestForms.FindAll<Button>(parent).FirstOrDefault(b => b.Text.Replace("&", "") == text);
            if (button == null)
                throw new InvalidOperationException("No button " + text + " on " + parent.Text);
            button.PerformClick();
        }
    }
}
