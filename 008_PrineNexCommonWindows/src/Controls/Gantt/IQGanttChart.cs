/*
 * Extends the library Gantt chart with the application's bar styles, editing rules, owner drawing
 * and layout persistence. Style groups are built lazily. UpdateActivityBarStyles rebuilds the
 * active list from those groups and from per-color copies whenever ShowSlack, ShowCriticalPath or
 * ShowBaseline changes. Attaching a model subscribes to it and to every activity, applying each
 * activity's stored collapse state and custom color; scheduling events detach and reattach the
 * model, keeping the selection in between. Hierarchy changes check the selected rows and their
 * parents before moving them in one schedule session. Column widths and order are saved to the
 * registry on disposal and restored by AssignLayout.
 */
namespace PrineNex.Common.Windows.Controls.Gantt
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Drawing;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Windows.Forms;
  using Microsoft.Win32;

  using PrineNex.Common.Collections.Generics;
  using PrineNex.Common.Data.BusinessObjects;
  using PrineNex.Common.Resources;
  using PrineNex.Common.Threading;
  using PrineNex.Common.Utils;
  using PrineNex.Common.Windows.Configuration;
  using PrineNex.Common.Windows.Controls.Printing;
  using PrineNex.Common.Windows.Forms;
  using PrineNex.Common.Windows.Outlook;
  using PrineNex.Common.Windows.Views;
  using GarraTo.Common.Gantt.Gantt.Windows.Forms;
  using PrineNex.Common.Gantt;
  using PrineNex.Common.Gantt.Data;
  using PrineNex.Common.Gantt.Windows.Forms;
  using PrineNex.Common.Windows.Utils;

  /// <summary>
  /// Implements IIQControl on top of the library GanttChart. The fields below hold lazily built
  /// styles, brushes and drag markers, which Dispose releases along with the event subscriptions
  /// made in the constructor and while observing models.
  /// </summary>
  public class IQGanttChart : Common.Gantt.Windows.Forms.GanttChart, IIQControl
  {
    #region Events

    /// <summary>
    /// Raised through GanttTableCellClick only for single clicks that hit a table cell. The args
    /// carry the mouse data, the hit info, the row's activity and the cell value.
    /// </summary>
    public delegate void GanttCellMouseEvent(object sender, CellClickEventArgs eventArgs);
    public event GanttCellMouseEvent GanttTableCellClick;

    /// <summary>
    /// Occurs when the selection has changed
    /// </summary>
    public event TableSelectionChangedEventHandler SelectionChanged;

    /// <summary>
    /// Raised by Print after the temporary print chart is fully configured and before the print
    /// dialog opens, so handlers can still change that chart through the event args.
    /// </summary>
    public event System.EventHandler<BeforePrintEventArgs> BeforePrint;
    #endregion

    #region Constants, Fields
    /// <summary>
    /// Cached result of GetFQN; the FQN property recomputes it while it is null or empty.
    /// </summary>
    private string _fqn;

    /// <summary>
    /// Reference to the gantt model detached while scheduling
    /// </summary>
    private IGanttModel _model;

    /// <summary>
    /// Row indices that were selected when DeattachGanttModel detached the model. AttachGanttModel
    /// reselects the ones that are still in range.
    /// </summary>
    private int[] _selection;

    /// <summary>
    /// Resolved once from the hosting form by CurrentView and cleared in Dispose. The registry
    /// layout keys depend on this view's type and name.
    /// </summary>
    private IQView _currentView;

    /// <summary>
    /// Thin marker panels created on first use by GanttTableInsertLine and GanttSheetInsertLine.
    /// The drag-and-drop overrides hide both of them on drop, leave and every drag-over.
    /// </summary>
    private IQPanel _ganttTableInsertLine;

    private IQPanel _ganttSheetInsertLine;

    private IQResourceManager _resourceManager;

    private System.ComponentModel.IContainer components;

    #region Styles
    /// <summary>
    /// Random name generated on first read and then kept. This lets the standard summary-shaped
    /// style and NormalBarStyle agree on one name for the life of this control.
    /// </summary>
    private string _normalActivityBarStyleId;

    protected string NormalActivityBarStyleId
    {
      get
      {
        if (this._normalActivityBarStyleId == null)
        {
          this._normalActivityBarStyleId = Guid.NewGuid().ToString();
        }
        return this._normalActivityBarStyleId;
      }
    }

    /// <summary>
    /// Searches StandardBarStyle, building it if needed, for the style named
    /// NormalActivityBarStyleId. That is the first style added there, whose StyleFor covers normal
    /// activities that are neither project summaries nor reservations. The result is null only if
    /// that style was removed from the list.
    /// </summary>
    public IQActivityBarStyle NormalBarStyle
    {
      get
      {
        return this.StandardBarStyle.Where(bs => bs.Name == this.NormalActivityBarStyleId).FirstOrDefault();
      }
    }

    /// <summary>
    /// interactive planning for Stylecalculation (to get the IQGanttChart Object -> e.g. showSlack)
    /// </summary>
    private IGanttActivity _interactiveActivity;

    /// <summary>
    ///  ColorStyles for standard activities
    /// </summary>
    Dictionary<int?, List<Common.Gantt.Windows.Forms.ActivityBarStyle>> _activityBarStyleColors = null;

    /// <summary>
    /// ColorStyles for standard activities
    /// </summary>
    /// <value>all styles</value>
    public Dictionary<int?, List<Common.Gantt.Windows.Forms.ActivityBarStyle>> ActivityBarStyleColors
    {
      // Maps a custom color value to the non-reservation style copies that
      // AddActivityBarStyleColor built for it. UpdateActivityBarStyles re-adds every list here
      // while the critical path is hidden. The dictionary is created on first read and is not
      // cleared anywhere in this class.
      get
      {
        if (this._activityBarStyleColors == null)
        {
          this._activityBarStyleColors = new Dictionary<int?, List<Common.Gantt.Windows.Forms.ActivityBarStyle>>();
        }
        return this._activityBarStyleColors;
      }
    }

    /// <summary>
    /// ColorStyles for reservations
    /// </summary>
    Dictionary<int?, List<Common.Gantt.Windows.Forms.ActivityBarStyle>> _reservationBarStyleColors = null;

    /// <summary>
    /// ColorStyles for reservations
    /// </summary>
    /// <value>all styles</value>
    public Dictionary<int?, List<Common.Gantt.Windows.Forms.ActivityBarStyle>> ReservationBarStyleColors
    {
      // Same lazy dictionary, holding the reservation color copies from
      // AddReservationBarStyleColor, keyed by the raw color value.
      get
      {
        if (this._reservationBarStyleColors == null)
        {
          this._reservationBarStyleColors = new Dictionary<int?, List<Common.Gantt.Windows.Forms.ActivityBarStyle>>();
        }
        return this._reservationBarStyleColors;
      }
    }

    /// <summary>
    /// Style groups built once by their lazy getters and kept for the control's lifetime. Because
    /// of this, the Contains checks in UpdateActivityBarStyles compare the same instances on every
    /// rebuild.
    /// </summary>
    private List<IQActivityBarStyle> _criticalPathBarStyle;
    private List<IQActivityBarStyle> _standardBarStyle;
    private List<IQActivityBarStyle> _baselineBarStyle;
    private IQActivityBarStyle _slackBarStyle;

    /// <summary>
    /// Builds six styles on first read, in a fixed order: the normal bar, two reservation bars
    /// split at 100 allocation, a completion style, a summary bar and a milestone.
    /// AddActivityBarStyleColor and AddReservationBarStyleColor clone from this list, so changes
    /// here carry into every per-color copy created afterwards.
    /// </summary>
    public List<IQActivityBarStyle> StandardBarStyle
    {
      get
      {
        if(this._standardBarStyle == null)
        {
          //standard summary
          IQActivityBarStyle standardSummaryBarStyle = new IQActivityBarStyle();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryBarStyle).Bar.BorderColor = Color.FromArgb(196, 196, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryBarStyle).Bar.Color = Color.FromArgb(205, 205, 205);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryBarStyle).Bar.SecondColor = Color.FromArgb(196, 196, 196);
          // Named with NormalActivityBarStyleId, unlike the other styles, which get fresh random
          // names, so NormalBarStyle can find it again.
          standardSummaryBarStyle.Name = this.NormalActivityBarStyleId;
          standardSummaryBarStyle.StyleFor = "Normal && !IsProjectSummary && !IsReservation";
          // standard reservation self-allocation (OK)
          IQActivityBarStyle standardReservationSelfAllocationBarStyle = new IQActivityBarStyle(ActivityBarStyleType.Reservation);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).Bar.BorderColor = Color.FromArgb(162, 178, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).Bar.Color = Color.FromArgb(82, 173, 234);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).Bar.SecondColor = Color.FromArgb(77, 168, 229);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).Bar.TopMargin = 0.27f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).Bar.BottomMargin = 0.25f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          standardReservationSelfAllocationBarStyle.Name = System.Guid.NewGuid().ToString();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).CanEditFromProperty = true;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).CanEditToProperty = true;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).AllowConstraintLinkConnection = false;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).RightText.Value = "AllocationText";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).RightText.TextAlign = StringAlignment.Center;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).RightText.TextPosition = StringAlignment.Center;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).RightText.TextColor = Color.Black;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationSelfAllocationBarStyle).RightText.SelectionTextColor = Color.Black;
          // Reservations with an Allocation up to and including 100 use this style. For example,
          // 100 matches here, while 101 matches the external-allocation style below, which differs
          // only in its colors.
          standardReservationSelfAllocationBarStyle.StyleFor = "Normal && !IsProjectSummary && IsReservation && Allocation <= 100";

          // standard reservation external-allocation (NOT OK)
          IQActivityBarStyle standardReservationExternalAllocationBarStyle = new IQActivityBarStyle(ActivityBarStyleType.Reservation);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).Bar.BorderColor = Color.FromArgb(222, 152, 146);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).Bar.Color = Color.FromArgb(250, 175, 177);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).Bar.SecondColor = Color.FromArgb(245, 171, 172);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).Bar.TopMargin = 0.27f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).Bar.BottomMargin = 0.25f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          standardReservationExternalAllocationBarStyle.Name = System.Guid.NewGuid().ToString();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).CanEditFromProperty = true;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).CanEditToProperty = true;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).AllowConstraintLinkConnection = false;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).RightText.Value = "AllocationText";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).RightText.TextAlign = StringAlignment.Center;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).RightText.TextPosition = StringAlignment.Center;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).RightText.TextColor = Color.Black;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardReservationExternalAllocationBarStyle).RightText.SelectionTextColor = Color.Black;
          standardReservationExternalAllocationBarStyle.StyleFor = "Normal && !IsProjectSummary && IsReservation && Allocation > 100";

          // standard finished
          IQActivityBarStyle standardFinishedBarStyle = new IQActivityBarStyle(ActivityBarStyleType.CompletedThrough);          
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).Bar.BorderColor = Color.FromArgb(0, 120, 206);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).Bar.Color = Color.FromArgb(56, 164, 253);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).Bar.BottomMargin = 0.25f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).Bar.SecondColor = Color.FromArgb(0, 148, 255);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).Bar.TopMargin = 0.25f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).CanEditFromProperty = true;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).CanEditToProperty = true;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardFinishedBarStyle).AllowConstraintLinkConnection = false;
          standardFinishedBarStyle.Name = System.Guid.NewGuid().ToString();          
          // Its ToProperty is CompletedThrough, so this bar ends at the completed point instead of
          // the activity end. ParentActivityBarStyle links it to the normal bar style created
          // first.
          standardFinishedBarStyle.StyleFor = "Normal && !IsReservation";
          standardFinishedBarStyle.ToProperty = "CompletedThrough";
          standardFinishedBarStyle.ParentActivityBarStyle = standardSummaryBarStyle;

          // standard summary bar
          IQActivityBarStyle standardSummaryTemplateSummaryBarStyle = new IQActivityBarStyle();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).Bar.BorderColor = Color.FromArgb(196, 196, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).Bar.BottomMargin = 0.5f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).Bar.Color = Color.FromArgb(205, 205, 205);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).Bar.SecondColor = Color.FromArgb(196, 196, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).EndSymbol.BorderColor = Color.FromArgb(196, 196, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).EndSymbol.Color = Color.FromArgb(196, 196, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).EndSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.RightPoint;
          standardSummaryTemplateSummaryBarStyle.Name = System.Guid.NewGuid().ToString();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).StartSymbol.BorderColor = Color.FromArgb(196, 196, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).StartSymbol.Color = Color.FromArgb(196, 196, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardSummaryTemplateSummaryBarStyle).StartSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.LeftPoint;
          // Covers both summaries and project summaries. AddActivityBarStyleColor strips the " ||
          // IsProjectSummary" part from its copies, so colored summary copies apply to IsSummary
          // only.
          standardSummaryTemplateSummaryBarStyle.StyleFor = "IsSummary || IsProjectSummary";        

          // standard milestone
          IQActivityBarStyle standardMilestoneBarStyle = new IQActivityBarStyle(ActivityBarStyleType.Milestone);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardMilestoneBarStyle).Bar.BottomMargin = 1f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardMilestoneBarStyle).Bar.Color = Color.FromArgb(205, 205, 205);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardMilestoneBarStyle).Bar.SecondColor = Color.FromArgb(196, 196, 196);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardMilestoneBarStyle).Bar.TopMargin = 1f;
          standardMilestoneBarStyle.Name = System.Guid.NewGuid().ToString();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardMilestoneBarStyle).RightText.Value = "{StartTime:m}";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardMilestoneBarStyle).StartSymbol.BorderColor = Color.LightGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardMilestoneBarStyle).StartSymbol.Color = Color.Silver;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)standardMilestoneBarStyle).StartSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.Diamond;
          // Milestones use StartTime as both ends, giving a zero-length bar that is drawn as the
          // diamond start symbol with the start date as right text.
          standardMilestoneBarStyle.StyleFor = "Milestone && (!IsSummary) && !IsReservation";
          standardMilestoneBarStyle.FromProperty = "StartTime";
          standardMilestoneBarStyle.ToProperty = "StartTime";

          // The add order here is the order in which these styles enter ActivityBarStyles in
          // UpdateActivityBarStyles.
          _standardBarStyle = new List<IQActivityBarStyle>();
          _standardBarStyle.Add(standardSummaryBarStyle);
          _standardBarStyle.Add(standardReservationSelfAllocationBarStyle);
          _standardBarStyle.Add(standardReservationExternalAllocationBarStyle);
          _standardBarStyle.Add(standardFinishedBarStyle);
          _standardBarStyle.Add(standardSummaryTemplateSummaryBarStyle);
          _standardBarStyle.Add(standardMilestoneBarStyle);
        }
        return this._standardBarStyle;
      }
    }

    /// <summary>
    /// Four styles built on first read, each drawn from the Baseline properties. None of them
    /// allows editing either end or starting a constraint link, so the baseline can only be viewed.
    /// UpdateActivityBarStyles adds them only while ShowBaseline is set.
    /// </summary>
    public List<IQActivityBarStyle> BaselineBarStyle
    {
      get
      {
        if(this._baselineBarStyle == null)
        {
          // Baseline
          IQActivityBarStyle baselineBarStyle = new IQActivityBarStyle(ActivityBarStyleType.BaseLine);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineBarStyle).Bar.BorderColor = Color.LightGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineBarStyle).Bar.Color = Color.White;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineBarStyle).Bar.SecondColor = Color.WhiteSmoke;
          baselineBarStyle.Name = Guid.NewGuid().ToString();
          baselineBarStyle.FromProperty = "BaselineStartTime";
          baselineBarStyle.ToProperty = "BaselineEndTime";          
          baselineBarStyle.StyleFor = "Normal && HasBaseline";
          baselineBarStyle.AllowConstraintLinkConnection = false;
          baselineBarStyle.CanEditFromProperty = false; 
          baselineBarStyle.CanEditToProperty = false; 

          // Baseline finished
          IQActivityBarStyle baselineFinishedBarStyle = new IQActivityBarStyle(ActivityBarStyleType.BaseLine);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineFinishedBarStyle).Bar.BorderColor = Color.Gray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineFinishedBarStyle).Bar.BottomMargin = 0.25f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineFinishedBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineFinishedBarStyle).Bar.SecondColor = Color.LightGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineFinishedBarStyle).Bar.TopMargin = 0.25f;
          baselineFinishedBarStyle.Name = Guid.NewGuid().ToString();          
          // Excludes baseline milestones and baseline summaries, which have their own styles
          // below, and ends at BaselineCompletedThrough so baseline progress is shown.
          baselineFinishedBarStyle.StyleFor = "Normal && HasBaseline && !BaselineMilestone && !BaselineSummary";
          baselineFinishedBarStyle.ToProperty = "BaselineCompletedThrough";
          baselineFinishedBarStyle.FromProperty = "BaselineStartTime";          
          baselineFinishedBarStyle.AllowConstraintLinkConnection = false;
          baselineFinishedBarStyle.CanEditFromProperty = false; 
          baselineFinishedBarStyle.CanEditToProperty = false; 

          // Baseline summary
          IQActivityBarStyle baselineSummaryBarStyle = new IQActivityBarStyle(ActivityBarStyleType.BaseLine);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).Bar.BorderColor = Color.LightGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).Bar.BottomMargin = 0.5f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).Bar.Color = Color.White;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).Bar.SecondColor = Color.WhiteSmoke;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).EndSymbol.BorderColor = Color.LightGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).EndSymbol.Color = Color.WhiteSmoke;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).EndSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.RightPoint;
          baselineSummaryBarStyle.Name = Guid.NewGuid().ToString();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).StartSymbol.BorderColor = Color.LightGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).StartSymbol.Color = Color.WhiteSmoke;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineSummaryBarStyle).StartSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.LeftPoint;
          baselineSummaryBarStyle.StyleFor = "BaselineSummary && HasBaseline";
          baselineSummaryBarStyle.FromProperty = "BaselineStartTime";
          baselineSummaryBarStyle.ToProperty = "BaselineEndTime";
          baselineSummaryBarStyle.AllowConstraintLinkConnection = false;
          baselineSummaryBarStyle.CanEditFromProperty = false;
          baselineSummaryBarStyle.CanEditToProperty = false;

          // Baseline milestone
          IQActivityBarStyle baselineMilestoneBarStyle = new IQActivityBarStyle(ActivityBarStyleType.Milestone | ActivityBarStyleType.BaseLine);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineMilestoneBarStyle).Bar.BottomMargin = 1f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineMilestoneBarStyle).Bar.Color = Color.WhiteSmoke;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineMilestoneBarStyle).Bar.SecondColor = Color.LightGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineMilestoneBarStyle).Bar.TopMargin = 1f;
          baselineMilestoneBarStyle.Name = Guid.NewGuid().ToString();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineMilestoneBarStyle).RightText.Value = "{BaselineStartTime:m}";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineMilestoneBarStyle).StartSymbol.BorderColor = Color.LightGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineMilestoneBarStyle).StartSymbol.Color = Color.WhiteSmoke;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)baselineMilestoneBarStyle).StartSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.Diamond;
          // Like the current milestone style, both ends use BaselineStartTime so it renders as a
          // diamond; the type flags combine Milestone and BaseLine.
          baselineMilestoneBarStyle.StyleFor = "BaselineMilestone && HasBaseline && (!BaselineSummary)";
          baselineMilestoneBarStyle.FromProperty = "BaselineStartTime";
          baselineMilestoneBarStyle.ToProperty = "BaselineStartTime";
          baselineMilestoneBarStyle.AllowConstraintLinkConnection = false;
          baselineMilestoneBarStyle.CanEditFromProperty = false;
          baselineMilestoneBarStyle.CanEditToProperty = false;

          _baselineBarStyle = new List<IQActivityBarStyle>();
          _baselineBarStyle.Add(baselineBarStyle);
          _baselineBarStyle.Add(baselineFinishedBarStyle);
          _baselineBarStyle.Add(baselineSummaryBarStyle);
          _baselineBarStyle.Add(baselineMilestoneBarStyle);
        }
        return this._baselineBarStyle;
      }
    }

    /// <summary>
    /// Single slack style created on first read with the fixed name "Slack". It spans EndTime to
    /// the Slack property and applies only when FreeSlack is above a zero time span, so activities
    /// without free slack get no extra bar.
    /// </summary>
    public IQActivityBarStyle SlackBarStyle
    {
      get
      {
        if(this._slackBarStyle == null)
        {
          // Slack
          _slackBarStyle = new IQActivityBarStyle();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)_slackBarStyle).Bar.BorderColor = Color.DarkGray;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)_slackBarStyle).Bar.Color = Color.WhiteSmoke;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)_slackBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)_slackBarStyle).Bar.SecondColor = Color.MediumSeaGreen;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)_slackBarStyle).Bar.TopMargin = 0.75f;
          _slackBarStyle.FromProperty = "EndTime";
          _slackBarStyle.Name = "Slack";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)_slackBarStyle).RightText.Value = "FreeSlack";
          _slackBarStyle.StyleFor = "FreeSlack > #0.00:00:00#";
          _slackBarStyle.ToProperty = "Slack";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)_slackBarStyle).TextColor = Color.Black;
        }
        return _slackBarStyle;
      }
    }

    /// <summary>
    /// Four red-themed styles built on first read. While ShowCriticalPath is set,
    /// UpdateActivityBarStyles adds these instead of the per-color copies, so custom activity
    /// colors are not applied while the path is shown.
    /// </summary>
    public List<IQActivityBarStyle> CriticalPathBarStyle
    {
      get 
      {
        if(this._criticalPathBarStyle == null)
        {
          // Critical Normal
          IQActivityBarStyle criticalBarStyle = new IQActivityBarStyle();
          criticalBarStyle.FromProperty = "StartTime";
          criticalBarStyle.ToProperty = "EndTime";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalBarStyle).Bar.BorderColor = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalBarStyle).Bar.Color = Color.FromArgb(250, 56, 46);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalBarStyle).Bar.SecondColor = Color.FromArgb(237, 35, 28);
          criticalBarStyle.Name = Guid.NewGuid().ToString();
          criticalBarStyle.StyleFor = "Normal && Critical && !IsProjectSummary && !IsReservation";

          // Critical finished
          IQActivityBarStyle criticalFinishedBarStyle = new IQActivityBarStyle(ActivityBarStyleType.CompletedThrough);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalFinishedBarStyle).Bar.BorderColor = Color.FromArgb(0, 120, 206);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalFinishedBarStyle).Bar.Color = Color.FromArgb(56, 164, 253);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalFinishedBarStyle).Bar.BottomMargin = 0.25f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalFinishedBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalFinishedBarStyle).Bar.SecondColor = Color.FromArgb(0, 148, 255);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalFinishedBarStyle).Bar.TopMargin = 0.25f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalFinishedBarStyle).CanEditFromProperty = false;
          criticalFinishedBarStyle.Name = System.Guid.NewGuid().ToString();
          criticalFinishedBarStyle.ToProperty = "CompletedThrough";
          // Matches every normal critical activity, including project summaries and reservations,
          // which the plain critical style excludes. Its start cannot be dragged, and its end uses
          // the percent cursor from GanttSheet.
          criticalFinishedBarStyle.StyleFor = "Normal && Critical";
          criticalFinishedBarStyle.ToPropertyCursor = PrineNex.Common.Gantt.Windows.Forms.GanttSheet.PercentCursor;

          // Critical milestone
          IQActivityBarStyle criticalMilestoneBarStyle = new IQActivityBarStyle(ActivityBarStyleType.Milestone);
          criticalMilestoneBarStyle.FromProperty = "StartTime";
          criticalMilestoneBarStyle.ToProperty = "StartTime";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalMilestoneBarStyle).Bar.SecondColor = Color.LightSkyBlue;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalMilestoneBarStyle).Bar.TopMargin = 1f;
          criticalMilestoneBarStyle.Name = Guid.NewGuid().ToString();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalMilestoneBarStyle).StartSymbol.BorderColor = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalMilestoneBarStyle).StartSymbol.Color = Color.FromArgb(250, 56, 46);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalMilestoneBarStyle).StartSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.Diamond;
          criticalMilestoneBarStyle.StyleFor = "Milestone && Critical";
          criticalMilestoneBarStyle.FromProperty = "StartTime";
          criticalMilestoneBarStyle.ToProperty = "StartTime";

          // Critical summary
          IQActivityBarStyle criticalSummeryBarStyle = new IQActivityBarStyle();
          criticalSummeryBarStyle.FromProperty = "StartTime";
          criticalSummeryBarStyle.ToProperty = "EndTime";
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).Bar.BorderColor = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).Bar.BottomMargin = 0.5f;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).Bar.Color = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).Bar.FillStyle = Common.Gantt.Windows.Forms.ActivityBarFillStyle.Gradient2;
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).Bar.SecondColor = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).EndSymbol.BorderColor = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).EndSymbol.Color = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).EndSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.RightPoint;
          criticalSummeryBarStyle.Name = Guid.NewGuid().ToString();
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).StartSymbol.BorderColor = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).StartSymbol.Color = Color.FromArgb(237, 35, 28);
          ((Common.Gantt.Windows.Forms.ActivityBarStyle)criticalSummeryBarStyle).StartSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.LeftPoint;
          criticalSummeryBarStyle.StyleFor = "(IsSummary || IsProjectSummary) && Critical";

          _criticalPathBarStyle = new List<IQActivityBarStyle>();
          _criticalPathBarStyle.Add(criticalBarStyle);
          _criticalPathBarStyle.Add(criticalFinishedBarStyle);
          _criticalPathBarStyle.Add(criticalSummeryBarStyle);          
          _criticalPathBarStyle.Add(criticalMilestoneBarStyle);
        }
        return this._criticalPathBarStyle;
      }
    }
    #endregion

    #region Brushes
    /// <summary>
    /// Brushes are created on first use and disposed in Dispose. DrawCriticalCell uses BrushRed and
    /// DrawInactiveCell uses BrushGray for cell text.
    /// </summary>
    private SolidBrush _brushRed;
    /// <summary>
    /// Gets the brush red.
    /// </summary>
    /// <value>The brush red.</value>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SolidBrush BrushRed
    {
      get
      {
        if (this._brushRed == null)
        {
          this._brushRed = new SolidBrush(Color.IndianRed);
        }
        return this._brushRed;
      }
    }

    private SolidBrush _brushGray;
    /// <summary>
    /// Gets the brush gray.
    /// </summary>
    /// <value>The brush gray.</value>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SolidBrush BrushGray
    {
      get
      {
        if (this._brushGray == null)
        {
          this._brushGray = new SolidBrush(SystemColors.GrayText);
        }
        return this._brushGray;
      }
    }

    private SolidBrush _brushSearchResult;
    /// <summary>
    /// Gets the brush for Searchhighlighting
    /// </summary>
    /// <value>The brush.</value>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SolidBrush BrushSearchHighlightColor
    {
      get
      {
        if (this._brushSearchResult == null)
        {
          // The search highlight color is read from the current Outlook style only once; later
          // style changes do not update this cached brush.
          this._brushSearchResult = new SolidBrush(OutlookAppConfig.CurrentStyle.GetSearchHighligtColor());
        }
        return this._brushSearchResult;
      }
    }
    #endregion        

    /// <summary>
    /// Backing fields for the three display switches. Each setter forwards the new value to an
    /// IIQGanttModel before rebuilding the styles.
    /// </summary>
    private bool _showCriticalPath;
    private bool _showBaseline;
    private bool _isSlackDisplayed;

    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ShowSlack
    {
      get
      {
        return this._isSlackDisplayed;
      }
      set
      {
        // Work is done only on a real change: the model flag is set when the model is an
        // IIQGanttModel, the bar styles are rebuilt, and then the control repaints.
        if (value != this._isSlackDisplayed)
        {
          this._isSlackDisplayed = value;
          if (this.GanttModel is IIQGanttModel)
          {
            (this.GanttModel as IIQGanttModel).ShowSlack = value;
          }
          this.UpdateActivityBarStyles();
          this.Refresh();
        }
      }
    }
    #endregion Constants, Fields

    #region Properties

    /// <summary>
    /// Falls back to the shared string resources the first time it is read. Column headers and the
    /// print dialog title are looked up through it.
    /// </summary>
    public IQResourceManager ResourceManager
    {
      get
      {
        if (this._resourceManager == null)
        {
          this._resourceManager = IQResourceManager.StringResources;
        }
        return this._resourceManager;
      }
    }

    public string FQN
    {
      get
      {
        if (string.IsNullOrEmpty(this._fqn))
        {
          this._fqn = this.GetFQN();
        }
        return this._fqn;
      }
    }

    /// <summary>
    /// Created on first read, two pixels tall, with the table's width at that moment. It starts
    /// hidden and is placed on top of the table's child controls. Later table resizes do not change
    /// its width here.
    /// </summary>
    internal IQPanel GanttTableInsertLine
    {
      get
      {
        if (this._ganttTableInsertLine == null)
        {
          this._ganttTableInsertLine = new IQPanel();
          this._ganttTableInsertLine.Size = new Size(this.GanttTable.Width, 2);
          this._ganttTableInsertLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
          this._ganttTableInsertLine.Visible = false;
          this.GanttTable.Controls.Add(this._ganttTableInsertLine);
          this._ganttTableInsertLine.BringToFront();
        }
        return this._ganttTableInsertLine;
      }
    }

    /// <summary>
    /// Same as GanttTableInsertLine, but sized to and hosted by GanttSheet.
    /// </summary>
    internal IQPanel GanttSheetInsertLine
    {
      get
      {
        if (this._ganttSheetInsertLine == null)
        {
          this._ganttSheetInsertLine = new IQPanel();
          this._ganttSheetInsertLine.Size = new Size(this.GanttSheet.Width, 2);
          this._ganttSheetInsertLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
          this._ganttSheetInsertLine.Visible = false;
          this.GanttSheet.Controls.Add(this._ganttSheetInsertLine);
          this._ganttSheetInsertLine.BringToFront();
        }
        return this._ganttSheetInsertLine;
      }
    }

    /// <summary>
    /// Reads and writes the sheet's private _constraintCreationTime field by reflection. Reads
    /// return null when the field was not found, and writes are then dropped. OnSelectionChanged
    /// uses it to seed the time while the field holds DateTime.MinValue.
    /// </summary>
    private DateTime? ConstraintCreationTime
    {
      get
      {
        FieldInfo fieldInfo = ContraintDateTimeProperty;

        if (fieldInfo != null)
          return fieldInfo.GetValue(GanttSheet) as DateTime?;

        return null;
      }

      set
      {
        FieldInfo fieldInfo = ContraintDateTimeProperty;

        if (fieldInfo != null)
          fieldInfo.SetValue(GanttSheet, value);
      }
    }

    private FieldInfo _constrainCreationTimeField;

    /// <summary>
    /// The FieldInfo is cached after the first successful lookup. While GanttSheet is null, the
    /// lookup is skipped and retried on the next read. DeclaredOnly means the field must be
    /// declared on the sheet's runtime type itself, not inherited from a base class.
    /// </summary>
    private FieldInfo ContraintDateTimeProperty
    {
      get
      {
        if (_constrainCreationTimeField == null)
        {
          BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

          if (GanttSheet != null)
            _constrainCreationTimeField = GanttSheet.GetType().GetField("_constraintCreationTime", bf);
        }

        return _constrainCreationTimeField;
      }
    }

    /// <summary>
    /// Last cell reported as hovered; the setter repaints only the cells whose hover state changes.
    /// </summary>
    CellPosition hoveredCell;

    public CellPosition HoveredCell
    {
      get
      {
        return hoveredCell;
      }
      private set
      {
        // The coordinates are copied before hoveredCell is replaced, so the previous cell can
        // still be invalidated afterwards.
        CellPosition oldHoveredCell = null;
        if (hoveredCell != null)
        {
          oldHoveredCell = new CellPosition(hoveredCell.ColumnIndex, hoveredCell.RowIndex);
        }

        hoveredCell = value;
        if (oldHoveredCell != null
          && value != null
          && oldHoveredCell.ColumnIndex == hoveredCell.ColumnIndex
          && oldHoveredCell.RowIndex == hoveredCell.RowIndex)
        {
          // Hovered cell is the same as before, so we can skip invalidation...
          return;
        }

        // Example: moving from column 2 row 5 to column 3 row 5 invalidates the new cell and then
        // the old one. Setting the same coordinates again returns before any repaint.
        if (hoveredCell != null)
        {
          GanttTable.InvalidateCell(hoveredCell.RowIndex, hoveredCell.ColumnIndex);
        }

        // Only invalidate the oldHoveredCell if it is a valid cell coordinate
        // It may be invalid because the rows were already deleted
        if (oldHoveredCell != null && oldHoveredCell.RowIndex < GanttTable.RowCount)
        {
          GanttTable.InvalidateCell(oldHoveredCell.RowIndex, oldHoveredCell.ColumnIndex);
        }
      }
    }

    /// <summary>
    /// Gets or sets the index of the first visible row.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new int FirstVisibleRow
    {
      get
      {
        return base.FirstVisibleRow;
      }
      set
      {
        // Out-of-range values are ignored instead of being passed on. With 10 rows, 9 scrolls,
        // while 10 or -1 leaves the first visible row unchanged. ResetView relies on this when the
        // restored row no longer exists.
        if ((value >= 0) && (value < base.RowCount))
        {
          base.FirstVisibleRow = value;
        }
      }
    }

    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ShowCriticalPath
    {
      get
      {
        return this._showCriticalPath;
      }
      set
      {
        // Rebuilds and repaints only on a change. With the path shown, UpdateActivityBarStyles
        // swaps the per-color styles for the critical set, and IQGanttChart_DrawConstraintLink
        // recolors links between critical activities.
        if (value != this._showCriticalPath)
        {
          this._showCriticalPath = value;
          if (this.GanttModel is IIQGanttModel)
            (this.GanttModel as IIQGanttModel).ShowCriticalPath = value;
          this.UpdateActivityBarStyles();
          this.Refresh();
        }
      }
    }

    [Bindable(false), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShowBaseline
    {
      get
      {
        return this._showBaseline;
      }
      set
      {
        if (value != this._showBaseline)
        {
          this._showBaseline = value;
          if (this.GanttModel is IIQGanttModel)
            (this.GanttModel as IIQGanttModel).ShowBaseline = value;
        }
        // Unlike the other two switches, this rebuilds the styles even when the value is
        // unchanged, and it does not call Refresh.
        this.UpdateActivityBarStyles();
      }
    }
    #endregion Properties


    #region Event handling

    /// <summary>
    /// Rebuilds ActivityBarStyles from scratch unless layout is suspended. The order is: standard
    /// styles; baseline styles if shown; then either the critical set or every per-color copy; then
    /// the slack style. Finally, milestone right texts are cleared while slack is shown and
    /// otherwise reset to the milestone's start date.
    /// </summary>
    public void UpdateActivityBarStyles()
    {
      if (this.GetLayoutSuspended())
        return;
      // Removing from the end keeps the remaining indices valid during the loop.
      for (int i = this.ActivityBarStyles.Count - 1; i >= 0; i--)
      {
        this.ActivityBarStyles.RemoveAt(i);
      }
      foreach (Common.Gantt.Windows.Forms.ActivityBarStyle style in this.StandardBarStyle)
      {
        if (!this.ActivityBarStyles.Contains(style))
        {
          this.ActivityBarStyles.Add(style);
        }
      }

      // Add Baseline styles
      if (this.ShowBaseline)
      {
        // Baseline styles follow the standard ones, so they come later in the list than the normal
        // bar styles.
        foreach (Common.Gantt.Windows.Forms.ActivityBarStyle style in this.BaselineBarStyle)
        {
          if (!this.ActivityBarStyles.Contains(style))
          {
            this.ActivityBarStyles.Add(style);
          }
        }
      }

      // Add CriticalPath styles
      if (this.ShowCriticalPath)
      {
        // style only Critical Path
        foreach (Common.Gantt.Windows.Forms.ActivityBarStyle style in this.CriticalPathBarStyle)
        {
          if (!this.ActivityBarStyles.Contains(style))
          {
            this.ActivityBarStyles.Add(style);
          }
        }
      }
      else
      {
        // style the colors
        foreach (var activityBarColors in this.ActivityBarStyleColors)
        {
          // Color copies are added without a Contains check; since the list was just cleared, each
          // copy appears once.
          this.ActivityBarStyles.AddRange(activityBarColors.Value.ToArray());
        }
        foreach (var reservationBarColors in this.ReservationBarStyleColors)
        {
          this.ActivityBarStyles.AddRange(reservationBarColors.Value.ToArray());
        }
      }

      // Add Slack style
      if (ShowSlack)
      {
        if (!this.ActivityBarStyles.Contains(SlackBarStyle))
        {
          this.ActivityBarStyles.Add(SlackBarStyle);
        }

        // set the righttext 

        foreach (Common.Gantt.Windows.Forms.ActivityBarStyle style in this.ActivityBarStyles)
        {
          // While slack is shown, milestone styles get no right text.
          IQActivityBarStyle iqStyle = style as IQActivityBarStyle;
          if (iqStyle != null && iqStyle.IsMileStone)
            style.RightText.Value = string.Empty;
        }
      }
      else
      {
        foreach (Common.Gantt.Windows.Forms.ActivityBarStyle style in this.ActivityBarStyles)
        {
          IQActivityBarStyle iqStyle = style as IQActivityBarStyle;
          if (iqStyle != null && iqStyle.IsMileStone)
          {
            // Restores the label from the style's own FromProperty: "{StartTime:m}" for the
            // standard and critical milestones and "{BaselineStartTime:m}" for the baseline
            // milestone.
            style.RightText.Value = "{" + style.FromProperty + ":m}";
            style.RightText.TextColor = Color.Black;
          }
        }                      
      }
    }

    /// <summary>
    /// Cache of translucent cluster brushes keyed by the raw color integer. GetClusterBrush fills
    /// it and Dispose disposes its brushes.
    /// </summary>
    Hashtable _clusterColors = new Hashtable();

    #endregion Event handling

    #region Construction, Destruction

    /// <summary>
    /// Every activity AddActivityObserver subscribed to; Dispose unsubscribes each entry. Entries
    /// are never removed here, so an activity observed twice appears twice.
    /// </summary>
    private IList<IGanttActivity> _observedActivities = new List<IGanttActivity>();

    /// <summary>
    /// Wires the sheet's editing and interaction events, scales the sizes and registers the
    /// owner-draw handlers. The drawing style depends on the Outlook version in OutlookAppConfig.
    /// For versions other than None, 2002 and 2003, the table goes flat, gains a grid-line cell
    /// handler and uses an owner-drawn time scale.
    /// </summary>
    public IQGanttChart()
    {
      this.InitializeComponent();
      
      this.AutoColumnWidth = true;

      GanttSheet.BeforeEditActivity += new BeforeEditActivityEventHandler(this.GanttSheet_BeforeEditActivity);      
      GanttSheet.BeforeCreateConstraint += new BeforeCreateConstraintEventHandler(GanttSheet_BeforeCreateConstraint);
      GanttSheet.QueryActivityEditable += new QueryActivityEditableEventHandler(GanttSheet_QueryActivityEditable);
      GanttSheet.Paint += new PaintEventHandler(this.GanttSheet_Paint);
      GanttSheet.BeginInteraction += new EventHandler(this.GanttSheet_BeginInteraction);
      GanttSheet.EndInteraction += new EventHandler(this.GanttSheet_EndInteraction);

      // ScaleFactor
      float normalScaleFactor = ControlScaling.ScaleFactorHeight; 

      // Sizes scale with ControlScaling.ScaleFactorHeight: the header height is divided by it,
      // while bar and row heights are multiplied. With a factor of 1.25, the bar height becomes 25
      // and the row height 30.
      GanttTable.PreferredHeaderHeight = (int)Math.Round(TimeScale.PreferredHeight / normalScaleFactor);
      GanttSheet.ActivityBarHeight = (int)Math.Round(20 * normalScaleFactor);
      this.PreferredRowHeight = (int)Math.Round(24 * normalScaleFactor);

      // The column layout is saved to the registry when this Disposed event fires.
      this.Disposed += new EventHandler(this.IQGanttChart_Disposed);

      this.GanttModelChanged += this.IQGanttChart_GanttModelChanged;

      // Gantt Table
      this.GanttTableOwnerDraw = true;      
      // Registered before IQGanttChart_DrawGanttTableCell in the branch below, so when both are
      // attached the grid line is drawn after the cell content.
      this.DrawGanttTableCell += this.IQGanttChart_DrawGanttTableCell_1;

      // Constraints

      this.ConstraintsOwnerDraw = true;      
      this.DrawConstraintLink += this.IQGanttChart_DrawConstraintLink;

      // Gantt Sheet
      this.GanttSheetOwnerDraw = false;
      this.DrawGanttSheetRow += this.IQGanttChart_DrawGanttSheetRow;

      // TimeScale
      if (OutlookAppConfig.CurrentOutlookVersion != OutlookVersion.None &&
        OutlookAppConfig.CurrentOutlookVersion != OutlookVersion.Outlook2002 &&
        OutlookAppConfig.CurrentOutlookVersion != OutlookVersion.Outlook2003)
      {
        // For these styles, grid lines come from IQGanttChart_DrawGanttTableCell rather than the
        // table's grid setting, and the selection colors come from the current style.
        this.GridLineStyle = GridLineStyle.None;
        SelectionBackColor = OutlookAppConfig.CurrentStyle.GetSelectionColor();
        SelectionForeColor = Color.Black;
        FlatStyle = FlatStyle.Flat;

        this.DrawGanttTableCell += this.IQGanttChart_DrawGanttTableCell;
        this.TimeScaleOwnerDraw = true;
        DrawTimeScaleRow += IQGanttChart_DrawTimeScaleRow;
      }
      else
      {
        GridLineStyle = GridLineStyle.Solid;
        FlatStyle = FlatStyle.System;
        this.TimeScaleOwnerDraw = false;               
      }

      // Each change to the time scale rows recomputes the snap step through CheckSnapUnits.
      this.TimeScaleRowsChanged += this.IQGanttChart_TimeScaleRowsChanged;

      this.HitTestConstraintLink += this.IQGanttChart_HitTestConstraintLink;
      this.NodeStateChanged += this.IQGanttChart_NodeStateChanged;

      this.GanttTableMouseDown += IQGanttChart_GanttTableMouseDown;
      DoubleBuffered = true;
    }

    /// <inheritdoc />
    protected override GanttTable CreateGanttTable()
    {
      // The base class uses this table as GanttTable. Its selection and before-edit events are
      // hooked at creation; several methods below unhook and re-hook GanttTable_SelectionChanged
      // around bulk work.
      ActivityTable table = new ActivityTable();
      table.SelectionChanged += GanttTable_SelectionChanged;
      table.BeforeEditCell += table_BeforeEditCell;
      return table;
    }

    private void IQGanttChart_TimeScaleRowsChanged(object sender, EventArgs e)
    {
      CheckSnapUnits();
    }

    /// <summary>
    /// Builds a GanttSheetTimeIterator from the last time scale row, mapping its unit through
    /// TimeScaleUtils.GetTimeSnapUnit and keeping its step count. With no rows, or after disposal,
    /// the existing snap controller stays. GanttSheet_BeginInteraction requires the controller to
    /// be of this iterator type.
    /// </summary>
    public void CheckSnapUnits()
    {
      if (this.IsDisposed) return;

      if (this.TimeScaleRows.Count != 0)
      {
        Common.Gantt.Windows.Forms.TimeScaleRow lastRow = this.TimeScaleRows[this.TimeScaleRows.Count - 1];

        // Snap units
        Common.Gantt.TimeUnit snapUnit = Common.Windows.Utils.TimeScaleUtils.GetTimeSnapUnit(lastRow.TimeUnit);

        int snapSteps = lastRow.Steps;
        GanttSheet.SnapController = new GanttSheetTimeIterator(snapUnit, snapSteps);
      }
    }

    /// <summary>
    /// Hands the sheet to the snap iterator for the length of a drag. The cast fails if
    /// SnapController is not a GanttSheetTimeIterator, so CheckSnapUnits must have run first. When
    /// the sender is an ActivitySheet, the dragged activity is kept in _interactiveActivity.
    /// </summary>
    private void GanttSheet_BeginInteraction(object sender, EventArgs e)
    {
      Common.Gantt.Windows.Forms.GanttSheet sheet = sender as Common.Gantt.Windows.Forms.GanttSheet;
      ((GanttSheetTimeIterator)sheet.SnapController).GanttSheet = sheet;

      Common.Gantt.Windows.Forms.ActivitySheet activitySheet = sender as Common.Gantt.Windows.Forms.ActivitySheet;
      var activity = activitySheet != null ? activitySheet.InteractiveActivity as IGanttActivity : null;
      if (activity != null)
      {
        _interactiveActivity = activity;
      }
    }

    /// <summary>
    /// Undoes BeginInteraction: the iterator drops its sheet reference and the dragged activity is
    /// forgotten.
    /// </summary>
    private void GanttSheet_EndInteraction(object sender, EventArgs e)
    {
      ((GanttSheetTimeIterator)((Common.Gantt.Windows.Forms.GanttSheet)sender).SnapController).GanttSheet = null;

      if (_interactiveActivity != null)
      {
        _interactiveActivity = null;
      }
    }

    /// <summary>
    /// Sets high-quality smoothing on the Graphics of this sheet paint pass.
    /// </summary>
    private void GanttSheet_Paint(object sender, PaintEventArgs e)
    {
      e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
    }

    private void GanttSheet_QueryActivityEditable(object sender, Common.Gantt.Windows.Forms.QueryActivityEditableEventArgs e)
    {
      IGanttActivity planning = e.Activity as IGanttActivity;

      // Only ever turns editing off, for read-only activities; items that are not IGanttActivity
      // keep whatever the event args held.
      if (planning != null && planning.ReadOnly)
        e.CanEditActivity = false;
    }

    /// <summary>
    /// Builds CellClickEventArgs only when GanttTableCellClick has subscribers. Double clicks,
    /// empty tables and hits outside a cell are ignored.
    /// </summary>
    void IQGanttChart_GanttTableMouseDown(object sender, MouseEventArgs e)
    {
      if (GanttTableCellClick != null)
      {
        // handle only single clicks
        if (e.Clicks != 1)
          return;

        // The sender is the ActivityTable from CreateGanttTable; the cast throws for any other
        // sender.
        var ganttTable = (ActivityTable)sender;

        TreeTable.HitTestInfo info = ganttTable.HitTest(new Point(e.X, e.Y));

        if (ganttTable.RowCount == 0 || info.Type != TreeTable.HitTestType.Cell)
          return;

        object value = ganttTable.GetValueAt(info.Row, info.Column);
        Common.Gantt.Data.IActivity activity = ganttTable.GetActivityAt(info.Row);

        CellClickEventArgs args = new CellClickEventArgs(e, info, activity, value);
        GanttTableCellClick(sender, args);
      }
    }

    /// <summary>
    /// Validates the gantt table editor and stops editing.
    /// </summary>
    public void ValidateEditor()
    {
      GanttTable.ValidateAndStopEditing();
    }

    protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
    {
      // Drop and leave both hide the two insert lines before the base handling runs.
      this.GanttTableInsertLine.Visible = false;
      this.GanttSheetInsertLine.Visible = false;
      base.OnDragDrop(drgevent);
    }

    protected override void OnDragLeave(EventArgs e)
    {
      this.GanttTableInsertLine.Visible = false;
      this.GanttSheetInsertLine.Visible = false;
      base.OnDragLeave(e);
    }

    protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
    {
      // Returns before the base handling when the effect is None, leaving any insert line as it
      // was.
      if (drgevent.Effect == DragDropEffects.None)
        return;

      this.GanttTableInsertLine.Visible = false;
      this.GanttSheetInsertLine.Visible = false;

      // Drop-area evaluation runs only for DragDropList data on a chart that allows drops, and
      // IQGanttChartDropInfo receives the event's screen coordinates.
      if (this.AllowDrop && (drgevent.AllowedEffect != DragDropEffects.None) && drgevent.Data.GetDataPresent(typeof(DragDropList)))
      {
        IQGanttChartDropInfo dropInfo = new IQGanttChartDropInfo(this);
        dropInfo.SelectDropArea(new Point(drgevent.X, drgevent.Y));
      }

      base.OnDragOver(drgevent);
    }

    #endregion

    #region Indicators

    /// <summary>
    /// Overloads without a time add an IQCurrentDateIndicator, and those with a time add an
    /// IQDateIndicator fixed at that time. When no gradient color is given, null is passed.
    /// </summary>
    public void AddDateIndicator(Color color, System.Drawing.Drawing2D.DashStyle dashStyle, float width)
    {
      AddDateIndicator(color, null, dashStyle, width);
    }

    public void AddDateIndicator(Color color, Color? gradientColor, System.Drawing.Drawing2D.DashStyle dashStyle, float width)
    {
      IQCurrentDateIndicator dateIndicator = new IQCurrentDateIndicator();

      dateIndicator.Color = color;
      dateIndicator.GradientColor = gradientColor;
      dateIndicator.DashStyle = dashStyle;
      dateIndicator.Width = width;

      this.DateIndicators.Add(dateIndicator);
    }

    public void AddDateIndicator(DateTime dateTime, Color color, System.Drawing.Drawing2D.DashStyle dashStyle, float width)
    {
      AddDateIndicator(dateTime, color, null, dashStyle, width);
    }

    public void AddDateIndicator(DateTime dateTime, Color color, Color? gradientColor, System.Drawing.Drawing2D.DashStyle dashStyle, float width)
    {
      IQDateIndicator dateIndicator = new IQDateIndicator();

      dateIndicator.Time = dateTime;
      dateIndicator.Color = color;
      dateIndicator.GradientColor = gradientColor;
      dateIndicator.DashStyle = dashStyle;
      dateIndicator.Width = width;

      this.DateIndicators.Add(dateIndicator);
    }
    #endregion Indicators

    public void EnsureRowVisible(IActivity activity)
    {
      EnsureRowVisible(activity.ID);
    }

    public void EnsureRowVisible(Guid activityId)
    {
      EnsureRowVisible(activityId.ToString());
    }

    /// <summary>
    /// IDs are compared as strings, so the Guid overloads depend on the activity ID matching
    /// Guid.ToString output. When no row matches, nothing scrolls.
    /// </summary>
    public void EnsureRowVisible(string activityId)
    {
      int rowIndex = GetRowIndex(activityId);

      if (rowIndex > -1)
        base.EnsureRowVisible(rowIndex);
    }

    public void EditActivity(IGanttActivity activity, string columnName)
    {
      EditActivity(activity.ID, columnName);
    }
    public void EditActivity(Guid activityId, string columnName)
    {
      EditActivity(activityId.ToString(), columnName);
    }

    public void EditActivity(string activityId, string columnName)
    {
      // Column 0 is the fallback: a name that matches no column edits the first column, while a
      // matching read-only column cancels the edit entirely.
      int columnIndex = 0;

      for (int i = 0; i < GanttTable.Columns.Count; i++)
      {
        if (columnName == GanttTable.Columns[i].MappingName)
        {
          if (GanttTable.Columns[i].ReadOnly)
            return;

          columnIndex = i;
          break;
        }
      }

      int rowIndex = GetRowIndex(activityId);

      if (rowIndex > -1)
        GanttTable.EditCell(rowIndex, columnIndex);
    }

    /// <summary>
    /// Scans the rows from last to first and returns the first match found, or -1. Only indices
    /// below RowCount are checked.
    /// </summary>
    private int GetRowIndex(string activityId)
    {
      for (int i = RowCount - 1; i >= 0; i--)
      {
        IGanttActivity gn = GetActivityAt(i) as IGanttActivity;

        if (gn != null && activityId == gn.ID)
        {
          return i;
        }
      }
      return -1;
    }

    #region Drawing


    /// <summary>
    /// Fills the row with the activity's cluster color before the default row drawing. If anything
    /// throws, DrawRow is still called from the catch block.
    /// </summary>
    private void IQGanttChart_DrawGanttSheetRow(object sender, DrawGanttSheetRowEventArgs e)
    {
      try
      {
        IGanttActivity planning = this.GetValueAt(e.Row) as IGanttActivity;

        if (planning != null)
        {
          if (planning.ClusterColor != null)
          {
            Brush clusterBrush = this.GetClusterBrush(planning.ClusterColor.Value);
            e.Graphics.FillRectangle(clusterBrush, e.Bounds);            
          }
        }

        e.DrawRow();

      }
      catch (Exception)
      {
        e.DrawRow();
      }


    }

    /// <summary>
    /// Draws a Constraint Link on the Gantt Chart
    /// </summary>
    /// <param name="sender">Gantt Chart object</param>
    /// <param name="e">Event arguments like constraint and points</param>
    private void IQGanttChart_DrawConstraintLink(object sender, Common.Gantt.Windows.Forms.DrawConstraintLinkEventArgs e)
    {
      // Chooses the pen color and width. Without the critical path, links between different
      // projects are 2-pixel DodgerBlue and other links use ConstraintsColor at 1 pixel. With the
      // path shown, only links between two critical activities are red at 2 pixels.
      try
      {
        IGanttActivity fromPlanning = e.Constraint.FromActivity as IGanttActivity;
        IGanttActivity toPlanning = e.Constraint.ToActivity as IGanttActivity;

        if (fromPlanning != null && toPlanning != null)
        {            
          // set colors and witdh of constraint distinguish between in plan, between plans and critical
          if (!ShowCriticalPath)
          {
            if (fromPlanning.ProjectId != toPlanning.ProjectId)
            {
              e.Pen.Color = Color.DodgerBlue;
              e.Pen.Width = 2;
            }
            else
            {
              e.Pen.Color = this.ConstraintsColor;
              e.Pen.Width = 1;
            }
          }
          else if (toPlanning.IsCritical && fromPlanning.IsCritical)
          {
            e.Pen.Color = Color.FromArgb(250, 56, 46);
            e.Pen.Width = 2;
          }
          else
          {
            e.Pen.Color = this.ConstraintsColor;
            e.Pen.Width = 1;
          }
                    
          // The event args keep their arrow in a private _arrow field. Reflection replaces it with
          // a triangle from GetArrow at the link's last point; if the field is missing, the
          // default arrow stays.
          FieldInfo arrowFieldInfo = e.GetType().GetField("_arrow", BusinessObjectBindingFlags.InstanceFields);
          
          if (arrowFieldInfo != null)
          {
            // A three-point link ends pointing down. Otherwise, finish-finish and finish-start
            // links end pointing left and all other types point right.
            if (e.Points.Length == 3)
            {
              // end down
              PointF point = e.Points[e.Points.Length - 1];
              var arrow = GetArrow(point, ArrowDirection.Down, (int)e.Pen.Width);
              arrowFieldInfo.SetValue(e, arrow);
            }
            else
            {
              if (e.Constraint.Type == ConstraintType.FinishFinish
                || e.Constraint.Type == ConstraintType.FinishStart)
              {
                // end left
                PointF point = e.Points[e.Points.Length - 1];
                var arrow = GetArrow(point, ArrowDirection.Left, (int)e.Pen.Width);
                arrowFieldInfo.SetValue(e, arrow);
              }
              else
              {
                // end right
                PointF point = e.Points[e.Points.Length - 1];
                var arrow = GetArrow(point, ArrowDirection.Right, (int)e.Pen.Width);
                arrowFieldInfo.SetValue(e, arrow);
              }
            }
          }
        }
      }
      catch 
      { }
      finally
      {
        // Runs even after an exception, so every link is drawn with the pen as far as it was set;
        // the pen color also fills the arrow.
        e.DrawConstraintLink(e.Pen, new SolidBrush(e.Pen.Color));
      }

    }

    enum ArrowDirection
    {
      Right,
      Left,
      Top,
      Down
    }

    private PointF[] GetArrow(PointF endPoint, ArrowDirection direction)
    {
      return GetArrow(endPoint, direction, 1);
    }

    /// <summary>
    /// Returns three points: the tip at endPoint and two wing points 4 pixels back. The pen width
    /// widens one wing only. For Right at (100, 50) with width 2, the points are (100, 50), (96,
    /// 45) and (96, 54).
    /// </summary>
    private PointF[] GetArrow(PointF endPoint, ArrowDirection direction, int width)
    {
      switch (direction)
      {
        case ArrowDirection.Right:
          {
            PointF point0 = new PointF(endPoint.X, endPoint.Y);
            PointF point1 = new PointF(point0.X - 4f, point0.Y - 3 - width);
            PointF point2 = new PointF(point0.X - 4f, point0.Y + 4f);


            return new PointF[] { point0, point1, point2 };
          }
        case ArrowDirection.Left:
      {
            PointF point0 = new PointF(endPoint.X, endPoint.Y);
            PointF point1 = new PointF(point0.X + 4f, point0.Y - 3 - width);
            PointF point2 = new PointF(point0.X + 4f, point0.Y + 4f);
            return new PointF[] { point0, point1, point2 };
          }
        case ArrowDirection.Top:
      {
            PointF point0 = new PointF(endPoint.X, endPoint.Y);
            PointF point1 = new PointF(point0.X + 4, point0.Y + 4f);
            PointF point2 = new PointF(point0.X - 2 - width, point0.Y + 4f);
            return new PointF[] { point0, point1, point2 };
          }
        // Down is also the fallback for any other value.
        case ArrowDirection.Down:
        default:
          {
            
            PointF point0 = new PointF(endPoint.X, endPoint.Y);
            PointF point1 = new PointF(point0.X + 4f, point0.Y - 4);
            PointF point2 = new PointF(point0.X - 2 - width, point0.Y - 4f);

            return new PointF[] { point0, point1, point2 };
          }
      }
    }
    #endregion Drawing

    /// <summary>
    /// A new model gets activity observers and the row filter is reset. AttachGanttModel and
    /// DeattachGanttModel unhook this handler while they reassign the model, so a scheduling round
    /// trip skips both steps.
    /// </summary>
    private void IQGanttChart_GanttModelChanged(object sender, EventArgs e)
    {
      AddGanttModelObserver(this.GanttModel);
      this.ResetRowFilter();
    }

    private void IQGanttChart_Disposed(object sender, EventArgs e)
    {
      this.SaveLayoutToRegistry();
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      // The row filter is reset and the default font applied once the control is created.
      this.ResetRowFilter();
      this.Font = Common.Windows.Utils.FontUtils.DefaultFont;
    }

    private IIQGanttModel ganttModel;

    /// <summary>
    /// Subscribes to the model and every activity on each model change. Handlers on an earlier
    /// model are removed first, but activities observed twice get activity_PlanningUpdate
    /// twice.
    /// </summary>
    private void AddGanttModelObserver(IGanttModel ganttModel)
    {
      IIQGanttModel gm = ganttModel as IIQGanttModel;

      if (gm == null)
        return;

      // Handlers on the previously stored IIQGanttModel are removed before the new model is
      // stored, so only one model raises these events here. A model that is not an IIQGanttModel
      // returns earlier and leaves the previous subscription in place.
      if (this.ganttModel != null)
      {
        this.ganttModel.ActivitiesChanged -= this.model_ActivitiesChanged;
        this.ganttModel.BeginScheduling -= this.model_BeginScheduling;
        this.ganttModel.EndScheduling -= this.model_EndScheduling;
      }

      this.ganttModel = gm;

      gm.ActivitiesChanged += this.model_ActivitiesChanged;
      gm.BeginScheduling += this.model_BeginScheduling;
      gm.EndScheduling += this.model_EndScheduling;

      this.AddActivitiesObserver(ganttModel.Activities);
    }

    /// <summary>
    /// BeginScheduling detaches the model and EndScheduling reattaches it; the two must arrive as a
    /// pair for the selection to be restored.
    /// </summary>
    private void model_BeginScheduling(object sender, EventArgs e)
    {
      DeattachGanttModel();
    }

    private void model_EndScheduling(object sender, EventArgs e)
    {
      AttachGanttModel();
    }

    /// <summary>
    /// Does nothing unless DeattachGanttModel stored a model. Inside the invoked block, the
    /// model-changed and selection handlers are unhooked, so reassigning the model neither
    /// re-observes activities nor raises selection events. Collapsed rows and the saved selection
    /// are then restored. The finally block clears _model and re-hooks both handlers even if
    /// restoring fails.
    /// </summary>
    private void AttachGanttModel()
    {
      if (this._model == null)
        return;

      IQAppDomain.Invoke(() =>
      {
        try
        {
          GanttModelChanged -= IQGanttChart_GanttModelChanged;
          GanttTable.SelectionChanged -= GanttTable_SelectionChanged;

          // Attach the new ganttmodel
          GanttModel = _model;

          // Restore collapsed rows
          for (int i = 0; i < GanttTable.RowCount; i++)
          {
            // Rows are collapsed from each activity's IsCollapsed flag, which
            // IQGanttChart_NodeStateChanged keeps in step with the tree. The cast assumes every
            // row holds an IGanttActivity.
            if ((GanttTable.GetActivityAt(i) as IGanttActivity).IsCollapsed)
            {
              base.CollapseRow(i);
            }
          }

          // Restore selection
          if (_selection != null)
          {
            // Saved indices refer to the rows before scheduling. Any index at or beyond the new
            // RowCount is skipped, for example index 12 when only 10 rows remain.
            foreach (int i in _selection)
            {
              if (i < RowCount && i >= 0)
                SetSelected(i, true);
            }
          }
        }
        finally
        {
          _model = null;
          GanttTable.SelectionChanged += GanttTable_SelectionChanged;
          GanttModelChanged += IQGanttChart_GanttModelChanged;
        }
      });
    }

    private void DeattachGanttModel()
    {
      // Detaches only when called off the UI thread, that is, when InvokeRequired is true. A
      // BeginScheduling raised on the UI thread leaves the model attached, and the matching
      // AttachGanttModel then finds no stored model and does nothing.
      if (!InvokeRequired)
        return;

      IQAppDomain.Invoke(() =>
      {
        try
        {
          GanttModelChanged -= IQGanttChart_GanttModelChanged;
          GanttTable.SelectionChanged -= GanttTable_SelectionChanged;
          // The selection is captured and the model stored before GanttModel is set to null.
          _selection = GetSelection();
          _model = GanttModel;
          GanttModel = null;
        }
        finally
        {        
          GanttTable.SelectionChanged += GanttTable_SelectionChanged;
          GanttModelChanged += IQGanttChart_GanttModelChanged;
        }
      });
    }

    private void model_ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
    {
      // Only removals are handled: the former parent goes through AddActivityObserver again, which
      // reapplies its collapse state and color style and adds one more subscription.
      if (e.Action == ActivitiesAction.Remove)
      {
        IGanttActivity planningChanged = e.OldParent as IGanttActivity;
        AddActivityObserver(planningChanged);
      }
    }

    /// <summary>
    /// Cancels link creation unless both ends are IGanttActivity, neither is read-only or locked,
    /// and neither is a reservation. Only the read-only or locked case refreshes the chart before
    /// cancelling.
    /// </summary>
    void GanttSheet_BeforeCreateConstraint(object sender, BeforeCreateConstraintEventArgs e)
    {
      IGanttActivity p1 = e.FromActivity as IGanttActivity;
      IGanttActivity p2 = e.ToActivity as IGanttActivity;

      // Prohibited
      if (p1 == null || p2 == null)
      {
        e.Cancel = true;
        return;
      }

      if (p1.ReadOnly || p2.ReadOnly || p1.IsLocked || p2.IsLocked)
      {
        this.Refresh();
        e.Cancel = true;
        return;
      }

      if (p1.IsReservation || p2.IsReservation)
      {
        e.Cancel = true;
      }
    }

    void table_BeforeEditCell(object sender, BeforeEditCellEventArgs e)
    {
      IGanttActivity planning = e.Activity as IGanttActivity;

      if (planning == null)
      {
        e.Cancel = true;
        return;
      }

      // Table cell editing follows the same rule as sheet dragging: read-only, locked,
      // project-summary and publication activities cannot be edited, and neither can rows without
      // an IGanttActivity.
      if (planning.ReadOnly || planning.IsLocked || planning.IsProjectSummary || planning.IsPublication)
      {
        e.Cancel = true;
      }
    }

    void GanttSheet_BeforeEditActivity(object sender, BeforeEditActivityEventArgs e)
    {
      IGanttActivity planning = e.Activity as IGanttActivity;

      // Unlike the table handler, this refreshes the chart on every cancel.
      if (planning == null)
      {
        this.Refresh();
        e.Cancel = true;
        return;
      }

      if (planning.ReadOnly || planning.IsLocked || planning.IsProjectSummary || planning.IsPublication)
      {
        this.Refresh();
        e.Cancel = true;
      }
    }


    /// <summary>
    /// Walks the activity tree depth-first, observing each activity before its children; an empty
    /// collection ends the recursion.
    /// </summary>
    private void AddActivitiesObserver(IActivityCollection activities)
    {
      if(activities.Count == 0)
        return;

      foreach (IActivity a in activities)
      {
        AddActivityObserver(a as IGanttActivity);
        AddActivitiesObserver(a.ChildActivities);
      }
    }

    /// <summary>
    /// Applies the activity's stored collapse state and registers its custom color as a reservation
    /// or normal style before subscribing to its Update event.
    /// </summary>
    private void AddActivityObserver(IGanttActivity activity)
    {
      if(activity == null)
        return;

      if ((activity).IsCollapsed)
        this.Collapse(activity);

      if (activity.IsReservation)
      {
        AddReservationBarStyleColor(activity.CustomColor);
      }
      else
      {
        AddActivityBarStyleColor(activity.CustomColor);
      }

      activity.Update += activity_PlanningUpdate;
      _observedActivities.Add(activity);
    }

    void activity_PlanningUpdate(object sender, BusinessObjectPropertyValueChangedEventArgs e)
    {
      IGanttActivity planning = sender as IGanttActivity;

      switch (e.PropertyName)
      {
        case "CustomColor":
        {
          // A CustomColor change registers a style for the new color. A new value that is not an
          // int becomes null, which the Add methods treat as no color, so they only rebuild the
          // styles. A Publications change only repaints.
          int? color = e.NewValue is int ? (int)e.NewValue : (int?)null;

          if (planning != null && planning.IsReservation)
          {
            AddReservationBarStyleColor(color);
          }
          else
          {
            AddActivityBarStyleColor(color);
          }
        }
          break;
        case "Publications":
      {
        this.Refresh();
      }
          break;
      }
    }

    /// <summary>
    /// Raises SelectionChanged with first and last index 0, so OnSelectionChanged may seed the
    /// constraint time from row 0.
    /// </summary>
    public void ThrowSelectionChanged()
    {
      TableSelectionChangedEventArgs e = new TableSelectionChangedEventArgs(0, 0, false);
      this.OnSelectionChanged(e);
    }

    void GanttTable_SelectionChanged(object sender, TableSelectionChangedEventArgs e)
    {
      this.OnSelectionChanged(e);
    }

    /// <summary>
    /// Suppressed while an IIQGanttModel is loading. After the subscribers run, a constraint
    /// creation time still at DateTime.MinValue is set to the start of the activity at
    /// e.FirstIndex. A null reading, as when the field is missing, seeds nothing.
    /// </summary>
    protected virtual void OnSelectionChanged(TableSelectionChangedEventArgs e)
    {
      IIQGanttModel iqGanttModel = this.GanttModel as IIQGanttModel;

      if (iqGanttModel != null && iqGanttModel.IsLoading)
        return;

      if (SelectionChanged != null)
        SelectionChanged(this, e);

      if (ConstraintCreationTime == DateTime.MinValue)
      {
        IActivity activity = GetActivityAt(e.FirstIndex);
        ConstraintCreationTime = activity.StartTime;
      }
    }

    /// <summary>
    /// Selection events stay unhooked while the table is reset and the filter, sort and grouping
    /// are reapplied. The first visible row is then restored, which the FirstVisibleRow setter
    /// ignores if that row no longer exists.
    /// </summary>
    public void ResetView()
    {
      try
      {
        GanttTable.SelectionChanged -= GanttTable_SelectionChanged;
        IQAppDomain.Invoke(() =>
        {
          int oldFirstVisibleRow = FirstVisibleRow;
          GanttTable.ResetView();
          this.ApplyRowFilter(CurrentRowFilter);
          this.SortRows();
          this.SetRowGroup();

          FirstVisibleRow = oldFirstVisibleRow;
        });
      }
      finally
      {
        GanttTable.SelectionChanged += GanttTable_SelectionChanged;
      }
    }

    /// <summary>
    /// Stores the expanded state on the activity, so AttachGanttModel and AddActivityObserver can
    /// collapse it again later.
    /// </summary>
    void IQGanttChart_NodeStateChanged(object sender, NodeStateChangeEventArgs e)
    {
      IGanttActivity planning = e.Node as IGanttActivity;

      if (planning != null)
        planning.IsCollapsed = !e.Expanded;
    }

    public void ResumeView(bool resetView)
    {
      if (resetView)
        ResetView();
    }

    private void IQGanttChart_HitTestConstraintLink(object sender, HitTestConstraintLinkEventArgs e)
    {
      // Just do the default hit testing, otherwise the constraint will be som kind of magnetic
      e.DefaultHitTesting();
    }

    #region Drawing methods

    /// <summary>
    /// Draws a one-pixel line in the style's grid-line color along the bottom edge of each cell; a
    /// cell at Y 40 with height 24 gets its line at Y 63.
    /// </summary>
    public virtual void IQGanttChart_DrawGanttTableCell(object sender, DrawTableCellEventArgs e)
    {
      Color lineColor = OutlookAppConfig.CurrentStyle.GetGridLineColor();

      e.Graphics.DrawLine(new Pen(lineColor), new Point(e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1),
                            new Point(e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 1));
    }

    /// <summary>
    /// Paints the time scale with a vertical header gradient and a flat border; on any exception,
    /// the default row drawing is used.
    /// </summary>
    void IQGanttChart_DrawTimeScaleRow(object sender, Common.Gantt.Windows.Forms.DrawTimeScaleRowEventArgs e)
    {
      try
      {
        var topColor = OutlookAppConfig.CurrentStyle.GetHeaderGradientTopColor();
        var bottomColor = OutlookAppConfig.CurrentStyle.GetHeaderGradientBottomColor();
        var flatBorderColor = OutlookAppConfig.CurrentStyle.GetFlatBorderColor();

        Brush backBrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, topColor, bottomColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical);

        e.DrawRow(backBrush, new SolidBrush(e.Row.TextColor), e.Row.TextFont, new Pen(flatBorderColor));
      }
      catch
      {
        e.DrawRow();
      }
    }

    /// <summary>
    /// Chooses the cell look. Selected rows and rows without an activity draw normally, and info or
    /// image columns go through DrawCell. With the critical path shown, critical activities get red
    /// text. Otherwise, expanded summaries draw normally, while collapsed summaries and plain
    /// activities are gray once complete and red when overdue.
    /// </summary>
    private void IQGanttChart_DrawGanttTableCell_1(object sender, DrawTableCellEventArgs e)
    {
      try
      {
        if (RowCount == 0)
          return;

        IGanttActivity planning = GetValueAt(e.Row) as IGanttActivity;
        bool expanded = IsRowExpanded(e.Row);
        bool selected = IsSelected(e.Row);

        TableColumn dgColumn = e.TreeTable.Columns[e.Column];

        if (selected)
        {
          // Row is selected
          e.DrawCell();
        }
        else if (dgColumn is ImageTableColumn || dgColumn is InfoColumn)
        {
          // IsCompleted-Indicator-Column
          this.DrawCell(e, planning);
        }
        else if (planning == null)
        {
          e.DrawCell();
        }
        else if (ShowCriticalPath)
        {
          if (planning.IsCritical)
          {
            this.DrawCriticalCell(e, planning);
          }
          else
          {
            this.DrawCell(e, planning);
          }
        }

        // no CriticalPath activated
        else if (planning.IsSummary && expanded)
        {
          this.DrawCell(e, planning);
        }
        else if (planning.IsSummary)
        {
          if (planning.WorkComplete >= 1)
          {
            this.DrawInactiveCell(e, planning);
          }
          else if (planning.IsOverdue())
          {
            this.DrawCriticalCell(e, planning);
          }
          else
          {
            this.DrawCell(e, planning);
          }
        }
        else
        {
          // Example: an activity with WorkComplete 0.5 whose EndTime was yesterday draws red text.
          // At WorkComplete 1 it draws gray, whatever its end time.
          if (planning.WorkComplete < 1)
          {
            if (planning.EndTime < DateTime.Now)
            {
              this.DrawCriticalCell(e, planning);
            }
            else
            {
              this.DrawCell(e, planning);
            }
          }
          else
          {
            this.DrawInactiveCell(e, planning);
          }
        }

      }
      catch   // Hint: DO NOT write in logfile
      {
        // Errors fall back to the default drawing, and a failure there is also swallowed, so
        // painting continues.
        try
        {
          e.DrawCell();
        }
        catch (Exception)
        { }
      }
    }

    /// <summary>
    /// Background precedence is the same in all three helpers: search highlight first, then cluster
    /// color, then the default. The helpers differ only in the text brush.
    /// </summary>
    private void DrawCell(DrawTableCellEventArgs e, IGanttActivity planning)
    {
      if (planning != null && planning.IsSearchResult)
      {
        e.DrawCell(e.Bounds, BrushSearchHighlightColor, e.ForeBrush, e.Font);
      }
      else if (planning != null)
      {
        if (planning.ClusterColor != null)
        {
          Brush clusterBrush = this.GetClusterBrush(planning.ClusterColor.Value);
          e.DrawCell(e.Bounds, clusterBrush, e.ForeBrush, e.Font);
        }
        else
        {
          e.DrawCell();
        }
      }
      else
      {
        e.DrawCell();
      }
    }

    private void DrawCriticalCell(DrawTableCellEventArgs e, IGanttActivity planning)
    {
      if (planning.IsSearchResult)
      {
        e.DrawCell(e.Bounds, BrushSearchHighlightColor, BrushRed, e.Font);
      }
      else if (planning.ClusterColor != null)
      {
        Brush clusterBrush = this.GetClusterBrush(planning.ClusterColor.Value);
        e.DrawCell(e.Bounds, clusterBrush, BrushRed, e.Font);
      }
      else
      {
        e.DrawCell(e.Bounds, e.BackBrush, BrushRed, e.Font);
      }
    }

    private void DrawInactiveCell(DrawTableCellEventArgs e, IGanttActivity planning)
    {
      if (planning.IsSearchResult)
      {
        e.DrawCell(e.Bounds, BrushSearchHighlightColor, BrushGray, e.Font);
      }
      else if (planning.ClusterColor != null)
      {
        Brush clusterBrush = this.GetClusterBrush(planning.ClusterColor.Value);
        e.DrawCell(e.Bounds, clusterBrush, BrushGray, e.Font);
      }
      else
      {
        e.DrawCell(e.Bounds, e.BackBrush, BrushGray, e.Font);
      }
    }

    public Brush GetClusterBrush(int clusterColorValue)
    {
      if (_clusterColors.ContainsKey(clusterColorValue))
        return _clusterColors[clusterColorValue] as Brush;

      Color clusterColor = Color.FromArgb(clusterColorValue);
      // Brushes are cached per color value. The stored RGB is kept and alpha is set to 50 of 255,
      // so an opaque red value gives a red brush at about 20 percent opacity. The cache grows by
      // one brush for each distinct value.
      clusterColor = Color.FromArgb(50, clusterColor);

      Brush newBrush = new SolidBrush(clusterColor);
      _clusterColors.Add(clusterColorValue, newBrush);

      return newBrush;
    }

    #endregion Drawing methods

    #region Additional externaliced Gantt methodes

    /// <effects>All RowGantt will be selected.</effects>
    public void SelectAllRows()
    {
      // Selects rows 0 through RowCount - 1 in one interval; does nothing without a model or rows.
      if (this.GanttModel == null || this.RowCount == 0)
        return;

      if (this.RowCount > 0)
        this.SetSelectionInterval(0, (this.RowCount - 1));
    }

    /// <effects>Checks if multiple selection on RowGantt is available.</effects>
    /// <param name="allowGroups">Allows group selection by default</param>
    public bool IsMulitRowRowSelection(bool allowGroups)
    {
      // True once at least one activity is selected in a non-empty model. With allowGroups false,
      // any selected summary makes it false.
      bool b = this.GanttModel != null && this.GanttModel.Activities.Count > 0 && this.GetSelectedActivities().Length != 0;

      if (!allowGroups)
        foreach (IActivity p in this.GetSelectedActivities())
        {
          if (p.IsSummary)
            return false;
        }

      return b;
    }

    /// <effects>Checks if single selection on RowGantt is available.</effects>
    /// <param name="allowGroups">Allows group selection by default</param>
    public bool IsSingleRowSelection(bool allowGroups)
    {
      // Same as IsMulitRowRowSelection, but requires exactly one selected activity.
      bool b = this.GanttModel != null && this.GanttModel.Activities.Count > 0 && this.GetSelectedActivities().Length == 1;

      if (!allowGroups)
        foreach (IActivity p in this.GetSelectedActivities())
        {
          if (p.IsSummary)
            return false;
        }

      return b;
    }

    /// <effects>Get only one object of T from SelectedActivities, do not use with multiple selection.</effects>
    /// <exception cref="InvalidCastException">Throws invalid cast if element is not T.</exception>
    public T GetSelectedActivity<T>() where T : class
    {
      // Returns the first selected activity of type T, or null when none matches.
      IEnumerable<T> activities = this.GetSelectedActivities<T>();
      return (activities.Count() > 0 ? activities.ElementAt(0) : null);
    }

    /// <effects>Get every object of T from SelectedActivities.</effects>
    /// <exception cref="InvalidCastException">Throws invalid cast if element is not T.</exception>
    public IEnumerable<T> GetSelectedActivities<T>() where T : class
    {
      List<T> activities = new List<T>();

      foreach (IActivity p in this.GetSelectedActivities())
      {
        // The cast to IGanttActivity throws for selected items that are not IGanttActivity, while
        // the following as T skips those that are not T.
        T ganttActivity = (IGanttActivity)p as T;

        if (ganttActivity != null)
          activities.Add(ganttActivity);
      }

      return activities;
    }

    /// <inheritdoc />
    public void SetSelected(IEnumerable<Guid> activityIds, bool value)
    {
      if (activityIds == null)
        return;

      SetSelected(activityIds.Select(a => a.ToString()), value);
    }

    public void SetSelected(IEnumerable<IGanttActivity> activities, bool value)
    {
      if (activities == null)
        return;

      SetSelected(activities.Select(a => a.ID), value);
    }

    /// <summary>
    /// Unlike the single-ID SetSelected, this does not clear the selection first. Per-row selection
    /// events are suppressed and one ThrowSelectionChanged is raised at the end, and the last ID
    /// found becomes the current row. Unknown IDs are skipped, and an empty list returns without
    /// any event.
    /// </summary>
    private void SetSelected(IEnumerable<string> activityIds, bool value)
    {
      if (activityIds == null || activityIds.Count() == 0)
        return;

      try
      {
        GanttTable.SelectionChanged -= GanttTable_SelectionChanged;

        foreach (string activityId in activityIds)
        {
          int rowIndex = GetRowIndex(activityId);

          if (rowIndex > -1)
          {
            SetSelected(rowIndex, value);
            GanttTable.CurrentRow = rowIndex;
            EnsureRowVisible(rowIndex);
          }
        }
      }
      finally
      {
        GanttTable.SelectionChanged += GanttTable_SelectionChanged;
        ThrowSelectionChanged();
      }
    }

    /// <inheritdoc />
    public void SetSelected(IGanttActivity activity, bool value)
    {
      SetSelected(activity.ID, value);
    }

    /// <inheritdoc />
    public void SetSelected(Guid activityId, bool value)
    {
      SetSelected(activityId.ToString(), value);
    }

    /// <inheritdoc />
    public void SetSelected(string activityId, bool value)
    {
      // Clears the selection, then selects and scrolls to the matching row. When the ID is not
      // found and rows exist, row 0 is selected and scrolled to instead. Passing false for a found
      // row leaves nothing selected.
      ClearSelection();

      int rowIndex = GetRowIndex(activityId);

      if (rowIndex > -1)
      {
        SetSelected(rowIndex, value);
        GanttTable.CurrentRow = rowIndex;
        EnsureRowVisible(rowIndex);
      }
      else if (RowCount > 0)
      {
        SetSelected(0, true);
        FirstVisibleRow = 0;
      }
    }

    /// <effects>Expands all parent rows of an specified RowGantt.</effects>
    public void Expand(Guid activityId)
    {
      // Looks the activity up in the whole model tree rather than the visible rows.
      IActivity activity = GetActivity(activityId.ToString());

      if (activity != null)
      {
        ExpandParentRows(activity);
      }
    }

    /// <summary>
    /// Recurses to the root first, then expands on the way back. For a chain Root, Group, Task, the
    /// order is Root, Group, Task, so the task itself is expanded too.
    /// </summary>
    private void ExpandParentRows(IActivity activity)
    {
      if (activity.Parent != null)
        this.ExpandParentRows(activity.Parent);

      this.Expand(activity);
    }

    /// <effects>Collapses all parent rows of an specified RowGantt.</effects>
    public void Collapse(Guid activityId)
    {
      IActivity activity = GetActivity(activityId.ToString());

      if (activity != null)
      {
        CollapseParentRows(activity);
      }
    }

    /// <summary>
    /// Collapses from the root down to the activity itself, in the same order as ExpandParentRows.
    /// </summary>
    private void CollapseParentRows(IActivity activity)
    {
      if (activity.Parent != null)
        this.CollapseParentRows(activity.Parent);

      this.Collapse(activity);
    }

    private IActivity GetActivity(string activityId)
    {
      return GetActivity(base.GanttModel.Activities, activityId);
    }

    /// <summary>
    /// Depth-first search in collection order: a parent is checked before its children, and the
    /// first match wins.
    /// </summary>
    private IActivity GetActivity(IActivityCollection activities, string activityId)
    {
      foreach (IActivity activity in activities)
      {
        if (activity.ID == activityId)
          return activity;

        IActivity result = (activity.ChildActivities != null && activity.ChildActivities.Count > 0) 
          ? this.GetActivity(activity.ChildActivities, activityId) 
          : null;

        if (result != null)
          return result;
      }

      return null;
    }

    /// <effects>Save the current view of RowGantt as an specified imagefile.</effects>
    public void SaveAsPicture(string fileName, System.Drawing.Imaging.ImageFormat format)
    {
      // The selection is cleared before ToImage so no highlight appears in the file. Each
      // previously selected activity is then passed back to SetSelected.
      IActivity[] selection = GetSelectedActivities();

      ClearSelection();

      Bitmap exportBitmap = new Bitmap(ToImage());
      exportBitmap.Save(fileName, format);

      foreach (IGanttActivity selectedActivity in selection)
        SetSelected(selectedActivity, true);
    }

    public void CollapseAll()
    {
      for (int i = 0; i < RowCount; i++)
      {
        CollapseRow(i);
      }
    }

    /// <summary>
    /// Creates reservation style copies for a new color. A null, transparent or already registered
    /// color only rebuilds the styles. Each reservation style in StandardBarStyle is cloned with a
    /// rhombus start symbol in that color and its StyleFor narrowed to that color. The copies enter
    /// ActivityBarStyles at once unless the critical path is shown, and are stored for later
    /// rebuilds.
    /// </summary>
    public void AddReservationBarStyleColor(int? styleColor)
    {
      try
      {
        if (!styleColor.HasValue
          || (styleColor.HasValue && styleColor == Color.Transparent.ToArgb())
          || this.ReservationBarStyleColors.ContainsKey(styleColor))
        {
          this.UpdateActivityBarStyles();
          return;          
        }

        Color colorCode = Color.FromArgb((int)styleColor);
        this.CalculateBrightCustomColor(colorCode);

        List<Common.Gantt.Windows.Forms.ActivityBarStyle> barStyleList = new List<Common.Gantt.Windows.Forms.ActivityBarStyle>();

        foreach (IQActivityBarStyle standardBarStyle in this.StandardBarStyle)
        {
          if (standardBarStyle.IsReservation)
          {
            // Calculate StartSymbol as "Rhombus" ==> takeover of given color failed because of border!?
            Common.Gantt.Windows.Forms.ActivityBarStyle newBarStyle = standardBarStyle.Clone() as Common.Gantt.Windows.Forms.ActivityBarStyle;
            newBarStyle.StartSymbol.Shape = Common.Gantt.Windows.Forms.BarSymbolShape.Rhombus;
            newBarStyle.StartSymbol.Color = colorCode;
            newBarStyle.StartSymbol.BorderColor = colorCode;

            // Example: for a color value of 255, "Normal && !IsProjectSummary && IsReservation &&
            // Allocation <= 100" becomes the same text followed by " && (CustomColor == 255)".
            newBarStyle.StyleFor += " && (CustomColor == " + styleColor.ToString() + ")";

            if (!ShowCriticalPath)
            {
              this.ActivityBarStyles.Add(newBarStyle);
            }
            barStyleList.Add(newBarStyle);
          }
        }

        this.ReservationBarStyleColors.Add(styleColor, barStyleList);
      }
      finally
      {
      }
    }

    /// <summary>
    /// Creates non-reservation style copies for a new color, with the same early exit as the
    /// reservation version. Completion styles keep their own colors. The other copies use the color
    /// for the border and second gradient color and a brightened version for the main fill, or the
    /// reverse for light colors.
    /// </summary>
    public void AddActivityBarStyleColor(int? styleColor)
    {
      try
      {
        if (!styleColor.HasValue
          || (styleColor.HasValue && styleColor == Color.Transparent.ToArgb())
          || this.ActivityBarStyleColors.ContainsKey(styleColor))
        {
          this.UpdateActivityBarStyles();
          return;          
        }
        
        Color colorCode = Color.FromArgb((int)styleColor);

        Color brightColorCode = CalculateBrightCustomColor(colorCode);

        // if color value over 230, the source color will be set
        if (((colorCode.R + colorCode.G + colorCode.B) / 3) >= 230)
        {
          // Colors with an integer RGB average of 230 or more swap the pair, so the brightened
          // version becomes the border and second color. Example: (240, 235, 230) averages 235,
          // and its brightened (252, 247, 242) becomes colorCode. Opaque white, whose Name is
          // "ffffffff", instead keeps white and uses (230, 230, 230) as the fill.
          if (colorCode.Name == "ffffffff")
            brightColorCode = Color.FromArgb(230, 230, 230);
          else
          {
            Color tempColorCode = colorCode;
            colorCode = brightColorCode;
            brightColorCode = tempColorCode;
          }
        }

        List<Common.Gantt.Windows.Forms.ActivityBarStyle> barStyleList = new List<Common.Gantt.Windows.Forms.ActivityBarStyle>();

        foreach (IQActivityBarStyle standardBarStyle in this.StandardBarStyle)
        {
          if (!standardBarStyle.IsReservation)
          {
            Common.Gantt.Windows.Forms.ActivityBarStyle newBarStyle = standardBarStyle.Clone() as Common.Gantt.Windows.Forms.ActivityBarStyle;

            if (!standardBarStyle.IsCompletedThrough)
            {
              ((Common.Gantt.Windows.Forms.ActivityBarStyle)newBarStyle).Bar.BorderColor = colorCode;
              ((Common.Gantt.Windows.Forms.ActivityBarStyle)newBarStyle).Bar.Color = brightColorCode;
              ((Common.Gantt.Windows.Forms.ActivityBarStyle)newBarStyle).Bar.SecondColor = colorCode;
              ((Common.Gantt.Windows.Forms.ActivityBarStyle)newBarStyle).EndSymbol.BorderColor = brightColorCode;
              ((Common.Gantt.Windows.Forms.ActivityBarStyle)newBarStyle).EndSymbol.Color = colorCode;
              ((Common.Gantt.Windows.Forms.ActivityBarStyle)newBarStyle).StartSymbol.BorderColor = brightColorCode;
              ((Common.Gantt.Windows.Forms.ActivityBarStyle)newBarStyle).StartSymbol.Color = colorCode;
            }
            // Removing " || IsProjectSummary" before appending the color test turns the summary
            // copy's expression into "IsSummary && (CustomColor == 255)" for a color value of 255.
            newBarStyle.StyleFor = newBarStyle.StyleFor.Replace(" || IsProjectSummary", string.Empty);
            newBarStyle.StyleFor += " && (CustomColor == " + styleColor.ToString() + ")";

            if (!ShowCriticalPath)
            {
              this.ActivityBarStyles.Add(newBarStyle);
            }
            barStyleList.Add(newBarStyle);
          }
        }
        this.ActivityBarStyleColors.Add(styleColor, barStyleList);
      }
      finally
      {
      }
    }

    /// <summary>
    /// Deep primary and secondary colors, where one or two channels are at least 230 and the rest
    /// are 0, map to fixed brighter colors; for example, (240, 0, 0) gives (255, 40, 20).
    /// </summary>
    private Color CalculateBrightCustomColor(Color _color)
    {
      int rColor = _color.R;
      int gColor = _color.G;
      int bColor = _color.B;

      if ((rColor >= 230) && (gColor == 0) && (bColor == 0))                  // deep red
        return Color.FromArgb(255, 40, 20);
      else if ((rColor == 0) && (gColor >= 230) && (bColor == 0))             // deep green
        return Color.FromArgb(40, 255, 20);
      else if ((rColor == 0) && (gColor == 0) && (bColor >= 230))             // deep blue
        return Color.FromArgb(20, 40, 255);
      else if ((rColor >= 230) && (bColor >= 230) && (gColor == 0))           // deep pink
        return Color.FromArgb(255, 100, 255);
      else if ((gColor >= 230) && (bColor >= 230) && (rColor == 0))           // deep aqua
        return Color.FromArgb(100, 255, 255);
      else if ((rColor >= 230) && (gColor >= 230) && (bColor == 0))           // deep yellow
        return Color.FromArgb(255, 255, 100);

      // Otherwise, zero channels become 50 and each channel grows by 5 percent, rounded to even
      // and capped at 255. Example: (100, 0, 200) becomes (105, 52, 210), since 50 gains
      // Math.Round(2.5) = 2.
      if (rColor == 0) rColor = 50;
      if (gColor == 0) gColor = 50;
      if (bColor == 0) bColor = 50;

      double highlightValue = 5;
      rColor += (int)Math.Round((rColor / 100d) * highlightValue);
      gColor += (int)Math.Round((gColor / 100d) * highlightValue);
      bColor += (int)Math.Round((bColor / 100d) * highlightValue);

      if (rColor > 255) rColor = 255;
      else if (rColor == 0) rColor = 35;

      
      if (gColor > 255) gColor = 255;
      else if (gColor == 0) gColor = 35;

      
      if (bColor > 255) bColor = 255;
      else if (bColor == 0) bColor = 35;

      return Color.FromArgb(rColor, gColor, bColor);
    }

    /// <summary>
    /// Operations accepted by ChangeNodeHierarchy; each one maps to a single GanttTable call per
    /// movable activity.
    /// </summary>
    public enum HierarchyChanges
    {
      Indent,
      Outdent,
      MoveDown,
      MoveUp,
    }


    /// <summary>
    /// Removes any column sort and picks the movable selected activities. It checks their current
    /// or intended parents, then applies the change to each activity inside a schedule session with
    /// drawing suspended. Failures during the moves become an Error result rather than an
    /// exception.
    /// </summary>
    public HierarchyChangeResult ChangeNodeHierarchy(HierarchyChanges change)
    {
      // Column sorting is incompatible with the hierarchy change algorithm,
      // so we remove any column sort upon hierarchy changes
      if (CurrentRowSorter != DefaultRowSorter)
      {
        this.ResetRowSorter();
      }

      IEnumerable<IGanttActivity> activities = GetMovableActivities(change);

      if (change == HierarchyChanges.Indent)
      {
        // Publications are only indented below summary activities
        var publications = activities.Where(a => a.IsPublication);

        // If any publication would land under a non-summary parent, every publication is dropped
        // from the indent, not just that one; the other activities still move.
        if (publications.Count() > 0
          && GetIntendedParents(change, publications).Any(p => p != null && !p.IsSummary))
        {
          activities = activities.Where(a => !a.IsPublication);
        }
      }

      // When nothing is movable, for example only read-only rows or project summaries selected for
      // an indent, the result is InvalidSelection.
      if (activities.Count() == 0)
        return new HierarchyChangeResult(HierarchyChangeResults.InvalidSelection);

      var intendedParents = GetIntendedParents(change, activities);

      // When the parent checks fail, an indent blocked by reservations under a target parent
      // returns HasWorkPackages with those parents. An outdent reports Success without moving
      // anything, and every other case is InvalidSelection.
      if (!AllowParentChange(change, intendedParents))
      {
        if (change == HierarchyChanges.Indent)
        {
          var invalidParents = intendedParents
            .Where(p => p != null && p.ChildActivities.OfType<IGanttActivity>().Any(a => a.IsReservation));

          if (invalidParents.Count() > 0)
          {
            return new HierarchyChangeResult(HierarchyChangeResults.HasWorkPackages, invalidParents);
          }
        }
        else if (change == HierarchyChanges.Outdent)
        {
          return new HierarchyChangeResult(HierarchyChangeResults.Success);
        }
        return new HierarchyChangeResult(HierarchyChangeResults.InvalidSelection);
      }
     
      // Drawing and view updates stay suspended through all the moves and are resumed in finally,
      // followed by one selection-changed event to re-sync other controls.
      this.SuspendDrawing();
      this.BeginUpdateView();

      try
      {
        GanttTable.SelectionChanged -= GanttTable_SelectionChanged;

        foreach (var activity in activities)
        {
          // Remove the constraints between the activity (or its children) and the parents
          this.RemoveContraintsOnHierarchyChange(activity, intendedParents);

          switch (change)
          {
            case HierarchyChanges.Indent:
              GanttTable.IndentNode(activity);
              break;
            case HierarchyChanges.Outdent:
              GanttTable.OutdentNode(activity);
              break;
            case HierarchyChanges.MoveDown:
              GanttTable.MoveDown(activity);
              break;
            case HierarchyChanges.MoveUp:
              GanttTable.MoveUp(activity);
              break;
          }
        }
        return new HierarchyChangeResult(HierarchyChangeResults.Success);
      }
      catch (Exception exception)
      {
        return new HierarchyChangeResult(HierarchyChangeResults.Error, exception);
      }
      finally
      {
        this.EndUpdateView();
        this.ResumeDrawing();
        GanttTable.SelectionChanged += GanttTable_SelectionChanged;
        // Fire a SelectionChangedEvent to re-sync the selection with other controls
        this.ThrowSelectionChanged();
      }
    }

    /// <summary>
    /// Row indices are sorted ascending, then reversed for Outdent and MoveDown so lower rows are
    /// handled first; a selection of [5, 2, 3] becomes [2, 3, 5] for Indent and [5, 3, 2] for
    /// MoveDown. The returned query is deferred, so each enumeration re-reads the activities at
    /// those indices from the table and applies AllowChildChange again.
    /// </summary>
    private IEnumerable<IGanttActivity> GetMovableActivities(HierarchyChanges change)
    {
      int[] selection = GanttTable.GetSelection();
      Array.Sort(selection);

      if (change == HierarchyChanges.Outdent || change == HierarchyChanges.MoveDown)
      {
        Array.Reverse(selection);
      }
      
      return selection
        .Select(s => GanttTable.GetValueAt(s) as IGanttActivity)
        .Where(a => AllowChildChange(change, a));      
    }

    /// <summary>
    /// For an indent, each activity's target is its previous sibling, unless that sibling is itself
    /// being indented, in which case the sibling's target is reused. Example: with siblings A, B, C
    /// and both B and C selected, B maps to A and C also maps to A. First children get no entry.
    /// Other changes return the current parents, with null for top-level rows.
    /// </summary>
    private IEnumerable<IGanttActivity> GetIntendedParents(HierarchyChanges change, IEnumerable<IGanttActivity> activities)
    {
      if (change == HierarchyChanges.Indent)
      {
        var newParents = new Dictionary<IGanttActivity, IGanttActivity>();
        foreach (IGanttActivity activity in activities)
        {
          object o = GanttTable.GetParent(activity);
          int tempIndx = GanttTable.GetIndexOfChild(o, activity);

          if (tempIndx != 0)
          {
            IGanttActivity p = GanttTable.GetChild(o, tempIndx - 1) as IGanttActivity;
            if (!newParents.ContainsKey(p))
            {
              newParents.Add(activity, p);
            }
            else
            {
              newParents.Add(activity, newParents[p]);
            }
          }
        }
        // Only distinct targets are returned, so each parent is checked once.
        return newParents.Values.Distinct();
      }
      else return activities.Select(a => GanttTable.GetParent(a) as IGanttActivity).Distinct();
    }

    /// <effects>Checks whether the indent/outdent is possible on the child.</effects>
    /// <param name="change">Name of the direction of change</param>
    /// <param name="activity">Child of tree which should be changed</param>
    private bool AllowChildChange(HierarchyChanges change, IGanttActivity activity)
    {
      // Read-only activities never move. Reservations and project summaries can still move up or
      // down, but cannot change level.
      if (activity.ReadOnly)
        return false;

      if ((change == HierarchyChanges.Outdent || change == HierarchyChanges.Indent)
        && (activity.IsReservation || activity.IsProjectSummary))
      {
        return false;
      }

      return true;
    }

    /// <effects>Checks whether the indent/outdent is possible on the new parent.</effects>
    /// <param name="change">Name of the direction of change</param>
    /// <param name="parents">Distinct parents for the given activities (except for indenting where it's the new parent node of the respective activity)</param>
    private bool AllowParentChange(HierarchyChanges change, IEnumerable<IGanttActivity> parents)
    {
      // Any read-only parent blocks every change. An outdent also needs each parent to exist and
      // to be neither a project summary nor a reservation. An indent also rejects a missing
      // target, publication parents and parents that already hold reservation children.
      if (parents.Any(p => p != null && p.ReadOnly))
        return false;
      if (change == HierarchyChanges.Outdent)
      {
        if (parents.Any(p => p == null || p.IsProjectSummary || p.IsReservation))
        {
          return false;
        }
      }
      else if (change == HierarchyChanges.Indent)
      {
        if (parents.Any(p => p == null || p.IsProjectSummary || p.IsReservation || p.IsPublication 
          || p.ChildActivities.OfType<IGanttActivity>().Any(a => a.IsReservation)))
        {
          return false;
        }
      }
      return true;
    }

    /// <inheritdoc />
    public void BeginUpdateView()
    {
      // Opens a schedule session on an IIQGanttModel and begins updates on the table and the
      // chart. Every call must be paired with EndUpdateView, which closes them in the same order.
      var ganttModel = this.GanttModel as IIQGanttModel;
      if (ganttModel != null)
      {
        ganttModel.BeginScheduleSession();
      }

      var gt = this.GanttTable;
      if (gt != null)
      {
        gt.BeginUpdate();
      }

      this.BeginUpdate();
    }

    /// <inheritdoc />
    public void EndUpdateView()
    {
      var ganttModel = this.GanttModel as IIQGanttModel;
      if (ganttModel != null)
      {
        ganttModel.EndScheduleSession();
      }

      var gt = this.GanttTable;
      if (gt != null)
      {
        gt.EndUpdate();
      }

      this.EndUpdate();
    }

    /// <effects>Removes constraints when changing node hierachy (indent/outdent).</effects>
    private void RemoveContraintsOnHierarchyChange(IActivity activity, IEnumerable<IActivity> parents)
    {
      // Collects links from each non-null parent to the activity or a descendant, and links from
      // those back to the parent. It then removes them with one RemoveRange on the activity's
      // model, so the parents' constraint collections are not changed while they are being read.
      var constraintsToDelete = new List<IConstraint>();
      foreach (IActivity p in parents)
      {
        if (p != null)
        {
          constraintsToDelete.AddRange(p.FromConstraints.OfType<IConstraint>().Where(c => activity == c.ToActivity || GanttModelUtil.IsAnAncestorActivity(activity, c.ToActivity)));
          constraintsToDelete.AddRange(p.ToConstraints.OfType<IConstraint>().Where(c => activity == c.FromActivity || GanttModelUtil.IsAnAncestorActivity(activity, c.FromActivity)));
        }
      }
      if (constraintsToDelete.Count > 0)
        activity.GanttModel.Constraints.RemoveRange(constraintsToDelete.ToArray());
    }

    /// <effects>Show outlinelevel 1,2,3 of treeview.</effects>
    public void OutlineLevel(int level)
    {
      // A positive level shows that many outline levels, while zero or a negative value expands
      // everything. An IndexOutOfRangeException from the table is swallowed, and EndUpdate runs in
      // finally.
      if (GanttTable == null)
        return;

      this.BeginUpdate();
      try
      {
        // show the exact determined levels
        if (level > 0)
          this.GanttTable.ShowOutlineLevel(level);
          // show all levels
        else
          this.GanttTable.ExpandAll();
      }
      catch (IndexOutOfRangeException)
      {
        // work on project close when call function on this bevaviour
      }
      finally
      {
        this.EndUpdate();
      }
    }

    /// <summary>
    /// Marks the IIQGanttModel as sorting during the sort, and as sorted unless the default sorter
    /// was chosen. OnSorted clears only the sorting flag.
    /// </summary>
    protected override void OnSorting(string sorter)
    {
      base.OnSorting(sorter);
      SetGanttModelSortingState(true);
      SetGanttModelSortedState(sorter != DefaultRowSorter);
    }    
    
    protected override void OnSorted(string sorter)
    {
      base.OnSorted(sorter);
      SetGanttModelSortingState(false);
    }

    private void SetGanttModelSortedState(bool isSorted)
    {
      IIQGanttModel iqGanttModel = GanttModel as IIQGanttModel;
      if (iqGanttModel != null)
        iqGanttModel.IsSorted = isSorted;
    }

    private void SetGanttModelSortingState(bool isSorting)
    {
      IIQGanttModel iqGanttModel = GanttModel as IIQGanttModel;
      if (iqGanttModel != null)
        iqGanttModel.IsSorting = isSorting;
    }

    #endregion Additional GanttChart methodes

    #region TimeGrids

    /// <summary>
    /// Adds a hatched range in the given color with a transparent background and ShowOnTop off.
    /// </summary>
    public void AddTimeRangeGrid(DateTime startTime, DateTime endTime, Color foreColor, System.Drawing.Drawing2D.HatchStyle hatchStyle)
    {      
      Common.Gantt.Windows.Forms.TimeRangeGrid grid = new Common.Gantt.Windows.Forms.TimeRangeGrid();
      grid.StartTime = startTime;
      grid.EndTime = endTime;
      grid.UseHatch = true;
      grid.BackColor = Color.Transparent;
      grid.ShowOnTop = false;
      grid.HatchStyle = hatchStyle;
      grid.ForeColor = foreColor;

      this.TimeGrids.Add(grid);
    }

    /// <summary>
    /// Prints the chart through IQGanttPrintDocument into the graphics supplied by MetafileHelper,
    /// which places the drawing on the clipboard as vector data.
    /// </summary>
    public void CopyAsVectorToClipboard()
    {
      MetafileHelper.CopyGDItoVectorClipboard(this,
        (g) =>
        {
          IQPrintController pc = new IQPrintController(g); 
          System.Drawing.Printing.PrintDocument pd = new IQGanttPrintDocument(this);
          pd.PrintController = pc;
          pd.Print();
        }
      );
    }

    #endregion

    /// <inheritdoc />
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IQView CurrentView
    {
      get
      {
        // Searches the hosting form only until a view is found. If the form is not an IQView, the
        // field stays null and every later read searches again.
        if (_currentView == null)
        {
          var form = FindForm() as IQView;
          if (form != null)
          {
            _currentView = form.CurrentView;
          }
        }

        return _currentView;
      }
    }

    /// <summary>
    /// Lock and Unlock only toggle the table's ReadOnly flag; sheet dragging is decided separately
    /// by GanttSheet_BeforeEditActivity.
    /// </summary>
    public void Lock()
    {
      GanttTable.ReadOnly = true;
    }

    public void Unlock()
    {
      GanttTable.ReadOnly = false;
    }

    #region Registry

    /// <summary>
    /// Restores the column widths and order saved by SaveLayoutToRegistry. The key is built from
    /// the view type's namespace, the view name and this control's name: for namespace N, view V
    /// and control G it is "N.V.G_GanttChartColumns". A missing view, a non-binary value or
    /// unreadable data leaves the layout unchanged.
    /// </summary>
    private void LoadLayoutFromRegistry()
    {
      if (CurrentView == null)
        return;

      var rk = ControlConfiguration.GetRKDefaults();
      var key = CurrentView.GetType().Namespace + "." + CurrentView.Name + "." + this.Name + "_GanttChartColumns";
      var data = rk.GetValue(key);

      if (data is Byte[])
      {
        List<KeyValuePair<string, int>> binList = null;
        try
        {
          binList = BinaryUtils.DeserializeObject<List<KeyValuePair<string, int>>>((byte[])data);
        }
        catch (Exception)
        { }
        if (binList == null)
          return;

        for (int i = 0; i < binList.Count; i++)
        {
          string key2 = binList[i].Key;
          int val = binList[i].Value;

          // Each saved column is matched by mapping name, given its saved width and moved to its
          // saved position; with a saved order [Name, Start], Name moves to index 0 and then Start
          // to 1. Unknown names are skipped, and moves outside the column range are not made.
          TableColumn[] columns = base.TableColumns.FindColumnsByMappingName(key2);
          TableColumn column = columns.Length != 0 ? columns[0] : null;

          if (column != null)
          {
            column.Width = val;
            int srcIndex = base.TableColumns.IndexOf(column);
            int targetIndex = i;

            if((this.TableColumns.Count > targetIndex) && (this.TableColumns.Count > srcIndex))
              base.TableColumns.Move(srcIndex, targetIndex);
          }
        }

        // CreateHeaderColumns looks up TableColumnCollection which is not valid until we do this
        // mostly an issue when restoring column layouts after a resourceassignment refresh
        GanttTable.CreateHeaderColumns();
      }
    }

    /// <summary>
    /// Writes each column's mapping name and width in current display order as a binary value under
    /// the key LoadLayoutFromRegistry reads. Nothing is saved without a current view.
    /// </summary>
    private void SaveLayoutToRegistry()
    {
      if (CurrentView == null)
        return;

      var rk = ControlConfiguration.GetRKDefaults();

      List<KeyValuePair<string, int>> binList = new List<KeyValuePair<string, int>>();

      for (int i = 0; i < this.TableColumns.Count; i++)
      {
        TableColumn column = this.TableColumns[i];
        KeyValuePair<string, int> val = new KeyValuePair<string, int>(column.MappingName, column.Width);
        binList.Add(val);
      }

      byte[] data = BinaryUtils.SerializeObject(binList);
      var key = CurrentView.GetType().Namespace + "." + CurrentView.Name + "." + this.Name + "_GanttChartColumns";
      rk.SetValue(key, data, RegistryValueKind.Binary);
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Unsubscribes from the model, the activities and this control's own events, and disposes
    /// brushes, styles, columns and menus. Model and activity handlers are removed before
    /// base.Dispose, while the view reference is released and the menus disposed after it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (this.DateIndicators != null)
      {
        this.DateIndicators.Clear();
      }
      if(this.ActivityBarStyles != null)
      {
        this.ActivityBarStyles.Dispose();
      }

      if (ganttModel != null)
      {
        ganttModel.ActivitiesChanged -= this.model_ActivitiesChanged;
        ganttModel.BeginScheduling -= this.model_BeginScheduling;
        ganttModel.EndScheduling -= this.model_EndScheduling;

        ganttModel = null;
      }
      if (this.GanttSheet != null)
      {
        this.GanttSheet.BeforeEditActivity -= this.GanttSheet_BeforeEditActivity;
        this.GanttSheet.BeforeEditActivity -= this.GanttSheet_BeforeEditActivity;
        this.GanttSheet.ShowEditingToolTips = false;
      }

      // Each recorded subscription is removed once, so an activity listed twice has both of its
      // handlers removed.
      foreach (IGanttActivity observedActivity in _observedActivities)
      {
        observedActivity.Update -= activity_PlanningUpdate;
      }

      #region Disposing Brushes

      if (_brushRed != null)
      {
        _brushRed.Dispose();
      }

      if (_brushGray != null)
      {
        _brushGray.Dispose();
      }

      if (_brushSearchResult != null)
      {
        _brushSearchResult.Dispose();
      }

      // Cluster brushes are disposed but stay in the cache table.
      foreach (DictionaryEntry de in _clusterColors)
      {
        Brush b = de.Value as Brush;
        if (b != null)
          b.Dispose();
      }
      #endregion Disposing Brushes


      this.HitTestConstraintLink -= this.IQGanttChart_HitTestConstraintLink;
      this.NodeStateChanged -= this.IQGanttChart_NodeStateChanged;
      this.GanttModelChanged -= this.IQGanttChart_GanttModelChanged;

      // always remove drawing events before disposing
      this.DrawGanttTableCell -= this.IQGanttChart_DrawGanttTableCell_1;
      this.DrawConstraintLink -= this.IQGanttChart_DrawConstraintLink;
      this.DrawTimeScaleRow -= IQGanttChart_DrawTimeScaleRow;

      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      // dispose of the custom CellBound
      foreach (Common.Gantt.Windows.Forms.ActivityBarStyle style in this.ActivityBarStyles)
      {
        style.Dispose();
      }

      // Dispose columns
      foreach (TableColumn column in this.TableColumns)
      {
        column.Dispose();
      }

      //Dispose TreeTable
      base.Dispose(disposing);

      // Dispose gantt chart
      _currentView = null;

      if (this.ContextMenu != null)
        this.ContextMenu.Dispose();
      this.ContextMenu = null;

      if (this.ContextMenuStrip != null && !this.ContextMenuStrip.IsDisposed)
        this.ContextMenuStrip.Dispose();
      this.ContextMenuStrip = null;
    }
    #endregion

    #region IQ-WorkingCalendar

    public void LoadWorkingCalendar()
    {
      // clear calendar (not completed on delete project)
      for (var i = TimeGrids.Count; i > 1; i--)
      {
        // Keeps only the first time grid; with four grids, the loop removes indices 3, 2 and 1.
        // The first grid is then drawn on top using the data context, and a 50 percent hatched
        // working-times grid with no calendar is appended. Finally, every working-times grid,
        // including earlier ones, is set to use the data context.
        TimeGrids.RemoveAt(i - 1);
      }

      AutoGrid = true;

      if (TimeGrids.Count > 0)
      {
        TimeGrids[0].ShowOnTop = true;
        TimeGrids[0].UseDataContext = true;
      }

      var grid = new Common.Gantt.Windows.Forms.WorkingTimesGrid();
      grid.ForeColor = Color.FromArgb(242, 242, 242);
      grid.ShowOnTop = false;
      grid.UseHatch = true; // 50%
      grid.HatchStyle = System.Drawing.Drawing2D.HatchStyle.Percent50;
      grid.MinStripSize = 20;
      grid.Calendar = null;

      grid.UseDataContext = true;
      this.TimeGrids.Add(grid);

      foreach (var tempGrid in TimeGrids)
      {
        if (tempGrid is Common.Gantt.Windows.Forms.WorkingTimesGrid)
        {
          ((Common.Gantt.Windows.Forms.WorkingTimesGrid)tempGrid).UseDataContext = true;
        }
      }
    }

    #endregion


    public IGanttActivity GetActivityAt(Point screenPoint)
    {
      // Returns null when the point is outside the client area or the table hit is not a cell.
      IGanttActivity activity = null;

      Point clientPoint = this.PointToClient(screenPoint);
      // The client point is checked against the client area. Points right of the splitter
      // hit-test the sheet; others use the table cells.
      if (this.ClientRectangle.Contains(clientPoint))
      {
        if (clientPoint.X > this.SplitterPosition)
        {
          Point sheetPoint = this.GanttSheet.PointToClient(screenPoint);

          activity = this.GanttSheet.HitTest(sheetPoint).Activity as IGanttActivity;

          return activity;
        }
        else
        {
          Point tablePoint = this.GanttTable.PointToClient(screenPoint);
          TreeTable.HitTestInfo hit = this.GanttTable.HitTest(tablePoint);

          if (hit.Type == TreeTable.HitTestType.Cell)
          {
            activity = this.GanttTable.GetActivityAt(hit.Row) as IGanttActivity;
          }
        }
      }

      return activity;
    }

    /// <summary>
    /// With throwEvents false, the handler is removed from GanttTable.SelectionChanged while the
    /// selection is cleared, and re-added in finally.
    /// </summary>
    public void ClearSelection(bool throwEvents)
    {
      try
      {
        if (!throwEvents)
        {
          GanttTable.SelectionChanged -= GanttTable_SelectionChanged;
        }

        this.ClearSelection();
      }
      finally
      {
        if (!throwEvents)
        {
          GanttTable.SelectionChanged += GanttTable_SelectionChanged;
        }
      }
    }

    /// <summary>
    /// Rebuilds the table columns for type T in this order: an info column, one column per property
    /// carrying PromptNameAttribute in the layout's default order, then the custom expand columns.
    /// Any saved registry layout is applied last and overrides widths and order.
    /// </summary>
    public void AssignLayout<T>(IQGanttChartViewDefaultLayout defaultLayout) where T : IGanttActivity
    {
      try
      {
        GanttTable.Columns.Clear();

        var infoColumn = this.GetInfoColumn();
        GanttTable.Columns.Add(infoColumn);

        // get active columns and sort
        PropertyInfo[] properties = typeof(T).GetProperties(BusinessObjectBindingFlags.InstanceProperties);

        foreach (var property in GetOrderedProperties(defaultLayout, properties))
        {
          PromptNameAttribute attribute = Attribute.GetCustomAttribute(property, typeof(PromptNameAttribute)) as PromptNameAttribute;

          if (attribute != null)
          {
            // Tree attributes take precedence over images: a tree property gets a TreeColumn even
            // if its type is an image.
            bool isImage = property.PropertyType == typeof(Image) || property.PropertyType == typeof(Bitmap);
            TableColumn newColumn = null;

            // Tree field
            if (attribute.IsTree)
              newColumn = new TreeColumn();
            else if (isImage)
              newColumn = new ImageTableColumn();
            else
              newColumn = new TableColumn();

            newColumn.ShowToolTip = true;
            newColumn.VerticalTextAlignment = StringAlignment.Center;
            newColumn.MappingName = attribute.Name;
            newColumn.Width = defaultLayout.GetDefaultWidth(attribute.Name);
            newColumn.ReadOnly = !defaultLayout.IsEditableColumn(attribute.Name);
            newColumn.Format = defaultLayout.GetFormat(attribute.Name);
            newColumn.HorizontalTextAlignment = defaultLayout.GetAlignment(attribute.Name);
            newColumn.AllowSort = attribute.AllowSort;

            // Resources are applied before the type-specific alignment below, which may replace
            // the alignment taken from the layout.
            ApplyColumnResources(newColumn);

            // DateTime column alignment
            if (property.PropertyType == typeof(DateTime))
            {
              newColumn.HorizontalTextAlignment = StringAlignment.Far;
              // The current culture is cloned so its format can be changed. Setting the long time
              // pattern to the short one makes date columns show the culture's short time form
              // wherever the long one would be used.
              DateTimeFormatInfo format = ((CultureInfo)CultureInfo.CurrentCulture.Clone()).DateTimeFormat;
              format.LongTimePattern = format.ShortTimePattern;
              newColumn.FormatInfo = format;
            }
            else if (isImage || property.PropertyType == typeof(bool))
            {
              newColumn.HorizontalTextAlignment = StringAlignment.Center;
              newColumn.VerticalTextAlignment = StringAlignment.Center;
            }

            this.GanttTable.Columns.Add(newColumn);
          }
        }

        // add custom expand fields
        this.AssignCustomFieldLayout<T>();

        this.LoadLayoutFromRegistry();
      }
      finally
      {
        this.ResumeLayout();
      }
    }

    private void AssignCustomFieldLayout<T>() where T:IGanttActivity
    {
      using (ProjectSchedulingModel model = new ProjectSchedulingModel())
      {
        // Creates a throwaway T on a new ProjectSchedulingModel, so T needs a public constructor
        // taking that model. Each custom expand becomes a read-only, zero-width column named by
        // its default primary key. These columns are right-aligned for currency and integers and
        // centered for booleans, and the splitter is adjusted afterwards.
        T activity = (T)Activator.CreateInstance(typeof(T), new object[] { model });

        if (activity.CustomExpands != null)
        {
          foreach (ICustomExpand customExpand in activity.CustomExpands)
          {
            TableColumn columnManExp = new GarraTo.Common.Gantt.Gantt.Windows.Forms.ExpandFieldTableColumn();
            columnManExp.ShowToolTip = true;
            columnManExp.VerticalTextAlignment = StringAlignment.Center;
            columnManExp.MappingName = customExpand.CustomExpandDefault.PrimaryKeyValue.ToString();

            columnManExp.ReadOnly = true;
            columnManExp.Width = 0;
            columnManExp.HeaderText = customExpand.DisplayName;

            if (OutlookAppConfig.CurrentStyle.IsUpperCaseCaption())
              columnManExp.HeaderText = columnManExp.HeaderText.ToUpper();

            if (customExpand.Type == DataTypes.Currency
              || customExpand.Type == DataTypes.Int)
            {
              columnManExp.HorizontalTextAlignment = StringAlignment.Far;
            }
            else if (customExpand.Type == DataTypes.Bool)
            {
              columnManExp.HorizontalTextAlignment = StringAlignment.Center;
            }
            
            this.GanttTable.Columns.Add(columnManExp);
          }
        }
      }
      this.AdjustSplitter();
    }

    private InfoColumn GetInfoColumn()
    {
      // AssignLayout adds this column first; it is 50 wide, read-only and mapped to IsDoneImage.
      InfoColumn column = new InfoColumn();
      column.HorizontalTextAlignment = StringAlignment.Near;
      column.MappingName = "IsDoneImage";
      column.ReadOnly = true;
      column.ShowToolTip = true;
      column.VerticalTextAlignment = StringAlignment.Center;
      column.Width = 50;

      this.ApplyColumnResources(column);

      return column;
    }

    /// <summary>
    /// Header text comes from the string resource "PLANNING_GANTTCHART_HEADER_" plus the
    /// upper-cased mapping name, for example "PLANNING_GANTTCHART_HEADER_STARTTIME" for StartTime,
    /// and falls back to the mapping name. The same key is used for an optional header image, and
    /// the text is upper-cased when the current style asks for it.
    /// </summary>
    private void ApplyColumnResources(TableColumn column)
    {
      // GET HEADER TEXT
      var key = "PLANNING_GANTTCHART_HEADER_" + column.MappingName.ToUpper();

      if (ResourceManager.Contains(key))
      {
        column.HeaderText = ResourceManager.GetString(key);
      }
      else
      {
        column.HeaderText = column.MappingName;
      }

      if (OutlookAppConfig.CurrentStyle.IsUpperCaseCaption())
        column.HeaderText = !string.IsNullOrEmpty(column.HeaderText) ? column.HeaderText.ToUpper() : string.Empty;

      // GET COLUMN IMAGE
      if (IQResourceManager.ImagesResources.Contains(key))
      {
        column.HeaderImage = IQResourceManager.ImagesResources.GetImage(key);
      }
    }

    /// <summary>
    /// Layout defaults come first, in their listed order, followed by all remaining properties in
    /// reflection order; default names without a matching property are skipped. Example: defaults
    /// [Name, Start] with properties [ID, Start, Name] give [Name, Start, ID].
    /// </summary>
    private List<PropertyInfo> GetOrderedProperties(IQGanttChartViewDefaultLayout defaultLayout, PropertyInfo[] properties)
    {
      List<PropertyInfo> orderedProperties = new List<PropertyInfo>();
      foreach (var column in defaultLayout.GetDefaultColumns())
      {
        var property = properties.FirstOrDefault(p => p.Name == column);
        if (property != null)
          orderedProperties.Add(property);
      }
      orderedProperties.AddRange(properties.Where(p => !orderedProperties.Contains(p)));

      return orderedProperties;
    }

    public TableColumn GetTableColumn(string mappingName)
    {
      // Returns the first column with that mapping name, or null.
      return this.GanttTable.Columns.FirstOrDefault(c => c.MappingName == mappingName);
    }

    /// <summary>
    /// Calls to this method compile only in DEBUG builds. It writes an XML resource file, named
    /// with an underscore plus FQN in the resource directory, listing header keys that have no
    /// resource yet, with the mapping name as the value. The file is deleted when nothing is
    /// missing.
    /// </summary>
    [Conditional("DEBUG")]
    protected void FindMissingResources()
    {
      bool missingResources = false;
      string resourcePath = ResourceManager.ResourceDirectory + "\\_" + FQN + ".xml";

      using (FileStream fs = new FileStream(resourcePath, FileMode.Create))
      {
        using (System.Resources.IResourceWriter rw = new XmlResourceWriter(fs))
        {
          foreach (TableColumn column in this.GanttTable.Columns)
          {
            string key = "PLANNING_GANTTCHART_HEADER_" + column.MappingName.ToUpper();
            if (!ResourceManager.Contains(key))
            {
              rw.AddResource(key, column.MappingName);
              missingResources = true;
            }
          }
          rw.Generate();
          rw.Close();
        }

        fs.Close();
      }

      if (!missingResources)
        File.Delete(resourcePath);
    }

    /// <summary>
    /// Gets the indent target parent of the given activity.
    /// </summary>
    /// <param name="activity">The activity.</param>
    /// <returns>Returns the new parent (if it exists) of the given activity. Otherwise null is returned.</returns>
    public IGanttActivity GetIndentTargetActivity(IGanttActivity activity)
    {
      // The previous sibling under the same parent, which an indent would make the new parent; the
      // first child has none, so the result is null.
      object o = GanttTable.GetParent(activity);
      int indx = GanttTable.GetIndexOfChild(o, activity);

      return indx == 0 ? null : GanttTable.GetChild(o, indx - 1) as IGanttActivity;
    }

    public void Print(string documentHeader, string projectName, string projectNumber, string userName)
    {
      // Temporary chart for printing
      IQGanttChart printChart = new IQGanttChart();
      // Builds a separate chart on this model with the current sorter, filter, grouping and cloned
      // columns. Its first time grid shows the seven days from now, and the working calendar is
      // loaded. BeforePrint handlers can then adjust it before it goes to the print dialog, and
      // the temporary chart is disposed when the dialog is disposed.
      printChart.CurrentRowSorter = this.CurrentRowSorter;
      printChart.RowHeadersVisible = false;
      printChart.GanttTable.EditingNavigation = false;
      printChart.ConstraintLinkStyle = ConstraintLinkStyle.RightAngle;
      printChart.ConstraintsColor = Color.Black;
      printChart.GanttModel = GanttModel;

      printChart.SortRows(CurrentRowSorter, true);
      printChart.ApplyRowFilter(CurrentRowFilter);
      printChart.SetRowGroup(CurrentRowGroup);

      // The print chart's columns are replaced with clones, so it does not hold this chart's
      // column instances.
      printChart.TableColumns.Clear();

      foreach (TableColumn column in TableColumns)
      {
        TableColumn clone = CloneColumn(column);
        printChart.TableColumns.Add(clone);
      }

      printChart.PerformLayout();

      if (printChart.TimeGrids.Count > 0)
      {
        Common.Gantt.Windows.Forms.TimeControl tc = printChart.TimeGrids[0].TimeControl;
        tc.FirstVisibleTime = DateTime.Now;
        tc.LastVisibleTime = DateTime.Now.AddDays(7);
        tc.ForeColor = System.Drawing.Color.FromArgb(242, 242, 242);
      }
      printChart.LoadWorkingCalendar();

      if (BeforePrint != null)
        BeforePrint(this, new BeforePrintEventArgs(printChart));

      // Open print-dialog
      IQPrintDialog pd = new IQPrintDialog(ResourceManager.GetString("PlanningPrintDialog_Header"));

      pd.Print(printChart, documentHeader, projectName, projectNumber, userName);

      pd.Disposed += delegate(object sender, EventArgs args)
      {
        printChart.Dispose();
      };
    }

    /// <summary>
    /// Requires a public parameterless constructor on the column type. Copies every readable and
    /// writable property returned for BusinessObjectBindingFlags.InstanceProperties. Null values
    /// leave the new column's defaults in place, and setters that throw are skipped.
    /// </summary>
    private TableColumn CloneColumn(TableColumn column)
    {
      Type columnType = column.GetType();

      TableColumn newColumn = Activator.CreateInstance(columnType) as TableColumn;

      foreach (var property in columnType.GetProperties(BusinessObjectBindingFlags.InstanceProperties))
      {
        if (property.CanWrite && property.CanRead)
        {
          object value = property.GetValue(column, null);

          if (value != null)
          {
            try
            {
              property.SetValue(newColumn, value, null);
            }
            catch (Exception)
            { }
          }
        }
      }

      return newColumn;
    }

    #region InitializeComponent

    /// <summary>
    /// Sets the visible duration to 5 days 13 hours between BeginInit and EndInit.
    /// </summary>
    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();

      this.VisibleDuration = System.TimeSpan.Parse("5.13:00:00");

      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    #region GanttCellMouseEvents

    /// <summary>
    /// Payload of GanttTableCellClick; its properties are set only by the constructor.
    /// </summary>
    public class CellClickEventArgs
    {
      public CellClickEventArgs(MouseEventArgs me, PrineNex.Common.Windows.Forms.TreeTable.HitTestInfo info, IActivity activity, object value)
      {
        MouseEvents = me;
        Info = info;
        Activity = activity;
        Value = value;
      }
      public System.Windows.Forms.MouseEventArgs MouseEvents { get; private set; }

      public PrineNex.Common.Windows.Forms.TreeTable.HitTestInfo Info { get; private set; }

      public IActivity Activity { get; private set; }

      public object Value { get; private set; }
    }
    #endregion

  }
}
