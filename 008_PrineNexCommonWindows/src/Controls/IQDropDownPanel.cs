using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// A panel with a headline that folds its content away when the headline's arrow is clicked,
    /// and optional close and delete buttons. It locks and unlocks the controls of its content
    /// itself.
    /// </summary>
    [ToolboxBitmap(typeof(Panel))]
    public class IQDropDownPanel : UserControl, IIQControl
    {
        private readonly Panel _header;
        private readonly Label _arrow;
        private readonly Label _headline;
        private readonly PictureBox _picture;
        private readonly Button _closeButton;
        private readonly Button _deleteButton;
        private readonly IQDropDownContentPanel _content;
        private bool _collapsed;
        private bool _collapsable = true;
        private IQView _currentView;

        public IQDropDownPanel()
        {
            _content = new IQDropDownContentPanel { Name = "ContentPanel", Dock = DockStyle.Fill };
            _header = new Panel { Dock = DockStyle.Top, Height = 24 };
            _arrow = new Label { Dock = DockStyle.Left, Width = 16, Text = "\u25BE", TextAlign = ContentAlignment.MiddleCenter, Cursor = Cursors.Hand };
            _picture = new PictureBox { Dock = DockStyle.Left, Width = 20, SizeMode = PictureBoxSizeMode.CenterImage, Visible = false };
            _headline = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(Font, FontStyle.Bold) };
            _closeButton = new Button { Dock = DockStyle.Right, Width = 22, Text = "x", FlatStyle = FlatStyle.Flat, Visible = false, TabStop = false };
            _deleteButton = new Button { Dock = DockStyle.Right, Width = 22, Text = "-", FlatStyle = FlatStyle.Flat, Visible = false, TabStop = false };
            _closeButton.FlatAppearance.BorderSize = 0;
            _deleteButton.FlatAppearance.BorderSize = 0;
            _header.Controls.Add(_headline);
            _header.Controls.Add(_picture);
            _header.Controls.Add(_arrow);
            _header.Controls.Add(_deleteButton);
            _header.Controls.Add(_closeButton);
            Controls.Add(_content);
            Controls.Add(_header);

            _arrow.Click += (s, e) => ToggleCollapsed();
            _headline.DoubleClick += (s, e) => ToggleCollapsed();
            _closeButton.Click += (s, e) => OnCloseButtonClicked(EventArgs.Empty);
            _deleteButton.Click += (s, e) => OnDeleteButtonClicked(EventArgs.Empty);
        }

        public event EventHandler CloseButtonClicked;

        public event EventHandler DeleteButtonClicked;

        public event EventHandler CollapsedChanged;

        /// <summary>
        /// Gets the panel holding the content.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IQDropDownContentPanel Content
        {
            get { return _content; }
        }

        [Category("Appearance")]
        public string Headline
        {
            get { return _headline.Text; }
            set { _headline.Text = value; }
        }

        [Category("Appearance")]
        [DefaultValue(null)]
        public Image Image
        {
            get { return _picture.Image; }
            set
            {
                _picture.Image = value;
                _picture.Visible = value != null;
            }
        }

        /// <summary>
        /// Gets or sets whether the arrow folds the content away.
        /// </summary>
        [DefaultValue(true)]
        public bool Collapsable
        {
            get { return _collapsable; }
            set
            {
                _collapsable = value;
                _arrow.Visible = value;
                if (!value)
                {
                    Collapsed = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the close and delete buttons are shown.
        /// </summary>
        [DefaultValue(false)]
        public bool Closable
        {
            get { return _closeButton.Visible; }
            set
            {
                _closeButton.Visible = value;
                _deleteButton.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the content is folded away; only a collapsable panel folds.
        /// </summary>
        [DefaultValue(false)]
        public bool Collapsed
        {
            get { return _collapsed; }
            set
            {
                if (value && !_collapsable)
                {
                    return;
                }

                if (_collapsed == value)
                {
                    return;
                }

                _collapsed = value;
                _content.Visible = !value;
                _arrow.Text = value ? "\u25B8" : "\u25BE";
                if (CollapsedChanged != null)
                {
                    CollapsedChanged(this, EventArgs.Empty);
                }
            }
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

        private void ToggleCollapsed()
        {
            Collapsed = !Collapsed;
        }

        protected virtual void OnCloseButtonClicked(EventArgs e)
        {
            if (CloseButtonClicked != null)
            {
                CloseButtonClicked(this, e);
            }
        }

        protected virtual void OnDeleteButtonClicked(EventArgs e)
        {
            if (DeleteButtonClicked != null)
            {
                DeleteButtonClicked(this, e);
            }
        }

        /// <summary>
        /// Locks the lockable controls of the content; the delete button is disabled too.
        /// </summary>
        public void Lock()
        {
            _deleteButton.Enabled = false;
            SetLocked(_content, true);
        }

        public void Unlock()
        {
            _deleteButton.Enabled = true;
            SetLocked(_content, false);
        }

        private static void SetLocked(Control parent, bool locked)
        {
            foreach (Control control in parent.Controls)
            {
                IIQControl lockable = control as IIQControl;
                if (lockable != null)
                {
                    if (locked)
                    {
                        lockable.Lock();
                    }
                    else
                    {
                        lockable.Unlock();
                    }
                }
                else
                {
                    SetLocked(control, locked);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _currentView = null;
        }
    }

    /// <summary>
    /// The content of an <see cref="IQDropDownPanel"/>: a panel with a coloured border.
    /// </summary>
    [ToolboxItem(false)]
    public class IQDropDownContentPanel : Panel
    {
        private Color _borderColor = Color.Transparent;

        public IQDropDownContentPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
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
            if (_borderColor.A == 0)
            {
                return;
            }

            using (Pen pen = new Pen(_borderColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
