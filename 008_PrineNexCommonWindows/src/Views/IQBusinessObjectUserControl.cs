/*
 * Edits a business object from inside a hosting view. The record and record list can be passed to
 * the constructor, or resolved on first read from the parent user control or from the hosting
 * view, and are cached in fields. The transfer walks descend the child controls, skip any
 * IQKanbanChart subtree and hand nested business object user controls their own transfer call.
 * View commands such as Save and Buffer are forwarded to CurrentView. On load the control
 * subscribes to the view's Disposed event, which may unlock the record and always clears the
 * cached view and record, so the next read resolves them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Data;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;
using DevExpress.XtraGrid;
using PrineNex.Common.Windows.Controls.Grid;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Controls.Kanban;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Views
{
    /// <summary>
    /// Base class of all business object user controls.
    /// </summary>
	[ToolboxItem(false)]
    public class IQBusinessObjectUserControl : IQUserControlBase, IIQBusinessObjectView
	{
        #region private members	
        /// <summary>
        /// Cache filled either by the setter or lazily by the getter from the hosting view.
        /// </summary>
        private IMergableCollection _currentBusinessObjectList;
        /// <summary>
        /// Cache filled by the setter or lazily from the parent user control. It is cleared to null
        /// on view disposal and when an empty collection is transferred.
        /// </summary>
        private BusinessObject _currentBusinessObject;
        private bool _splitterLoaded = false;
        private IDataModel _dataModel;
        #endregion private members	

        #region public properties
        /// <summary>
        /// Hidden keeps the designer from writing this property into generated initialization code.
        /// The model is only ever set at run time.
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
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
        #endregion

        #region constructors and destructors
        protected IQBusinessObjectUserControl()
            : base()
        {
        }

        /// <summary>
        /// Constructs a Business Object dependet user control
        /// </summary>
        protected IQBusinessObjectUserControl(IDataModel dataModel, BusinessObject businessObject)
        {
            // In the designer the constructor returns before touching the record or model. The
            // null-rejecting setters are never hit, and no SetDataModel call reaches a design-time
            // object. LicenseManager.UsageMode is tested as well as DesignMode.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime || this.DesignMode)
            {
                return;
            }
            // The record is set before its DataModel is read, so a null record throws
            // ArgumentNullException instead of failing at the comparison. A record bound to
            // another model is rebound to this one.
            CurrentBusinessObject = businessObject;
            DataModel = dataModel;
            if (dataModel != businessObject.DataModel)
            {
                businessObject.SetDataModel(dataModel);
            }
        }
        #endregion constructors and destructors

        #region methods
        /// <summary>
        /// Called when escape is pressed while control has focus.
        /// </summary>
        public virtual void HandleEscape()
        {
           
        }

        /// <summary>
        /// The following command hooks are empty here, so a derived control that does not override
        /// one leaves that command doing nothing.
        /// </summary>
        public virtual void SetSelectedBusinessObject(BusinessObject businessObject)
        {

        }

        public virtual void Cut()
        {

        }

        public virtual void Copy()
        {

        }

        public virtual void Paste()
        {

        }

        public virtual void Print()
        {

        }
        #region controls
        public virtual void CollapseAll()
        {

        }

        public virtual void ExpandAll()
        {

        }

        public virtual void ChooseFields()
        {

        }

        public virtual void ShowFilterEditor()
        {

        }
        #endregion
        #endregion

        #region protected methods
        protected override void Init()
        {
            // Wires the load handler that attaches to the hosting view's Disposed event, then runs
            // the base initialization.
            this.Load += IQBusinessObjectUserControl_Load;
            base.Init();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void IQBusinessObjectUserControl_Load(object sender, EventArgs e)
        {
            // Hooked only at run time and only when a hosting view exists at load. A control
            // loaded before it is placed in an IQView never gets the disposal handler.
            if (!DesignMode && CurrentView != null)
            {
                CurrentView.Disposed += CurrentView_Disposing;
            }
        }

        private void CurrentView_Disposing(object sender, EventArgs e)
        {
            // Unlock runs only when a view is present, its result is not OK, a record is held and
            // IsLocked reports false. After that the view and record caches are cleared whatever
            // happened. A later read of CurrentBusinessObject then goes back to the parent user
            // control.
            if (null != CurrentView && DialogResult.OK != CurrentView.DialogResult && CurrentBusinessObject != null && !CurrentBusinessObject.IsLocked)
            {
                CurrentBusinessObject.Unlock();
            }
            _currentView = null;
            _currentBusinessObject = null;
        }

        /// <summary>
        /// Sets the cursor.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        protected void SetCursor(Cursor cursor)
        {
            // Sets the static Cursor.Current, which applies across the application rather than to
            // this control, inside IQAppDomain.Invoke.
            IQAppDomain.Invoke(() =>
            {
                Cursor.Current = cursor;
            });
        }

        /// <summary>
        /// Depth-first, pre-order search. The descendants of a match are searched too. For controls
        /// [TextBox A, GroupBox G containing TextBox B] and T = TextBox, the result is [A, B]. An
        /// empty collection or no match yields an empty list, never null.
        /// </summary>
        public List<T> FindControlsByType<T>(Control.ControlCollection parentControls) where T : Control
        {
            List<T> list = new List<T>();
            foreach (Control childControl in parentControls)
            {
                if (childControl is T)
                {
                    list.Add(childControl as T);
                }
                if (childControl.HasChildren)
                {
                    List<T> childControlList = FindControlsByType<T>(childControl.Controls);
                    if (childControlList.Count > 0)
                    {
                        list.AddRange(childControlList);
                    }
                }
            }
            return list;
        }
        #endregion protected methods
               
        #region public properties
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public virtual IMergableCollection CurrentBusinessObjectList
        {
            get
            {
                // The list is copied from the hosting view only while no record is cached and the
                // view offers a non-null list. Otherwise the stored field is returned unchanged,
                // which may be null.
                if (_currentBusinessObject == null)
                {
                    IIQBusinessObjectView businessObjectControl = CurrentView as IIQBusinessObjectView;
                    if (businessObjectControl != null && businessObjectControl.CurrentBusinessObjectList != null)
                    {
                        _currentBusinessObjectList = businessObjectControl.CurrentBusinessObjectList;
                    }
                }
                return _currentBusinessObjectList;
            }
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
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public virtual BusinessObject CurrentBusinessObject
        {
            get
            {
                // A missing record is taken from the parent business object user control and
                // cached. If the parent has none, null is returned and the lookup is repeated on
                // the next read.
                if (_currentBusinessObject == null)
                {
                    IIQBusinessObjectView businessObjectControl = ParentBusinessObjectUserControl as IIQBusinessObjectView;
                    if (businessObjectControl != null)
                    {
                        _currentBusinessObject = businessObjectControl.CurrentBusinessObject;
                    }
                }
                return _currentBusinessObject;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("CurrentBusinessObject::value");
                _currentBusinessObject = value;
            }
        }
        #endregion public properties

        #region public methods
        /// <summary>
        /// Locks the given business objects, or clears the current data and locks the view when there are none.
        /// </summary>
        public virtual void TransferBusinessObjectDataOnView(IMergableCollection businessObjects)
        {
            // Null or empty clears both caches and locks every control. Because the record field
            // is now null, the next CurrentBusinessObject read tries the parent again.
            if (businessObjects == null || businessObjects.Count == 0)
            {
                _currentBusinessObject = null;
                _currentBusinessObjectList = null;
                Lock();
            }
            else
            {
                // Only the records are locked here; the cached record and the controls are left
                // unchanged.
                foreach (BusinessObject businessObject in businessObjects)
                {
                    businessObject.Lock();
                }
            }
        }

        // this method should be publicly accessable
        /// <summary>
        /// Transfers the business object data on view.
        /// </summary>
        public virtual void TransferBusinessObjectDataOnView()
        {
            // Reading CurrentBusinessObject may resolve and cache the parent's record before any
            // control is filled.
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
            // A kanban chart and its entire subtree are left untouched by the fill.
            if(control is IQKanbanChart)
            {
                return;
            }
            // A nested business object user control fills itself from its own (possibly inherited)
            // record and is not walked further here, so its controls are filled exactly once.
            if (control is IQBusinessObjectUserControl)
            {
                (control as IQBusinessObjectUserControl).TransferBusinessObjectDataOnView();
                return;
            }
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
        /// Locks this instance.
        /// </summary>
        protected virtual void Lock()
        {
            // Starts at this control, so it is locked too when it implements IIQControl.
            LockAllControls(this, true);
        }

        /// <summary>
        /// Unlocks this instance.
        /// </summary>
        protected virtual void Unlock()
        {
            LockAllControls(this, false);
        }

        /// <summary>
        /// Pre-order over the subtree, calling Lock or Unlock on each IIQControl. An
        /// IQDropDownPanel is itself locked or unlocked, but its children are not visited.
        /// </summary>
        private void LockAllControls(Control parentControl, bool doLock)
        {
            IIQControl iqParentControl = parentControl as IIQControl;
            if (iqParentControl != null)
            {
                if (doLock)
                {
                    iqParentControl.Lock();
                }
                else
                {
                    iqParentControl.Unlock();
                }
            }
            if (parentControl.HasChildren && !(parentControl is IQDropDownPanel))
            {
                foreach (Control control in parentControl.Controls)
                {
                    LockAllControls(control, doLock);
                }
            }
        }

        /// <summary>
        /// Transfers the view data to business object.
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

        private void SetBusinessObjectData(Control control)
        {
            // The same exclusions as the fill walk apply, so kanban charts never write back into
            // the record.
            if (control is IQKanbanChart)
            {
                return;
            }
            if(control is IQBusinessObjectUserControl)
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
        #endregion
        #region IIQView
        public override void AbortAndClose()
        {
            // Every command is forwarded to the hosting view, so a view must be set. For example,
            // Save here runs the hosting form's Save, which in turn transfers this control's
            // values through its own TransferViewDataToBusinessObject.
            CurrentView.AbortAndClose();
        }

        public override void Buffer()
        {
            CurrentView.Buffer();
        }

        public override void BufferAndClose()
        {
            CurrentView.BufferAndClose();
        }

        public override void Delete()
        {
            CurrentView.Delete();
        }

        public override void DeleteAndClose()
        {
            CurrentView.DeleteAndClose();
        }

        public override void Save()
        {
            CurrentView.Save();
        }

        public override void SaveAndClose()
        {
            CurrentView.SaveAndClose();
        }
        #endregion
    }
}
