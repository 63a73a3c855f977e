/*
 * Adds delete behaviour to the base button. A click asks the owning view to delete its record, and
 * also to close unless CloseView is false. The remaining members only manage the designer
 * container.
 */
#region Using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Resources;

#endregion

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof (Button))]
    public class IQDeleteButton : IQButton
    {
        #region Properties

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool CloseView
        {
            get
            {
                return _closeView;
            }
            set
            {
                _closeView = value;
            }
        }

        /// <summary>
        /// Defaults to true, which matches the DefaultValue attribute, so a freshly placed button
        /// deletes and then closes.
        /// </summary>
        private bool _closeView = true;

        #endregion

        #region CTOR

        public IQDeleteButton()
        {
            InitializeComponent();
            Click += new EventHandler(IQDeleteButton_Click);
        }
        #endregion

        #region Events

        void IQDeleteButton_Click(object sender, EventArgs e)
        {
            // CurrentView must be resolvable when the button is clicked, because it is called
            // without a check.
            if (CloseView)
                CurrentView.DeleteAndClose();
            else
                CurrentView.Delete();
        }
        #endregion

        #region Dispose

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {

            if (disposing && (components != null))
            {
                // Disposed only when it exists and disposal was requested explicitly. The base is
                // disposed in either case.
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion


        #region Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
