using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views.Widget;
using DevExpress.XtraEditors;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Windows.Controls.Kanban;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    /// <summary>A kanban column: its name is the caption, its tasks are the cards.</summary>
    [Serializable]
    [TableInfo(typeof(GridStage))]
    public class GridStage : BusinessObject
    {
        private Guid _stageId = Guid.NewGuid();
        private string _name;

        [ColumnInfo(true, false)]
        [FieldName("_stageId")]
        public Guid StageId
        {
            get { return _stageId; }
            set { _stageId = value; }
        }

        [ColumnInfo(false, true, 100)]
        [FieldName("_name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public BusinessObjectList<GridTask> Tasks { get; } = new BusinessObjectList<GridTask>();

        protected override void LockObject()
        {
        }

        protected override void UnlockObject()
        {
        }
    }

    /// <summary>The content of a card: it shows the task's name.</summary>
    public class GridTaskWidget : UserControl, IIQKanbanWidget
    {
        public BusinessObject CurrentBusinessObject { get; set; }
        public string Caption { get { return ((GridTask)CurrentBusinessObject).Name; } }
        public Control Control { get { return this; } }
        public List<CustomHeaderButton> HeaderButtons { get; } = new List<CustomHeaderButton> { new IQCustomHeaderButton { Type = CustomHeaderButtonTypes.Collapse } };
        public List<CustomHeaderButton> CollapsedHeaderButtons { get; } = new List<CustomHeaderButton> { new IQCustomHeaderButton { Type = CustomHeaderButtonTypes.Expand } };
        public bool IsLocked { get { return false; } }
        public Image HeaderImage { get { return null; } }

        public void TransferBusinessObjectDataOnView()
        {
            Text = Caption;
        }
    }

    [Collection("WindowsGrid WinForms")]
    public class KanbanTests
    {
        // Job 6: each stage's tasks become cards in its column; dragging a card's caption into the
        // next column moves the task between the stages' lists, a header button expands a card,
        // a caption double-click goes to the board instead of maximizing, the arrow key moves the
        // selection across, and a locked board is not dragged.
        [Fact]
        public void CardsFollowStagesAndMoveBetweenThem()
        {
            GridWorld.OnSta(() =>
            {
                var stages = new BusinessObjectList<GridStage> { new GridStage { Name = "To do" }, new GridStage { Name = "Done" } };
                stages[0].Tasks.AddRange(GridWorld.Tasks("a", "b"));
                stages[1].Tasks.AddRange(GridWorld.Tasks("c"));

                using (var form = new Form { Size = new Size(800, 600) })
                using (var chart = new IQKanbanChart { Dock = DockStyle.Fill, StackGroupCaptionMember = "Name", StackGroupItemsMember = "Tasks" })
                {
                    form.Controls.Add(chart);
                    chart.DocumentLayout.ContentType = typeof(GridTaskWidget);
                    chart.DocumentLayout.HeaderHeight = 30;
                    chart.DocumentLayout.ContentHeight = 90;
                    chart.DataBind(stages);
                    form.Show();
                    // The search box's placeholder filters nothing: the cards stay after its delay.
                    Action settle = () => { for (var wait = Stopwatch.StartNew(); wait.ElapsedMilliseconds < 700;) Application.DoEvents(); };
                    settle();

                    Assert.Equal(new[] { "a", "b", "c" }, chart.StackGroups.SelectMany(g => g.Items).Cast<IQKanbanDocument>().Select(d => ((GridTask)d.BusinessObject).Name));
                    var cards = chart.Documents.Cast<IQKanbanDocument>().ToList();
                    foreach (var card in cards)
                        card.Control.DrawToBitmap(new Bitmap(10, 10), new Rectangle(0, 0, 10, 10));
                    Assert.Equal(new[] { "a", "b", "c" }, cards.Select(d => d.Caption));
                    Assert.All(cards, d => Assert.Equal(30, d.Height));
                    Assert.All(cards, d => Assert.True(d.IsVisible));

                    var b = cards[1];
                    var done = chart.StackGroups[1];
                    Control container = b.Container;
                    Point target = new Point(container.Parent.Width * 3 / 4, 500);
                    TestForms.Mouse(container, "OnMouseDown", 5, 5);
                    TestForms.Mouse(container, "OnMouseUp", target.X - container.Left, target.Y - container.Top);
                    Assert.Same(done, b.Parent);
                    Assert.Equal(new[] { "a" }, stages[0].Tasks.Select(t => t.Name));
                    Assert.Equal(new[] { "c", "b" }, stages[1].Tasks.Select(t => t.Name));

                    b.SetSelected(true);
                    Assert.Same(stages[1].Tasks[1], chart.GetSelectedBusinessObject<GridTask>());
                    Assert.Same(stages[1], chart.GetStackGroupAt<GridStage>(new Point(container.Parent.Width - 5, 10)));

                    var expand = (IQCustomHeaderButton)b.CustomHeaderButtons.Single();
                    container.DrawToBitmap(new Bitmap(container.Width, container.Height), container.ClientRectangle);
                    Rectangle bounds = expand.GetScreenBounds();
                    Point local = container.PointToClient(bounds.Location);
                    Assert.Equal(CustomHeaderButtonTypes.Expand, expand.Type);
                    TestForms.Mouse(container, "OnMouseUp", local.X + 2, local.Y + 2);
                    Assert.Equal(120, b.Height);

                    int headerDoubleClicks = 0;
                    chart.DocumentHeaderDoubleClick += (s, e) => headerDoubleClicks++;
                    TestForms.Mouse(container, "OnMouseDoubleClick", 5, 5, clicks: 2);
                    Assert.Equal(1, headerDoubleClicks);
                    Assert.False(b.IsMaximized);

                    chart.OnDocumentKeyDown(new KeyEventArgs(Keys.Left));
                    Assert.Equal("a", chart.GetSelectedBusinessObject<GridTask>().Name);

                    chart.Lock();
                    TestForms.Mouse(cards[0].Container, "OnMouseDown", 5, 5);
                    TestForms.Mouse(cards[0].Container, "OnMouseUp", target.X - cards[0].Container.Left, target.Y - cards[0].Container.Top);
                    Assert.Equal(new[] { "a" }, stages[0].Tasks.Select(t => t.Name));

                    // Typing into the search box filters the cards: b is the one planning task.
                    chart.FilterPanel.Visible = true;
                    ((TextEdit)chart.FilterPanel.Controls[0].Controls[0]).MaskBox.Text = "Plan";
                    settle();
                    Assert.Equal(new[] { "b" }, cards.Where(d => d.IsVisible).Select(d => d.Caption));
                }
            });
        }
    }
}
