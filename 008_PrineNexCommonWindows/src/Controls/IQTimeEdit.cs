/*
 * Time editor whose edit mask follows the current culture's short time pattern once the control
 * has loaded. It can be switched to read-only with the style's lock colour, and it finds its
 * IQView's CurrentView lazily through the owning form.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using PrineNex.Common.Data;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
	[ToolboxBitmap(typeof(IQTimeEdit))]
	public class IQTimeEdit : TimeEdit, IIQControl
	{
		#region Properties

		[DefaultValue("HourMin")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string CustomFormat
		{
			get { return Format; }
			set { Format = value; }
		}

		/// <summary>
		/// CustomFormat is a hidden alias for this same stored string.
		/// </summary>
		[DefaultValue("HourMin")]
		public string Format
		{
			get => this._format;
			set => this._format = value;
		}

		private string _format = "HourMin";

		[Bindable(false)]
		[Browsable(false)]
		public IQView CurrentView
		{
			get
			{
				if (this._currentView == null)
				{
					// While the control is not on an IQView form, this returns null and tries
					// again on the next access; once found, the view is kept until Dispose.
					if (this.FindForm() is IQView form)
					{
						this._currentView = form.CurrentView;
					}
				}
				return this._currentView;
			}
		}
		#endregion

		#region Constructor
		public IQTimeEdit()
		{
			InitializeComponent();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

			// The pattern comes from the culture current at load time; a culture whose pattern is
			// HH:mm, for example, gives a 24-hour hours-and-minutes mask.
			this.Properties.Mask.EditMask = DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
			this.Properties.Mask.UseMaskAsDisplayFormat = true;
		}
		#endregion

		#region Public Methods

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

		#region Components Designer generated code

		protected override void Dispose(bool disposing)
		{
			// Exceptions thrown while disposing are swallowed, so the cached view reference below
			// is still released.
			try
			{
				if (disposing && (components != null))
				{
					this.components.Dispose();
				}
				base.Dispose(disposing);
			}
			catch
			{ }
			this._currentView = null;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		private IQView _currentView;
		private System.ComponentModel.IContainer components;
	}
}
