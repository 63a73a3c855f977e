/*
 * Edits a property of a bound business object as text and writes edits back after a short delay.
 * SetControlData reads the property named by TextMember and takes MaxLength and the nullable flag
 * from its ColumnInfoAttribute. It shows the value as trimmed text, then stores the object in
 * _dataSource. OnTextChanged hands SetBusinessObjectData to an ActionDelayer with a 300 ms delay,
 * but only while no error is shown for the control; SetControlData calls Execute on that delayer
 * before rebinding. OnValidated sets or removes the required-field error through CurrentView, and
 * the resource methods load and save ErrorMessage.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using System.Drawing;
using System.Linq;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Business Object TextBox Control
    /// </summary>
    [ToolboxBitmap( typeof( IQTextBox ) )]
    public class IQBusinessObjectTextBox
    : IQTextBox, IResource, IIQBusinessObjectControl
    {
        #region Events
        public event EventHandler BindingComplete;
        #endregion
        #region Fields

        /// <summary>
        /// Stays null while SetControlData runs, so the text it sets is not scheduled for
        /// write-back.
        /// </summary>
        private BusinessObject _dataSource;
        /// <summary>
        /// Starts true and turns false only for a non-merged object whose column is not nullable;
        /// it drives the blank-text check in OnValidated.
        /// </summary>
        private bool _nullable = true;
        /// <summary>
        /// Shared by OnTextChanged, which schedules write-backs on it, and SetControlData, which
        /// calls Execute on it before rebinding.
        /// </summary>
        private ActionDelayer _delayedCaller;
        private IContainer components;
        #endregion
        #region Public Properties
        /// <summary>
        /// The business object associated with this control.
        /// </summary>
        [Category("Data"), DefaultValue(null)]
        public BusinessObject DataSource { get { return _dataSource; } }

        /// <summary>
        /// Gets wheter the property is nullable..
        /// </summary>
        [Category("Data"), DefaultValue(true)]
        public bool Nullable { get { return _nullable; } }

        /// <summary>
        /// Gets or sets whether the databinding is activated.
        /// </summary>
        [Category("Data"), DefaultValue(false)]
        public bool DataBind { get; set; }

        /// <summary>
        /// Name of the field that is displayed in the control.
        /// </summary>
        [Category("Data"), DefaultValue(null)]
        public string TextMember { get; set; }

        /// <summary>
        /// Hidden from the designer; in bound use SetControlData fills it from the property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), DefaultValue(null)]
        [Browsable( false )]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        [Category("Data"), DefaultValue(null)]
        public string ErrorMessage { get; set; }

        #endregion
        /// <summary>
        /// Creates the delayer on first access and returns the same instance on every later access.
        /// </summary>
        protected ActionDelayer DelayedCaller
        {
            get
            {
                if (_delayedCaller == null)
                {
                    _delayedCaller = new ActionDelayer();
                }
                return _delayedCaller;
            }
        }

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public IQBusinessObjectTextBox()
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

            if (!string.IsNullOrEmpty(TextMember))
            {
                var businessObjectProperty = businessObject.GetType().GetProperty(TextMember);
                // For a merged object whose property is not merged, empty text writes nothing, so
                // leaving the box blank keeps the property as it is.
                if (businessObject.IsMerged && !businessObject.IsPropertyMerged(businessObjectProperty) && string.IsNullOrEmpty(Text))
                {
                    return;
                }

                if (businessObjectProperty.CanWrite)
                {
                    if (businessObjectProperty.PropertyType.IsValueType)
                    {
                        // Blank or whitespace-only text stores null in a value-type property.
                        if (string.Empty.Equals(Text.Trim()))
                        {
                            businessObjectProperty.SetValue(businessObject, null, null);
                        }
                        else
                        {
                            //get the null type
                            var outPutType = businessObjectProperty.PropertyType;
                            // Nullable properties are converted to their underlying type: text "
                            // 12 " is trimmed to "12" and stored as 12 in an int? property. Text
                            // that does not parse makes Convert.ChangeType throw.
                            if (businessObjectProperty.PropertyType.Name.Equals("Nullable`1"))//is a type of nullable
                            {
                                outPutType = System.Nullable.GetUnderlyingType(businessObjectProperty.PropertyType);
                            }
                            businessObjectProperty.SetValue(businessObject, Convert.ChangeType(Text.Trim(), outPutType), null);
                        }
                    }
                    else
                    {
                        // Reference-type properties receive the trimmed text.
                        businessObjectProperty.SetValue(businessObject, Text.Trim(), null);
                    }

                    // Raised after every write to a writable property, null included.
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

            // Drops any existing Windows Forms data bindings before the control is filled by hand
            // below.
            DataBindings.Clear();

            DelayedCaller.Execute(); //Ensure the delayed exceutioner is done!
            IQAppDomain.Invoke(delegate
            {
                // Cleared so that the Text assignment below does not schedule a write-back; it is
                // restored at the end of the delegate.
                _dataSource = null;

                if (!string.IsNullOrEmpty(TextMember))
                {
                    var businessObjectProperty = businessObject.GetType().GetProperty(TextMember);
                    var columnInfo = Attribute.GetCustomAttribute(businessObjectProperty, typeof(ColumnInfoAttribute)) as ColumnInfoAttribute;
                    if (columnInfo != null)
                    {
                        // The column size becomes the input length limit.
                        MaxLength = columnInfo.Size;
                        if (!businessObject.IsMerged && !columnInfo.IsNullable)
                        {
                            _nullable = false;
                        }
                    }

                    // The property value is shown as text; null shows as empty text.
                    var val = businessObjectProperty.GetValue(businessObject, null);
                    Text = val != null ? val.ToString().Trim() : string.Empty;
                }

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
            // Only a non-nullable field is checked. Empty or blank text shows ErrorMessage when
            // one is set, and any other text removes the error for this control.
            if (!Nullable)
            {
                if (CurrentView != null)
                {
                    if (string.IsNullOrEmpty(Text.Trim()))
                    {
                        if (!string.IsNullOrEmpty(ErrorMessage))
                        {
                            CurrentView.SetErrorProvider(this, ErrorMessage);
                        }
                    }
                    else
                    {
                        CurrentView.RemoveErrorProvider(this);
                    }
                }
            }
            base.OnValidated(e);
        }

        /// <summary>
        /// Raises the TextChanged event.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            if (CurrentView != null)
            {
                // A write-back is scheduled only while CurrentView shows no error for this
                // control; OnValidated removes that error once the text is no longer blank.
                if (string.IsNullOrEmpty(CurrentView.CurrentErrorProvider.GetError(this)))
                {
                    if (DataBind && DataSource != null)
                    {
                        // Each change passes the write-back and a 300 ms delay to DelayedCaller,
                        // and the delegate reads DataSource when it runs.
                        DelayedCaller.ExecuteDelayed(delegate
                        {
                            SetBusinessObjectData(DataSource);
                        },
                        TimeSpan.FromMilliseconds(300));
                    }
                }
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
        #endregion

        /// <summary>
        /// Method to Assign the displayed values with internationaliation values. Form internalization.
        /// </summary>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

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
        [Browsable(false)]
        public override void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            // The key adds the control Name to the prefix, so prefix "Orders_" and Name "txtCity"
            // give "Orders_txtCity_ErrorMessage". The message is added only when the manager lacks
            // that key.
            var resErrorMessage = resourcePraefix + Name + "_ErrorMessage";
            if (!resourceManager.Contains(resErrorMessage))
            {
                writer.AddResource(resErrorMessage, ErrorMessage);
            }
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
