/*
 * Wraps the DevExpress font editor so the choice can be read and written as a FontFamily, built
 * from the selected name. It also finds its IQView lazily from the containing form, switches lock
 * colours and sets the recent-font count and symbol preview at start.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    public class IQFontPicker : FontEdit, IIQControl
    {
        #region Constructor

        public IQFontPicker()
        {
            InitializeComponent();
        }

        #endregion

        #region SelectedFont
        /// <summary>
        /// No selection reads as the generic sans-serif family; otherwise a new FontFamily is built
        /// from the selected name. Writing stores only the family's Name as the selection.
        /// </summary>
        public FontFamily SelectedFont
        {
            get
            {
                if (SelectedItem == null)
                    return FontFamily.GenericSansSerif;
                return new FontFamily(SelectedItem as string);
            }

            set { SelectedItem = value.Name; }
        }
        #endregion

        #region Resources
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

        #region Lock/UnLock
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
        #endregion

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
            _currentView = null;
        }

        #region Designed component
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Keeps the four most recently used fonts at the top of the list and previews symbol fonts
        /// as well.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Properties.RecentlyUsedItemCount = 4;
            Properties.ShowSymbolFontPreview = true;
        }
        
        #endregion
    }
}
