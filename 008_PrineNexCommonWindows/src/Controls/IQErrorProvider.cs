using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Error provider that always puts the icon to the right of the control, centred vertically.
    /// </summary>
    [ToolboxBitmapAttribute(typeof (ErrorProvider))]
    public class IQErrorProvider : DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider
    {
        #region Constructor

        public IQErrorProvider()
        {
            InitializeComponent();
        }

        #endregion

        #region Error Setting/Removing
        public void SetError(System.Windows.Forms.Control control, string message)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            base.SetError(control, message);
            // Alignment is applied after every call, including calls with an empty message.
            SetIconAlignment(control, ErrorIconAlignment.MiddleRight);
        }
        
        /// <summary>
        /// A null control throws. Error info is removed only when there is a non-empty message, so
        /// a control without one is left alone.
        /// </summary>
        public void RemoveError(System.Windows.Forms.Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            if (!String.IsNullOrEmpty(GetError(control)))
            {
                RemoveErrorInfo(control);
            }
        }
        #endregion

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
