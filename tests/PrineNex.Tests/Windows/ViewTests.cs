using System;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Views;
using Xunit;

namespace PrineNex.Tests.Windows
{
    [Collection("Windows WinForms")]
    public class ViewTests
    {
        public class SampleDialog : IQDialog
        {
            public IQTextBox TxtName;
            public IQButton BtnOk;

            protected override void InitializeComponent()
            {
                base.InitializeComponent();
                TxtName = new IQTextBox { Name = "txtName", Dock = DockStyle.Top };
                BtnOk = new IQButton { Name = "btnOk", Text = "OK", Dock = DockStyle.Bottom };
                TxtName.Validating += (s, e) =>
                {
                    if (TxtName.Text.Length == 0)
                        SetErrorProvider(TxtName, "Name is required");
                    else
                        RemoveErrorProvider(TxtName);
                };
                Controls.Add(TxtName);
                Controls.Add(BtnOk);
                Name = "SampleDialog";
            }
        }

        public class SampleForm : IQForm
        {
            protected override void InitializeComponent()
            {
                base.InitializeComponent();
                Name = "SampleFormForBounds";
            }
        }

        public ViewTests()
        {
            WindowsSample.EnsureRegistry();
        }

        // Job 1: the texts of the view and of its controls come from the resource manager.
        [Fact]
        public void ViewAndControlTextsComeFromResources()
        {
            TestResourceManager resources = new TestResourceManager()
                .Add("Tests.SampleDialog_Text", "Edit contact")
                .Add("Tests.SampleDialog.btnOk_Text", "Save");
            using (SampleDialog dialog = new SampleDialog())
            {
                new ResourceAssigner(resources).AssignControlResourceData(dialog, "Tests.SampleDialog");

                Assert.Equal("Edit contact", dialog.Text);
                Assert.Equal("Save", dialog.BtnOk.Text);
                Assert.Equal(string.Empty, dialog.TxtName.Text);
            }
        }

        // Job 1: Lock makes the editors read-only and disables the buttons; Unlock undoes it.
        [Fact]
        public void LockAndUnlockReachEveryControl()
        {
            using (SampleDialog dialog = new SampleDialog())
            {
                dialog.Lock();
                Assert.True(dialog.TxtName.Properties.ReadOnly);
                Assert.False(dialog.BtnOk.Enabled);

                dialog.Unlock();
                Assert.False(dialog.TxtName.Properties.ReadOnly);
                Assert.True(dialog.BtnOk.Enabled);
            }
        }

        // Job 1: a control error makes the view invalid; without errors the ViewIsValid handlers decide.
        [Fact]
        public void ValidationUsesControlErrorsThenViewIsValid()
        {
            using (SampleDialog dialog = new SampleDialog())
            {
                dialog.Show();
                Application.DoEvents();

                Assert.False(dialog.IsValid());
                Assert.Equal("Name is required", dialog.CurrentErrorProvider.GetError(dialog.TxtName));

                dialog.TxtName.Text = "Jane";
                Assert.True(dialog.IsValid());

                dialog.ViewIsValid += (s, e) => e.IsValid = false;
                Assert.False(dialog.IsValid());
            }
        }

        // Job 1: size and position are saved when the view is disposed and restored by the next one.
        [Fact]
        public void SizeAndPositionAreRestored()
        {
            using (SampleForm first = new SampleForm())
            {
                first.StartPosition = FormStartPosition.Manual;
                first.Bounds = new Rectangle(40, 30, 420, 310);
            }

            using (SampleForm second = new SampleForm())
            {
                Assert.Equal(new Size(420, 310), second.Size);
                Assert.Equal(new Point(40, 30), second.Location);
                Assert.Equal(FormStartPosition.Manual, second.StartPosition);
            }
        }
    }
}
