using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PrineNex.Tests
{
    /// <summary>Shows controls in a form, replays mouse input and prints documents to the PDF printer.</summary>
    internal static class TestForms
    {
        public static Form Show(Control control, int width, int height)
        {
            Form form = new Form { Width = width, Height = height, StartPosition = FormStartPosition.Manual };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Calls a protected mouse handler (OnMouseDown, OnMouseMove, OnMouseUp, ...) of a control.</summary>
        public static void Mouse(Control control, string handler, int x, int y, MouseButtons button = MouseButtons.Left, int clicks = 1)
        {
            MethodInfo method = typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
            method.Invoke(control, new object[] { new MouseEventArgs(button, clicks, x, y, 0) });
        }

        /// <summary>What the X server shows of a control, once its window has painted.</summary>
        public static Bitmap Screenshot(Control control)
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Rectangle area = control.RectangleToScreen(control.ClientRectangle);
            Bitmap image = new Bitmap(area.Width, area.Height);
            using (Graphics g = Graphics.FromImage(image))
                g.CopyFromScreen(area.Location, Point.Empty, area.Size);
            return image;
        }

        /// <summary>Confirms the next modal dialog that opens (its accept button), as a user would.</summary>
        public static void AcceptNextDialog()
        {
            WhenOpens<Form>(f => f.Modal && f.AcceptButton != null, dialog => dialog.AcceptButton.PerformClick());
        }

        /// <summary>
        /// Works the first open form of type T that matches once the message loop shows it (a dialog
        /// that the code under test opens next), polling from a timer that ends there.
        /// </summary>
        public static void WhenOpens<T>(Func<T, bool> match, Action<T> work) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null)
                    return;
                timer.Dispose();
                work(form);
            };
            timer.Start();
        }

        /// <summary>The controls of type T below the parent, each before its own children.</summary>
        public static IEnumerable<T> FindAll<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T grandChild in FindAll<T>(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// Runs a print (a document's Print() or the product's own print command) on the default
        /// printer, CUPS' PDF queue writing into ~/PDF/, and returns the pages of the PDF it leaves
        /// there, rasterised by Ghostscript at 100 dpi: one pixel is one printing unit (1/100 inch).
        /// </summary>
        public static Bitmap[] PrintToPdf(Action print)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            Directory.CreateDirectory(folder);
            Dictionary<string, DateTime> before = Directory.GetFiles(folder, "*.pdf").ToDictionary(f => f, File.GetLastWriteTimeUtc);
            print();
            string pdf = null;
            for (int i = 0; i < 300 && pdf == null; i++)
            {
                Thread.Sleep(100);
                // cups-pdf writes the file once the job has passed the queue; it is whole when it ends with %%EOF.
                pdf = Directory.GetFiles(folder, "*.pdf").FirstOrDefault(f => (!before.ContainsKey(f) || before[f] != File.GetLastWriteTimeUtc(f))
                    && File.ReadAllText(f).TrimEnd().EndsWith("%%EOF"));
            }
            if (pdf == null)
                throw new TimeoutException("no PDF in " + folder);
            string pngs = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(pdf));
            if (Directory.Exists(pngs))
                Directory.Delete(pngs, true);
            Directory.CreateDirectory(pngs);
            using (Process gs = Process.Start(new ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=png16m -r100 -sOutputFile=\"" + pngs + "/%03d.png\" \"" + pdf + "\"") { UseShellExecute = false }))
                gs.WaitForExit();
            return Directory.GetFiles(pngs, "*.png").OrderBy(f => f).Select(f => new Bitmap(f)).ToArray();
        }
    }
}
