/*
 * Computes a project schedule over a model's activity tree with the critical path method, and
 * levels work resources by pushing activities later. ComputeCriticalPath runs a forward pass for
 * early dates and a backward pass for late dates. When as-late-as-possible activities exist it
 * runs a second forward pass, then writes start and end times and slack. LevelResources sweeps a
 * level date forward through candidate activities sorted by start time. At each date it finds an
 * overallocated work resource and adds LevelingDelay to one activity. It then re-runs the forward
 * pass only for invalidated activities, and finishes with a full critical path run. Hashtables
 * keyed by activity act as visited sets and memo caches, and most are cleared before and after
 * each pass so no stale marks carry over.
 */
using System;
using System.Collections;

namespace PrineNex.Common.Gantt.Data
{
    /// <summary>
    /// Every Hashtable here is keyed by the activity or resource object, so lookups follow that
    /// type's Equals and GetHashCode. Several tables store the key as its own value so a non-null
    /// lookup means "present".
    /// </summary>
    internal sealed class Scheduler
    {
        private readonly ProjectSchedulingModel _model;
        /// <summary>
        /// Latest early finish seen in the forward pass, seeded with the model start date. The
        /// backward pass uses it as the default late finish, and Schedule hands it to the model as
        /// the end date.
        /// </summary>
        public DateTime _projectEnd;
        /// <summary>
        /// When true, ComputeEarlyStart only recomputes activities in _invalidatedActivities and
        /// keeps stored dates for the rest. It skips cycle detection and writes StartTime and
        /// EndTime at once through ScheduleActivity.
        /// </summary>
        private bool _partialEarlyStartComputation;
        /// <summary>
        /// Memo set for one forward pass, so each activity's early dates are computed once even
        /// when reached through several parents or constraints.
        /// </summary>
        private readonly Hashtable _earlyStartComputed = new Hashtable();
        /// <summary>
        /// Memo set for one backward pass; same role as the early-start set.
        /// </summary>
        private readonly Hashtable _lateFinishComputed = new Hashtable();
        /// <summary>
        /// Activities on the current forward-pass recursion path; meeting one again means the
        /// constraints loop back on themselves.
        /// </summary>
        private readonly Hashtable _computed = new Hashtable();
        /// <summary>
        /// Cache of merged outgoing constraint arrays per activity, built lazily by
        /// GetFromConstraints and dropped by Init, End and nothing else.
        /// </summary>
        private readonly Hashtable _fromConstraints = new Hashtable();
        /// <summary>
        /// Cache of merged incoming constraint arrays per activity, built lazily by
        /// GetToConstraints.
        /// </summary>
        private readonly Hashtable _toConstraints = new Hashtable();
        /// <summary>
        /// Preorder index per activity set by InitLeveling; LevelingComparer uses it as the last
        /// tie-break so sorting is deterministic.
        /// </summary>
        private readonly Hashtable _IDS = new Hashtable();
        /// <summary>
        /// Activities whose early dates must be recomputed because a leveling delay may have moved
        /// them; entries are removed as each is recomputed.
        /// </summary>
        private readonly Hashtable _invalidatedActivities = new Hashtable();
        /// <summary>
        /// Transitive predecessors per activity, including predecessors of its descendants; an
        /// activity with none has no entry here.
        /// </summary>
        private readonly Hashtable _cumululatedPredecessors = new Hashtable();
        /// <summary>
        /// Visited marker for ComputePredecessors, needed because activities with no predecessors
        /// never get an entry in the predecessor table.
        /// </summary>
        private readonly Hashtable _cumulatedPredComputed = new Hashtable();
        /// <summary>
        /// Transitive successors per activity, including its descendants and their successors;
        /// every visited activity gets an entry, possibly an empty array.
        /// </summary>
        private readonly Hashtable _cumululatedSucessors = new Hashtable();
        /// <summary>
        /// Per activity, a HybridDictionary from resource to summed reserved units, filled lazily
        /// by GetDemand during one leveling run.
        /// </summary>
        private readonly Hashtable _demands = new Hashtable();

