using System;

namespace PrineNex.Common.Windows.Forms
{
  /// <summary>
  /// Names the cell editor type for a property. The type is kept as an assembly-qualified name so
  /// it can be given as a string and loaded only when an editor is needed.
  /// </summary>
  [AttributeUsage(AttributeTargets.All)]
  public sealed class TreeTableEditorAttribute : Attribute
  {
    private string _typeName;

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    /// <param name="type">The type of the cell editor to use. The type must implement
    /// the ITreeTableCellEditor interface or derive from the GenericValueEditor class.</param>
    public TreeTableEditorAttribute(Type type):this(type.AssemblyQualifiedName)
    {
    }

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    /// <param name="typeName">The Type.AssemblyQualifiedName value of the cell editor to use.
    /// The specified type must implement the ITreeTableCellEditor interface or derive from
    /// the GenericValueEditor class.</param>
    public TreeTableEditorAttribute(string typeName)
    {
      _typeName = typeName;
    }

    /// <summary>
    /// Gets the type name of the cell editor.
    /// </summary>
    public string TypeName
    {
      get { return _typeName; }
    }

    /// <summary>
    /// Creates an editor instance.
    /// </summary>
    /// <returns>The new cell editor instance or null if there was no suitable constructor.</returns>
    internal ITreeTableCellEditor CreateEditor()
    {
      // Returns null rather than throwing when the type cannot be resolved or has no public
      // parameterless constructor.
      Type type = Type.GetType(_typeName);

      if (type == null)
      {
        return null;
      }

      // Direct cell editors are checked first; a type that both implements the interface and
      // derives from GenericValueEditor is created directly and is never wrapped.
      if (typeof(ITreeTableCellEditor).IsAssignableFrom(type))
      {
        System.Reflection.ConstructorInfo info = type.GetConstructor(Type.EmptyTypes);
        return (info != null) ? (ITreeTableCellEditor)info.Invoke(null) : null;
      }
      else if (typeof(GenericValueEditor).IsAssignableFrom(type))
      {
        // If our type derives from GenericValueEditor, we need to call
        // a parameterless constructor that is known to exist for all
        // GenericValueEditor descendants.
        System.Reflection.ConstructorInfo info = type.GetConstructor(Type.EmptyTypes);
        if (info == null)
        {
           return null;
        }

        GenericValueEditor editorControl
           = (GenericValueEditor)info.Invoke(null);
        if (editorControl == null)
        {
           return null;
        }
        // We create the wrapped editor, providing the control editor.
        return new DefaultTreeTableCellEditor(editorControl);
      }

      return null;
    }
  }
}
