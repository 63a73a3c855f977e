/*
 * Shows a date property of a bound business object in a date picker and writes each date change
 * back to it. SetControlData reads the property named by ValueMember, takes Nullable from its
 * ColumnInfoAttribute and chooses the date to display, then stores the object in _dataSource. The
 * DateTimeChanged handler hooked in the constructor calls SetBusinessObjectData once DataBind is
 * on and a source is stored. That method raises dates to the SqlDateTime lower bound, writes them
 * through SetValue and raises BindingComplete. The resource overrides add a localised ErrorMessage
 * to the base resources.
 */
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Business Object DateTime Picker Control
    /// </summary>
    [ToolboxBitmap(typeof(System.Windows.Forms.DateTimePicker))]
    public class IQBusinessObjectDatePicker : IQDatePicker, IIQBusinessObjectControl
    {
        #region Fields

        /// <summary>
        /// Stays null while SetControlData runs, so date changes made during loading are not
        /// written back by the DateTimeChanged handler.
        /// </summary>
        private BusinessObject _dataSource;
        private IContainer components;

        #endregion
        #region Events
        /// <summary>
        /// Raised after each write to a writable property, including writes of null or of
        /// SqlDateTime.MinValue.
        /// </summary>
        public event EventHandler BindingComplete;
        #endregion

        #region Properties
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
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        public Type BusinessObject { get; set; }

        [Category("Data")]
        public string ValueMember { get; set; }

        /// <summary>
        /// Hidden from the designer and the property grid; it only forwards to the base DateTime.
        /// </summary>
        [
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        public new DateTime DateTime
        {
            get { return base.DateTime; }
            set { base.DateTime = value; }
        }

        [Category("Data")]
        public string ErrorMessage { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public IQBusinessObjectDatePicker()
        {
            DateTimeChanged += IQBusinessObjectDatePicker_DateTimeChanged;
        }
        #endregion

        #region IIQBusinessObjectControl Member

        public void SetBusinessObjectData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            if (!string.IsNullOrEmpty(ValueMember))
            {
                var boProperty = businessObject.GetType().GetProperty(ValueMember);
                // When the object is merged, IsPropertyMerged is false for this property and the
                // date is empty, nothing is written, so clearing the picker leaves the property as
                // it is; a picked date is still written.
                if (businessObject.IsMerged && !businessObject.IsPropertyMerged(boProperty) && IsNullDate)
                {
                    return;
                }

                if (boProperty.CanWrite)
                {
                    // An empty date becomes null for a nullable property and SqlDateTime.MinValue
                    // for a non-nullable one, so a writable property always receives a value.
                    if (IsNullDate)
                    {
                        if (boProperty.PropertyType.IsNullable())
                        {
                            SetValue(boProperty, businessObject, null);
                        }
                        else
                        {
                            SetValue(boProperty, businessObject, SqlDateTime.MinValue.Value);
                        }
                    }
                    else
                    {
                        // Dates below SqlDateTime.MinValue are raised to it: DateTime.MinValue,
                        // for example, is stored as SqlDateTime.MinValue, while later dates pass
                        // unchanged.
                        if (DateTime >= SqlDateTime.MinValue.Value)
                        {
                            SetValue(boProperty, businessObject, DateTime);
                        }
                        else
                        {
                            SetValue(boProperty, businessObject, SqlDateTime.MinValue.Value);
                        }
                    }

                    if (BindingComplete != null)
                    {
                        BindingComplete(this, EventArgs.Empty);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Boxes the date, or null, into the property through the two-argument
        /// PropertyInfo.SetValue.
        /// </summary>
        private void SetValue(System.Reflection.PropertyInfo property, BusinessObject businessObject, DateTime? date)
        {
            property.SetValue(businessObject, date);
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
                // Cleared first so that the date set below cannot trigger a write-back before
                // loading ends; it is restored at the end of the delegate.
                _dataSource = null;

                if (!string.IsNullOrEmpty(ValueMember))
                {
                    var boProperty = businessObject.GetType().GetProperty(ValueMember);
                    // Nullable is taken from the column metadata when the property carries it;
                    // otherwise the previous setting is kept.
                    var columnInfo = Attribute.GetCustomAttribute( boProperty, typeof( ColumnInfoAttribute ) ) as ColumnInfoAttribute;
                    if ( columnInfo != null )
                    {
                        Nullable = columnInfo.IsNullable;
                    }

                    // A merged object whose property is not merged is shown as an empty, nullable
                    // date, whatever the column metadata says.
                    if (businessObject.IsMerged && !businessObject.IsPropertyMerged(boProperty))
                    {
                        Nullable = true;
                        DateTime = DateTime.MinValue;
                    }
                    else
                    {
                        var value = boProperty.GetValue(businessObject, null);
                        var dateTime = DateTime.MinValue;
                        // Values that are not a DateTime go through their string form, and null or
                        // unparsable text leaves DateTime.MinValue.
                        if (value is DateTime)
                        {
                            dateTime = (DateTime)value;
                        }
                        else
                        {
                            DateTime.TryParse(value != null ? value.ToString() : string.Empty, out dateTime);
                        }
                        // DateTime.MinValue marks an empty date. It stays empty for a nullable
                        // picker, but a non-nullable one shows DateTime.Now instead; for example,
                        // a null value in a column whose ColumnInfo is not nullable displays the
                        // current time.
                        if (DateTime.MinValue == dateTime)
                        {
                            if (Nullable)
                            {
                                dateTime = DateTime.MinValue;
                            }
                            else
                            {
                                dateTime = DateTime.Now;
                            }
                        }
                        DateTime = dateTime;
                    }
                }

                // Lock is applied only to locked objects; nothing here unlocks the control for an
                // unlocked one.
                if (businessObject.IsLocked)
                {
                    Lock();
                }
                _dataSource = businessObject;
            });
        }

        /// <summary>
        /// Method to Assign the displayed values with internationaliation values. Form internalization.
        /// </summary>
        public override void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            base.AssignResourceData(resourceManager, resourcePraefix);

            // Looks up the prefix plus "_ErrorMessage", and keeps the current message when that
            // key is absent.
            var resErrorMessage = resourcePraefix + "_ErrorMessage";
            if (resourceManager.Contains(resErrorMessage))
            {
                ErrorMessage = resourceManager.GetString(resErrorMessage);
            }
        }

        /// <summary>
        /// Method to retrieve the displayed values inlcuding there internationaliation values. Form internalization.
        /// </summary>
        public override void UpdateResourceData(IQResourceManager resourceManager, System.Resources.IResourceWriter writer, string resourcePraefix)
        {
            base.UpdateResourceData(resourceManager, writer, resourcePraefix);

            // Nothing is written for an empty message. The key includes the control Name: prefix
            // "Orders_" and Name "dtpDue" give "Orders_dtpDue_ErrorMessage", and a key the manager
            // already has is not added again.
            if (string.IsNullOrEmpty(ErrorMessage)) return;

            var resName = resourcePraefix + Name + "_ErrorMessage";
            if (!resourceManager.Contains(resName))
            {
                writer.AddResource(resName, ErrorMessage);
            }
        }

        #region Private Methods
        void IQBusinessObjectDatePicker_DateTimeChanged(object sender, EventArgs e)
        {
            // Each date change writes back at once, with no delay, once DataBind is on and
            // SetControlData has stored a source.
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
