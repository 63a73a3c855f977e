/*
 * Records the activity, resource, constraint and reservation change events of an IGanttModel as
 * undo commands, and applies their inverses to undo or redo them. Setting GanttModel subscribes to
 * the model's four change events, and also to Disposed when the model is an IComponent. Each event
 * args object then passes through OnGanttModelChanged, which files it according to _state: in
 * Record it goes on the undo list and clears redo, in Undo it goes on redo, in Redo it goes back
 * on undo, and in Rollback it is dropped. Undo and Redo both call UndoCommand, which writes back
 * OldValue or reverses an add, delete or move, so whatever events the model raises meanwhile land
 * on the opposite list. Macros wrap several commands between the shared _BeginMacro and _EndMacro
 * marker objects so that they undo as one step. An activity's Adjusting change to true opens such
 * a macro automatically.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
    [DefaultProperty("GanttModel")]
    [DefaultEvent("UndoRedoChanged")]
    [Description("Handles Gantt model events to provide undo/redo.")]
    public class GanttModelUndoManager : MarshalByValueComponent
    {
        /// <summary>
        /// Model whose events are recorded; null while detached.
        /// </summary>
        private IGanttModel _model;
        /// <summary>
        /// Macro nesting depth. Only the outermost BeginMacro pushes _BeginMacro, and only the
        /// EndMacro that brings the depth back to zero closes the macro.
        /// </summary>
        private int _inMacro = 0;
        /// <summary>
        /// Recorded commands plus macro markers, oldest first. Last is the next entry to undo, and
        /// First is the oldest one, which trimming removes.
        /// </summary>
        private LinkedList<object> _undo = new LinkedList<object>();
        /// <summary>
        /// Inverse commands gathered while undoing; Last is the next entry to redo.
        /// </summary>
        private LinkedList<object> _redo = new LinkedList<object>();
        /// <summary>
        /// Set when a Reset event arrives inside a macro; after that nothing is recorded until that
        /// macro ends.
        /// </summary>
        private bool _stopRecording = false;
        /// <summary>
        /// Decides which list incoming model events go to; Undo, Redo and RollbackMacro switch it
        /// temporarily and then restore it.
        /// </summary>
        private UndoManagerState _state = UndoManagerState.Record;
        /// <summary>
        /// Event that opened the current automatic macro; ShouldStopMacro checks whether its
        /// activity is still in the model.
        /// </summary>
        private object _macroCommand = null;
        /// <summary>
        /// Most entries, macro markers included, that _undo may hold after TrimToLimit runs.
        /// </summary>
        private int _limit = int.MaxValue / 2;

        /// <summary>
        /// Record appends new events to undo, Undo sends them to redo, Redo sends them back to
        /// undo, and Rollback discards them.
        /// </summary>
        enum UndoManagerState
        {
            Record,
            Undo,
            Redo,
            Rollback
        }

        /// <summary>
        /// Creates a manager with no model; assign GanttModel later to start recording.
        /// </summary>
        public GanttModelUndoManager() : this((IGanttModel)null)
        {
        }

        public GanttModelUndoManager(IGanttModel model)
        {
            // Goes through the setter, so a non-null model is subscribed at once.
            GanttModel = model;
        }

        /// <summary>
        /// Unsubscribes so the model no longer calls into a disposed manager. Clearing _model
        /// directly skips the setter's list reset and its UndoRedoChanged event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_model != null)
                {
                    Disconnect(_model);
                    _model = null;
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The Disposed subscription lets a model that is disposed detach itself through
        /// DetachGanttModel.
        /// </summary>
        private void Connect(IGanttModel model)
        {
            if (model is IComponent)
            {
                ((IComponent)model).Disposed += new System.EventHandler(DetachGanttModel);
            }
            model.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
            model.ResourcesChanged += new ResourcesChangeEventHandler(ResourcesChanged);
            model.ConstraintsChanged += new ConstraintsChangeEventHandler(ConstraintsChanged);
            model.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
        }

        /// <summary>
        /// Newly built delegates for the same method and instance compare equal to the ones added
        /// in Connect, so each -= removes its handler.
        /// </summary>
        private void Disconnect(IGanttModel model)
        {
            if (model is IComponent)
            {
                ((IComponent)model).Disposed -= new System.EventHandler(DetachGanttModel);
            }
            model.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
            model.ResourcesChanged -= new ResourcesChangeEventHandler(ResourcesChanged);
            model.ConstraintsChanged -= new ConstraintsChangeEventHandler(ConstraintsChanged);
            model.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
        }

        /// <summary>
        /// Uses the setter, so both lists are cleared and all handlers are removed.
        /// </summary>
        private void DetachGanttModel(object sender, System.EventArgs e)
        {
            GanttModel = null;
        }

        /// <summary>
        /// Each of the four handlers passes the event args object itself on as the command.
        /// </summary>
        private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
        {
            OnGanttModelChanged(e);
        }

        private void ResourcesChanged(object sender, ResourcesChangeEventArgs e)
        {
            OnGanttModelChanged(e);
        }

        private void ConstraintsChanged(object sender, ConstraintsChangeEventArgs e)
        {
            OnGanttModelChanged(e);
        }

        private void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
        {
            OnGanttModelChanged(e);
        }

        protected virtual void OnGanttModelChanged(object command)
        {
            // _stopRecording is set only by the Reset branch below. While it is set, nothing is
            // recorded, and only a macro opened automatically can be closed from here; a macro
            // opened by BeginMacro needs the caller's EndMacro.
            if (_stopRecording)
            {
                // A drag's macro still ends on its closing event.
                if (_macroCommand != null && ShouldStopMacro(command))
                {
                    EndMacro();
                    _macroCommand = null;
                }
                return;
            }
            // Synthetic events are skipped in every state, so they reach neither list.
            if (MustIgnoreCommand(command))
            {
                return;
            }
            switch(_state)
            {
                // While undoing, each event the model raises is the inverse of the command being
                // undone, so it becomes a redo command. The redo list is never trimmed.
                case UndoManagerState.Undo:
                    PushRedoCommand(command);
                    OnUndoRedoChanged(System.EventArgs.Empty);
                    break;
                // While redoing, the events return to the undo list, which is trimmed after each
                // event outside a macro.
                case UndoManagerState.Redo:
                    PushUndoCommand(command);
                    if (!IsInMacro)
                    {
                        TrimToLimit();
                    }
                    OnUndoRedoChanged(System.EventArgs.Empty);
                    break;
                // The commands a rollback undoes are discarded rather than moved to redo.
                case UndoManagerState.Rollback:
                    break;
                default:
                    // A Reset cannot be undone, so all history is cleared. If a macro was open,
                    // its depth and its opening event are restored and a fresh _BeginMacro is
                    // pushed, which keeps the caller's later EndMacro balanced; recording then
                    // pauses until that macro ends.
                    if (!IsUndoable(command))
                    {
                        int inMacro = _inMacro;
                        object macroCommand = _macroCommand;
                        Reset();
                        if (inMacro > 0)
                        {
                            _inMacro = inMacro;
                            _macroCommand = macroCommand;
                            _undo.AddLast(_BeginMacro);
                            _stopRecording = true;
                        }
                        break;
                    }
                    // An Adjusting=true change opens the macro before it is pushed, so it becomes
                    // the first entry after _BeginMacro. A drag that sends Adjusting true, several
                    // StartTime changes and then Adjusting false therefore undoes as one step.
                    if (ShouldStartMacro(command))
                    {
                        _macroCommand = command;
                        BeginMacro();
                    }
                    // Any newly recorded command makes the redo list invalid.
                    ResetRedoCommands();
                    // Inside a macro this push may merge the command with the previous one or
                    // cancel both.
                    PushUndoCommand(command);
                    if (IsInMacro)
                    {
                        // EndMacro trims and notifies once the depth reaches zero, so the method
                        // returns here without a second notification.
                        if (ShouldStopMacro(command))
                        {
                            EndMacro();
                            _macroCommand = null;
                            return;
                        }
                    }
                    else
                    {
                        // Outside a macro the limit is enforced after every push; inside one,
                        // trimming waits until EndMacro.
                        TrimToLimit();
                    }
                    OnUndoRedoChanged(System.EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Counts every entry, macro markers included, against _limit.
        /// </summary>
        private bool UndoLimitReached
        {
            get { return _undo.Count > _limit; }
        }

        /// <summary>
        /// Drops the oldest undo step, either a single command or a whole macro. Example: [Begin,
        /// a, b, End, c] becomes [c]. If no _EndMacro follows the marker, the list is emptied.
        /// </summary>
        private void RemoveUndoHead()
        {
            if (_undo.Count <= 0)
            {
                return;
            }
            object head = _undo.First.Value;
            _undo.Remove(_undo.First);
            if (head == _BeginMacro)
            {
                // Seek end of macro.

                while (_undo.Count > 0 && head != _EndMacro)
                {
                    head = _undo.First.Value;
                    _undo.Remove(_undo.First);
                }
            }
        }

        /// <summary>
        /// Removes whole oldest steps until at most _limit entries remain, so one pass may drop
        /// several entries.
        /// </summary>
        private void TrimToLimit()
        {
            while (UndoLimitReached)
            {
                RemoveUndoHead();
            }
        }

        private void ResetUndoCommands()
        {
            _undo.Clear();
        }

        private void ResetRedoCommands()
        {
            _redo.Clear();
        }

        /// <summary>
        /// Null means the list is empty; Undo treats that as nothing to do.
        /// </summary>
        private object PeekUndoCommand()
        {
            if (_undo.Count == 0)
            {
                return null;
            }
            return _undo.Last.Value;
        }

        /// <summary>
        /// Null means the list is empty; Redo treats that as nothing to do.
        /// </summary>
        private object PeekRedoCommand()
        {
            if (_redo.Count == 0)
            {
                return null;
            }
            return _redo.Last.Value;
        }

        /// <summary>
        /// Removes the entry only when one exists, so popping an empty list returns null and
        /// changes nothing.
        /// </summary>
        private object PopUndoCommand()
        {
            object command = PeekUndoCommand();
            if (command != null)
            {
                _undo.Remove(_undo.Last);
            }
            return command;
        }

        private object PopRedoCommand()
        {
            object command = PeekRedoCommand();
            if (command != null)
            {
                _redo.Remove(_redo.Last);
            }
            return command;
        }

        /// <summary>
        /// With compression, the new command and the current top either merge into one command that
        /// replaces the top, or cancel out to null, in which case the top is removed and nothing is
        /// pushed. Macro markers are plain objects, so they never match an event type and are never
        /// merged.
        /// </summary>
        private void PushUndoCommand(object command, bool compress)
        {
            object compressedCommand;
            if (compress && CompressUndoCommands(PeekUndoCommand(), command, out compressedCommand))
            {
                PopUndoCommand();
                command = compressedCommand;
            }
            if (command != null)
            {
                _undo.AddLast(command);
            }
        }

        /// <summary>
        /// Compresses only inside a macro, so outside macros every change stays its own undo step.
        /// </summary>
        private void PushUndoCommand(object command)
        {
            PushUndoCommand(command, IsInMacro);
        }

        /// <summary>
        /// Pushes the command as is, with no compression and no null check.
        /// </summary>
        private void PushRedoCommand(object command)
        {
            _redo.AddLast(command);
        }

        /// <summary>
        /// Finds the property by name through TypeDescriptor and writes the value, the same route a
        /// property grid uses.
        /// </summary>
        private void SetPropertyValue(object instance, string property, object value)
        {
            PropertyDescriptor p = TypeDescriptor.GetProperties(instance)[property];
            if (p.IsReadOnly)
            {
                // With some dirty implementations, it might happen that
                // events for read-only property are generated. Simply
                // ignore those events.
                return;
            }
            p.SetValue(instance, value);
        }

        /// <summary>
        /// Picks the overload for the event args type; any other type throws ArgumentException.
        /// ShouldStopMacro, MustIgnoreCommand, IsUndoable and UndoCommand dispatch the same way.
        /// </summary>
        private bool ShouldStartMacro(object command)
        {
            if (command is ActivitiesChangeEventArgs)
            {
                return ShouldStartMacro(command as ActivitiesChangeEventArgs);
            }
            if (command is ResourcesChangeEventArgs)
            {
                return ShouldStartMacro(command as ResourcesChangeEventArgs);
            }
            if (command is ConstraintsChangeEventArgs)
            {
                return ShouldStartMacro(command as ConstraintsChangeEventArgs);
            }
            if (command is ReservationsChangeEventArgs)
            {
                return ShouldStartMacro(command as ReservationsChangeEventArgs);
            }
            throw new System.ArgumentException("Unknown command !");
        }

        /// <summary>
        /// Only an activity's Adjusting changing to true opens a macro. Value is unboxed, so it
        /// must hold a bool.
        /// </summary>
        private bool ShouldStartMacro(ActivitiesChangeEventArgs e)
        {
            return e.Action == ActivitiesAction.PropertyChange &&
                e.Property == "Adjusting" && (bool)e.Value;
        }

        /// <summary>
        /// Resource, constraint and reservation events never open or close a macro on their own.
        /// </summary>
        private bool ShouldStartMacro(ResourcesChangeEventArgs e)
        {
            return false;
        }

        private bool ShouldStartMacro(ConstraintsChangeEventArgs e)
        {
            return false;
        }

        private bool ShouldStartMacro(ReservationsChangeEventArgs e)
        {
            return false;
        }

        private bool ShouldStopMacro(object command)
        {
            if (command is ActivitiesChangeEventArgs)
            {
                return ShouldStopMacro(command as ActivitiesChangeEventArgs);
            }
            if (command is ResourcesChangeEventArgs)
            {
                return ShouldStopMacro(command as ResourcesChangeEventArgs);
            }
            if (command is ConstraintsChangeEventArgs)
            {
                return ShouldStopMacro(command as ConstraintsChangeEventArgs);
            }
            if (command is ReservationsChangeEventArgs)
            {
                return ShouldStopMacro(command as ReservationsChangeEventArgs);
            }
            throw new System.ArgumentException("Unknown command !");
        }

        /// <summary>
        /// The macro also ends once the activity that opened it is no longer in the model, for
        /// example after it was removed. Otherwise it ends on an Adjusting change to false.
        /// </summary>
        private bool ShouldStopMacro(ActivitiesChangeEventArgs e)
        {
            if (_macroCommand is ActivitiesChangeEventArgs &&
                 !((ActivitiesChangeEventArgs)_macroCommand).Activity.IsInModel)
            {
                return true;
            }
            return e.Action == ActivitiesAction.PropertyChange &&
                e.Property == "Adjusting" && !(bool)e.Value;
        }

        private bool ShouldStopMacro(ResourcesChangeEventArgs e)
        {
            return false;
        }

        private bool ShouldStopMacro(ConstraintsChangeEventArgs e)
        {
            return false;
        }

        private bool ShouldStopMacro(ReservationsChangeEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Only commands of the same runtime type are compared. A true result with a null command
        /// means the two changes cancel out.
        /// </summary>
        private bool CompressUndoCommands(object command1, object command2, out object command)
        {
            if (command1 != null && command2 != null &&
                command1.GetType() == command2.GetType())
            {
                ActivitiesChangeEventArgs activitiesCommand;
                ResourcesChangeEventArgs resourcesCommand;
                ConstraintsChangeEventArgs constraintsCommand;
                ReservationsChangeEventArgs reservationsCommand;
                if (command1 is ActivitiesChangeEventArgs)
                {
                    if (CompressUndoCommands(command1 as ActivitiesChangeEventArgs,
                        command2 as ActivitiesChangeEventArgs,
                        out activitiesCommand))
                    {
                        command = activitiesCommand;
                        return true;
                    }
                }
                else if (command1 is ResourcesChangeEventArgs)
                {
                    if (CompressUndoCommands(command1 as ResourcesChangeEventArgs,
                        command2 as ResourcesChangeEventArgs,
                        out resourcesCommand))
                    {
                        command = resourcesCommand;
                        return true;
                    }
                }
                else if (command1 is ConstraintsChangeEventArgs)
                {
                    if (CompressUndoCommands(command1 as ConstraintsChangeEventArgs,
                        command1 as ConstraintsChangeEventArgs,
                        out constraintsCommand))
                    {
                        command = constraintsCommand;
                        return true;
                    }
                }
                else if (command1 is ReservationsChangeEventArgs)
                {
                    if (CompressUndoCommands(command1 as ReservationsChangeEventArgs,
                        command2 as ReservationsChangeEventArgs,
                        out reservationsCommand))
                    {
                        command = reservationsCommand;
                        return true;
                    }
                }
            }
            command = null;
            return false;
        }

        /// <summary>
        /// Merges two PropertyChange commands on the same activity and property. Example:
        /// 9:00→10:00 followed by 10:00→11:00 gives Value 11:00 and OldValue 9:00, while 10:00→9:00
        /// cancels the first change and yields null.
        /// </summary>
        private bool CompressUndoCommands(ActivitiesChangeEventArgs command1, ActivitiesChangeEventArgs command2,
            out ActivitiesChangeEventArgs command)
        {
            if (command1.Activity == command2.Activity &&
                command1.Action == command2.Action &&
                command1.Action == ActivitiesAction.PropertyChange &&
                command1.Property == command2.Property)
            {
                // n: the first change's new value is the second change's old value. o: the second
                // change restores the first change's old value. When both hold, the pair is a net
                // no-op.
                bool n = command1.Value == null && command2.OldValue == null ||
                    command1.Value != null && command1.Value.Equals(command2.OldValue);
                bool o = command1.OldValue == null && command2.Value == null ||
                    command1.OldValue != null && command1.OldValue.Equals(command2.Value);
                if (n && o)
                {
                    command = null;
                }
                else
                {
                    command = new ActivitiesChangeEventArgs(
                        command1.Activity, command1.Property,
                        command2.Value, command1.OldValue);
                }
                return true;
            }
            command = null;
            return false;
        }

        /// <summary>
        /// Resource, constraint and reservation commands are never merged.
        /// </summary>
        private bool CompressUndoCommands(ResourcesChangeEventArgs command1, ResourcesChangeEventArgs command2,
            out ResourcesChangeEventArgs command)
        {
            command = null;
            return false;
        }

        private bool CompressUndoCommands(ConstraintsChangeEventArgs command1, ConstraintsChangeEventArgs command2,
            out ConstraintsChangeEventArgs command)
        {
            command = null;
            return false;
        }

        private bool CompressUndoCommands(ReservationsChangeEventArgs command1, ReservationsChangeEventArgs command2,
            out ReservationsChangeEventArgs command)
        {
            command = null;
            return false;
        }

        /// <summary>
        /// Overridable; the base version ignores only events flagged Synthetic.
        /// </summary>
        protected virtual bool MustIgnoreCommand(object command)
        {
            if (command is ActivitiesChangeEventArgs)
            {
                return MustIgnoreCommand(command as ActivitiesChangeEventArgs);
            }
            if (command is ResourcesChangeEventArgs)
            {
                return MustIgnoreCommand(command as ResourcesChangeEventArgs);
            }
            if (command is ConstraintsChangeEventArgs)
            {
                return MustIgnoreCommand(command as ConstraintsChangeEventArgs);
            }
            if (command is ReservationsChangeEventArgs)
            {
                return MustIgnoreCommand(command as ReservationsChangeEventArgs);
            }
            throw new System.ArgumentException("Unknown command !");
        }

        private bool MustIgnoreCommand(ActivitiesChangeEventArgs e)
        {
            return e.Synthetic;
        }

        private bool MustIgnoreCommand(ResourcesChangeEventArgs e)
        {
            return e.Synthetic;
        }

        private bool MustIgnoreCommand(ConstraintsChangeEventArgs e)
        {
            return e.Synthetic;
        }

        private bool MustIgnoreCommand(ReservationsChangeEventArgs e)
        {
            return e.Synthetic;
        }

        /// <summary>
        /// Overridable; the base version treats every action except Reset as undoable, and a false
        /// result clears the history in OnGanttModelChanged.
        /// </summary>
        protected virtual bool IsUndoable(object command)
        {
            if (command is ActivitiesChangeEventArgs)
            {
                return IsUndoable(command as ActivitiesChangeEventArgs);
            }
            if (command is ResourcesChangeEventArgs)
            {
                return IsUndoable(command as ResourcesChangeEventArgs);
            }
            if (command is ConstraintsChangeEventArgs)
            {
                return IsUndoable(command as ConstraintsChangeEventArgs);
            }
            if (command is ReservationsChangeEventArgs)
            {
                return IsUndoable(command as ReservationsChangeEventArgs);
            }
            throw new System.ArgumentException("Unknown command !");
        }

        private bool IsUndoable(ActivitiesChangeEventArgs e)
        {
            return e.Action != ActivitiesAction.Reset;
        }

        private bool IsUndoable(ResourcesChangeEventArgs e)
        {
            return e.Action != ResourcesAction.Reset;
        }

        private bool IsUndoable(ConstraintsChangeEventArgs e)
        {
            return e.Action != ConstraintsAction.Reset;
        }

        private bool IsUndoable(ReservationsChangeEventArgs e)
        {
            return e.Action != ReservationsAction.Reset;
        }

        /// <summary>
        /// Serves both Undo and Redo, because a redo command is itself an inverse event recorded
        /// while undoing.
        /// </summary>
        protected virtual void UndoCommand(object command)
        {
            if (command is ActivitiesChangeEventArgs)
            {
                UndoActivitiesCommand(command as ActivitiesChangeEventArgs);
                return;
            }
            if (command is ResourcesChangeEventArgs)
            {
                UndoResourcesCommand(command as ResourcesChangeEventArgs);
                return;
            }
            if (command is ConstraintsChangeEventArgs)
            {
                UndoConstraintsCommand(command as ConstraintsChangeEventArgs);
                return;
            }
            if (command is ReservationsChangeEventArgs)
            {
                UndoReservationsCommand(command as ReservationsChangeEventArgs);
                return;
            }
            throw new System.ArgumentException("Unknown command !");
        }

        /// <summary>
        /// PropertyChange restores OldValue. Add removes Children.Length items at Index from the
        /// parent's children, or from the top-level list when Activity is null; for example, two
        /// children added at index 3 become RemoveRange(3, 2). Delete inserts Children back at
        /// Index, and Move returns the activity to OldParent at OldIndex. A Reset does nothing.
        /// </summary>
        private void UndoActivitiesCommand(ActivitiesChangeEventArgs e)
        {
            switch (e.Action)
            {
                case ActivitiesAction.PropertyChange:
                    SetPropertyValue(e.Activity, e.Property, e.OldValue);
                    break;
                case ActivitiesAction.Add:
                    if (e.Activity == null)
                    {
                        GanttModel.Activities.RemoveRange(e.Index, e.Children.Length);
                    }
                    else
                    {
                        e.Activity.ChildActivities.RemoveRange(e.Index, e.Children.Length);
                    }
                    break;
                case ActivitiesAction.Delete:
                    if (e.Activity == null)
                    {
                        GanttModel.Activities.InsertRange(e.Index, e.Children);
                    }
                    else
                    {
                        e.Activity.ChildActivities.InsertRange(e.Index, e.Children);
                    }
                    break;
                case ActivitiesAction.Move:
                    GanttModel.MoveActivity(e.Activity, e.OldParent, e.OldIndex);
                    break;
            }
        }

        /// <summary>
        /// Mirrors the activity case for resources, with ChildResources and MoveResource.
        /// </summary>
        private void UndoResourcesCommand(ResourcesChangeEventArgs e)
        {
            switch (e.Action)
            {
                case ResourcesAction.PropertyChange:
                    SetPropertyValue(e.Resource, e.Property, e.OldValue);
                    break;
                case ResourcesAction.Add:
                    if (e.Resource == null)
                    {
                        GanttModel.Resources.RemoveRange(e.Index, e.Children.Length);
                    }
                    else
                    {
                        e.Resource.ChildResources.RemoveRange(e.Index, e.Children.Length);
                    }
                    break;
                case ResourcesAction.Delete:
                    if (e.Resource == null)
                    {
                        GanttModel.Resources.InsertRange(e.Index, e.Children);
                    }
                    else
                    {
                        e.Resource.ChildResources.InsertRange(e.Index, e.Children);
                    }
                    break;
                case ResourcesAction.Move:
                    GanttModel.MoveResource(e.Resource, e.OldParent, e.OldIndex);
                    break;
            }
        }

        /// <summary>
        /// Constraints are restored as a set: Add removes e.Constraints and Delete adds them back,
        /// with no index.
        /// </summary>
        private void UndoConstraintsCommand(ConstraintsChangeEventArgs e)
        {
            switch (e.Action)
            {
                case ConstraintsAction.PropertyChange:
                    SetPropertyValue(e.Constraint, e.Property, e.OldValue);
                    break;
                case ConstraintsAction.Add:
                    GanttModel.Constraints.RemoveRange(e.Constraints);
                    break;
                case ConstraintsAction.Delete:
                    GanttModel.Constraints.AddRange(e.Constraints);
                    break;
            }
        }

        /// <summary>
        /// Reservations are reversed as a set, in the same way as constraints.
        /// </summary>
        private void UndoReservationsCommand(ReservationsChangeEventArgs e)
        {
            switch (e.Action)
            {
                case ReservationsAction.PropertyChange:
                    SetPropertyValue(e.Reservation, e.Property, e.OldValue);
                    break;
                case ReservationsAction.Add:
                    GanttModel.Reservations.RemoveRange(e.Reservations);
                    break;
                case ReservationsAction.Delete:
                    GanttModel.Reservations.AddRange(e.Reservations);
                    break;
            }
        }

        /// <summary>
        /// Raised after recording, undo, redo, reset, a model change, and the end or rollback of a
        /// macro; read CanUndo and CanRedo again then.
        /// </summary>
        [Description("Occurs when commands have been added or removed from the undo/redo manager.")]
        [Category("Data")]
        public event System.EventHandler UndoRedoChanged;

        protected virtual void OnUndoRedoChanged(System.EventArgs e)
        {
            if (UndoRedoChanged != null)
            {
                UndoRedoChanged(this, e);
            }
        }

        /// <summary>
        /// Lowering the limit trims whole oldest steps right away; a value of 0 empties the undo
        /// list.
        /// </summary>
        internal int Limit
        {
            get
            {
                return _limit;
            }
            set
            {
                _limit = value;
                if (_undo.Count > _limit)
                {
                    TrimToLimit();
                }
            }
        }

        [Browsable(false)]
        public bool CanUndo
        {
            get { return _undo.Count > 0; }
        }

        [Browsable(false)]
        public bool CanRedo
        {
            get { return _redo.Count > 0; }
        }

        [Category("Data")]
        [Description("The Gantt data model to listen to.")]
        [DefaultValue(null)]
        public IGanttModel GanttModel
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    ResetUndoCommands();
                    ResetRedoCommands();
                    if (_model != null)
                    {
                        Disconnect(_model);
                    }
                    _model = value;
                    if (_model != null)
                    {
                        Connect(_model);
                    }
                    OnUndoRedoChanged(System.EventArgs.Empty);
                }
            }
        }

        [Browsable(false)]
        public bool IsInMacro
        {
            get { return _inMacro > 0; }
        }

        /// <summary>
        /// Markers are compared by reference. Being static, they are shared by every manager.
        /// </summary>
        private static object _BeginMacro = new object();
        private static object _EndMacro = new object();
        
        /// <summary>
        /// Nestable. The marker goes in only at depth zero, where PushUndoCommand does not
        /// compress.
        /// </summary>
        public void BeginMacro()
        {
            if (_inMacro == 0)
            {
                PushUndoCommand(_BeginMacro);
            }
            _inMacro++;
        }

        /// <summary>
        /// Throws when no macro is open. At depth zero it clears the automatic-macro state. If
        /// nothing was recorded since BeginMacro, the lone _BeginMacro is popped so an empty macro
        /// leaves no step; otherwise _EndMacro closes it. It then trims and notifies.
        /// </summary>
        public void EndMacro()
        {
            if (!IsInMacro)
            {
                throw new System.InvalidOperationException("Undo manager not in macro mode !");
            }
            _inMacro--;
            if (_inMacro == 0)
            {
                _macroCommand = null;
                _stopRecording = false;
                if (PeekUndoCommand() != _BeginMacro)
                {
                    PushUndoCommand(_EndMacro);
                }
                else
                {
                    PopUndoCommand();
                }
                TrimToLimit();
                OnUndoRedoChanged(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Takes the top entry. For _EndMacro, it undoes commands back to _BeginMacro in reverse
        /// order. Redo then holds End, the inverse events, and Begin last, so Redo meets Begin
        /// first and replays the inverses in the original order. Not allowed while a macro is open.
        /// </summary>
        public void Undo()
        {
            if (IsInMacro)
            {
                throw new System.InvalidOperationException("Cannot undo : Undo manager is in macro mode !");
            }

            object undoCommand = PopUndoCommand();
            if (undoCommand == null)
            {
                return;
            }
            UndoManagerState oldState = _state;
            _state = UndoManagerState.Undo;
            if (undoCommand == _EndMacro)
            {
                PushRedoCommand(undoCommand);
                undoCommand = PopUndoCommand();
                while (undoCommand != _BeginMacro)
                {
                    UndoCommand(undoCommand);
                    undoCommand = PopUndoCommand();
                }
                PushRedoCommand(undoCommand);
            }
            else
            {
                UndoCommand(undoCommand);
            }
            _state = oldState;
            OnUndoRedoChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Mirrors Undo: a macro starts at _BeginMacro on top of the redo list and runs until
        /// _EndMacro, with its events going back onto the undo list.
        /// </summary>
        public void Redo()
        {
            if (IsInMacro)
            {
                throw new System.InvalidOperationException("Cannot redo : Undo manager is in macro mode !");
            }

            object redoCommand = PopRedoCommand();
            if (redoCommand == null)
            {
                return;
            }
            UndoManagerState oldState = _state;
            _state = UndoManagerState.Redo;
            if (redoCommand == _BeginMacro)
            {
                PushUndoCommand(redoCommand);
                redoCommand = PopRedoCommand();
                while (redoCommand != _EndMacro)
                {
                    UndoCommand(redoCommand);
                    redoCommand = PopRedoCommand();
                }
                PushUndoCommand(redoCommand);
            }
            else
            {
                UndoCommand(redoCommand);
            }
            _state = oldState;
            OnUndoRedoChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Clears the history and any open macro without changing the model.
        /// </summary>
        public void Reset()
        {
            ResetUndoCommands();
            ResetRedoCommands();
            _inMacro = 0;
            _stopRecording = false;
            _state = UndoManagerState.Record;
            _macroCommand = null;
            OnUndoRedoChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Undoes everything recorded since the outermost _BeginMacro and removes the marker too.
        /// Rollback state drops the resulting events, so nothing reaches redo. The depth is forced
        /// to zero even when macros are nested.
        /// </summary>
        public void RollbackMacro()
        {
            if (!IsInMacro)
            {
                throw new System.InvalidOperationException("Cannot roll back macro : Undo manager is not in macro mode !");
            }

            UndoManagerState oldState = _state;
            _state = UndoManagerState.Rollback;

            object undoCommand = PopUndoCommand();
            while (undoCommand != _BeginMacro)
            {
                UndoCommand(undoCommand);
                undoCommand = PopUndoCommand();
            }
            _inMacro = 0;
            _macroCommand = null;
            _state = oldState;
            OnUndoRedoChanged(System.EventArgs.Empty);
        }
    }
}
