/*
 * Hosts a text box, a drop-down or dialog button, an up-down button and a value preview box inside
 * a bordered container, and uses them to show and edit a value of any type. The edited type
 * supplies a TypeConverter, a UITypeEditor and, if present, a static Parse(string,
 * IFormatProvider) method. These turn the stored value into text and typed text back into a value.
 * Every change passes through CommitText or CommitValue into SetValue, which stores the value,
 * rewrites the text and raises ValueChanged with a reason. Drop-down editing runs through a nested
 * editor service that shows a separate form and pumps messages until that form is hidden, so
 * DropEditor returns only after the edit ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using PrineNex.Common.Internal;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Windows.Forms
{
    #region GenericValueEditor
    
    /// <summary>
    /// Container control whose own surface paints only the border; the text box and buttons sit in
    /// a clip control inset by the border width. Most appearance properties forward to the inner
    /// text box, so their getters report the text box state rather than a separate copy.
    /// </summary>
    [
        SecurityPermission(SecurityAction.Assert, Unrestricted = true),
        ReflectionPermission(SecurityAction.Assert, Unrestricted = true),
        UIPermission(SecurityAction.Assert, Unrestricted = true)
     ]
    [
        DefaultEvent("ValueChanged"),
        Description("Displays a control that enables to edit any kind of value."),
        Designer(typeof(GenericValueEditorDesigner)),
        ToolboxItem(false)
    ]
    public class GenericValueEditor : ContainerControl
    {

        #region Members

        /// <summary>
        /// Raised by SetValue only when the stored value really changes; the event arguments carry
        /// the ValueChangedReason that describes the source of the change, such as arrow keys, the
        /// mouse wheel or a type editor.
        /// </summary>
        [
            Category("Property Changed"),
            Description("Occurs when the Value property is changed on the control.")
        ]
        public event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Starts as a string editor, then sets Value to an empty string so the control holds a
        /// non-null value and shows empty text.
        /// </summary>
        public GenericValueEditor()
            : this(typeof(string))
        {
            this.Value = string.Empty;
        }

        /// <summary>
        /// Child controls must exist before EditedType is assigned at the end, because that setter
        /// commits the current text and lays out the children through ClipControl, which is found
        /// as the text box parent.
        /// </summary>
        public GenericValueEditor(Type editedType)
        {
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.FixedHeight, true);
            // Double buffering with user paint lets OnPaint draw the border without flicker;
            // ResizeRedraw repaints the border whenever the size changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            ResizeRedraw = true;
            _autoSize = true;
            _autoCompletion = true;
            _textEditable = true;
            _borderStyle = BorderStyle.Fixed3D;
            _drawPaintValueRect = true;


            // Layout is suspended while the children are built and wired, so the layout triggered
            // by the edited-type assignment runs once with every child in place.
            SuspendLayout();

            CausesValidation = true;
 
            _editControl = new TextBox();
            _editControl.AcceptsReturn = false;
            _editControl.AcceptsTab = false;
            _editControl.AutoSize = false;
            // The text box does not validate on its own; the outer control commits the text in
            // OnValidating, so there is a single point where a bad entry can cancel focus loss.
            _editControl.CausesValidation = false;
            _editControl.BorderStyle = BorderStyle.None;
            // Key events are forwarded to this control's overrides, which is where arrow keys, F4
            // and auto-completion tracking are handled.
            _editControl.KeyDown += new KeyEventHandler(EditKeyDown);
            _editControl.KeyUp += new KeyEventHandler(EditKeyUp);
            _editControl.KeyPress += new KeyPressEventHandler(EditKeyPress);
            _editControl.TextChanged += new EventHandler(EditTextChanged);
            _editControl.Validating += new CancelEventHandler(EditTextValidating);
            _editControl.Validated += new EventHandler(EditTextValidated);
            _editControl.GotFocus += new EventHandler(EditTextGotFocus);
            _editControl.LostFocus += new EventHandler(EditTextLostFocus);
            _editControl.Visible = true;
            
            // The drop-down button is hidden until OnConverterOrEditorChanged finds a drop-down
            // editor, a modal editor or standard values.
            _dropDownButton = new DropDownButton(this);
            _dropDownButton.Visible = false;
            _dropDownButton.Cursor = Cursors.Default;
            _dropDownButton.Click += new EventHandler(DropDownButtonClicked);
            // Both mouse-down and mouse-up are hooked, because list and drop-down editors open on
            // press while modal editors open on release; see ShouldDropDownListBox.
            _dropDownButton.MouseDown += new MouseEventHandler(DropDownButtonDown);
            _dropDownButton.MouseUp += new MouseEventHandler(DropDownButtonUp);

            _upDownButton = new UpDownButton();
            _upDownButton.Visible = false;
            _upDownButton.Cursor = Cursors.Default;
            _upDownButton.UpButtonClick += new EventHandler(UpButtonClicked);
            _upDownButton.DownButtonClick += new EventHandler(DownButtonClicked);

            _paintValueBox = new PaintValueBox(this);
            _paintValueBox.Visible = false;
            _paintValueBox.Cursor = Cursors.Default;
            _paintValueBox.Click += new EventHandler(PictureBoxClicked);
            _paintValueBox.MouseDown += new MouseEventHandler(PictureBoxDown);

            // The clip control becomes the parent of every child, and the ClipControl property
            // relies on that by reading EditControl.Parent.
            ClipControl cc = new ClipControl(this);
            cc.Controls.AddRange(new Control[] { _paintValueBox, _editControl, _dropDownButton, _upDownButton });
            Controls.Add(cc);

            // One editor service per control; it owns the reusable drop-down form and is passed as
            // the service provider to UITypeEditor.EditValue.
            _editorService = new EditorService(this);

            // Assigning the type resolves the converter, editor and Parse method, then commits the
            // current text and lays out the children.
            EditedType = editedType;

            ResumeLayout();
        }

        [
            Browsable(false), 
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public ITypeDescriptorContext Context
        {
            get { return _context; }
            set 
            {
                // When no context has been set yet, any assignment, including null, is treated as
                // a change and triggers the recomputation.
                if (_context == null || !_context.Equals(value))
                {
                    _context = value;
                    OnConverterOrEditorChanged();
                }
            }
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            LayoutSubControls();
        }

        [Browsable(false)]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }

        [Browsable(false)]
        public override ImageLayout BackgroundImageLayout
        {
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }

        [
            DefaultValue(typeof(Color), "WindowText"),
            Description("The foreground color.")
        ]
        public override Color ForeColor
        {
            get { return EditControl.ForeColor; }
            set 
            {
                if (ForeColor != value)
                {
                    EditControl.ForeColor = value;
                    OnForeColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Designer reset method by naming convention; restores the system window text color.
        /// </summary>
        private void ResetForeColor()
        {
            ForeColor = SystemColors.WindowText;
        }

        [
            DefaultValue(typeof(Color), "Window"),
            Description("The background color.")
        ]
        public override Color BackColor
        {
            get { return EditControl.BackColor; }
            set 
            {
                if (BackColor != value)
                {
                    // The system window color is stored as Color.Empty, so the text box falls back
                    // to its own default color instead of holding a fixed copy of the current
                    // system color.
                    if (value == SystemColors.Window)
                        value = Color.Empty;

                    EditControl.BackColor = value;
                    ClipControl.BackColor = EditControl.BackColor;
                    Invalidate(true);
                    OnBackColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Designer reset method by naming convention; passes through the setter, which turns the
        /// window color into Color.Empty.
        /// </summary>
        private void ResetBackColor()
        {
            BackColor = SystemColors.Window;
        }

        [
            Category("Behavior"),
            DefaultValue(true),
            Description("Indicating whether the control automatically adjusts its height to the font height.")
        ]
        public override bool AutoSize
        {
            get { return _autoSize; }
            set
            {
                if (value != _autoSize)
                {
                    _autoSize = value;
                    // AdjustHeight runs before the style change; when auto sizing is switched off
                    // it leaves the height untouched.
                    AdjustHeight();
                    SetStyle(ControlStyles.FixedHeight, value);
                    OnAutoSizeChanged(EventArgs.Empty);
                }
            }
        }

        [
            Category("Appearance"),
            DefaultValue(BorderStyle.Fixed3D),
            Description("The border style of the control."),
            Localizable(true)
        ]
        public BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                if (_borderStyle != value)
                {
                    _borderStyle = value;
                    AdjustHeight();
                    LayoutSubControls();
                    Invalidate(true);
                    OnBorderStyleChanged(EventArgs.Empty);
                }
            }
        }

        [
            Category("Property Changed"),
            Description("Occurs when the BorderStyle property is changed on the control.")
        ]
        public event EventHandler BorderStyleChanged
        {
            add { Events.AddHandler(EVENT_BORDERSTYLE, value); }
            remove { Events.RemoveHandler(EVENT_BORDERSTYLE, value); }
        }

        protected virtual void OnBorderStyleChanged(EventArgs e)
        {
            FireEvent(EVENT_BORDERSTYLE, e);
        }

        [
            Category("Appearance"),
            DefaultValue(HorizontalAlignment.Left),
            Description("The alignment of text."),
            Localizable(true)
        ]
        public HorizontalAlignment TextAlign
        {
            get { return EditControl.TextAlign; }
            set
            {
                if (TextAlign != value)
                {
                    EditControl.TextAlign = value;
                    OnTextAlignChanged(EventArgs.Empty);
                }
            }
        }

        [
            Category("Property Changed"),
            Description("Occurs when the TextAlign property is changed on the control.")
        ]
        public event EventHandler TextAlignChanged
        {
            add { Events.AddHandler(EVENT_TEXTALIGN, value); }
            remove { Events.RemoveHandler(EVENT_TEXTALIGN, value); }
        }

        protected virtual void OnTextAlignChanged(EventArgs e)
        {
            FireEvent(EVENT_TEXTALIGN, e);
        }

        [
            Category("Behavior"),
            DefaultValue(true),
            Description("Enables auto completion when possible.")
        ]
        public bool AutoCompletion
        {
            get { return _autoCompletion; }
            set
            {
                if (_autoCompletion != value)
                {
                    _autoCompletion = value;
                    OnAutoCompletionChanged(EventArgs.Empty);
                }
            }
        }

        [
            Category("Property Changed"),
            Description("Occurs when the AutoCompletion property is changed on the control.")
        ]
        public event EventHandler AutoCompletionChanged
        {
            add { Events.AddHandler(EVENT_AUTOCOMPLETION, value); }
            remove { Events.RemoveHandler(EVENT_AUTOCOMPLETION, value); }
        }

        protected virtual void OnAutoCompletionChanged(EventArgs e)
        {
            FireEvent(EVENT_AUTOCOMPLETION, e);
        }

        [
            Category("Behavior"),
            DefaultValue(true),
            Description("Enables edition on the text box.")
        ]
        public bool TextEditable
        {
            get { return _textEditable; }
            set
            {
                if (_textEditable != value)
                {
                    _textEditable = value;
                    OnTextEditableChanged(EventArgs.Empty);
                }
            }
        }

        [
            Category("Property Changed"),
            Description("Occurs when the TextEditable property is changed on the control.")
        ]
        public event EventHandler TextEditableChanged
        {
            add { Events.AddHandler(EVENT_TEXTEDITABLE, value); }
            remove { Events.RemoveHandler(EVENT_TEXTEDITABLE, value); }
        }

        protected virtual void OnTextEditableChanged(EventArgs e)
        {
            FireEvent(EVENT_TEXTEDITABLE, e);
        }

        [
            Category("Behavior"),
            DefaultValue(false),
            Description("Controls whether the text in the control can be changed or not.")
        ]
        public bool ReadOnly
        {
            get { return EditControl.ReadOnly; }
            set
            {
                if (ReadOnly != value)
                {
                    EditControl.ReadOnly = value;
                    PaintValueBox.Enabled = !value;
                    DropDownButton.Enabled = !value;
                    UpDownButton.Enabled = !value;
                    Invalidate(true);
                    OnReadOnlyChanged(EventArgs.Empty);
                }
            }
        }

        [
            Category("Property Changed"),
            Description("Occurs when the ReadOnly property is changed on the control.")
        ]
        public event EventHandler ReadOnlyChanged
        {
            add { Events.AddHandler(EVENT_TEXTREADONLY, value); }
            remove { Events.RemoveHandler(EVENT_TEXTREADONLY, value); }
        }

        protected virtual void OnReadOnlyChanged(EventArgs e)
        {
            FireEvent(EVENT_TEXTREADONLY, e);
        }

        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Point TextOffset
        {
            get { return _textOffset; }
            set
            {
                if (TextOffset != value)
                {
                    _textOffset = value;
                    AdjustHeight();
                    LayoutSubControls();
                    Invalidate(true);
                }
            }
        }

        [
          DefaultValue(false),
          Category("Appearance"),
          Description("Indicates whether the control should display an up-down button to modify the edited value.")
        ]
        public bool ShowUpDownButton
        {
            get { return _showUpDownButton; }
            set 
            { 
                if (ShowUpDownButton != value)
                {
                    _showUpDownButton = value;
                    LayoutSubControls();
                    Invalidate(true);
                }
            }
        }

        [
          DefaultValue(true),
          Category("Appearance"),
          Description("Indicates whether the control displays a frame around the area that previews the edited value.")
        ]
        public bool PaintValueFrame
        {
            get { return _drawPaintValueRect; }
            set
            {
                _drawPaintValueRect = value;
                Invalidate(true);
            }
        }

        [
          DefaultValue(false),
          Category("Appearance"),
          Description("Indicates whether the control only displays the rectangle that previews the value and not the text.")
        ]
        public bool PaintValueOnly
        {
            get { return _paintValueOnly; }
            set
            {
                _paintValueOnly = value;
                LayoutSubControls();
                Invalidate(true);
            }
        }

        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public object Value
        {
            get { return _value; }
            set { SetValue(value, ValueChangedReason.Unknown); }
        }

        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            // ValueChanged is a field-like event, so it is raised directly and not through the
            // Events list and FireEvent.
            if (ValueChanged != null)
                ValueChanged(this, e);
        }

        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int SelectionStart
        {
            get { return EditControl.SelectionStart; }
            set { EditControl.SelectionStart = value; }
        }

        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int SelectionLength
        {
            get { return EditControl.SelectionLength; }
            set { EditControl.SelectionLength = value; }
        }

        /// <summary>
        /// Reading returns the raw text box text. Writing parses the string as a value instead of
        /// setting the text, so unparsable text is ignored. Parsable text is shown re-formatted
        /// from the resulting value; for example "  5" on an int editor would be shown as "5".
        /// </summary>
        public override string Text
        {
            get { return EditControl.Text; }
            set
            {
                if (Text != value)
                    CommitText(value, ValueChangedReason.Unknown);
            }
        }

        [
            Browsable(false),
            DefaultValue(typeof(string))
        ]
        public Type EditedType
        {
            get { return _type; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
           
                if (_type != value)
                {
                    _type = value;
                    // Only a public static Parse(string, IFormatProvider) overload is looked up;
                    // if the type has none, the field stays null and CommitText skips that step.
                    _parseMethod = _type.GetMethod("Parse", new Type[] { typeof(string), typeof(IFormatProvider)});
                    _converter = null;
                    _editor = null;
                    _defaultConverter = TypeDescriptor.GetConverter(_type);
                    _defaultEditor = (UITypeEditor)TypeDescriptor.GetEditor(_type, typeof(UITypeEditor));
               
                    // If the current text does not parse as the new type, the value is cleared.
                    // SetValue raises ValueChanged when the old value was not null.
                    if (!CommitText())
                        SetValue(null, ValueChangedReason.Unknown);
    
                    OnConverterOrEditorChanged();
                }
            }
        }

        [
          Browsable(false),
          AmbientValue((string)null)
        ]
        public TypeConverter Converter
        {
            get
            {
                if (_converter != null)
                    return _converter;

                return _defaultConverter;
            }
            set
            {
                if (_converter != value)
                {
                    _converter = value;
                    OnConverterOrEditorChanged();
                }
            }
        }

        /// <summary>
        /// Designer serialization hook by naming convention; only an explicitly assigned converter
        /// is serialized.
        /// </summary>
        private bool ShouldSerializeConverter()
        {
            return _converter != null;
        }

        [
          Browsable(false),
          AmbientValue((string)null)
        ]
        public UITypeEditor Editor
        {
            get
            {
                if (_editor != null)
                    return _editor;

                return _defaultEditor;
            }
            set
            {
                if (_editor != value)
                {
                    _editor = value;
                    OnConverterOrEditorChanged();
                }
            }
        }

        /// <summary>
        /// Designer serialization hook by naming convention; only an explicitly assigned editor is
        /// serialized.
        /// </summary>
        private bool ShouldSerializeEditor()
        {
            return _editor != null;
        }

        /// <summary>
        /// Recomputes everything that depends on the converter, editor or context. A modal editor
        /// also shows the drop-down button, switched into dialog mode. The text is then
        /// regenerated, because the active converter affects formatting.
        /// </summary>
        private void OnConverterOrEditorChanged()
        {
            _paintValueSupported = PaintValueSupported();
            bool nd = NeedDialogButton();
            _hasDropButton = NeedDropButton() || nd;
            DropDownButton.Visible = _hasDropButton;
            DropDownButton.IsDialog = nd;
            LayoutSubControls();
            InternalUpdateTextWithValue();
        }

        [
          Browsable(false),
          DefaultValue((string)null)
        ]
        public IFormatProvider FormatInfo
        {
            get { return _formatInfo; }
            set
            {
                if (_formatInfo == null || !_formatInfo.Equals(value))
                {
                    _formatInfo = value;
                    InternalUpdateTextWithValue();
                }
            }
        }

        [
          Browsable(true),
          DefaultValue(""),
          Category("Appearance"),
          Description("The format that specifies how text is formatted in this control."),
          Localizable(true)
        ]
        public string Format
        {
            get { return _format; }
            set
            {
                if (value == null)
                    value = string.Empty;

                if (_format == null || _format != value)
                {
                    _format = value;
                    InternalUpdateTextWithValue();
                }
            }
        }

        protected override Size DefaultSize
        {
            // Default width of 100 pixels, with the height that auto sizing would choose.
            get { return new Size(100, PreferredHeight); }
        }

        protected override void OnCursorChanged(EventArgs e)
        {
            base.OnCursorChanged(e);
            EditControl.Cursor = Cursor;
        }

        protected override void ScaleCore(float dx, float dy)
        {
            base.ScaleCore(dx, dy);
            LayoutSubControls();
        }

        /// <summary>
        /// While auto sizing, a requested height different from the current one is replaced by
        /// PreferredHeight, so the designer and anchoring cannot stretch the control vertically.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (_autoSize && height != Height)
                height = PreferredHeight;

            base.SetBoundsCore(x, y, width, height, specified);
            LayoutSubControls();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            AdjustHeight();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            AdjustHeight();
            LayoutSubControls();
        }

        /// <summary>
        /// Closes any open drop-down, then commits the typed text. If parsing fails, validation is
        /// cancelled, which keeps focus in the control; text that is not editable is never
        /// committed here.
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            _editorService.HideDropDown();

            if (IsTextEditable())
            {
                if (!CommitText(ValueChangedReason.Validation))
                {
                    e.Cancel = true;
                }
            }
            base.OnValidating(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            _editorService.HideDropDown();
            base.OnLeave(e);
            Invalidate(true);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Invalidate(true);
        }

        /// <summary>
        /// Focus given to the container is passed on to the text box whenever it is visible.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            if (EditControl.Visible)
                EditControl.Focus();
        }

        /// <summary>
        /// Reports true while any child has focus, since the text box, not the container, normally
        /// holds it; OnMouseWheel depends on this.
        /// </summary>
        public override bool Focused
        {
            get { return ContainsFocus; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            EditControl.Enabled = Enabled;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            PaintBorder(pe.Graphics);
        }

        /// <summary>
        /// Draws the themed text box background over the whole client area when visual styles are
        /// active; the children cover its interior, so only the border remains visible.
        /// </summary>
        private void PaintBorder(Graphics g)
        {
            VisualStyleElement element = null;

            // The theme state follows the control: Disabled when disabled, otherwise ReadOnly or
            // Normal.
            if (Enabled)
            {
                if (ReadOnly)
                    element = VisualStyleElement.TextBox.TextEdit.ReadOnly;
                else
                    element = VisualStyleElement.TextBox.TextEdit.Normal;
            }
            else
            {
                element = VisualStyleElement.TextBox.TextEdit.Disabled;
            }


            if (Application.RenderWithVisualStyles && VisualStyleRenderer.IsElementDefined(element))
            {
                VisualStyleRenderer renderer = new VisualStyleRenderer(element);
                renderer.DrawBackground(g, ClientRectangle);
            }
            else
            {
                Rectangle rect = ClientRectangle;
                switch (_borderStyle)
                {
                    // DrawRectangle covers one pixel beyond the width and height, so both are
                    // reduced by one to keep the right and bottom edges inside the client area.
                    case BorderStyle.FixedSingle:
                        if (rect.Width > 0)
                            rect.Width -= 1;
                        if (rect.Height > 0)
                            rect.Height -= 1;
                        g.DrawRectangle(SystemPens.WindowFrame, rect);
                        break;
                    case BorderStyle.Fixed3D:
                        ControlPaint.DrawBorder3D(g, rect, Border3DStyle.Sunken);
                        break;
                }
            }
        }
      
        #endregion

        /// <summary>
        /// Only acts while auto sizing; setting Height goes through SetBoundsCore, which also lays
        /// out the children.
        /// </summary>
        private void AdjustHeight()
        {
            if (_autoSize)
                Height = PreferredHeight;
        }

        /// <summary>
        /// Client area reduced by BorderSize on every side; for example 100x20 with a Fixed3D
        /// border and no visual styles gives (2, 2, 96, 16).
        /// </summary>
        private Rectangle InnerClientRectangle
        {
            get
            {
                Rectangle rect = ClientRectangle;
                int bs = BorderSize;
                rect.Inflate(-bs, -bs);
                return rect;
            }
        }

        /// <summary>
        /// Border width in pixels for each side: 1 for FixedSingle, 1 or 2 for Fixed3D depending on
        /// visual styles, and 0 for None.
        /// </summary>
        private int BorderSize
        {
            get
            {
                switch (_borderStyle)
                {
                    case BorderStyle.FixedSingle:
                        return 1;
                    case BorderStyle.Fixed3D:
                        if (Application.RenderWithVisualStyles) // Visual style do not have *twice* the same border as the RAW Win32 controls.
                            return 1;
                        else
                            return 2;
                }
                return 0;
            }
        }

        /// <summary>
        /// Font height, plus four system border heights and 3 pixels when there is a border, plus
        /// twice the vertical text offset. For example, a 13-pixel font with a border height of 1
        /// and offset 0 gives 13 + 4 + 3 = 20.
        /// </summary>
        private int PreferredHeight
        {
            get
            {
                int height = Font.Height;
                if (_borderStyle != BorderStyle.None)
                {
                    Size borderSize = SystemInformation.BorderSize;
                    height += borderSize.Height * 4 + 3;
                }
                height += 2 * _textOffset.Y;
                return height;
            }
        }

        /// <summary>
        /// Looks up the delegate registered under a static key object in the Events list and
        /// invokes it when present; used by every event except ValueChanged.
        /// </summary>
        private void FireEvent(object key, EventArgs e)
        {
            EventHandler ev = (EventHandler)Events[key];
            if (ev != null)
                ev(this, e);
        }
        
        #region Protected members

        private TextBox EditControl
        {
            get { return _editControl; }
        }

        private UpDownButton UpDownButton
        {
            get { return _upDownButton; }
        }

        private DropDownButton DropDownButton
        {
            get { return _dropDownButton; }
        }

        internal PaintValueBox PaintValueBox
        {
            get { return _paintValueBox; }
        }

        /// <summary>
        /// Found through the text box parent, because the constructor keeps no separate field for
        /// the clip control.
        /// </summary>
        private ClipControl ClipControl
        {
            get { return EditControl.Parent as ClipControl; }
        }

        [
            Category("Action"),
            Description("Occurs when the picture box of the control is clicked.")
        ]
        public event EventHandler PictureBoxClick
        {
            add { Events.AddHandler(EVENT_PICTUREBOXCLICK, value); }
            remove { Events.RemoveHandler(EVENT_PICTUREBOXCLICK, value); }
        }

        [
            Category("Action"),
            Description("Occurs when the drop-down button of the control is clicked.")
        ]
        public event EventHandler DropDownButtonClick
        {
            add { Events.AddHandler(EVENT_DROPDOWNBUTTONCLICK, value); }
            remove { Events.RemoveHandler(EVENT_DROPDOWNBUTTONCLICK, value); }
        }

        [
            Category("Action"),
            Description("Occurs when the up button of the control is clicked.")
        ]
        public event EventHandler UpButtonClick
        {
            add { Events.AddHandler(EVENT_UPBUTTONCLICK, value); }
            remove { Events.RemoveHandler(EVENT_UPBUTTONCLICK, value); }
        }

        [
            Category("Action"),
            Description("Occurs when the down button of the control is clicked.")
        ]
        public event EventHandler DownButtonClick
        {
            add { Events.AddHandler(EVENT_DOWNBUTTONCLICK, value); }
            remove { Events.RemoveHandler(EVENT_DOWNBUTTONCLICK, value); }
        }
        
        private void PictureBoxClicked(object sender, EventArgs e)
        {
            OnPictureBoxClick(e);
        }

        /// <summary>
        /// A left press focuses the control. When the text cannot be typed, the press opens the
        /// editor, so the preview box acts as the way to change the value.
        /// </summary>
        private void PictureBoxDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Focus();
                if (!IsTextEditable())
                    DropEditor();
            }
        }

        /// <summary>
        /// Standard values are stepped first, and then UpButtonClick is raised in every case, so
        /// handlers can implement stepping for types without standard values.
        /// </summary>
        private void UpButtonClicked(object sender, EventArgs e)
        {
            Focus();
            if (IsEnumerable())
            {
                SelectEnumerableValue(true, ValueChangedReason.UpDownButton);
            }
            OnUpButtonClick(e);
        }

        private void DownButtonClicked(object sender, EventArgs e)
        {
            Focus();
            if (IsEnumerable())
            {
                SelectEnumerableValue(false, ValueChangedReason.UpDownButton);
            }
            OnDownButtonClick(e);
        }

        private void DropDownButtonClicked(object sender, EventArgs e)
        {
            OnDropDownButtonClick(e);
        }

        /// <summary>
        /// True for list-based and drop-down editing and false only for modal editors; this decides
        /// whether the editor opens on mouse press or mouse release.
        /// </summary>
        private bool ShouldDropDownListBox()
        {
            UITypeEditor editor = Editor;
            return editor == null || editor.GetEditStyle(Context) != UITypeEditorEditStyle.Modal;
        }
 
        /// <summary>
        /// Non-modal editors open on the press, so the drop-down appears while the button is still
        /// held.
        /// </summary>
        private void DropDownButtonDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && ShouldDropDownListBox())
            {
                Focus();
                DropEditor();
            }
        }

        /// <summary>
        /// Modal editors open on release, so the dialog is shown after the click finishes.
        /// </summary>
        private void DropDownButtonUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !ShouldDropDownListBox())
            {
                Focus();
                DropEditor();
            }
        }

        /// <summary>
        /// Raises the <see cref="PictureBoxClick"/> event.
        /// </summary>
        protected virtual void OnPictureBoxClick(EventArgs e)
        {
            FireEvent(EVENT_PICTUREBOXCLICK, e);
        }

        /// <summary>
        /// Raises the <see cref="DropDownButtonClick"/> event.
        /// </summary>
        protected virtual void OnDropDownButtonClick(EventArgs e)
        {
            FireEvent(EVENT_DROPDOWNBUTTONCLICK, e);
        }

        /// <summary>
        /// Raises the <see cref="UpButtonClick"/> event.
        /// </summary>
        protected virtual void OnUpButtonClick(EventArgs e)
        {
            FireEvent(EVENT_UPBUTTONCLICK, e);
        }

        /// <summary>
        /// Raises the <see cref="DownButtonClick"/> event.
        /// </summary>
        protected virtual void OnDownButtonClick(EventArgs e)
        {
            FireEvent(EVENT_DOWNBUTTONCLICK, e);
        }


        #endregion

        #region Private members

        /// <summary>
        /// Editor service handed to UITypeEditor.EditValue. It shows drop-down controls in a
        /// reusable borderless form and blocks the caller until the form is hidden. Commit or
        /// cancel is decided by how the form closes.
        /// </summary>
        [
            UIPermission(SecurityAction.Assert, Unrestricted = true)
        ]
        private sealed class EditorService : IServiceProvider, IWindowsFormsEditorService
        {
            private GenericValueEditor editor;
            /// <summary>
            /// Created on the first drop-down and reused afterward; its handlers are attached only
            /// once.
            /// </summary>
            private ILOG.Windows.Forms.DropDownForm _dropDownForm;
            /// <summary>
            /// Re-entrancy guard: committing the list calls CommitValue, which calls CloseDropDown
            /// again while the first call is still running.
            /// </summary>
            private bool _closingDropDown;

            public EditorService(GenericValueEditor editor)
            {
                this.editor = editor;
            }

            public GenericValueEditor Editor
            {
                get { return editor; }
            }

            /// <summary>
            /// Answers IWindowsFormsEditorService requests with itself and forwards every other
            /// request to the context, returning null when there is none.
            /// </summary>
            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IWindowsFormsEditorService))
                    return this;
                if (editor.Context != null)
                    return editor.Context.GetService(serviceType);
                return null;
            }

            /// <summary>
            /// Shows the given control under or above the editor and does not return until the form
            /// is hidden. It is called by DropEditor for the standard-value list and by drop-down
            /// type editors from within EditValue.
            /// </summary>
            public void DropDownControl(Control ctl)
            {
                if (_dropDownForm == null)
                {
                    _dropDownForm = new ILOG.Windows.Forms.DropDownForm()
                    {
                        ShowInTaskbar = false,
                        ControlBox = false,
                        MinimizeBox = false,
                        MaximizeBox = false,
                        Text = "",
                        FormBorderStyle = FormBorderStyle.FixedToolWindow,
                        StartPosition = FormStartPosition.Manual,
                        Visible = false,
                        KeyPreview = true
                    };

                    // A left click on the form itself, outside the hosted control, commits the
                    // edit.
                    _dropDownForm.MouseDown += (sender, args) =>
                        {
                            if (args.Button == MouseButtons.Left)
                            {
                                ValidateEditing();
                            }
                        };

                    // Closing or deactivating the form while it is still visible counts as a
                    // cancel. Hiding it first, as the other paths do, keeps these handlers from
                    // firing a cancel after a commit.
                    _dropDownForm.Closed += (sender, args) =>
                        {
                            if (_dropDownForm.Visible)
                            {
                                CancelEditing();
                            }
                        };

                    _dropDownForm.Deactivate += (sender, args) =>
                        {
                            if (_dropDownForm.Visible)
                            {
                                CancelEditing();
                            }
                        };

                    _dropDownForm.KeyDown += (sender, args) =>
                        {
                            // Enter commits and Escape cancels, but only without Alt, Shift or
                            // Control, so modified keys still reach the hosted control.
                            Keys code = (args.KeyData & Keys.KeyCode);
                            bool modifiers = ((int)args.KeyData & (int)(Keys.Alt | Keys.Shift | Keys.Control)) != 0;

                            if (code == Keys.Return && !modifiers)
                            {
                                ValidateEditing();
                                args.Handled = true;
                            }
                            else if (code == Keys.Escape && !modifiers)
                            {
                                CancelEditing();
                                args.Handled = true;
                            }
                        };

                }

                // The hosted control is made at least as wide as the editor minus 2 pixels, and it
                // follows the editor's right-to-left setting.
                ctl.Width = Math.Max(editor.Width - 2, ctl.Width);
                ctl.RightToLeft = editor.RightToLeft;

                // Hidden before the component is swapped so that a form reused from an earlier
                // drop-down does not show the new content at the old position.
                _dropDownForm.Visible = false;
                _dropDownForm.Component = ctl;
                _dropDownForm.DropDownControl = editor;

                Rectangle editorBounds = editor.Bounds;
                Size size = _dropDownForm.Size;

                // The screen origin of the parent's client area; the editor bounds are relative to
                // it, so adding them gives the editor's screen position.
                Point location = editor.Parent.PointToScreen(new Point(0, 0));

                Rectangle workingArea = PrineNex.Common.Internal.UnsafeNativeMethods.GetWorkingArea(MousePosition);

                // Left-to-right aligns the form's right edge with the editor's right edge;
                // right-to-left aligns the left edges. Both are clamped into the working area. For
                // example, a parent origin X of 100, editor X 50, width 150 and form width 200
                // gives 100 + 50 + 150 - 200 = 100.
                if (editor.RightToLeft == RightToLeft.No)
                    location.X = Math.Min(workingArea.X + workingArea.Width - size.Width, Math.Max(workingArea.X, location.X + editorBounds.X + editorBounds.Width - size.Width));
                else
                    location.X = Math.Min(workingArea.X + workingArea.Width - size.Width, Math.Max(workingArea.X, location.X + editorBounds.X));
                location.Y += editorBounds.Y;


                // If the form would extend below the working area it opens above the editor;
                // otherwise it opens one pixel below the editor's bottom edge.
                if (workingArea.Y + workingArea.Height < size.Height + location.Y + editor.EditControl.Height)
                    location.Y -= size.Height;
                else
                    location.Y = location.Y + editorBounds.Height + 1;

                _dropDownForm.SetBounds(location.X, location.Y, size.Width, size.Height);

                Control ddButton = editor.DropDownButton;
                try
                {
                    // Setting GWL_HWNDPARENT makes the drop-down button window the owner of the
                    // form while it is open; the finally block clears the owner again.
                    PrineNex.Common.Internal.UnsafeNativeMethods.SetWindowLong(new HandleRef(_dropDownForm, _dropDownForm.Handle),
                        PrineNex.Common.Internal.UnsafeNativeMethods.GWL_HWNDPARENT, new HandleRef(ddButton, ddButton.Handle));

                    // If some window holds mouse capture, such as the button still being pressed,
                    // it gets WM_CANCELMODE and capture is released, so the drop-down form
                    // receives the following clicks.
                    IntPtr capture = PrineNex.Common.Internal.UnsafeNativeMethods.GetCapture();
                    if (capture != IntPtr.Zero)
                    {
                        PrineNex.Common.Internal.UnsafeNativeMethods.SendMessage(new HandleRef(null, capture), PrineNex.Common.Internal.UnsafeNativeMethods.WM_CANCELMODE, 0, 0);
                        PrineNex.Common.Internal.UnsafeNativeMethods.ReleaseCapture();
                    }

                    _dropDownForm.Visible = true;
                    ctl.Focus();
                    // After the hosted control takes focus, the editor text is fully selected;
                    // DoModalLoop then blocks until one of the close paths hides the form.
                    editor.SelectEdit();
                    DoModalLoop();
                }
                finally
                {
                    PrineNex.Common.Internal.UnsafeNativeMethods.SetWindowLong(new HandleRef(_dropDownForm, _dropDownForm.Handle),
                        PrineNex.Common.Internal.UnsafeNativeMethods.GWL_HWNDPARENT, new HandleRef(null, IntPtr.Zero));

                    // Focus goes back to the drop-down button when it is visible. When
                    // CloseDropDown has already focused the text box, this moves focus again.
                    if (ddButton != null && ddButton.Visible)
                        ddButton.Focus();
                }
            }

            [
              SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)
            ]
            public void DoModalLoop()
            {
                // Pumps messages while the form is visible so the hosted control stays
                // interactive, and waits for new input between passes so the loop does not spin.
                while (_dropDownForm.Visible)
                {
                    Application.DoEvents();
                    PrineNex.Common.Internal.UnsafeNativeMethods.MsgWaitForMultipleObjects(0, 0, true, 250, 255);
                }
            }
            
            /// <summary>
            /// Hides without committing and without clearing the hosted control. OnValidating and
            /// OnLeave use it, and hiding ends DoModalLoop.
            /// </summary>
            public void HideDropDown()
            {
                if (_dropDownForm != null && _dropDownForm.Visible)
                    _dropDownForm.Visible = false;
            }
            
            /// <summary>
            /// Commits the list selection only when the list is hosted and a selection change or
            /// validation set the commit flag. It then detaches the component, hides the form and
            /// returns focus to the text box.
            /// </summary>
            public void CloseDropDown()
            {
                if (_closingDropDown)
                    return;

                try
                {
                    _closingDropDown = true;
                    if (_dropDownForm != null && _dropDownForm.Visible)
                    {
                        if (_dropDownForm.Component == editor.DropDownListBox && editor._dropDownCommit)
                        {
                            editor.CommitList();
                        }
                        _dropDownForm.Component = null;
                        _dropDownForm.DropDownControl = null;
                        _dropDownForm.Visible = false;
                        if (editor.EditControl.Visible)
                            editor.EditControl.Focus();
                    }
                }
                finally
                {
                    _closingDropDown = false;
                }
            }

            /// <summary>
            /// Modal editors show their dialog owned by this control, with the control's
            /// right-to-left setting.
            /// </summary>
            public DialogResult ShowDialog(Form dialog)
            {
                dialog.RightToLeft = editor.RightToLeft;
                return dialog.ShowDialog(editor);
            }

            /// <summary>
            /// Clearing the commit flag before hiding makes sure no list selection is committed.
            /// </summary>
            public void CancelEditing()
            {
                editor._dropDownCommit = false;
                HideDropDown();
            }

            /// <summary>
            /// Setting the commit flag before closing makes CloseDropDown commit the selected list
            /// item.
            /// </summary>
            public void ValidateEditing()
            {
                editor._dropDownCommit = true;
                CloseDropDown();
            }
        }

        /// <summary>
        /// Created on first use; a left mouse release commits the clicked item, and any selection
        /// change marks the list as worth committing.
        /// </summary>
        private DropListBox DropDownListBox
        {
            get
            {
                if (_dropDownListBox == null)
                {
                    _dropDownListBox = new DropListBox(this);
                    _dropDownListBox.MouseUp += new MouseEventHandler(OnListMouseUp);
                    _dropDownListBox.SelectedIndexChanged += new EventHandler(OnListChange); 
                    _dropDownListBox.Visible = true;
                }
                return _dropDownListBox;
            }
        }

        /// <summary>
        /// Places the clip control inside the border, then arranges the preview box, the button and
        /// the text box within it. It finishes by showing or hiding each child according to the
        /// current flags.
        /// </summary>
        private void LayoutSubControls()
        {
            // Layout the client rectangle according to the border size.
            Rectangle innerRect = InnerClientRectangle;
            ClipControl.SetBounds(innerRect.X, innerRect.Y, innerRect.Width, innerRect.Height);

            // Layout the client rectangle with border width and/or button width subtracted
            int buttonW = SystemInformation.VerticalScrollBarWidth;
            // When values can be painted, the text box is shifted 25 pixels to make room for the
            // preview box, which is paintRectWidth (20) wide plus margins.
            int offset = _paintValueSupported ? 25 : 0;

            Rectangle rect = ClipControl.ClientRectangle;

            if (_paintValueSupported)
            {
                int paintRectW = paintRectWidth;
                Rectangle pr = rect;
                pr.Inflate(0, -1);

                // In paint-only mode the preview box spans the full width minus the button and 2
                // pixels, with the button side reserved according to the reading direction.
                if (PaintValueOnly)
                {
                    pr.Width -= buttonW + 2;
                    if (RightToLeft == RightToLeft.Yes)
                    {
                        pr.X += buttonW;
                    }
                    else
                    {
                        pr.X += 1;
                    }
                }
                else
                {
                    pr.X += 1;
                    if (RightToLeft == RightToLeft.Yes)
                    {
                        // Right-to-left puts the preview box at the far side; for example, a width
                        // of 100 gives X = 100 - 20 - 1 = 79.
                        pr.X = pr.Width - paintRectW - 1;
                    }
                    pr.Width = paintRectW;
                }


                if (Application.RenderWithVisualStyles)
                {
                    pr.Inflate(-1, -1);
                }
                
                
                
                _paintValueBox.SetBounds(pr.X, pr.Y, Math.Max(0, pr.Width), Math.Max(0, pr.Height));
                _paintValueBox.Visible = true;
            }
            else
            {
                _paintValueBox.Visible = false;
            }

            // Vertical nudge for the borderless text box so its text lines up inside the themed or
            // plain border.
            int border;
            switch (BorderStyle)
            {
                case BorderStyle.FixedSingle:
                    border = 2;
                    break;
                case BorderStyle.Fixed3D:
                    border = Application.RenderWithVisualStyles ? 2 : 1;
                    break;
                default:
                    border = 0;
                    break;
            }

            if (_hasDropButton || _showUpDownButton)
            {
                // The up-down button takes priority over the drop-down button; both use the system
                // vertical scroll bar width.
                Control b = (_showUpDownButton) ? (Control)_upDownButton : (Control)_dropDownButton;
                if (RightToLeft == RightToLeft.No)
                {
                    b.SetBounds(rect.Right - buttonW, rect.Y, buttonW, rect.Height);
                    // Left-to-right: the text box follows the preview offset and text offset and
                    // stops at the button. For example, with a clip width of 100, a button width
                    // of 17 and offset 25, it starts at X 25 and is 58 wide; Math.Max keeps the
                    // sizes from going negative.
                    EditControl.SetBounds(rect.X + offset + _textOffset.X, rect.Y + border + _textOffset.Y, Math.Max(0, rect.Width - buttonW - offset - _textOffset.X), Math.Max(0, rect.Height - _textOffset.Y));
                }
                else
                {
                    b.SetBounds(rect.X, rect.Y, buttonW, rect.Height);
                    EditControl.SetBounds(buttonW + rect.X, rect.Y + border + _textOffset.Y, Math.Max(0, rect.Width - buttonW - offset - _textOffset.X), Math.Max(0, rect.Height - _textOffset.Y));
                }
                _upDownButton.Visible = _showUpDownButton;
                _dropDownButton.Visible = !_showUpDownButton;
            }
            else
            {
                if (RightToLeft == RightToLeft.No)
                {
                    EditControl.SetBounds(rect.X + offset + _textOffset.X,
                        rect.Y + border + _textOffset.Y,
                        Math.Max(0, rect.Width - offset - _textOffset.X),
                        Math.Max(0, rect.Height - _textOffset.Y));
                }
                else
                {
                    EditControl.SetBounds(rect.X,
                        rect.Y + border + _textOffset.Y,
                        Math.Max(0, rect.Width - offset - _textOffset.X),
                        Math.Max(0, rect.Height - _textOffset.Y));
                }
                _upDownButton.Visible = false;
                _dropDownButton.Visible = false;
            }

            // The text box is hidden only in paint-only mode when the editor can paint values.
            EditControl.Visible = !PaintValueOnly || !_paintValueSupported;
        }

        /// <summary>
        /// True when the converter offers standard values for the current context; this enables the
        /// list, arrow stepping, wheel stepping and completion.
        /// </summary>
        private bool IsEnumerable()
        {
            return (Converter != null && Converter.GetStandardValuesSupported(_context));
        }

        /// <summary>
        /// A drop-down button is needed for drop-down style editors or when standard values exist.
        /// </summary>
        private bool NeedDropButton()
        {
            UITypeEditor editor = Editor;
            return (editor != null && editor.GetEditStyle(Context) == UITypeEditorEditStyle.DropDown) || IsEnumerable();
        }

        private bool PaintValueSupported()
        {
            UITypeEditor editor = Editor;
            return (editor != null && editor.GetPaintValueSupported());
        }

        private bool NeedDialogButton()
        {
            UITypeEditor editor = Editor;
            return (editor != null && editor.GetEditStyle(Context) == UITypeEditorEditStyle.Modal); 
        }

        /// <summary>
        /// Converts a value to display text in priority order: strings as they are, then an
        /// explicitly set converter, then the Format string or FormatInfo (or any IFormattable),
        /// then the default converter. Exceptions are swallowed, and the last fallback is ToString,
        /// or empty text for null.
        /// </summary>
        internal string GetValueAsText(object value)
        {
            if (value is string)
                return (string)value;

            try
            {
                if (_converter != null && _converter.CanConvertTo(_context, typeof(string)))
                {
                    return _converter.ConvertToString(_context, value);
                }

                if (_formatInfo != null || _format.Length != 0 || value is IFormattable)
                {
                    // An empty format gives "{0}", so an IFormattable value is still formatted
                    // with FormatInfo as the provider.
                    string fmt = _format.Length != 0 ? "{0:" + _format + "}" : "{0}";

                    return string.Format(_formatInfo, fmt, value);
                }
                
                TypeConverter converter = Converter;
                if (converter != null && converter.CanConvertTo(_context, typeof(string)))
                {
                    return converter.ConvertToString(_context, value);
                }
            }
            catch (Exception)
            {
            }

            if (value == null)
                return string.Empty;

            return value.ToString();
        }

        /// <summary>
        /// Copies the converter's standard values into an array, or returns null when they are not
        /// supported; callers check IsEnumerable first, which also ensures the converter is not
        /// null.
        /// </summary>
        private object[] GetPropertyValueList()
        {
            object[] values = null;

            TypeConverter converter = Converter;
            if (converter.GetStandardValuesSupported(_context))
            {
                TypeConverter.StandardValuesCollection svc = converter.GetStandardValues(_context);
                values = new Object[svc.Count];
                svc.CopyTo(values, 0);
            }
            return values;
        }

        /// <summary>
        /// Opens the editing UI. With no editor, or an editor of style None, it shows the
        /// standard-value list. Otherwise it runs the editor's EditValue and commits its result.
        /// Both paths block until editing ends.
        /// </summary>
        protected virtual void DropEditor()
        {
            object committedValue = _value;

            UITypeEditor editor = Editor;
            if (editor == null || editor.GetEditStyle(Context) == UITypeEditorEditStyle.None)
            {
                if (IsEnumerable())
                {
                    object[] values = GetPropertyValueList();
                    DropDownListBox.Items.Clear();
                    using (Graphics g = CreateGraphics())
                    {
                        int maxW = 0;
                        Font font = DropDownListBox.Font;
                        foreach (object value in values)
                        {
                            // Duplicate standard values are added once; the text width is measured
                            // only when the text is actually shown.
                            if (!DropDownListBox.Items.Contains(value))
                            {
                                string text = GetValueAsText(value);

                                if (!PaintValueOnly) // The text is not displayed if the PaintValueOnly is true.
                                    maxW = Math.Max(maxW, TextRenderer.MeasureText(g, text, font).Width);

                                DropDownListBox.Items.Add(value);
                            }
                        }

                        // Widens the list so the painted preview plus a 4-pixel margin fits beside
                        // the longest text.
                        if (_paintValueSupported) // For the PictureBox.
                            maxW += paintRectWidth + 4;

                        Rectangle bounds = Bounds;
                        // The current value is preselected, and the list height is clamped between
                        // one item plus 2 pixels and 200 pixels. For example, a preferred height
                        // of 350 gives 200.
                        DropDownListBox.SelectedItem = _value;
                        DropDownListBox.Height = (int)Math.Max((font.GetHeight() + 2), Math.Min(200, DropDownListBox.PreferredHeight));
                        DropDownListBox.Width = Math.Max(maxW, bounds.Width);

                        // Selecting the current item above raises SelectedIndexChanged, which sets
                        // the commit flag, so it is reset here; only a real selection change by
                        // the user commits.
                        _dropDownCommit = false;
                        _editorService.DropDownControl(DropDownListBox);
                    }
                }
            }
            else
            {
                bool drop = false;
                try
                {
                    // The editor receives the editor service as provider; an exception from it
                    // leaves the value untouched, while any returned result, changed or not, goes
                    // through CommitValue.
                    committedValue = editor.EditValue(Context, _editorService, committedValue);
                }
                catch (Exception)
                {
                    drop = true;
                }
                if (!drop)
                    CommitValue(committedValue, ValueChangedReason.UITypeEditor);
            }
        }

        /// <summary>
        /// Marks the list as changed so that closing through Enter or a click on the form commits
        /// the selection.
        /// </summary>
        private void OnListChange(object sender, EventArgs e)
        {
            _dropDownCommit = true;
        }

        private void SelectEdit()
        {
            EditControl.SelectAll();
        }

        private void OnListMouseUp(object sender, MouseEventArgs me)
        {
            if (me.Button == MouseButtons.Left)
            {
                CommitList();
            }
        }

        /// <summary>
        /// Typing is allowed only when TextEditable is on, the preview does not replace the text,
        /// and the active converter can parse strings.
        /// </summary>
        internal bool IsTextEditable()
        {
            if (!TextEditable || (_paintValueOnly && _paintValueSupported))
                return false;

            TypeConverter converter = Converter;
            return (converter != null && converter.CanConvertFrom(_context, typeof(string)));
        }

        private void EditTextValidating(object sender, CancelEventArgs e)
        {
        }

        private void EditTextValidated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Completion runs only right after a typed character, which KeyPress flags. The flag is
        /// cleared before the text is rewritten, because setting EditControl.Text raises
        /// TextChanged again. For example, with standard values "Red" and "Green", typing "gr"
        /// shows "Green" with "een" selected, so further typing replaces the suggestion.
        /// </summary>
        private void EditTextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
            if (_autoCompletion && _editingText && IsTextEditable())
            {
                _editingText = false;
                TypeConverter converter = Converter;
                if (converter != null && converter.GetStandardValuesSupported(_context))
                {
                    string txt = Text.ToUpper();
                    if (txt.Length == 0)
                        return;
                    foreach (object value in converter.GetStandardValues(_context))
                    {
                        string s = converter.ConvertToString(_context, value);
                        if (s.ToUpper().StartsWith(txt))
                        {
                            EditControl.Text = s;
                            EditControl.Select(txt.Length, EditControl.Text.Length - txt.Length);
                            break;
                        }
                    }
                }
            }
        }

        private void EditKeyPress(object sender, KeyPressEventArgs ke)
        {
            // Escape and Backspace do not count as typing, so deleting characters does not
            // immediately re-complete the text.
            _editingText = ((ke.KeyChar != 0x1b) && (ke.KeyChar != '\b'));
            OnKeyPress(ke);
        }

        private void EditKeyDown(object sender, KeyEventArgs ke)
        {
            OnKeyDown(ke);
        }

        private void EditKeyUp(object sender, KeyEventArgs ke)
        {
            // The flag is cleared after each key release, so text changes not caused by a key
            // press never trigger completion.
            OnKeyUp(ke);
            _editingText = false;
        }

        private void EditTextLostFocus(object sender, EventArgs e)
        {
            Invalidate(true);
        }

        private void EditTextGotFocus(object sender, EventArgs e)
        {
            Invalidate(true);
        }


        #endregion

        #region Value manipulations

        /// <summary>
        /// Handles editing keys and returns true when a key was consumed. F4 or Alt+Down opens the
        /// editor and is consumed even without a drop button. Up and Down step standard values or
        /// raise the up/down events. Nothing is handled while ReadOnly.
        /// </summary>
        private bool ProcessEditorKey(Keys keyData)
        {
            if (!ReadOnly)
            {
                bool alt = ((int)(keyData & Keys.Alt) != 0);
                Keys c = keyData & Keys.KeyCode;

                // Compared with the whole key data, so F4 counts only without modifiers.
                if (keyData == Keys.F4 || (alt && c == Keys.Down))
                {
                    if (_hasDropButton)
                        DropEditor();
                    return true;
                }

                if (!alt)
                {
                    bool down = (c == Keys.Down);
                    if ((down || c == Keys.Up))
                    {
                        if (IsEnumerable())
                        {
                            // Up means previous: for the list [A, B, C] with B selected, Up
                            // selects A and Down selects C.
                            SelectEnumerableValue(!down, ValueChangedReason.ArrowKeys);
                            return true;
                        }
                        else if (ShowUpDownButton)
                        {
                            if (c == Keys.Up)
                            {
                                OnUpButtonClick(EventArgs.Empty);
                            }
                            else
                            {
                                OnDownButtonClick(EventArgs.Empty);
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Delete is treated as an input key so it reaches the control's key handling instead of
        /// dialog key processing.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Delete)
                return true;

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Editor keys are tried before normal dialog handling, so F4 and the arrow keys are not
        /// used for focus navigation.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            return ProcessEditorKey(keyData) || base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Reached through the text box KeyPress forwarding; marking the shared arguments as
        /// handled stops the text box from inserting the character when text is not editable.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs ke)
        {
            if (!IsTextEditable())
                ke.Handled = true;
            base.OnKeyPress(ke);
        }

        /// <summary>
        /// Moves to the previous or next standard value. An unmatched current value jumps to the
        /// first entry for previous and to the last entry for next. At either end of the list
        /// nothing changes, so the steps do not wrap.
        /// </summary>
        private void SelectEnumerableValue(bool previous, ValueChangedReason reason)
        {
            if (!IsEnumerable())
                return;

            object[] enumeration = GetPropertyValueList();
            if (enumeration.Length == 0)
                return;

            int index = previous ? 0 : enumeration.Length - 1;
            for (int i = 0; i < enumeration.Length; ++i)
            {
                if (object.Equals(enumeration[i], _value))
                {
                    if (previous)
                    {
                        if (i == 0)
                            return;
                        index = i - 1;
                    }
                    else
                    {
                        if (i == enumeration.Length - 1)
                            return;
                        index = i + 1;
                    }
                    break;
                }
            }
            // The new value is committed and the text fully selected, so repeated steps keep the
            // text highlighted.
            CommitValue(enumeration[index], reason);
            SelectEdit();
        }

        /// <summary>
        /// The wheel is ignored while any modifier key is held. Otherwise, for a focused, writable
        /// control, a positive delta steps back or raises UpButtonClick, and a negative one steps
        /// forward or raises DownButtonClick.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (ModifierKeys != 0)
                return;

            if (Focused && !ReadOnly)
            {
                if (IsEnumerable())
                {
                    SelectEnumerableValue(e.Delta > 0, ValueChangedReason.MouseWheel);
                }
                else if (ShowUpDownButton)
                {
                    if (e.Delta > 0)
                    {
                        OnUpButtonClick(e);
                    }
                    else
                    {
                        OnDownButtonClick(e);
                    }
                }
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Also reached from the text box through EditKeyDown; a handled key is kept from the text
        /// box.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs ke)
        {
            if (ProcessEditorKey(ke.KeyData))
            {
                ke.Handled = true;
            }
            base.OnKeyDown(ke);
        }

        /// <summary>
        /// Sets the value. DBNull is stored as null, and a non-null value must be assignable to
        /// EditedType or InvalidCastException is thrown. An equal value only refreshes the text,
        /// for example after a format change. A new value is stored, shown, repainted in the
        /// preview and reported through ValueChanged.
        /// </summary>
        private void SetValue(object value, ValueChangedReason reason)
        {
            if (value != null)
            {
                if (Convert.IsDBNull(value))
                    value = null;
                if (value != null && !EditedType.IsAssignableFrom(value.GetType()))
                    throw new InvalidCastException("GenericValueEditor.Value : Bad value type.");
            }
            if (_value == value || (_value != null && value != null && _value.Equals(value)))
            {
                InternalUpdateTextWithValue();
            }
            else
            {
                _value = value;
                // The caret moves to the start only when the displayed text actually changed.
                if (InternalUpdateTextWithValue())
                {
                    // Unselect text if any and move the caret at the top.
                    EditControl.SelectionStart = 0;
                    EditControl.SelectionLength = 0;
                }
                if (_paintValueSupported)
                    Invalidate(true);
                OnValueChanged(new ValueChangedEventArgs(reason));
            }
        }

        /// <summary>
        /// Closes any open drop-down before setting the value. Returns false instead of throwing
        /// when SetValue rejects the value, for example for a value of the wrong type.
        /// </summary>
        private bool CommitValue(object value, ValueChangedReason reason)
        {
            try
            {
                _editorService.CloseDropDown();
                SetValue(value, reason);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public way to regenerate the text from the current value, for example after the
        /// converter's output changes without a property change on this control.
        /// </summary>
        public void UpdateTextWithValue()
        {
            InternalUpdateTextWithValue();
        }

        /// <summary>
        /// Writes the formatted value into the text box and returns true only when the text
        /// actually changed; a null conversion result empties the box and returns false.
        /// </summary>
        private bool InternalUpdateTextWithValue()
        {
            string s = GetValueAsText(_value);
            if (s == null)
            {
                EditControl.Text = string.Empty;
                return false;
            }

            if (EditControl.Text != s)
            {
                EditControl.Text = s;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Commits the current text box text with reason Unknown; returns false when the text does
        /// not parse or the value is rejected.
        /// </summary>
        public bool CommitText()
        {
            return CommitText(ValueChangedReason.Unknown);
        }

        protected virtual bool CommitText(ValueChangedReason reason)
        {
            if (!CommitText(EditControl.Text, reason))
                return false;
            return true;
        }

        /// <summary>
        /// Parses text in priority order and stops at the first non-null result: an explicit
        /// converter, then DateTime.ParseExact with Format for DateTime, then the type's Parse
        /// method, then the active converter. If any step throws (other than ParseExact, which has
        /// its own catch), the remaining steps are skipped. A null result leaves the value
        /// unchanged and returns false.
        /// </summary>
        private bool CommitText(string text, ValueChangedReason reason)
        {
            object val = null;
            try
            {
                // try first to convert the text on the expected type.
                if (_converter != null && _converter.CanConvertFrom(_context, typeof(string)))
                    val = _converter.ConvertFromString(_context, CultureInfo.CurrentCulture, text);

                if (val == null && EditedType == typeof(DateTime))
                {
                    if (_formatInfo != null || _format.Length != 0)
                    {
                        try
                        {
                            val = DateTime.ParseExact(text, _format, _formatInfo, DateTimeStyles.AllowWhiteSpaces);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                
                if (val == null && _parseMethod != null)
                    val = _parseMethod.Invoke(null, new object[] { text, _formatInfo });

                TypeConverter converter = Converter;
                if (val == null && converter != null && converter.CanConvertFrom(_context, typeof(string)))
                    val = converter.ConvertFromString(_context, CultureInfo.CurrentCulture, text);
            }
            catch (Exception)
            {
            }

            if (val == null)
                return false;

            return CommitValue(val, reason);
        }

        #endregion

        /// <summary>
        /// Commits the list's selected item and clears the commit flag; an empty selection commits
        /// nothing.
        /// </summary>
        private void CommitList()
        {
            object newValue = DropDownListBox.SelectedItem;
            _dropDownCommit = false;
            if (newValue != null)
            {
                CommitValue(newValue, ValueChangedReason.UITypeEditor);
            }
        }

        #region Internal members

        /// <summary>
        /// Width in pixels of the value preview; used for the preview box in normal layout and
        /// added to the drop-down list width.
        /// </summary>
        internal const int paintRectWidth = 20;

        #endregion

        #region Members

        /// <summary>
        /// Static key objects identify each event in the Events list, which keeps per-instance
        /// storage small for events with no handlers.
        /// </summary>
        private static object EVENT_VALUECHANGED = new object();
        private static object EVENT_AUTOCOMPLETION = new object();
        private static object EVENT_TEXTEDITABLE = new object();
        private static object EVENT_BORDERSTYLE = new object();
        private static object EVENT_TEXTALIGN = new object();
        private static object EVENT_TEXTREADONLY = new object();
        private static object EVENT_PICTUREBOXCLICK = new object();
        private static object EVENT_DROPDOWNBUTTONCLICK = new object();
        private static object EVENT_UPBUTTONCLICK = new object();
        private static object EVENT_DOWNBUTTONCLICK = new object();

        private bool _showUpDownButton;
        private bool _autoSize;
        private bool _autoCompletion;
        private bool _textEditable;

        private Type _type;
        private TypeConverter _converter;
        private TypeConverter _defaultConverter;
        private UITypeEditor _editor;
        private UITypeEditor _defaultEditor;
        private IFormatProvider _formatInfo;

        private object _value;

        /// <summary>
        /// Initialized here and set again in the constructor.
        /// </summary>
        BorderStyle _borderStyle = BorderStyle.Fixed3D;
        private Point _textOffset = new Point(0, 0);

        private TextBox _editControl;
        private UpDownButton _upDownButton;
        private DropDownButton _dropDownButton;
        private PaintValueBox _paintValueBox;
        /// <summary>
        /// Created lazily by the DropDownListBox property.
        /// </summary>
        private DropListBox _dropDownListBox;
        /// <summary>
        /// Set by OnConverterOrEditorChanged; true for drop-down editors, modal editors or standard
        /// values. F4 and Alt+Down open the editor only when it is true.
        /// </summary>
        private bool _hasDropButton;
        private string _format = string.Empty;

        private EditorService _editorService;
        private ITypeDescriptorContext _context;

        /// <summary>
        /// Static Parse(string, IFormatProvider) of EditedType, or null when the type has none.
        /// </summary>
        private MethodInfo _parseMethod;

        /// <summary>
        /// Set by list selection changes and ValidateEditing, and cleared by cancel, by DropEditor
        /// before showing and by CommitList; CloseDropDown commits the list only while it is true.
        /// </summary>
        private bool _dropDownCommit;

        /// <summary>
        /// Cached result of PaintValueSupported; it controls the preview box, the text offset,
        /// invalidation after value changes and the list width.
        /// </summary>
        internal bool _paintValueSupported;
        private bool _paintValueOnly;
        private bool _drawPaintValueRect;

        /// <summary>
        /// True only between a typing key press and the following key release; it lets
        /// EditTextChanged tell typed text from programmatic changes.
        /// </summary>
        private bool _editingText;
        #endregion
    }

    #endregion

}
