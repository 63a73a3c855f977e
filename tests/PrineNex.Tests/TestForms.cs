using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

namespace PrineNex.Tests
{
    /// <summary>Shows controls in a form, replays mouse input and prints documents onto bitmaps.</summary>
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

        /// <summary>
        /// No printer is installed here, so the pages (at most maxPages) are printed onto bitmaps of the
        /// paper's size, with margins of 50, through the document's own print events, as a print
        /// controller would.
        /// </summary>
        public static Bitmap[] PrintToBitmaps(PrintDocument document, int width, int height, int maxPages)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            MethodInfo page = typeof(PrintDocument).GetMethod("OnPrintPage", flags);
            typeof(PrintDocument).GetMethod("OnBeginPrint", flags).Invoke(document, new object[] { new PrintEventArgs() });
            List<Bitmap> pages = new List<Bitmap>();
            bool more = true;
            while (more && pages.Count < maxPages)
            {
                Bitmap bitmap = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    PrintPageEventArgs e = new PrintPageEventArgs(g, new Rectangle(50, 50, width - 100, height - 100), new Rectangle(0, 0, width, height), new PageSettings());
                    page.Invoke(document, new object[] { e });
                    more = e.HasMorePages;
                }
                pages.Add(bitmap);
            }
            return pages.ToArray();
        }
    }
}
