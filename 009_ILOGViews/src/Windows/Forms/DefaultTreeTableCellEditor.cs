using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Forms
{
  /// <summary>
  /// Represents a default cell editor bound to a table. It is shared
  /// across the columns containing an editable reference to the same
  /// property.
  /// When the editor is displayed, it is associated with the constrained
  /// reference. Modifying its value through the editor modifies the
  /// value of the cell within its associated table. Each time the editor
  /// gets a new association, the value it renders is the value of the constrained
  /// reference.
  /// The association between the editor and the reference is made according
  /// to both the type of the property and the editor properties of the
  /// column such as the Editor.
  /// </summary>
  /// <remarks>
  /// This editor is created by the table for each column for which the
  /// constrained reference is not read-only.
  /// </remarks>
  [ToolboxItem(false)]
  public class DefaultTreeTableCellEditor
    : ITreeTableCellEditor
  {
    /// <summary>
    /// Creates a new default cell editor with
    /// default value, editor and converter shared across the columns
    /// containing an editable reference to the same
    /// property.
    /// </summary>
    public DefaultTreeTableCellEditor()
      : this(new GenericValueEditor())
    {
    }

    /// <summary>
    /// Creates a new default cell editor with
    /// the specified value, editor and converter.
    /// </summary>
    /// <param name="editor"> The editor instance.</param>
    [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
    public DefaultTreeTableCellEditor(GenericValueEditor editor)
    {
      // One GenericValueEditor control is reused for every cell this editor handles.
      _editor = editor;
      // Validation is turned off on the control; committing goes through ValidateEditing and the
      // Enter key instead.
      _editor.CausesValidation = false;
      _editor.BorderStyle = BorderStyle.None;
      _editor.AutoSize = false;
      // Better visual.
      _editor.TextOffset = new Point(2, 2);
      _editor.ValueChanged += new ValueChangedEventHandler(this.ValueChanged);
      _editor.KeyPress += new KeyPressEventHandler(this.KeyPress);
      _editor.KeyDown += new KeyEventHandler(this.KeyDown);

      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(_editor);
      // Records whether Converter and Editor are still default; only defaults get replaced per
      // column in GetEditorControl, so user-set ones survive.
      _defaultConverter = !properties["Converter"].ShouldSerializeValue(_editor);
      _defaultEditor = !properties["Editor"].ShouldSerializeValue(_editor);
    }

    /// <summary>
    /// Occurs when the editing has stopped and the editor is no longer
    /// required.
    /// </summary>
    [Browsable(false)]
    public event EventHandler EditingStopped;

    /// <summary>
    /// Occurs when the editing has been validated: the user has explicitly
    /// indicated that he has finished editing. This is the signal for any listener
    /// to update its state based on changes to this editor.
    /// </summary>
    [Browsable(false)]
    public event EventHandler EditingValidated;

    /// <summary>
    /// Gets the value of the editor.
    /// </summary>
    public virtual object Value
    {
      get
      {
        return _editor.Value;
      }
    }

    /// <summary>
    /// Notifies the editor that the editing has ended.
    /// </summary>
    public virtual void StopEditing()
    {
      // Clearing the context unbinds the control from the last edited object.
      _editor.Context = null;
      OnEditingStopped(EventArgs.Empty);
    }

    /// <summary>
    /// Notifies the editor that the editing has been completed and should be validated.
    /// </summary>
    public virtual void ValidateEditing()
    {
      // Text that cannot be committed raises FormatException and EditingValidated is not fired.
      if (!_editor.CommitText())
        throw new FormatException();
      OnEditingValidated(EventArgs.Empty);
    }

    /// <summary>
    /// Gets the associated editor control.
    /// </summary>
    /// <param name="table">
    /// The table for which the editor is created.
    /// </param>
    /// <param name="value">
    /// The initial value of the editor.
    /// </param>
    /// <param name="isSelected">
    /// True if the cell is selected.
    /// </param>
    /// <param name="row">
    /// The row number of the cell for which the editor is displayed.
    /// </param>
    /// <param name="column">
    /// The column number of the cell for which the editor is displayed.
    /// </param>
    /// <returns>
    /// The editor control to use.
    /// </returns>
    [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
    public virtual Control GetEditorControl(
      TreeTable table,
      object value,
      bool isSelected, 
      int row,
      int column)
    {
      TableColumn col = table.Columns[column];

      // Set while the initial value and settings are loaded, so ValueChanged does not treat them
      // as a user edit and end editing at once.
      _settingInitialValue = true;
      try
      {
        PropertyDescriptor property = col.PropertyDescriptor;
        if (property != null)
        {
          // The editor is bound to the constrained reference with its custom
          // designer context so that
          // it can get the expected list of standard strings when
          // displaying the editor.
          _editor.Context = new InternalDescriptorContext(table.GetValueAt(row), col.PropertyDescriptor);
          // When the property type changes, converter and editor are always reset from the column
          // and both are marked default again.
          bool sameType = _editor.EditedType == col.PropertyDescriptor.PropertyType;
          if (!sameType)
          {
            _editor.EditedType = col.PropertyDescriptor.PropertyType;
            _editor.Converter =
              (col.EditFormat.Length == 0) ? col.GetTypeConverter() : null;
            _editor.Editor =
              (UITypeEditor)col.PropertyDescriptor.GetEditor(typeof(UITypeEditor));
            _defaultConverter = true;
            _defaultEditor = true;
          }
          else
          {
            if (_defaultConverter)
              _editor.Converter =
                (col.EditFormat.Length == 0) ? col.GetTypeConverter() : null;
            if (_defaultEditor)
              _editor.Editor =
                (UITypeEditor)col.PropertyDescriptor.GetEditor(typeof(UITypeEditor));
          }
          _editor.Format = col.EditFormat;
          _editor.FormatInfo = col.GetFormatProvider();
          _editor.Font = table.Font;
        }
        // Assigned even when the column has no property descriptor, so the cell value still shows.
        _editor.Value = value;
      }
      finally
      {
        _settingInitialValue = false;
      }

      // Matches the table's striping: even rows, such as row 0 or 2, use BackColor and odd rows
      // use AlternatingBackColor.
      _editor.BackColor = (row % 2 == 0) ?
        table.BackColor : table.AlternatingBackColor;
      _editor.RightToLeft = table.RightToLeft;
      _editor.TextAlign = ToHorizontalAlignment(col.TextAlign);
      // Selects all the text so typing replaces the current value.
      _editor.SelectionStart = 0;
      _editor.SelectionLength = _editor.Text.Length;
      return _editor;
    }

    /// <summary>
    /// The text editor used by this cell editor.
    /// </summary>
    public GenericValueEditor Editor
    {
      get
      {
        return _editor;
      }
    }

    private bool _settingInitialValue;
    private bool _defaultConverter;
    private bool _defaultEditor;
    private GenericValueEditor _editor;
    
    private static HorizontalAlignment ToHorizontalAlignment(StringAlignment align)
    {
      switch (align)
      {
        case StringAlignment.Center:
          return HorizontalAlignment.Center;
        case StringAlignment.Near:
          return HorizontalAlignment.Left;
        default:
          // Far and any other value map to Right.
          return HorizontalAlignment.Right;
      }
    }

    private void ValueChanged(Object sender, ValueChangedEventArgs e)
    {
      // Only a user edit completes the editing; changes with another reason, or made during setup,
      // are ignored.
      if ((!_settingInitialValue) &&
          (e.Reason == ValueChangedReason.UITypeEditor))
      {
        // Validated is raised before Stopped so listeners read the value before the editor is
        // released.
        OnEditingValidated(e);
        OnEditingStopped(e);
      }
    }

    /// <summary>
    /// Fires the EditingStopped event.
    /// </summary>
    /// <param name="e"> The data for the event.</param>
    protected virtual void OnEditingStopped(EventArgs e)
    {
      if (EditingStopped != null)
        EditingStopped(this, e);
    }

    /// <summary>
    /// Fires the EditingValidated event.
    /// </summary>
    /// <param name="e"> The data for the event.</param>
    protected virtual void OnEditingValidated(EventArgs e)
    {
      if (EditingValidated != null)
        EditingValidated(this, e);
    }

    private void KeyPress(Object sender, KeyPressEventArgs ke)
    {
      // Swallows Enter and Escape as characters so the control does not beep or insert them;
      // KeyDown handles Enter.
      if ((ke.KeyChar == '\r') || (ke.KeyChar == 27))
      {
          // The character is handled but we don't avoid the call directly 
          // to the default processing since the editor
          // may need this character in other circumstances.
        ke.Handled = true;
      }
    }

    private void KeyDown(Object sender, KeyEventArgs ke)
    {
      // Enter commits and ends editing in the same order as a completed edit: validated first,
      // then stopped.
      if (ke.KeyCode == Keys.Return)
      {
        // When the user presses the Enter Key we need to do EditingValidated() and EditingStopped() too.
        OnEditingValidated(ke);
        OnEditingStopped(ke);
      }
    }
  }
} // ILOG.Views.Windows.Forms
