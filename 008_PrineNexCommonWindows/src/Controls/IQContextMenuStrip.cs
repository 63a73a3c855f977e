/*
 * A context menu strip that takes its item texts and images from resource managers, keyed by each
 * item's name, and can write its current texts and images back to a resource writer for keys the
 * manager lacks. The four public methods validate their arguments and then walk Items recursively.
 * They descend into drop-down buttons, split buttons and menu items that have children, and extend
 * a dotted key at each level. Separators, text boxes and progress bars are skipped. The Assign
 * methods use the given prefix as is, while the Update methods first append the strip's Name to
 * it. For example, Update with prefix "Main" on a strip named "cms" writes
 * "Main.cms.mnuOpen_Text", which Assign reads back only when it is given "Main.cms". Lock and
 * Unlock do nothing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Views;
using PrineNex.Common.Windows.Controls;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// class to implemetn the IQ Contextmenu
    /// </summary>
    public class IQContextMenuStrip : ContextMenuStrip, IIQControl, IResource, IImageResource
    {
         #region Konstruktors ####################################################

        #region ctxIQContextMenuStrip()
        public IQContextMenuStrip()
            : base()
        {
        }
        #endregion ctxIQContextMenuStrip()

        #region ctxIQContextMenuStrip(IContainer container)
        /// <summary>
        /// Registers the strip with the given container, so the container's disposal also disposes
        /// it.
        /// </summary>
        public IQContextMenuStrip(IContainer container)
            : base(container)
        {
        }
        #endregion ctxIQContextMenuStrip(IContainer container)
        #endregion Konstruktors ####################################################
        
        #region Prpertys ####################################################

        #region prpCurrentView -> IQView CurrentView
        /// <summary>
        /// Gets the current parent <see cref="IQView"/>.
        /// </summary>
        /// <value>The current parent view.</value>
        [Browsable(false)]
        [Bindable(false)]
        public IQView CurrentView
        {
            // Resolves lazily through FindForm. It returns null and retries on the next read until
            // the strip sits on an IQView form.
            get
            {
                if (this._currentView == null)
                {
                    var parentView = this.FindForm() as IQView;
                    if (parentView != null)
                    {
                        // Caches the form's CurrentView, not the form itself; Dispose clears it.
                        this._currentView = parentView.CurrentView;
                    }
                }

                return this._currentView;
            }
        }

        private IQView _currentView;
        #endregion prpCurrentView -> IQView CurrentView
        #endregion Propertys #####################################################
        
        #region Methods ####################################################

        #region IControl Members + IQView

        #region LockControl
        /// <summary>
        /// Locks the control/form from being editable
        /// </summary>
        public void Lock()
        {
        }
        #endregion

        #region UnlockControl
        /// <summary>
        /// Unlocks the control/form from being editable
        /// </summary>
        public void Unlock()
        {
        }
        #endregion
        #endregion IControl Members + IQView
        #region AssignResourceData
        /// <summary>
        /// Assigns properties of the control that are defined in the IQResourceManager.
        /// </summary>
        /// <param name="resourceManager">The IQResourceManager object.</param>
        /// <param name="resourcePraefix">The resource praefix.</param>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            // An empty prefix is rejected as well as null, since every key is built from it.
            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            // Starts at the top-level items with the prefix unchanged. Unlike UpdateResourceData,
            // the strip's Name is not added here.
            this.AssignResourceDataItems(this.Items, resourceManager, resourcePraefix);
        }

        #region AssignResourceDataItems
        private void AssignResourceDataItems(ToolStripItemCollection items, IQResourceManager resourceManager, string resourcePraefix)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                // These three item types get no text and are not descended into.
                if (!(items[i] is ToolStripSeparator) && !(items[i] is ToolStripTextBox) && !(items[i] is ToolStripProgressBar))
                {
                    // Each level adds ".Name", so a child "mnuRecent" of "mnuOpen" under prefix
                    // "P" gets "P.mnuOpen.mnuRecent".
                    string resourcePraefixItem = String.Concat(resourcePraefix, ".", items[i].Name);

                    string textResourceName = resourcePraefixItem + "_Text";
                    // Text is overwritten with whatever the manager returns for the key. No
                    // Contains check comes first, unlike the image path.
                    items[i].Text = resourceManager.GetString(textResourceName);

                    // Only one branch applies per item. A menu item is descended into only when it
                    // has children.
                    if (items[i] is ToolStripDropDownButton)
                    {
                        this.AssignResourceDataItems((items[i] as ToolStripDropDownButton).DropDown.Items, resourceManager, resourcePraefixItem);
                    }
                    else if (items[i] is ToolStripSplitButton)
                    {
                        this.AssignResourceDataItems((items[i] as ToolStripSplitButton).DropDown.Items, resourceManager, resourcePraefixItem);
                    }
                    else if (items[i] is ToolStripMenuItem)
                    {
                        ToolStripMenuItem toolStripMenuItem = items[i] as ToolStripMenuItem;
                        if (toolStripMenuItem.DropDownItems.Count > 0)
                        {
                            this.AssignResourceDataItems(toolStripMenuItem.DropDownItems, resourceManager, resourcePraefixItem);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
        #region UpdateResourceData
        /// <summary>
        /// Updates the information of the control. The information is added to the <paramref name="writer"/>.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="resourcePraefix">The resource praefix.</param>
        /// <param name="writer">The writer object to write the resource.</param>
        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, System.Resources.IResourceWriter writer, string resourcePraefix)
        {
            // Both the manager and the writer are required, as well as a non-empty prefix.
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

            // Appends the strip's own Name before walking, so keys here have one more segment than
            // the ones AssignResourceData builds from the same prefix.
            this.UpdateResourceDataItems(this.Items, resourceManager, String.Concat(resourcePraefix, ".", this.Name), writer);
        }

        #region UpdateResourceDataItems
        private void UpdateResourceDataItems(ToolStripItemCollection items, IQResourceManager resourceManager, string resourcePraefix, System.Resources.IResourceWriter writer)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                if (!(items[i] is ToolStripSeparator) && !(items[i] is ToolStripTextBox) && !(items[i] is ToolStripProgressBar))
                {
                    // Same key scheme as AssignResourceDataItems, one dotted segment per nesting
                    // level.
                    string resourcePraefixItem = String.Concat(resourcePraefix, ".", items[i].Name);

                    // Text
                    string textResourceName = resourcePraefixItem + "_Text";
                    // Only keys the manager lacks are written, so existing entries keep their
                    // stored text.
                    if (!resourceManager.Contains(textResourceName))
                    {                        
                        writer.AddResource(textResourceName, items[i].Text);
                    }                    

                    // Drop-down buttons, split buttons and ToolStripMenuItem children are walked into
                    // here.
                    if (items[i] is ToolStripDropDownButton)
                    {
                        // Children are written under the parent's key, so nested keys stay unique
                        // per path.
                        this.UpdateResourceDataItems((items[i] as ToolStripDropDownButton).DropDown.Items, resourceManager, resourcePraefixItem, writer);
                    }
                    else if (items[i] is ToolStripSplitButton)
                    {
                        this.UpdateResourceDataItems((items[i] as ToolStripSplitButton).DropDown.Items, resourceManager, resourcePraefixItem, writer);
                    }
                    else if (items[i] is ToolStripMenuItem)
                    {
                        ToolStripMenuItem toolStripMenuItem = items[i] as ToolStripMenuItem;
                        if (toolStripMenuItem.DropDownItems.Count > 0)
                        {
                            this.UpdateResourceDataItems(toolStripMenuItem.DropDownItems, resourceManager, resourcePraefixItem, writer);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region AssignImageData
        /// <summary>
        /// Assigns images.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="resourcePraefix">The resource praefix.</param>
        public virtual void AssignImageData(IQEmbeddedResourceManager resourceManager, string resourcePraefix)
        {
            // Takes an embedded-resource manager, unlike the text methods.
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            // Like AssignResourceData, the prefix is used without the strip's Name.
            this.AssignImageDataItems(this.Items, resourceManager, resourcePraefix);
        }
     #region AssignImageDataItems
        private void AssignImageDataItems(ToolStripItemCollection items, IQEmbeddedResourceManager resourceManager, string resourcePraefix)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                if (!(items[i] is ToolStripSeparator) && !(items[i] is ToolStripTextBox) && !(items[i] is ToolStripProgressBar))
                {
                    string resourcePraefixItem = String.Concat(resourcePraefix, ".", items[i].Name);
                    
                    string imageResourceName = resourcePraefixItem + "_Image";
                    // The image is replaced only when the key exists; otherwise the item keeps the
                    // image it already has.
                    if (resourceManager.Contains(imageResourceName))
                    {
                        items[i].Image = resourceManager.GetImage(imageResourceName);                        
                    }

                    if (items[i] is ToolStripDropDownButton)
                    {
                        // Recurses with the item's key as the new prefix, mirroring the text walk.
                        this.AssignImageDataItems((items[i] as ToolStripDropDownButton).DropDown.Items, resourceManager, resourcePraefixItem);
                    }
                    else if (items[i] is ToolStripSplitButton)
                    {
                        this.AssignImageDataItems((items[i] as ToolStripSplitButton).DropDown.Items, resourceManager, resourcePraefixItem);
                    }
                    else if (items[i] is ToolStripMenuItem)
                    {
                        ToolStripMenuItem toolStripMenuItem = items[i] as ToolStripMenuItem;
                        if (toolStripMenuItem.DropDownItems.Count > 0)
                        {
                            this.AssignImageDataItems(toolStripMenuItem.DropDownItems, resourceManager, resourcePraefixItem);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
        #region UpdateImageData
        /// <summary>
        /// Updates the information of the control. The information is added to the <paramref name="writer"/>.
        /// </summary>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="resourcePraefix">The resource praefix.</param>
        /// <param name="writer">The writer object to write the resource.</param>
        [Browsable(false)]
        public virtual void UpdateImageData(IQEmbeddedResourceManager resourceManager, System.Resources.IResourceWriter writer, string resourcePraefix)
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

            // The strip's Name is appended here too, matching UpdateResourceData's key shape.
            this.UdateImageDataItems(this.Items, resourceManager, String.Concat(resourcePraefix, ".", this.Name), writer);
        }

        private void UdateImageDataItems(ToolStripItemCollection items, IQEmbeddedResourceManager resourceManager, string resourcePraefix, System.Resources.IResourceWriter writer)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                if (!(items[i] is ToolStripSeparator) && !(items[i] is ToolStripTextBox) && !(items[i] is ToolStripProgressBar))
                {
                    string resourcePraefixItem = String.Concat(resourcePraefix, ".", items[i].Name);

                    // Image
                    string imageResourceName = resourcePraefixItem + "_Image";
                    // Skips keys the manager already has and items with no image, so nothing null
                    // is written.
                    if (!resourceManager.Contains(imageResourceName) && items[i].Image != null)
                    {                        
                        writer.AddResource(imageResourceName, items[i].Image);
                    }

                    if (items[i] is ToolStripDropDownButton)
                    {
                        this.UdateImageDataItems((items[i] as ToolStripDropDownButton).DropDown.Items, resourceManager, resourcePraefixItem, writer);
                    }
                    else if (items[i] is ToolStripSplitButton)
                    {
                        this.UdateImageDataItems((items[i] as ToolStripSplitButton).DropDown.Items, resourceManager, resourcePraefixItem, writer);
                    }
                    else if (items[i] is ToolStripMenuItem)
                    {
                        ToolStripMenuItem toolStripMenuItem = items[i] as ToolStripMenuItem;
                        if (toolStripMenuItem.DropDownItems.Count > 0)
                        {
                            this.UdateImageDataItems(toolStripMenuItem.DropDownItems, resourceManager, resourcePraefixItem, writer);
                        }
                    }
                }
            }
        }
        #endregion
        #region Dispose(bool disposing)
        /// <summary>
        /// Releases the unmanaged resources used by the
        /// <see cref="System.ComponentModel.Component"/> and optionally
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to
        /// release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);


            // Cleared after the base dispose so no reference to the form's view remains.
            this._currentView = null;
        }
        #endregion
        #endregion Methods ####################################################
    }
}
