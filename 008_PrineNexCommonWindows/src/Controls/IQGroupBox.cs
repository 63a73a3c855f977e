/*
 * A WinForms group box that plugs into the IQ view and resource framework. It finds the IQView of
 * its hosting form on demand and reads its caption from an IQResourceManager. It also writes its
 * current caption into a resource writer when that key is not yet stored. The two resource methods
 * build different keys: AssignResourceData looks up the prefix plus "_Text", while
 * UpdateResourceData writes the prefix plus the control Name plus "_Text".
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Views;


namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(GroupBox))]
    public class IQGroupBox : GroupBox, IIQControl, IResource
    {
        /// <summary>
        /// Cached view that stays null until CurrentView first finds a hosting form that is an
        /// IQView; Dispose clears it again.
        /// </summary>
        private IQView _currentView = null;
        private IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="IQGroupBox"/> class.
        /// </summary>
        public IQGroupBox()
        {
            InitializeComponent();
        }

        [Browsable(false)]
        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                // The lookup is lazy and is retried on every get while the cache is null, for
                // example before the control is placed on a form; once found, the value is kept
                // even if the control later moves to another form.
                if (_currentView == null)
                {
                    IQView parent = this.FindForm() as IQView;
                    if (parent != null)
                    {
                        _currentView = parent.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        #region IIQControl Members

        public void Lock()
        {
            
        }

        public void Unlock()
        {
            
        }

        #endregion

        #region IIQGroupBox Members

        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }
            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            // With prefix "Main_Address" the key is "Main_Address_Text"; if the manager lacks that
            // key, Text stays unchanged.
            string resourceName = resourcePraefix + "_Text";
            if (resourceManager.Contains(resourceName))
            {
                this.Text = resourceManager.GetString(resourceName);
            }
        }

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

            // With prefix "Main_" and Name "grpAddress" the key is "Main_grpAddress_Text"; an
            // existing key is never written again, so only missing captions are added.
            string resourceName = resourcePraefix + this.Name + "_Text";
            if (!resourceManager.Contains(resourceName))
            {
                writer.AddResource(resourceName, this.Text);
            }
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            // Dropping the cached view after base disposal releases this control's reference to
            // the form's view.
            _currentView = null;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
	        this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
