/*
 * Gantt-control view of an activity: adds project id, visibility, locking, criticality, search,
 * publication, colors, comments and document flags to IActivity. Update uses the chart's
 * PropertyValueChangedEventHandler signature for change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using PrineNex.Common.Gantt.Data;
using System.Drawing;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    public interface IGanttActivity : IActivity
    {
        event PrineNex.Common.Gantt.Windows.Forms.GanttChart.PropertyValueChangedEventHandler Update;

        Guid ProjectId { get; }
        bool Hidden { get; }
        bool ReadOnly { get; }
        bool IsReservation { get; }

        /// <summary>
        /// The only settable member here; every other added property is get-only.
        /// </summary>
        bool IsCollapsed { get; set; }

        bool IsPublication { get; }

        string PublicationInfo { get; }

        bool IsCritical { get; }

        bool IsSearchResult { get; }

        bool IsProjectSummary { get; }

        Image NodeImage { get; }

        int PositionNumber { get; }


        int? CustomColor { get; }


        int? ClusterColor { get; }


        IList CustomExpands { get; }

        bool IsLocked { get; }

        string LockedByDisplayName { get; }

        DateTime? DoneDate { get; }

        IEnumerable<string> UnreadComments { get; }

        bool HasDocuments { get; }
        bool HasPlanningReservations { get; }
    }
}
