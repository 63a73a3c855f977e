using System;

namespace PrineNex.Common.Windows.Forms
{
  /// <summary>
  /// Provides data for row controller events.
  /// </summary>
  public class RowControllerChangeEventArgs : EventArgs
  {
    RowControllerAction _action;
    int _row;
    int _count;
    int _height;

    /// <summary>
    /// Initializes a new instance of the RowControllerChangeEventArgs
    /// class, representing a reset of the row collection.
    /// </summary>
    public RowControllerChangeEventArgs()
    {
      this._action = RowControllerAction.Reset;
      // Row is -1 only for the constructors without a row argument. RowCount stays 0 there, which
      // the Action alone does not show.
      this._row = -1;
    }

    /// <summary>
    /// Initializes a new instance of the RowControllerChangeEventArgs
    /// class, representing either a insertion, deletion or reset event.
    /// </summary>
    /// <param name="action">The type of change being performed on the
    /// row collection.</param>
    public RowControllerChangeEventArgs(RowControllerAction action)
    {
      this._action = action;
      this._row = -1;
    }

    /// <summary>
    /// Initializes a new instance of the RowControllerChangeEventArgs
    /// class, representing a insertion or deletion of a single row.
    /// </summary>
    /// <param name="action">The type of change being performed on the
    /// row collection.</param>
    /// <param name="row">The index of the row, if action is
    /// RowControllerAction.Insert, action is RowControllerAction.Delete
    /// or the first row, if action is RowControllerAction.Insert or
    /// RowControllerAction.Resize.</param>
    public RowControllerChangeEventArgs(RowControllerAction action, int row)
    {
      this._action = action;
      this._row = row;
      this._count = 1;
    }

    /// <summary>
    /// Initializes a new instance of the RowControllerChangeEventArgs
    /// class, representing a insertion or deletion of multiple row.
    /// </summary>
    /// <param name="action">The type of change being performed on the
    /// row collection.</param>
    /// <param name="row">The index of the first row, if action is
    /// RowControllerAction.Insert, action is RowControllerAction.Delete.</param>
    /// <param name="count">The number of rows inserted or deleted starting
    /// at row.</param>
    public RowControllerChangeEventArgs(RowControllerAction action, int row, int count)
    {
      this._action = action;
      this._row = row;
      this._count = count;
    }

    /// <summary>
    /// Initializes a new instance of the RowControllerChangeEventArgs
    /// class, representing the resizing of a row.
    /// </summary>
    /// <param name="row">The index of the row being resized.</param>
    /// <param name="height">The new height of the row.</param>
    public RowControllerChangeEventArgs(int row, int height)
    {
      // A resize always sets Action to Resize, and RowCount is 0 in that case.
      this._action = RowControllerAction.Resize;
      this._row = row;
      this._height = height;
    }

    /// <summary>
    /// Initializes a new instance of the RowControllerChangeEventArgs
    /// class, representing the scrolling of the first visible row.
    /// </summary>
    /// <param name="row">The index of the first visible row.</param>
    public RowControllerChangeEventArgs(int row)
    {
      // Row here is the new first visible row, not a row that changed.
      this._action = RowControllerAction.Scroll;
      this._row = row;
    }

    /// <summary>
    /// Gets the index of the row that has changed.
    /// </summary>
    /// <value>The index of the row that has changed, -1 if the action is
    /// RowControllerAction.Reset.</value>
    public int Row
    {
      get { return this._row; }
    }

    /// <summary>
    /// Gets the number of rows inserted or removed, starting in Row.
    /// </summary>
    /// <value>1 if the event was created for a single row without a count,
    /// the number of rows inserted or removed, starting in Row, if a count
    /// was given, 0 otherwise.</value>
    public int RowCount
    {
      get { return this._count; }
    }

    /// <summary>
    /// Gets the action that caused the event.
    /// </summary>
    /// <value>One of the RowCollectionChangeAction values.</value>
    public RowControllerAction Action
    {
      get { return this._action; }
    }

    /// <summary>
    /// Gets the height of the resized row.
    /// </summary>
    /// <value>The new height of the Row, 0 if the event has another action.</value>
    public int Height
    {
      get { return this._height; }
    }
  }
}
