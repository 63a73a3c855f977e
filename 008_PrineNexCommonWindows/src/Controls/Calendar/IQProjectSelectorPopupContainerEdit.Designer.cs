using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using System.Globalization;
using static PrineNex.Common.Resources.IQResourceManager;
using CheckState = System.Windows.Forms.CheckState;

namespace PrineNex.Common.Windows.Controls.Calendar
{
    public class IQProjectSelectorPopupContainerEdit
    {
        public PopupContainerEdit popupContainerEdit;
        private PopupContainerControl popupControlProjects;
        public IQCheckedListBox lbRecentProjects;
        public IQCheckedListBox lbFavorites;
        private CheckEdit chkAllProjects;
        private CheckEdit chkSelectAllRecentProjects;
        private CheckEdit chkSelectAllProjectFavorites;
        private IQButton btnResetProjectFilter;
        private IQButton btnApply;
        private IQTableLayoutPanel tlpProjects;

        private List<Guid> selectedRecentProjects;
        public List<Guid> SelectedRecentProjects
        {
            get
            {
                if (selectedRecentProjects == null)
                {
                    selectedRecentProjects = new List<Guid>();
                }
                return selectedRecentProjects;
            }
            set { selectedRecentProjects = value; }
        }
        private List<Guid> selectedProjectFavorites;
        public List<Guid> SelectedProjectFavorites
        {
            get
            {
                if (selectedProjectFavorites == null)
                {
                    selectedProjectFavorites = new List<Guid>();
                }
                return selectedProjectFavorites;
            }
            set { selectedProjectFavorites = value; }
        }

        public IQProjectSelectorPopupContainerEdit()
        {
            InitializeComponent();
        }

        #region Component Designer Generated Code

