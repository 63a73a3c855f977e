using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Flow layout panel that can draw a border line on one or more of its sides.
    /// </summary>
    [ToolboxBitmap(typeof(FlowLayoutPanel))]
    public class IQFlowLayoutPanel : FlowLayoutPanel
    {
        /// <summary>
        /// The sides a border line is drawn on.
        /// </summary>
        [System.Flags]
        public enum BorderLayout
        {
            None = 0,
            Top = 1,
            Bottom = 2,
            Left = 4,
            Right = 8,
            All = Top | Bottom | Left | Right
        }

        private BorderLayout _border;
        private Color _borderColor = SystemColors.ControlDark;

        public IQFlowLayoutPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        [DefaultValue(BorderLayout.None)]
        public BorderLayout Border
        {
            get { return _border; }
            set
            {
                _border = value;
                Invalidate();
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (_border == BorderLayout.None)
            {
                return;
            }

            using (Pen pen = new Pen(_borderColor))
            {
                Rectangle r = ClientRectangle;
                if ((_border & BorderLayout.Top) != 0)
                {
                    e.Graphics.DrawLine(pen, r.Left, r.Top, r.Right - 1, r.Top);
                }
                if ((_border & BorderLayout.Bottom) != 0)
                {
                    e.Graphics.DrawLine(pen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
                }
                if ((_border & BorderLayout.Left) != 0)
                {
                    e.Graphics.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom - 1);
                }
                if ((_border & BorderLayout.Right) != 0)
                {
                    e.Graphics.DrawLine(pen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
                }
            }
        }
    }
}
