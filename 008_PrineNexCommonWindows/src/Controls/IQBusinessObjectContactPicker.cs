using System;
using System.Windows.Forms;

using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Threading;
using System.ComponentModel;
using System.Reflection;
using PrineNex.Common.Collections.Generics;

namespace PrineNex.Common.Windows.Controls
{
	public class IQBusinessObjectContactPicker : IQContactPicker, IIQBusinessObjectControl
	{
		private BusinessObject _dataSource = null;
		private IContainer components;

		public IQBusinessObjectContactPicker()
			: base()
		{
			InitializeComponent();
			ContactChanged += IQBusinessObjectContactPicker_ContactChanged;
		}

		#region IIQBusinessObjectControl Members

		/// <summary>
		/// Gets the data source.
		/// </summary>
		[
		Category("Data"),
		DefaultValue((string) null)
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
		/// Gets or sets the name of the property of the data source that identifies the contact.
		/// </summary>
        [Category("Data")]
		public string ContactMember { get; set; }

		/// <summary>
		/// Gets or sets the name of the property of the data source that identifies the contact id.
		/// </summary>
        [Category("Data")]
		public string ContactIdMember { get; set; }
		#endregion
		
		/// <summary>
		/// Initializes the quick select contacts.
		/// </summary>
		protected override void UpdateQuickSelectContacts()
		{                
            // Quick select contacts come from the root business object's GetContacts method if it
            // has one, found by reflection, not from a shared interface.
            if (DataSource != null)
            {
                var root = DataSource.FindRootParent();
                if (root != null)
                {
                    var getContactsMethod = root.GetType().GetMethod("GetContacts");
                    if (getContactsMethod != null)
                    {
                        // Only an ObserverList<IOutlookContact> result is used; any other return
                        // type is ignored silently.
                        ObserverList<IOutlookContact> contactList = getContactsMethod.Invoke(root, null) as ObserverList<IOutlookContact>;
                        if (contactList != null)
                        {
                            foreach (IOutlookContact contact in contactList)
                            {
                                // The Contains check stops duplicates when this runs repeatedly on
                                // the same root.
                                if (!QuickAccessContacts.Contains(contact))
                                {
                                    QuickAccessContacts.Add(contact);
                                }
                            }
                        }
                    }
                }
            }
			// Runs last so the base logic sees the contacts added above.
			base.UpdateQuickSelectContacts();
		}

		public void SetBusinessObjectData(BusinessObject businessObject)
		{
			if (businessObject == null)
			{
				throw new ArgumentNullException("businessObject");
			}
			else if (String.IsNullOrEmpty(ContactMember))
			{
				return;
			}

			// GetProperty returns null for an unknown member name, so ContactMember must name a
			// public property of the object's type.
			PropertyInfo contactMemberPI = businessObject.GetType().GetProperty(ContactMember);

			// check if object is merged with another object and was not updated with the properties of this object
			if (businessObject.IsMerged && !businessObject.IsPropertyMerged(contactMemberPI) && Contacts.Count == 0)
			{
				return; // let's not update with this object's property value
			}

			// Can also replace Contacts[0] with the converted business object, so it changes the
			// picker's own list as well as returning a value.
			BusinessObject firstContact = ResolveFirstContact(contactMemberPI);
			// change the object by writing the property values
			if (firstContact != null)
			{				
				if (contactMemberPI.CanWrite)
				{
					contactMemberPI.SetValue(businessObject, firstContact, null);
				}
				// also update the id member if specified
				if (!String.IsNullOrEmpty(ContactIdMember))
				{
					// Reuses the variable for the id property; ContactIdMember must name a
					// property that accepts the contact's PrimaryKeyValue.
					contactMemberPI = businessObject.GetType().GetProperty(ContactIdMember);
					if (contactMemberPI.CanWrite)
					{
						contactMemberPI.SetValue(businessObject, firstContact.PrimaryKeyValue, null);
					}
				}
			}
		}

		private BusinessObject ResolveFirstContact(PropertyInfo contactMember)
		{
			BusinessObject firstContactBO = null;

			if (FirstContact != null)
			{
				// The contact member's type must provide a public static
				// GetContactByOutlookContact(IOutlookContact); without it the result is null and
				// nothing is written.
				MethodInfo determinateMethod = contactMember.PropertyType.GetMethod("GetContactByOutlookContact", new Type[] { typeof(IOutlookContact) });
                if (determinateMethod != null)
				{
                    //if FirstContact is an OutlookContact, attempt to convert it to a business object
					if (FirstContact is OutlookContact)
					{
						firstContactBO = determinateMethod.Invoke(null, new object[] { FirstContact }) as BusinessObject;
						Contacts[0] = firstContactBO as IOutlookContact;
					}
                    //Typecast the FirstContact as a BusinessObject, eg. in cases where it is a User/Person
                    else
                    {
                        firstContactBO = FirstContact as BusinessObject;
                    }
				}
			}
			return firstContactBO;
		}

		public void SetControlData(BusinessObject businessObject)
		{
			if (businessObject == null)
			{
				throw new ArgumentNullException("businessObject");
			}

			// _dataSource is cleared for the duration of the update so that ContactChanged, raised
			// while FirstContact is set, does not write back into the business object.
			IQAppDomain.Invoke(delegate
			{
				_dataSource = null;
				if (!String.IsNullOrEmpty(ContactMember))
				{
					PropertyInfo contactMemberPI = businessObject.GetType().GetProperty(ContactMember);
					if (contactMemberPI.CanRead)
					{
						object contact = contactMemberPI.GetValue(businessObject, null);
						FirstContact = contact as IOutlookContact;
					}
					// ContactIdMember is optional; when set, the merge test uses the id property,
					// not the contact property.
					contactMemberPI = String.IsNullOrEmpty(ContactIdMember) ? null : businessObject.GetType().GetProperty(ContactIdMember);
					if (!String.IsNullOrEmpty(ContactIdMember) && businessObject.IsMerged && !businessObject.IsPropertyMerged(contactMemberPI))
					{
						Contacts.Clear();
						Update();
					}
				}

				if (businessObject.IsLocked)
				{
					Lock();
				}

				// Set last so that data binding resumes only after the control reflects the
				// object.
				_dataSource = businessObject;
			});
		}

		void IQBusinessObjectContactPicker_ContactChanged(IOutlookContact contact)
		{
			// Writes back only when binding is on and SetControlData has completed.
			if (DataBind && DataSource != null)
			{
				SetBusinessObjectData(DataSource);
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

		private void InitializeComponent()
		{
			components = new Container();
		}
	}
}
