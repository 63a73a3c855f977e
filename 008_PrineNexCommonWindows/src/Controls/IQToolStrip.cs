/*
 * Extends ToolStrip so the captions and images of its items, including those in nested drop-downs,
 * are loaded from and saved to resource managers under keys built from item names. Each public
 * IResource or IImageResource method checks its arguments and then calls a private recursive
 * walker. The walkers skip separators, text boxes and progress bars, and they descend only into
 * ToolStripDropDownButton and ToolStripSplitButton menus. On disposal, the items and their
 * drop-downs are passed through IQEventRemover before the container and base are disposed, and the
 * cached CurrentView is released.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Resources;
using PrineNex.Common.Utils;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(ToolStrip))]
    public class IQToolStrip
        : ToolStrip, IIQControl, IResource, IImageResource
    {
        private IQView _currentView;
        private System.ComponentModel.IContainer components;

        public IQToolStrip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Walks the items depth-first. Every item gets an IQEventRemover and a RemoveEvents call;
        /// so does the DropDown of each ToolStripDropDownItem, whose items are then walked in turn.
        /// Unlike the resource walkers, this covers every ToolStripDropDownItem, including menu
        /// items, and skips no item type.
        /// </summary>
        private void DisposeChildControls(ToolStripItemCollection items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                IQEventRemover remover = new IQEventRemover(items[i]);
                remover.RemoveEvents();

                if (items[i] is ToolStripDropDownItem)
                {
                    IQEventRemover dropDownRemover = new IQEventRemover((items[i] as ToolStripDropDownItem).DropDown);
                    dropDownRemover.RemoveEvents();
                    DisposeChildControls((items[i] as ToolStripDropDownItem).DropDown.Items);
                }
            }
        }

        [Bindable(false)]
        [Browsable(false)]
        public IQView CurrentView
        {
            // Cached lazily from the form when that form is an IQView; otherwise it stays null and
            // the lookup is repeated on each access.
            get
            {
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

        }

        public void Unlock()
        {
            
        }

        #region IResource Members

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

            // The prefix is used as given. To match keys written by UpdateResourceData, it must
            // already end with the strip's Name.
            AssignResourceDataItems(Items, resourceManager, resourcePraefix);
        }

        private void AssignResourceDataItems(ToolStripItemCollection items, IQResourceManager resourceManager, string resourcePraefix)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if ((items[i] is ToolStripSeparator) == false
                    && (items[i] is ToolStripTextBox) == false
                    && (items[i] is ToolStripProgressBar) == false)
                {
                    // Each level appends "." and the item name. With prefix "View.tsMain", button
                    // "btnFile" reads "View.tsMain.btnFile_Text", and its sub item "miOpen" reads
                    // "View.tsMain.btnFile.miOpen_Text".
                    string itemPraefix = resourcePraefix + "." + items[i].Name;
                    // Item Text
                    string itemText = itemPraefix + "_Text";
                    // No Contains check guards this, unlike the image code, so the caption becomes
                    // whatever GetString yields for the key, whether the entry exists or not.
                    items[i].Text = resourceManager.GetString(itemText);

                    // Sub Items
                    if (items[i] is ToolStripDropDownButton)
                    {
                        AssignResourceDataItems((items[i] as ToolStripDropDownButton).DropDown.Items, resourceManager, itemPraefix);
                    }
                    else if (items[i] is ToolStripSplitButton)
                    {
                        AssignResourceDataItems((items[i] as ToolStripSplitButton).DropDown.Items, resourceManager, itemPraefix);
                    }
                }
            }
        }

        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, System.Resources.IResourceWriter writer,
                                               string resourcePraefix)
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

            // Name is appended to the prefix here, so "View." with a strip named "tsMain" produces
            // keys under "View.tsMain".
            UpdateResourceDataItems(Items, resourceManager, resourcePraefix + Name, writer);
        }

        private void UpdateResourceDataItems(ToolStripItemCollection items, IQResourceManager resourceManager, string resourcePraefix, System.Resources.IResourceWriter writer)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if ((items[i] is ToolStripSeparator) == false
                         && (items[i] is ToolStripTextBox) == false
                         && (items[i] is ToolStripProgressBar) == false)
                {
                    string itemPraefix = resourcePraefix + "." + items[i].Name;
                    // Item Text
                    string itemText = itemPraefix + "_Text";
                    // Only keys the manager lacks are written, so existing entries are kept and
                    // only new items add one; the value written is the item's current Text.
                    if (resourceManager.Contains(itemText) == false)
                    {
                        writer.AddResource(itemText, items[i].Text);
                    }

                    // Sub Items
                    if (items[i] is ToolStripDropDownButton)
                    {
                        UpdateResourceDataItems((items[i] as ToolStripDropDownButton).DropDown.Items, resourceManager, itemPraefix, writer);
                    }
                    else if (items[i] is ToolStripSplitButton)
                    {
                        UpdateResourceDataItems((items[i] as ToolStripSplitButton).DropDown.Items, resourceManager, itemPraefix, writer);
                    }
                }
            }
        }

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

            AssignImageDataItems(Items, resourceManager, resourcePraefix);
        }

        private void AssignImageDataItems(ToolStripItemCollection items, IQEmbeddedResourceManager resourceManager, string resourcePraefix)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if ((items[i] is ToolStripSeparator) == false
                    && (items[i] is ToolStripTextBox) == false
                    && (items[i] is ToolStripProgressBar) == false)
                {
                    string itemPraefix = resourcePraefix + "." + items[i].Name;

                    string itemImage = itemPraefix + "_Image";
                    // An image is replaced only when the manager has an entry for it; otherwise
                    // the item keeps its existing image.
                    if (resourceManager.Contains(itemImage))
                    {
                        items[i].Image = resourceManager.GetImage(itemImage);
                    }

                    // Sub Items
                    if (items[i] is ToolStripDropDownButton)
                    {
                        AssignImageDataItems((items[i] as ToolStripDropDownButton).DropDown.Items, resourceManager, itemPraefix);
                    }
                    else if (items[i] is ToolStripSplitButton)
                    {
                        AssignImageDataItems((items[i] as ToolStripSplitButton).DropDown.Items, resourceManager, itemPraefix);
                    }
                }
            }
        }

        [Browsable(false)]
        public virtual void UpdateImageData(IQEmbeddedResourceManager resourceManager, System.Resources.IResourceWriter writer,
                                               string resourcePraefix)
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

            // Same prefix rule as UpdateResourceData: Name is appended here but not in
            // AssignImageData.
            UdateImageDataItems(Items, resourceManager, resourcePraefix + Name, writer);
        }

        private void UdateImageDataItems(ToolStripItemCollection items, IQEmbeddedResourceManager resourceManager, string resourcePraefix, System.Resources.IResourceWriter writer)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if ((items[i] is ToolStripSeparator) == false
                        && (items[i] is ToolStripTextBox) == false
                        && (items[i] is ToolStripProgressBar) == false)
                {
                    string itemPraefix = resourcePraefix + "." + items[i].Name;
                    // Image
                    string itemImage = itemPraefix + "_Image";
                    // Items without an image add no key, and keys already present are not
                    // rewritten.
                    if (resourceManager.Contains(itemImage) == false && items[i].Image != null)
                    {
                        writer.AddResource(itemImage, items[i].Image);
                    }

                    // Sub Items
                    if (items[i] is ToolStripDropDownButton)
                    {
                        UdateImageDataItems((items[i] as ToolStripDropDownButton).DropDown.Items, resourceManager, itemPraefix, writer);
                    }
                    else if (items[i] is ToolStripSplitButton)
                    {
                        UdateImageDataItems((items[i] as ToolStripSplitButton).DropDown.Items, resourceManager, itemPraefix, writer);
                    }
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Event removal over all items runs first, before the container and base.Dispose.
            if (disposing)
            {
                DisposeChildControls(Items);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            // Cleared last so the strip keeps no reference to the view after disposal.
            _currentView = null;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
