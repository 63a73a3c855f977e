using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.DateTimeRangeClient;
using PrineNex.Common.Windows.Views;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class DateRangeTests
    {
        // Job 8: the range bar starts with the selection it was given; the planning client moves an
        // overlapping planning down a line (later ones start on the last line) and finds a
        // planning under the mouse.
        [Fact]
        public void RangeBarSelectsDaysAndPlanningClientStacksPlannings()
        {
            GridWorld.OnSta(() =>
            {
                using (var rangeBar = new IQDateTimeRangeControl())
                {
                    rangeBar.SetRangeControl(new DateTime(2024, 3, 5), new DateTime(2024, 3, 9), new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));
                    Assert.True(rangeBar.HasValidTimeRange);
                    Assert.Equal(new DateTime(2024, 3, 5), rangeBar.GetSelectedStartDateTime());
                    Assert.Equal(new DateTime(2024, 3, 9), rangeBar.GetSelectedEndDateTime());
                }

                var client = new IQPlanningClient(new DateTime(2024, 3, 4), new DateTime(2024, 3, 8), new DateTime(2024, 3, 1), new DateTime(2024, 3, 31))
                {
                    MinLineHeight = 10,
                    MaxLineHeight = 30,
                    TextFont = SystemFonts.DefaultFont
                };
                var first = new RangeActivity { Name = "Design", StartDate = new DateTime(2024, 3, 2), EndDate = new DateTime(2024, 3, 10), PlanningColor = Color.SteelBlue };
                var overlapping = new RangeActivity { Name = "Build", StartDate = new DateTime(2024, 3, 6), EndDate = new DateTime(2024, 3, 20), PlanningColor = Color.Orange };
                var later = new RangeActivity { Name = "Test", StartDate = new DateTime(2024, 3, 22), EndDate = new DateTime(2024, 3, 28), PlanningColor = Color.SeaGreen };
                client.Activities.AddRange(new[] { first, overlapping, later });

                Assert.Equal(3, client.InitialSelectionMin);
                Assert.Equal(7, client.InitialSelectionMax);
                Assert.Equal(4.5, client.MapToIndex(new DateTime(2024, 3, 5, 12, 0, 0)));

                using (var range = new RangeControl { Size = new Size(620, 160), Client = client })
                using (var bitmap = new Bitmap(620, 160))
                {
                    range.DrawToBitmap(bitmap, new Rectangle(0, 0, 620, 160));

                    Assert.Equal(new[] { 1, 2, 2 }, new[] { first.GridLine, overlapping.GridLine, later.GridLine });
                    Assert.True(overlapping.Box.Y > first.Box.Y);
                    Assert.Equal(overlapping.Box.Y, later.Box.Y);
                    Rectangle box = overlapping.Box.ContentBox;
                    Point inside = new Point(box.X + box.Width / 2, box.Y + box.Height / 2 + 15);
                    Assert.Same(overlapping, client.HitTest(inside));
                    Assert.Null(client.HitTest(new Point(box.X - 100, box.Y + 15)));
                }
            });
        }

        // Job 8: the snapshot bar keeps its button off while only the name hint shows, and hands a
        // typed name to SnapshotCreated. (DataBind needs the bar on an IQView for its "current" label.)
        [Fact]
        public void SnapshotBarTakesTypedNameButNotHint()
        {
            GridWorld.OnSta(() =>
            {
                using (var bar = new IQSnapshotTrackBar())
                {
                    IQTextBox name = Find<IQTextBox>(bar);
                    IQButton button = Find<IQButton>(bar);
                    string created = null;
                    bar.SnapshotCreated += (sender, snapshotName) => created = snapshotName;

                    name.HintText = "Snapshot name";
                    Assert.True(name.HintMode);
                    Assert.False(button.Enabled);

                    name.Text = "Week 12";
                    Assert.False(name.HintMode);
                    Assert.True(button.Enabled);
                    button.PerformClick();
                    Assert.Equal("Week 12", created);
                    Assert.Equal(string.Empty, name.Text);
                    Assert.False(button.Enabled);
                }
            });
        }

        // Job 8: the snapshot bar on a view paints its snapshot labels and returns, also away from
        // its designer size (a paint that never returns fails after the wait).
        [Fact]
        public void SnapshotBarPaintsItsLabels()
        {
            Task painting = Task.Run(() => GridWorld.OnSta(() =>
            {
                Thread.CurrentThread.IsBackground = true;
                using (var view = new SnapshotView { StartPosition = FormStartPosition.Manual })
                {
                    var bar = new IQSnapshotTrackBar { LabelMember = "Name", Size = new Size(380, 80) };
                    view.Controls.Add(bar);
                    view.Show();
                    bar.DataBind(GridWorld.Tasks("Week 10", "Week 11"));
                    using (var bitmap = new Bitmap(380, 80))
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            Application.DoEvents();
                            bar.DrawToBitmap(bitmap, new Rectangle(0, 0, 380, 80));
                        }
                    }
                    Assert.Equal(new[] { "Week 10", "Week 11" }, Find<IQTrackBar>(bar).Labels.Take(2).Select(l => l.Text));
                }
            }));
            Assert.True(painting.Wait(TimeSpan.FromSeconds(30)));
        }

        private class SnapshotView : IQView
        {
        }

        private static T Find<T>(System.Windows.Forms.Control parent) where T : System.Windows.Forms.Control
        {
            foreach (System.Windows.Forms.Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
