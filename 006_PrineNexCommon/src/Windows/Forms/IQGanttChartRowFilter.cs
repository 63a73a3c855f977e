/*
 * Decides which Gantt chart rows are shown by building one filter expression string from the
 * activity filter, the reservation filter and the activities marked Hidden in the model. Each row
 * test is then delegated to a DefaultRowFilter built from that string. The inner filter is created
 * lazily on first use and thrown away whenever either filter property is set. Setting either
 * property also raises RowFilterChanged so listeners can re-query the rows.
 */
using System;
using System.Collections.Generic;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Windows.Controls.Gantt;

namespace PrineNex.Common.Windows.Forms
{
  /// <summary>
  /// Filtert die Zeilen nach Aktivitätsfilter, Reservierungsfilter und ausgeblendeten Aktivitäten.
  /// </summary>
  public class IQGanttChartRowFilter : IRowFilter
  {
    IGanttModel _ganttModel;
    SchedulePlanningFilters _activityFilter;
    WorkPackageFilters _reservationFilter;
    DefaultRowFilter _innerFilter;

    public IQGanttChartRowFilter(IGanttModel ganttModel)
    {
      _ganttModel = ganttModel;
    }

    /// <summary>
    /// RowFilterChanged
    /// </summary>
    public event EventHandler RowFilterChanged;

    /// <summary>
    /// GanttModel
    /// </summary>
    protected IGanttModel GanttModel
    {
      get { return _ganttModel; }
    }

    /// <summary>
    /// Aktivitätsfilter
    /// </summary>
    public SchedulePlanningFilters ActivityFilter
    {
      get { return this._activityFilter; }
      set
      {
        this._activityFilter = value;
        // Clearing the cached inner filter makes the next FilterRow call rebuild it through
        // GetFilterString, so the new setting takes effect.
        this._innerFilter = null;
        OnRowFilterChanged();
      }
    }
    /// <summary>
    /// LV Filter
    /// </summary>
    public WorkPackageFilters ReservationFilter
    {
      get { return this._reservationFilter; }
      set
      {
        this._reservationFilter = value;
        this._innerFilter = null;
        OnRowFilterChanged();
      }
    }

    /// <summary>
    /// DefaultRowFilter
    /// </summary>
    protected DefaultRowFilter InnerFilter
    {
      get
      {
        if (this._innerFilter == null)
        {
          // Built once and reused for every row until a filter property is set. Hidden flags that
          // change in between are not picked up until then.
          this._innerFilter = new DefaultRowFilter(GetFilterString());
        }
        return this._innerFilter;
      }
    }

    /// <summary>
    /// FilterRow
    /// </summary>
    /// <param name="view"></param>
    /// <param name="row"></param>
    /// <returns></returns>
    public virtual bool FilterRow(TreeModelView view, object row)
    {
      return InnerFilter.FilterRow(view, row);
    }

    /// <summary>
    /// Feuert das Ereignis RowFilterChanged.
    /// </summary>
    protected virtual void OnRowFilterChanged()
    {
      if (RowFilterChanged != null)
      {
        RowFilterChanged(this, EventArgs.Empty);
      }
    }

    #region Helpers

    private string GetFilterString()
    {
      string res = string.Empty;
      // Enum values not listed here leave res empty, so no activity condition is applied.
      switch(ActivityFilter)
      {
        case SchedulePlanningFilters.CompletedPlannings:
          res = "WorkComplete == 1";
          break;
        case SchedulePlanningFilters.IncompletedPlannings:
          res = "WorkComplete != 1";
          break;
        case SchedulePlanningFilters.Milestone:
        case SchedulePlanningFilters.IsSummary:
        case SchedulePlanningFilters.Critical:
        case SchedulePlanningFilters.IsVIP:
        case SchedulePlanningFilters.IsActiveProject:
          // For these cases the enum name itself becomes the expression text, e.g. Critical yields
          // "Critical".
          res = ActivityFilter.ToString();
          break;
      }

      List<IActivity> hiddendPlannings = GanttModel != null ? GetFilterdActivities(GanttModel.Activities) : new List<IActivity>();
      // op stays empty only until the first clause is written. Later clauses are joined like
      // "WorkComplete != 1 && ID != '7' && ID != '9'".
      string op = (!string.IsNullOrEmpty(res)) ? " && " : string.Empty; ;
      foreach (IActivity pl in hiddendPlannings)
      {
        string idFilter = "ID != '" + pl.ID + "'";
        // Keeps each ID clause from appearing more than once in the expression.
        if (!res.Contains(idFilter))
        {
          res += op + idFilter;
          op = " && ";
        }
      }

      // Recomputed here because the hidden-activity loop may have written the first clause.
      op = (!string.IsNullOrEmpty(res)) ? " && " : string.Empty;
      switch(ReservationFilter)
      {
        case WorkPackageFilters.My:
          res += op + "(!IsReservation || IsMyReservation)";
          break;
        case WorkPackageFilters.No:
          res += op + "!IsReservation";
          break;
      }

      
      return res;
    }
    #endregion

    /// <summary>
    /// Walks the tree depth-first and returns every activity whose Hidden flag is set, at any
    /// depth. Children of a hidden activity are added only if they are hidden themselves.
    /// </summary>
    private List<IActivity> GetFilterdActivities(IActivityCollection activities)
    {
      List<IActivity> result = new List<IActivity>();
      foreach (IGanttActivity activity in activities)
      {
        if (activity.Hidden) result.Add((IActivity)activity);
        if (activity.ChildActivities.Count > 0)
        {
          List<IActivity> children = GetFilterdActivities(activity.ChildActivities);
          if (children.Count > 0)
          {
            result.AddRange(children);
          }
        }
      }
      return result;
    }
  }
}
