namespace PrineNex.Common.Windows.Controls
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using Views;

    /// <summary>
    /// Liefert ein Steuerelement zur Auswahl einer Farbe.
    /// </summary>
    public class IQColorPicker : ColorPickEdit, IIQControl
    {
        private IQView _currentView;


        #region Construction
        /// <summary>
        /// Initialisiert eine neue Instanz des <see cref="IQColorPicker"/>-Klasse.
        /// </summary>

        public IQColorPicker()
        {
            InitializeComponent();
        }
        #endregion

        #region IIQControl

        /// <summary>
        /// Ruft das aktuelle <see cref="IQView"/> ab
        /// </summary>
        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                // The view is cached after it is first found; before the control sits on an IQView
                // form this returns null and the lookup is retried on the next call.
                if (_currentView == null)
                {
                    var view = this.FindForm() as IQView;
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        /// <summary>
        /// Nimmt das Steuerelement aus dem bearbeitungs Modus
        /// </summary>
        public void Lock()
        {
            // Locking disables the editor entirely, so the colour cannot be changed until Unlock.
            Enabled = false;
        }
        /// <summary>
        /// Setzt das Steuerelement in den Bearbeitungs Modus
        /// </summary>
        public void Unlock()
        {
            Enabled = true;
        }
        #endregion


        #region Dispose Methode...
        ///<summary>
        ///Verwendete Ressourcen bereinigen.
        ///</summary>
        ///<param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Cleared after base disposal so that the cached view is released with the control.
            _currentView = null;
        }
        #endregion
        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // IQColorPicker
            // 
            Properties.ColorAlignment = HorzAlignment.Center;
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion
    }
}
