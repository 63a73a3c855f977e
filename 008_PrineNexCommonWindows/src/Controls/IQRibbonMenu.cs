/*
 * A ribbon control that sets its style from the configured Outlook version and keeps a quick
 * access toolbar layout for each view in the registry. It also implements the resource interfaces
 * that apply and harvest localized texts and images. OnCreateControl first records the toolbar
 * items that exist at creation as standard items, then restores the saved layout and puts back any
 * standard item the layout lacks. Minimizing, moving the toolbar, or adding or removing toolbar
 * items each save the layout again. Registry keys are built from CurrentView.GetFQN(), and
 * CurrentView is resolved lazily from the hosting form, so nothing is saved or loaded until a view
 * is found.
 */
using System;
using System.DirectoryServices;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Resources;

using Microsoft.Win32;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Localization;
using DevExpress.XtraBars.Ribbon;

using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls.Localization;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    public class IQRibbonMenu : RibbonControl, IResource, IImageResource
    {
        /// <summary>
        /// Holds the quick access toolbar items present when the control is created.
        /// OnRemoveFromToolbar refuses to remove them, and LoadRibbonLayout re-inserts them if a
        /// restored layout dropped them.
        /// </summary>
        private List<BarItem> _standardItems = new List<BarItem>();
        /// <summary>
        /// Cache filled by the CurrentView getter on first success and cleared in Dispose.
        /// </summary>
        private IQView _currentView = null;

        public IQRibbonMenu()
        {
            InitializeComponent();

            SetRibbonStyle();
            MinimizedChanged += new EventHandler(IQRibbonMenu_MinimizedChanged);
            ToolbarLocationChanged += new EventHandler(IQRibbonMenu_ToolbarLocationChanged);

            // The localizer and tooltip controller are created only at run time, not in the
            // designer. BarLocalizer.Active is static, so the localizer applies to every bar in
            // the process, not just this ribbon.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                BarLocalizer.Active = new IQRibbonMenuLocalizer(IQResourceManager.StringResources);
                ToolTipController = new ToolTipController();
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // The snapshot must be taken before LoadRibbonLayout, because restoring a saved layout
            // can change which links the toolbar holds.
            for (int i = 0; i < Toolbar.ItemLinks.Count; i++)
            {
                _standardItems.Add(Toolbar.ItemLinks[i].Item);
            }

            LoadRibbonLayout();
            SetRibbonStyle();
        }

        private void SetRibbonStyle()
        {
            // Outlook 2000 through 2007 map to the Office2007 style. Outlook 2010 maps to
            // Office2010, and every other value maps to Office2013. Both newer styles clear
            // ApplicationIcon.
            switch (OutlookAppConfig.CurrentOutlookVersion)
            {
                case OutlookVersion.Outlook2000:
                case OutlookVersion.Outlook2002:
                case OutlookVersion.Outlook2003:
                case OutlookVersion.Outlook2007:
                    RibbonStyle = RibbonControlStyle.Office2007;
                    break;
                case OutlookVersion.Outlook2010:
                    RibbonStyle = RibbonControlStyle.Office2010;
                    ApplicationIcon = null;
                    break;
                default:
                    RibbonStyle = RibbonControlStyle.Office2013;
                    ApplicationIcon = null;
                    break;
            }
        }

        public void ClearRibbonGroup(RibbonPageGroup group)
        {
            // Runs backwards over the links. Only BarButtonItem entries are removed from the
            // ribbon's Items; other item types stay registered, and only their links go when the
            // group is cleared.
            for (int i = group.ItemLinks.Count - 1; i >= 0; i--)
            {
                BarButtonItem button = group.ItemLinks[i].Item as BarButtonItem;
                if (button != null && Items.Contains(button))
                {
                    Items.Remove(button);
                }
            }
            group.ItemLinks.Clear();
        }

        private void SaveRibbonLayout()
        {
            // Nothing is saved in the designer or while no view is resolved.
            if (!DesignMode && CurrentView!=null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    Toolbar.SaveLayoutToStream(stream);

                    // Each view gets its own values: the view's FQN plus a fixed suffix, such as
                    // "<fqn>.RibbonMinimized".
                    string key = CurrentView.GetFQN();
                    RegistryKey rk = ControlConfiguration.GetRKDefaults();

                    rk.SetValue(key + ".RibbonToolbarLayout", stream.ToArray());
                    // SetValue stores a bool as its string form ("True" or "False").
                    // LoadRibbonLayout reads it back with Convert.ToBoolean, which accepts that
                    // text.
                    rk.SetValue(key + ".RibbonMinimized", Minimized);
                    // The enum is stored as an int so that LoadRibbonLayout can cast the value
                    // straight back.
                    rk.SetValue(key + ".RibbonToolbarPosition", (int)ToolbarLocation);
                }
            }
        }

        private void IQRibbonMenu_MinimizedChanged(object sender, EventArgs e)
        {
            SaveRibbonLayout();
        }

        private void IQRibbonMenu_ToolbarLocationChanged(object sender, EventArgs e)
        {
            SaveRibbonLayout();
        }

        protected override void OnRemoveFromToolbar(BarItemLink link)
        {
            // Removing a standard item is silently ignored: its link stays and nothing is saved.
            if (!_standardItems.Contains(link.Item))
            {
                base.OnRemoveFromToolbar(link);
                SaveRibbonLayout();
            }
        }

        protected override void OnAddToToolbar(BarItemLink link)
        {
            base.OnAddToToolbar(link);
            SaveRibbonLayout();
        }

        private void LoadRibbonLayout()
        {
            if (!DesignMode && CurrentView != null)
            {
                RegistryKey rk = ControlConfiguration.GetRKDefaults();
                string key = CurrentView.GetFQN();
                
                // The layout is restored only if a byte array was stored; with no value or any
                // other type, the toolbar stays as designed.
                object toolbarLayout = rk.GetValue(key + ".RibbonToolbarLayout", null);
                if (toolbarLayout is byte[])
                {
                    MemoryStream mStream = new MemoryStream((byte[])toolbarLayout);
                    Toolbar.RestoreLayoutFromStream(mStream);
                }

                // With no stored values, the defaults give a ribbon that is not minimized and
                // location 0 of RibbonQuickAccessToolbarLocation.
                object minimized = rk.GetValue(key + ".RibbonMinimized", false);
                object position = rk.GetValue(key + ".RibbonToolbarPosition", 0);

                Minimized = Convert.ToBoolean(minimized);
                ToolbarLocation = (RibbonQuickAccessToolbarLocation)position;
            }

            // This step runs even when no layout was loaded. Walking backwards and inserting at
            // index 0 keeps the original order. For example, if standard items A and B are both
            // missing, B is inserted first, then A ahead of it, giving A, B, and then the restored
            // links.
            for (int i = _standardItems.Count - 1; i >= 0; i--)
            {
                BarItem item = _standardItems[i];
                bool found = false;
                for (int t = 0; t < Toolbar.ItemLinks.Count; t++)
                {
                    if (Toolbar.ItemLinks[t].Item == item)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    Toolbar.ItemLinks.Insert(0, item);
                }
            }
        }

        public void SetDownStateByTagValue(BarSubItem menu, int? value)
        {
            foreach (BarItemLink bil in menu.ItemLinks)
            {
                BarButtonItem button = bil.Item as BarButtonItem;

                if (button != null)
                {
                    // Convert.ToInt32 turns a null Tag into 0. A null value never equals an int,
                    // so passing null sets every button to not down. A Tag string that cannot be
                    // parsed makes Convert.ToInt32 throw.
                    button.Down = Convert.ToInt32(button.Tag) == value;
                }
            }
        }

        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                // The lookup is retried on each access until the hosting form is an IQView. The
                // cached value is that form's own CurrentView, not the form itself.
                if (_currentView == null)
                {
                    IQView view = FindForm() as IQView;
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        public void Lock()
        {
            Enabled = false;
        }

        public void Unlock()
        {
            Enabled = true;
        }

        #region IResource Members

        /// <summary>
        /// Applies resource strings to captions; a caption whose key is missing keeps its current
        /// text. The prefix is used as given, while UpdateResourceData appends Name before building
        /// its keys.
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

            this.ApplicationButtonText = resourceManager.GetString("IQRibbonMenu_ApplicationButtonText");

            AssignTabControls(this.Pages, resourceManager, resourcePraefix);
            AssignBarItemControls(this.Items, resourceManager, resourcePraefix);

            foreach (RibbonPageCategory category in this.PageCategories)
            {
                // Category keys take the form "<prefix>.<category>_Text". Pages inside a category
                // use the same page keys as top-level pages.
                string objectName = resourcePraefix + "." + category.Name + "_Text";
                if (resourceManager.Contains(objectName))
                {
                    category.Text = resourceManager.GetString(objectName);
                }

                AssignTabControls(category.Pages, resourceManager, resourcePraefix);
            }
        }

        private void AssignTabControls(RibbonPageCollection pages, IQResourceManager resourceManager, string resourcePraefix)
        {
            foreach (RibbonPage page in pages)
            {
                string name = resourcePraefix + "." + page.Name;
                if (resourceManager.Contains(name + "_Text"))
                {
                    page.Text = resourceManager.GetString(name + "_Text");

                    // Only exactly Outlook2013 upper-cases page captions; the later versions that
                    // also get the Office2013 style are not included.
                    if (OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2013)
                    {
                        page.Text = page.Text.ToUpper();
                    }
                }

                // The page key becomes the prefix for its groups, so group keys nest as
                // "<prefix>.<page>.<group>_Text".
                AssignGroupControls(page.Groups, resourceManager, name);
            }
        }

        private void AssignGroupControls(RibbonPageGroupCollection groups, IQResourceManager resourceManager, string resourcePraefix)
        {
            foreach (RibbonPageGroup group in groups)
            {
                string name = resourcePraefix + "." + group.Name;
                if (resourceManager.Contains(name + "_Text"))
                {
                    group.Text = resourceManager.GetString(name + "_Text");
                }
            }
        }

        private void AssignBarItemControls(RibbonBarItems items, IQResourceManager resourceManager, string resourcePraefix)
        {
            foreach (BarItem item in items)
            {
                string componentKey = resourcePraefix + "." + item.Name;
                if (resourceManager.Contains(componentKey + "_Text"))
                {
                    item.Caption = resourceManager.GetString(componentKey + "_Text");
                }

                if (item.SuperTip != null)
                {
                    // By position, the first SuperTip item takes the title and the second takes
                    // the body. The count checks skip tips that have fewer items.
                    if (resourceManager.Contains(componentKey + "_ToolTipTitle") && item.SuperTip.Items.Count >= 1)
                    {
                        (item.SuperTip.Items[0] as ToolTipItem).Text = resourceManager.GetString(componentKey + "_ToolTipTitle");
                    }
                    if (resourceManager.Contains(componentKey + "_ToolTip") && item.SuperTip.Items.Count >= 2)
                    {
                        (item.SuperTip.Items[1] as ToolTipItem).Text = resourceManager.GetString(componentKey + "_ToolTip");
                    }
                }
            }
        }

        /// <summary>
        /// Writes only the keys the resource manager lacks, using the control's current texts as
        /// values. A resulting file therefore fills in defaults for untranslated entries and leaves
        /// existing translations alone.
        /// </summary>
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

            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            // This is plain concatenation with no separator: a prefix of "Main" and a Name of
            // "ribbon1" give "Mainribbon1", and every key below starts with that.
            resourcePraefix += this.Name;

            AssignMissingTabControls(this.Pages, resourceManager, resourcePraefix, writer);
            AssignMissingBarItemControls(this.Items, resourceManager, resourcePraefix, writer);

            foreach (RibbonPageCategory category in this.PageCategories)
            {
                string name = resourcePraefix + "." + category.Name + "_Text";
                if (!resourceManager.Contains(name))
                {
                    writer.AddResource(name, category.Text);
                }
                
                AssignMissingTabControls(category.Pages, resourceManager, resourcePraefix, writer);
            }

            // Each BarString enum name is also written under its bare name, with no prefix, using
            // the text IQRibbonMenuLocalizer returns. That is the same localizer type the
            // constructor installs.
            string[] barStrings = System.Enum.GetNames(typeof(BarString));
            IQRibbonMenuLocalizer localizer = new IQRibbonMenuLocalizer(resourceManager);

            foreach(string barString in barStrings)
            {
                if(!resourceManager.Contains(barString))
                {
                    object enumValue=System.Enum.Parse(typeof (BarString), barString);
                    string localizedString = localizer.GetLocalizedString((BarString) enumValue);
                     
                    writer.AddResource(barString, localizedString);
                }
            }
        }

        private void AssignMissingTabControls(RibbonPageCollection pages, IQResourceManager resourceManager, string resourcePraefix, IResourceWriter writer)
        {
            foreach (RibbonPage page in pages)
            {
                string name = resourcePraefix + "." + page.Name;
                if (!resourceManager.Contains(name + "_Text"))
                {
                    writer.AddResource(name + "_Text", page.Text);
                }

                AssignMissingGroupControls(page.Groups, resourceManager, name, writer);
            }
        }

        private void AssignMissingGroupControls(RibbonPageGroupCollection groups, IQResourceManager resourceManager, string resourcePraefix, IResourceWriter writer)
        {
            foreach (RibbonPageGroup group in groups)
            {
                string name = resourcePraefix + "." + group.Name;
                if (!resourceManager.Contains(name + "_Text"))
                {
                    writer.AddResource(name + "_Text", group.Text);
                }
            }
        }

        private void AssignMissingBarItemControls(RibbonBarItems items, IQResourceManager resourceManager, string resourcePraefix, IResourceWriter writer)
        {
            foreach (BarItem item in items)
            {
                // Unnamed items are skipped here, since all unnamed items would share the key
                // "<prefix>." plus the suffix.
                if (!string.IsNullOrEmpty(item.Name))
                {
                    string componentKey = resourcePraefix + "." + item.Name;
                    if (!resourceManager.Contains(componentKey + "_Text"))
                    {
                        writer.AddResource(componentKey + "_Text", item.Caption);
                    }

                    if (item.SuperTip != null)
                    {
                        if (!resourceManager.Contains(componentKey + "_ToolTipTitle") && item.SuperTip.Items.Count >= 1)
                        {
                            writer.AddResource(componentKey + "_ToolTipTitle", (item.SuperTip.Items[0] as ToolTipItem).Text);
                        }
                        if (!resourceManager.Contains(componentKey + "_ToolTip") && item.SuperTip.Items.Count >= 2)
                        {
                            writer.AddResource(componentKey + "_ToolTip", (item.SuperTip.Items[1] as ToolTipItem).Text);
                        }
                    }
                }
            }
        }

        #endregion

        #region IImageResource Members

        /// <summary>
        /// Keys follow the same layout as the text keys: "&lt;prefix&gt;.&lt;item&gt;_LargeGlyph"
        /// and "&lt;prefix&gt;.&lt;item&gt;_Glyph". Each image is applied only when its key exists.
        /// </summary>
        public virtual void AssignImageData(IQEmbeddedResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            string key = resourcePraefix + "_ApplicationIcon";
            if (resourceManager.Contains(key))
            {
                // The icon is copied into a new Bitmap rather than assigned directly from the
                // resource manager.
                this.ApplicationIcon = new Bitmap(resourceManager.GetImage(key));
            }

            foreach (BarItem item in this.Items)
            {
                string componentKey = resourcePraefix + "." + item.Name;
                if (resourceManager.Contains(componentKey + "_LargeGlyph"))
                {
                    item.LargeGlyph = resourceManager.GetImage(componentKey + "_LargeGlyph");
                }
                if (resourceManager.Contains(componentKey + "_Glyph"))
                {
                    item.Glyph = resourceManager.GetImage(componentKey + "_Glyph");
                }
            }

            // Only groups on top-level pages get images here; pages inside categories are not
            // visited. Group image keys are "<prefix>.<group>_Glyph", without the page name that
            // group text keys include.
            foreach (RibbonPage page in this.Pages)
            {
                foreach (RibbonPageGroup item in page.Groups)
                {
                    string componentKey = resourcePraefix + "." + item.Name;
                    if (resourceManager.Contains(componentKey + "_Glyph"))
                    {
                        item.Glyph = resourceManager.GetImage(componentKey + "_Glyph");
                    }
                }
            }
        }

        [Browsable(false)]
        public virtual void UpdateImageData(IQEmbeddedResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            resourcePraefix += this.Name;

            string key = resourcePraefix + "_ApplicationIcon";
            if (this.ApplicationIcon != null && !resourceManager.Contains(key))
            {
                writer.AddResource(key, this.ApplicationIcon);
            }

            foreach (BarItem item in this.Items)
            {
                if (!String.IsNullOrEmpty(item.Name))
                {
                    string componentKey = resourcePraefix + "." + item.Name;
                    // Both glyph keys are written together, and only when neither exists. If one
                    // of the two is already present, nothing is added for that item.
                    if (!resourceManager.Contains(componentKey + "_LargeGlyph") &&
                        !resourceManager.Contains(componentKey + "_Glyph"))
                    {
                        writer.AddResource(componentKey + "_LargeGlyph", item.LargeGlyph);
                        writer.AddResource(componentKey + "_Glyph", item.Glyph);
                    }
                }
            }

            foreach (RibbonPage page in this.Pages)
            {
                foreach (RibbonPageGroup group in page.Groups)
                {
                    string componentKey = resourcePraefix + "." + group.Name;
                    if (!resourceManager.Contains(componentKey + "_Glyph"))
                    {
                        writer.AddResource(componentKey + "_Glyph", group.Glyph);
                    }
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The tooltip controller is disposed even when disposing is false.
            if (ToolTipController != null)
            {
                ToolTipController.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            // The cached view is dropped after base disposal, so the control keeps no reference to
            // the view.
            _currentView = null;
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
