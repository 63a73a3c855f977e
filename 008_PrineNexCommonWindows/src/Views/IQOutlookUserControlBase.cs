/*
 * Base user control that localizes itself when it loads. With child layout suspended, it assigns
 * string and image resources keyed by "namespace.Name", runs the TransferDataOnView hook, and
 * applies the configured skin when it is not hosted in an IQView. Layout resumes in a finally
 * block even if one of those steps throws. CurrentView is the parent form as an IQView, or null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Views
{
	/// <summary>
	/// Base class of all user controls in outlook.
	/// </summary>
	[ToolboxItem(false)]
	public class IQOutlookUserControlBase : XtraUserControl
	{
		#region private fields
		/// <summary>
		/// Caches the type's namespace as the resource-key prefix, filled on first read.
		/// </summary>
		private string _defaultResourcePräfix;
		private IContainer components;
		#endregion private fields

        #region ctor
		public IQOutlookUserControlBase()
		{
			InitializeComponent();
		}
        #endregion ctor

		public IQView CurrentView
		{
			get
			{
				// Null when the control has no parent form or the form is not an IQView.
				return this.ParentForm as IQView;
			}
		}

        public virtual int WidgetId
        {
            get
            {
                throw new ArgumentNullException("WidgetId");
            }
        }

        protected internal virtual IQResourceManager ResourceManager
        {
			get
			{
				return IQResourceManager.StringResources;
            }
        }

        protected internal IQEmbeddedResourceManager ImageResourceManager
        {
            get
            {
                return IQResourceManager.ImagesResources;
            }
        }

		private string DefaultResourcePraefix
		{
			get
			{
				// Type.Namespace is null for a type in the global namespace. The cache then stays
				// null and is recomputed on each read, and string.Format turns the prefix into an
				// empty string, giving ".Name" keys.
				if (_defaultResourcePräfix == null)
				{
					_defaultResourcePräfix = this.GetType().Namespace;					
				}
				return _defaultResourcePräfix;
			}
		}

        #region overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                // Layout stays suspended across all three steps, so resource text and data changes
                // cause a single relayout in the finally block.
                this.SuspendChildLayout();
                AssignControlResourceData();
                TransferDataOnView();
                SetRibbonStyle();
            }
            finally
            {
                this.ResumeChildLayout(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion overrides

        #region private methods
        private void SetRibbonStyle()
        {
            // The skin is applied only for controls not inside an IQView. The skin name comes from
            // OutlookAppConfig and applies to this control's LookAndFeel only.
            if (CurrentView == null)
            {
                string skinFileName = OutlookAppConfig.CurrentStyle.GetLookAndFeelSkinName();
                LookAndFeel.SetSkinStyle(skinFileName);
                LookAndFeel.UseWindowsXPTheme = false;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "IQOutlookUserControlBase";
            this.ResumeLayout(false);
        }
        #endregion private methods

		#region public methods
		/// <summary>
		/// Assigns control resource data.
		/// </summary>
        public virtual void AssignControlResourceData()
        {
            ResourceAssigner resourceAssigner = new ResourceAssigner(ResourceManager);
            // Strings and images use the same key, e.g. "A.B.ordersPanel" for a control named
            // ordersPanel whose type lives in namespace A.B.
            resourceAssigner.AssignControlResourceData(this, string.Format(@"{0}.{1}", DefaultResourcePraefix, this.Name));

            ResourceAssigner imageResourceAssigner = new ResourceAssigner(ImageResourceManager);
            imageResourceAssigner.AssignControlResourceData(this, string.Format(@"{0}.{1}", DefaultResourcePraefix, this.Name));
        }

        /// <summary>
        /// Gets the registry key for the persistence of control settings.
        /// </summary>
        public Microsoft.Win32.RegistryKey GetRKControls()
        {
            try
            {
                // Opens HKCU\Software for writing and creates or opens the configured subkey
                // beneath it. The returned key is open, and closing it is the caller's job.
                return Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true)
                    .CreateSubKey(Configuration.ControlConfiguration.RegistryPathControlSettings);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

		/// <summary>
		/// Gets the fully qualified name of the current 'IQOutlookControl'.
		/// </summary>
		/// <returns>The namespace of the control type followed by the control name.</returns>
		internal string GetFQN()
		{
			// Same key format as AssignControlResourceData, but it is built on each call without
			// the cache.
			return string.Format(@"{0}.{1}", this.GetType().Namespace, this.Name);
		}
        #endregion public methods
     
		/// <summary>
		/// Initializes some values.
		/// </summary>
		/// <remarks>
		/// This method is used to initialize all members, etc.
		/// </remarks>
		public virtual void TransferDataOnView()
        {
             
        }

        [Conditional("DEBUG")]
        protected virtual void AddMissingResourcesEntriesToResourceFile()
        {
            ResourceAssigner resourceAssigner = new ResourceAssigner(ResourceManager);
            resourceAssigner = new ResourceAssigner(ImageResourceManager);
        }

        protected void SetCursor(Cursor cursor)
        {
            // Unlike Cursor.Current, this sets only this control's own Cursor property, inside
            // IQAppDomain.Invoke.
            IQAppDomain.Invoke(() =>
            {
                base.Cursor = cursor;
            });
        }
    }
}
