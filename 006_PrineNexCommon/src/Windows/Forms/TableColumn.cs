using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Drawing;
using PrineNex.Common.Resources;
using PrineNex.Common.Controls;
using PrineNex.Common.Util;


namespace PrineNex.Common.Windows.Forms
{
/// <summary>
/// <para>
/// A TableColumn object represents a column in a TreeTable. This class
/// is intended to be subclassed to create column
/// renderers for various types of data to be displayed in a column.
/// </para>
/// For each <see cref="TreeTable"/> column, the user can define:
/// <list type="bullet">
/// <item><description>the header of the column with the <see cref="HeaderText"/>,</description></item>
/// <item><description>the property displayed in the column with the <see cref="MappingName"/>,</description></item>
/// <item><description>the width of the column with the <see cref="Width"/>,</description></item>
/// <item><description>the text displayed when the value is null with the <see cref="NullText"/>.</description></item>
/// <item><description>the format of the text for each cell of the column with the <see cref="Format"/>,</description></item>
/// <item><description>the horizontal alignment of the text of the column with the <see cref="HorizontalTextAlignment"/> or <see cref="StringFormat"/>.</description></item>
/// <item><description>the vertical alignment of the text of the column with the <see cref="VerticalTextAlignment"/> or <see cref="StringFormat"/>.</description></item>
/// <item><description>the word wrapping of the text for each cell with the <see cref="WordWrapping"/> property.</description></item>
/// <item><description>whether the column is editable or not with the <see cref="ReadOnly"/> and <see cref="CellEditor"/> properties.</description></item>
/// </list>
/// </summary>
[TypeConverter("PrineNex.Common.Windows.Forms.Design.TableColumnConverter, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340")]
[ToolboxItem(false), DefaultProperty("MappingName"), DesignTimeVisible(false)]
public class TableColumn : Component
{
    /// <summary>Intializes a new instance of <see cref="TableColumn"/>.</summary>
    public TableColumn()
        : this(null, null)
    {
    }
    
    /// <summary>
    /// Intializes a new instance of <see cref="TableColumn"/>. 
    /// <paramref name="headerText" /> and <paramref name="mappingName" />
    /// can be <see langword="null" />.
    /// </summary>
    /// <param name="headerText">The text displayed in the header of the column.</param>
    /// <param name="mappingName">The name of the property displayed in the column.</param>
    /// <see cref="HeaderText" />
    /// <see cref="MappingName" />
    public TableColumn(string headerText, string mappingName)
    {
        _headerText = headerText;
        _width = -1;
        _mappingName = mappingName;
        _readOnly = false;
        _showToolTip = false;
        _propertyDescriptor = null;
        InitStringFormat();
    }
    
    /// <summary>
    /// Intializes a new instance of <see cref="TableColumn"/>.
    /// The <see cref="TableColumn.MappingName"/> is set to <see cref="PropertyDescriptor.Name"/>
    /// and the <see cref="TableColumn.HeaderText"/> is set to <see cref="PropertyDescriptor.DisplayName"/>.
    /// </summary>
    /// <param name="prop">
    /// The <see cref="PropertyDescriptor" /> used to initializes the column.
    /// It can be <see langword="null"/>.
    /// </param>
    public TableColumn(PropertyDescriptor prop)
    {
        _width = -1;
        _mappingName = null;
        _headerText = string.Empty;
        _readOnly = false;
        _showToolTip = false;
        _propertyDescriptor = prop;
        if (prop != null)
        {
            _mappingName = prop.Name;
            _headerText = prop.DisplayName;
        }
        InitStringFormat();
    }
    
    void InitStringFormat()
    {
        _stringFormat = new StringFormat();
        _stringFormat.Trimming = StringTrimming.EllipsisCharacter;
        _stringFormat.FormatFlags = StringFormatFlags.NoWrap;
        _stringFormat.Alignment = ToStringAlignment(System.Windows.Forms.HorizontalAlignment.Left);
    }

    internal void FireEvent(object key, EventArgs e)
    {
        EventHandler eh = Events[key] as EventHandler;
        if (eh != null)
        {
            eh(this, e);
        }
    }
    
    /// <summary>
    /// Handles changes in the model.
    /// </summary>
    /// <param name="e"></param>
    protected internal virtual void RowControllerChanged(RowControllerChangeEventArgs e)
    {
        if (e.Action == RowControllerAction.Add
            || e.Action == RowControllerAction.Delete
            || e.Action == RowControllerAction.Reset
        )
        {
            _textValueCache.Clear();
        }
    }
    
