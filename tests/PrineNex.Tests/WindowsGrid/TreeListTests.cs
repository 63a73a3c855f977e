using System.Linq;
using DevExpress.XtraTreeList.Columns;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Grid;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class TreeListTests
    {
        // Job 4: the tree list builds its columns from the prompt names and its nodes from the
        // parent keys; the drop-down shows the selected object's text.
        [Fact]
        public void TreeListNestsTasksAndDropDownShowsSelection()
        {
            GridWorld.OnSta(() =>
            {
                var tasks = GridWorld.Tasks("root", "child", "other");
                tasks[1].ParentId = tasks[0].TaskId;
                var layout = new IQDataGridViewDefaultLayout();
                layout.AddDefaultColumn("Name");
                layout.AddIgnoreColumn("Category");

                using (var tree = new IQTreeList { KeyFieldName = "TaskId", ParentFieldName = "ParentId" })
                using (var dropDown = new IQTreeListDropDown())
                {
                    tree.DataBind(tasks, layout);

                    Assert.Equal(new[] { "Name", "Effort" }, tree.Columns.Cast<TreeListColumn>().Select(c => c.FieldName));
                    Assert.Equal(new[] { "Name" }, tree.Columns.Cast<TreeListColumn>().Where(c => c.Visible).Select(c => c.FieldName));
                    Assert.Equal(2, tree.Nodes.Count);
                    Assert.Equal(3, tree.GetAllNodes().Count);
                    Assert.Same(tree.GetNodeById(tasks[0].TaskId), tree.GetNodeById(tasks[1].TaskId).ParentNode);

                    tree.SetSelectedBusinessObject(tasks[1]);
                    Assert.Same(tasks[1], tree.GetSelectedBusinessObject<GridTask>());
                    tree.DeleteTreeNode(tree.GetNodeById(tasks[0].TaskId));
                    Assert.Null(tree.GetSelectedBusinessObject<GridTask>());
                    Assert.Single(tree.GetAllNodes());

                    string selected = null;
                    dropDown.SelectedValueChanged += (sender, e) => selected = dropDown.EditValue as string;
                    dropDown.DataBind(tasks, layout, "TaskId", "ParentId");
                    dropDown.SetSelectedBusinessObject(tasks[1].TaskId);
                    Assert.Equal("child", selected);
                    Assert.Equal("child", dropDown.EditValue);
                }
            });
        }
    }
}
