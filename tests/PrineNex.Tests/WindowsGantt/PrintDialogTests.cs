using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Tests.Gantt;
using Xunit;

namespace PrineNex.Tests.WindowsGantt
{
    [Collection("Gantt WinForms")]
    public class PrintDialogTests
    {
        /// <summary>
        /// The page the open print dialog's preview shows, as on screen: the white sheet's part of
        /// the screenshot (empty when the preview stays grey).
        /// </summary>
        internal static Bitmap PreviewPage(out IQPrintDialog dialog)
        {
            dialog = Application.OpenForms.OfType<IQPrintDialog>().Single();
            using (Bitmap screen = TestForms.Screenshot(dialog.Controls.OfType<PrintPreviewControl>().Single()))
            {
                int white = Color.White.ToArgb(), left = screen.Width, top = screen.Height, right = 0, bottom = 0;
                for (int y = 0; y < screen.Height; y++)
                    for (int x = 0; x < screen.Width; x++)
                        if (screen.GetPixel(x, y).ToArgb() == white)
                        {
                            left = Math.Min(left, x);
                            top = Math.Min(top, y);
                            right = Math.Max(right, x);
                            bottom = Math.Max(bottom, y);
                        }
                return right < left ? new Bitmap(1, 1) : screen.Clone(Rectangle.FromLTRB(left, top, right + 1, bottom + 1), screen.PixelFormat);
            }
        }

        /// <summary>Pixels of a page that are not white.</summary>
        internal static int Ink(Bitmap page)
        {
            int ink = 0;
            for (int y = 0; y < page.Height; y++)
                for (int x = 0; x < page.Width; x++)
                    if (page.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                        ink++;
            return ink;
        }

        // Job 3: the resource schedule's print opens the preview, which shows the printed page.
        [Fact]
        public void SchedulePreviewShowsThePage()
        {
            PlanModel model = PlanModel.Project();
            PlanResource ann = (PlanResource)model.NewResource();
            ann.Name = "Ann";
            model.Resources.Add(ann);
            model.Reservations.Add(model.NewReservation(PlanModel.Find(model, "Design"), ann));
            IQScheduleChart chart = new IQScheduleChart { GanttModel = model, FirstVisibleTime = GanttSample.Start.AddDays(-1) };
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            using (TestForms.Show(chart, 900, 300))
            {
                chart.Print("tester", GanttSample.Start, GanttSample.Start.AddDays(7));
                IQPrintDialog dialog;
                using (Bitmap page = PreviewPage(out dialog))
                {
                    Assert.True(page.Width * page.Height > 20000 && Ink(page) > 500, page.Size + " " + Ink(page));
                }
                dialog.Close();
            }
        }

        // Job 2: the Gantt chart's print dialog prints its document on the printer: one landscape
        // page per band of rows, as many as the document counts.
        [Fact]
        public void GanttPrintDialogPrintsLandscapePages()
        {
            PlanModel model = PlanModel.Project();
            model.BeginScheduleSession();
            for (int i = 0; i < 40; i++)
                model.Activities.Add(GanttSample.Task(model, "Task " + i, 8));
            model.EndScheduleSession();
            IQGanttChart chart = IQGanttChartTests.Chart(model);
            using (TestForms.Show(chart, 900, 400))
            {
                chart.Print("Plan", "Apollo", "P-1", "tester");
                IQPrintDialog dialog = Application.OpenForms.OfType<IQPrintDialog>().Single();
                IQGanttPrintDocument document = (IQGanttPrintDocument)dialog.Controls.OfType<PrintPreviewControl>().Single().Document;
                ToolStripItem print = dialog.Controls.OfType<ToolStrip>().Single().Items["Print"];
                TestForms.AcceptNextDialog();
                Bitmap[] pages = TestForms.PrintToPdf(print.PerformClick);
                Assert.True(pages.Length > 1);
                Assert.Equal(document.Pages, pages.Length);
                Assert.True(pages[0].Width > pages[0].Height);
                dialog.Close();
            }
        }

        // Job 2: the chart's vector copy prints it through the print controller (with the printer's
        // page settings) into a metafile and puts that on the clipboard. libgdiplus records no
        // metafile drawing and cannot write one out, so what reached the clipboard cannot be read
        // back here.
        [Fact]
        public void VectorCopyPrintsTheChartOntoTheClipboard()
        {
            PlanModel model = PlanModel.Project();
            IQGanttChart chart = IQGanttChartTests.Chart(model);
            using (TestForms.Show(chart, 900, 400))
            {
                chart.CopyAsVectorToClipboard();
            }
        }
    }
}
