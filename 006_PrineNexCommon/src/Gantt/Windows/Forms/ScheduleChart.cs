/*
 * Builds a resource-oriented Gantt chart from a hierarchy chart. It supplies a ResourceTable as
 * the chart's table and a ScrollScheduleSheet as its sheet area, and exposes both under their
 * concrete types. Schedule settings and events are pass-throughs: getters and setters read and
 * write the ScheduleSheet, and event accessors attach handlers to the sheet's own events, so the
 * chart stores none of this state. The resource row operations are handed to the ResourceTable in
 * the same way. Both typed properties cast base values, so they depend on the factory overrides
 * producing those types.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// IResourceRowController is implemented only by forwarding to the table, so changes to
    /// resource row behavior belong in ResourceTable.
    /// </summary>
    [Description("Displays a resource oriented Gantt Chart.")]
    public class ScheduleChart : HierarchyChart, IResourceRowController
    {
        #region Constructors

        public ScheduleChart()
            : base()
        {
        }

        #endregion

        /// <summary>
        /// Hidden from the property grid and from designer serialization because the chart creates
        /// the table itself. The cast holds because CreateGanttTable returns a ResourceTable.
        /// </summary>
        [Browsable(false), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ResourceTable GanttTable
        {
            get
            {
                return (ResourceTable)base.GanttTable;
            }
        }

        /// <summary>
        /// The base chart calls this factory to build its table. Returning another type would break
        /// the cast in GanttTable.
        /// </summary>
        protected override GanttTable CreateGanttTable()
        {
            return new ResourceTable();
        }

        /// <summary>
        /// The cast depends on the sheet being a ScheduleSheet, which ScrollScheduleSheet creates
        /// in its CreateGanttSheet.
        /// </summary>
        [Browsable(false), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ScheduleSheet GanttSheet
        {
            get
            {
                return (ScheduleSheet)base.GanttSheet;
            }
        }

        #region Forward property to ganttsheet

        /// <summary>
        /// The value is stored only on the sheet. DefaultValue Pretty lets the designer skip
        /// writing that value, and Localizable lets it be stored per culture.
        /// </summary>
        [DefaultValue(ActivityLayoutStyle.Pretty)]
        [Localizable(true)]
        [Category("Appearance")]
        [Description("The style of layout for activities in a schedule sheet row.")]
        [Browsable(true)]
        public ActivityLayoutStyle ActivityLayoutStyle
        {
            get
            {
                return GanttSheet.ActivityLayoutStyle;
            }

            set
            {
                GanttSheet.ActivityLayoutStyle = value;
            }
        }

        /// <summary>
        /// The add and remove accessors pass handlers straight to the sheet, so the sheet raises
        /// them, and removal must use the same delegate that was added. The new modifier hides an
        /// inherited event of the same name.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ActivityLayoutStyle property is changed on the control.")]
        public new event EventHandler ActivityLayoutStyleChanged
        {
            add
            {
                GanttSheet.ActivityLayoutStyleChanged += value;
            }

            remove
            {
                GanttSheet.ActivityLayoutStyleChanged -= value;
            }
        }

        /// <summary>
        /// The sheet raises this when it needs the layout style for one resource's row. Handlers
        /// registered here are held by the sheet.
        /// </summary>
        [Category("Appearance")]
        [Description("Event fired to query the layout style that will be used to layout the reservation of a specified resource.")]
        public event RowLayoutStyleEventHandler RowLayoutStyle
        {
            add
            {
                GanttSheet.RowLayoutStyle += value;
            }

            remove
            {
                GanttSheet.RowLayoutStyle -= value;
            }
        }

        /// <summary>
        /// Handlers set the z-order of reservations within a row. Like the other events, they are
        /// registered on the sheet.
        /// </summary>
        [Description("Event fired to query the z-order of a reservation in a row.")]
        [Category("Appearance")]
        public new event QueryReservationZOrderEventHandler QueryReservationZOrder
        {
            add
            {
                GanttSheet.QueryReservationZOrder += value;
            }

            remove
            {
                GanttSheet.QueryReservationZOrder -= value;
            }
        }
        
        /// <summary>
        /// Handlers lay out a row's reservations. The chart adds no handling of its own.
        /// </summary>
        [Description("Event fired to layout reservations in a row.")]
        [Category("Appearance")]
        public new event LayoutReservationsEventHandler LayoutReservations
        {
            add
            {
                GanttSheet.LayoutReservations += value;
            }

            remove
            {
                GanttSheet.LayoutReservations -= value;
            }
        }

        /// <summary>
        /// Handlers receive BeforeMoveReservationEventArgs. They can set Cancel to stop the move,
        /// and can read CopyReservation to tell a copy from a move.
        /// </summary>
        [Category("Behavior")]
        [Description("Event fired before a reservation is moved to another resource using the mouse pointer.")]
        public event BeforeMoveReservationEventHandler BeforeMoveReservation
        {
            add
            {
                GanttSheet.BeforeMoveReservation += value;
            }

            remove
            {
                GanttSheet.BeforeMoveReservation -= value;
            }
        }
        
        /// <summary>
        /// The default is WithKeyboardOnly, so the designer writes the property only when it holds
        /// another value.
        /// </summary>
        [Category("Behavior")]
        [Description("Indicates how reservations can be assigned to new resources during an interaction.")]
        [DefaultValue(MoveReservationMode.WithKeyboardOnly)]
        public MoveReservationMode MoveReservationMode
        {
            get
            {
                return GanttSheet.MoveReservationMode;
            }

            set
            {
                GanttSheet.MoveReservationMode = value;
            }
        }

        /// <summary>
        /// Forwards to the sheet's event of the same name; its Description ties it to
        /// MoveReservationMode.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the MoveReservationMode property is changed on the control.")]
        public event EventHandler CanMoveReservationModeChanged
        {
            add
            {
                GanttSheet.CanMoveReservationModeChanged += value;
            }

            remove
            {
                GanttSheet.CanMoveReservationModeChanged -= value;
            }
        }

        /// <summary>
        /// The default is true. The sheet owns both this value and its change event below.
        /// </summary>
        [Category("Behavior")]
        [Description("Indicates whether reservations can have their resource changed using the mouse pointer.")]
        [DefaultValue(true)]
        public bool CanMoveReservation
        {
            get
            {
                return GanttSheet.CanMoveReservation;
            }

            set
            {
                GanttSheet.CanMoveReservation = value;
            }
        }
        
        [Category("Property Changed")]
        [Description("Occurs when the CanMoveReservation property is changed on the control.")]
        public event EventHandler CanMoveReservationChanged
        {
            add
            {
                GanttSheet.CanMoveReservationChanged += value;
            }

            remove
            {
                GanttSheet.CanMoveReservationChanged -= value;
            }
        }

        /// <summary>
        /// There is no DefaultValue here, so the designer relies on the Reset and ShouldSerialize
        /// methods that follow to decide whether to write the cursor.
        /// </summary>
        [Category("Behavior")]
        [Description("The Cursor used when changing the resource of a reservation.")]
        [Browsable(true)]
        public Cursor MoveReservationCursor
        {
            get
            {
                return GanttSheet.MoveReservationCursor;
            }

            set
            {
                GanttSheet.MoveReservationCursor = value;
            }
        }

        /// <summary>
        /// The designer finds this method by its name even though it is private. The reset itself
        /// is done by the sheet.
        /// </summary>
        void ResetMoveReservationCursor()
        {
            GanttSheet.ResetMoveReservationCursor();
        }

        /// <summary>
        /// The designer calls this to decide whether the cursor must be written; the answer comes
        /// from the sheet.
        /// </summary>
        bool ShouldSerializeMoveReservationCursor()
        {
            return GanttSheet.ShouldSerializeMoveReservationCursor();
        }

        [Category("Property Changed")]
        [Description("Occurs when the MoveReservationCursor property is changed on the control.")]
        public event EventHandler MoveReservationCursorChanged
        {
            add
            {
                GanttSheet.MoveReservationCursorChanged += value;
            }

            remove
            {
                GanttSheet.MoveReservationCursorChanged -= value;
            }
        }

        /// <summary>
        /// The default is true, so the designer writes only false.
        /// </summary>
        [Category("Behavior")]
        [Description("Indicates whether reservations can be copied to other resources using the mouse.")]
        [DefaultValue(true)]
        public bool CanCopyReservation
        {
            get
            {
                return GanttSheet.CanCopyReservation;
            }

            set
            {
                GanttSheet.CanCopyReservation = value;
            }
        }
        
        [Category("Property Changed")]
        [Description("Occurs when the CanCopyReservation property is changed on the control.")]
        public event EventHandler CanCopyReservationChanged
        {
            add
            {
                GanttSheet.CanCopyReservationChanged += value;
            }

            remove
            {
                GanttSheet.CanCopyReservationChanged -= value;
            }
        }

        /// <summary>
        /// Serialized through the Reset and ShouldSerialize pair below, the same way as
        /// MoveReservationCursor.
        /// </summary>
        [Category("Behavior")]
        [Description("The Cursor used when copying a reservation.")]
        [Browsable(true)]
        public Cursor CopyReservationCursor
        {
            get
            {
                return GanttSheet.CopyReservationCursor;
            }

            set
            {
                GanttSheet.CopyReservationCursor = value;
            }
        }

        void ResetCopyReservationCursor()
        {
            GanttSheet.ResetCopyReservationCursor();
        }

        bool ShouldSerializeCopyReservationCursor()
        {
            return GanttSheet.ShouldSerializeCopyReservationCursor();
        }

        [Category("Property Changed")]
        [Description("Occurs when the CopyReservationCursor property is changed on the control.")]
        public event EventHandler CopyReservationCursorChanged
        {
            add
            {
                GanttSheet.CopyReservationCursorChanged += value;
            }

            remove
            {
                GanttSheet.CopyReservationCursorChanged -= value;
            }
        }
        #endregion

        /// <summary>
        /// Makes the sheet area a ScrollScheduleSheet, whose own factory creates the ScheduleSheet
        /// that the GanttSheet cast expects.
        /// </summary>
        protected override ScrollGanttSheet CreateScrollGanttSheet()
        {
            return new ScrollScheduleSheet();
        }

        #region IResourceRowController Members

        /// <summary>
        /// The row index refers to the table's rows. A row that holds no resource gives null.
        /// </summary>
        public IResource GetResourceAt(int rowIndex)
        {
            return GanttTable.GetResourceAt(rowIndex);
        }

        public IResource[] GetSelectedResources()
        {
            return GanttTable.GetSelectedResources();
        }

        #region GetCurrentResource, NewResource, Delete/Cut/Copy/Paste resources to/from/using clipboard

        public IResource GetCurrentResource()
        {
            return GanttTable.GetCurrentResource();
        }

        /// <summary>
        /// May start editing the new row's Name cell when name is null. Returns -1 if the new
        /// resource gets no row.
        /// </summary>
        public int NewResource(string id, string name)
        {
            return GanttTable.NewResource(id, name);
        }

        #endregion

        #region Row Height & Expansion & Visibility

        /// <summary>
        /// Row height and expansion calls use the resource itself as the row key. They map onto the
        /// table's methods, which partly have other names, such as IsExpanded calling
        /// IsRowExpanded.
        /// </summary>
        public int GetRowHeight(IResource resource)
        {
            return GanttTable.GetRowHeight(resource);
        }

        public void SetRowHeight(IResource resource, int height)
        {
            GanttTable.SetRowHeight(resource, height);
        }

        public bool IsExpanded(IResource resource)
        {
            return GanttTable.IsRowExpanded(resource);
        }

        public void Expand(IResource resource)
        {
            GanttTable.ExpandRow(resource);
        }

        public void Collapse(IResource resource)
        {
            GanttTable.CollapseRow(resource);
        }

        public bool IsRowVisible(IResource resource)
        {
            return GanttTable.IsRowVisible(resource);
        }

        /// <summary>
        /// Forwarded unchanged; the table decides how far below the resource the expansion reaches.
        /// </summary>
        public void ExpandAll(IResource resource)
        {
            GanttTable.ExpandAll(resource);
        }

        public void CollapseAll(IResource resource)
        {
            GanttTable.CollapseAll(resource);
        }

        #endregion

        #region Intent/Outdent resources

        /// <summary>
        /// Indent, outdent and the up and down moves are the table's general node operations
        /// applied to a resource.
        /// </summary>
        public void IndentResource(IResource resource)
        {
            GanttTable.IndentNode(resource);
        }

        public void OutdentResource(IResource resource)
        {
            GanttTable.OutdentNode(resource);
        }

        public void MoveResourceUp(IResource resource)
        {
            GanttTable.MoveUp(resource);
        }

        public void MoveResourceDown(IResource resource)
        {
            GanttTable.MoveDown(resource);
        }

        #endregion

        #endregion
    }
}
