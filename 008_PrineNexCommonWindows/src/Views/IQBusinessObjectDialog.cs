/*
 * Edits one business object in a modal dialog: when the dialog loads, the record's values are
 * pushed into every bound control, and Buffer or Save pull them back before handing the record to
 * the data model. Both directions walk the whole control tree depth-first and call every control
 * that implements IIQBusinessObjectControl with the same CurrentBusinessObject. The *AndClose
 * commands set DialogResult before closing. Dispose then runs UnlockBusinessObject for every
 * result other than OK, so Abort, Cancel and a plain window close all go through that path.
 */
using System;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using PrineNex.Common.Data;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Grid;
using PrineNex.Common.Windows.Outlook;
using DevExpress.XtraBars.Ribbon;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.Dashboard.ViewerData;
using DevExpress.XtraRichEdit;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Views
{
	/// <summary>
	/// Base class of all business object dialogs.
	/// </summary>
	[Serializable]
	public class IQBusinessObjectDialog : IQDialog, IIQBusinessObjectView
	{
		#region private fields
		private BusinessObject _currentBusinessObject;
        private IMergableCollection _currentBusinessObjectList;
        private IDataModel _dataModel;
		#endregion private fields

        #region public properties
        /// <summary>
        /// Gets or sets the current business object list.
        /// </summary>
        /// <value>The current business object list.</value>
        public virtual IMergableCollection CurrentBusinessObjectList
        {
            get { return _currentBusinessObjectList; }
            set
            {
                if (value == null) throw new ArgumentNullException("CurrentBusinessObjectList::value");
                _currentBusinessObjectList = value;
            }
        }
		/// <summary>
		/// Gets or sets the current business object.
		/// </summary>
        /// <value>The current business object.</value>
        public virtual BusinessObject CurrentBusinessObject
		{
			get
			{
                return _currentBusinessObject;
			}
			set
			{
                if (value == null) throw new ArgumentNullException("CurrentBusinessObject::value");
                _currentBusinessObject = value;
			}
        }
        public virtual IDataModel DataModel
        {
            get
            {
                return _dataModel;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("DataModel::value");
                _dataModel = value;
            }
        }
        #endregion public properties

        #region constructors and destructors
        /// <summary>
        /// The record is assigned before the model. A null record therefore throws
        /// ArgumentNullException from the property setter before businessObject.DataModel is read,
        /// and a null model throws from the DataModel setter. When the record points to a different
        /// model (compared with !=), SetDataModel is called with the dialog's model, so later Add
        /// and SaveChanges calls reach the model the record refers to.
        /// </summary>
        protected IQBusinessObjectDialog(IDataModel dataModel, BusinessObject businessObject)
            : this()
        {
            CurrentBusinessObject = businessObject;
            DataModel = dataModel;
            if (dataModel != businessObject.DataModel)
            {
                businessObject.SetDataModel(dataModel);    
            }
        }

        protected IQBusinessObjectDialog()
            : base()
		{
		}
        #endregion constructors and destructors

        #region overrides
        protected override void OnLoad(EventArgs e)
        {
            // The base load runs first, then the controls are filled once per load from the
            // record.
            base.OnLoad(e);
            TransferBusinessObjectDataOnView();
        }

        protected override void Dispose(bool disposing)
        {
            // Only an OK result skips the unlock path. Abort (AbortAndClose), Cancel
            // (DeleteAndClose) and the default None (closing the window) all run
            // UnlockBusinessObject before the base disposal.
            if (DialogResult.OK != DialogResult)
            {
                UnlockBusinessObject();
            }
            base.Dispose(disposing);
        }
        #endregion overrides

		#region public methods
        protected virtual void UnlockBusinessObject()
        {
            // Unlock is called only when a record is held and its IsLocked reports false. A null
            // record is skipped, so this is harmless after the parameterless constructor.
            if (CurrentBusinessObject != null && !CurrentBusinessObject.IsLocked)
            {
                CurrentBusinessObject.Unlock();
            }
        }

        /// <summary>
        /// Transfers data from the current business object (via data model) to the controls on view.
        /// </summary>
        public virtual void TransferBusinessObjectDataOnView()
        {
            // The setter rejects null, so the record is missing only when the parameterless
            // constructor was used and nothing was assigned. In that case no control is touched.
            if (CurrentBusinessObject != null)
            {
                foreach (Control control in Controls)
                {
                    SetControlData(control);
                }
            }
        }

        /// <summary>
        /// Pre-order walk. A bound control first receives the record and then its children are
        /// visited too, so nested bound controls at any depth are filled. No control type is
        /// treated specially here, so an embedded user control is walked like any container and its
        /// inner controls receive this dialog's record.
        /// </summary>
        private void SetControlData(Control control)
        {
            IIQBusinessObjectControl businessObjectControl = control as IIQBusinessObjectControl;
            if (businessObjectControl != null)
            {
                businessObjectControl.SetControlData(this.CurrentBusinessObject);
            }
            if (control.HasChildren)
            {
                foreach (Control childControl in control.Controls)
                {
                    SetControlData(childControl);
                }
            }
        }

        /// <summary>
        /// Transfers the data from view to the business object.
        /// </summary>
        public virtual void TransferViewDataToBusinessObject()
        {
            if (CurrentBusinessObject != null)
            {
                foreach (Control control in Controls)
                {
                    SetBusinessObjectData(control);
                }
            }
        }

        /// <summary>
        /// Mirror of SetControlData. Each IIQBusinessObjectControl writes its current value into
        /// the record in the same pre-order.
        /// </summary>
        private void SetBusinessObjectData(Control control)
        {
            IIQBusinessObjectControl businessObjectControl = control as IIQBusinessObjectControl;
            if (businessObjectControl != null)
            {
                businessObjectControl.SetBusinessObjectData(this.CurrentBusinessObject);
            }
            if (control.HasChildren)
            {
                foreach (Control childControl in control.Controls)
                {
                    SetBusinessObjectData(childControl);
                }
            }
        }
        #endregion public methods

        public override void AbortAndClose()
        {
            // Abort is not OK, so Dispose later runs UnlockBusinessObject.
            DialogResult = DialogResult.Abort;
            Close();
        }

        protected virtual bool IsCurrentBusinessObjectValid()
        {
            // Shared gate for Buffer: a record must exist and its IsLocked must be false.
            return CurrentBusinessObject != null && !CurrentBusinessObject.IsLocked;
        }

        public override void Buffer()
        {
            // Both the form validation and the record check must pass, otherwise nothing is
            // transferred or added. View values are copied before Add, so the model receives the
            // record with the edits applied.
            if (IsValid() && IsCurrentBusinessObjectValid())
            {
                TransferViewDataToBusinessObject();
                DataModel.Add(CurrentBusinessObject);
            }
        }

        public override void BufferAndClose()
        {
            // Only IsValid is checked here. If the record fails IsCurrentBusinessObjectValid,
            // Buffer changes nothing, yet the dialog still closes with OK and Dispose skips the
            // unlock path.
            if (IsValid())
            {
                Buffer();
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        public override void Delete()
        {
            // Precondition: a record must be set, because it is dereferenced without a null check.
            CurrentBusinessObject.Delete();
        }

        public override void DeleteAndClose()
        {
            Delete();
            // Cancel rather than OK, so Dispose runs UnlockBusinessObject for the deleted record.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public override void Save()
        {
            if (IsValid())
            {
                // Like Buffer, Save copies view values into an editable record first; SaveChanges
                // runs even when the record is not added.
                if (CurrentBusinessObject != null && !CurrentBusinessObject.IsLocked)
                {
                    TransferViewDataToBusinessObject();
                    DataModel.Add(CurrentBusinessObject);
                }
                DataModel.SaveChanges();
            }
        }

        public override void SaveAndClose()
        {
            if (IsValid())
            {
                // IsValid is evaluated here and again inside Save, so validation runs twice on
                // this path. The dialog closes with OK only if the first check passed.
                Save();
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