        public Scheduler(ProjectSchedulingModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Model calendar, used for the working time between dates when computing slack.
        /// </summary>
        private WorkCalendar Calendar => _model.Calendar;


        /// <summary>
        /// Clears the constraint caches so the next pass rebuilds them from the activities' current
        /// constraint collections, and drops any leftover invalidation marks.
        /// </summary>
        internal void Init()
        {
            _fromConstraints.Clear();
            _toConstraints.Clear();
            _invalidatedActivities.Clear();
        }

        /// <summary>
        /// Same clearing as Init, so cached constraint arrays do not outlive the run that built
        /// them.
        /// </summary>
        internal void End()
        {
            _fromConstraints.Clear();
            _toConstraints.Clear();
            _invalidatedActivities.Clear();
        }


        /// <summary>
        /// The order of passes matters. The backward pass reads _projectEnd and EarlyFinish from
        /// the first forward pass. The second forward pass, with as-late-as-possible handling,
        /// reads LateStart and LateFinish that only the backward pass sets. Schedule comes last
        /// because it copies the final dates into StartTime and EndTime and computes slack from
        /// both passes.
        /// </summary>
        public void ComputeCriticalPath(bool doAsLate)
        {
            var hasAsLate = ComputeEarlyStart(false);
            ComputeLateFinish();
            if (hasAsLate)
            {
                ComputeEarlyStart(true);
            }
            Schedule();
        }


        /// <summary>
        /// Storing the activity as its own value lets IsComputing test membership by reference
        /// comparison with the stored entry.
        /// </summary>
        private void SetComputing(IActivity a, bool val)
        {
            if (val)
            {
                _computed[a] = a;
            }
            else
            {
                _computed.Remove(a);
            }
        }

        private bool IsComputing(IActivity a)
        {
            return _computed[a] == a;
        }

        private bool EarlyStartComputed(IActivity a)
        {
            return _earlyStartComputed[a] != null;
        }

        private void SetEarlyStartComputed(IActivity a)
        {
            _earlyStartComputed[a] = a;
        }

        private bool LateFinishComputed(IActivity a)
        {
            return _lateFinishComputed[a] != null;
        }

        private void SetLateFinishComputed(IActivity a)
        {
            _lateFinishComputed[a] = a;
        }

        /// <summary>
        /// Returns the activity's own outgoing constraints followed by all of its ancestors'
        /// outgoing constraints. The parent's array already holds the grandparent's, so recursion
        /// covers the whole chain. Example: 1 own constraint, 2 on the parent and 1 on the
        /// grandparent give an array of 4, in the order child, parent, grandparent. The result is
        /// cached and the same array is returned on later calls, so callers must not modify it.
        /// </summary>
        private SchedulingConstraint[] GetFromConstraints(IActivity a)
        {
            var cached = (SchedulingConstraint[])_fromConstraints[a];
            if (cached != null)
            {
                return cached;
            }
            ICollection fromConstraints = a.FromConstraints;
            ICollection result;
            if (a.Parent == null)
            {
                result = fromConstraints;
            }
            else
            {
                var parentConstraints = GetFromConstraints(a.Parent);
                // A parent with no inherited constraints adds nothing, so the activity's own
                // collection is used as is.
                if (parentConstraints.Length != 0)
                {
                    if (fromConstraints.Count != 0)
                    {
                        var combined = new SchedulingConstraint[fromConstraints.Count + parentConstraints.Length];
                        fromConstraints.CopyTo(combined, 0);
                        parentConstraints.CopyTo(combined, fromConstraints.Count);
                        result = combined;
                    }
                    else
                    {
                        result = parentConstraints;
                    }
                }
                else
                {
                    result = fromConstraints;
                }
            }
            // Always copies into a fresh typed array, even for a root activity, so the cache never
            // holds the activity's live collection.
            var constraints = new SchedulingConstraint[result.Count];
            result.CopyTo(constraints, 0);
            _fromConstraints[a] = constraints;
            return constraints;
        }


        /// <summary>
        /// Mirror of GetFromConstraints for incoming constraints: own first, then inherited from
        /// ancestors, cached per activity.
        /// </summary>
        private SchedulingConstraint[] GetToConstraints(IActivity a)
        {
            var cached = (SchedulingConstraint[])_toConstraints[a];
            if (cached != null)
            {
                return cached;
            }
            ICollection toConstraints = a.ToConstraints;
            ICollection result;
            if (a.Parent == null)
            {
                result = toConstraints;
            }
            else
            {
                var parentConstraints = GetToConstraints(a.Parent);
                if (parentConstraints.Length != 0)
                {
                    if (toConstraints.Count != 0)
                    {
                        var combined = new SchedulingConstraint[toConstraints.Count + parentConstraints.Length];
                        toConstraints.CopyTo(combined, 0);
                        parentConstraints.CopyTo(combined, toConstraints.Count);
                        result = combined;
                    }
                    else
                    {
                        result = parentConstraints;
                    }
                }
                else
                {
                    result = toConstraints;
                }
            }
            var constraints = new SchedulingConstraint[result.Count];
            result.CopyTo(constraints, 0);
            _toConstraints[a] = constraints;
            return constraints;
        }

        /// <summary>
        /// Full forward pass over every top-level activity; recursion reaches children and
        /// predecessors from there. Returns true if any activity reached uses, or depends on, an
        /// as-late-as-possible constraint. The finally block clears the memo and path sets even
        /// when a cycle exception escapes, so a later pass starts clean.
        /// </summary>
        private bool ComputeEarlyStart(bool secondPass)
        {
            var hasAsLate = false;
            _computed.Clear();
            _earlyStartComputed.Clear();
            try
            {
                // Project end restarts at the model start date, then grows to the largest early
                // finish computed in this pass.
                _projectEnd = _model.StartDate;
                var activities = _model.Activities;
                var count = activities.Count;
                for (var i = 0; i < count; i++)
                {
                    hasAsLate = ComputeEarlyStart((SchedulingActivity)activities[i], secondPass) | hasAsLate;
                }
                return hasAsLate;
            }
            finally
            {
                _computed.Clear();
                _earlyStartComputed.Clear();
            }
        }

        /// <summary>
        /// Marks the activity and every ancestor, so summary activities above a moved task also get
        /// their spans recomputed.
        /// </summary>
        private void InvalidateEarlyStartRec(SchedulingActivity a)
        {
            while (a != null)
            {
                _invalidatedActivities[a] = a;
                a = (SchedulingActivity)a.Parent;
            }
        }

        /// <summary>
        /// Marks the activity, each transitive successor and their ancestors. It reads the
        /// successor table built by ComputeSucessors, so it must run after InitLeveling has filled
        /// that table.
        /// </summary>
        private void InvalidateEarlyStart(SchedulingActivity a)
        {
            if (a == null)
            {
                return;
            }
            InvalidateEarlyStartRec(a);
            var successors = (SchedulingActivity[])_cumululatedSucessors[a];
            var successorCount = successors.Length;
            for (var i = 0; i < successorCount; i++)
            {
                InvalidateEarlyStartRec(successors[i]);
            }
        }

        /// <summary>
        /// Partial forward pass after a leveling delay. It invalidates the delayed activity and its
        /// dependents, then recomputes non-summary invalidated activities whose current StartTime
        /// is at or before t. Later ones stay marked for the next date in LevelResources. The keys
        /// are copied into a list first because ComputeEarlyStart removes entries from
        /// _invalidatedActivities while the list is walked.
        /// </summary>
        private void ReComputeEarlyStart(SchedulingActivity a, DateTime t)
        {
            try
            {
                _partialEarlyStartComputation = true;
                _earlyStartComputed.Clear();
                InvalidateEarlyStart(a);
                var invalidated = new ArrayList(_invalidatedActivities.Keys);
                var count = invalidated.Count;
                for (var i = 0; i < count; i++)
                {
                    var activity = (SchedulingActivity)invalidated[i];
                    if (!activity.IsSummary && activity.StartTime <= t)
                    {
                        ComputeEarlyStart(activity, false);
                    }
                }
            }
            finally
            {
                _earlyStartComputed.Clear();
                _partialEarlyStartComputation = false;
            }
        }

        /// <summary>
        /// Computes EarlyStart and EarlyFinish for one activity, first computing whatever it
        /// depends on: children for a summary, predecessors through incoming constraints otherwise.
        /// Returns whether any as-late-as-possible activity was met below it. asLateAsPossible
        /// selects the second-pass rule, where as-late-as-possible children and predecessors
        /// contribute their late dates instead of their early ones.
        /// </summary>
        private bool ComputeEarlyStart(SchedulingActivity a, bool asLateAsPossible)
        {
            if (EarlyStartComputed(a))
            {
                return false;
            }
            // In a partial pass an activity that was not invalidated keeps its stored dates;
            // marking it computed stops it from being visited again in this pass.
            if (_partialEarlyStartComputation && _invalidatedActivities[a] == null)
            {
                SetEarlyStartComputed(a);
                return false;
            }
            var hasAsLate = false;
            // Cycle detection runs only in full passes: reaching an activity already on the
            // recursion path aborts the pass with BadConstraintPathException.
            if (!_partialEarlyStartComputation)
            {
                if (IsComputing(a))
                {
                    throw new BadConstraintPathException("Cyclic constraint path detected.");
                }
                SetComputing(a, true);
            }
            // Extreme seeds so the first min/max comparison always takes the child's or
            // constraint's date; a summary with no children keeps these extremes.
            var start = DateTime.MaxValue;
            var finish = DateTime.MinValue;
            // A summary spans its children: earliest child start to latest child finish. Example:
            // children early Mon–Wed and Tue–Fri give Mon–Fri. In the second pass an
            // as-late-as-possible child contributes its LateStart and LateFinish.
            if (a.IsSummary)
            {
                var childActivities = a.ChildActivities;
                var count = childActivities.Count;
                for (var i = 0; i < count; i++)
                {
                    var child = (SchedulingActivity)childActivities[i];
                    hasAsLate = (ComputeEarlyStart(child, asLateAsPossible) | hasAsLate);
                    // The flag is raised both when something below the child is
                    // as-late-as-possible and when the child itself is.
                    hasAsLate = (hasAsLate || child.Constraint == ActivityConstraintType.AsLateAsPossible);
                    if (asLateAsPossible && child.Constraint == ActivityConstraintType.AsLateAsPossible)
                    {
                        var date = child.LateStart;
                        if (date < start)
                        {
                            start = date;
                        }
                        date = child.LateFinish;
                        if (date > finish)
                        {
                            finish = date;
                        }
                    }
                    else
                    {
                        var date = child.LeveledEarlyStart;
                        if (date < start)
                        {
                            start = date;
                        }
                        date = child.EarlyFinish;
                        if (date > finish)
                        {
                            finish = date;
                        }
                    }
                }
            }
            else
            {
                // Zero-duration activities are not moved to the next working time, so they can sit
                // exactly on a predecessor's finish or on the project start.
                var zeroDuration = a.Duration.Ticks == 0L;
                var toConstraints = GetToConstraints(a);
                var constraintCount = toConstraints.Length;
                // Seed dates by constraint type. As soon and as late as possible start at the
                // first working time at or after the project start. The start-on, finish-on and
                // no-earlier-than types seed at MinValue and leave the date to
                // ApplyConstraintStart and ApplyConstraintEnd. The no-later-than types seed like
                // as-soon-as-possible, except that a zero-duration activity keeps the raw start
                // date.
                switch (a.Constraint)
                {
                    case ActivityConstraintType.AsSoonAsPossible:
                    case ActivityConstraintType.AsLateAsPossible:
                        start = a.NextWorkingTime(_model.StartDate);
                        finish = a.AddWorkDuration(start, a.Duration);
                        break;
                    case ActivityConstraintType.FinishNoEarlierThan:
                    case ActivityConstraintType.StartNoEarlierThan:
                    case ActivityConstraintType.FinishOn:
                    case ActivityConstraintType.StartOn:
                        start = DateTime.MinValue;
                        finish = DateTime.MinValue;
                        break;
                    case ActivityConstraintType.FinishNoLaterThan:
                    case ActivityConstraintType.StartNoLaterThan:
                        start = (zeroDuration ? _model.StartDate : a.NextWorkingTime(_model.StartDate));
                        finish = a.AddWorkDuration(start, a.Duration);
                        break;
                }
                // Each incoming constraint can only push start and finish later, because every
                // case takes a maximum. Example: with working hours 8–17, an end-to-start
                // predecessor finishing Tue 17:00 with no lag gives a start of Wed 8:00 after
                // NextWorkingTime.
                for (var j = 0; j < constraintCount; j++)
                {
                    var constraint = toConstraints[j];
                    var predecessor = (SchedulingActivity)constraint.FromActivity;
                    var type = constraint.Type;
                    hasAsLate = (ComputeEarlyStart(predecessor, asLateAsPossible) | hasAsLate);
                    var predecessorAsLate = predecessor.Constraint == ActivityConstraintType.AsLateAsPossible;
                    hasAsLate |= predecessorAsLate;
                    DateTime date;
                    // In the second pass an as-late-as-possible predecessor will be placed at its
                    // late dates by Schedule, so its successors are computed from those dates.
                    if (asLateAsPossible && predecessorAsLate)
                    {
                        switch (type)
                        {
                            case ConstraintType.EndToStart:
                                // A zero lag skips AddLag and uses the predecessor's finish
                                // directly.
                                if (constraint.Lag != 0.0)
                                {
                                    date = constraint.AddLag(predecessor.LateFinish);
                                }
                                else
                                {
                                    date = predecessor.LateFinish;
                                }
                                date = (zeroDuration ? date : a.NextWorkingTime(date));
                                if (date > start)
                                {
                                    start = date;
                                }
                                date = a.AddWorkDuration(date, a.Duration);
                                if (date > finish)
                                {
                                    finish = date;
                                }
                                break;
                            case ConstraintType.StartToStart:
                                date = constraint.AddLag(predecessor.LateStart);
                                date = (zeroDuration ? date : a.NextWorkingTime(date));
                                if (date > start)
                                {
                                    start = date;
                                }
                                date = a.AddWorkDuration(date, a.Duration);
                                if (date > finish)
                                {
                                    finish = date;
                                }
                                break;
                            // Finish-driven types set the finish from the predecessor and derive
                            // the start by removing the working duration backwards from that
                            // finish.
                            case ConstraintType.EndToEnd:
                                date = constraint.AddLag(predecessor.LateFinish);
                                finish = TimeUtil.Max(finish, date);
                                start = TimeUtil.Max(start, a.RemoveWorkDuration(date, a.Duration));
                                break;
                            case ConstraintType.StartToEnd:
                                date = constraint.AddLag(predecessor.LateStart);
                                finish = TimeUtil.Max(finish, date);
                                start = TimeUtil.Max(start, a.RemoveWorkDuration(date, a.Duration));
                                break;
                        }
                    }
                    else
                    {
                        switch (type)
                        {
                            case ConstraintType.EndToStart:
                                if (constraint.Lag != 0.0)
                                {
                                    date = constraint.AddLag(predecessor.EarlyFinish);
                                }
                                else
                                {
                                    date = predecessor.EarlyFinish;
                                }
                                date = (zeroDuration ? date : a.NextWorkingTime(date));
                                if (date > start)
                                {
                                    start = date;
                                }
                                date = a.AddWorkDuration(date, a.Duration);
                                if (date > finish)
                                {
                                    finish = date;
                                }
                                break;
                            case ConstraintType.StartToStart:
                                // Start-to-start uses the predecessor's leveled early start, so
                                // any leveling delay on the predecessor carries through to this
                                // activity.
                                date = constraint.AddLag(predecessor.LeveledEarlyStart);
                                date = (zeroDuration ? date : a.NextWorkingTime(date));
                                start = TimeUtil.Max(start, date);
                                finish = TimeUtil.Max(finish, a.AddWorkDuration(date, a.Duration));
                                break;
                            case ConstraintType.EndToEnd:
                                date = constraint.AddLag(predecessor.EarlyFinish);
                                finish = TimeUtil.Max(finish, date);
                                start = TimeUtil.Max(start, a.RemoveWorkDuration(date, a.Duration));
                                break;
                            case ConstraintType.StartToEnd:
                                date = constraint.AddLag(predecessor.LeveledEarlyStart);
                                finish = TimeUtil.Max(finish, date);
                                start = TimeUtil.Max(start, a.RemoveWorkDuration(date, a.Duration));
                                break;
                        }
                    }
                }
                // A started activity is pinned to its actual start whatever its constraints say,
                // with finish recomputed from its duration. Constraint clamping is still applied
                // afterwards.
                if (a.IsStarted)
                {
                    start = a.ActualStartTime;
                    finish = a.AddWorkDuration(start, a.Duration);
                }
                start = a.ApplyConstraintStart(start);
                finish = a.ApplyConstraintEnd(finish);
                // In a partial pass, when the recomputed start is later than the previously stored
                // EarlyStart, that shift uses up part of the leveling delay. Example: delay 3h and
                // start moved 2h later leave 1h; moved 4h later the remainder is -1h and is
                // clamped to zero.
                if (_partialEarlyStartComputation && start > a.EarlyStart && a.LevelingDelay != TimeSpan.Zero)
                {
                    var remainingDelay = a.LevelingDelay - (start - a.EarlyStart);
                    if (remainingDelay.Ticks < 0L)
                    {
                        a.LevelingDelay = TimeSpan.Zero;
                    }
                    else
                    {
                        a.LevelingDelay = remainingDelay;
                    }
                }
                // Finish must cover the start plus leveling delay plus duration. Example: start
                // 9:00, delay 2h, 3h duration on a continuous calendar give a finish of at least
                // 14:00; the end constraint is then re-applied.
                finish = TimeUtil.Max(finish, a.AddWorkDuration(start + a.LevelingDelay, a.Duration));
                finish = a.ApplyConstraintEnd(finish);
            }
            a.SetEarlyStart(start);
            a.SetEarlyFinish(finish);
            // During leveling the new dates are written straight into StartTime and EndTime so the
            // sweep in LevelResources sees them, and the activity leaves the invalidated set.
            if (_partialEarlyStartComputation)
            {
                ScheduleActivity(a, true);
                _invalidatedActivities.Remove(a);
            }

            // Project end only grows; summaries also take part, but their finish is already the
            // maximum of their children's.
            _projectEnd = TimeUtil.Max(_projectEnd, a.EarlyFinish);
            SetEarlyStartComputed(a);
            if (!_partialEarlyStartComputation)
            {
                SetComputing(a, false);
            }
            // Children are also visited after the activity itself. Children already computed
            // through the summary loop return at once from the memo check, and their flag is
            // ignored here.
            if (a.ChildActivities.Count > 0)
            {
                var children = a.ChildActivities;
                var childCount = children.Count;
                for (var k = 0; k < childCount; k++)
                {
                    var childActivity = (SchedulingActivity)children[k];
                    ComputeEarlyStart(childActivity, asLateAsPossible);
                }
            }
            return hasAsLate;
        }


        /// <summary>
        /// Backward pass over every top-level activity. Recursion reaches children and successors,
        /// and the memo set is cleared before and after.
        /// </summary>
        private void ComputeLateFinish()
        {
            _lateFinishComputed.Clear();
            try
            {
                var activities = _model.Activities;
                var count = activities.Count;
                for (var i = 0; i < count; i++)
                {
                    ComputeLateFinish((SchedulingActivity)activities[i]);
                }
            }
            finally
            {
                _lateFinishComputed.Clear();
            }
        }


        /// <summary>
        /// Computes LateStart and LateFinish for one activity, first computing whatever it must
        /// precede: children for a summary, successors through outgoing constraints otherwise.
        /// </summary>
        private void ComputeLateFinish(SchedulingActivity a)
        {
            if (LateFinishComputed(a))
            {
                return;
            }
            var finish = DateTime.MinValue;
            var start = DateTime.MaxValue;
            // A summary spans its children's late dates: latest child late finish and earliest
            // child late start.
            if (a.IsSummary)
            {
                finish = DateTime.MinValue;
                start = DateTime.MaxValue;
                var childActivities = a.ChildActivities;
                var count = childActivities.Count;
                for (var i = 0; i < count; i++)
                {
                    var child = (SchedulingActivity)childActivities[i];
                    ComputeLateFinish(child);
                    finish = TimeUtil.Max(child.LateFinish, finish);
                    start = TimeUtil.Min(child.LateStart, start);
                }
            }
            else
            {
                var fromConstraints = GetFromConstraints(a);
                var constraintCount = fromConstraints.Length;
                var zeroDuration = a.Duration == TimeSpan.Zero;
                // Default latest finish is the project end. With MultipleCriticalPath, an activity
                // with no outgoing constraints instead uses its own early finish, so each chain
                // ending there gets its own critical path. Example: a chain ending Wed while the
                // project ends Fri has zero finish slack on Wed rather than two days.
                var latestFinish = (_model.MultipleCriticalPath && constraintCount == 0) ? a.EarlyFinish : _projectEnd;
                // Zero duration means start equals finish; otherwise the start is found by
                // counting the duration back in working time.
                start = (zeroDuration ? latestFinish : a.RemoveWorkDuration(latestFinish, a.Duration));
                finish = latestFinish;
                // Each outgoing constraint can only pull start and finish earlier, because every
                // case takes a minimum. The successor's pre-level late dates are used, not its
                // current late dates.
                for (var j = 0; j < constraintCount; j++)
                {
                    var constraint = fromConstraints[j];
                    var successor = (SchedulingActivity)constraint.ToActivity;
                    var type = constraint.Type;
                    ComputeLateFinish(successor);
                    DateTime date;
                    switch (type)
                    {
                        // End-to-start: finish no later than the successor's pre-level late start
                        // minus lag, stepped back to the previous working time unless the activity
                        // has zero duration.
                        case ConstraintType.EndToStart:
                            date = constraint.RemoveLag(successor.PreLevelLateStart);
                            date = (zeroDuration ? date : a.PreviousWorkingTime(date));
                            finish = TimeUtil.Min(finish, date);
                            start = TimeUtil.Min(start, a.RemoveWorkDuration(date, a.Duration));
                            break;
                        case ConstraintType.StartToStart:
                            date = constraint.RemoveLag(successor.PreLevelLateStart);
                            date = (zeroDuration ? date : a.PreviousWorkingTime(date));
                            start = TimeUtil.Min(start, date);
                            finish = TimeUtil.Min(finish, a.AddWorkDuration(date, a.Duration));
                            break;
                        case ConstraintType.EndToEnd:
                            date = constraint.RemoveLag(successor.PreLevelLateFinish);
                            finish = TimeUtil.Min(finish, date);
                            start = TimeUtil.Min(start, a.RemoveWorkDuration(date, a.Duration));
                            break;
                        case ConstraintType.StartToEnd:
                            date = constraint.RemoveLag(successor.PreLevelLateFinish);
                            date = (zeroDuration ? date : a.PreviousWorkingTime(date));
                            start = TimeUtil.Min(start, date);
                            finish = TimeUtil.Min(finish, a.AddWorkDuration(date, a.Duration));
                            break;
                    }
                }
                // A started activity keeps its actual start; an as-late-as-possible one also gets
                // its finish recomputed from that start. A finished activity keeps its actual end.
                if (a.IsStarted)
                {
                    start = a.ActualStartTime;
                    if (a.Constraint == ActivityConstraintType.AsLateAsPossible)
                    {
                        finish = a.AddWorkDuration(start, a.Duration);
                    }
                }
                if (a.IsFinished)
                {
                    finish = a.ActualEndTime;
                }
                start = a.ApplyConstraintStart(start);
                finish = a.ApplyConstraintEnd(finish);
                // Children of a non-summary activity are still given late dates so no activity in
                // the tree is left without them.
                if (a.ChildActivities.Count > 0)
                {
                    var children = a.ChildActivities;
                    var childCount = children.Count;
                    for (var k = 0; k < childCount; k++)
                    {
                        var childActivity = (SchedulingActivity)children[k];
                        ComputeLateFinish(childActivity);
                    }
                }
            }
            // Stored last and marked computed, so any later constraint path reaching this activity
            // reuses these values.
            a.SetLateFinish(finish);
            a.SetLateStart(start);
            SetLateFinishComputed(a);
        }

        /// <summary>
        /// Publishes the project end to the model, then places every activity in the tree and
        /// computes its slack.
        /// </summary>
        private void Schedule()
        {
            _model.SetEndDate(_projectEnd);
            var activities = _model.Activities;
            var count = activities.Count;
            for (var i = 0; i < count; i++)
            {
                Schedule((SchedulingActivity)activities[i]);
            }
        }

        /// <summary>
        /// Post-order walk: children are placed before their parent.
        /// </summary>
        private void Schedule(SchedulingActivity activity)
        {
            var childActivities = activity.ChildActivities;
            var count = childActivities.Count;
            for (var i = 0; i < count; i++)
            {
                Schedule((SchedulingActivity)childActivities[i]);
            }
            // As-late-as-possible activities are placed at their late dates, all others at their
            // leveled early start and early finish.
            ScheduleActivity(activity, activity.Constraint != ActivityConstraintType.AsLateAsPossible);
            ComputeSlack(activity);
        }

        /// <summary>
        /// Adjusting is raised while StartTime and EndTime are written and restored to its earlier
        /// value in finally, so a nested call leaves the outer caller's flag intact even if a
        /// setter throws.
        /// </summary>
        private static void ScheduleActivity(SchedulingActivity activity, bool asSoon)
        {
            var adjusting = activity.Adjusting;
            activity.Adjusting = true;
            try
            {
                if (asSoon)
                {
                    activity.StartTime = activity.LeveledEarlyStart;
                    activity.EndTime = activity.EarlyFinish;
                }
                else
                {
                    activity.StartTime = activity.LateStart;
                    activity.EndTime = activity.LateFinish;
                }
            }
            finally
            {
                activity.Adjusting = adjusting;
            }
        }

        /// <summary>
        /// Total slack is the working time between early and late dates. An unstarted activity
        /// takes the smaller of start slack and finish slack; a started one has a fixed start, so
        /// only finish slack counts. Example: start slack 4h and finish slack 2h give 2h.
        /// As-late-as-possible activities get zero total slack.
        /// </summary>
        private void ComputeSlack(SchedulingActivity a)
        {
            if (a.Constraint == ActivityConstraintType.AsLateAsPossible)
            {
                a.SetTotalSlack(TimeSpan.Zero);
            }
            else
            {
                var startSlack = Calendar.WorkBetween(a.LeveledEarlyStart, a.LateStart);
                var finishSlack = Calendar.WorkBetween(a.EarlyFinish, a.LateFinish);
                if (a.IsStarted)
                {
                    a.SetTotalSlack(finishSlack);
                }
                else
                {
                    a.SetTotalSlack(TimeUtil.Min(startSlack, finishSlack));
                }
            }
            // Exactly fully complete work is never critical; otherwise an activity is critical
            // when its total slack is at or below the model's threshold.
            if (a.WorkComplete == 1.0f)
            {
                a.SetCritical(false);
            }
            else
            {
                a.SetCritical(a.TotalSlack <= _model.CriticalSlackThreshold);
            }
            // Free slack starts at total slack and is reduced to the smallest gap, measured in
            // working time, between this activity's lagged date and each successor's matching
            // date. Example: early finish Mon 12:00, lag 0 and a successor leveled start Mon 15:00
            // allow at most 3h on an all-working calendar.
            var freeSlack = a.TotalSlack;
            var fromConstraints = GetFromConstraints(a);
            var constraintCount = fromConstraints.Length;
            for (var i = 0; i < constraintCount; i++)
            {
                var constraint = fromConstraints[i];
                var successor = (SchedulingActivity)constraint.ToActivity;
                switch (constraint.Type)
                {
                    case ConstraintType.EndToStart:
                        freeSlack = TimeUtil.Min(freeSlack, Calendar.WorkBetween(constraint.AddLag(a.EarlyFinish), successor.LeveledEarlyStart));
                        break;
                    case ConstraintType.StartToStart:
                        freeSlack = TimeUtil.Min(freeSlack, Calendar.WorkBetween(constraint.AddLag(a.LeveledEarlyStart), successor.LeveledEarlyStart));
                        break;
                    case ConstraintType.EndToEnd:
                        freeSlack = TimeUtil.Min(freeSlack, Calendar.WorkBetween(constraint.AddLag(a.EarlyFinish), successor.EarlyFinish));
                        break;
                    case ConstraintType.StartToEnd:
                        freeSlack = TimeUtil.Min(freeSlack, Calendar.WorkBetween(constraint.AddLag(a.LeveledEarlyStart), successor.EarlyFinish));
                        break;
                }
            }
            a.SetFreeSlack(freeSlack);
        }


        /// <summary>
        /// Prepares a leveling run: sets the model's leveling flag, numbers activities in preorder,
        /// saves pre-level start and end, and optionally clears old delays. It then builds the
        /// transitive successor and predecessor tables that InvalidateEarlyStart, HasNonLeveledPred
        /// and IsPredecessor read.
        /// </summary>
        private void InitLeveling()
        {
            _model._leveling = true;
            _IDS.Clear();
            _demands.Clear();
            var id = 0;
            var activities = _model.Activities;
            var count = activities.Count;
            for (var i = 0; i < count; i++)
            {
                InitLeveling((SchedulingActivity)activities[i], ref id);
            }
            ComputeSucessors();
            ComputePredecessors();
        }

        /// <summary>
        /// Preorder numbering: a root gets n, its first child n+1, that child's first child n+2,
        /// and so on, so parents always get lower ids than their descendants.
        /// </summary>
        private void InitLeveling(SchedulingActivity activity, ref int id)
        {
            _IDS[activity] = id;
            id++;
            if (_model.ClearDelaysBeforeLeveling)
            {
                activity.LevelingDelay = TimeSpan.Zero;
            }
            activity.PreleveledStart = activity.StartTime;
            activity.PreleveledEnd = activity.EndTime;
            var childActivities = activity.ChildActivities;
            var count = childActivities.Count;
            for (var i = 0; i < count; i++)
            {
                InitLeveling((SchedulingActivity)childActivities[i], ref id);
            }
        }

        /// <summary>
        /// Drops all leveling tables and clears the model's leveling flag; the constraint caches
        /// are left alone.
        /// </summary>
        private void EndLeveling()
        {
            _IDS.Clear();
            _demands.Clear();
            _cumululatedSucessors.Clear();
            _cumululatedPredecessors.Clear();
            _invalidatedActivities.Clear();
            _model._leveling = false;
        }

        /// <summary>
        /// Zeros LevelingDelay on every activity in the tree. It does not recompute dates; a later
        /// critical path run picks up the change.
        /// </summary>
        public void ClearLeveling()
        {
            var activities = _model.Activities;
            var count = activities.Count;
            for (var i = 0; i < count; i++)
            {
                ClearLeveling(activities[i]);
            }
        }

        private static void ClearLeveling(IActivity activity)
        {
            ((SchedulingActivity)activity).LevelingDelay = TimeSpan.Zero;
            var childActivities = activity.ChildActivities;
            var count = childActivities.Count;
            for (var i = 0; i < count; i++)
            {
                ClearLeveling(childActivities[i]);
            }
        }

        /// <summary>
        /// True as soon as one reservation's resource is a work resource.
        /// </summary>
        private static bool UseWorkResource(IActivity a)
        {
            foreach (IReservation reservation in a.Reservations)
            {
                if (((SchedulingResource)reservation.Resource).Type == ResourceType.Work)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects leveling candidates into a Hashtable used as a set: non-summary, non-milestone
        /// activities that reserve at least one work resource.
        /// </summary>
        private static void GetAllLevelingActivities(IActivity a, Hashtable result)
        {
            if (!a.IsSummary && !a.Milestone && UseWorkResource(a))
            {
                result[a] = a;
            }
            var childActivities = a.ChildActivities;
            var count = childActivities.Count;
            for (var i = 0; i < count; i++)
            {
                GetAllLevelingActivities(childActivities[i], result);
            }
        }

        /// <summary>
        /// Walks every top-level activity and its descendants and returns the candidate set.
        /// </summary>
        private Hashtable GetAllLevelingActivities()
        {
            var hashtable = new Hashtable();
            var activities = _model.Activities;
            var count = activities.Count;
            for (var i = 0; i < count; i++)
            {
                GetAllLevelingActivities(activities[i], hashtable);
            }
            return hashtable;
        }

        /// <summary>
        /// Total units the activity reserves on this resource, summed over its reservations and
        /// cached for the rest of the leveling run. Resources are compared by reference. Example:
        /// two reservations of 0.5 and 1.0 units on the same resource give 1.5. An activity with no
        /// reservation on it gets 0, which is cached too.
        /// </summary>
        private float GetDemand(SchedulingActivity a, SchedulingResource resource)
        {
            var demands = _demands[a] as System.Collections.Specialized.HybridDictionary;
            if (demands != null)
            {
                var cached = demands[resource];
                if (cached != null)
                {
                    return (float)cached;
                }
            }
            var demand = 0f;
            foreach (IReservation reservation in a.Reservations)
            {
                if ((object)reservation.Resource == resource)
                {
                    demand += reservation.Units;
                }
            }
            if (demands == null)
            {
                demands = new System.Collections.Specialized.HybridDictionary();
                _demands[a] = demands;
            }
            demands[resource] = demand;
            return demand;
        }

        /// <summary>
        /// True if any reservation refers to this resource, compared with the interface equality
        /// operator, which is reference equality.
        /// </summary>
        private static bool UseResource(IActivity a, IResource res)
        {
            foreach (IReservation reservation in a.Reservations)
            {
                if (reservation.Resource == res)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if some transitive predecessor is a leveling candidate that currently starts after
        /// t, meaning the sweep has not reached it yet and may still move it.
        /// </summary>
        private bool HasNonLeveledPred(SchedulingActivity a, DateTime t, Hashtable levelingActivities)
        {
            var predecessors = (SchedulingActivity[])_cumululatedPredecessors[a];
            if (predecessors != null)
            {
                var predecessorCount = predecessors.Length;
                for (var i = 0; i < predecessorCount; i++)
                {
                    var predecessor = predecessors[i];
                    if (predecessor.StartTime > t && levelingActivities[predecessor] != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the activity alone needs more units than the resource allows, so no delay can
        /// resolve the overallocation. Example: MaxUnits 1 and demand 1.5.
        /// </summary>
        public bool UseMoreThanMax(SchedulingActivity a, SchedulingResource resource)
        {
            return GetDemand(a, resource) > resource.MaxUnits;
        }

        /// <summary>
        /// True if any resource the activity reserves is overallocated by this activity alone.
        /// </summary>
        public bool UseMoreThanMax(SchedulingActivity a)
        {
            foreach (SchedulingReservation reservation in a.Reservations)
            {
                if (UseMoreThanMax(a, reservation.Resource as SchedulingResource))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether the activity may be delayed past t. It needs CanDelay. A no-later-than
        /// constraint also requires the latest allowed start to be after t. Example:
        /// StartNoLaterThan Fri 9:00 allows a delay at t = Thu 9:00 but not at t = Fri 9:00. For
        /// FinishNoLaterThan the latest start is the constraint date minus the working duration.
        /// </summary>
        private static bool CanLevel(SchedulingActivity a, DateTime t)
        {
            if (!a.CanDelay())
            {
                return false;
            }
            switch (a.Constraint)
            {
                case ActivityConstraintType.FinishNoLaterThan:
                    return (a.Duration.Ticks == 0L ? a.ConstraintDate : a.RemoveWorkDuration(a.ConstraintDate, a.Duration)) > t;
                case ActivityConstraintType.StartNoLaterThan:
                    return a.ConstraintDate > t;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Flattens the resource tree and keeps only work resources that have at least one
        /// reservation.
        /// </summary>
        private SchedulingResource[] GetWorkResources()
        {
            var list = new System.Collections.Generic.List<SchedulingResource>();
            foreach (IResource resource in _model.Resources)
            {
                GetWorkResources((SchedulingResource)resource, list);
            }
            return list.ToArray();
        }

        private static void GetWorkResources(SchedulingResource resource, System.Collections.Generic.List<SchedulingResource> list)
        {
            if (resource.Type == ResourceType.Work && resource.Reservations.Count != 0)
            {
                list.Add(resource);
            }
            foreach (IResource child in resource.ChildResources)
            {
                GetWorkResources((SchedulingResource)child, list);
            }
        }

        /// <summary>
        /// Resource leveling sweep. At each level date, for each work resource, it sums the demand
        /// of candidates active at that date. While the sum exceeds MaxUnits, it delays the
        /// lowest-ranked delayable activity to the earliest end of one that stays, then recomputes
        /// affected early dates. The date then advances to the next candidate start. The model's
        /// OnLeveling callback reports progress and, when an activity cannot be delayed, decides
        /// whether to carry on.
        /// </summary>
        public void LevelResources()
        {
            var continueLeveling = false;
            _invalidatedActivities.Clear();
            InitLeveling();
            var workResources = GetWorkResources();
            var allLevelingActivities = GetAllLevelingActivities();
            var activitiesToLevel = new ArrayList(allLevelingActivities.Keys);
            var count = activitiesToLevel.Count;
            var resourceCount = workResources.Length;
            var totalCount = count;
            // Nothing to level without candidates or work resources; the leveling tables are
            // cleared and the schedule is left as it is.
            if (totalCount == 0 || resourceCount == 0)
            {
                EndLeveling();
                return;
            }
            IComparer comparer = new StartTimeComparer();
            var levelingComparer = new LevelingComparer(this);
            var concurrent = new ArrayList();
            var ordered = new ArrayList();
            var leveledActivities = new ArrayList();
            var hasNext = false;
            var stop = false;
            // Stays DateUnknown unless leveling stops on an activity that cannot be delayed; that
            // date is then reported to the model.
            var levelAsOf = ProjectSchedulingModel.DateUnknown;
            var hasConstraints = _model.Constraints.Count != 0;
            activitiesToLevel.Sort(comparer);
            // The sweep starts at the earliest start among the candidates, which are sorted by
            // StartTime.
            var levelDate = ((IActivity)activitiesToLevel[0]).StartTime;
            do
            {
                var overallocated = true;
                for (var i = 0; i < resourceCount; i++)
                {
                    var resource = workResources[i];
                    levelingComparer.resource = resource;
                    var maxUnits = resource.MaxUnits;
                    overallocated = true;
                    // For this resource the date is rechecked after every delay, because one delay
                    // may not remove the whole excess.
                    while (overallocated && !stop)
                    {
                        overallocated = false;
                        concurrent.Clear();
                        var totalDemand = 0f;
                        // Collects candidates active at levelDate on the half-open range
                        // [StartTime, EndTime) that demand this resource. The list is sorted by
                        // start, so the scan stops at the first later start.
                        for (var j = 0; j < count; j++)
                        {
                            var activity = (SchedulingActivity)activitiesToLevel[j];
                            var startTime = activity.StartTime;
                            if (startTime > levelDate)
                            {
                                break;
                            }
                            if (levelDate >= startTime && levelDate < activity.EndTime)
                            {
                                var demand = GetDemand(activity, resource);
                                if (demand != 0f)
                                {
                                    concurrent.Add(activity);
                                    totalDemand += demand;
                                }
                            }
                        }
                        if (totalDemand > maxUnits)
                        {
                            overallocated = true;
                            concurrent.Sort(levelingComparer);
                            ordered.Clear();
                            // With constraints, each candidate is inserted before the earliest
                            // already placed activity it transitively precedes. Example: placed
                            // [B, C] and candidate A precedes C only gives [B, A, C], so
                            // predecessors rank ahead of their successors.
                            if (!hasConstraints)
                            {
                                ordered.AddRange(concurrent);
                            }
                            else
                            {
                                var insertedCount = 0;
                                var concurrentCount = concurrent.Count;
                                for (var k = 0; k < concurrentCount; k++)
                                {
                                    var candidate = (SchedulingActivity)concurrent[k];
                                    var insertIndex = insertedCount;
                                    for (var l = insertedCount - 1; l >= 0; l--)
                                    {
                                        var placed = (SchedulingActivity)ordered[l];
                                        if (IsPredecessor(candidate, placed))
                                        {
                                            insertIndex = l;
                                        }
                                    }
                                    ordered.Insert(insertIndex, candidate);
                                    insertedCount++;
                                }
                            }
                            // Regroups the ordered list into started activities first, then ones
                            // that cannot be delayed at this date, then delayable ones. Each group
                            // keeps its ordered sequence, and the three counters mark where each
                            // group ends.
                            concurrent.Clear();
                            var delayableEnd = 0;
                            var fixedEnd = 0;
                            var startedEnd = 0;
                            var orderedCount = ordered.Count;
                            for (var m = 0; m < orderedCount; m++)
                            {
                                var candidate = (SchedulingActivity)ordered[m];
                                if (candidate.IsStarted)
                                {
                                    concurrent.Insert(startedEnd++, candidate);
                                    fixedEnd++;
                                    delayableEnd++;
                                }
                                else if (!CanLevel(candidate, levelDate))
                                {
                                    delayableEnd++;
                                    concurrent.Insert(fixedEnd++, candidate);
                                }
                                else
                                {
                                    if (HasNonLeveledPred(candidate, levelDate, allLevelingActivities))
                                    {
                                        concurrent.Add(candidate);
                                    }
                                    concurrent.Insert(delayableEnd++, candidate);
                                }
                            }
                            // Finds the first activity whose demand pushes the running total over
                            // MaxUnits. Example: MaxUnits 1 and demands 0.5, 0.5, 1 give cutIndex
                            // 2.
                            var cutIndex = 0;
                            totalDemand = 0f;
                            var sortedCount = concurrent.Count;
                            for (var n = 0; n < sortedCount; n++)
                            {
                                var candidate = (SchedulingActivity)concurrent[n];
                                var demand = GetDemand(candidate, resource);
                                if (totalDemand + demand > maxUnits)
                                {
                                    // If that activity is unstarted but cannot be delayed, or
                                    // alone exceeds the resource maximum, leveling stops here. The
                                    // model is told the progress so far and the date, and its
                                    // return value decides whether the sweep continues at later
                                    // dates.
                                    if (!candidate.IsStarted)
                                    {
                                        if (!CanLevel(candidate, levelDate) || UseMoreThanMax(candidate, resource))
                                        {
                                            stop = true;
                                            levelAsOf = levelDate;
                                            continueLeveling = _model.OnLeveling((totalCount - count) / (float)totalCount, stop, levelAsOf, resource);
                                        }
                                    }
                                    cutIndex = n;
                                    break;
                                }
                                totalDemand += demand;
                            }
                            // The last entry is the one to delay; if even that one is started,
                            // nothing at this date can move, so the sweep moves on.
                            if (!stop && ((SchedulingActivity)concurrent[concurrent.Count - 1]).IsStarted)
                            {
                                stop = true;
                                continueLeveling = true;
                            }
                            if (!stop)
                            {
                                // The activity to delay waits for the earliest-ending activity
                                // before the cut that it does not precede, or that cannot be
                                // delayed. Without such a blocker there is nothing to wait for and
                                // the date is left as is.
                                var toDelay = (SchedulingActivity)concurrent[concurrent.Count - 1];
                                var earliestEnd = DateTime.MaxValue;
                                IActivity blocking = null;
                                for (var p = 0; p < cutIndex; p++)
                                {
                                    var other = (SchedulingActivity)concurrent[p];
                                    if (other != toDelay && (!IsPredecessor(toDelay, other) || !CanLevel(other, levelDate)))
                                    {
                                        var endTime = other.EndTime;
                                        if (endTime < earliestEnd)
                                        {
                                            earliestEnd = endTime;
                                            blocking = other;
                                        }
                                    }
                                }
                                if (blocking == null)
                                {
                                    stop = true;
                                    continueLeveling = true;
                                }
                                if (!stop)
                                {
                                    // The blocker's end moves to the next working time on the
                                    // resource's own calendar when it has one, otherwise on the
                                    // model calendar. Example: toDelay starts 9:00 and the blocker
                                    // ends 13:00, a working time, so 4h is added to its leveling
                                    // delay.
                                    earliestEnd = (resource.Calendar != null) ? resource.Calendar.NextWorkingTime(earliestEnd) : _model.Calendar.NextWorkingTime(earliestEnd);
                                    var delay = earliestEnd - toDelay.StartTime;
                                    toDelay.LevelingDelay += delay;
                                    // Recomputes early dates of the delayed activity and its
                                    // dependents up to levelDate, then re-sorts because start
                                    // times have changed.
                                    ReComputeEarlyStart(toDelay, levelDate);
                                    activitiesToLevel.Sort(comparer);
                                }
                            }
                        }
                    }
                }
                // Moves to the next level date: the earliest start after levelDate among
                // candidates that are not awaiting recomputation.
                if (!stop || continueLeveling)
                {
                    hasNext = false;
                    var nextDate = DateTime.MaxValue;
                    for (var q = 0; q < count; q++)
                    {
                        var activity = (SchedulingActivity)activitiesToLevel[q];
                        var startTime = activity.StartTime;
                        if (_invalidatedActivities[activity] == null)
                        {
                            if (startTime >= nextDate)
                            {
                                break;
                            }
                            if (startTime > levelDate && startTime < nextDate)
                            {
                                hasNext = true;
                                nextDate = startTime;
                            }
                        }
                    }
                    // Recomputes the remaining invalidated activities that start at or before the
                    // tentative next date. One that lands between levelDate and that date becomes
                    // the new next date.
                    _partialEarlyStartComputation = true;
                    _earlyStartComputed.Clear();
                    leveledActivities.Clear();
                    leveledActivities.AddRange(_invalidatedActivities.Keys);
                    var enumerator = leveledActivities.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var invalidated = (SchedulingActivity)enumerator.Current;
                        if (!invalidated.IsSummary && invalidated.StartTime <= nextDate)
                        {
                            ComputeEarlyStart(invalidated, false);
                            if (invalidated.StartTime > levelDate && invalidated.StartTime < nextDate)
                            {
                                hasNext = true;
                                nextDate = invalidated.StartTime;
                            }
                        }
                    }
                    _earlyStartComputed.Clear();
                    _partialEarlyStartComputation = false;
                    // Re-sorts and rescans after the recomputation, because the activities' start
                    // times may have moved.
                    activitiesToLevel.Sort(comparer);
                    hasNext = false;
                    nextDate = DateTime.MaxValue;
                    for (var r = 0; r < count; r++)
                    {
                        var activity = (SchedulingActivity)activitiesToLevel[r];
                        var startTime = activity.StartTime;
                        if (_invalidatedActivities[activity] == null)
                        {
                            if (startTime >= nextDate)
                            {
                                break;
                            }
                            if (startTime > levelDate && startTime < nextDate)
                            {
                                hasNext = true;
                                nextDate = startTime;
                            }
                        }
                    }
                    levelDate = nextDate;
                    if (hasNext)
                    {
                        // Drops candidates that end by the new date and have no pending candidate
                        // predecessor, since nothing can overlap them any more. The clone is
                        // walked because the original list is modified, and the start-time order
                        // allows the early break.
                        var cloneList = (ArrayList)activitiesToLevel.Clone();
                        foreach (SchedulingActivity candidate in cloneList)
                        {
                            if (candidate.StartTime > nextDate)
                            {
                                break;
                            }
                            if (candidate.EndTime <= nextDate && !HasNonLeveledPred(candidate, nextDate, allLevelingActivities))
                            {
                                activitiesToLevel.Remove(candidate);
                            }
                        }
                        count = activitiesToLevel.Count;
                    }
                    // When the model asked to continue after a stop, stop is cleared so the loop
                    // goes on at the new date.
                    if (continueLeveling)
                    {
                        stop = false;
                    }
                    // Progress is the share of candidates already dropped. Example: 10 candidates
                    // with 4 left reports 0.6.
                    _model.OnLeveling((totalCount - count) / (float)totalCount);
                }
            } while (!stop && hasNext && count > 1);
            // The leveling flag is cleared before the final full critical path run, which rebuilds
            // every date with the new leveling delays in place.
            _model._leveling = false;
            ComputeCriticalPath(true);
            _model.OnLeveling(1f);
            EndLeveling();
        }

        /// <summary>
        /// Transitive successors of an activity: each descendant with its successors, plus each
        /// target of an outgoing constraint, own or inherited, with its successors. Results are
        /// memoized by presence in the table, and duplicates are skipped with a linear Contains
        /// check.
        /// </summary>
        private void ComputeSucessors(IActivity a)
        {
            if (_cumululatedSucessors[a] == null)
            {
                var list = new System.Collections.Generic.List<SchedulingActivity>();
                var enumerator = a.ChildActivities.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var child = (SchedulingActivity)enumerator.Current;
                    ComputeSucessors(child);
                    if (!list.Contains(child))
                    {
                        list.Add(child);
                    }
                    var childSuccessors = (SchedulingActivity[])_cumululatedSucessors[child];
                    var childSuccessorCount = childSuccessors.Length;
                    for (var i = 0; i < childSuccessorCount; i++)
                    {
                        var successor = childSuccessors[i];
                        if (!list.Contains(successor))
                        {
                            list.Add(successor);
                        }
                    }
                }
                var fromConstraints = GetFromConstraints(a);
                var constraintCount = fromConstraints.Length;
                for (var j = 0; j < constraintCount; j++)
                {
                    var target = (SchedulingActivity)fromConstraints[j].ToActivity;
                    ComputeSucessors(target);
                    if (!list.Contains(target))
                    {
                        list.Add(target);
                    }
                    var targetSuccessors = (SchedulingActivity[])_cumululatedSucessors[target];
                    var targetSuccessorCount = targetSuccessors.Length;
                    for (var k = 0; k < targetSuccessorCount; k++)
                    {
                        var successor = targetSuccessors[k];
                        if (!list.Contains(successor))
                        {
                            list.Add(successor);
                        }
                    }
                }
                _cumululatedSucessors[a] = list.ToArray();
            }
        }

        /// <summary>
        /// Rebuilds the successor table from every top-level activity; recursion reaches the rest
        /// of the tree.
        /// </summary>
        private void ComputeSucessors()
        {
            _cumululatedSucessors.Clear();
            var activities = _model.Activities;
            var count = activities.Count;
            for (var i = 0; i < count; i++)
            {
                ComputeSucessors(activities[i]);
            }
        }

        /// <summary>
        /// Mirror of ComputeSucessors using children and incoming constraints. A result is stored
        /// only when non-empty, so visits are tracked in the separate marker table.
        /// </summary>
        private void ComputePredecessors(IActivity a)
        {
            if (_cumulatedPredComputed[a] == null)
            {
                var list = new System.Collections.Generic.List<SchedulingActivity>();
                var enumerator = a.ChildActivities.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var child = (SchedulingActivity)enumerator.Current;
                    ComputePredecessors(child);
                    if (!list.Contains(child))
                    {
                        list.Add(child);
                    }
                    var childPredecessors = (SchedulingActivity[])_cumululatedPredecessors[child];
                    if (childPredecessors != null)
                    {
                        var childPredecessorCount = childPredecessors.Length;
                        for (var i = 0; i < childPredecessorCount; i++)
                        {
                            var predecessor = childPredecessors[i];
                            if (!list.Contains(predecessor))
                            {
                                list.Add(predecessor);
                            }
                        }
                    }
                }
                var toConstraints = GetToConstraints(a);
                var constraintCount = toConstraints.Length;
                for (var j = 0; j < constraintCount; j++)
                {
                    var source = (SchedulingActivity)toConstraints[j].FromActivity;
                    ComputePredecessors(source);
                    if (!list.Contains(source))
                    {
                        list.Add(source);
                    }
                    var sourcePredecessors = (SchedulingActivity[])_cumululatedPredecessors[source];
                    if (sourcePredecessors != null)
                    {
                        var sourcePredecessorCount = sourcePredecessors.Length;
                        for (var k = 0; k < sourcePredecessorCount; k++)
                        {
                            var predecessor = sourcePredecessors[k];
                            if (!list.Contains(predecessor))
                            {
                                list.Add(predecessor);
                            }
                        }
                    }
                }
                _cumulatedPredComputed[a] = a;
                if (list.Count != 0)
                {
                    _cumululatedPredecessors[a] = list.ToArray();
                }
            }
        }

        /// <summary>
        /// The visit markers are only needed while building, so they are cleared once every
        /// activity is processed.
        /// </summary>
        private void ComputePredecessors()
        {
            _cumululatedPredecessors.Clear();
            _cumulatedPredComputed.Clear();
            var enumerator = _model.Activities.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var a = (IActivity)enumerator.Current;
                ComputePredecessors(a);
            }
            _cumulatedPredComputed.Clear();
        }

        /// <summary>
        /// True if a is among b's transitive predecessors. The table is only filled between
        /// InitLeveling and EndLeveling; outside that span this returns false.
        /// </summary>
        public bool IsPredecessor(IActivity a, IActivity b)
        {
            var predecessors = (SchedulingActivity[])_cumululatedPredecessors[b];
            if (predecessors == null)
            {
                return false;
            }
            var predecessorCount = predecessors.Length;
            for (var i = 0; i < predecessorCount; i++)
            {
                if (predecessors[i] == a)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Orders activities by current StartTime, earliest first; the leveling candidate list
        /// depends on this order for its early breaks.
        /// </summary>
        private class StartTimeComparer : IComparer
        {
            public int Compare(object a, object b)
            {
                return DateTime.Compare(((SchedulingActivity)a).StartTime, ((SchedulingActivity)b).StartTime);
            }
        }

        /// <summary>
        /// Ranks activities competing for one resource, lowest first. The order is start time, late
        /// start, total slack, duration, demand on the resource, priority with higher first, then
        /// preorder id. Activities at the end of the ranking are the first considered for delay.
        /// Example: with equal starts, late starts of Mon and Wed put the Mon one first, so the Wed
        /// one is more likely to be delayed.
        /// </summary>
        private class LevelingComparer : IComparer
        {
            private readonly Scheduler scheduler;
            /// <summary>
            /// Resource whose demand is compared; LevelResources sets it before sorting for each
            /// resource.
            /// </summary>
            internal SchedulingResource resource;

            public LevelingComparer(Scheduler scheduler)
            {
                this.scheduler = scheduler;
            }

            public int Compare(object x, object y)
            {
                var first = (SchedulingActivity)x;
                var second = (SchedulingActivity)y;
                if (first == second)
                {
                    return 0;
                }
                if (first.StartTime != second.StartTime)
                {
                    return first.StartTime.CompareTo(second.StartTime);
                }
                if (first.LateStart != second.LateStart)
                {
                    return first.LateStart.CompareTo(second.LateStart);
                }
                var totalSlack = first.TotalSlack;
                var totalSlack2 = second.TotalSlack;
                if (totalSlack != totalSlack2)
                {
                    return totalSlack.CompareTo(totalSlack2);
                }
                if (first.Duration != second.Duration)
                {
                    return first.Duration.CompareTo(second.Duration);
                }
                var demand = scheduler.GetDemand(first, resource);
                var demand2 = scheduler.GetDemand(second, resource);
                if (demand != demand2)
                {
                    return demand.CompareTo(demand2);
                }
                if (first.Priority != second.Priority)
                {
                    // Negated so that the higher priority sorts earlier and is less likely to be
                    // delayed.
                    return -(first.Priority.CompareTo(second.Priority));
                }

                // Final tie-break on the preorder id assigned in InitLeveling, so activities equal
                // on every other key still get a stable, repeatable order.
                return ((int)scheduler._IDS[first]).CompareTo((int)scheduler._IDS[second]);
            }
        }
    }
}
