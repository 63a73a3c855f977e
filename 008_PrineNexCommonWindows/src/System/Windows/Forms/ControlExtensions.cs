/*
 * WinForms helpers for measuring rich-text content height, reading whether layout is suspended,
 * suspending and resuming layout and painting across a control tree, finding nested controls by
 * type and name, and building a dotted name path for a control. Height measurement goes through
 * one lazily created RtfViewer that every call shares. SuspendChildLayout and ResumeChildLayout
 * walk the same tree in opposite order, and SuspendDrawing and ResumeDrawing toggle painting with
 * WM_SETREDRAW, so each suspend call is meant to be matched by its resume call.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls.Rtf;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraRichEdit;
using System.ComponentModel;

namespace System.Windows.Forms
{
    public static class ControlExtensions
    {
        const Int32 WM_SETREDRAW = 0x000B;

        [DllImport("user32.dll")]
        public static extern Int32 SendMessage(IntPtr hWnd, Int32 wMsg, bool wParam, Int32 lParam);

        /// <summary>
        /// Created on first use and then shared by all calls; each measurement overwrites its
        /// EditValue, so it only ever holds the most recently measured text.
        /// </summary>
        private static RtfViewer _viewer;
        private static RtfViewer Viewer
        {
            get
            {
                if (_viewer == null)
                {
                    _viewer = new RtfViewer(new RepositoryItemRichTextEdit());
                }

                return _viewer;
            }
        }

        public static int CalculateContentHeight(this RichEditControl control)
        {
            using (var graphics = control.CreateGraphics())
            {
                Viewer.EditValue = control.RtfText;

                // Width is fixed to the control's width and the height limit is int.MaxValue so
                // the result is not capped, and the view's zoom factor is applied so the height
                // matches the text as currently zoomed.
                return Viewer.GetEditorHeight(graphics, control.Width, int.MaxValue, control.ActiveView.ZoomFactor);
            }
        }

        public static bool GetLayoutSuspended(this Control control)
        {
            var flags = PrineNex.Common.Data.BusinessObjects.BusinessObjectBindingFlags.InstanceFields;

            // The property is looked up by reflection using the
            // BusinessObjectBindingFlags.InstanceFields flags; if the lookup finds nothing, the
            // method returns false instead of throwing.
            var info = typeof(Control).GetProperty("IsLayoutSuspended", flags);
            return info != null && (bool)info.GetValue(control, null);
        }

        public static bool GetLayoutSuspended(this System.ComponentModel.Component control)
        {
            var flags = PrineNex.Common.Data.BusinessObjects.BusinessObjectBindingFlags.InstanceFields;

            // Same reflection lookup, but on the Component type, again yielding false when no such
            // property is found.
            var info = typeof(Component).GetProperty("IsLayoutSuspended", flags);
            return info != null && (bool)info.GetValue(control, null);
        }

        public static void SuspendChildLayout(this Control control)
        {
            if (control == null)
            {
                return;
            }
            
            // Suspension runs top-down: the parent is suspended before any of its children.
            control.SuspendLayout();
            if (control.HasChildren)
            {
                foreach (Control ctrl in control.Controls)
                {
                    SuspendChildLayout(ctrl);
                }
            }
        }

        public static void ResumeChildLayout(this Control control, bool performLayout = true)
        {
            if (control == null)
            {
                return;
            }

            // Children are resumed before the parent, so when the parent resumes with
            // performLayout true its children already accept layout.
            if (control.HasChildren)
            {
                foreach (Control ctrl in control.Controls)
                {
                    ResumeChildLayout(ctrl, performLayout);
                }
            }

            control.ResumeLayout(performLayout);
        }

        public static T FindChildControl<T>(this Control control)
            where T : Control
        {
            return FindChildControl<T>(control, null);
        }

        public static T FindChildControl<T>(this Control control, string name)
            where T : Control
        {
            return FindChildControl<T>(control.Controls, name);
        }

        public static T FindChildControl<T>(this Control.ControlCollection controls)
            where T : Control
        {
            return FindChildControl<T>(controls, null);
        }

        public static T FindChildControl<T>(this Control.ControlCollection controls, string name)
            where T : Control
        {
            foreach (Control ctrl in controls)
            {
                if (ctrl is T)
                {
                    // A null or empty name matches the first control of type T found.
                    if (string.IsNullOrEmpty(name) || ctrl.Name == name)
                    {
                        return (T)ctrl;
                    }
                }

                // Children are searched even when the control is a T with another name,
                // depth-first in Controls order, so a match nested inside the first child wins
                // over a direct match in a later sibling.
                if (ctrl.HasChildren)
                {
                    var child = FindChildControl<T>(ctrl.Controls, name);
                    if (child != null)
                    {
                        return child;
                    }
                }
            }

            return null;
        }

        // https://stackoverflow.com/questions/487661/how-do-i-suspend-painting-for-a-control-and-its-children
        /// <summary>
        /// This stops repainting of a control and sets it to owner drawn. Supposed to make things faster
        /// </summary>
        /// <param name="parent">The control for that you want to suspend drawing</param>
        public static void SuspendDrawing(this Control parent)
        {
            if (parent != null && !parent.IsDisposed)
            {
                // Passing false tells the window to stop redrawing until ResumeDrawing sends true.
                SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
            }
        }

        /// <summary>
        /// This restarts a control after it has been suspended. Use in conjunction with
        /// SuspendDrawing method.
        /// </summary>
        /// <param name="parent">The control that should restart painting</param>
        public static void ResumeDrawing(this Control parent)
        {
            if (parent != null && !parent.IsDisposed)
            {
                SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
                // Refresh repaints at once, since changes made while drawing was off were not
                // painted.
                parent.Refresh();
            }
        }

        public static string GetFQN(this Control control)
        {
            var form = control.FindForm();

            // Uses only the form and the control, skipping containers in between: a control
            // okButton on form MainForm whose type is in namespace App.Ui yields
            // App.Ui.MainForm.okButton.
            if (form != null)
                return form.GetType().Namespace + "." + form.Name + "." + control.Name;

            // Without a form, the path is built from the chain of parents; a control with neither
            // form nor parent gets null.
            if (control.Parent != null)
                return BuildFQN(control);

            return null;
        }

        private static string BuildFQN(Control control)
        {
            string fqn = null;

            if (control.Parent != null)
                fqn += BuildFQN(control.Parent);

            if (fqn != null)
                fqn += ".";

            // Concatenating onto null gives the string alone, so for parent p holding child c the
            // parent call returns p, a dot is added, and the result is p.c.
            return fqn += control.Name;
        }
    }
}
