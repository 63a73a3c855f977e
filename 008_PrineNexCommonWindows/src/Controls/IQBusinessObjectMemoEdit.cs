namespace PrineNex.Common.Windows.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using Common.Data.BusinessObjects;
    using Common.Data.BusinessObjects.MetaData;
    using Common.Resources;
    using Common.Threading;

    /// <summary>
    /// Steuerelement für die Bindung einer BusinessObjeckt Eigenschaft
    /// </summary>
    [ToolboxBitmap(typeof (IQMemoEdit))]
    public class IQBusinessObjectMemoEdit : IQMemoEdit, IResource, IIQBusinessObjectControl
    {
        private BusinessObject _dataSource;
        private IContainer components;
        private bool _nullable = true;

        #region public Properties

        /// <summary>
        /// Ruft das zugeordnete Datenobjekt ab.
        /// </summary>
        /// <remarks>Der Wert wird bei der Ausführung von <see cref="SetControlData"/> gesetzt.</remarks>
        [Category("Data"), DefaultValue(null)]
        public BusinessObject DataSource { get { return _dataSource; } }

        /// <summary>
        /// Ruft ab ob die BusinesssObject Eigenschaft NULL sein darf.
        /// </summary>
        /// <remarks>Der Wert wird bei der Ausführung von <see cref="SetControlData"/> gesetzt.</remarks>
        [Category("Data"), DefaultValue(true)]
        public bool Nullable { get { return _nullable;} }
        /// <summary>
        /// Ruft ab ob die Daten bei der Überprüfung der Eingaben an das <see cref="DataSource"/> Objekt gebunden werden sollen.
        /// </summary>
        /// <remarks>Standardwert = false.</remarks>
        [Category("Data"), DefaultValue(false)]
        public bool DataBind { get; set;}

        /// <summary>
        /// Ruft den Namen der Eigenschaft des Datenobjektes ab, welche den Text des Controls enthält.
        /// </summary>
        [Category("Data")]
        public string TextMember { get; set; }

        /// <summary>
        /// Ruft den dem Steuerelement zugeordneten Text ab oder legt diesen fest.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public override string Text { get { return base.Text;} set{base.Text = value;} }

        /// <summary>
        /// Ruft die Fehlermeldung ab, welche bei der Validierung angezeigt wird falls <see cref="Nullable"/> == false und das Control leer ist.
        /// </summary>
        [Category("Data")]
        public string ErrorMessage {get; set;}
        #endregion

        #region constructor
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="IQBusinessObjectMemoEdit"/>-Klasse.
        /// </summary>
        public IQBusinessObjectMemoEdit()
        {
            InitializeComponent();
        }
        #endregion

        #region IIQBusinessObjectControl

        /// <summary>
        /// Überträgt die Ressourcendaten aus dem Steuerelement in das gegebene <see cref="BusinessObject"/>
        /// </summary>
        /// <param name="businessObject">Das Objekt, in welches die Ressourcendaten übertragen werden soll.</param>
        /// <exception cref="ArgumentNullException"><paramref name="businessObject"/> ist null.</exception>
        public void SetBusinessObjectData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }
            if (!String.IsNullOrEmpty(TextMember))
            {
                PropertyInfo property = businessObject.GetType().GetProperty(TextMember);
                // A merged object keeps its value for an unmerged property when the box is left
                // empty, so blank input does not overwrite it.
                if (businessObject.IsMerged && !businessObject.IsPropertyMerged(property) && string.IsNullOrEmpty(Text))
                {
                    return;
                }
                // Read-only properties are skipped silently; nothing is written and no error is
                // raised.
                if (property.CanWrite)
                {
                    // Value types are converted from the trimmed text; anything else is written as
                    // the trimmed string.
                    if (property.PropertyType.IsValueType)
                    { // Simple Type
                        // Whitespace-only input stores null, which only succeeds for a Nullable<T>
                        // property.
                        if (String.Empty.Equals(Text.Trim()))
                        {
                            property.SetValue(businessObject, null, null);
                        }
                        else
                        { 
                          Type convType = property.PropertyType;
                            // The comparison is by type name, so any generic type named like
                            // Nullable`1 matches; the underlying type is then used for conversion,
                            // e.g. int? converts "42" to int 42.
                            if (property.PropertyType.Name.Equals(typeof(Nullable<>).Name))
                            {
                                convType = System.Nullable.GetUnderlyingType(property.PropertyType);
                            }
                            // Convert.ChangeType throws FormatException for text that does not
                            // parse, such as "abc" into an int.
                            property.SetValue(businessObject, Convert.ChangeType(Text.Trim(), convType), null);
                        }
                    }
                    else
                    {   // must be string here ;-)
                        property.SetValue(businessObject, Text.Trim(), null);
                    }
                }
            }
        }
   
        /// <summary>
        /// Überträgt die Daten des gegebenen <see cref="BusinessObject"/> in das Steuerelement.
        /// </summary>
        /// <param name="businessObject">Das Objekt, aus dem die Daten in das Steuerelement übertragen werden sollen.</param>
        /// <remarks>Ist <paramref name="businessObject"/> ein gemergtes Objekt, so wird <see cref="Nullable"/> nicht verändert.</remarks>
        /// <exception cref="ArgumentNullException"><paramref name="businessObject"/> ist null.</exception>
        public void SetControlData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }
            // All member updates run through IQAppDomain.Invoke so that the control is touched
            // from the right thread.
            IQAppDomain.Invoke(delegate
                                     {
                                         // DataSource stays null while the control is filled, so
                                         // validation triggered by setting Text cannot write back
                                         // into a half-loaded object.
                                         _dataSource= null;
                                         if (!String.IsNullOrEmpty(TextMember))
                                         {
                                             PropertyInfo property = businessObject.GetType().GetProperty(TextMember);
                                             ColumnInfoAttribute columnInfo = Attribute.GetCustomAttribute(property, 
                                                                                        typeof (ColumnInfoAttribute)) as ColumnInfoAttribute;
                                             if (columnInfo != null)
                                             {
                                                 // MaxLength follows the column size from
                                                 // ColumnInfoAttribute, so input cannot exceed the
                                                 // stored length.
                                                 MaxLength = columnInfo.Size;
                                                 // Merged objects leave Nullable unchanged; a
                                                 // non-nullable column only ever sets it to false and
                                                 // never back to true.
                                                 if (!businessObject.IsMerged)
                                                 {
                                                     if (!columnInfo.IsNullable)
                                                     {
                                                         _nullable = false;
                                                     }
                                                 }
                                             }
                                             // The property value is shown as text; a null or
                                             // empty value clears the control.
                                             object rawValue = property.GetValue(businessObject, null);
                                             string value = rawValue == null ? null : rawValue.ToString();
                                             Text = String.IsNullOrEmpty(value) ? String.Empty : value.Trim();
                                         }
                                         if (businessObject.IsLocked)
                                         {
                                             Lock();
                                         }
                                         // Assigned last so that DataBind write-back only starts
                                         // once the control reflects this object.
                                         _dataSource = businessObject; 
                                     });
        }
        #endregion

        #region protected Methods
        /// <summary>
        /// Die OnValidated-Methode wird aufgerufen wenn die Eingabe des Steuerelementes endet
        /// </summary>
        /// <param name="e"></param>
        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            // An empty required field shows ErrorMessage; without a message no error is set, and
            // the data is then still written back below.
            if (!Nullable)
            {
                if (String.IsNullOrEmpty(Text.Trim()))
                {
                    if (!String.IsNullOrEmpty(ErrorMessage))
                    {
                        CurrentView.SetErrorProvider(this, ErrorMessage);
                    }
                }
                else
                {
                    CurrentView.RemoveErrorProvider(this);
                }
            }
            else
            {
                // Clears the error of an earlier entry that did not convert, so it is tried again.
                CurrentView.RemoveErrorProvider(this);
            }
            // Write-back happens only while the control has no pending error, so an invalid entry
            // never reaches the object.
            if (String.IsNullOrEmpty(CurrentView.CurrentErrorProvider.GetError(this)))
            {
                if (DataBind && DataSource != null)
                {
                    try
                    {
                        SetBusinessObjectData(DataSource);
                    }
                    catch (FormatException ex)
                    {
                        CurrentView.SetErrorProvider(this, ex.Message);
                    }
                }
            }
        }
        #endregion

        #region IResource Members

        /// <summary>
        /// Übernimmt die zugehörigen Ressourcendaten in das <see cref="IQBusinessObjectMemoEdit"/>.
        /// </summary>
        /// <param name="resourceManager">Der <see cref="IQResourceManager"/>, der die Ressourcen der Assembly verwaltet.</param>
        /// <param name="resourcePraefix">Das Namenspraefix des Controls.</param>
        /// <exception cref="ArgumentNullException"><paramref name="resourceManager"/> ist null.</exception>
        /// <exception cref="ArgumentException"><paramref name="resourcePraefix"/> ist null oder enthält keine Zeichen.</exception>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }
            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }
            // The key is prefix plus "_ErrorMessage", without the control name, unlike the key
            // written in UpdateResourceData.
            string errorMessageResource = resourcePraefix + "_ErrorMessage";
            if (resourceManager.Contains(errorMessageResource))
            {
                ErrorMessage = resourceManager.GetString(errorMessageResource);
            }
            
        }

        /// <summary>
        /// Überträgt die Ressourcendaten zur benachbarten Ressourcendatei
        /// </summary>
        /// <param name="resourceManager">Der IQResourceManager, der die Ressourcen der Assembly verwaltet.</param>
        /// <param name="writer">Der IResourceWriter,  zum schreiben der Ressourcendaten.</param>
        /// <param name="resourcePraefix">Das Namenspraefix des Controls.</param>
        /// <exception cref="ArgumentNullException">Eines der Argumente ist null.</exception>
        /// <exception cref="ArgumentException"><paramref name="resourcePraefix"/> ist null oder enthält keine Zeichen.</exception>
        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }
            // Existing entries are never overwritten, so a translated message survives repeated
            // updates.
            string errorMessageResource = resourcePraefix + Name + "_ErrorMessage";
            if (!resourceManager.Contains(errorMessageResource))
            {
                writer.AddResource(errorMessageResource, ErrorMessage);
            }
        }
        #endregion

        #region Dispose Methode...
        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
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
