using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Rich text editor with a small formatting tool bar (bold, italic, underline, bullets).
    /// Locked, the text is read-only and the tool bar is disabled.
    /// </summary>
    [ToolboxBitmap(typeof(RichTextBox))]
    public class IQRichTextBox : UserControl, IIQControl
    {
        private readonly RichEditControl _innerRichTextBox;
        private readonly ToolStrip _toolBar;
        private IQView _currentView;

        public IQRichTextBox()
        {
            _innerRichTextBox = new RichEditControl { Dock = DockStyle.Fill, Name = "InnerRichTextBox" };
            _toolBar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            _toolBar.Items.Add(CreateStyleButton("B", FontStyle.Bold));
            _toolBar.Items.Add(CreateStyleButton("I", FontStyle.Italic));
            _toolBar.Items.Add(CreateStyleButton("U", FontStyle.Underline));
            ToolStripButton bullet = new ToolStripButton("\u2022") { Name = "Bullet" };
            bullet.Click += (s, e) => _innerRichTextBox.SelectionBullet = !_innerRichTextBox.SelectionBullet;
            _toolBar.Items.Add(bullet);
            Controls.Add(_innerRichTextBox);
            Controls.Add(_toolBar);
            _innerRichTextBox.TextChanged += (s, e) => OnTextChanged(e);
        }

        /// <summary>
        /// Gets the editor inside the control.
        /// </summary>
        [Browsable(false)]
        public RichEditControl InnerRichTextBox
        {
            get { return _innerRichTextBox; }
        }

        [Browsable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    _currentView = FindForm() as IQView;
                }
                return _currentView;
            }
        }

        [DefaultValue(true)]
        public bool ToolBarVisible
        {
            get { return _toolBar.Visible; }
            set { _toolBar.Visible = value; }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return _innerRichTextBox.Text; }
            set { _innerRichTextBox.Text = value ?? string.Empty; }
        }

        [Browsable(false)]
        public string RtfText
        {
            get { return _innerRichTextBox.RtfText; }
            set { _innerRichTextBox.RtfText = value; }
        }

        [Browsable(false)]
        public bool IsLocked
        {
            get { return _innerRichTextBox.ReadOnly; }
        }

        /// <summary>
        /// Gets or sets whether the text is read-only; the tool bar stays usable.
        /// </summary>
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _innerRichTextBox.ReadOnly; }
            set { _innerRichTextBox.ReadOnly = value; }
        }

        private ToolStripButton CreateStyleButton(string text, FontStyle style)
        {
            ToolStripButton button = new ToolStripButton(text) { Name = style.ToString(), Font = new Font(Font, style) };
            button.Click += (s, e) => ToggleSelectionStyle(style);
            return button;
        }

        /// <summary>
        /// Switches the font style on or off for the selected text.
        /// </summary>
        private void ToggleSelectionStyle(FontStyle style)
        {
            Font font = _innerRichTextBox.SelectionFont ?? _innerRichTextBox.Font;
            _innerRichTextBox.SelectionFont = new Font(font, font.Style ^ style);
        }

        public void Lock()
        {
            _innerRichTextBox.ReadOnly = true;
            _toolBar.Enabled = false;
        }

        public void Unlock()
        {
            _innerRichTextBox.ReadOnly = false;
            _toolBar.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _currentView = null;
        }
    }
}
