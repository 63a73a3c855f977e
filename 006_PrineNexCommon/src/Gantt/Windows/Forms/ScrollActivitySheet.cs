using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms {
    /// <summary>
    /// Displays a TimeScale and a ActivitySheet synchronized in time.
    /// </summary>
    [Description("Displays a TimeScale and a ActivitySheet synchronized in time.")]
    [Designer("PrineNex.Common.Gantt.Windows.Forms.Design.ScrollActivitySheetDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(IDesigner))]
    public class ScrollActivitySheet : ScrollGanttSheet {

        /// <summary>
        /// Creates a new ScrollActivitySheet.
        /// </summary>
        public ScrollActivitySheet() {
        }

        /// <summary>
        /// Returns the bundled activity sheet.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        ReadOnly(true),
        Browsable(false)]
        public new ActivitySheet GanttSheet {
            // The cast holds because CreateGanttSheet always builds an ActivitySheet.
            get {
                return (ActivitySheet)base.GanttSheet;
            }
        }

        /// <summary>
        /// Creates a concrete gantt sheet.
        /// </summary>
        protected override GanttSheet CreateGanttSheet() {
            return new ActivitySheet();
        }

        /// <summary>
        /// Occurs before the user creates a constraint.
        /// </summary>
        [Category("Behavior"),
        Description("Event fired before a constraint is created using the mouse.")]
        public event BeforeCreateConstraintEventHandler BeforeCreateConstraint {
            // These accessors forward the handler to the inner sheet. Handlers are stored there,
            // so the sheet is also the sender they receive.
            add {
                GanttSheet.BeforeCreateConstraint += value;
            }
            remove {
                GanttSheet.BeforeCreateConstraint -= value;
            }
        }

        /// <summary>
        /// The style of constraint links.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(ConstraintLinkStyle.Direct),
        Description("The style of constraint links between activities.")]
        public ConstraintLinkStyle ConstraintLinkStyle {
            // This control has no state of its own for this value; it reads and writes the bundled
            // sheet.
            get {
                return GanttSheet.ConstraintLinkStyle;
            }
            set {
                GanttSheet.ConstraintLinkStyle = value;
            }
        }

        /// <summary>
        /// Occurs when the ConstraintLinkStyle property is changed .
        /// </summary>
        [Category("Property Changed"),
         Description("Occurs when the ConstraintLinkStyle property is changed on the control.")]
        public event EventHandler ConstraintLinkStyleChanged {
            add {
                GanttSheet.ConstraintLinkStyleChanged += value;
            }
            remove {
                GanttSheet.ConstraintLinkStyleChanged -= value;
            }
        }

        /// <summary>
        /// The color of constraints.
        /// </summary>
        [Category("Colors"),
        Description("The color of constraint links."),
        AmbientValue(typeof(Color), "")]
        public Color ConstraintsColor {
            get { 
                return GanttSheet.ConstraintsColor;
            }
            set { 
                GanttSheet.ConstraintsColor = value;
            }
        }
        /// <summary>
        /// Found by the designer through naming convention, so it must stay even though nothing in
        /// this file calls it.
        /// </summary>
        private bool ShouldSerializeConstraintsColor() { 
            return GanttSheet.ShouldSerializeConstraintsColor();
        }

        /// <summary>
        /// Occurs when the ConstraintsColor property is changed .
        /// </summary>
        [Category("Property Changed"),
         Description("Occurs when the ConstraintsColor property is changed on the control.")]
        public event EventHandler ConstraintsColorChanged {
            add {
                GanttSheet.ConstraintsColorChanged += value;
            }
            remove {
                GanttSheet.ConstraintsColorChanged -= value;
            }
        }

        /// <summary>
        /// Gets or sets whether constraints will be painted in owner draw mode.
        /// </summary>
        [Category("Behavior"),
        Description("Indicates if the user will handle the painting of constraint links."),
        DefaultValue(false),
        Localizable(true)]
        public bool ConstraintsOwnerDraw {
            get {
                return GanttSheet.ConstraintsOwnerDraw;
            }
            set {
                GanttSheet.ConstraintsOwnerDraw = value;
            }
        }

        /// <summary>
        /// Occurs when the ConstraintsOwnerDraw property is changed .
        /// </summary>
        [Category("Property Changed"),
         Description("Occurs when the ConstraintsOwnerDraw property is changed on the control.")]
        public event EventHandler ConstraintsOwnerDrawChanged {
            add {
                GanttSheet.ConstraintsOwnerDrawChanged += value;
            }
            remove {
                GanttSheet.ConstraintsOwnerDrawChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when the activity sheet draws a constraint link in owner draw mode.
        /// </summary>
        [Category("Behavior"),
         Description("Occurs when the activity sheet draws constraint links in owner draw mode.")]
        public event DrawConstraintLinkEventHandler DrawConstraintLink {
            add {
                GanttSheet.DrawConstraintLink += value;
            }
            remove {
                GanttSheet.DrawConstraintLink -= value;
            }
        }

        /// <summary>
        /// Occurs when the activity sheet does hit testing on a constraint link in owner draw mode.
        /// </summary>
        [Category("Behavior"),
         Description("Occurs when the activity sheet does hit testing on constraint links in owner draw mode.")]
        public event HitTestConstraintLinkEventHandler HitTestConstraintLink {
            add {
                GanttSheet.HitTestConstraintLink += value;
            }
            remove {
                GanttSheet.HitTestConstraintLink -= value;
            }
        }

        /// <summary>
        /// Gets or sets whether constraints can be created using the mouse.
        /// </summary>
        [Category("Behavior"),
        DefaultValue(true),
        Description("Indicates whether constraints can be created using the mouse.")]
        public bool CanCreateConstraint {
            get {
                return GanttSheet.CanCreateConstraint;
            }
            set {
                GanttSheet.CanCreateConstraint = value;
            }
        }

        /// <summary>
        /// Occurs when the CanCreateConstraint property is changed .
        /// </summary>
        [Category("Property Changed"),
         Description("Occurs when the CanCreateConstraint property is changed on the control.")]
        public event EventHandler CanCreateConstraintChanged {
            add {
                GanttSheet.CanCreateConstraintChanged += value;
            }
            remove {
                GanttSheet.CanCreateConstraintChanged -= value;
            }
        }

        /// <summary>
        /// Gets or sets the cursor for creating a constraint.
        /// </summary>
        [Browsable(true), 
        Category("Appearance"),
        Description("The Cursor used when creating a constraint.")]
        public Cursor CreateConstraintCursor {
            get {
                return GanttSheet.CreateConstraintCursor;
            }
            set {
                GanttSheet.CreateConstraintCursor = value;
            }
        }
        /// <summary>
        /// Reset and ShouldSerialize pairs follow the designer naming convention and defer to the
        /// sheet's defaults.
        /// </summary>
        private void ResetCreateConstraintCursor() {
            GanttSheet.ResetCreateConstraintCursor();
        }
        private bool ShouldSerializeCreateConstraintCursor() {
            return GanttSheet.ShouldSerializeCreateConstraintCursor();
        }

        /// <summary>
        /// Occurs when the CreateConstraintCursor property is changed .
        /// </summary>
        [Category("Property Changed"),
         Description("Occurs when the CreateConstraintCursor property is changed on the control.")]
        public event EventHandler CreateConstraintCursorChanged {
            add {
                GanttSheet.CreateConstraintCursorChanged += value;
            }
            remove {
                GanttSheet.CreateConstraintCursorChanged -= value;
            }
        }

        /// <summary>
        /// Gets or sets the tooltip format for constraints.
        /// </summary>
        [Category("Behavior"),
         Description("The format of tooltip for constraints.")]
        public string ConstraintToolTip {
            get {
                return GanttSheet.ConstraintToolTip;
            }
            set {
                GanttSheet.ConstraintToolTip = value;
            }
        }
        /// <summary>
        /// The sheet decides whether the tooltip format differs from its default and should be
        /// saved.
        /// </summary>
        private bool ShouldSerializeConstraintToolTip() {
            return GanttSheet.ShouldSerializeConstraintToolTip();
        }
        private void ResetConstraintToolTip() {
            GanttSheet.ResetConstraintToolTip();
        }

        /// <summary>
        /// Occurs when the ConstraintToolTip property is changed .
        /// </summary>
        [Category("Property Changed"),
         Description("Occurs when the ConstraintToolTip property is changed on the control.")]
        public event EventHandler ConstraintToolTipChanged {
            add {
                GanttSheet.ConstraintToolTipChanged += value;
            }
            remove {
                GanttSheet.ConstraintToolTipChanged -= value;
            }
        }

        /// <summary>
        /// Gets or sets a row controller for this activity sheet.
        /// </summary>
        [Category("Data"),
         Description("The row controller for this activity sheet."),
         DefaultValue((string)null)]
        public new IActivityRowController RowController {
            get {
                // The cast throws if the stored controller is not an IActivityRowController.
                return (IActivityRowController)base.RowController;
            }
            set {
                base.RowController = value;
            }
        }
    }
}
