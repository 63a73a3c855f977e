/*
 * An image combo box that exposes the editor's own items and small images directly, with no
 * separate source list or wrapping. It adds the combo button on creation when none exist, switches
 * to the current style's lock or unlock colour together with read-only mode, and finds its IQView
 * lazily from the containing form. Its item class ties an entry's value to its image index.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof (ComboBox))]
    public class IQImageDropDownList : ImageComboBoxEdit, IIQControl
    {
        #region ImageComboboxItemCollection
        /// <summary>
        /// The editor's own collection, so entries added here appear without any mirroring.
        /// </summary>
        public ImageComboBoxItemCollection Items
        {
            get { return Properties.Items; }
        }
        #endregion
        #region ImageList

        /// <summary>
        /// Reads null when SmallImages holds anything other than a WinForms ImageList.
        /// </summary>
        public ImageList ImageList
        {
            get { return Properties.SmallImages as ImageList;  }
            set { Properties.SmallImages = value;  }
        }
        #endregion
        #region CurrentView
        private IQView _currentView;

        /// <summary>
        /// Resolved from the containing IQView form and cached once found; Dispose drops the cache.
        /// </summary>
        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    var view = FindForm() as IQView;
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }
        #endregion

        #region Constructor
        public IQImageDropDownList()
        {
            InitializeComponent();
        }
        #endregion

        #region OnCreateControl

        /// <summary>
        /// Adds a combo button only when none exist, as when the designer cleared the buttons.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (Properties.Buttons.Count == 0)
            {
                Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });

            }
        }

        #endregion

        #region Lock/Unlock
        /// <summary>
        /// Applies the lock colour and read-only mode; Unlock applies the unlock colour and makes
        /// the editor editable again.
        /// </summary>
        public void Lock()
        {
            BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();
            Properties.ReadOnly = true;
        }

        public void Unlock()
        {
            BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();
            Properties.ReadOnly = false;
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            _currentView = null;
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }

    /// <summary>
    /// The value and the image index are the same number, so selecting an entry yields its image
    /// index; the parameterless form gives empty text and index -1, which shows no image.
    /// </summary>
    public class IQImageDropDownListItem : ImageComboBoxItem
    {
        public IQImageDropDownListItem()
            : this(string.Empty)
        {
        }

        public IQImageDropDownListItem(string text)
            : this(text, -1)
        {
        }

        public IQImageDropDownListItem(string text, int imageIndex)
        {
            Description = text;
            Value = imageIndex;
            ImageIndex = imageIndex;
        }

        /// <summary>
        /// The description is returned so the entry shows its text wherever it is turned into a
        /// string.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
