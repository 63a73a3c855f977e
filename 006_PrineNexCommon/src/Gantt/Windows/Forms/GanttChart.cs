using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Utils;

using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;


namespace PrineNex.Common.Gantt.Windows.Forms {
    /// <summary>
    /// Displays an activity-oriented Gantt Chart.
    /// </summary>
    [Description("Displays an activity-oriented Gantt Chart.")]
    public class GanttChart : HierarchyChart, IActivityRowController, IGanttRowController {
        /// <summary>
        /// Creates an empty GanttChart.
        /// </summary>
        public GanttChart() {
        }

        /// <summary>
        /// Returns the bundled gantt table.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        ReadOnly(true),
        Browsable(false)]
        public new ActivityTable GanttTable {
            // The cast holds because CreateGanttTable always builds an ActivityTable.
            get {
                return (ActivityTable)base.GanttTable;
            }
        }

        /// <summary>
        /// Creates a concrete gantt table.
        /// </summary>
        protected override GanttTable CreateGanttTable() {
            // The null is cast to IGanttModel so the call selects that constructor overload; the
            // table starts with no model.
            return new ActivityTable((IGanttModel)null);
        }

        /// <summary>
        /// Returns the bundled activity sheet.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        ReadOnly(true),
        Browsable(false)]
        public new ActivitySheet GanttSheet {
            // The cast relies on the sheet coming from the ScrollActivitySheet built in
            // CreateScrollGanttSheet.
            get {
                return (ActivitySheet)base.GanttSheet;
            }
        }

        /// <summary>
        /// Gets or sets the style of constraint links.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(ConstraintLinkStyle.Direct),
        Description("The style of constraint links between activities.")]
        public ConstraintLinkStyle ConstraintLinkStyle {
            // These properties and events mirror those of ScrollActivitySheet and go to the same
            // ActivitySheet, so both controls expose a single shared setting.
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
        /// Called by the designer through naming convention; the sheet decides whether the color is
        /// saved.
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
        /// Occurs before the user creates a constraint.
        /// </summary>
        [Category("Behavior"),
        Description("Event fired before a constraint is created using the mouse.")]
        public event BeforeCreateConstraintEventHandler BeforeCreateConstraint {
            add {
                GanttSheet.BeforeCreateConstraint += value;
            }
            remove {
                GanttSheet.BeforeCreateConstraint -= value;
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
        /// Designer reset hook for CreateConstraintCursor; defers to the sheet's default.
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
        /// Create a concrete scroll gantt sheet.
        /// </summary>
        protected override ScrollGanttSheet CreateScrollGanttSheet() {
            // Building a ScrollActivitySheet here is what makes GanttSheet an ActivitySheet.
            return new ScrollActivitySheet();
        }

        //
        // IActivityRowController implementation
        // delegates calls to the bundled activity table
        //

        /// <summary>
        /// Returns an activity given a row index.
        /// </summary>
        /// <param name="rowIndex">The row index.</param>
        /// <returns>The activity found.</returns>
        public IActivity GetActivityAt(int rowIndex) {
            // The IActivityRowController members below forward to the bundled table without checks
            // of their own, so null and out-of-range handling is whatever the table does.
            return GanttTable.GetActivityAt(rowIndex);
        }

        /// <summary>
        /// Returns the array of currently selected activities.
        /// </summary>
        /// <returns>The array of activities.</returns>
        public IActivity[] GetSelectedActivities() {
            return GanttTable.GetSelectedActivities();
        }

        /// <summary>
        /// Returns the current activity.
        /// </summary>
        public IActivity GetCurrentActivity() {
            return GanttTable.GetCurrentActivity();
        }

        /// <summary>
        /// Creates a new activity as sibling of the current activity.
        /// </summary>
        /// <param name="id">The activity id.</param>
        /// <param name="name">The activity name.</param>
        /// <param name="interval">The activity time interval.</param>
        /// <returns>The row index.</returns>
        public int NewActivity(string id, string name, DateTimeInterval interval) {
            // The new row is placed by the table relative to its current activity; the returned
            // value is the row index.
            return GanttTable.NewActivity(id, name, interval);
        }

        /// <summary>
        /// Returns the height of the row containing an activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns>The height.</returns>
        public int GetRowHeight(IActivity activity) {
            return GanttTable.GetRowHeight(activity);
        }

        /// <summary>
        /// Sets the height of the row containing an activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="height">The row height.</param>
        public void SetRowHeight(IActivity activity, int height) {
            GanttTable.SetRowHeight(activity, height);
        }

        /// <summary>
        /// Tells whether an activity is expanded.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns>Whether the activity is expanded.</returns>
        public bool IsExpanded(IActivity activity) {
            // The interface names differ from the table's (IsExpanded maps to IsRowExpanded,
            // IndentActivity maps to IndentNode, and so on), so renaming either side requires
            // updating this mapping.
            return GanttTable.IsRowExpanded(activity);
        }

        /// <summary>
        /// Expands one activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void Expand(IActivity activity) {
            GanttTable.ExpandRow(activity);
        }

        /// <summary>
        /// Collapses one activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void Collapse(IActivity activity) {
            GanttTable.CollapseRow(activity);
        }
        /// <summary>
        /// Tells if one activity is visible.
        /// </summary>
		/// <param name="activity">The activity.</param>
        public bool IsRowVisible(IActivity activity) {
            return GanttTable.IsRowVisible(activity);
        }

        /// <summary>
        /// Expands one activity and each descendant.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void ExpandAll(IActivity activity) {
            GanttTable.ExpandAll(activity);
        }

        /// <summary>
        /// Collapses one activity and each descendant.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void CollapseAll(IActivity activity) {
            GanttTable.CollapseAll(activity);
        }

        /// <summary>
        /// Indents one activity. This method will change the parent TreeRow.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void IndentActivity(IActivity activity) {
            // Indenting and outdenting change the activity's parent row in the table's hierarchy.
            GanttTable.IndentNode(activity);
        }

        /// <summary>
        /// Outdents one activity. This method will change its parent TreeRow.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void OutdentActivity(IActivity activity) {
            GanttTable.OutdentNode(activity);
        }

        /// <summary>
        /// Moves one activity up. This method will change its parent TreeRow.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void MoveActivityUp(IActivity activity) {
            // Moving up or down can also change the parent row, as stated in the method summary.
            GanttTable.MoveUp(activity);
        }

        /// <summary>
        /// Moves one activity down. This method will change its parent TreeRow.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public void MoveActivityDown(IActivity activity) {
            GanttTable.MoveDown(activity);
        }

        /// <summary>
        /// Handles a change of a business object property value.
        /// </summary>
        public delegate void PropertyValueChangedEventHandler(object sender, BusinessObjectPropertyValueChangedEventArgs e);
    }
}
