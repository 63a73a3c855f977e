using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraTab;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Utils;
using PrineNex.Common.Windows.Views;
using PrineNex.Tests.Common;
using Xunit;

namespace PrineNex.Tests.Windows
{
    [Collection("Windows WinForms")]
    public class EditorTests
    {
        public class EditorHost : IQForm
        {
            protected override void InitializeComponent()
            {
                base.InitializeComponent();
                Name = "EditorHost";
            }
        }

        public EditorTests()
        {
            WindowsSample.EnsureRegistry();
            IQAppDomain.Register();
        }

        private static int CountChanges(DevExpress.XtraEditors.BaseEdit editor)
        {
            int changes = 0;
            editor.EditValueChanged += (s, e) => changes++;
            return changes;
        }

        // Job 4: the date, time, number and colour editors show a value, take a typed one and tell the change.
        [Fact]
        public void ValueEditorsTakeValuesAndTellTheirChanges()
        {
            using (EditorHost host = new EditorHost())
            {
                IQDateTimePicker date = new IQDateTimePicker();
                IQTimeEdit time = new IQTimeEdit();
                IQNumericEditBox number = new IQNumericEditBox();
                IQNumericUpDown spin = new IQNumericUpDown { Minimum = 0, Maximum = 10 };
                IQHourMinuteEdit hours = new IQHourMinuteEdit();
                IQColorPicker colour = new IQColorPicker();
                host.Controls.AddRange(new Control[] { date, time, number, spin, hours, colour });
                host.Show();
                Application.DoEvents();
                List<string> changed = new List<string>();
                date.DateTimeChanged += (s, e) => changed.Add("date");
                time.EditValueChanged += (s, e) => changed.Add("time");
                number.EditValueChanged += (s, e) => changed.Add("number");
                spin.EditValueChanged += (s, e) => changed.Add("spin");
                colour.EditValueChanged += (s, e) => changed.Add("colour");

                date.DateTime = new DateTime(2024, 3, 5, 14, 30, 0);
                time.MaskBox.Text = new DateTime(2000, 1, 1, 9, 15, 0).ToShortTimeString();
                number.MaskBox.Text = (1234.5).ToString("n1");
                spin.Value = 8;
                spin.DoSpin(true);
                spin.DoSpin(true);
                hours.Duration = TimeSpan.FromMinutes(90);
                colour.Color = Color.Teal;

                Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), date.DateTime);
                Assert.Equal(new TimeSpan(9, 15, 0), time.Time.TimeOfDay);
                Assert.Equal(1234.5, number.Value);
                Assert.Equal(10m, spin.Value);
                Assert.Equal("01:30", hours.Text);
                Assert.Equal(Color.Teal, colour.Color);
                Assert.Equal(new[] { "colour", "date", "number", "spin", "time" }, changed.Distinct().OrderBy(c => c));
            }
        }

        // Job 4: the duration editor shows a duration in the chosen unit and reads a typed one back.
        [Fact]
        public void DurationEditConvertsBetweenUnits()
        {
            using (EditorHost host = new EditorHost())
            {
                IQDurationEdit duration = new IQDurationEdit { Name = "duration", WorkingDayHours = 8 };
                host.Controls.Add(duration);
                host.Show();
                Application.DoEvents();
                int changes = 0;
                duration.DurationChanged += (s, e) => changes++;
                DevExpress.XtraEditors.ButtonEdit text = duration.Controls.Find("txtDuration", true).OfType<DevExpress.XtraEditors.ButtonEdit>().Single();

                duration.SelectedDurationUnit = IQDurationEdit.DurationUnit.WorkingDays;
                duration.Duration = TimeSpan.FromHours(20);
                Assert.Equal("2.5", text.Text.Replace(',', '.'));

                text.Text = "1.5";
                Assert.Equal(TimeSpan.FromHours(12), duration.Duration);

                duration.SelectedDurationUnit = IQDurationEdit.DurationUnit.Hours;
                Assert.Equal("12", text.Text);
                Assert.Equal(2, changes);
            }
        }

        // Job 4: the drop-down lists pick items by value and tell the selection change.
        [Fact]
        public void DropDownListsSelectByValue()
        {
            using (EditorHost host = new EditorHost())
            {
                TestTask alpha = new TestTask { Name = "Alpha" }, beta = new TestTask { Name = "Beta" };
                IQDropDownList list = new IQDropDownList { Name = "lstTasks" };
                IQImageDropDownList images = new IQImageDropDownList();
                images.Items.Add(new IQImageDropDownListItem("Low", 0));
                images.Items.Add(new IQImageDropDownListItem("High", 1));
                host.Controls.AddRange(new Control[] { list, images });
                host.Show();
                Application.DoEvents();
                int selections = 0;
                list.SelectedIndexChanged += (s, e) => selections++;

                list.SetDataSource(new List<KeyValuePair<string, BusinessObject>>
                {
                    new KeyValuePair<string, BusinessObject>("Alpha", alpha),
                    new KeyValuePair<string, BusinessObject>("Beta", beta)
                });
                list.SelectedValue = beta;
                images.EditValue = 1;

                Assert.Same(beta, list.SelectedValue);
                Assert.Equal("Beta", list.Text);
                Assert.Equal(2, selections);
                Assert.Equal("High", images.Text);
            }
        }

        // Job 4: the memo bound to a number shows it; text that is no number is flagged and kept
        // out of the object until it is corrected.
        [Fact]
        public void BusinessMemoEditShowsANumberAndFlagsTextThatIsNone()
        {
            using (EditorHost host = new EditorHost())
            {
                TestTask task = new TestTask { Effort = 5 };
                IQBusinessObjectMemoEdit memo = new IQBusinessObjectMemoEdit { Name = "txtEffort", TextMember = "Effort", DataBind = true };
                host.Controls.Add(memo);
                host.Show();
                Application.DoEvents();

                memo.SetControlData(task);
                Assert.Equal("5", memo.Text);

                memo.Text = "five";
                Assert.False(host.IsValid());
                Assert.Equal(5, task.Effort);

                memo.Text = "42";
                Assert.True(host.IsValid());
                Assert.Equal(42, task.Effort);
            }
        }

        // Job 4: the number box loads an empty nullable number and writes a typed one back.
        [Fact]
        public void BusinessNumericEditBoxTakesAnEmptyNullableNumber()
        {
            using (EditorHost host = new EditorHost())
            {
                TestTask task = new TestTask();
                IQBusinessNumericEditBox number = new IQBusinessNumericEditBox { Name = "numEffort", ValueMember = "Effort" };
                host.Controls.Add(number);
                host.Show();
                Application.DoEvents();

                number.SetControlData(task);
                Assert.True(number.IsNullValue);

                number.Value = 7;
                number.SetBusinessObjectData(task);
                Assert.Equal(7, task.Effort);
            }
        }

        // Job 4: the tab control asks for the content of an empty page and tells the page change;
        // the split container collapses and expands its side panel.
        [Fact]
        public void TabAndSplitContainerSwitchPages()
        {
            using (EditorHost host = new EditorHost())
            {
                IQSplitContainer split = new IQSplitContainer { Name = "split", Dock = DockStyle.Fill, SplitterPosition = 120 };
                IQTab tab = new IQTab { Name = "tab", Dock = DockStyle.Fill };
                XtraTabPage first = tab.TabPages.Add("First"), second = tab.TabPages.Add("Second");
                first.Controls.Add(new IQLabel { Text = "content" });
                split.Panel2.Controls.Add(tab);
                host.Controls.Add(split);
                host.Show();
                Application.DoEvents();
                List<string> seen = new List<string>();
                tab.TabPageContainsNoControls += (s, e) => e.TabPage.Controls.Add(new IQLabel { Text = "loaded" });
                tab.SelectedPageChanged += (s, e) => seen.Add(e.Page.Text);

                tab.SelectedTabPage = second;
                split.CollapseSidePanel();
                Assert.Equal(DevExpress.XtraEditors.SplitPanelVisibility.Panel1, split.PanelVisibility);
                split.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Both;

                Assert.Equal(new[] { "Second" }, seen);
                Assert.Equal("loaded", second.Controls[0].Text);
                Assert.Equal(DevExpress.XtraEditors.SplitPanelVisibility.Both, split.PanelVisibility);
                Assert.Equal(DevExpress.XtraTab.ViewInfo.XtraTabHitTest.PageHeader, tab.CalcHitInfo(new Point(5, 5)).HitTest);
            }
        }

        // Job 4: the auto-complete text box remembers entered texts for the next box of the same name.
        [Fact]
        public void AutoCompleteTextBoxRemembersEntries()
        {
            string entry = "Entry " + Guid.NewGuid().ToString("N");
            using (EditorHost host = new EditorHost())
            {
                IQAutoCompleteTextBox box = new IQAutoCompleteTextBox { Name = "txtSearch" };
                host.Controls.Add(box);
                box.AutoCompleteList.Add(entry);
            }

            using (EditorHost host = new EditorHost())
            {
                IQAutoCompleteTextBox box = new IQAutoCompleteTextBox { Name = "txtSearch" };
                host.Controls.Add(box);
                Assert.Contains(entry, box.AutoCompleteList.Cast<string>());
            }
        }

        // Job 4: the track bar selects the list's object at its position; null stands for "current".
        [Fact]
        public void TrackBarSelectsTheObjectAtItsPosition()
        {
            List<TestTask> snapshots = new List<TestTask> { new TestTask(), new TestTask() };
            IQTrackBar bar = new IQTrackBar { DataSource = snapshots };
            bar.Properties.Maximum = snapshots.Count;
            int changes = 0;
            bar.ValueChanged += (s, e) => changes++;
            using (Form form = TestForms.Show(bar, 300, 80))
            {
                bar.SelectedValue = snapshots[1];
                Assert.Equal(1, bar.Value);
                Assert.Same(snapshots[1], bar.SelectedValue);

                bar.SelectedValue = null;
                Assert.Equal(snapshots.Count, bar.Value);
                Assert.Null(bar.SelectedValue);
                Assert.Equal(2, changes);
            }
        }

        // Job 4: the ribbon menu runs the clicked item, check items follow their tag, galleries keep one colour checked.
        [Fact]
        public void RibbonMenuItemsAndColourGallery()
        {
            using (EditorHost host = new EditorHost())
            {
                IQRibbonMenu ribbon = new IQRibbonMenu();
                RibbonPage page = new RibbonPage("Home");
                RibbonPageGroup group = new RibbonPageGroup("Edit");
                BarButtonItem save = new BarButtonItem { Caption = "Save" };
                BarSubItem zoom = new BarSubItem { Caption = "Zoom" };
                BarButtonItem zoom100 = new BarButtonItem { Caption = "100%", Tag = 100, ButtonStyle = BarButtonStyle.Check };
                BarButtonItem zoom200 = new BarButtonItem { Caption = "200%", Tag = 200, ButtonStyle = BarButtonStyle.Check };
                ribbon.Items.AddRange(new BarItem[] { save, zoom, zoom100, zoom200 });
                zoom.AddItems(new BarItem[] { zoom100, zoom200 });
                group.ItemLinks.Add(save);
                group.ItemLinks.Add(zoom);
                page.Groups.Add(group);
                ribbon.Pages.Add(page);
                host.Controls.Add(ribbon);
                host.Show();
                Application.DoEvents();
                int saves = 0;
                save.ItemClick += (s, e) => saves++;

                save.PerformClick();
                ribbon.SetDownStateByTagValue(zoom, 200);
                ribbon.ClearRibbonGroup(group);

                Assert.Equal(1, saves);
                Assert.True(zoom200.Down);
                Assert.False(zoom100.Down);
                Assert.Equal(0, group.ItemLinks.Count);
                Assert.False(ribbon.Items.Contains(save));

                IQColorBarButtonItem colours = new IQColorBarButtonItem();
                GalleryUtils.SetSelectedGalleryColor(colours.GalleryDropDown.Gallery, Color.FromArgb(1, 2, 3));
                Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), GalleryUtils.GetSelectedGalleryColor(colours.GalleryDropDown.Gallery, Color.Empty).ToArgb());
                Assert.Single(colours.GalleryDropDown.Gallery.GetAllItems().Where(i => i.Checked));
            }
        }
    }
}
