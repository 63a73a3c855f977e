/*
 * Pairs a time scale with a schedule sheet by having the scroll container create a ScheduleSheet,
 * and exposes that sheet under its concrete type. Each schedule setting and event is a
 * pass-through: property accessors read and write the sheet, and event accessors attach handlers
 * to the sheet's own events, so this container stores nothing itself. ScheduleChart has a matching
 * set of members that also reach a ScheduleSheet. RowController narrows the base property to the
 * resource row controller type.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    [Description("Displays a TimeScale and a ScheduleSheet synchronized in time.")]
    public class ScrollScheduleSheet : ScrollGanttSheet
    {
        public ScrollScheduleSheet()
            : base()
        {
        }

        /// <summary>
        /// The cast holds because CreateGanttSheet returns a ScheduleSheet. The sheet is hidden
        /// from designer serialization because the container creates it.
        /// </summary>
        [Browsable(false), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ScheduleSheet GanttSheet
        {
            get
            {
                return (ScheduleSheet)base.GanttSheet;
            }
        }

        /// <summary>
        /// The base container calls this factory to build its sheet. Returning another type would
        /// break the cast in GanttSheet.
        /// </summary>
        protected override GanttSheet CreateGanttSheet()
        {
            return new ScheduleSheet();
        }

        #region ActivityLayoutStyle

        /// <summary>
        /// The value lives on the sheet. DefaultValue Pretty keeps the designer from writing that
        /// value.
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
        /// Hides the inherited event of this name. Handlers go to the sheet, which raises them, and
        /// removal needs the same delegate that was added.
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
        /// The sheet raises this query for each row. Subscriptions are held by the sheet, not by
        /// this container.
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
        #endregion

        #region Events

        /// <summary>
        /// Handlers set the z-order of reservations in a row.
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
        /// Handlers lay out the reservations in a row.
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
        /// Handlers can set Cancel on the event arguments to stop a move made with the mouse.
        /// CopyReservation tells whether the action is a copy.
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
        #endregion

        #region Behavior

        /// <summary>
        /// The default is WithKeyboardOnly; the designer serializes only other values.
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
        /// Forwards to the sheet's event of the same name.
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
        /// The default is true, so the designer writes only false.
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
        /// Serialization is decided by the Reset and ShouldSerialize methods below, not by a
        /// DefaultValue.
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
        /// Private, but the designer finds it by its name. The reset is delegated to the sheet.
        /// </summary>
        void ResetMoveReservationCursor()
        {
            GanttSheet.ResetMoveReservationCursor();
        }

        /// <summary>
        /// Returns the sheet's answer on whether the cursor must be written.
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
        /// The default is true.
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
        /// Uses the same serialization pair as MoveReservationCursor.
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

        #region RowController

        /// <summary>
        /// Narrows the base property to IResourceRowController, which ScheduleChart implements. The
        /// setter accepts only that type. If another controller is assigned through the base
        /// property, the getter's cast throws InvalidCastException.
        /// </summary>
        [Category("Data")]
        [Description("The row controller of the schedule sheet.")]
        [DefaultValue(null)]
        public new IResourceRowController RowController
        {
            get { return (IResourceRowController)base.RowController; }
            set { base.RowController = value; }
        }
        #endregion
    }
}
