using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using DevExpress.XtraRichEdit;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Rich text box that binds its Text and RTF content to properties of a business object.
    /// </summary>
    public class IQBusinessObjectRichTextBox : IQRichTextBox, IIQBusinessObjectControl
    {
        private BusinessObject _dataSource;
        private bool _lockUpdate;
        private ActionDelayer _delayedCaller;
        private IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="IQBusinessObjectRichTextBox"/> class.
        /// </summary>
        public IQBusinessObjectRichTextBox()
        {
            // Every content change goes through this handler, which schedules the write back to
            // the bound object when DataBind is on.
            InnerRichTextBox.RtfTextChanged += InnerRichTextBox_RtfTextChanged;
        }

        #region -- Events --

        /// <summary>Occurs when the control values were written to the business object.</summary>
        public event EventHandler BindingComplete;

        #endregion

        #region -- Properties --

        /// <summary>
        /// Gets the IQBusinessObject that this control is bound to.
        /// </summary>
        [Category("Data")]
        [DefaultValue(null)]
        public BusinessObject DataSource { get { return _dataSource; } }


        /// <summary>Gets or sets a value indicating whether the 'DataSource'.Text property should be 
        /// synchronized when Text property is changed.</summary>
        [Category("Data")]
        [DefaultValue(false)]
        public bool DataBind { get; set; }

        /// <summary>
        /// Gets or sets the name of the property bind the Text property of this
        /// control to.  A call to the SetBusinessObjectData() method will set the property
        /// value to either the intial Text value or the updated Text value depending on
        /// whether this is the insert scenario or the edit scenario, respectively.
        /// </summary>
        [Category("Data")]
        public string TextMember { get; set; }

        /// <summary>
        /// Gets or sets the name of the property bind the RtfText property of this
        /// control to.  A call to the SetBusinessObjectData() method will set the property
        /// value to either the intial RtfText value or the updated RtfText value depending on
        /// whether this is the insert scenario or the edit scenario, respectively.
        /// </summary>
        [Category("Data")]
        public string TextMemberRtf { get; set; }

        /// <summary>Gets the delayed action.</summary>
        protected ActionDelayer DelayedCaller { get { return _delayedCaller ?? (_delayedCaller = new ActionDelayer()); } }

        #endregion

        #region -- Methods --

        /// <summary>
        /// Writes the control values to the bound properties of the business object.
        /// </summary>

        public void SetBusinessObjectData(BusinessObject businessObject)
        {
            if (businessObject == null)
            { throw new ArgumentNullException("businessObject"); }

            bool wasSet = false;
            // Only set the value if the TextMember property is not null and the value
            // is not an empty string.
            if (!string.IsNullOrEmpty(TextMember))
            {
                PropertyInfo info = businessObject.GetType().GetProperty(TextMember);

                // This return leaves the whole method, so the RTF member is not written and
                // BindingComplete is not raised either.
                if (businessObject.IsMerged && !businessObject.IsPropertyMerged(info) && string.IsNullOrEmpty(Text))
                    return;

                if (info.CanWrite)
                {
                    // if the object was not valuetype (int, long etc) we don't need to try to convert
                    if (info.PropertyType.IsValueType)
                    {
                        // if the text is empty and the object type is valuetype, then set null value
                        if (string.Empty.Equals(Text.Trim()))
                        {
                            // Empty or whitespace-only text clears the property, so a nullable int
                            // becomes null rather than failing to convert.
                            info.SetValue(businessObject, null, null);
                        }
                        // else try to convert the text
                        else
                        {
                            // if the PropertyType is Nullable<T> get the true type
                            Type typeOfObject = info.PropertyType.Name.Equals("Nullable`1") ? Nullable.GetUnderlyingType(info.PropertyType) : info.PropertyType;

                            //  change type of string to destination object type
                            info.SetValue(businessObject, Convert.ChangeType(Text.Trim(), typeOfObject), null);
                        }
                    }
                    else
                    {
                        info.SetValue(businessObject, Text.Trim(), null);
                    }
                }
                // Set even when the property is read-only, so BindingComplete still follows.
                wasSet = true;
            }

            // Update rtf
            if (!string.IsNullOrEmpty(TextMemberRtf))
            {
                PropertyInfo info = businessObject.GetType().GetProperty(TextMemberRtf);

                if (businessObject.IsMerged && !businessObject.IsPropertyMerged(info) && string.IsNullOrEmpty(RtfText))
                    return;

                if (info.CanWrite)
                {
                    // if the object was not valuetype (int, long etc) we don't need to try to convert
                    if (info.PropertyType.IsValueType)
                    {
                        // if the text is empty and the object type is valuetype, then set null value
                        if (string.Empty.Equals(RtfText))
                        {
                            info.SetValue(businessObject, null, null);
                        }
                        // else try to convert the text
                        else
                        {
                            // if the PropertyType is Nullable<T> get the true type
                            Type typeOfObject = info.PropertyType.Name.Equals("Nullable`1") ? Nullable.GetUnderlyingType(info.PropertyType) : info.PropertyType;

                            //  change type of string to destination object type
                            info.SetValue(businessObject, Convert.ChangeType(RtfText, typeOfObject), null);
                        }
                    }
                    else
                    { info.SetValue(businessObject, RtfText, null); }
                }
                wasSet = true;
            }

            // Raised only when at least one of TextMember and TextMemberRtf is set.
            if (BindingComplete != null & wasSet)
            {
                BindingComplete(this, EventArgs.Empty);
            }

        }


        /// <summary>
        /// Called by the BindingManager.  Retrieves the value of the
        /// member defined by the TextMember property and sets it to the
        /// Text property of this control.
        /// </summary>

        public void SetControlData(BusinessObject businessObject)
        {
            if (businessObject == null)
            { throw new ArgumentNullException("businessObject");}

            // Runs before _dataSource is cleared, while DataSource still refers to the previously
            // bound object.
            DelayedCaller.Execute();

            IQAppDomain.Invoke(() =>
            {
                // With no DataSource the change handler schedules nothing, so the values loaded
                // below are not written back.
                _dataSource = null;
                if (!string.IsNullOrEmpty(TextMember) || !string.IsNullOrEmpty(TextMemberRtf))
                {
                    PropertyInfo info = string.IsNullOrEmpty(TextMember) ? null : businessObject.GetType().GetProperty(TextMember);
                    PropertyInfo infoRtf = string.IsNullOrEmpty(TextMemberRtf) ? null : businessObject.GetType().GetProperty(TextMemberRtf);

                    string val = null;
                    if (info != null)
                    {
                        // A property that is missing or not a string reads as null and counts as
                        // empty.
                        val = info.GetValue(businessObject, null) as string;
                    }

                    string valRtf = null;
                    if (infoRtf != null)
                    {
                        valRtf = infoRtf.GetValue(businessObject, null) as string;
                    }
                    

                    // Formatted content wins. The plain text member is only used when the RTF
                    // member is empty or unset.
                    if (!string.IsNullOrEmpty(valRtf))
                    {
                        string currentRtfText = RtfText;
                        RtfText = valRtf.Trim();

                        if (currentRtfText != RtfText)
                        {
                            // Set after the assignment, so the next call of the change handler
                            // returns without scheduling a write. The handler then clears it.
                            _lockUpdate = true;
                        }
                    }
                    else if (!string.IsNullOrEmpty(val))
                    {
                        string curtText = Text;
                        Text = val.Trim();

                        if (curtText != Text)
                        {
                            _lockUpdate = true;
                        }
                    }
                    else // Just empty
                    {
                        string curtText = Text;
                        Text = string.Empty;
                        if (curtText != Text)
                        {
                            _lockUpdate = true;
                        }
                    }

                }

                // The object is stored only after loading, so edits write back to it from here on.
                if (businessObject.IsLocked)
                {
                    Lock();
                }

                // save the businessobject
                _dataSource = businessObject;
            } );
        }


        private void InnerRichTextBox_RtfTextChanged(object sender, EventArgs e)
        {
            try
            {
                if (_lockUpdate)
                    return;

                if (DataBind && DataSource != null)
                {
                    // Each edit writes the whole control to DataSource 300 ms later through
                    // DelayedCaller.
                    DelayedCaller.ExecuteDelayed(() =>
                    {
                        SetBusinessObjectData(DataSource);
                    }, TimeSpan.FromMilliseconds(300));
                }
            }
            finally
            {
                // The flag suppresses a single notification and is cleared whether or not it did.
                _lockUpdate = false;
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

    }
}
