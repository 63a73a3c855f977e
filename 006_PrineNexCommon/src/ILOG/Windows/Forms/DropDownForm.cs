/*
 * Hosts a control in a thin-bordered popup tool window that drops down from an editor control.
 * Component places the hosted control inside the form with a one-pixel frame on each side and
 * keeps the form's size in step with it. DropDownControl names the editor whose handle becomes the
 * popup's parent and whose system color changes are forwarded to the form. WndProc hides the popup
 * when activation moves to a window outside its owner chain.
 */
namespace ILOG.Windows.Forms
{
    using System;
    using System.Security;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [UIPermission(SecurityAction.Assert, Unrestricted=true)]
    internal class DropDownForm : Form
    {
        private const int WS_BORDER = 0x00800000;
        private const uint WS_POPUP = 0x80000000;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int CS_SAVEBITS = 0x00000800;
        private const int WM_ACTIVATE = 0x0006;
        private const int WA_INACTIVE = 0;

        private const int GWL_HWNDPARENT = (-8);

        private Control genericValueEditor;
        private Control hostedControl;
        private EventHandler sizeChangeHandler;
        private EventHandler colorChangeHandler;

        [DllImport("user32.dll",
             CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        protected override CreateParams CreateParams
        {
            get
            {
                //
                // Retrieves the required creation parameters when the handle is created.
                //
                CreateParams result = base.CreateParams;
                // Adds a thin border and the popup style; the popup style's high bit needs
                // unchecked to fit an int. Also adds a tool-window frame, which keeps the popup
                // off the taskbar, and CS_SAVEBITS, so the screen under the popup is saved and
                // restored.
                result.Style |= WS_BORDER;
                result.Style |= unchecked ((int)WS_POPUP);
                result.ExStyle |= WS_EX_TOOLWINDOW;
                result.ClassStyle|= CS_SAVEBITS;
                if (genericValueEditor != null )
                {
                    // The parent is read only when the handle is created, which is why
                    // DropDownControl calls RecreateHandle after changing the editor.
                    result.Parent = genericValueEditor.Handle;
                }
                return result;
            }
        }

        public Control Component
        {
            get { return hostedControl;}
            set
            {
                // The previous control and its SizeChanged handler are detached first, so an old
                // control no longer resizes this form.
                if (hostedControl != null)
                {
                    hostedControl.Visible = false;
                    Controls.Remove(hostedControl);
                    hostedControl.SizeChanged -= sizeChangeHandler;
                }
                hostedControl = value;
                if (value != null )
                {
                    value.Visible = true;
                    // The +2 leaves one pixel of border on each side; for example, a 150x100
                    // control gives a 152x102 form.
                    this.Size = new Size(value.Size.Width + 2, value.Size.Height + 2);
                    Controls.Add(value);
                    // One handler instance is reused so that the -= above removes exactly what was
                    // added.
                    if (this.sizeChangeHandler == null)
                    {
                        this.sizeChangeHandler = new EventHandler(SizeChangeHandler);
                    }
                    value.SizeChanged += sizeChangeHandler;
                }
            }
        }

        public Control DropDownControl
        {
            get { return genericValueEditor;}
            set
            {
                if (genericValueEditor != null)
                {
                    genericValueEditor.SystemColorsChanged-= colorChangeHandler;
                }
                genericValueEditor = value;
                if (value != null)
                {
                    if (this.colorChangeHandler == null)
                    {
                        this.colorChangeHandler= new EventHandler(SystemColorsChangeHandler);
                    }
                    value.SystemColorsChanged+=colorChangeHandler;
                    RecreateHandle();
                }
            }
        }


        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (hostedControl == null)
            {
                base.SetBoundsCore(x, y, width, height, specified);
            }
            else
            {
                // The hosted control is kept 2 pixels smaller than the requested size. The form is
                // then fitted to the size the control actually accepted, which may differ from the
                // request.
                int hostedControlHeight = height - 2;

                // An empty ListBox asked for zero or negative height gets one item's height, so
                // the popup does not collapse.
                if (this.hostedControl is ListBox && ((ListBox)this.hostedControl).Items.Count == 0 && hostedControlHeight <= 0)
                {
                    hostedControlHeight = ((ListBox)this.hostedControl).ItemHeight;
                }
                
                hostedControl.SetBounds(0, 0, width - 2, hostedControlHeight, specified);
                base.SetBoundsCore(x, y, hostedControl.Width + 2, hostedControl.Height + 2, specified);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The low word of WParam is the activation state and LParam is the window being
            // activated. The popup hides only if that window's owner chain does not reach this
            // form, so activating a window owned by the popup keeps it open.
            if ((m.Msg == WM_ACTIVATE) && (((int)m.WParam & 0xffff) == WA_INACTIVE) && this.Visible && !isDescendant(m.LParam, this.Handle))
            {
                this.Visible = false;
                // When the newly active window is unknown (LParam is zero) and the editor sits in
                // a ToolStripDropDown, that drop-down is closed too.
                if (genericValueEditor != null && m.LParam == IntPtr.Zero && genericValueEditor.TopLevelControl is ToolStripDropDown)
                {
                    ((ToolStripDropDown)genericValueEditor.TopLevelControl).Close();
                }
                return;
            }
            base.WndProc(ref m);
        }

        private void SizeChangeHandler(object sender, EventArgs args)
        {
            if (sender == hostedControl)
            {
                int width = hostedControl.Size.Width + 2;
                int height = hostedControl.Size.Height + 2;
                int x = this.Location.X;
                int y = this.Location.Y;
                BoundsSpecified specified = BoundsSpecified.Size;
                if (hostedControl.RightToLeft != RightToLeft.Yes)
                {
                    specified = BoundsSpecified.All;
                    // Right-aligns the popup with the editor: its x is the screen X of the editor
                    // parent's origin, plus editor.Right, minus the width. For example, origin
                    // 100, Right 300 and width 152 give x 248. A right-to-left control keeps its
                    // position and changes only size. This path relies on DropDownControl being
                    // set and having a parent.
                    x = genericValueEditor.Parent.PointToScreen(new Point(0, 0)).X + genericValueEditor.Right - width;
                }
                this.SetBounds(x, y, width, height, specified);
            }
            return;
        }

        private void SystemColorsChangeHandler(object sender, EventArgs args)
        {
            if (sender == this.genericValueEditor)
            {
                this.OnSystemColorsChanged(args);
            }
        }

        private bool isDescendant(System.IntPtr handle1,IntPtr handle2)
        {
            // Follows the owner chain through GWL_HWNDPARENT, recursing until it finds handle2 or
            // reaches a window with no owner.
            System.IntPtr result = (IntPtr)GetWindowLong(handle1, GWL_HWNDPARENT);
            if (result == handle2)
            {
                return true;
            }
            if (result != IntPtr.Zero)
            {
                return isDescendant(result,handle2);
            }
            return false;
        }
    }
}
