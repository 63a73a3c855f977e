using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraTreeList.Nodes;
using PrineNex.Common.Windows.Controls;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class TreeListItemTests
    {
        // Job 4: bound to a list of items, the tree list shows the parental items as roots with
        // their children below, each with its edit and delete images.
        [Fact]
        public void TreeListShowsBoundItems()
        {
            GridWorld.OnSta(() =>
            {
                var tasks = GridWorld.Tasks("Project A", "Task 1", "Project B");
                var items = new List<IQTreeListItem>
                {
                    new IQTreeListItem(tasks[0], true, null, "Project A", false),
                    new IQTreeListItem(tasks[1], false, tasks[0].TaskId, "Task 1", false),
                    new IQTreeListItem(tasks[2], true, null, "Project B", false)
                };

                using (var tree = new IQTreeList())
                using (TestForms.Show(tree, 300, 200))
                {
                    tree.DataBind(items);

                    Assert.Equal(new[] { "Project A", "Project B" }, tree.Nodes.Cast<TreeListNode>().Select(n => n.GetDisplayText("Name")));
                    TreeListNode child = tree.Nodes[0].Nodes.Cast<TreeListNode>().Single();
                    Assert.Equal("Task 1", child.GetDisplayText("Name"));
                    Assert.Same(tasks[1], child.Tag);
                    Assert.NotNull(tree.EditImage);
                    Assert.NotNull(tree.DeleteImage);
                }
            });
        }
    }
}
