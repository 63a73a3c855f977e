using System.Drawing;
using System.Linq;
using DevExpress.XtraGrid;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Grid;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class ConditionalFormattingTests
    {
        // What a click on the control does (the panel is not shown, so it cannot be clicked).
        private static void Raise(System.Windows.Forms.Control control, string method)
        {
            control.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(System.EventArgs) }, null)
                .Invoke(control, new object[] { System.EventArgs.Empty });
        }

        private static IQDataGridView BoundGrid()
        {
            var grid = new IQDataGridView();
            grid.SetFQN("Tests.WindowsGrid.Formatting");
            grid.DataGridViewLayoutStoreOptions.LoadGridLayoutFromRegistry = false;
            grid.DataGridViewLayoutStoreOptions.StoreGridLayoutToRegistry = false;
            var layout = new IQDataGridViewDefaultLayout();
            layout.AddDefaultColumn("Name");
            layout.AddDefaultColumn("Effort");
            var format = new IQDataGridViewFormat();
            format.AddFormatCondition("Name", "b", Color.Blue, FormatConditionEnum.Equal);
            grid.DataBind(GridWorld.Tasks("a", "b", "c"), layout, format);
            return grid;
        }

        // Job 3: a rule edited in the side panel is written into its condition, applied to the
        // matching rows, and stored with the layout, unlike the formatting's own (system) rules.
        [Fact]
        public void EditedRuleIsAppliedAndStoredWithLayout()
        {
            GridWorld.OnSta(() =>
            {
                using (var grid = BoundGrid())
                {
                    grid.NewConditionalFormatting(false);
                    IQGridConditionalFormattingControl panel = grid.FormattingSidePanel;
                    StyleFormatCondition rule = panel.Condition;

                    Assert.Equal(FormatConditionEnum.Equal, rule.Condition);
                    var offered = (System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>)panel.cbSimpleConditionColumn.DataSource;
                    Assert.Equal(new[] { "Category", "Effort", "Name" }, offered.Select(c => c.Key));

                    panel.cbSimpleConditionColumn.SelectedValue = "Effort";
                    panel.cbSimpleCondition.SelectedValue = FormatConditionEnum.Greater;
                    var value = Assert.IsType<IQNumericUpDown>(panel.ctlSimpleConditionValue1);
                    value.Text = "15";
                    panel.chkFormatApplyToRow.Checked = true;
                    rule.Appearance.BackColor = Color.Red;

                    Assert.Same(grid.GridView.Columns["Effort"], rule.Column);
                    Assert.Equal(15m, rule.Value1);
                    Assert.False(panel.ctlSimpleConditionValue2.Visible);
                    Assert.Equal(Color.Red, grid.GridView.GetCellAppearance(1, grid.GridView.Columns["Name"]).BackColor);
                    Assert.NotEqual(Color.Red, grid.GridView.GetCellAppearance(0, grid.GridView.Columns["Name"]).BackColor);
                    Assert.Equal(Color.Blue, grid.GridView.GetCellAppearance(1, grid.GridView.Columns["Name"]).ForeColor);

                    using (var other = BoundGrid())
                    {
                        Assert.True(other.LoadLayout(grid.GetLayout()));
                        StyleFormatCondition restored = Assert.Single(other.GetFormatConditions().Keys);
                        Assert.Equal(IQGridConditionalFormattingControl.ConditionType.USERCONDITION, restored.Tag);
                        Assert.Equal(FormatConditionEnum.Greater, restored.Condition);
                        Assert.Equal(Color.Red, other.GridView.GetCellAppearance(2, other.GridView.Columns["Effort"]).BackColor);
                    }
                }
            });
        }

        // Closing the panel drops a rule that was never given a value; deleting drops any rule.
        [Fact]
        public void ClosingPanelDropsOnlyEmptyRule()
        {
            GridWorld.OnSta(() =>
            {
                using (var grid = BoundGrid())
                {
                    grid.NewConditionalFormatting(true);
                    IQGridConditionalFormattingControl panel = grid.FormattingSidePanel;
                    Assert.Equal(2, grid.GridView.FormatConditions.Count);
                    Assert.True(panel.tbExtendedCondition.Visible);

                    Raise(panel.ddpCondition, "OnCloseButtonClicked");
                    Assert.Equal(1, grid.GridView.FormatConditions.Count);
                    Assert.False(panel.Visible);

                    var rule = new StyleFormatCondition(FormatConditionEnum.Expression, IQGridConditionalFormattingControl.ConditionType.USERCONDITION, null, null, null, null, true) { Expression = "[Effort] > 10" };
                    grid.ShowConditionalFormatting(rule);
                    Assert.Equal("[" + grid.ResourceManager.GetString("CONDITION_ALL_COLUMNS") + "] - [" + grid.GridView.Columns["Effort"].Caption + "] > 10", grid.GetFormatConditions()[rule]);
                    Raise(panel.ddpCondition, "OnCloseButtonClicked");
                    Assert.Equal(2, grid.GridView.FormatConditions.Count);

                    Raise(panel.btnDeleteCondition, "OnClick");
                    Assert.Equal(1, grid.GridView.FormatConditions.Count);
                }
            });
        }
    }
}
