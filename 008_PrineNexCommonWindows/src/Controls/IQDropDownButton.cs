/*
 * Builds a DevExpress drop-down button whose menu is a PopupMenu run by a private BarManager.
 * Callers add captioned BarButtonItems through the AddCommandItem overloads. Each item is linked
 * into the menu and registered with the manager. The menu is created on the first access to
 * DropDownItems, which Init makes in the constructor after InitializeComponent has created the
 * manager. The button's BeforePopup event forwards the menu's own. The control also resizes itself
 * to its text, exchanges its caption with a resource manager, and locks by toggling Enabled.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Views;
using System.Drawing.Design;

#endregion

namespace PrineNex.Common.Windows.Controls {
    [ToolboxBitmap(typeof (DropDownButton))]
    public class IQDropDownButton : DropDownButton, IIQControl, IResource {
        #region Properties

        [Category("Appearance")]
        [Description("Gets or sets the button auto size mode.")]
        [Browsable(true)]
        [Localizable(true)]
        [DefaultValue(AutoSizeMode.GrowOnly)]
        public new AutoSizeMode AutoSizeMode {
            // Hides the base property and forwards to Control's GetAutoSizeMode and
            // SetAutoSizeMode.
            get => GetAutoSizeMode();
            set => SetAutoSizeMode(value);
        }

        [Category("Appearance")]
        [Description("Gets or sets the button auto size enable.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        public bool AutoSize { get; set; }

        [Category("Appearance")]
        [Description("Gets or sets the text string displayed within the button control.")]
        [Browsable(true)]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text {
            get => base.Text;
            set {
                base.Text = value;
                if (AutoSize) {
                    var size = CalcBestSize();
                    // Only the width changes. It becomes the best fit plus 5, but never less than
                    // the minimum width. For example, a best width of 80 with a minimum of 100
                    // gives 100, and a best width of 120 gives 125.
                    Size = new Size(Math.Max(size.Width + 5, MinimumSize.Width), Size.Height);
                }
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(true)]
        public new bool ActAsDropDown => true;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ToolStripMenuItem ToolStripMenuItem {
            get => _toolStripMenuItem;
            set {
                // Null is ignored, so the previous item is kept. The item copies Enabled only at
                // the moment it is assigned.
                if (value != null) {
                    _toolStripMenuItem = value;
                    _toolStripMenuItem.Enabled = Enabled;
                }
            }
        }

        public PopupMenu DropDownItems {
            get {
                // Created on first access. barManager1 must already exist, which
                // InitializeComponent guarantees before Init runs.
                if (_dropDownItems == null) {
                    _dropDownItems = new PopupMenu();
                    _dropDownItems.BeforePopup += _dropDownItems_BeforePopup;
                    _dropDownItems.Manager = barManager1;
                }

                return _dropDownItems;
            }
        }

        IQView _currentView = null;
        private ToolStripMenuItem _toolStripMenuItem;
        private PopupMenu _dropDownItems;

        #endregion

        #region CTOR

        public IQDropDownButton() {
            // InitializeComponent must run before Init, because Init builds the menu against
            // barManager1.
            InitializeComponent();
            Init();
        }


        #endregion

        #region Events

        public event CancelEventHandler BeforePopup;

        #endregion

        void Init() {
            base.ActAsDropDown = true;
            DropDownControl = DropDownItems;
        }

        protected override void OnCreateControl() {
            base.OnCreateControl();
        }

        private void _dropDownItems_BeforePopup(object sender, CancelEventArgs e) {
            // Handlers receive the menu as sender and the menu's own CancelEventArgs, so setting
            // Cancel reaches the menu.
            if (BeforePopup != null)
                BeforePopup(sender, e);
        }

        #region METHODS

        public BarButtonItem[] AddAddCommandItemItemRage(string[] captions) {
            // Items are created one per caption, in array order. An empty array returns an empty
            // array, and a null array fails in the foreach.
            var list = new List<BarButtonItem>();

            foreach (var text in captions) {
                var item = AddCommandItem(text);
                list.Add(item);
            }

            return list.ToArray();
        }

        public BarButtonItem AddCommandItem(string caption) {
            return AddCommandItem(caption, BarButtonStyle.Default);
        }

        public BarButtonItem AddCommandItem(string caption, BarButtonStyle buttonStyle) {
            return AddCommandItem(caption, buttonStyle, false);
        }

        public BarButtonItem AddCommandItem(string caption, bool beginGroup) {
            return AddCommandItem(caption, BarButtonStyle.Default, beginGroup);
        }

        public BarButtonItem AddCommandItem(string caption, BarButtonStyle buttonStyle, bool beginGroup) {
            try {
                // The finally block keeps BeginUpdate and EndUpdate balanced even if adding the
                // item throws.
                DropDownItems.BeginUpdate();
                var item = new BarButtonItem {ButtonStyle = buttonStyle, Caption = caption};
                DropDownItems.ItemLinks.Add(item, beginGroup);
                // The item is both linked into the menu and registered with the manager that owns
                // the menu.
                barManager1.Items.Add(item);

                return item;
            }
            finally {
                DropDownItems.EndUpdate();
            }
        }

        public void ClearCommandItems() {
            // Only the menu links are removed. The items stay in barManager1.Items.
            DropDownItems.ClearLinks();
        }

        #endregion

        #region IIQControl Member

        [Bindable(false)]
        [Browsable(false)]
        public IQView CurrentView {
            get {
                if (_currentView == null) {
                    var view = (FindForm() as IQView);
                    if (view != null) {
                        _currentView = view.CurrentView;
                    }
                }

                return _currentView;
            }
        }

        /// <summary>
        /// if button is diabled this event is not fired, although button is disabled. So check if button is enabled before raising this event.
        /// this is manily for buttons with IQ Action
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(EventArgs e) {
            if (Enabled) base.OnClick(e);
        }

        public void Lock() {
            Enabled = false;
        }

        public void Unlock() {
            Enabled = true;
        }

        protected override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
        }

        #endregion

        #region IResource Members

        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix) {
            if(resourceManager == null) {
                throw new ArgumentNullException("resourceManager");
            }

            if(string.IsNullOrEmpty(resourcePraefix)) {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            // Reads prefix plus "_Text". For example, "btnPrint" gives "btnPrint_Text". A missing
            // key leaves Text unchanged, and a found one also triggers the AutoSize resize in the
            // Text setter.
            var resourceName = resourcePraefix + "_Text";
            if(resourceManager.Contains(resourceName)) {
                Text = resourceManager.GetString(resourceName);
            }
        }

        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix) {
            if(resourceManager == null) {
                throw new ArgumentNullException("resourceManager");
            }

            if(writer == null) {
                throw new ArgumentNullException("writer");
            }

            if(string.IsNullOrEmpty(resourcePraefix)) {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            // The key here includes Name, as in prefix + Name + "_Text". It is written only when
            // absent, so existing entries are never replaced.
            var resourceName = resourcePraefix + Name + "_Text";
            if(!resourceManager.Contains(resourceName)) {
                writer.AddResource(resourceName, Text);
            }
        }

        #endregion

        #region IDispose

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.BarManager barManager1;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);

            // Clearing the cached view lets a later CurrentView lookup start again.
            _currentView = null;

            if (barManager1 != null)
                barManager1.Dispose();

            barManager1 = null;
        }

        #endregion

        #region Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager1
            // 
            this.barManager1.MaxItemId = 5;
            this.barManager1.Form = this;
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
