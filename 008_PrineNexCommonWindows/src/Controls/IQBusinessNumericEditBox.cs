/*
 * Numeric edit box that copies its value to and from one property of a business object through
 * reflection; ValueMember names that property. SetControlData fills the box inside a delegate
 * passed to IQAppDomain.Invoke, and only at the end of that delegate stores the object as
 * DataSource. After that, when DataBind is on, each validation writes the edited number back
 * through SetBusinessObjectData. A merged object whose property is not merged shows as the null
 * state, and so does a null property value. A box in the null state writes nothing back.
 */
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Threading;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
	using PrineNex.Common.Windows.Outlook;

	[ToolboxBitmap(typeof(IQNumericEditBox))]
	public class IQBusinessNumericEditBox : IQNumericEditBox, IIQBusinessObjectControl
	{
		#region IIQBusinessObjectControl Methods

		[Category("Data"), DefaultValue(null)]
		public BusinessObject DataSource => _dataSource;

		[Category("Data"), DefaultValue(false)]
		public bool DataBind { get; set; }

		[Category("Data")]
		public string ValueMember { get; set; }

		#endregion

		#region Constructor

		public IQBusinessNumericEditBox()
		{
			InitializeComponent();
		}
		#endregion

		#region Public Methods

		public void SetBusinessObjectData(BusinessObject businessObject)
		{
			if (businessObject == null)
			{
				throw new ArgumentNullException("businessObject");
			}

			// The null state leaves the bound property as it is, rather than writing zero or null
			// into it.
			if (IsNullValue)
			{
				return;
			}

			if (!string.IsNullOrEmpty(ValueMember))
			{
				PropertyInfo property = businessObject.GetType().GetProperty(ValueMember);
				if (property.CanWrite)
				{
					// Convert.ChangeType cannot target Nullable<T>, so the underlying type is
					// used. For an int? property and a Value of 3.0, the call yields the int 3,
					// which SetValue then stores into the nullable property.
					Object propValue = Convert.ChangeType(Value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
					property.SetValue(businessObject, propValue, null);
				}
			}
		}

		public void SetControlData(BusinessObject businessObject)
		{
			if (businessObject == null)
			{
				throw new ArgumentNullException("businessObject");
			}

			IQAppDomain.Invoke(() =>
			{
				// DataSource stays null while the box is being refilled, so a write-back through
				// OnValidated finds no source until the fill is complete.
				_dataSource = null;

				if (!string.IsNullOrEmpty(ValueMember))
				{
					PropertyInfo property = businessObject.GetType().GetProperty(ValueMember);
					// A merged object with this property not merged has no single value to show,
					// so the box shows the null state.
					if (businessObject.IsMerged && !businessObject.IsPropertyMerged(property))
					{
						IsNullValue = true;
					}
					else
					{
						object value = property.GetValue(businessObject, null);
						if (value == null)
						{
							IsNullValue = true;
						}
						else
						{
							// Any value that Convert can turn into a double is accepted; for
							// example, an int 7 becomes 7.0.
							Value = (double)Convert.ChangeType(value, typeof(double));
						}
					}
				}

				// A locked business object locks the control, and this method never unlocks it.
				if (businessObject.IsLocked)
				{
					Lock();
				}

				_dataSource = businessObject;
			});
		}
		#endregion

		#region Overrides

		protected override void OnValidated(EventArgs e)
		{
			base.OnValidated(e);

			// DataBind 
			if (DataBind)
			{
				// Write-back runs only after SetControlData has stored an object.
				if (this.DataSource != null)
				{
					SetBusinessObjectData(DataSource);
				}
			}
		}
		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		private BusinessObject _dataSource;
		private System.ComponentModel.IContainer components;
	}
}