    /// <summary>
    /// Notifies that there is region to be updated in the model, identified by the rows including <paramref name="propertyName"/>.
    /// </summary>
    /// <param name="nodes"></param>
    /// <param name="indexes"></param>
    /// <param name="propertyName"></param>
    protected internal virtual void RowsChanged(object[] nodes, int[] indexes, string propertyName)
    {
        if (ShouldInvalidateColumn(propertyName))
        {
            if (nodes == null || indexes == null)
            {
                _textValueCache.Clear();
            }
            else
            {
                if (_textValueCache.Count > 0)
                {
                    foreach (int i in indexes)
                    {
                        if (i != -1)
                        {
                            _textValueCache.Remove(i);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// This method can be overriden to prevent invalidation of cache for columns without a
    /// <see cref="MappingName" /> relation.
    /// </summary>
    /// <param name="propertyName">The name of the property.</param>
    protected internal virtual bool ShouldInvalidateColumn(string propertyName)
    {
        return propertyName == null || MappingName == propertyName;
    }
    
    /// <summary>
    /// Finds the first non-group row, which is used to resolve the property by name. Returns null
    /// when there is no table or every row is a group.
    /// </summary>
    object GetFirstValidNode()
    {
        if (Table != null)
        {
            for (int i = 0; i < Table.RowCount; i++)
            {
                object node = Table.GetValueAt(i);
                if (!Table.IsGroup(i))
                {
                    return node;
                }
            }
        }
        return null;
    }

    /// <summary>Gets or sets the property descriptor that is used
    /// to obtain the column values.</summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PropertyDescriptor PropertyDescriptor
    {
        // The descriptor is resolved lazily from the first data row's properties. Until such a row
        // exists, the getter returns null on every call and tries again the next time. Once it
        // resolves, listeners are told and the text cache is reset.
        get
        {
            if (_propertyDescriptor == null && MappingName != null)
            {
                object first = GetFirstValidNode();
                if (first != null)
                {
                    _propertyDescriptor =
                        TypeDescriptor.GetProperties(first)[MappingName];
                    if (_propertyDescriptor != null)
                    {
                        OnPropertyDescriptorChanged(EventArgs.Empty);
                    }
                }
            }
            return _propertyDescriptor;
        }
        // Setting a descriptor overwrites MappingName directly, without raising
        // MappingNameChanged. A null descriptor also clears the mapping name.
        set
        {
            _propertyDescriptor = value;
            _mappingName =
                _propertyDescriptor != null ?
                    _propertyDescriptor.Name :
                    null;
            if (_table != null)
            {
                _table.ColumnChanged(this, false);
            }
            OnPropertyDescriptorChanged(EventArgs.Empty);
        }
    }
    
    /// <summary>Occurs when the <see cref="PropertyDescriptor"/> property is changed on the column.</summary>
    [Category("Property Changed"), Browsable(false), Description("Occurs when the PropertyDescriptor property is changed on the control.")]
    public event EventHandler PropertyDescriptorChanged
    {
        add
        {
            Events.AddHandler(EventPropertyDescriptor, value);
        }
        remove
        {
            Events.RemoveHandler(EventPropertyDescriptor, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="PropertyDescriptor"/> property.</summary>
    protected virtual void OnPropertyDescriptorChanged(EventArgs e)
    {
        _textValueCache.Clear();
        _computedCacheTextValues = false;
        FireEvent(EventPropertyDescriptor, e);
    }
    
    /// <summary>
    /// The format information used when convert values that aren't Strings to display in a cell of the column.
    /// Examples:
    /// value is a number -> it can be set to a <see cref="NumberFormatInfo"/> to control the textual representation of the number
    /// value is a DateTime -> it can be set to a <see cref="DateTimeFormatInfo"/> to control the textual representation of the date
    /// value is a TimeSpan -> it can be set to a <see cref="ExtendedTimeSpanFormatInfo"/> to control the textual representation of the duration
    /// </summary>
    [Browsable(false), DefaultValue(null)]
    public IFormatProvider FormatInfo
    {
        get
        {
            return _formatInfo;
        }
        // The table is notified on every assignment, even an equal one. The text cache is
        // cleared when the format info changes.
        set
        {
            if (_formatInfo == null || !_formatInfo.Equals(value))
            {
                _formatInfo = value;
                _textValueCache.Clear();
            }
            if (_table != null)
            {
                _table.ColumnChanged(this, false);
            }
        }
    }
    
    /// <summary>The format string ("d", "x", etc) to use when convert values that aren't Strings to display in a cell of the column.
    /// If you use a format that has more than one argument, for instance "{0} to {1}", the value will be used as the first argument.
    /// </summary>
    [DefaultValue(""), Browsable(true), Category("Appearance")]
    [Description("The format used to format the text in this column.")]
    [Localizable(true)]
    public string Format
    {
        get
        {
            return _format;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("Format");
            }
            if (_format != value)
            {
                _textValueCache.Clear();
                _format = value;
                if (_table != null)
                {
                    _table.ColumnChanged(this, false);
                }
                OnFormatChanged(EventArgs.Empty);
            }
        }
    }
    private string _nullText = string.Empty;
    private string _format = string.Empty;
    private string _editFormat = string.Empty;
    
    /// <summary>Occurs when the <see cref="Format"/> property is changed on the column.</summary>
    [Category("Property Changed"), Description("Occurs when the Format property is changed on the column.")]
    public event EventHandler FormatChanged
    {
        add
        {
            Events.AddHandler(EventFormat, value);
        }
        remove
        {
            Events.RemoveHandler(EventFormat, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="Format"/> property.</summary>
    protected virtual void OnFormatChanged(EventArgs e)
    {
        FireEvent(EventFormat, e);
    }
    
    /// <summary>The string ("d", "x", etc) that specifies how to format the cell when editing it.
    /// The format supports only one argument.
    /// </summary>
    [DefaultValue(""), Browsable(true), Category("Appearance")]
    [Description("The format used to format the text in this column when editing.")]
    [Localizable(true)]
    public string EditFormat
    {
        get
        {
            return _editFormat;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("EditFormat");
            }
            if (_editFormat != value)
            {
                _editFormat = value;
                OnEditFormatChanged(EventArgs.Empty);
            }
        }
    }
    
    /// <summary>Occurs when the <see cref="EditFormat"/> property is changed on the column.</summary>
    [Category("Property Changed"), Description("Occurs when the EditFormat property is changed on the column.")]
    public event EventHandler EditFormatChanged
    {
        add
        {
            Events.AddHandler(EventEditFormat, value);
        }
        remove
        {
            Events.RemoveHandler(EventEditFormat, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="EditFormat"/> property.</summary>
    protected virtual void OnEditFormatChanged(EventArgs e)
    {
        FireEvent(EventEditFormat, e);
    }
    
    /// <summary>Specifies a <see cref="StringFormat"/> object to use when drawing text in a cell of the column.</summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public StringFormat StringFormat
    {
        get
        {
            return _stringFormat;
        }
        // A null value restores the default format: near alignment, no wrap, ellipsis trimming.
        set
        {
            if (value == null)
            {
                InitStringFormat();
            }
            else
            {
                _stringFormat = value;
            }
            if (_table != null)
            {
                _table.ColumnChanged(this, false);
            }
            OnStringFormatChanged(EventArgs.Empty);
        }
    }
    
    /// <summary>
    /// Builds the GDI flags that correspond to the GDI+ StringFormat, for when the table does not
    /// use compatible text rendering. NoPrefix keeps '&amp;' literal instead of turning it into a
    /// mnemonic underline.
    /// </summary>
    internal TextFormatFlags GetTextFormatFlags(bool rightToLeft)
    {
        TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;
        flags |= TextFormatFlags.NoPrefix;
        flags |= TextFormatFlags.EndEllipsis;
        flags |= DrawUtil.ConvertTextAlignForGDI(HorizontalTextAlignment, rightToLeft);
        flags |= DrawUtil.ConvertTextPositionForGDI(VerticalTextAlignment);
        
        if (WordWrapping)
            flags |= TextFormatFlags.WordBreak;
        else
            flags |= TextFormatFlags.SingleLine;
        
        if (rightToLeft)
            flags |= TextFormatFlags.RightToLeft;

        return flags;
    }
    
    /// <summary>Occurs when the <see cref="StringFormat"/> property is changed on the column.</summary>
    [Category("Property Changed"), Browsable(false), Description("Occurs when the StringFormat property is changed on the column.")]
    public event EventHandler StringFormatChanged
    {
        add
        {
            Events.AddHandler(EventStringFormat, value);
        }
        remove
        {
            Events.RemoveHandler(EventStringFormat, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="StringFormat"/> property.</summary>
    protected virtual void OnStringFormatChanged(EventArgs e)
    {
        FireEvent(EventStringFormat, e);
    }

    /// <summary>
    /// Right and any other value map to Far. Center maps to Center, and Left maps to Near.
    /// </summary>
    internal static StringAlignment ToStringAlignment(HorizontalAlignment align)
    {
        switch (align)
        {
            case HorizontalAlignment.Left:
                return StringAlignment.Near;
            case HorizontalAlignment.Center:
                return StringAlignment.Center;
            default:
                return StringAlignment.Far;
        }
    }
    
    internal static HorizontalAlignment ToHorizontalAlignment(StringAlignment align)
    {
        switch (align)
        {
            case StringAlignment.Near:
                return HorizontalAlignment.Left;
            case StringAlignment.Center:
                return HorizontalAlignment.Center;
            default:
                return HorizontalAlignment.Right;
        }
    }
    
    /// <summary>Indicates the horizontal alignment of text in a cell of the column.</summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Obsolete("Please use HorizontalTextAlignment instead")]
    public HorizontalAlignment Alignment
    {
        get
        {
            return ToHorizontalAlignment(HorizontalTextAlignment);
        }
        set
        {
            HorizontalTextAlignment = ToStringAlignment(value);
        }
    }
    
    /// <summary>Indicates the horizontal alignment of text in a cell of the column.</summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Obsolete("Please use HorizontalTextAlignment instead")]
    public StringAlignment TextAlign
    {
        get
        {
            return HorizontalTextAlignment;
        }
        set
        {
            HorizontalTextAlignment = value;
        }
    }

    /// <summary>Gets or sets the alignment of text in a cell of the column.</summary>
    [Browsable(true), DefaultValue(StringAlignment.Near), Category("Appearance")]
    [Description("The alignment of text in a cell of the column.")]
    [Localizable(true)]
    public StringAlignment HorizontalTextAlignment
    {
        get
        {
            return _stringFormat.Alignment;
        }
        set
        {
            // A new StringFormat is built and assigned instead of mutating the current one. This
            // way the StringFormat setter notifies the table and raises StringFormatChanged, and a
            // StringFormat shared by the caller is never modified.
            if (HorizontalTextAlignment != value)
            {
                StringFormat stringFormat = new StringFormat(StringFormat);
                stringFormat.Alignment = value;
                StringFormat = stringFormat;
            }
        }
    }
    
    /// <summary>Gets or sets the vertical alignment of text in a cell of the column.</summary>
    [Browsable(true), Category("Appearance")]
    [Description("The vertical alignment of text in a cell of the column.")]
    [Localizable(true)]
    public StringAlignment VerticalTextAlignment
    {
        // While inheriting, the table's vertical alignment is reported, not the format's
        // LineAlignment. Once the setter has run, the column's own value is used until
        // ResetVerticalTextAlign.
        get
        {
            return (_table != null && _inheritsVerticalAlignment)
                ? _table.VerticalTextAlignment
                : _stringFormat.LineAlignment;
        }
        set
        {
            if (VerticalTextAlignment != value)
            {
                // Set before the copy, so LineAlignment from this point becomes the effective
                // value.
                _inheritsVerticalAlignment = false;
                StringFormat stringFormat = new StringFormat(StringFormat);
                stringFormat.LineAlignment = value;
                StringFormat = stringFormat;
            }
        }
    }
    
    internal bool ShouldSerializeVerticalTextAlign()
    {
        return !_inheritsVerticalAlignment;
    }
    
    /// <summary>
    /// The inherit flag is set first, so VerticalTextAlignment returns the table's value, and that
    /// value is copied into LineAlignment.
    /// </summary>
    internal void ResetVerticalTextAlign()
    {
        _inheritsVerticalAlignment = true;
        StringFormat stringFormat = new StringFormat(StringFormat);
        stringFormat.LineAlignment = VerticalTextAlignment;
        StringFormat = stringFormat;
    }

    /// <summary>
    /// Indicates whether the text in cells of the column is word-wrapped or not.
    /// </summary>
    [Browsable(true), DefaultValue(false), Category("Appearance")]
    [Description("Indicates whether the text in a cell should be word-wrapped.")]
    [Localizable(true)]
    public bool WordWrapping
    {
        get
        {
            // Wrapping is on exactly when the NoWrap flag is absent.
            return ((_stringFormat.FormatFlags & StringFormatFlags.NoWrap) == 0);
        }
        set
        {
            if (WordWrapping != value)
            {
                StringFormat stringFormat = new StringFormat(StringFormat);
                if (value)
                {
                    stringFormat.FormatFlags &= ~StringFormatFlags.NoWrap;
                }
                else
                {
                    stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
                }
                StringFormat = stringFormat;
            }
        }
    }
    
    /// <summary>
    /// Forces the descriptor to be looked up again from MappingName on next access. No change event
    /// is raised.
    /// </summary>
    internal void ResetPropertyDescriptor()
    {
        _propertyDescriptor = null;
        _textValueCache.Clear();
        if (_table != null)
        {
            _table.ColumnChanged(this, false);
        }
    }
    
    /// <summary>Gets or sets the name of the property displayed in the column.</summary>
    /// <remarks>The value of this property is used to create <see cref="PropertyDescriptor" />
    /// for each row object. The column displays data from the property identified by this value.
    /// For example, if the rows are <see cref="DataRowView"/> objects and the <see cref="MappingName" />
    /// is "Name", the column displays data from the "Name" field (column).
    /// </remarks>
    [Browsable(true), DefaultValue(""), Description("The name of the property displayed in the column."), Category("Data")]
    public string MappingName
    {
        get
        {
            return _mappingName;
        }
        // Dropping the descriptor forces it to be resolved again from the new name on next access.
        // Cached texts belong to the old property.
        set
        {
            // Setting the map name to null forces the column to reset
            // the propertyDescriptors.
            if (value != _mappingName)
            {
                _mappingName = value;
                _propertyDescriptor = null;
                _textValueCache.Clear();
                if (_table != null)
                {
                    _table.ColumnChanged(this, false);
                }
                OnMappingNameChanged(EventArgs.Empty);
            }
        }
    }
    
    /// <summary>Occurs when the <see cref="MappingName"/> property is changed on the control.</summary>
    [Category("Property Changed"), Description("Occurs when the MappingName property is changed on the control.")]
    public event EventHandler MappingNameChanged
    {
        add
        {
            Events.AddHandler(EventMappingName, value);
        }
        remove
        {
            Events.RemoveHandler(EventMappingName, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="MappingName"/> property.</summary>
    protected virtual void OnMappingNameChanged(EventArgs e)
    {
        FireEvent(EventMappingName, e);
    }

    /// <summary>
    /// Gets or sets whether the column is read only.
    /// </summary>
    [Browsable(true), Category("Behavior"), Description("Indicates whether the column is editable or not."), DefaultValue(false)]
    public bool ReadOnly
    {
        get
        {
            return _readOnly;
        }
        set
        {
            if (_readOnly != value)
            {
                _readOnly = value;
                OnReadOnlyChanged(EventArgs.Empty);
            }
        }
    }
    
    /// <summary>
    /// Determines if the underlying object allows to be edited.
    /// </summary>
    /// <param name="rowIndex">The index of the row</param>
    /// <returns>
    /// Returns true if the column is not read-only and its PropertyDescriptor
    /// doesn't report the property as read-only for the row object and
    /// the row object is an instance of the property's component type.
    /// </returns>
    public virtual bool IsRowEditable(int rowIndex)
    {
        // The column's ReadOnly flag overrides the property's editability.
        if (_readOnly)
        {
            return false;
        }
        PropertyDescriptor prop = PropertyDescriptor;
        if (prop == null)
        {
            return false;
        }
        // Requires a table; Table is dereferenced without a null check. The row must also be an
        // instance of the property's component type, since columns can face rows of other types.
        object rowObj = Table.GetValueAt(rowIndex);
        return
            !PropertyDescriptorUtil.IsPropertyReadOnly(prop, rowObj) &&
            prop.ComponentType.IsInstanceOfType(rowObj);
    }
    
    /// <summary>Occurs when the <see cref="ReadOnly"/> property is changed on the control.</summary>
    [Category("Property Changed"), Description("Occurs when the ReadOnly property is changed on the control.")]
    public event EventHandler ReadOnlyChanged
    {
        add
        {
            Events.AddHandler(EventReadOnly, value);
        }
        remove
        {
            Events.RemoveHandler(EventReadOnly, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="ReadOnly"/> property.</summary>
    protected virtual void OnReadOnlyChanged(EventArgs e)
    {
        FireEvent(EventReadOnly, e);
    }

    /// <summary>
    /// Gets or sets whether cells of the column own a tooltip.
    /// </summary>
    [Browsable(true), DefaultValue(false), Category("Behavior"), Description("Indicates whether the column shows a tooltip or not.")]
    public bool ShowToolTip
    {
        get
        {
            return _showToolTip;
        }
        set
        {
            if (_showToolTip != value)
            {
                _showToolTip = value;
                OnShowToolTipChanged(EventArgs.Empty);
            }
        }
    }
    
    /// <summary>Occurs when the <see cref="ShowToolTip"/> property is changed on the control.</summary>
    [Category("Property Changed"), Description("Occurs when the ShowToolTip property is changed on the control.")]
    public event EventHandler ShowToolTipChanged
    {
        add
        {
            Events.AddHandler(EventShowToolTip, value);
        }
        remove
        {
            Events.RemoveHandler(EventShowToolTip, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="ShowToolTip"/> property.</summary>
    protected virtual void OnShowToolTipChanged(EventArgs e)
    {
        FireEvent(EventShowToolTip, e);
    }
    
    /// <summary>
    /// The string used to represent a null reference.
    /// </summary>
    [Category("Appearance"), Browsable(true), Localizable(true), DefaultValue("")]
    [Description("A text displayed when the value of a cell is a null reference.")]
    public string NullText
    {
        get
        {
            return _nullText;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("NullText");
            }
            if (value != _nullText)
            {
                _textValueCache.Clear();
                _nullText = value;
                if (_table != null)
                {
                    _table.ColumnChanged(this, false);
                }
                OnNullTextChanged(EventArgs.Empty);
            }
        }
    }
    
    /// <summary>Occurs when the <see cref="NullText"/> property is changed on the control.</summary>
    [Category("Property Changed"), Description("Occurs when the NullText property is changed on the control.")]
    public event EventHandler NullTextChanged
    {
        add
        {
            Events.AddHandler(EventNullText, value);
        }
        remove
        {
            Events.RemoveHandler(EventNullText, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="NullText"/> property.</summary>
    protected virtual void OnNullTextChanged(EventArgs e)
    {
        FireEvent(EventNullText, e);
    }
    
    /// <summary>
    /// Releases the resources used by the column.
    /// </summary>
    /// <param name="disposing">Indicates whether to release all resources or not.</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    bool ShouldSerializeHeaderImageIndex()
    {
        return _headerImageIndex != -1;
    }

    /// <summary>Gets or sets an image displayed in the header of the column.</summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Image HeaderImage
    {
        get
        {
            return _headerImage;
        }
        set
        {
            if (_headerImage != value)
            {
                _headerImage = value;
                if (_table != null)
                    _table.ColumnChanged(this, false);
            }
        }
    }

    /// <summary>Notifies the receiver of the <see cref="Table"/></summary>
    internal void SetTable(TreeTable table)
    {
        if (_table != table)
        {
            _table = table;
        }
    }

    /// <summary>Gets the <see cref="TreeTable"/> that the column belongs to.</summary>
    [Browsable(false)]
    public TreeTable Table
    {
        get { return _table; }
    }

    /// <summary>Gets or sets whether the sort mode is enabled for this column.</summary>
    public bool AllowSort
    {
        get;
        set;
    }

    protected ITreeModel TreeModel
    {
        get
        {
            if (_table == null)
            {
                return null;
            }
            else
            {
                return _table.TreeModel;
            }
        }
    }
    
    protected TreeModelView TreeModelView
    {
        get
        {
            if (_table == null)
            {
                return null;
            }
            else
            {
                return _table.TreeModelView;
            }
        }
    }
    
    /// <summary>Gets or sets the width for column.</summary>
    /// <remarks>
    /// If the column is part of a Table, the TreeTable can set the width of columns
    /// according to different strategies. 
    /// </remarks>
    [Category("Layout"), Browsable(true), AmbientValue(-1), Localizable(true),
    Description("The width of the column.")]
    public int Width
    {
        // -1 means "not set". The table's preferred width is used, or 75 pixels when the column is
        // not in a table.
        get
        {
            if (_width != -1)
            {
                return _width;
            }
            else if (_table != null)
            {
                return _table.PreferredColumnWidth;
            }
            else
            {
                return 75;
            }
        }
        set
        {
            // Any negative width is normalized to -1, so -5 is the same as resetting the width.
            if (value < 0)
            {
                // any negative value is like AmbientValue
                value = -1;
            }
            if (_width != value)
            {
                _width = value;
                if (_table != null)
                {
                    // This is the only ColumnChanged call passing true; only a width change passes
                    // it.
                    _table.ColumnChanged(this, true);
                }
                OnWidthChanged(EventArgs.Empty);
            }
        }
    }
    private int _width;
    private string _headerText;
    private TreeTable _table;
    private string _mappingName;
    private bool _readOnly;
    private bool _showToolTip;
    private PropertyDescriptor _propertyDescriptor;

    /// <summary>Occurs when the <see cref="Width"/> property is changed on the control.</summary>
    [Category("Property Changed"), Description("Occurs when the Width property is changed on the control.")]
    public event EventHandler WidthChanged
    {
        add
        {
            Events.AddHandler(EventWidth, value);
        }
        remove
        {
            Events.RemoveHandler(EventWidth, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="Width"/> property.</summary>
    protected virtual void OnWidthChanged(EventArgs e)
    {
        FireEvent(EventWidth, e);
    }
    
    bool ShouldSerializeWidth()
    {
        return  _width != -1;
    }
    
    /// <summary>Computes the preferred height of a given row.</summary>
    /// <returns>The height (in pixels) needed to display the text in the <paramref name="row"/> of the column. 
    /// This value takes into account the <see cref="WordWrapping"/> property.</returns>
    protected internal virtual int GetPreferredHeight(Graphics g, int row)
    {
        string t = GetTextValue(row);
        if (!WordWrapping || string.IsNullOrEmpty(t) || Width >= GetPreferredWidth(g, row))
        {
            return Table.DefaultRowHeight;
        }
        
        Size r;
        if (Table.UseCompatibleTextRendering)
            r = Size.Round(g.MeasureString(t, Table.Font, Width, _stringFormat));
        else
            r = TextRenderer.MeasureText(t, Table.Font, new Size(Width, Int32.MaxValue), GetTextFormatFlags(Table.RightToLeft == RightToLeft.Yes));
                
        // Example: a measured height of 30 with ymargin 2 gives 30 + 4 + 2 = 36.
        return r.Height + (2 * TreeTable.ymargin) + 2;
    }

    /// <summary>
    /// Gets the preferred width of the text value of a given row in the column.
    /// </summary>
    /// <param name="g">
    /// The Graphics used to measure the values.
    /// </param>
    /// <param name="row">
    /// The index of the row which will be used to measure the text value.
    /// </param>
    /// <returns>
    /// The preferred width (in pixels) of the cell given by the
    /// column and the <paramref name="row"/>.
    /// </returns>
    protected internal virtual int GetPreferredWidth(Graphics g, int row)
    {
        Size r;
        if (Table.UseCompatibleTextRendering)
            r = Size.Ceiling(g.MeasureString(GetTextValue(row), Table.Font, int.MaxValue, _stringFormat));
        else
            r = TextRenderer.MeasureText(GetTextValue(row), Table.Font, new Size(Int32.MaxValue, Int32.MaxValue), GetTextFormatFlags(Table.RightToLeft == RightToLeft.Yes));

        // Text is measured on one unbounded line, plus a margin on each side. Example: 60 pixels
        // of text with xmargin 3 gives 66.
        return r.Width + (2 * TreeTable.xmargin);
    }
    
    /// <summary>
    /// Measures the header text centered, without wrapping, and adds the header image width and
    /// four margins. Example: 50 pixels of text, a 16 pixel image and xmargin 3 give 78.
    /// </summary>
    protected internal virtual int GetPreferredHeaderWidth(Graphics g)
    {
        Size r;
        if (Table.UseCompatibleTextRendering)
        {
            using (StringFormat f = new StringFormat())
            {
                f.Trimming = StringTrimming.EllipsisCharacter;
                f.FormatFlags = StringFormatFlags.LineLimit;
                f.LineAlignment = StringAlignment.Center;
                f.Alignment = StringAlignment.Center;
                r = Size.Ceiling(g.MeasureString(HeaderText, Table.HeaderFont, int.MaxValue, f));
            }
        }
        else
            r = TextRenderer.MeasureText(g, HeaderText, Table.HeaderFont, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
        if (HeaderImage != null)
            r.Width = r.Width + HeaderImage.Width;
        return r.Width + 4 * TreeTable.xmargin;
    }
    
    internal void EndInitTable()
    {
    }

    /// <summary>Gets or sets the text displayed in the header of the column.</summary>
    [Category("Appearance"), Browsable(true), Localizable(true), DefaultValue("")]
    [Description("The text displayed in the header of the column.")]
    public string HeaderText
    {
        get
        {
            if (_headerText != null)
            {
                return _headerText;
            }
            return string.Empty;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("HeaderText");
            }
            if (value != _headerText)
            {
                _headerText = value;
                if (_table != null)
                {
                    _table.ColumnChanged(this, false);
                }
                OnHeaderTextChanged(EventArgs.Empty);
            }
        }
    }
    
    /// <summary>Occurs when the <see cref="HeaderText"/> property is changed on the control.</summary>
    [Category("Property Changed"), Description("Occurs when the HeaderText property is changed on the control.")]
    public event EventHandler HeaderTextChanged
    {
        add
        {
            Events.AddHandler(EventHeaderText, value);
        }
        remove
        {
            Events.RemoveHandler(EventHeaderText, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="HeaderText"/> property.</summary>
    protected virtual void OnHeaderTextChanged(EventArgs e)
    {
        FireEvent(EventHeaderText, e);
    }


    /// <summary>
    /// Decides once, on first use, whether to cache text. An explicit CacheTextValues assignment
    /// makes that decision permanent. OnPropertyDescriptorChanged clears the computed flag, so the
    /// decision is made again for the new property type.
    /// </summary>
    bool GetCacheTextValues()
    {
        if (!_computedCacheTextValues && !_forcedCacheTextValues)
        {
            _cacheTextValues = ShouldCacheTextValues();
            _computedCacheTextValues = true;
        }
        return _cacheTextValues;
    }

    /// <summary>Determines if unformatted values of the column are cached.</summary>
    /// <remarks>
    /// This is a trade-off.
    /// 
    /// <para>If caching occurs, the textual representation of values for each row
    /// is stored in a hashtable and it doesn't need to be computed every time the cell
    /// is painted. However, each time a cell is added, updated or deleted, the cached value becomes
    /// invalid. Also, other cached values are invalidated for each visible row when the column width
    /// or the column position is changed.</para>
    /// 
    /// <para>If caching doesn't occur, the performance for painting pure grids is slightly better.</para>
    /// 
    /// <para>By default, values are cached only if the type of those values is <see cref="DateTime"/> or
    /// <see cref="TimeSpan"/>.</para>
    /// </remarks>
    /// <see cref="ShouldCacheTextValues"/>
    [Browsable(false)]
    public bool CacheTextValues
    {
        get
        {
            return _cacheTextValues;
        }
        // Assigning marks the choice as forced, so ShouldCacheTextValues is no longer consulted.
        // Turning caching off also drops the entries already stored.
        set
        {
            _forcedCacheTextValues = true;
            _cacheTextValues = value;
            if (!_cacheTextValues)
            {
                _textValueCache.Clear();
            }
        }
    }
    
    bool ShouldSerializeCacheTextValues()
    {
        return _forcedCacheTextValues;
    }
    
    /// <summary>
    /// Returns to automatic detection. The next GetTextValue asks ShouldCacheTextValues again.
    /// </summary>
    void ResetCacheTextValues()
    {
        _forcedCacheTextValues = false;
        _computedCacheTextValues = false;
        _cacheTextValues = false;
        _textValueCache.Clear();
    }

    /// <summary>
    /// Determines if textual representation of the content of the column is cached.
    /// </summary>
    /// <returns>
    /// <see langword="true"/>, if the <see cref="PropertyDescriptor"/> is not null
    /// and its property type is <see cref="DateTime" /> or
    /// <see cref="TimeSpan" />; <see langword="false"/> otherwise.
    /// 
    /// </returns>
    /// <remarks>
    /// Derived classes can override this method to determine when to cache or not.
    /// <seealso cref="CacheTextValues"/>
    /// </remarks>
    protected virtual bool ShouldCacheTextValues()
    {
        if (PropertyDescriptor == null)
        {
            return false;
        }

        Type propertyType = PropertyDescriptor.PropertyType;
        return propertyType == typeof(DateTime) || propertyType == typeof(TimeSpan);
    }
    
    /// <summary>Returns the textual representation of the content of a row.</summary>
    protected internal virtual string GetTextValue(int rowIndex)
    {
        // Group rows have no text in this column and are never cached.
        if (Table.IsGroup(rowIndex))
        {
            return string.Empty;
        }
        
        string textValue;

        bool cacheValue = GetCacheTextValues();
        if (cacheValue)
        {
            // A null entry means the value was never computed. Cached text, including empty text,
            // is always a non-null string.
            textValue = _textValueCache[rowIndex] as string;
            if (textValue != null)
            {
                return textValue;
            }
        }
        
        object value = GetColumnValueAtRow(rowIndex);
        if (value != null)
        {
            // The descriptor context is reused across calls. It holds the row object and property
            // only while GetText runs, and the finally block clears it even if formatting throws.
            if (_context == null)
            {
                _context = new InternalDescriptorContext();
            }

            _context.SetValues(
                Table.GetValueAt(rowIndex),
                PropertyDescriptor);

            try
            {
                textValue = GetText(value);
            }
            finally
            {
                _context.ResetValues();
            }
        }
        else if (NullText != null)
        {
            textValue = NullText;
        }
        else
        {
            textValue = string.Empty;
        }

        // The value is stored even when it came from NullText, so a later NullText change must
        // clear the cache. The NullText setter does this.
        if (cacheValue)
        {
            _textValueCache[rowIndex] = textValue;
        }

        return textValue;
    }

    /// <summary>
    /// Determines whether the tooltip value will be shown when tooltips are enabled for the table.
    /// </summary>
    /// <param name="rowIndex">The row index.</param>
    /// <param name="p">The mouse position.</param>
    /// <returns></returns>
    public virtual bool ShouldShowToolTip(int rowIndex, Point p)
    {
        // Creates and disposes a Graphics on every call, which requires the column to be in a
        // table. A tooltip is shown when an unwrapped text is wider than the column, or when the
        // text needs a taller row than the current one.
        using (Graphics g = Table.CreateGraphics())
        {
            int width = GetPreferredWidth(g, rowIndex);
            int height = GetPreferredHeight(g, rowIndex);
            return
                (!WordWrapping && Width < width) ||
                Table.GetRowHeight(rowIndex) < height;
        }
    }
    
    /// <summary>
    /// Determines whether the column supports more than one tooltip area per cell.
    /// </summary>
    /// <remarks>
    /// Derived classes can override this method to return <see langword="true"/> if they
    /// support more than one tooltip area per cell.
    /// </remarks>
    [Obsolete("Please use GetToolTipAreas instead")]
    protected internal virtual bool SupportMultipleToolTips()
    {
        return false;
    }
    
    /// <summary>
    /// Gets the value of the tooltip that will be shown in the column
    /// when the mouse is left over the cell.
    /// </summary>
    /// <param name="rowIndex">The row index of the mouse.</param>
    /// <param name="p">The position of the mouse.</param>
    /// <returns>The value of the tooltip.</returns>
    /// <remarks>
    /// Derived class can override this method to return different tooltip value
    /// depending of the <see cref="Point" /> argument.
    /// </remarks>
    public virtual string GetToolTipValue(int rowIndex, Point p)
    {
        return GetTextValue(rowIndex);
    }
    
    /// <summary>
    /// Gets the <see cref="Rectangle" /> the cell given by the mouse position.
    /// </summary>
    /// <param name="rowIndex">The row index of the mouse.</param>
    /// <param name="p">The position of the mouse.</param>
    /// <returns>The bounds of the cell relative to <see cref="Control" /> backing the <see cref="TableColumn" />.
    /// <see cref="Rectangle.Empty" />, if the mouse is not over one of the tooltip's region.</returns>
    public Rectangle GetToolTipArea(int rowIndex, Point p)
    {
        Rectangle[] areas = GetToolTipAreas(rowIndex);
        foreach (Rectangle r in areas)
        {
            if (r.Contains(p))
                return r;
        }
        return Rectangle.Empty;
    }

    /// <summary>
    /// Gets the tooltip areas of the cell in a given row.
    /// </summary>
    /// <param name="rowIndex">The row index of the mouse.</param>
    /// <returns>The bounds of the cell relative to <see cref="Control" /> backing the <see cref="TableColumn" />.</returns>
    public virtual Rectangle[] GetToolTipAreas(int rowIndex)
    {
        // Without a table, no row height exists to size the area.
        if (Table == null)
        {
            throw new NullReferenceException("TableColumn not added to a Table !");
        }
        // One area covers the whole cell, in cell-relative coordinates starting at 0,0.
        Rectangle r = new Rectangle(0, 0, Width, Table.GetRowHeight(rowIndex));
        return new Rectangle[] { r };
    }
    
    /// <summary>Gets the value of a cell given by the column and the <paramref name="rowIndex"/>.</summary>
    /// <remarks>
    /// The value is retrieved from the collection (list, array, etc) that is the DataSource
    /// of the <see cref="TreeTable"/>. If the <see cref="MappingName"/> is valid and
    /// the value is not null, a <see cref="PropertyDescriptor"/> is used to get the value
    /// at that row in the collection.
    /// </remarks>
    /// <param name="rowIndex">Row index.</param>
    /// <returns>Value returned can be null.</returns>
    /// <see cref="PropertyDescriptor"/>
    public virtual object GetColumnValueAtRow(int rowIndex)
    {
        // Returns null for a null row or an unresolved property. Getter exceptions are also
        // swallowed, because rows of different types can share the column.
        object value = Table.GetValueAt(rowIndex);
        PropertyDescriptor prop = PropertyDescriptor;
        if (value == null || prop == null)
        {
            return null;
        }
        try
        {
            return prop.GetValue(value);
        }
        catch (Exception)
        {
            // if exception occurs
            // avoid incompatibilities
            // because for one rowIndex, you must be
            // able to return a value even if the column
            // is not compatible for this row
            return null;
        }
    }
    
    /// <summary>Sets the <paramref name="value"/>, a property in a collection
    /// given by the <paramref name="rowIndex"/>.
    /// </summary>
    /// <remarks>
    /// The value is set on the collection (list, array, etc) that is the DataSource
    /// of the <see cref="TreeTable"/>. If the <see cref="MappingName"/> is valid and
    /// the value is not null, a <see cref="PropertyDescriptor"/> is used to set the value
    /// at that row in the collection.
    /// </remarks>
    /// <param name="rowIndex">Row index.</param>
    /// <param name="value">The value to be set - can be null.</param>
    public virtual void SetColumnValueAtRow(int rowIndex, object value)
    {
        // Silently does nothing when the property is missing or read-only, or when the column is
        // not in a table.
        PropertyDescriptor prop = PropertyDescriptor;
        if (prop != null && !prop.IsReadOnly && Table != null)
        {
            PropertyDescriptor.SetValue(Table.GetValueAt(rowIndex), value);
        }
    }
    
    /// <summary>
    /// Associates a <see cref="ITreeTableCellEditor" /> instance with the specified column.
    /// </summary>
    [Browsable(false), Category("Behavior"), DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ITreeTableCellEditor CellEditor
    {
        get
        {
            return _cellEditor;
        }
        set
        {
            if (_cellEditor != value)
            {
                _cellEditor = value;
                OnCellEditorChanged(EventArgs.Empty);
            }
        }
    }
    
    /// <summary>Occurs when the <see cref="CellEditor"/> property is changed on the control.</summary>
    [Category("Property Changed"), Browsable(false), Description("Occurs when the CellEditor property is changed on the control.")]
    public event EventHandler CellEditorChanged
    {
        add
        {
            Events.AddHandler(EventCellEditor, value);
        }
        remove
        {
            Events.RemoveHandler(EventCellEditor, value);
        }
    }
    
    /// <summary>Handles changes to the <see cref="CellEditor"/> property.</summary>
    protected virtual void OnCellEditorChanged(EventArgs e)
    {
        FireEvent(EventCellEditor, e);
    }
    
    /// <summary>
    /// For TimeSpan and DateTime properties, a null or culture-only format info is wrapped in the
    /// extended format info. Any other provider is returned unchanged.
    /// </summary>
    internal IFormatProvider GetFormatProvider()
    {
        PropertyDescriptor propertyDescriptor = PropertyDescriptor;
        if (propertyDescriptor != null)
        {
            if (_formatInfo == null || _formatInfo is CultureInfo)
            {
                if (propertyDescriptor.PropertyType == typeof(TimeSpan))
                    return ExtendedTimeSpanFormatInfo.GetInstance(_formatInfo);
                else if (propertyDescriptor.PropertyType == typeof(DateTime))
                    return ExtendedDateTimeFormatInfo.GetInstance(_formatInfo);
            }
        }
        return _formatInfo;
    }
    
    /// <summary>Gets the <see cref="TypeConverter"/> for the column.
    /// The <see cref="TypeConverter"/> is obtained from the <see cref="PropertyDescriptor"/>.
    /// </summary>
    internal TypeConverter GetTypeConverter()
    {
        // The stock TimeSpan and DateTime converters are replaced by shared pretty converters.
        // Custom converters are kept.
        PropertyDescriptor desc = PropertyDescriptor;
        if (desc == null)
        {
            return null;
        }
        
        if (desc.PropertyType == typeof(TimeSpan) && desc.Converter.GetType() == typeof(TimeSpanConverter))
        {
            return _prettyTimeSpanConverter;
        }
        
        if (desc.PropertyType == typeof(DateTime) && desc.Converter.GetType() == typeof(DateTimeConverter))
        {
            return _prettyDateTimeConverter;
        }

        return desc.Converter;
    }
    
    private static readonly TypeConverter _prettyTimeSpanConverter = new PrettyTimeSpanConverter();
    private static readonly TypeConverter _prettyDateTimeConverter = new PrettyDateTimeConverter();
    
    /// <summary>
    /// Chooses between the TypeConverter and composite formatting. A non-default FormatInfo or a
    /// non-empty Format always wins. Otherwise a custom converter is used, unless both the
    /// converter and the format info are defaults; then IFormattable values, or values without a
    /// usable converter, are formatted.
    /// </summary>
    private bool ShouldUseTypeConverter(object value)
    {
        // These two flags hold the negation of the property they read. isFormatInfoDefault is true
        // when the format info is NOT the default.
        bool isFormatInfoDefault = !HasDefaultFormatInfo;
        bool isTypeConverterDefault = !HasDefaultTypeConverter;
        
        bool useFormatting;
        if (isFormatInfoDefault)
        {
            useFormatting = true;
        }
        else if (isTypeConverterDefault)
            useFormatting = false;
        else
        {
            useFormatting = value is IFormattable || !IsValidTypeConverter;
        }
        return !useFormatting;
    }
    
    /// <summary>
    /// ReferenceConverter is rejected so that object references are formatted instead of being
    /// converted to component names.
    /// </summary>
    private bool IsValidTypeConverter
    {
        get
        {
            TypeConverter converter = GetTypeConverter();
            return
                converter != null &&
                converter.GetType() != typeof(ReferenceConverter) &&
                converter.CanConvertTo(_context, typeof(string));
        }
    }
    
    private bool HasDefaultTypeConverter
    {
        get
        {
            PropertyDescriptor desc = PropertyDescriptor;
            if (desc == null)
            {
                return true;
            }
            
            // A converter is treated as the default when it is the same one TypeDescriptor returns
            // for the property type.
            return
                TypeDescriptor.GetConverter(desc.PropertyType) == desc.Converter;
        }
    }
    
    private bool HasDefaultFormatInfo
    {
        get
        {
            return
                (_formatInfo == null || _formatInfo is CultureInfo)
                && _format.Length == 0;
        }
    }

    /// <summary>
    /// Converts a non-string cell value to text. Strings pass through unchanged, and any converter
    /// or formatting exception falls back to value.ToString(). A value whose runtime type is not
    /// assignable to the property type skips both the converter and the format and goes straight to
    /// ToString().
    /// </summary>
    private string GetText(object value)
    {
        if (value is String)
        {
            return (string) value;
        }
        
        PropertyDescriptor propertyDescriptor = PropertyDescriptor;
        if (propertyDescriptor != null && propertyDescriptor.PropertyType.IsAssignableFrom(value.GetType()))
        {
            try
            {
                if (ShouldUseTypeConverter(value))
                {
                    TypeConverter typeConverter = GetTypeConverter();
                    if(typeConverter != null && typeConverter.CanConvertTo(_context, typeof(string)))
                        return typeConverter.ConvertToString(_context, _formatInfo as CultureInfo, value);
                }
                else
                {
                    // The value is always argument zero, so a Format of "N2" becomes "{0:N2}". An
                    // empty Format gives "{0}", which still goes through the format provider. A
                    // Format that already contains placeholders is used as it is.
                    string fmt = _format.IndexOf('{') >= 0 ? _format : (_format.Length > 0 ? "{0:" + _format + "}" : "{0}");
                    return string.Format(GetFormatProvider(), fmt, value);
                }
            }
            catch (Exception)
            {
            }
        }
        return value == null ? string.Empty : value.ToString();
    }

    /// <summary>Repaints a given cell in the column.</summary>
    /// <param name="g">The <see cref="Graphics"/> to paint the <paramref name="rowIndex"/> cell of the column.</param>
    /// <param name="bounds">The <see cref="Rectangle"/> to paint (relative to Client origin).</param>
    /// <param name="rowIndex">The index of the cell to paint.</param>
    /// <param name="background">The <see cref="Brush"/> used to draw the background.
    /// This parameter can be <see langword="null"/> to avoid painting background.</param>
    /// <param name="foreground">The <see cref="Brush"/> used to draw the foreground of the cell.
    /// This parameter can't be <see langword="null"/>.</param>
    /// <param name="font">The <see cref="Font"/> used to draw the foreground of the cell.
    /// This parameter can't be <see langword="null"/>.</param>
    /// <param name="isRightToLeft">
    /// Determines whether the text is printed from Right-To-Left or Left-To-Right way.
    /// </param>
    /// <see cref="GetPreferredWidth"/>
    /// <see cref="GetPreferredHeight"/>
    /// <see cref="GetPreferredHeaderWidth" />
    protected internal virtual void Paint(Graphics g, Rectangle bounds, int rowIndex, Brush background, Brush foreground, Font font, bool isRightToLeft)
    {
        if (background != null)
            g.FillRectangle(background, bounds);

        // Near and Far text is nudged 2 pixels away from the edge it is aligned to. Centered text
        // is not moved.
        switch (VerticalTextAlignment)
        {
            case StringAlignment.Near:
                bounds.Y += 2;
                break;
            case StringAlignment.Far:
                bounds.Y -= 2;
                break;
        }

        // Requires a table; _table is dereferenced here.
        if (_table.UseCompatibleTextRendering)
        {
            using (StringFormat cellFormat = new StringFormat(_stringFormat))
            {
                if (font != null && foreground != null)
                {
                    // LineLimit hides a partly visible last line. It applies only when the cell is
                    // at least one default row tall.
                    if (WordWrapping && bounds.Height >= Table.DefaultRowHeight)
                        cellFormat.FormatFlags |= StringFormatFlags.LineLimit;
                    if (isRightToLeft)
                        cellFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    string textValue = GetTextValue(rowIndex);
                    
                    g.DrawString(textValue, font, foreground, bounds, cellFormat);
                } // END if (font != null && foreground != null)
            }
        }
        else if (font != null && foreground != null && foreground is SolidBrush)
        {
            string textValue = GetTextValue(rowIndex);
            TextRenderer.DrawText(g, textValue, font, bounds, ((SolidBrush)foreground).Color, GetTextFormatFlags(isRightToLeft));
        }
    }

    /// <summary>
    /// Shared by all columns and never emptied. The lock guards the lookup and insert against
    /// concurrent callers.
    /// </summary>
    protected static System.Collections.Generic.Dictionary<string, Image> _iconCache = new System.Collections.Generic.Dictionary<string, Image>();

    protected Image GetIconFromCache(string resourceKey)
    {
        Image icon = null;

        lock (_iconCache)
        {
            if (!_iconCache.TryGetValue(resourceKey, out icon))
            {
                // A null image from the resource manager is cached too, so a missing key is looked
                // up only once.
                icon = ((IQResourceManager)IQResourceManager.ImagesResources).GetImage(resourceKey);
                _iconCache.Add(resourceKey, icon);
            }
        }
        return icon;
    }

    /// <summary>Repaint the header of a given cell in the column.</summary>
    /// <param name="g">The <see cref="Graphics"/> to paint the <paramref name="bounds"/> of the header from the column.</param>
    /// <param name="bounds">The <see cref="Rectangle"/> to paint (relative to <see cref="TreeTable.ColumnHeaderBounds"/>).</param>
    /// <param name="background">The <see cref="Brush"/> used to draw the background of the header.
    /// This parameter can be <see langword="null"/>.</param>
    /// <param name="foreground">The <see cref="Brush"/> used to draw the foreground of the header.
    /// This parameter can't be <see langword="null"/>.</param>
    /// <param name="rightToLeft">
    /// Determines whether the text of the header is printed from Right-To-Left or Left-To-Right way.
    /// </param>
    protected internal virtual void PrintHeader(Graphics g, Rectangle bounds, Brush foreground, Brush background, bool rightToLeft)
    {
        Image headerImage = HeaderImage;
        string headerText = HeaderText;
        // An empty header counts as no text. With no image either, nothing is painted, and the
        // background argument is never used.
        if (headerText.Length == 0)
        {
            headerText = null;
        }
        
        if (headerText == null && headerImage == null)
        {
            return;
        }
        
        if (_table.UseCompatibleTextRendering)
        {
            if (headerImage == null)
            {
                using (StringFormat format = new StringFormat())
                {
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    // LineLimit is applied only when the header is taller than one line of the
                    // header font.
                    if (Table.HeaderFont.GetHeight(g) < bounds.Height)
                        format.FormatFlags |= StringFormatFlags.LineLimit;
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Center;
                    // This assignment replaces the flags, so LineLimit set above is dropped for
                    // right-to-left headers.
                    if (rightToLeft)
                        format.FormatFlags = StringFormatFlags.DirectionRightToLeft;
                    g.DrawString(headerText, Table.HeaderFont, foreground, bounds, format);
                }
                return;
            }
        }
        else
        {
            if (headerImage == null)
            {
                TextFormatFlags f = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix |
            TextFormatFlags.TextBoxControl | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;
                if (rightToLeft)
                    f |= TextFormatFlags.RightToLeft;
                // A foreground that is not a SolidBrush falls through and paints no text.
                SolidBrush sb = foreground as SolidBrush;
                if (sb != null)
                {
                    TextRenderer.DrawText(g, headerText, Table.HeaderFont, bounds, sb.Color, f);
                    return;
                }
            }
        }
        
        // header Image is not null
        if (headerImage != null)
        {
            // The image size is scaled by the display scale factors to center it. It is drawn
            // unscaled at that position.
            int w = (int)Math.Round(headerImage.Width * ControlHelper.ScaleFactorWidth);
            int h = (int)Math.Round(headerImage.Height * ControlHelper.ScaleFactorHeight);
                
            int x;
            // The image is centered but kept 2 pixels inside the leading edge. Example: for
            // left-to-right with bounds at X 0, width 10 and w 16, x is max(2, -3), which is 2.
            if (rightToLeft)
                x = Math.Min(bounds.Right - 2 - w, bounds.X + bounds.Width / 2 - w / 2);
            else
                x = Math.Max(bounds.X + 2, bounds.X + bounds.Width / 2 - w / 2);
            int y = bounds.Y + bounds.Height / 2 - h / 2;
            g.DrawImageUnscaled(headerImage, x, y);
        }
    }

    private static readonly object EventWidth = new object();
    private static readonly object EventHeaderText = new object();
    private static readonly object EventMappingName = new object();
    private static readonly object EventNullText = new object();
    private static readonly object EventReadOnly = new object();
    private static readonly object EventShowToolTip = new object();
    private static readonly object EventPropertyDescriptor = new object();
    private static readonly object EventCellEditor = new object();
    private static readonly object EventFormat = new object();
    private static readonly object EventEditFormat = new object();
    private static readonly object EventStringFormat = new object();
    
    int _headerImageIndex = -1;
    
    Hashtable _textValueCache = new Hashtable();
    
    IFormatProvider _formatInfo;
    
    StringFormat _stringFormat;
    
    InternalDescriptorContext _context;
    bool _inheritsVerticalAlignment = true;

    Image _headerImage;

    ITreeTableCellEditor _cellEditor;
    
    bool _computedCacheTextValues;
    bool _forcedCacheTextValues;
    bool _cacheTextValues;
    
}

}
