/*
 * Tab control that hosts business object user controls as tab pages on the right-hand side and
 * collapses or expands the split container around it. Panels are located by scanning each page's
 * child controls, so callers refer to a panel by the control itself. Layout is suspended around
 * every change and resumed in finally blocks even when a step throws. Tab headers show only while
 * at least two pages exist, and Lock and Unlock do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using PrineNex.Common.Windows.Views;
using DevExpress.Utils;

namespace PrineNex.Common.Windows.Controls
{
    public class IQSidePanelController : IQTab, IIQControl
    {

        private IQSplitContainer _splitContainer;

        /// <summary>
        /// Resolved as the parent's parent when that is an IQSplitContainer, and cached once found;
        /// it stays null until the controller is placed that way.
        /// </summary>
        public IQSplitContainer SplitContainer
        {
            get
            {
                if (_splitContainer == null)
                {
                    _splitContainer = Parent != null ? Parent.Parent as IQSplitContainer : null;
                }
                return _splitContainer;
            }
        }

        public IQSidePanelController()
        {
            HeaderLocation = TabHeaderLocation.Right;
            DoubleBuffered = true;
            // Headers sit on the right and page captions cannot be edited in place.
            AllowTabPageHeaderEdit = false;
        }
        #region DevExpress.XtraTab.XtraTabControl members

        /// <summary>
        /// Left empty, so changing pages refreshes nothing.
        /// </summary>
        public override void RefreshBusinessObjects(DevExpress.XtraTab.XtraTabPage page, DevExpress.XtraTab.XtraTabPage previousPage)
        {

        }
        #endregion

        #region SidePanel Control Members

        public void AddSidePanel(IQBusinessObjectUserControl panel, string caption)
        {
            try
            {
                SuspendLayout();
                panel.SuspendChildLayout();

                // A new page is added for each call; a panel already hosted moves to the new page,
                // since a control has only one parent.
                XtraTabPage page = TabPages.Add(caption);
                panel.Dock = DockStyle.Fill;
                page.Controls.Add(panel);

                // The newly added page becomes the selected one.
                SelectedTabPage = page;
            }
            finally
            {
                panel.ResumeChildLayout(true);
                ResumeLayout();
            }
        }

        public XtraTabPage FindSidePanel(IQBusinessObjectUserControl panel)
        {
            // Linear scan that returns the first page containing the panel, or null when it is not
            // hosted.
            foreach (XtraTabPage page in TabPages)
            {
                if (page.Controls.Contains(panel))
                {
                    return page;
                }
            }
            return null;
        }

        public void CloseSidePanel(IQBusinessObjectUserControl panel)
        {
            try
            {
                SuspendLayout();
                // The split container collapses even when the panel is not found.
                HideSidePanel();
                XtraTabPage page = FindSidePanel(panel);
                if (page != null)
                {
                    // The panel is removed before the page is disposed, so disposing the page does
                    // not dispose the panel with it.
                    page.Controls.Remove(panel);
                    TabPages.Remove(page);
                    page.Dispose();
                }
            }
            finally
            {

                ResumeLayout();
            }
        }

        public void HideSidePanel(IQBusinessObjectUserControl panel)
        {
            try
            {
                SuspendLayout();
                // Collapses the split container and hides only this panel's page; the page stays
                // in TabPages.
                HideSidePanel();
                XtraTabPage page = FindSidePanel(panel);
                if (page != null)
                {
                    page.Hide();
                }
                foreach (XtraTabPage p in TabPages)
                {
                    if (p.Visible)
                    {
                        return;
                    }
                }
            }
            finally
            {
                ResumeLayout();
            }
        }
        public void ShowSidePanel(IQBusinessObjectUserControl panel)
        {
            try
            {
                SuspendLayout();
                panel.SuspendChildLayout();

                XtraTabPage page = FindSidePanel(panel);
                if (page != null)
                {
                    SelectedTabPage = page;
                    page.Show();
                }
                // When the split container is not showing both panels it is expanded, and this
                // also happens when the panel is not hosted.
                if (SplitContainer != null)
                {
                    if (SplitContainer.PanelVisibility != SplitPanelVisibility.Both)
                    {
                        SplitContainer.ExpandSidePanel();
                    }
                }
            }
            finally
            {
                panel.ResumeChildLayout(true);
                ResumeLayout();
            }
        }

        public void HideSidePanel()
        {
            // Does nothing when there is no split container.
            if (SplitContainer != null)
            {
                SplitContainer.CollapseSidePanel();
            }
        }

        #endregion

        #region Overridden Events Method

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            // Counted after removal, so going from two pages to one hides the header.
            ShowTabHeader = TabPages.Count > 1 ? DefaultBoolean.True : DefaultBoolean.False;
        }
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            ShowTabHeader = TabPages.Count > 1 ? DefaultBoolean.True : DefaultBoolean.False;
        }

        #endregion

        #region IIQControl implementation

        private IQView _currentView;

        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                // Same lazy lookup as in the editor: taken from an IQView form and cached once
                // found.
                if (_currentView == null)
                {
                    IQView iqForm = FindForm() as IQView;
                    if (iqForm != null)
                    {
                        _currentView = iqForm.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Drops the cached view after base disposal.
            _currentView = null;
        }

        #endregion

        #region Lock and Unlock Members

        /// <summary>
        /// Lock and Unlock are empty, so locking leaves the side panels unchanged.
        /// </summary>
        public void Lock()
        {
        }

        public void Unlock()
        {
        }

        #endregion

    }
}
