using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Views;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Label with hyperlink capability for a label with link styled design.
    /// </summary>
    [ToolboxBitmap(typeof(LinkLabel))]
    public class IQLinkLabel: LinkLabel, IIQControl, IResource
    {
        IQView _currentView;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Gets the current <see cref="IQView"/>. Returns <c>Null</c> if there is no such view.
        /// </summary>
        [Browsable(false), Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                // Looked up lazily and cached. A null result is not cached, so the lookup is tried
                // again until the label sits on an IQView form.
                if (_currentView == null)
                {
                    var view = FindForm() as IQView;
                    if (view != null)
                    {
                        // Stores the form's CurrentView, not the form itself.
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private Color? BackgroundGradientColor1 { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private Color? BackgroundGradientColor2 { get; set; }

        public IQLinkLabel()
            : base()
        {
            InitializeComponent();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
        }

        #region IIQControl Members
        /// <summary>
        /// Locks this component.
        /// </summary>
        public void Lock()
        {
        }

        /// <summary>
        /// Unlocks this component.
        /// </summary>
        public void Unlock()
        {
        }
        #endregion

        #region IResource Members

        /// <summary>
        /// Assigns resource data to the component.
        /// </summary>
        /// <param name="resourceManager">The <see cref="IQResourceManager"/> instance.</param>
        /// <param name="resourcePraefix">The resource praefix.</param>
        /// <remarks>
        /// The following resource keys are predefined:
        /// <list type="table">
        ///     <listheader>
        ///         <term>Key</term>
        ///         <description>Description</description>
        ///     </listheader>
        ///     <item>
        ///         <term>resourcePraefix + "_Text"</term>
        ///         <description>Contains the text of the component</description>
        ///     </item>
        /// </list>
        /// </remarks>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            // Keys here are the prefix plus "_Text" or "_Link", without the control name.
            // UpdateResourceData writes keys that include Name, so the two match only when the
            // prefix passed in already covers it.
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");

            if (String.IsNullOrEmpty(resourcePraefix))
                throw new ArgumentException("resourcePraefix is null or Empty");

            string textKey = resourcePraefix + "_Text";
            if (resourceManager.Contains(textKey))
            {
                Text = resourceManager.GetString(textKey);
            }

            var linkKey = resourcePraefix + "_Link";
            if (resourceManager.Contains(linkKey))
            {
                // A new handler is added on every call, so calling this more than once opens the
                // link more than once per click.
                LinkClicked += (s, e) =>
                                   {
                                       try
                                       {
                                           // The link text is read again on every click, so it
                                           // reflects the resource manager's current contents.
                                           Process.Start(resourceManager.GetString(linkKey));
                                       }
                                       catch 
                                       {
                                           MessageBox.Show(
                                               resourceManager.GetString("GARRATO_APP_WEB_EXCEPTION"), 
                                               resourceManager.GetString("GARRATO_APP_TITLE"), 
                                               MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                       }
                                   };
            }
        }

        /// <summary>
        /// Updates the data of the given <see cref="IQResourceManager"/>.
        /// </summary>
        /// <param name="resourceManager">The resource manager instance which contents should be updated.</param>
        /// <param name="writer">The writer instance.</param>
        /// <param name="resourcePraefix">The resource praefix.</param>
        /// <remarks>
        /// The following resource keys are predefined:
        /// <list type="table">
        ///     <listheader>
        ///         <term>Key</term>
        ///         <description>Description</description>
        ///     </listheader>
        ///     <item>
        ///         <term>resourcePraefix + "_Text"</term>
        ///         <description>Contains the text of the component</description>
        ///     </item>
        /// </list>
        /// </remarks>
        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, System.Resources.IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");

            if (writer == null)
                throw new ArgumentNullException("writer");

            if (String.IsNullOrEmpty(resourcePraefix))
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");

            // Writes only keys the resource manager does not contain yet, so existing translations
            // are never overwritten.
            var textKey = resourcePraefix + Name + "_Text";
            if (!resourceManager.Contains(textKey))
            {
                writer.AddResource(textKey, Text);
            }

            var linkKey = resourcePraefix + Name + "_Link";
            if (!resourceManager.Contains(linkKey))
            {
                // The link key is seeded with the label text.
                writer.AddResource(linkKey, Text);
            }
        }

        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The cached view is dropped so the disposed label keeps no reference to it.
            _currentView = null;           
        }
        #endregion

        #region Code generated by the Windows Form Designer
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
}
