/*
 * Wraps a DevExpress SimpleButton with the shared control behaviour: locking, resource text and
 * image loading, and a mirrored menu item. The constructor sets auto-sizing and a minimum width
 * and hooks EnabledChanged. Any change to Enabled, including through Lock and Unlock, is therefore
 * copied to an attached ToolStripMenuItem. CurrentView is found through the parent form on first
 * use and cached until Dispose. The Assign methods read keys built from a prefix alone, while the
 * Update methods write keys that also contain the control Name.
 */
using System;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using PrineNex.Common.Resources;
using System.Windows.Forms;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Standard Button Control
    /// </summary>
    [ToolboxBitmap(typeof(System.Windows.Forms.Button))]
    public class IQButton: DevExpress.XtraEditors.SimpleButton, IIQControl, IResource, IImageResource
    {
        #region Fields
        /// <summary>
        /// Cached view of the containing form; it is filled on the first successful lookup and
        /// cleared in Dispose.
        /// </summary>
        private IQView _currentView;
        private ToolStripMenuItem _toolStripMenuItem;
        private bool _activated = false;
        private IContainer components;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the value that the AutoSize property should be set to when the control is docked.
        /// </summary>
        public new AutoSizeMode AutoSizeMode
        {
            get { return base.GetAutoSizeMode(); }
            set { base.SetAutoSizeMode(value); }
        }

        /// <summary>
        /// Gets or sets if the it should use visual style inheriting.
        /// </summary>
        [Browsable(false)]
        public bool UseVisualStyleBackColor { get; set; }


        /// <summary>
        /// Returns null while the button is not on a form that is an IQView; once a view is found,
        /// it is kept even if the button moves.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    var form = FindForm() as IQView;
                    if (form != null)
                    {
                        _currentView = form.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ToolStripMenuItem ToolStripMenuItem
        {
            get { return _toolStripMenuItem; }
            // A null value is ignored, so an attached menu item cannot be detached through this
            // setter; a new item takes the button's current Enabled state.
            set
            {
                if (value != null)
                {
                    _toolStripMenuItem = value;
                    _toolStripMenuItem.Enabled = this.Enabled;
                }
            }
        }

        [
           Bindable(false),
           Browsable(false),
           EditorBrowsable(EditorBrowsableState.Never)
        ]
        public bool Activated { get { return _activated; } set { _activated = value; } }
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public IQButton()
        {
            InitializeComponent();
            this.AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AutoWidthInLayoutControl = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // The minimum width becomes 75 while the current minimum height is kept.
            MinimumSize = new Size(75, MinimumSize.Height);
            this.EnabledChanged += IQButton_EnabledChanged;
        }

        private void IQButton_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the menu item's Enabled state equal to the button's.
            if (ToolStripMenuItem != null)
            {
                ToolStripMenuItem.Enabled = this.Enabled;
            }
        }
        #endregion

        /// <summary>
        /// Method to Assign the displayed values with internationaliation values. Form internalization.
        /// </summary>
        public virtual void AssignResourceData( IQResourceManager resourceManager, string resourcePraefix )
        {
            if ( resourceManager == null )
            {
                throw new ArgumentNullException( "resourceManager" );
            }

            if ( string.IsNullOrEmpty( resourcePraefix ) )
            {
                throw new ArgumentException( "resourcePraefix is null or Empty" );
            }

            // Looks up the prefix plus "_Text"; when that key is absent, the current text is kept.
            var resText = resourcePraefix + "_Text";
            if ( resourceManager.Contains( resText ) )
            {
                Text = resourceManager.GetString( resText );
            }
        }

        /// <summary>
        /// Method to retrieve the displayed values inlcuding there internationaliation values. Form internalization.
        /// </summary>
        public virtual void UpdateResourceData( IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix )
        {
            if ( resourceManager == null )
            {
                throw new ArgumentNullException( "resourceManager" );
            }

            if ( writer == null )
            {
                throw new ArgumentNullException( "writer" );
            }

            if ( string.IsNullOrEmpty( resourcePraefix ) )
            {
                throw new ArgumentException( "resourcePraefix is NULL or EMPTY" );
            }

            // The written key includes Name, so it matches the Assign lookup when Assign receives
            // the prefix followed by Name: "Main" and "btnOk" give "MainbtnOk_Text" in both. Keys
            // the manager already has are left alone.
            var resText = resourcePraefix + Name + "_Text";
            if ( !resourceManager.Contains( resText ) )
            {
                writer.AddResource( resText, Text );
            }
        }

        /// <summary>
        /// Disabling also disables the attached menu item through the EnabledChanged handler.
        /// </summary>
        public void Lock()
        {
            Enabled = false;
        }

        public void Unlock()
        {
            Enabled = true;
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

            // The prefix plus "_Image" is the lookup key, and a missing key leaves Image
            // unchanged.
            resourcePraefix = resourcePraefix + "_Image";
            if (resourceManager.Contains(resourcePraefix))
            {
                Image = resourceManager.GetImage(resourcePraefix);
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

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            // A key is written only when the manager lacks it and the button has an image.
            resourcePraefix = resourcePraefix + Name + "_Image";
            if (!resourceManager.Contains(resourcePraefix))
            {
                if (Image != null)
                {
                    writer.AddResource(resourcePraefix, Image);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The cached view reference is released together with the button.
            _currentView = null;
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
