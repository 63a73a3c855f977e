/*
 * Button that saves the current view when clicked, closing it afterwards unless CloseView is
 * false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(Button))]
    public class IQSaveButton : IQButton
    {
        #region Properties

        /// <summary>
        /// Defaults to true, matching the DefaultValue attribute, so a newly placed button saves
        /// and closes.
        /// </summary>
        private bool _closeView = true;
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool CloseView
        {
            get { return _closeView; }
            set { _closeView = value; }
        }

        #endregion

        public IQSaveButton()
        {
            InitializeComponent();
            // The constructor hooks the handler itself, so every instance saves on click without
            // extra wiring.
            Click += IQSaveButton_Click;
        }

        /// <summary>
        /// Dispatches on CloseView, calling SaveAndClose when true and Save otherwise, both on the
        /// CurrentView inherited from IQButton.
        /// </summary>
        private void IQSaveButton_Click(object sender, EventArgs e)
        {
            if (CloseView)
            {
                CurrentView.SaveAndClose();
            }
            else
            {
                CurrentView.Save();
            }
        }
        
        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        
        #region Component-Initialization

        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
