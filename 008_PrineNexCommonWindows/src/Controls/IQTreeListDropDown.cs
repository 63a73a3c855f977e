/*
 * A DevExpress popup edit whose dropdown is an IQTreeList with an always-visible find panel, used
 * to pick one BusinessObject from a hierarchy. The constructor builds the tree in
 * InitializeComponent, sets it as the popup control and wires its events. DataBind fills the tree
 * using key and parent field names. Each change of the focused node writes the selected object's
 * ToString into EditValue and raises SelectedValueChanged. The Get/SetSelectedBusinessObject
 * methods delegate to the tree.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Controls.Grid;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    public class IQTreeListDropDown : PopupContainerEdit, IIQControl
    {

        private IQView _currentView = null;
        private IContainer components = null;
        private IQTreeList treeList;
        private PopupContainerControl popupContainerControl;
        private RepositoryItemPopupContainerEdit repContainer;
        private RepositoryItemPopupContainerEdit fProperties2;
        public event EventHandler SelectedValueChanged;

        /// <summary>
        /// Hovering over a node selects it and focuses the tree, so a click then closes the popup
        /// on the node under the pointer.
        /// </summary>
        private void treeList_MouseMove(object sender, MouseEventArgs e)
        {
            TreeListHitInfo hit = treeList.HitTest();
            if (hit.Node != null)
            {
                hit.Node.Selected = true;
                treeList.Focus();
            }
        }

        private void treeList_MouseWheel(object sender, MouseEventArgs e)
        {
        }

        private void IQTreeListPopUp_Popup(object sender, EventArgs e)
        {
            FindPanel panel = treeList.GetFindPanel();
            if (panel != null)
            {
                panel.Focus();
                panel.FindEdit.Focus();
                // Popup fires on every open, so the handler is removed before it is added to keep
                // exactly one subscription.
                panel.FindEdit.KeyDown -= treeList_KeyDown;
                panel.FindEdit.KeyDown += treeList_KeyDown;
            }
            treeList.ExpandAll();
        }

        private void IQTreeListPopUp_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Return or Down on the closed editor opens the dropdown.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Down)
                ShowPopup();
        }

        private void treeList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
                ClosePopup();
        }

        private void treeList_Click(object sender, EventArgs e)
        {
            ClosePopup();
        }

        private void IQTreeListPopUp_Closed(object sender, ClosedEventArgs e)
        {
            // Clearing the find filter on close means the next open starts with every node
            // visible.
            treeList.ApplyFindFilter(string.Empty);
        }

        private void treeList_SelectionChanged(object sender, EventArgs e)
        {
            UpdateEditValue();
            // The event is raised after EditValue is updated, so handlers see the new text.
            if (SelectedValueChanged != null)
                SelectedValueChanged(this, EventArgs.Empty);
        }

        public void DataBind<T>(BusinessObjectList<T> businessObjects, IQDataGridViewDefaultLayout defaultLayout, string keyFieldName, string parentKeyFieldName)
            where T : BusinessObject
        {
            // DataSource is detached and reassigned only after the key field, parent field and
            // column layout are set. Without a layout, the existing columns are kept.
            EditValue = string.Empty;

            treeList.DataSource = null;
            treeList.KeyFieldName = keyFieldName;
            treeList.ParentFieldName = parentKeyFieldName;
            if (defaultLayout != null)
                treeList.AssignTreeListColumns<T>(defaultLayout);
            treeList.DataSource = businessObjects;
            treeList.ForceInitialize();
            treeList.RefreshDataSource();
            treeList.ClearColumnsFilter();
        }

        public T GetSelectedBusinessObject<T>() where T : BusinessObject
        {
            return treeList.GetSelectedBusinessObject<T>();
        }

        public void SetSelectedBusinessObject(BusinessObject businessObject)
        {
            treeList.SetSelectedBusinessObject(businessObject);
            UpdateEditValue();
        }

        public void SetSelectedBusinessObject(Guid guid)
        {
            treeList.SetSelectedBusinessObject(guid);
            UpdateEditValue();
        }

        /// <summary>
        /// EditValue holds the selected object's ToString, or an empty string when nothing is
        /// selected.
        /// </summary>
        private void UpdateEditValue()
        {
            BusinessObject bo = GetSelectedBusinessObject<BusinessObject>();
            EditValue = (bo != null) ? bo.ToString() : string.Empty;
        }

        public IQTreeListDropDown()
            : base()
        {
            InitializeComponent();

            Properties.PopupControl = popupContainerControl;

            treeList.FocusedNodeChanged += treeList_SelectionChanged;

            treeList.Click += treeList_Click;
            treeList.KeyDown += treeList_KeyDown;
            treeList.MouseMove += treeList_MouseMove;
            this.MouseWheel += treeList_MouseWheel;
            this.Closed += IQTreeListPopUp_Closed;
            this.KeyDown += IQTreeListPopUp_KeyDown;
            this.Popup += IQTreeListPopUp_Popup;
        }

        [Bindable(false), Browsable(false)]
        public IQView CurrentView
        {
            get
            {
                // The view is cached only once it is found. While the control has no form, or the
                // form is not an IQView, every get searches again and returns null.
                if (_currentView == null)
                {
                    Form form = FindForm() as Form;
                    if (form is IQView)
                        _currentView = ((IQView)form).CurrentView;
                }
                return _currentView;
            }
        }

        /// <summary>
        /// Lock and Unlock change the colour from the current Outlook style and toggle Enabled
        /// together.
        /// </summary>
        public void Lock()
        {
            BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();
            Enabled = false;
        }

        public void Unlock()
        {
            BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();
            Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The find panel is always shown without buttons and searches every column after a 200 ms
        /// delay. Column headers and the auto-filter row are hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.fProperties2 = new RepositoryItemPopupContainerEdit();
            this.repContainer = new RepositoryItemPopupContainerEdit();
            this.popupContainerControl = new PopupContainerControl();
            this.treeList = new IQTreeList();
            ((ISupportInitialize)(this.treeList)).BeginInit();
            this.SuspendLayout();
            // 
            // popupContainerControl
            // 
            this.popupContainerControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.popupContainerControl.Controls.Add(this.treeList);
            this.popupContainerControl.Location = new Point(0, 0);
            this.popupContainerControl.Name = "popupContainerControl";
            this.popupContainerControl.Size = new Size(200, 100);
            this.popupContainerControl.TabIndex = 0;
            // 
            // treeList
            // 
            this.treeList.Dock = DockStyle.Fill;
            this.treeList.Location = new Point(3, 29);
            this.treeList.Name = "treeList1";
            this.treeList.Size = new Size(244, 98);
            this.treeList.TabIndex = 1;
            this.treeList.OptionsFind.AllowFindPanel = true;
            this.treeList.OptionsFind.AlwaysVisible = true;
            this.treeList.OptionsFind.ShowClearButton = false;
            this.treeList.OptionsFind.ShowCloseButton = false;
            this.treeList.OptionsFind.ShowFindButton = false;
            this.treeList.OptionsView.ShowColumns = false;
            this.treeList.OptionsFind.FindMode = FindMode.Always;
            this.treeList.OptionsFind.ClearFindOnClose = true;
            this.treeList.OptionsFind.FindFilterColumns = "*";
            this.treeList.OptionsFind.FindDelay = 200;
            this.treeList.OptionsFilter.FilterMode = FilterMode.Smart;
            this.treeList.OptionsBehavior.EnableFiltering = true;
            this.treeList.OptionsView.ShowAutoFilterRow = false;
            this.ResumeLayout(false);
            this.PerformLayout();
            ((ISupportInitialize)(this.treeList)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
