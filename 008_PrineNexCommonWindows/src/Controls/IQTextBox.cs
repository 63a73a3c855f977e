using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Text box of the views: locks to read-only in the lock colour, takes its text from the
    /// resources and can keep the Escape key from closing the form.
    /// </summary>
    [ToolboxBitmap(typeof(TextBox))]
    public class IQTextBox : TextEdit, IIQControl, IResource
    {
        private IQView _currentView;

        public IQTextBox()
        {
            MaskBox.PreviewKeyDown += MaskBox_PreviewKeyDown;
        }

        /// <summary>
        /// Gets the view (form) hosting this control; null until it sits on an IQView.
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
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

        /// <summary>
        /// Gets or sets the maximum number of characters; 0 means no limit.
        /// </summary>
        [DefaultValue(0)]
        public int MaxLength
        {
            get { return Properties.MaxLength; }
            set { Properties.MaxLength = value; }
        }

        /// <summary>
        /// When set, Escape goes to the text box (its KeyDown) instead of the form's cancel button.
        /// </summary>
        [DefaultValue(false)]
        public bool OverrideFormCancel { get; set; }

        public void Lock()
        {
            Properties.ReadOnly = true;
            BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();
        }

        public void Unlock()
        {
            Properties.ReadOnly = false;
            BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();
        }

        private void MaskBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (OverrideFormCancel && e.KeyCode == Keys.Escape)
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Reads the text from prefix + "_Text" when that key exists.
        /// </summary>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            string resText = resourcePraefix + "_Text";
            if (resourceManager.Contains(resText))
            {
                Text = resourceManager.GetString(resText);
            }
        }

        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            string resText = resourcePraefix + Name + "_Text";
            if (!resourceManager.Contains(resText))
            {
                writer.AddResource(resText, Text);
            }
        }

        /// <summary>
        /// Gets or sets the grey hint shown in the empty box while it has no focus.
        /// </summary>
        [DefaultValue(null)]
        public string HintText
        {
            get { return _hintText; }
            set
            {
                if (_hintMode)
                {
                    HideHint();
                }
                _hintText = value;
                if (!MaskBox.Focused && string.IsNullOrEmpty(Text))
                {
                    ShowHint();
                }
            }
        }

        /// <summary>
        /// Gets whether the box shows the hint (its text is then the hint, not a value).
        /// </summary>
        [Browsable(false)]
        public bool HintMode
        {
            get { return _hintMode; }
        }

        private string _hintText;
        private bool _hintMode;
        private Color _hintSavedForeColor;

        private void ShowHint()
        {
            if (_hintMode || string.IsNullOrEmpty(_hintText))
            {
                return;
            }
            if (!_hintEventsHooked)
            {
                MaskBox.Enter += (s, e) => HideHint();
                MaskBox.Leave += (s, e) => { if (string.IsNullOrEmpty(Text)) ShowHint(); };
                _hintEventsHooked = true;
            }
            _hintMode = true;
            _hintSavedForeColor = MaskBox.ForeColor;
            MaskBox.ForeColor = SystemColors.GrayText;
            Text = _hintText;
        }

        private bool _hintEventsHooked;

        protected override void OnTextChanged(EventArgs e)
        {
            // text set while the hint shows replaces the hint
            if (_hintMode && Text != _hintText)
            {
                _hintMode = false;
                MaskBox.ForeColor = _hintSavedForeColor;
            }
            base.OnTextChanged(e);
        }

        private void HideHint()
        {
            if (!_hintMode)
            {
                return;
            }
            _hintMode = false;
            MaskBox.ForeColor = _hintSavedForeColor;
            Text = string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _currentView = null;
        }
    }
}
