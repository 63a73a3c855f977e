/*
 * Radio button that plugs into the view framework: Lock and Unlock toggle Enabled, CurrentView is
 * looked up lazily from the parent form, and the caption is read from or written to resources
 * under a caller-given prefix.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(RadioButton))]
    public class IQRadioButton : RadioButton, IIQControl, IResource
    {
        private IQView _currentView;

        #region Dispose

        /// <summary>
        /// Releases designer components, lets the base button dispose, then drops the cached view
        /// reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            _currentView = null;
        }

        #endregion

        [Bindable(false)]
        [Browsable(false)]
        public IQView CurrentView
        {
            // Cached after the first successful lookup; stays null, and is retried, until the
            // control sits on a form that is an IQView.
            get
            {
                if(_currentView == null)
                {
                    IQView view = FindForm() as IQView;
                    if(view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        public IQRadioButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lock and Unlock only toggle Enabled; no separate lock flag is kept.
        /// </summary>
        public void Lock()
        {
            Enabled = false;
        }

        public void Unlock()
        {
            Enabled = true;
        }

        public virtual void AssignResourceData(IQResourceManager resourceManager, String resourcePraefix)
        {
            if(resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if(String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            // Only the "_Text" key is read; when it is absent the current Text is kept.
            String text = resourcePraefix + "_Text";
            if(resourceManager.Contains(text))
            {
                Text = resourceManager.GetString(text);
            }
        }

        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, String resourcePraefix)
        {
            if(resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if(writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if(String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            // The key puts the control Name between prefix and suffix, unlike AssignResourceData,
            // and is written only when the manager lacks it, so existing entries are never
            // overwritten.
            String text = resourcePraefix + Name + "_Text";
            if(!resourceManager.Contains(text))
            {
                writer.AddResource(text, Text);
            }
        }

        #region Component-Initialization

        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
