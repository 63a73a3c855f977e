/*
 * Date picker that binds its date to one DateTime property of a business object through
 * reflection; ValueMember names that property. SetControlData reads the property inside
 * IQAppDomain.Invoke and takes the Nullable setting from the property's ColumnInfo attribute. Only
 * after that does it store the object as DataSource. Once a source is stored and DataBind is on,
 * each edit outside read-only mode runs SetBusinessObjectData. That method clamps dates to the
 * SqlDateTime minimum and raises BindingComplete. The IResource overrides load and save an
 * ErrorMessage text under keys built from a resource prefix.
 */
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Data.SqlTypes;

namespace PrineNex.Common.Windows.Controls
{
	using PrineNex.Common.Windows.Outlook;

	[ToolboxBitmap(typeof(DateTimePicker))]
	public class IQBusinessObjectDateTimePicker : IQDateTimePicker, IResource, IIQBusinessObjectControl
	{
		#region Events

		/// <summary>
		/// Raised after SetBusinessObjectData has written to a writable property; it is not raised
		/// when ValueMember is empty, the property is read-only, or an unmerged null date is
		/// skipped.
		/// </summary>
		public event EventHandler BindingComplete;

		#endregion

		#region IIQBusinessObjectControl Methods

		[Category("Data"), DefaultValue(null)]
		public BusinessObject DataSource => _dataSource;

		[Category("Data"), DefaultValue(false)]
		public bool DataBind { get; set; }

		[Category("Data"), EditorBrowsable(EditorBrowsableState.Never)]
		public Type BusinessObject { get; set; }

		[Category("Data")]
		public string ValueMember { get; set; }

		#endregion

		#region Properties

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new DateTime DateTime
		{
			get { return base.DateTime; }
			set { base.DateTime = value; }
		}

		[Category("Data")]
		public string ErrorMessage { get; set; }

		#endregion

		#region Constructor

		public IQBusinessObjectDateTimePicker()
		{
		}
		#endregion

		#region Public Methods

		public void SetBusinessObjectData(BusinessObject businessObject)
		{
			if (businessObject == null)
			{
				throw new ArgumentNullException("businessObject");
			}

			if (!string.IsNullOrEmpty(ValueMember))
			{
				PropertyInfo property = businessObject.GetType().GetProperty(ValueMember);

				// If the property is merged and date is 'null' we are done
				// (a null date within a merged businessobjects means the property is not merged (selected with diffent date values)
				if (businessObject.IsMerged && !businessObject.IsPropertyMerged(property) && IsNullDate)
				{
					return;
				}

				if (property.CanWrite)
				{
					if (property.CanWrite)
					{
						// A null date is written as null only for a nullable property type; a
						// non-nullable property gets SqlDateTime.MinValue.Value instead.
						if (IsNullDate)
						{
							if (property.PropertyType.IsNullable())
							{
								SetValue(property, businessObject, null);
							}
							else
							{
								SetValue(property, businessObject, SqlDateTime.MinValue.Value);
							}
						}
						else
						{
							// A date earlier than the SqlDateTime minimum, such as
							// DateTime.MinValue, is raised to that minimum, so the stored value
							// always fits a SQL datetime.
							if (DateTime >= SqlDateTime.MinValue.Value)
							{
								SetValue(property, businessObject, DateTime);
							}
							else
							{
								SetValue(property, businessObject, SqlDateTime.MinValue.Value);
							}
						}
					}

					if (BindingComplete != null)
					{
						BindingComplete(this, EventArgs.Empty);
					}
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
				_dataSource = null;

				if (!string.IsNullOrEmpty(ValueMember))
				{
					PropertyInfo property = businessObject.GetType().GetProperty(ValueMember);

					// Set nullable to get the default value of the ColumnInfo attribute
					Attribute attribute = Attribute.GetCustomAttribute(property, typeof(ColumnInfoAttribute));
					// Without a ColumnInfo attribute, the picker keeps whatever Nullable setting
					// it already had.
					if (attribute is ColumnInfoAttribute)
					{
						Nullable = (attribute as ColumnInfoAttribute).IsNullable;
					}

					// Handel merged objects
					if (businessObject.IsMerged && !businessObject.IsPropertyMerged(property))
					{
						// A property that is not merged shows as a nullable picker at
						// DateTime.MinValue. SetBusinessObjectData then skips writing as long as
						// the date stays null.
						Nullable = true;
						DateTime = System.DateTime.MinValue;
					}
					else
					{
						object propertyValue = property.GetValue(businessObject, null);
						// The value is turned into text and parsed back; a null property or text
						// that does not parse leaves dateValue at its default of zero ticks.
						var value = string.Empty;
						if (propertyValue != null)
						{
							value = property.GetValue(businessObject, null).ToString();
						}

						DateTime dateValue = new DateTime();
						DateTime.TryParse(value, out dateValue);

						// Zero ticks also covers a stored DateTime.MinValue. A nullable picker
						// keeps MinValue, while a non-nullable one shows the current time instead.
						if (dateValue.Ticks == 0)
						{
							if (Nullable)
							{
								dateValue = System.DateTime.MinValue;
							}
							else
							{
								dateValue = System.DateTime.Now;
							}
						}
						DateTime = dateValue;
					}
				}

				if (businessObject.IsLocked)
				{
					Lock();
				}

				_dataSource = businessObject;
			});
		}
		#endregion

		#region IResource Methods

		public override void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
		{
			// The key is the prefix followed by _ErrorMessage; when the key is missing,
			// ErrorMessage is left unchanged.
			string errorOID = resourcePraefix + "_ErrorMessage";
			if (resourceManager.Contains(errorOID))
			{
				ErrorMessage = resourceManager.GetString(errorOID);
			}
		}

		public override void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
		{
			// No error message to write
			if (string.IsNullOrEmpty(ErrorMessage))
			{
				return;
			}

			// This key puts the control Name between the prefix and the suffix, and a key that
			// already exists is not written again.
			string errorOID = resourcePraefix + this.Name + "_ErrorMessage";
			if (!resourceManager.Contains(errorOID))
			{
				writer.AddResource(errorOID, ErrorMessage);
			}
		}
		#endregion

		#region Overrides

		protected override void OnEditValueChanged()
		{
			base.OnEditValueChanged();

			// A read-only picker never writes back; otherwise the write-back needs both DataBind
			// and a source stored by SetControlData.
			if (ReadOnly)
			{
				return;
			}

			// DataBind 
			if (DataBind)
			{
				if (this.DataSource != null)
				{
					SetBusinessObjectData(DataSource);
				}
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// The date reaches PropertyInfo.SetValue boxed from DateTime?, so null arrives as null and
		/// a value arrives as a boxed DateTime.
		/// </summary>
		private void SetValue(PropertyInfo property, BusinessObject businessObject, DateTime? date)
		{
			property.SetValue(businessObject, date);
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
