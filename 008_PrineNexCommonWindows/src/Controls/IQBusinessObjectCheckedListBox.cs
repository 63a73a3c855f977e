/*
 * Shows every business object of a configured type as a checked list and writes the current
 * selection back into a property of a bound object. SetControlData loads the items through the
 * bound object's data model and labels each one with its DisplayMember property. It then applies
 * the object's lock and only at the end stores the object in _dataSource. Once DataBind is on and
 * a source is stored, each Validated event calls SetBusinessObjectData, which copies SelectedValue
 * or the trimmed Text into the property named by ValueMember. SetControlData therefore has to run
 * before validation can write anything back.
 */
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Data;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Business Object CheckedListBox Control
    /// </summary>
    [ToolboxBitmap( typeof( CheckedListBox ) )]
    public class IQBusinessObjectCheckedListBox
    : IQCheckedListBox, IIQBusinessObjectControl
    {
        /// <summary>
        /// Stays null until SetControlData finishes, and OnValidated writes back only while it
        /// holds an object.
        /// </summary>
        private BusinessObject _dataSource;
        private IContainer components;

        #region Public Properties
        /// <summary>
        /// The business object associated with this control.
        /// </summary>
        [Category("Data"), DefaultValue(null)]
        public BusinessObject DataSource { get { return _dataSource; } }

        /// <summary>
        /// Gets or sets whether the databinding is activated.
        /// </summary>
        [Category("Data"), DefaultValue(false)]
        public bool DataBind { get; set; }

        /// <summary>
        /// Name of the field that will be displayed in the control.
        /// </summary>
        [Category("Data"), Browsable( true )]
        public new string DisplayMember
        {
            set { base.DisplayMember = value; }
            get { return base.DisplayMember; }
        }

        /// <summary>
        /// Name of the field that will be used when setting the dataitem's value.
        /// </summary>
        [Category("Data"), Browsable(true)]
        public new string ValueMember
        {
            set { base.ValueMember = value; }
            get { return base.ValueMember; }
        }

        /// <summary>
        /// BusinessObject Type
        /// </summary>
        [
            Category( "Data" ),
            EditorBrowsable(EditorBrowsableState.Never)
        ]
        public Type BusinessObject { get; set; }

        /// <summary>
        /// Passed to LoadAll as the ordering member when SetControlData loads the list items.
        /// </summary>
        [
            Category( "Data" ),
            EditorBrowsable( EditorBrowsableState.Never )
        ]
        public string OrderByMember { get; set; }
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public IQBusinessObjectCheckedListBox()
        {
            InitializeComponent();
        }
        #endregion
        #region IIQBusinessObjectControl Member
        /// <summary>
        /// Method used to bind the displayed data back to the businessobject.
        /// </summary>
        public void SetBusinessObjectData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            // With no ValueMember the call does nothing, so the control can stay unbound.
            if (!string.IsNullOrEmpty(ValueMember))
            {
                // The property is looked up by name on the runtime type of the bound object, not
                // on the BusinessObject list type.
                var businessObjectProperty = businessObject.GetType().GetProperty(ValueMember);
                if (businessObjectProperty.CanWrite)
                {
                    // Value-type targets go through the string form of SelectedValue. A
                    // Guid-formatted string is stored as a Guid, and any other text is converted
                    // to the property type, or to its underlying type for a Nullable; for example
                    // "42" becomes 42 for an int? property.
                    if (businessObjectProperty.PropertyType.IsValueType)
                    {
                        var stringValue = SelectedValue.ToString();
                        var guid = Guid.Empty;
                        if (Guid.TryParse(stringValue, out guid))
                        {
                            businessObjectProperty.SetValue(businessObject, guid, null);
                        }
                        else
                        {
                            businessObjectProperty.SetValue(businessObject, Convert.ChangeType(stringValue, Nullable.GetUnderlyingType(businessObjectProperty.PropertyType) ?? businessObjectProperty.PropertyType), null);
                        }
                    }
                    else
                    {
                        // Reference-type targets receive the displayed text with surrounding
                        // spaces removed, rather than the selected value.
                        businessObjectProperty.SetValue(businessObject, Text.Trim(), null);
                    }
                }
            }
        }

        /// <summary>
        /// Method used to bind the displayed data with the businessobject.
        /// </summary>
        public void SetControlData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            IQAppDomain.Invoke(delegate
            {
                // Clearing the source first means OnValidated cannot write back while the list is
                // rebuilt; the source is restored at the end of the delegate.
                _dataSource = null;

                // All three settings are needed to reload items; if any one is missing, the
                // existing items are left as they are.
                if (BusinessObject != null && !string.IsNullOrEmpty(ValueMember) && !string.IsNullOrEmpty(DisplayMember))
                {
                    Items.Clear();
                    // Loads every object of the configured type from the bound object's data
                    // model, ordered by OrderByMember.
                    var dataSource = businessObject.DataModel.GetTypeLoader().LoadAll(BusinessObject, OrderByMember, true);
                    foreach (var item in dataSource)
                    {
                        // The label is read by reflection from DisplayMember, and a non-string
                        // property gives a null label because of the as cast.
                        var boDisplayMember = item.GetType().GetProperty( DisplayMember ).GetValue( item, null ) as string;
                        Items.Add(item, boDisplayMember);
                    }
                }

                // Only a locked object leads to Lock; nothing here undoes an earlier lock when the
                // object is unlocked.
                if (businessObject.IsLocked)
                {
                    Lock();
                }

                _dataSource = businessObject;
            });
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Raises the Validated event.
        /// </summary>
        protected override void OnValidated(EventArgs e)
        {
            // The base event runs first. The selection is then written back only when binding is
            // on and SetControlData has completed.
            base.OnValidated(e);
            if (DataBind && DataSource != null)
            {
                SetBusinessObjectData(DataSource);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not on the finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
