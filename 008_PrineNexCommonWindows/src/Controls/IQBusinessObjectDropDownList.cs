/*
 * Lists every business object of a configured type in a drop-down and keeps the selection in step
 * with a property of a bound object. SetControlData loads the list through the bound object's data
 * model, assigns it as the base data source and selects the stored value. Only after that does it
 * store the object in _dataSource. The SelectedIndexChanged handler hooked in the constructor then
 * calls SetBusinessObjectData whenever DataBind is on, converting SelectedValue to the property
 * type, writing it and raising BindingComplete. SelectByPrimaryId selects a listed object by key,
 * which can in turn trigger that write-back.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using PrineNex.Common.Data.BusinessObjects;
using System.Drawing;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Business Object DropDown Control
    /// </summary>
    [ToolboxBitmap( typeof( IQDropDownList ) )]
    public class IQBusinessObjectDropDownList
    : IQDropDownList, IIQBusinessObjectControl
    {
        #region Events
        /// <summary>
        /// Raised after every write-back attempt on a writable property, even when a null or empty
        /// SelectedValue wrote nothing.
        /// </summary>
        public event EventHandler BindingComplete;
        #endregion

        #region Fields

        /// <summary>
        /// Stays null while SetControlData runs, so selection changes made during loading are not
        /// written back.
        /// </summary>
        private BusinessObject _dataSource;
        private IContainer components;
        #endregion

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
        /// BusinessObject Type
        /// </summary>
        [
        Category("Data"),
        DefaultValue( null ),
        DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
        ]
        public Type BusinessObject { get; set; }

        /// <summary>
        /// Name of the field that will be displayed in the control.
        /// </summary>
        [Category("Data"), DefaultValue(null)]
        public new string DisplayMember
        {
            set { base.DisplayMember = value; }
            get { return base.DisplayMember; }
        }

        /// <summary>
        /// Name of the field that will be used when setting the dataitem's value.
        /// </summary>
        [Category("Data"), DefaultValue(null)]
        public new string ValueMember
        {
            set { base.ValueMember = value; }
            get { return base.ValueMember; }
        }

        /// <summary>
        /// Passed to LoadAll as the ordering member when the list is loaded.
        /// </summary>
        [Category("Data"), DefaultValue(null)]
        public string OrderByMember { get; set; }

        /// <summary>
        /// Hidden from the property grid; it only forwards to the base item collection.
        /// </summary>
        [Browsable(false)]
        public new ComboBoxItemCollection Items
        {
            get { return base.Items; }
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public IQBusinessObjectDropDownList()
        {
            InitializeComponent();
            // The write-back handler is attached once here, so it also fires for selections made
            // by SetControlData and SelectByPrimaryId, but it only writes once _dataSource is set.
            base.SelectedIndexChanged += IQBusinessObjectDropDownList_SelectedIndexChanged;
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

            if (!string.IsNullOrEmpty(ValueMember))
            {
                var businessObjectProperty = businessObject.GetType().GetProperty(ValueMember);
                // For a merged object whose property is not merged, an empty selection leaves the
                // property untouched.
                if (businessObject.IsMerged && !businessObject.IsPropertyMerged(businessObjectProperty))
                {
                    if (SelectedIndex == -1)
                    {
                        return;
                    }

                    // Checks the generic type name to spot a Nullable<Guid> property, which gets
                    // Guid.Empty before the selected value is written.
                    if (businessObjectProperty.PropertyType.Name.Equals("Nullable`1") && Nullable.GetUnderlyingType(businessObjectProperty.PropertyType) == typeof(Guid))
                    {
                        businessObjectProperty.SetValue(businessObject, Guid.Empty, null);
                    }
                }

                // Value-type targets use the string form of SelectedValue, and a null or empty
                // value writes nothing. A Guid-formatted string is stored as a Guid. Other text
                // goes through Convert.ChangeType to the property type or its Nullable underlying
                // type; for example "7" becomes 7 for an int? property.
                if (businessObjectProperty.CanWrite)
                {
                    if (businessObjectProperty.PropertyType.IsValueType)
                    {
                        if (SelectedValue != null)
                        {
                            var stringValue = SelectedValue.ToString();
                            if (!string.IsNullOrEmpty(stringValue))
                            {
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
                        }
                    }
                    else
                    {
                        // Reference-type targets get the trimmed display text, not the selected
                        // value.
                        businessObjectProperty.SetValue(businessObject, Text.Trim(), null);
                    }

                    if (BindingComplete != null)
                    {
                        BindingComplete(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Method used to bind the displayed data with the businessobject.
        /// </summary>
        public void SetControlData(BusinessObject businessObject)
        {
            if ( businessObject == null )
            {
                throw new ArgumentNullException( "businessObject" );
            }

            IQAppDomain.Invoke(delegate
            {
                // Cleared so that selections made while loading are not written back; it is
                // restored at the end of the delegate.
                _dataSource = null;

                if (BusinessObject != null && !string.IsNullOrEmpty(ValueMember) && !string.IsNullOrEmpty(DisplayMember))
                {
                    // Loads every object of the configured type and binds the list before any
                    // value is selected, so SelectedValue is matched against the new list.
                    var dataSource = businessObject.DataModel.GetTypeLoader().LoadAll(BusinessObject, OrderByMember, true);
                    base.DataSource = dataSource;

                    var businessObjectProperty = businessObject.GetType().GetProperty(ValueMember);
                    // A merged object whose property is not merged is shown with no selection.
                    if (businessObject.IsMerged && !businessObject.IsPropertyMerged(businessObjectProperty))
                    {
                        SelectedValue = null;
                        SelectedIndex = -1;
                    }
                    else if (businessObjectProperty != null)
                    {
                        var val = businessObjectProperty.GetValue(businessObject, null);
                        // A null property value leaves whatever selection the new data source
                        // produced.
                        if (val != null)
                        {
                            SelectedValue = val;
                        }
                    }
                }

                // Lock is applied only to locked objects; an unlocked object does not unlock the
                // control here.
                if (businessObject.IsLocked)
                {
                    Lock();
                }
                _dataSource = businessObject;
            });
        }
        #endregion

        /// <summary>
        /// Method to select a one item in list by its primary id. used to update details
        /// </summary>
        public void SelectByPrimaryId(Guid g)
        {
            // Scans the items in order and selects the first business object whose PrimaryKeyValue
            // equals g. Items that are not business objects are skipped, and if nothing matches
            // the selection is unchanged.
            foreach (var item in Items)
            {
                var bo = item as BusinessObject;
                if (bo != null)
                {
                    if (bo.PrimaryKeyValue == g)
                    {
                        SelectedItem = bo;
                        return;
                    }
                }
            }
        }
        #region Private Methods

        private void IQBusinessObjectDropDownList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Writes back immediately on each index change, including a change to -1.
            if (DataBind && DataSource != null)
            {
                SetBusinessObjectData(DataSource);
            }
        }
        #endregion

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
