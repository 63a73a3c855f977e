/*
 * A WinForms label tied into the IQ view and resource framework, with an optional vertical
 * gradient background. SetBackgroundGradient stores two colours and makes BackColor transparent,
 * and OnPaintBackground then paints the gradient in place of the normal background. CurrentView
 * resolves the hosting form's IQView lazily and caches it. AssignResourceData reads the caption
 * from an IQResourceManager, and UpdateResourceData adds the current caption to a resource writer
 * when its key is missing.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Views;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(Label))]
    public class IQLabel : Label, IIQControl, IResource
    {
        /// <summary>
        /// Cached view, filled by CurrentView once a hosting IQView form is found and cleared in
        /// Dispose.
        /// </summary>
        private IQView _currentView = null;
        private IContainer components;
        
        [Browsable(false)]
        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                // The lookup is retried on each get while nothing is cached; once set, the value
                // is not refreshed if the label moves to another form.
                if (_currentView == null)
                {
                    IQView parent = this.FindForm() as IQView;
                    if (parent != null)
                    {
                        _currentView = parent.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        #region background-handling

        /// <summary>
        /// Both gradient colours are private and only SetBackgroundGradient assigns them, so once
        /// set the gradient is painted for the rest of the control's life; they are hidden from
        /// designer serialization so they are never written into form code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private Nullable<Color> BackgroundGradientColor1
        {
            get;
            set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private Nullable<Color> BackgroundGradientColor2
        {
            get;
            set;
        }

        public IQLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the background of this control from color1 to color2.
        /// </summary>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        public void SetBackgroundGradient(Color color1, Color color2)
        {
            this.BackColor = Color.Transparent;
            // Both colours must hold a value for OnPaintBackground to take the gradient branch.
            BackgroundGradientColor1 = color1;
            BackgroundGradientColor2 = color2;
        }
        
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // The gradient runs top to bottom over the full control size, with color1 at the top
            // edge and color2 at the bottom edge.
            if (BackgroundGradientColor1.HasValue && BackgroundGradientColor2.HasValue)
            {
                Color cstart = BackgroundGradientColor1.Value;
                Color cend = BackgroundGradientColor2.Value;

                // Normally you can access the graphics object via e.Graphics. 
                Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);

                // The brush is disposed right after filling because it wraps a GDI+ object.
                using (LinearGradientBrush b = new LinearGradientBrush(rect, cstart, cend, LinearGradientMode.Vertical))
                {
                    pevent.Graphics.FillRectangle(b, rect);
                }
            }
            else
            {
                // Without both colours the usual background, including BackColor, is painted.
                base.OnPaintBackground(pevent);
            }
        }

        #endregion

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
        }

        #region IIQControl Members

        public void Lock()
        {
           
        }

        public void Unlock()
        {
            
        }

        #endregion

        #region IIQLabel Members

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

            // With prefix "Main_Title" the key is "Main_Title_Text"; if the manager lacks that
            // key, Text stays unchanged.
            string resourceName = resourcePraefix + "_Text";
            if (resourceManager.Contains(resourceName))
            {
                this.Text = resourceManager.GetString(resourceName);
            }
        }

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

            // With prefix "Main_" and Name "lblTitle" the key is "Main_lblTitle_Text"; an existing
            // key is left alone, so only missing captions are added.
            string resourceName = resourcePraefix + this.Name + "_Text";
            if (!resourceManager.Contains(resourceName))
            {
                writer.AddResource(resourceName, this.Text);
            }
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            // Releases the cached view reference after base disposal.
            _currentView = null;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
	        this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
