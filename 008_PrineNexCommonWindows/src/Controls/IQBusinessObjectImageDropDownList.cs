using System;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Threading;
using System.ComponentModel;
using System.Reflection;

namespace PrineNex.Common.Windows.Controls
{
	public class IQBusinessObjectImageDropDownList : IQImageDropDownList, IIQBusinessObjectControl
	{
		private BusinessObject _dataSource = null;
		private IContainer components;

        public IQBusinessObjectImageDropDownList()
            : base()
		{
			InitializeComponent();
            this.SelectedIndexChanged += IQBusinessObjectImageDropDownList_SelectedIndexChanged;
        }

        void IQBusinessObjectImageDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With ValidateAfterChange on, each selection change validates right away, which in
            // turn reaches OnValidated and writes back when DataBind is set.
            if (ValidateAfterChange)
            {
                base.DoValidate();
            }
        }

		#region IIQBusinessObjectControl Members

		/// <summary>
		/// Occurs when the control has bound the data successfully.
		/// </summary>
		public event EventHandler DataBound;

		/// <summary>
		/// Gets the data source.
		/// </summary>
		[
		Category("Data"),
		DefaultValue((string)null)
		]
		public BusinessObject DataSource
		{
			get { return _dataSource; }
		}

        /// <summary>
        /// Gets or sets the whether changes to the control's result should change the data source.
        /// </summary>
        [
        Category("Data"),
        DefaultValue(false)
        ]
        public bool DataBind
        {
            get;
            set;
        }

		/// <summary>
		/// Gets or sets the name of the property of the data source that identifies the selection.
		/// </summary>
		[Category("Data")]
		public string ValueMember { get; set; }

		#endregion
		
		public void SetBusinessObjectData(BusinessObject businessObject)
		{
			if (businessObject == null)
			{
				throw new ArgumentNullException("businessObject");
			}
			// Always false when checked below, so DataBound fires on every call, including when no
			// ValueMember is set.
			bool boundInvoked = false;
			// update member
			if (!String.IsNullOrEmpty(ValueMember))
			{
				PropertyInfo selectionPI = businessObject.GetType().GetProperty(ValueMember);
				// check if object is merged with another object and was not updated with the properties of this object
				if (businessObject.IsMerged && !businessObject.IsPropertyMerged(selectionPI) && SelectedIndex == -1)
				{
					return; // let's not update with this object's property value
				}
				
				if (selectionPI.CanWrite)
				{
					// The index is stored, not the item, so the property must accept an int.
					selectionPI.SetValue(businessObject, SelectedIndex, null);
				}
			}
            
            if (DataBound != null && !boundInvoked)
            {
                DataBound(this, EventArgs.Empty);
                boundInvoked = true;
            }
		}

		public void SetControlData(BusinessObject businessObject)
		{
			if (businessObject == null)
			{
				throw new ArgumentNullException("businessObject");
			}

			IQAppDomain.Invoke(delegate
			{
				// Cleared while SelectedIndex is set, so the change-triggered validation does not
				// write back into the object being loaded.
				_dataSource = null;
				
				// update member
				if (!String.IsNullOrEmpty(ValueMember))
				{
					PropertyInfo selectionPI = businessObject.GetType().GetProperty(ValueMember);

					// check if object is merged with another object and was not updated with the properties of this object
					if (businessObject.IsMerged && !businessObject.IsPropertyMerged(selectionPI))
					{
						SelectedIndex = -1; // let's not update with this object's property value
					}
					else if (selectionPI.CanRead)
					{
						object selection = selectionPI.GetValue(businessObject, null);
						if(selection is int)
						{
							SelectedIndex = (int) selection;
						}
						else
						{
							// Any non-int value, null included, selects the first item.
							SelectedIndex = 0;
						}
					}
				}
				
				if (businessObject.IsLocked)
				{
					Lock();
				}

				// Set last so that OnValidated writes back only after loading has finished.
				_dataSource = businessObject;
			});
		}

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            if (DataBind && DataSource != null)
            {
                SetBusinessObjectData(DataSource);
            }
        }

        public bool ValidateAfterChange
        {
            get;
            set;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}
	}
}
