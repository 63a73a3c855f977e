/*
 * Button that shows an ultra-flat border by default. It switches to a flat border while the mouse
 * is over it and restores the previous border when the mouse leaves. When its own AutoSize flag is
 * set, assigning Text widens or narrows the button to fit the text. Width never drops below
 * MinimumSize.Width. Through IImageResource it loads its Image from, or writes it to, an embedded
 * resource. The resource name is built from the caller's prefix.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Flacher Button mit Mouseover-Effekt
    /// </summary>
    public class IQFlatButton : SimpleButton, IImageResource
    {
        #region Felder

        /// <summary>
        /// Holds the border style from before the last mouse-enter, so that mouse-leave can restore
        /// it.
        /// </summary>
        private BorderStyles _originalButtonStyle;

        #endregion Felder

        #region Konstruktoren

        public IQFlatButton()
        {
            InitializeComponent();
        }

        #endregion Konstruktoren

        #region Eigenschaften

        /// <summary>
        /// Reads and writes go straight through GetAutoSizeMode and SetAutoSizeMode.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the button auto size mode.")]
        [Browsable(true)]
        [DefaultValue(AutoSizeMode.GrowOnly)]
        [Localizable(true)]
        public AutoSizeMode AutoSizeMode
        {
            get => GetAutoSizeMode();
            set => SetAutoSizeMode(value);
        }

        [Category("Appearance")]
        [Description("Gets or sets the button auto size enable.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(false)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override bool AutoSize
        {
            // A plain stored flag that does not set the base AutoSize. It only decides whether the
            // Text setter resizes the button.
            get; set;
        }

        [Category("Appearance")]
        [Description("Gets or sets the text string displayed within the button control.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public override string Text
        {
            get => base.Text;
            set
            {
                base.Text = value;
                // Only width is recalculated; height stays as it is. With a best width of 60 and a
                // minimum width of 80 the result is 80. With a best width of 100 it is 105. Size
                // is not recalculated when the flag is switched on later; only when Text is
                // assigned.
                if (AutoSize)
                {
                    Size ws = CalcBestSize();
                    Size = new Size(Math.Max(ws.Width + 5, MinimumSize.Width), Size.Height);
                }
            }
        }

        #endregion Eigenschaften

        #region Ereignis-Prozeduren

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // In the designer the style is left alone, so hovering there cannot change the
            // ButtonStyle that gets serialized.
            if (!DesignMode)
            {
                // The current style is saved before it is overwritten, so that a style set at run
                // time also comes back on leave.
                _originalButtonStyle = ButtonStyle;
                ButtonStyle = BorderStyles.Flat;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!DesignMode)
            {
                ButtonStyle = _originalButtonStyle;
            }
        }

        #endregion Ereignis-Prozeduren

        #region Sonstige Prozeduren

        private void InitializeComponent()
        {
            SuspendLayout();
            AllowFocus = false;
            Appearance.BackColor = Color.Transparent;
            Appearance.Options.UseBackColor = true;
            ButtonStyle = BorderStyles.UltraFlat;
            ResumeLayout(false);
        }

        #region IImageResource-Member

        /// <summary>
        /// Setzt die in einer Datei gespeicherten Ressourcen
        /// </summary>
        /// <param name="resourceManager">der Ressourcen-Manager</param>
        /// <param name="resourcePraefix">Prefix der Ressource<br/>die einzelnen Eigenschaften der Controls erhalten folgenden Ressourcennamen zugewiesen:<br/>Resource-Prefix _ Objektname _ Typname der Eigenschaft</param>
        public virtual void AssignImageData(IQEmbeddedResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException(nameof(resourceManager));
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException(@"resourcePraefix is null or Empty");
            }

            // The name is the prefix plus "_Image", with no control name added. The prefix
            // "Form1_btnOk" looks up "Form1_btnOk_Image". If no such resource exists, Image is
            // left unchanged.
            resourcePraefix += @"_Image";
            if (resourceManager.Contains(resourcePraefix))
            {
                Image = resourceManager.GetImage(resourcePraefix);
            }
        }

        /// <summary>
        /// Speichert alle als eingebettete Ressourcen gespeicherten Eigenschaften des Controls
        /// </summary>
        /// <param name="resourceManager">der Ressourcen-Manager</param>
        /// <param name="writer">der Ressource-Writer</param>
        /// <param name="resourcePraefix">Prefix der Ressource<br/>die einzelnen Eigenschaften der Controls erhalten folgenden Ressourcennamen zugewiesen:<br/>Resource-Prefix _ Objektname _ Typname der Eigenschaft</param>
        [Browsable(false)]
        public virtual void UpdateImageData(IQEmbeddedResourceManager resourceManager, System.Resources.IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException(nameof(resourceManager));
            }

            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException(@"resourcePraefix is NULL or EMPTY");
            }

            // Unlike AssignImageData, the control's Name is inserted. The prefix "Form1_" with
            // Name "btnOk" gives "Form1_btnOk_Image".
            resourcePraefix = resourcePraefix + Name + @"_Image";
            // A resource the manager already contains is not written again, so the existing entry
            // is kept.
            if(!resourceManager.Contains(resourcePraefix))
            {
                try
                {
                    writer.AddResource(resourcePraefix, Image);
                }
                catch (ArgumentException)
                {
                    throw;
                }
            }
        }

	    #endregion IImageResource-Member

	    #endregion Sonstige Prozeduren
	}
}
