/*
 * Extends the DevExpress SimpleButton with optional width fitting to its text, a public way to
 * raise Click, reflection-based property setting through IQAppDomain.Invoke, and IResource support
 * that reads and writes its caption through an IQResourceManager. Width fitting happens only
 * inside the Text setter and is driven by the hiding AutoSize and AutoSizeMode properties. Lock
 * and Unlock map to Enabled, and CurrentView is cached from the hosting IQView form until
 * disposal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    public class IQOutlookButton
        : DevExpress.XtraEditors.SimpleButton, IIQControl, IResource
    {
        private bool _activated;
        private IQView _currentView;
        private AutoSizeMode _autoSizeMode = AutoSizeMode.GrowOnly;
        private bool _autoSize;
        private System.ComponentModel.IContainer components;

        public IQOutlookButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A plain stored flag; nothing in this class reads it.
        /// </summary>
        public bool Activated
        {
            get { return _activated; }
            set { _activated = value; }
        }

        /// <summary>
        /// Raises Click with empty arguments, so the same handlers run as for a user click.
        /// </summary>
        public void OnClick()
        {
            OnClick(EventArgs.Empty);
        }

        [Category("Appearance")]
        [Description("Gets or sets the button auto size mode.")]
        [DefaultValue(typeof(AutoSizeMode), "GrowOnly")]
        [Browsable(true)]
        [Localizable(true)]
        public AutoSizeMode AutoSizeMode
        {
            get { return _autoSizeMode; }
            set { _autoSizeMode = value; }
        }

        /// <summary>
        /// Hides the base AutoSize behind a separate field, so the base control's own autosizing is
        /// never switched on. The flag only affects later Text assignments.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets the button auto size enable.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public new bool AutoSize
        {
            get { return _autoSize; }
            set { _autoSize = value; }
        }

        /// <inheritdoc />
        /// <summary>
        ///   Gets or sets the text string displayed within the button control.
        /// </summary>
        [Description("Gets or sets the text string displayed within the button control.")]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                // Fits the width to the measured text plus 7 pixels. For text 80 pixels wide the
                // target is 87: a 60-wide button grows to 87 and stops there, while a 120-wide
                // button shrinks to 87 only under GrowAndShrink and stays 120 under GrowOnly. A
                // later Font change does not resize, because only this setter measures.
                if (AutoSize)
                {
                    Size size = TextRenderer.MeasureText(value, Font);
                    if (Width < size.Width+7)
                    {
                        Width = size.Width+7;
                        return;
                    }
                    if (_autoSizeMode == AutoSizeMode.GrowAndShrink)
                    {
                        Width = size.Width + 7;                        
                    }
                }
            }
        }

        public void SetProperty(object value, string propertyName)
        {
            IQAppDomain.Invoke(() =>
                {
                    // Searches the runtime type with the InstanceProperties flags plus NonPublic,
                    // so non-public properties are found too. An unknown name is silently ignored,
                    // and a value of the wrong type makes SetValue throw.
                    var property = GetType().GetProperty(propertyName,
                                                         BusinessObjectBindingFlags.InstanceProperties |
                                                         System.Reflection.BindingFlags.NonPublic);
                    if (property != null)
                    {
                        property.SetValue(this, value, null);
                    }
                });
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    IQView view = FindForm() as IQView;
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        public void Lock()
        {
            Enabled = false;
        }

        public void Unlock()
        {
            Enabled = true;
        }

        #region IResource Members

        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }
            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }
            // Reads the key prefix plus "_Text" and keeps the current caption when the manager has
            // no such entry.
            string textPraefix = resourcePraefix + "_Text";
            if (resourceManager.Contains(textPraefix))
            {
                Text = resourceManager.GetString(textPraefix);
            }
        }

        public virtual void UpdateResourceData(IQResourceManager resourceManager, System.Resources.IResourceWriter writer,
                                               string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            // This key also includes Name: prefix "Main." with Name "btnOk" gives
            // "Main.btnOk_Text". It is written only if missing, so existing entries are never
            // overwritten. AssignResourceData finds it only when it is given the prefix with the
            // name already appended.
            string text = resourcePraefix + Name + "_Text";
            if (resourceManager.Contains(text) == false)
            {
                writer.AddResource(text, Text);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Cleared after base disposal so the button stops referencing the view.
            _currentView = null;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
