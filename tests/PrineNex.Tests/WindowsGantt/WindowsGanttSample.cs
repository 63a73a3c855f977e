using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Tests.Gantt;

namespace PrineNex.Tests.WindowsGantt
{
    /// <summary>A scheduling model with the switches the product's charts read.</summary>
    public class PlanModel : ProjectSchedulingModel, IIQGanttModel
    {
        public bool ShowSlack { get; set; }
        public bool ShowCriticalPath { get; set; }
        public bool ShowBaseline { get; set; }
        public bool IsSorted { get; set; }
        public bool IsSorting { get; set; }
        public bool IsLoading { get; set; }

        public event EventHandler BeginScheduling;
        public event EventHandler EndScheduling;

        public override IActivity NewActivity()
        {
            return new PlanActivity(this);
        }

        public override IResource NewResource()
        {
            return new PlanResource(this);
        }

        public override IReservation NewReservation(IActivity activity, IResource resource)
        {
            return new PlanReservation(this, (SchedulingActivity)activity, (SchedulingResource)resource);
        }

        /// <summary>Design (16h) then Build (24h) then Test (8h); Docs (8h) after Design.</summary>
        public static PlanModel Project()
        {
            PlanModel model = new PlanModel { StartDate = GanttSample.Start };
            model.BeginScheduleSession();
            foreach (var task in new[] { Tuple.Create("Design", 16), Tuple.Create("Build", 24), Tuple.Create("Test", 8), Tuple.Create("Docs", 8) })
                model.Activities.Add(GanttSample.Task(model, task.Item1, task.Item2));
            GanttSample.Link(model, Find(model, "Design"), Find(model, "Build"));
            GanttSample.Link(model, Find(model, "Build"), Find(model, "Test"));
            GanttSample.Link(model, Find(model, "Design"), Find(model, "Docs"));
            model.EndScheduleSession();
            return model;
        }

        public static PlanActivity Find(IGanttModel model, string name)
        {
            return (PlanActivity)GanttSample.Find(model, name);
        }
    }

    /// <summary>A plan item as the product's charts see it; the flags are plain settable values.</summary>
    public class PlanActivity : SchedulingActivity, IGanttActivity
    {
        public PlanActivity(ProjectSchedulingModel model) : base(model)
        {
        }

        [PromptName("Name", isTree: true)]
        public override string Name { get => base.Name; set => base.Name = value; }

        [PromptName("Start")]
        public DateTime Start => StartTime;

        public event GanttChart.PropertyValueChangedEventHandler Update;
        public Guid ProjectId { get; set; }
        public bool Hidden { get; set; }
        public bool ReadOnly { get; set; }
        public bool Reservation { get; set; }
        public override bool IsReservation => Reservation;
        public bool IsCollapsed { get; set; }
        public bool IsPublication { get; set; }
        public string PublicationInfo { get; set; }
        public bool IsCritical => Critical;
        public bool IsSearchResult { get; set; }
        public bool IsProjectSummary { get; set; }
        public Image NodeImage { get; set; }
        public int PositionNumber => GanttModel.Activities.IndexOf(this);
        public int? CustomColor { get; set; }
        public int? ClusterColor { get; set; }
        public IList CustomExpands { get; set; }
        public bool IsLocked { get; set; }
        public string LockedByDisplayName { get; set; }
        public DateTime? DoneDate { get; set; }
        public IEnumerable<string> UnreadComments { get; set; }
        public bool HasDocuments { get; set; }
        public bool HasPlanningReservations { get; set; }
    }

    /// <summary>A resource row of the product's schedule chart.</summary>
    public class PlanResource : SchedulingResource, IIQResource
    {
        public PlanResource(ProjectSchedulingModel model) : base(model)
        {
        }

        public BusinessObject DataItem { get; set; }
        public Image NodeImage { get; set; }
        public bool HasChildren => ChildResources.Count > 0;
    }

    /// <summary>A reservation with the unit name the product's bar styles test.</summary>
    public class PlanReservation : SchedulingReservation
    {
        public PlanReservation(ProjectSchedulingModel model, SchedulingActivity activity, SchedulingResource resource) : base(model, activity, resource)
        {
        }

        public float ReservationUnit => Units;
    }
}
