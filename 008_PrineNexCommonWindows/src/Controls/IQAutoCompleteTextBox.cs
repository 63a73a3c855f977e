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

    /// <summary>
    /// Ein TextBox-Element mit automatischer Textvervollständigung
    /// </summary>
    [ToolboxBitmap(typeof (TextBox))]
    public class IQAutoCompleteTextBox : IQTextBox, IIQControl
    {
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
                // The settings key lives under HKEY_CURRENT_USER\Software, so each Windows user
                // has their own list; CreateSubKey also opens an existing key.
                return Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey(ControlConfiguration.RegistryPathControlSettings);
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace to this method.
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
                    // The list is loaded lazily on first access and the change handler is attached
                    // only once, after loading, so the initial AddRange does not save back.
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
            {get{ if (_fqn == null){_fqn = this.GetFQN();} return _fqn;} }

        #endregion

        #region Construktion
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="IQAutoCompleteTextBox"/> class.
        /// </summary>
        public IQAutoCompleteTextBox()
        {
            InitializeComponent();

           // Suggest mode shows matches from the custom list only; no file or URL sources are
           // used.
           MaskBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
           MaskBox.AutoCompleteMode = AutoCompleteMode.Suggest;
           MaskBox.AutoCompleteSource = AutoCompleteSource.CustomSource;

           Enter += IQAutoCompleteTextBox_Enter;

        }

        /// <summary>
        /// Einmalige Übernahme der AutoCompletListe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IQAutoCompleteTextBox_Enter(object sender, EventArgs e)
        {
            // The list is handed to the inner box on first focus, and the handler detaches so that
            // the registry is read at most once per instance.
            MaskBox.AutoCompleteCustomSource = AutoCompleteList;
            Enter -= IQAutoCompleteTextBox_Enter;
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
                // The value name is derived from the control's full name, so each control
                // placement keeps its own history.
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
                // The history is capped near 20 entries by dropping the oldest at index 0; the
                // removal raises a Remove action, which does not save again.
                if (AutoCompleteList.Count > 20)
                {
                    AutoCompleteList.RemoveAt(0);
                }
                // Every added string is persisted immediately as a binary value.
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
