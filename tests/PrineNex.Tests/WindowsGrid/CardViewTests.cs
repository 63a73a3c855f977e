using System.Drawing;
using System.Linq;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Layout;
using PrineNex.Common.Windows.Controls.Grid;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class CardViewTests
    {
        // Job 2: the card grid makes its view through its registrator, shows one card per task
        // with the fields of the default layout, takes the card caption from the caption field and
        // selects by business object.
        [Fact]
        public void CardGridShowsLayoutFieldsAndCaptions()
        {
            GridWorld.OnSta(() =>
            {
                var layout = new IQCardGridViewDefaultLayout();
                layout.AddCardColumn("Name", new LayoutViewField { Location = new Point(0, 0), Size = new Size(200, 20) });
                layout.AddCardColumn("Effort", new LayoutViewField { Location = new Point(0, 20), Size = new Size(80, 20) });
                layout.SetCardCaption("Name");
                var tasks = GridWorld.Tasks("first", "second");

                using (var grid = new IQCardGridView())
                {
                    grid.DataGridViewLayoutStoreOptions.LoadGridLayoutFromRegistry = false;
                    grid.Size = new Size(600, 400);
                    grid.DataBind(tasks, layout);
                    IQCardView view = grid.LayoutGridView;

                    Assert.Equal("IQLayoutViewInfo", view.GetViewInfo().GetType().Name);
                    Assert.Equal("IQLayoutViewHandler", view.Handler.GetType().Name);
                    Assert.Equal(new[] { "Name", "Effort" }, view.Columns.Cast<GridColumn>().Select(c => c.FieldName));
                    Assert.Equal(2, view.TemplateCard.Items.Count);
                    Assert.Equal("second", view.GetCardCaption(1));
                    Assert.Equal(2, view.ViewInfo.VisibleCards.Count);

                    grid.SetSelectedBusinessObject(tasks[1]);
                    Assert.Same(tasks[1], grid.GetSelectedBusinessObject<GridTask>());
                    Assert.Throws<System.ArgumentException>(() => grid.GridView);
                }
            });
        }
    }
}
