using System;
using System.Windows.Forms;
using PrineNex.Common.Data;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Views
{
	/// <summary>
	/// Base class of all business object forms.
	/// </summary>
	[Serializable]
    public class IQBusinessObjectForm : IQForm, IIQBusinessObjectView
	{
		#region private fields
		private BusinessObject _currentBusinessObject;
        private IMergableCollection _currentBusinessObjectList;
        private IDataModel _dataModel;
		#endregion private fields

        #region public properties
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
        /// <summary>
        /// Gets or sets the current business object list.
        /// </summary>
        /// <value>The current business object list.</value>
        public virtual IMergableCollection CurrentBusinessObjectList
        {
            get
            {
                return _currentBusinessObjectList;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("CurrentBusinessObjectList::value");
                _currentBusinessObjectList = value;
            }
        }
        /// <summary>
        /// Datamodel to operate with.
        /// </summary>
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
        /// Here the model is assigned before the record, so a null model throws first. A null
        /// record throws from its setter before businessObject.DataModel is dereferenced. A record
        /// bound to another model is rebound with SetDataModel.
        /// </summary>
        protected IQBusinessObjectForm(IDataModel dataModel, BusinessObject businessObject)
            : this()
        {
            DataModel = dataModel;
            CurrentBusinessObject = businessObject;
            if (dataModel != businessObject.DataModel)
            {
                businessObject.SetDataModel(dataModel);
            }
        }

        /// <summary>
        /// Constructor for merge list -> view will edit merged businessobject
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        /// <param name="businessObjects">The business objects to merge.</param>
        protected IQBusinessObjectForm(IDataModel dataModel, IMergableCollection businessObjects) : this()
        {
            // A null collection throws from the list setter. A null merged record returned by
            // GetMergedBusinessObject throws from the record setter. Unlike the single-record
            // constructor, the merged record is not passed to SetDataModel.
            CurrentBusinessObjectList = businessObjects;
            CurrentBusinessObject = businessObjects.GetMergedBusinessObject();
            DataModel = dataModel;
        }

        protected IQBusinessObjectForm()
            : base()
		{
		}
        #endregion constructors and destructors

        #region overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Controls are filled after the base load, once per load.
            TransferBusinessObjectDataOnView();
        }

        protected override void Dispose(bool disposing)
        {
            // Only forwards to the base. No record is unlocked when the form closes without OK,
            // unlike the dialog.
            base.Dispose(disposing);
        }
        #endregion overrides

		#region public methods
        /// <summary>
        /// Transfers data from the current business object (via data model) to the controls on view.
        /// </summary>
        public virtual void TransferBusinessObjectDataOnView()
        {
            if (CurrentBusinessObject != null)
            {
                foreach (Control control in Controls)
                {
                    SetControlData(control);
                }
            }
        }

        private void SetControlData(Control control)
        {
            // Embedded business object user controls fill themselves from their own record, and
            // their subtree is not walked again here.
            if (control is IQBusinessObjectUserControl)
            {
                (control as IQBusinessObjectUserControl).TransferBusinessObjectDataOnView();
                return;
            }
            // Controls that are not embedded business object user controls are filled with the
            // form's record, and then their children are visited pre-order.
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
        /// Mirror of SetControlData. A nested user control pulls into its own CurrentBusinessObject
        /// and its subtree is skipped. Other bound controls write into the form's record.
        /// </summary>
        private void SetBusinessObjectData(Control control)
        {
            if (control is IQBusinessObjectUserControl)
            {
                (control as IQBusinessObjectUserControl).TransferViewDataToBusinessObject();
                return;
            }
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
            DialogResult = DialogResult.Abort;
            Close();
        }

        public override void Buffer()
        {
            // Only IsValid gates this. View values are always copied into the current record
            // first, whether it is a single record or a merged one.
            if (IsValid())
            {
                TransferViewDataToBusinessObject();
                // A plain record is added to the model directly.
                if (!CurrentBusinessObject.IsMerged)
                {
                    DataModel.Add(CurrentBusinessObject);
                }
                else
                {
                    // For a merged record without a list, nothing is added. With a list of three
                    // records, AssignMergedBusinessObject is called once and then Add runs three
                    // times, once per member; the merged record itself is never added.
                    if (CurrentBusinessObjectList != null)
                    {
                        CurrentBusinessObjectList.AssignMergedBusinessObject(CurrentBusinessObject);
                        foreach (BusinessObject businessObject in CurrentBusinessObjectList)
                        {
                            DataModel.Add(businessObject);
                        }
                    }
                }

            }
        }

        public override void BufferAndClose()
        {
            // Closes with OK only when validation passed. Buffer repeats the same IsValid check.
            if (IsValid())
            {
                Buffer();
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        public override void Delete()
        {
            // Deletes only the current record, which on the merge path is the merged record rather
            // than the collection members. A record must be set.
            CurrentBusinessObject.Delete();
        }

        public override void DeleteAndClose()
        {
            Delete();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public override void Save()
        {
            if (IsValid())
            {
                // Save takes no merge branch: the current record is added as it is, even when
                // merged, and the collection is not updated through AssignMergedBusinessObject
                // before SaveChanges.
                TransferViewDataToBusinessObject();
                DataModel.Add(CurrentBusinessObject);
                DataModel.SaveChanges();
            }
        }

        public override void SaveAndClose()
        {
            if (IsValid())
            {
                Save();
                DialogResult = DialogResult.OK;
                // The unlock runs after Save and after DialogResult is set, but before Close. It
                // happens only on this path, and a record must be set.
                CurrentBusinessObject.Unlock();
                Close();
            }
        }
    }
}