        private void InitializeComponent()
        {
            this.popupContainerEdit = new DevExpress.XtraEditors.PopupContainerEdit();
            this.lbRecentProjects = new PrineNex.Common.Windows.Controls.IQCheckedListBox();
            this.lbFavorites = new PrineNex.Common.Windows.Controls.IQCheckedListBox();
            this.chkAllProjects = new DevExpress.XtraEditors.CheckEdit();
            this.chkSelectAllRecentProjects = new DevExpress.XtraEditors.CheckEdit();
            this.chkSelectAllProjectFavorites = new DevExpress.XtraEditors.CheckEdit();
            this.popupControlProjects = new DevExpress.XtraEditors.PopupContainerControl();
            this.btnResetProjectFilter = new PrineNex.Common.Windows.Controls.IQButton();
            this.btnApply = new PrineNex.Common.Windows.Controls.IQButton();
            this.tlpProjects = new PrineNex.Common.Windows.Controls.IQTableLayoutPanel();
            this.popupContainerEdit.SuspendLayout();
            this.popupControlProjects.SuspendLayout();
            this.lbRecentProjects.SuspendLayout();
            this.lbFavorites.SuspendLayout();
            this.chkAllProjects.SuspendLayout();
            this.chkSelectAllRecentProjects.SuspendLayout();
            this.chkSelectAllProjectFavorites.SuspendLayout();
            this.tlpProjects.SuspendLayout();
            this.chkAllProjects.SuspendLayout();
            this.chkSelectAllRecentProjects.SuspendLayout();
            // 
            // popupContainerEdit
            // 
            this.popupContainerEdit.Name = "popupContainerEdit";
            this.popupContainerEdit.Text = StringResources.GetString("OutlookCalendarPageUserControl.popupContainerEditProjects");
            this.popupContainerEdit.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.popupContainerEdit_CloseUp);
            this.popupContainerEdit.Properties.PopupControl = this.popupControlProjects;
            this.popupContainerEdit.Properties.ShowPopupCloseButton = false;
            this.popupContainerEdit.Properties.PopupSizeable = false;
            this.popupContainerEdit.Properties.PopupFormMinSize = new System.Drawing.Size(300, 50);
            this.popupContainerEdit.Properties.PopupFormSize = new System.Drawing.Size(300, 425);
            // 
            // popupControlProjects
            // 
            this.popupControlProjects.Name = "popupControlProjects";
            this.popupControlProjects.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popupControlProjects.Controls.Add(this.tlpProjects);
            this.popupControlProjects.BackColor = System.Drawing.Color.White;
            // 
            // tlpProjects
            // 
            this.tlpProjects.Name = "tlpProjects";
            this.tlpProjects.Controls.Add(this.chkAllProjects, 0, 1);
            this.tlpProjects.Controls.Add(this.chkSelectAllRecentProjects, 0, 2);
            this.tlpProjects.Controls.Add(this.lbRecentProjects, 1, 3);
            this.tlpProjects.Controls.Add(this.chkSelectAllProjectFavorites, 0, 5);
            this.tlpProjects.Controls.Add(this.lbFavorites, 1, 6);
            this.tlpProjects.Controls.Add(this.btnResetProjectFilter, 1, 7);
            this.tlpProjects.Controls.Add(this.btnApply, 2, 7);
            this.tlpProjects.RowCount = 8;
            this.tlpProjects.ColumnCount = 3;
            this.tlpProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpProjects.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpProjects.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpProjects.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpProjects.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tlpProjects.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpProjects.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpProjects.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpProjects.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tlpProjects.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpProjects.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpProjects.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            //
            // tlpProjects (SetColumnSpan)
            //
            this.tlpProjects.SetColumnSpan(this.chkAllProjects, 3);
            this.tlpProjects.SetColumnSpan(this.chkSelectAllRecentProjects, 3);
            this.tlpProjects.SetColumnSpan(this.chkSelectAllProjectFavorites, 3);
            this.tlpProjects.SetColumnSpan(this.lbFavorites, 2);
            this.tlpProjects.SetColumnSpan(this.lbRecentProjects, 2);
            // 
            // chkAllProjects
            // 
            this.chkAllProjects.Text = StringResources.GetString("OutlookCalendarPageUserControl.lblAllProjects");
            this.chkAllProjects.Font = new System.Drawing.Font(chkAllProjects.Font, FontStyle.Bold);
            this.chkAllProjects.CheckStateChanged += new System.EventHandler(this.chkAllProjects_CheckStateChanged);
            this.chkAllProjects.LookAndFeel.SkinName = "Office 2013 Light Gray";
            this.chkAllProjects.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkAllProjects.Size = new System.Drawing.Size(200, 15);
            // 
            // chkSelectAllRecentProjects
            // 
            this.chkSelectAllRecentProjects.Text = StringResources.GetString("OutlookCalendarPageUserControl.lblRecentsProjects");
            this.chkSelectAllRecentProjects.AutoSize = true;
            this.chkSelectAllRecentProjects.Font = new System.Drawing.Font(chkSelectAllRecentProjects.Font, FontStyle.Bold);
            this.chkSelectAllRecentProjects.BackColor = Color.White;
            this.chkSelectAllRecentProjects.Properties.AllowGrayed = true;
            this.chkSelectAllRecentProjects.Properties.ValueChecked = true;
            this.chkSelectAllRecentProjects.Properties.ValueUnchecked = false;
            this.chkSelectAllRecentProjects.Properties.ValueGrayed = null;
            this.chkSelectAllRecentProjects.LookAndFeel.SkinName = "Office 2013 Light Gray";
            this.chkSelectAllRecentProjects.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkSelectAllRecentProjects.CheckStateChanged += new System.EventHandler(this.chkSelectAllRecentProjects_CheckStateChanged);
            this.chkSelectAllRecentProjects.Size = new System.Drawing.Size(200, 15);
            // 
            // chkSelectAllProjectFavorites
            // 
            this.chkSelectAllProjectFavorites.Text = StringResources.GetString("OutlookCalendarPageUserControl.lblFavorites");
            this.chkSelectAllProjectFavorites.AutoSize = true;
            this.chkSelectAllProjectFavorites.Font = new System.Drawing.Font(chkSelectAllProjectFavorites.Font, FontStyle.Bold);
            this.chkSelectAllProjectFavorites.CheckStateChanged += new System.EventHandler(this.chkSelectAllProjectFavorites_CheckStateChanged);
            this.chkSelectAllProjectFavorites.BackColor = Color.White;
            this.chkSelectAllProjectFavorites.Properties.AllowGrayed = true;
            this.chkSelectAllProjectFavorites.Properties.ValueChecked = true;
            this.chkSelectAllProjectFavorites.Properties.ValueUnchecked = false;
            this.chkSelectAllProjectFavorites.Properties.ValueGrayed = null;
            this.chkSelectAllProjectFavorites.LookAndFeel.SkinName = "Office 2013 Light Gray";
            this.chkSelectAllProjectFavorites.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkSelectAllProjectFavorites.Size = new System.Drawing.Size(200, 15);
            // 
            // lbRecentProjects
            // 
            this.lbRecentProjects.Name = "lbRecentProjects";
            this.lbRecentProjects.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbRecentProjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbRecentProjects.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lbRecentProjects.LookAndFeel.SkinName = "Office 2013 Light Gray";
            this.lbRecentProjects.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lbRecentProjects.BackColor = Color.White;
            this.lbRecentProjects.ItemCheck += new ItemCheckEventHandler(this.lbRecentProjects_ItemCheck);
            // 
            // lbFavorites
            // 
            this.lbFavorites.Name = "lbFavorites";
            this.lbFavorites.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbFavorites.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbFavorites.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lbFavorites.LookAndFeel.SkinName = "Office 2013 Light Gray";
            this.lbFavorites.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lbFavorites.BackColor = Color.White;
            this.lbFavorites.ItemCheck += new ItemCheckEventHandler(this.lbFavorites_ItemCheck);
            // 
            // btnResetProjectFilter
            // 
            this.btnResetProjectFilter.Name = "btnResetProjectFilter";
            this.btnResetProjectFilter.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnResetProjectFilter.Click += new System.EventHandler(btnAllProjects_Click);
            this.btnResetProjectFilter.Text = StringResources.GetString("OutlookCalendarPageUserControl.btnResetProjectFilter");
            // 
            // btnApply
            // 
            this.btnApply.Name = "btnApply";
            this.btnApply.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            this.btnApply.Text = StringResources.GetString("OutlookCalendarPageUserControl.btnApply");

