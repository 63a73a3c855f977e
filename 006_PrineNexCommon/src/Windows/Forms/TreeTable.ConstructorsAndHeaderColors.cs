using System;
using System.ComponentModel;
using System.Drawing;

namespace PrineNex.Common.Windows.Forms
{
	public partial class TreeTable
	{
		/// <summary>
		/// Initializes a new instance of the TreeTable class, validating the licence of its type
		/// when asked to.
		/// </summary>
		/// <param name="validateLicense">Whether the licence of the table type is validated.</param>
		public TreeTable(bool validateLicense) : this()
		{
			if (validateLicense)
				ValidateLicense(GetType(), this);
		}

		/// <summary>
		/// Validates the licence of a type through its licence provider.
		/// </summary>
		/// <param name="type">The licensed type.</param>
		/// <param name="instance">The instance being created.</param>
		/// <exception cref="LicenseException">The provider grants no valid licence.</exception>
		public void ValidateLicense(Type type, object instance)
		{
			License license = LicenseManager.Validate(type, instance);
			if (license != null)
				license.Dispose();
		}

		/// <summary>
		/// Gets or sets the background color of the column headers.
		/// </summary>
		[Description("The background color of the column headers.")]
		[Category("Colors")]
		[DefaultValue(typeof(Color), "White")]
		public Color HeaderBackColor
		{
			get { return HeaderControl.GridControl.BackColor; }
			set
			{
				if (HeaderControl.GridControl.BackColor != value)
				{
					HeaderControl.GridControl.BackColor = value;
					OnHeaderBackColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Is fired when the HeaderBackColor changes.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the HeaderBackColor property is changed on the control.")]
		public event EventHandler HeaderBackColorChanged
		{
			add { Events.AddHandler(EventHeaderBackColorChanged, value); }
			remove { Events.RemoveHandler(EventHeaderBackColorChanged, value); }
		}

		/// <summary>
		/// Raises the HeaderBackColorChanged event.
		/// </summary>
		protected virtual void OnHeaderBackColorChanged(EventArgs e)
		{
			FireEvent(EventHeaderBackColorChanged, e);
		}

		/// <summary>
		/// Gets or sets the text color of the column headers; by default the foreground color of
		/// the table.
		/// </summary>
		[Description("The text color of the column headers.")]
		[Category("Colors")]
		public Color HeaderForeColor
		{
			get { return HeaderControl.GridControl.ForeColor; }
			set
			{
				if (HeaderControl.GridControl.ForeColor != value)
				{
					HeaderControl.GridControl.ForeColor = value;
					OnHeaderForeColorChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeHeaderForeColor()
		{
			return HeaderForeColor != ForeColor;
		}

		/// <summary>
		/// Is fired when the HeaderForeColor changes.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the HeaderForeColor property is changed on the control.")]
		public event EventHandler HeaderForeColorChanged
		{
			add { Events.AddHandler(EventHeaderForeColorChanged, value); }
			remove { Events.RemoveHandler(EventHeaderForeColorChanged, value); }
		}

		/// <summary>
		/// Raises the HeaderForeColorChanged event.
		/// </summary>
		protected virtual void OnHeaderForeColorChanged(EventArgs e)
		{
			FireEvent(EventHeaderForeColorChanged, e);
		}
	}
}
