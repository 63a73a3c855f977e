using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Helpers;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Controls;
using Xunit;

namespace PrineNex.Tests.Windows
{
    [Collection("Windows WinForms")]
    public class PanelTests
    {
        /// <summary>A comment as the comment panel reads it, by property names.</summary>
        public class SampleComment : BusinessObject
        {
            public string Author { get; set; }
            public DateTime Created { get; set; }
            public string Summary { get; set; }
            public string Note { get; set; }
            public string NoteRtf { get; set; }
            protected override void LockObject() { }
            protected override void UnlockObject() { }
        }

        public PanelTests()
        {
            WindowsSample.EnsureRegistry();
            IQAppDomain.Register();
        }

        // Job 5: the comment panel shows the summary collapsed and the rich text note expanded.
        [Fact]
        public void CommentPanelShowsSummaryThenNote()
        {
            IQCommentPanel panel = new IQCommentPanel();
            using (Form form = TestForms.Show(panel, 600, 300))
            {
                SampleComment comment = new SampleComment
                {
                    Author = "Jane", Created = new DateTime(2024, 3, 5, 10, 0, 0), Summary = "Short",
                    NoteRtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 The whole\par note}"
                };
                panel.CreateNewComment(comment, "Author", "Created", "Summary", "Note", "NoteRtf");
                Assert.Equal("Short", panel.TxtShortDescription.Text);
                Assert.Equal("Jane", panel.Controls.Find("lblCreatedBy", true).Single().Text);

                panel.Collapsed = false;
                Application.DoEvents();

                Assert.False(panel.TxtShortDescription.Visible);
                Assert.True(panel.ReMain.Visible);
                Assert.Equal("The whole\nnote", panel.ReMain.Text);
            }
        }

        // Job 6: the timeline draws the traces, naming the related object and the changed value.
        [Fact]
        public void TimelineDrawsTracesWithTheirObjects()
        {
            IQTimeLineTraces timeline = new IQTimeLineTraces();
            Guid project = Guid.NewGuid(), user = Guid.NewGuid();
            timeline.Relations.Add(new BusinessObjectRelation { ObjectId = project, Type = BorTypes.project.ToString(), ObjectName = "Bridge", AddInfo = "2024-1" });
            timeline.Relations.Add(new BusinessObjectRelation { ObjectId = user, Type = BorTypes.user.ToString(), ObjectName = "Jane" });
            timeline.Traces.Add(new TraceJs
            {
                ActionLocalized = "{tBo}: {tVal}", ActionDateTime = DateTime.Now, ChangedById = user, ProjectId = project,
                ReplValues = new ReplaceValues { tBo = user.ToString(), tVal = "8h" }
            });
            using (Form form = TestForms.Show(timeline, 500, 300))
            using (Bitmap image = new Bitmap(timeline.Width, timeline.Height))
            {
                timeline.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));

                Assert.True(CountPixels(image, Color.BlueViolet) > 0);
                Assert.True(CountPixels(image, Color.Brown) > 0);
            }
        }

        // Job 7: the preview panel shows images in a picture box, text files as locked text and
        // other files through their preview handler (none here: a message).
        [Fact]
        public void PreviewPanelShowsImagesTextAndOtherFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pnx-preview-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string imageFile = Path.Combine(folder, "picture.png"), textFile = Path.Combine(folder, "notes.txt"), otherFile = Path.Combine(folder, "plan.xyz");
            using (Bitmap bitmap = new Bitmap(20, 10))
                bitmap.Save(imageFile, ImageFormat.Png);
            File.WriteAllText(textFile, "first line");
            File.WriteAllText(otherFile, "data");
            // the panel loads through IQAppDomain: its invoker belongs on this (pumping) thread,
            // as on the program's UI thread, not on a thread an earlier test registered it from
            PrineNex.Common.Threading.IQAppDomain._invoker = null;
            PrineNex.Common.Threading.IQAppDomain.Register();
            IQPreviewPanel panel = new IQPreviewPanel();
            using (Form form = TestForms.Show(panel, 400, 300))
            {
                Assert.Equal(new Size(20, 10), Load<IQPictureBox>(panel, imageFile).Image.Size);

                IQRichTextBox text = Load<IQRichTextBox>(panel, textFile);
                Assert.Equal("first line", text.Text);
                Assert.True(text.IsLocked);

                Assert.Equal("No preview available.", Load<IQPreviewHandlerHost>(panel, otherFile).Message);
            }
            Directory.Delete(folder, true);
        }

        private static T Load<T>(IQPreviewPanel panel, string file) where T : Control
        {
            panel.LoadFromFile(file);
            DateTime end = DateTime.Now.AddSeconds(10);
            T control = null;
            while (control == null && DateTime.Now < end)
            {
                Application.DoEvents();
                control = TestForms.FindAll<T>(panel).FirstOrDefault();
            }
            return control;
        }

        /// <summary>Pixels of about the colour (text is drawn smoothed, so its edges are blended).</summary>
        private static int CountPixels(Bitmap image, Color color)
        {
            int count = 0;
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    Color pixel = image.GetPixel(x, y);
                    if (Math.Abs(pixel.R - color.R) + Math.Abs(pixel.G - color.G) + Math.Abs(pixel.B - color.B) < 60)
                        count++;
                }
            }
            return count;
        }
    }
}