            this.lbRecentProjects.ResumeLayout();
            this.lbFavorites.ResumeLayout();
            this.chkAllProjects.ResumeLayout();
            this.chkSelectAllRecentProjects.ResumeLayout();
            this.chkSelectAllProjectFavorites.ResumeLayout();
            this.tlpProjects.ResumeLayout();
            this.chkAllProjects.ResumeLayout();
            this.chkSelectAllRecentProjects.ResumeLayout();
            this.popupControlProjects.ResumeLayout();
            this.popupContainerEdit.ResumeLayout();
        }

        #endregion

        /// <summary>
        /// erstellt die Filterung der Projekte
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void popupContainerEdit_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            if (e.AcceptValue)
            {
                if (this.lbRecentProjects.Items.Count > 0)
                {
                    SelectedRecentProjects.Clear();
                    foreach (CheckedListBoxItem item in lbRecentProjects.Items)
                    {
                        Guid id = new Guid();
                        if (item.CheckState == CheckState.Checked && Guid.TryParse(item.Value.ToString(), out id))
                        {
                            SelectedRecentProjects.Add(id);
                        }
                    }
                }
                if (this.lbFavorites.Items.Count > 0)
                {
                    SelectedProjectFavorites.Clear();
                    foreach (CheckedListBoxItem item in lbFavorites.Items)
                    {
                        Guid id = new Guid();
                        if (item.CheckState == CheckState.Checked && Guid.TryParse(item.Value.ToString(), out id))
                        {
                            SelectedProjectFavorites.Add(id);
                        }
                    }
                }
            }
        }

        private void chkSelectAllProjectFavorites_CheckStateChanged(object sender, EventArgs e)
        {
            if (this.chkSelectAllProjectFavorites.CheckState == CheckState.Checked)
            {
                this.chkAllProjects.CheckState = CheckState.Unchecked;
                lbFavorites.CheckAll();
            }
            else if (this.chkSelectAllProjectFavorites.CheckState == CheckState.Unchecked)
            {
                lbFavorites.UnCheckAll();
            }
            chkAllProjects.CheckState = GetCheckStateForAllProjects();
        }

        private void chkSelectAllRecentProjects_CheckStateChanged(object sender, EventArgs e)
        {
            if (this.chkSelectAllRecentProjects.CheckState == CheckState.Checked)
            {
                this.chkAllProjects.CheckState = CheckState.Unchecked;
                lbRecentProjects.CheckAll();
            }
            else if (this.chkSelectAllRecentProjects.CheckState == CheckState.Unchecked)
            {
                lbRecentProjects.UnCheckAll();
            }
            chkAllProjects.CheckState = GetCheckStateForAllProjects();
        }

        private void chkAllProjects_CheckStateChanged(object sender, EventArgs e)
        {
            if (this.chkAllProjects.CheckState == CheckState.Checked)
            {
                this.lbFavorites.UnCheckAll();
                this.lbRecentProjects.UnCheckAll();
                this.chkSelectAllProjectFavorites.CheckState = CheckState.Unchecked;
                this.chkSelectAllRecentProjects.CheckState = CheckState.Unchecked;
            }
        }

        private void btnAllProjects_Click(object sender, System.EventArgs e)
        {
            lbFavorites.UnCheckAll();
            lbRecentProjects.UnCheckAll();
            this.chkSelectAllProjectFavorites.CheckState = CheckState.Unchecked;
            this.chkSelectAllRecentProjects.CheckState = CheckState.Unchecked;
            this.chkAllProjects.CheckState = CheckState.Checked;
        }

        /// <summary>
        /// schließt das das Popup und somit wird die Filterung auch ausgelöst
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnApply_Click(object sender, System.EventArgs e)
        {
            popupContainerEdit.ClosePopup();
        }

        private void lbFavorites_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            chkSelectAllProjectFavorites.CheckState = GetCheckStateOfListBox(lbFavorites);
        }

        private void lbRecentProjects_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            chkSelectAllRecentProjects.CheckState = GetCheckStateOfListBox(lbRecentProjects);
        }

        public void LoadItems(CheckedListBoxItemCollection recentProjects, CheckedListBoxItemCollection projectFavorites)
        {
            int popupSize = 500;
            try
            {
                lbFavorites.ItemCheck -= new ItemCheckEventHandler(this.lbFavorites_ItemCheck);
                lbRecentProjects.ItemCheck -= new ItemCheckEventHandler(this.lbRecentProjects_ItemCheck);
                this.chkSelectAllRecentProjects.CheckStateChanged -= new System.EventHandler(this.chkSelectAllRecentProjects_CheckStateChanged);
                this.chkSelectAllProjectFavorites.CheckStateChanged -= new System.EventHandler(this.chkSelectAllProjectFavorites_CheckStateChanged);
                this.chkAllProjects.CheckStateChanged -= new System.EventHandler(chkAllProjects_CheckStateChanged);
                lbFavorites.Items.BeginUpdate();
                lbRecentProjects.Items.BeginUpdate();
                lbRecentProjects.Items.Clear();
                lbFavorites.Items.Clear();
                if (recentProjects.Count > 0)
                {
                    foreach (CheckedListBoxItem p in recentProjects)
                    {
                        this.lbRecentProjects.Items.Add(p);
                    }
                    lbRecentProjects.Enabled = lbRecentProjects.Visible = true;
                    chkSelectAllRecentProjects.Visible = true;
                    lbRecentProjects.Height = CalcListBoxHeight(lbRecentProjects);
                }
                else
                {
                    lbRecentProjects.Enabled = lbRecentProjects.Visible = false;
                    chkSelectAllRecentProjects.Visible = false;
                }
                if (projectFavorites.Count > 0)
                {
                    foreach (CheckedListBoxItem p in projectFavorites)
                    {
                        this.lbFavorites.Items.Add(p);
                    }
                    lbFavorites.Enabled = lbFavorites.Visible = true;
                    chkSelectAllProjectFavorites.Visible = true;
                }
                else
                {
                    lbFavorites.Enabled = lbFavorites.Visible = false;
                    chkSelectAllProjectFavorites.Visible = false;
                }
                if (projectFavorites.Count > 0 && recentProjects.Count > 0)
                {
                    popupSize = CalcListBoxHeight(lbRecentProjects) + CalcListBoxHeight(lbFavorites) + 130;
                }
                else if (recentProjects.Count > 0)
                {
                    popupSize = CalcListBoxHeight(lbRecentProjects) + 100;
                }
                else if (projectFavorites.Count > 0)
                {
                    popupSize = CalcListBoxHeight(lbFavorites) + 100;
                }
                else
                {
                    popupSize = 70;
                }
                popupSize = popupSize > 500 ? 500 : popupSize;
            }
            finally
            {
                lbFavorites.Items.EndUpdate();
                lbRecentProjects.Items.EndUpdate();
                chkSelectAllProjectFavorites.CheckState = GetCheckStateOfListBox(lbFavorites);
                chkSelectAllRecentProjects.CheckState = GetCheckStateOfListBox(lbRecentProjects);
                chkAllProjects.CheckState = GetCheckStateForAllProjects();
                lbFavorites.ItemCheck += new ItemCheckEventHandler(this.lbFavorites_ItemCheck);
                lbRecentProjects.ItemCheck += new ItemCheckEventHandler(this.lbRecentProjects_ItemCheck);
                this.chkSelectAllRecentProjects.CheckStateChanged += new System.EventHandler(this.chkSelectAllRecentProjects_CheckStateChanged);
                this.chkSelectAllProjectFavorites.CheckStateChanged += new System.EventHandler(this.chkSelectAllProjectFavorites_CheckStateChanged);
                this.chkAllProjects.CheckStateChanged += new System.EventHandler(chkAllProjects_CheckStateChanged);
            }
            popupContainerEdit.Properties.PopupFormSize = new System.Drawing.Size(300, popupSize);
        }

        private int CalcListBoxHeight(CheckedListBoxControl listBox)
        {
            var listBoxViewInfo = listBox.GetViewInfo() as CheckedListBoxViewInfo;
            return listBox.ItemCount * listBoxViewInfo.ItemHeight + 2;
        }

        private CheckState GetCheckStateOfListBox(IQCheckedListBox listBox)
        {
            if (listBox.CheckedItemsCount == listBox.ItemCount)
            {
                return CheckState.Checked;
            }
            else
            {
                foreach (CheckedListBoxItem i in listBox.Items)
                {
                    if (i.CheckState == CheckState.Checked || i.CheckState == CheckState.Indeterminate)
                    {
                        return CheckState.Indeterminate;
                    }
                }
                return CheckState.Unchecked;
            }
        }

        private CheckState GetCheckStateForAllProjects()
        {
            if ((chkSelectAllRecentProjects.CheckState == CheckState.Unchecked && chkSelectAllProjectFavorites.CheckState == CheckState.Unchecked) ||
                (!lbFavorites.Enabled && !lbRecentProjects.Enabled) ||
                (!lbRecentProjects.Enabled && chkSelectAllProjectFavorites.CheckState == CheckState.Unchecked || !lbFavorites.Enabled && chkSelectAllRecentProjects.CheckState == CheckState.Unchecked))
            {
                return CheckState.Checked;
            }
            else
            {
                return CheckState.Unchecked;
            }
        }

        public void ApplyCheckBoxStates()
        {
            chkSelectAllProjectFavorites.CheckState = GetCheckStateOfListBox(lbFavorites);
            chkSelectAllRecentProjects.CheckState = GetCheckStateOfListBox(lbRecentProjects);
            chkAllProjects.CheckState = GetCheckStateForAllProjects();
        }
    }
}
