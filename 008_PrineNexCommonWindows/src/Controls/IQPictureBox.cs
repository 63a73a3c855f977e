using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    using PrineNex.Common.Resources;
    using PrineNex.Common.Windows.Views;

    /// <summary>
    /// A picture box whose image and super-tooltip are filled from resource files keyed by the
    /// control's name prefix.
    /// </summary>
    [ToolboxBitmap(typeof (PictureBox))]
    public class IQPictureBox : PictureBox, IImageResource, PrineNex.Common.Resources.IResource
    {
        private IQView _currentView;
        private IContainer components;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="IQPictureBox"/>-Klasse.
        /// </summary>
        public IQPictureBox()
        {
            InitializeComponent();
        }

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
            // Context menus are disposed together with the box, so assigned menus must not be
            // shared with other controls.
            if (ContextMenu != null)
            {
                ContextMenu.Dispose();
            }
            ContextMenu = null;
            // IsDisposed is checked so that a strip already disposed elsewhere is not disposed
            // twice.
            if (ContextMenuStrip != null && !ContextMenuStrip.IsDisposed)
            {
                ContextMenuStrip.Dispose();
            }
            ContextMenuStrip = null;
            _currentView = null;
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }

        #region IIQControl

        /// <summary>
        /// Ruft das aktuelle <see cref="IQView"/> ab
        /// </summary>
        [Bindable(false), Browsable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    var view = FindForm() as IQView;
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
        }

        /// <summary>
        /// Setzt das Steuerelement in den Bearbeitungs Modus
        /// </summary>
        public void Unlock()
        {
        }
        #endregion

        #region PrineNex.Common.Resources.IResource Members
        
        public virtual void AssignImageData(IQEmbeddedResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");
            if (String.IsNullOrEmpty(resourcePraefix))
                throw new ArgumentException("resourcePraefix is null or Empty");
            // The key read is prefix plus "_Image", while UpdateImageData writes prefix plus Name
            // plus "_Image".
            resourcePraefix = resourcePraefix + "_Image";
            if (resourceManager.Contains(resourcePraefix))
            {
                Image = resourceManager.GetImage(resourcePraefix);
            }
        }

        /// <summary>
        /// Überträgt die Bilddaten zur benachbarten Ressourcendatei
        /// </summary>
        /// <param name="resourceManager">Der IQEmbeddedResourceManager, der die Ressourcen der Assembly verwaltet.</param>
        /// <param name="writer">Der IResourceWriter,  zum schreiben der Ressourcendaten.</param>
        /// <param name="resourcePraefix">Das Namenspraefix des Controls.</param>
        /// <exception cref="ArgumentNullException">Eines der Argumente ist null.</exception>
        /// <exception cref="ArgumentException"><paramref name="resourcePraefix"/> ist null oder enthält keine Zeichen.</exception>
        [Browsable(false)]
        public virtual void UpdateImageData(IQEmbeddedResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (String.IsNullOrEmpty(resourcePraefix))
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");

            resourcePraefix = resourcePraefix + this.Name + "_Image";
            // An existing image entry is kept; only a missing key is written.
            if (!resourceManager.Contains(resourcePraefix))
            {
                writer.AddResource(resourcePraefix, this.Image);
            }
        }

        /// <summary>
        /// Übernimmt die zugehörigen Ressourcendaten in das <see cref="Controls.IQPictureBox"/>. 
        /// </summary>
        /// <param name="resourceManager">Der <see cref="IQResourceManager"/>, der die Ressourcen der Assembly verwaltet.</param>
        /// <param name="resourcePraefix">Das Namenspraefix des Controls.</param>
        /// <exception cref="ArgumentNullException"><paramref name="resourceManager"/> ist null.</exception>
        /// <exception cref="ArgumentException"> <paramref name="resourcePraefix"/> ist null oder enthält keine Zeichen.</exception>
        public void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");
            if (String.IsNullOrEmpty(resourcePraefix))
                throw new ArgumentException("resourcePraefix is null or Empty");
            // The tooltip key suffix is "_ToolTip_Tile", and writer and reader must keep using the
            // same spelling.
            string key_title = resourcePraefix + "_ToolTip_Tile";
            string key_text = resourcePraefix + "_ToolTip_Text";
            // Both title and text must exist; if either one is missing, no tooltip is attached.
            if (resourceManager.Contains(key_text) && resourceManager.Contains(key_title))
            {
                // A new controller is created on each call, so assigning resources again adds
                // another tooltip setup.
                var toolTip = new IQToolTipController();
                toolTip.AddTitle(resourceManager.GetString(key_title));
                toolTip.AddItem(resourceManager.GetString(key_text));
                toolTip.SetSuperTip(this);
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
        public void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");
            if (writer == null)
                throw new ArgumentNullException("writer");
            if (String.IsNullOrEmpty(resourcePraefix))
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");

            string key_title = resourcePraefix + this.Name + "_ToolTip_Tile";
            string key_text = resourcePraefix + this.Name + "_ToolTip_Text";
            // Missing keys are seeded with the control name as placeholder text for later
            // translation; existing entries are never overwritten.
            if (!resourceManager.Contains(key_title))
            {
               writer.AddResource(key_title, this.Name);
            }
            if (!resourceManager.Contains(key_text))
            {
                writer.AddResource(key_text, this.Name);

            }
        }
        #endregion
    }
}
