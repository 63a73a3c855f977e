namespace PrineNex.Common.Windows.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Configuration;
    using Microsoft.Win32;
    using Utils;
    using PrineNex.Common.Utils;
    using Views;

    /// <summary>
    /// Ein TextBox-Element mit automatischer Textvervollständigung
    /// </summary>
    [ToolboxBitmap(typeof (TextBox))]
    public class IQAutoCompleteToolStripTextBox : ToolStripTextBox, IIQControl
    {
        private IQView _currentView;
        private AutoCompleteStringCollection _autoCompleteList;
        private string _fqn;
        private IContainer components;


        /// <summary>
        /// Liefert den Schlüssel zum Auto-Complete Registry Path
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Security.SecurityException">Der Benutzer hat nicht die benötigten Zugriffsrechte.</exception>
        /// <exception cref="System.ObjectDisposedException">RegistryKey ist geschlossen (einmal geschlossen, kann das Handle nicht erneut verwendet werden)</exception>
        /// <exception cref="System.IO.IOException">Ein RegistryKey in markiert zum löschen.</exception>
        /// <exception cref="UnauthorizedAccessException">Ungenügende Zugriffsrechte.  </exception>
        public RegistryKey GetRKControls()
        {
            try
            {
                // This is the same per-user registry location as IQAutoCompleteTextBox, so equal
                // FQNs share one history.
                return Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey(ControlConfiguration.RegistryPathControlSettings);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Public Property
        /// <summary>
        /// Ruft die Liste die für die Auto-Complete verwendet wird ab
        /// </summary>
        public AutoCompleteStringCollection AutoCompleteList
        {
            get
            {
                if (_autoCompleteList == null)
                {
                    LoadAutoCompleteList();
                    _autoCompleteList.CollectionChanged += _autoCompleteList_CollectionChanged;
                }
                return _autoCompleteList;
            }
        }

        /// <summary>
        /// Vollständige Name des Steuerelementes (<see cref="IIQControl.FQN"/>)
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string FQN 
            {get{ if (_fqn == null && Owner != null) {_fqn = Owner.GetFQN();} return _fqn;} }

        #endregion

        #region Construktion
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="IQAutoCompleteToolStripTextBox"/> class.
        /// </summary>
        public IQAutoCompleteToolStripTextBox()
        {
            InitializeComponent();

            AutoCompleteSource = AutoCompleteSource.CustomSource;
            AutoCompleteMode = AutoCompleteMode.Suggest;
            AutoCompleteSource = AutoCompleteSource.CustomSource;

           Enter += IQAutoCompleteToolStripTextBox_Enter;

        }

        /// <summary>
        /// Einmalige Übernahme der AutoCompletListe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IQAutoCompleteToolStripTextBox_Enter(object sender, EventArgs e)
        {
            // The list is assigned on the first Enter only; the handler removes itself afterwards.
            AutoCompleteCustomSource = AutoCompleteList;
            Enter -= IQAutoCompleteToolStripTextBox_Enter;
        }
        #endregion

        #region private Methods

        /// <summary>
        /// Läd die Liste die für die Autmatische Textvervollständigung verwendet wird aus der Registry ab.
        /// </summary>
        private void LoadAutoCompleteList()
        {
             try
            {
                _autoCompleteList = new AutoCompleteStringCollection();
                // If FQN is still null here, the key becomes just "_AutoCompleteList", shared by
                // all unowned instances.
                string resource = FQN + "_AutoCompleteList";
                RegistryKey rkControl = GetRKControls();
                byte[] buffer = (byte[])rkControl.GetValue(resource);
                if (buffer != null)
                {
                    string[] arr = BinaryUtils.DeserializeObject<string[]>(buffer);
                    if (arr != null)
                    {
                        _autoCompleteList.AddRange(arr);
                    }
                }
                rkControl.Close();
            }
             catch
             {}
        }

        /// <summary>
        /// Speichert die AutoCompleteList in der Registry
        /// </summary>
        private void SaveAutoCompleteList()
        {
            try
            {
                string resource = FQN + "_AutoCompleteList";
                RegistryKey rkControl = GetRKControls();
                byte[] buffer = BinaryUtils.SerializeObject(ConvertCollectionToArray());
                rkControl.SetValue(resource, buffer, RegistryValueKind.Binary);
                rkControl.Close();
            }
            catch
            { }
        }

        private void _autoCompleteList_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (e.Action == CollectionChangeAction.Add)
            {
                if (!(e.Element is string))
                {
                    return;
                }
                // Keeps at most about 20 entries by discarding the oldest one.
                if (AutoCompleteList.Count > 20)
                {
                    AutoCompleteList.RemoveAt(0);
                }
                SaveAutoCompleteList();
            }
        }

        /// <summary>
        /// Konvertiert die <see cref="AutoCompleteList"/> in ein string[]
        /// </summary>
        /// <returns></returns>
        private string[] ConvertCollectionToArray()
        {
            string[] result = new string[AutoCompleteList.Count];
            for (int i = 0; i < AutoCompleteList.Count; i++)
            {
                result[i] = AutoCompleteList[i];
            }
            return result;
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
                if (_currentView == null)
                {
                    // Owner is dereferenced directly, so this throws when the item is not on a
                    // ToolStrip.
                    var view = Owner.FindForm() as IQView;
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
        public void Lock(){}
        /// <summary>
        /// Setzt das Steuerelement in den Bearbeitungs Modus
        /// </summary>
        public void Unlock(){}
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
            // Cleared after disposal so that no reference to the view is held.
            _currentView = null;
        }
        #endregion

        #region Vom Komponenten-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }
        #endregion
    }
}
