// Stand-in for the DevExpress.XtraEditors library (namespace DevExpress.XtraEditors and its
// sub-namespaces), which no served package provides. Only the members this product calls. The
// editors are plain WinForms controls: a text editor hosts a TextBox, buttons are Buttons, drop-downs
// show their list, calendar or colour choice in a drop-down, spin editors step by their increment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Flat,
        HotFlat,
        UltraFlat,
        Simple,
        Office2003,
        Style3D
    }

    public enum ButtonPredefines { Glyph, Ellipsis, Combo, DropDown, SpinUp, SpinDown, SpinLeft, SpinRight, Up, Down, Left, Right, Plus, Minus, OK, Close, Delete, Undo, Redo, Search, Clear, Separator }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public enum CheckStyles { Standard, Radio, UserDefined }

    public enum StyleIndeterminate { Grayed, Unchecked, Inactive }

    public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }

    public enum WeekNumberRule { Default, FirstDay, FirstFullWeek, FirstFourDayWeek }

    public enum PopupCloseMode { Normal, Cancel, Immediate, ButtonClick, CloseUpKey }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

    public delegate void SpinEventHandler(object sender, SpinEventArgs e);

    /// <summary>A button at the right of a button editor.</summary>
    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption) : this(kind) { Caption = caption; }

        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; }
        public Image Image { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public int Width { get; set; } = -1;
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public bool IsLeft { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool EnableImageTransparency { get; set; }
        public ImageLocation ImageLocation { get; set; }

        /// <summary>The text drawn on the button: its caption, or a sign for its kind.</summary>
        public string DisplayText
        {
            get
            {
                if (!string.IsNullOrEmpty(Caption))
                    return Caption;
                switch (Kind)
                {
                    case ButtonPredefines.Combo:
                    case ButtonPredefines.DropDown:
                    case ButtonPredefines.Down:
                    case ButtonPredefines.SpinDown: return "\u25BE";
                    case ButtonPredefines.Up:
                    case ButtonPredefines.SpinUp: return "\u25B4";
                    case ButtonPredefines.Plus: return "+";
                    case ButtonPredefines.Minus: return "-";
                    case ButtonPredefines.Delete:
                    case ButtonPredefines.Clear:
                    case ButtonPredefines.Close: return "x";
                    case ButtonPredefines.OK: return "OK";
                    case ButtonPredefines.Glyph: return string.Empty;
                    default: return "...";
                }
            }
        }
    }

    /// <summary>The buttons of a button editor; a change tells the editor to lay them out again.</summary>
    public class EditorButtonCollection : CollectionBase
    {
        public event EventHandler CollectionChanged;
        public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
        public int Add(EditorButton button) { return List.Add(button); }
        public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) List.Add(b); }
        public void Insert(int index, EditorButton button) { List.Insert(index, button); }
        public void Remove(EditorButton button) { List.Remove(button); }
        public bool Contains(EditorButton button) { return List.Contains(button); }
        public int IndexOf(EditorButton button) { return List.IndexOf(button); }
        protected override void OnInsertComplete(int index, object value) { Changed(); }
        protected override void OnRemoveComplete(int index, object value) { Changed(); }
        protected override void OnClearComplete() { Changed(); }
        private void Changed() { if (CollectionChanged != null) CollectionChanged(this, EventArgs.Empty); }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; private set; }
    }

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; private set; }
        public object NewValue { get; set; }
    }

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value, bool accept) : this(value, accept, PopupCloseMode.Normal) { }
        public CloseUpEventArgs(object value, bool accept, PopupCloseMode closeMode) { Value = value; AcceptValue = accept; CloseMode = closeMode; }
        public object Value { get; set; }
        public bool AcceptValue { get; set; }
        public PopupCloseMode CloseMode { get; private set; }
    }

    public class ClosedEventArgs : EventArgs
    {
        public ClosedEventArgs(PopupCloseMode closeMode) { CloseMode = closeMode; }
        public PopupCloseMode CloseMode { get; private set; }
    }

    public class SpinEventArgs : HandledEventArgs
    {
        public SpinEventArgs(bool isSpinUp) { IsSpinUp = isSpinUp; }
        public bool IsSpinUp { get; private set; }
    }

    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
        public int Index { get; private set; }
        public CheckState State { get; private set; }
    }

    /// <summary>The items of a combo box; tells listeners of each change.</summary>
    public class ComboBoxItemCollection : CollectionBase
    {
        private int _updateCount;

        public ComboBoxItemCollection(RepositoryItem properties) { Properties = properties; }

        public RepositoryItem Properties { get; private set; }
        public event CollectionChangeEventHandler CollectionChanged;

        public object this[int index]
        {
            get { return List[index]; }
            set { List[index] = value; }
        }

        public int Add(object item) { return List.Add(item); }
        public void AddRange(object[] items) { foreach (object item in items) List.Add(item); }
        public void Insert(int index, object item) { List.Insert(index, item); }
        public void Remove(object item) { List.Remove(item); }
        public bool Contains(object item) { return List.Contains(item); }
        public int IndexOf(object item) { return List.IndexOf(item); }
        public void BeginUpdate() { _updateCount++; }
        public void EndUpdate() { if (--_updateCount == 0) RaiseChanged(CollectionChangeAction.Refresh, null); }

        protected override void OnInsertComplete(int index, object value) { RaiseChanged(CollectionChangeAction.Add, value); }
        protected override void OnRemoveComplete(int index, object value) { RaiseChanged(CollectionChangeAction.Remove, value); }
        protected override void OnSetComplete(int index, object oldValue, object newValue) { RaiseChanged(CollectionChangeAction.Refresh, newValue); }
        protected override void OnClearComplete() { RaiseChanged(CollectionChangeAction.Refresh, null); }

        protected void RaiseChanged(CollectionChangeAction action, object element)
        {
            if (_updateCount == 0 && CollectionChanged != null)
                CollectionChanged(this, new CollectionChangeEventArgs(action, element));
        }
    }

    /// <summary>An item of an image combo box: a text, a value and an image index.</summary>
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() : this(string.Empty, null, -1) { }
        public ImageComboBoxItem(object value) : this(value == null ? string.Empty : value.ToString(), value, -1) { }
        public ImageComboBoxItem(string description, object value) : this(description, value, -1) { }
        public ImageComboBoxItem(string description, object value, int imageIndex) { Description = description; Value = value; ImageIndex = imageIndex; }
        public ImageComboBoxItem(string description, int imageIndex) : this(description, null, imageIndex) { }

        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
        public override string ToString() { return Description; }
    }

    public class ImageComboBoxItemCollection : ComboBoxItemCollection
    {
        public ImageComboBoxItemCollection(RepositoryItem properties) : base(properties) { }
        public new ImageComboBoxItem this[int index] { get { return (ImageComboBoxItem)List[index]; } set { List[index] = value; } }
        public int Add(ImageComboBoxItem item) { return List.Add(item); }
        public void AddRange(ImageComboBoxItem[] items) { foreach (ImageComboBoxItem item in items) List.Add(item); }

        /// <summary>The first item holding the value, or null.</summary>
        public ImageComboBoxItem GetItem(object value)
        {
            foreach (ImageComboBoxItem item in List)
            {
                if (Equals(item.Value, value))
                    return item;
            }
            return null;
        }
    }

    /// <summary>An item of a checked list: a value, its text and its check state.</summary>
    public class CheckedListBoxItem
    {
        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value) { Value = value; }
        public CheckedListBoxItem(object value, bool isChecked) { Value = value; CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked; }
        public CheckedListBoxItem(object value, string description) { Value = value; Description = description; }
        public CheckedListBoxItem(object value, string description, CheckState checkState) { Value = value; Description = description; CheckState = checkState; }

        public object Value { get; set; }
        public string Description { get; set; }
        public CheckState CheckState { get; set; }
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        public override string ToString() { return Description ?? (Value == null ? string.Empty : Value.ToString()); }
    }

    public class CheckedListBoxItemCollection : CollectionBase
    {
        public event EventHandler CollectionChanged;
        public CheckedListBoxItem this[int index] { get { return (CheckedListBoxItem)List[index]; } }
        public int Add(object value) { return List.Add(value as CheckedListBoxItem ?? new CheckedListBoxItem(value)); }
        public int Add(object value, bool isChecked) { return List.Add(new CheckedListBoxItem(value, isChecked)); }
        public int Add(object value, string description) { return List.Add(new CheckedListBoxItem(value, description)); }
        public int Add(object value, CheckState state, bool enabled) { return List.Add(new CheckedListBoxItem(value, null, state) { Enabled = enabled }); }
        public void AddRange(CheckedListBoxItem[] items) { foreach (CheckedListBoxItem item in items) List.Add(item); }
        public void Remove(object item) { List.Remove(item); }
        public int IndexOf(object item) { return List.IndexOf(item); }
        public bool Contains(object item) { return List.Contains(item); }
        public void BeginUpdate() { }
        public void EndUpdate() { Changed(); }
        protected override void OnInsertComplete(int index, object value) { Changed(); }
        protected override void OnRemoveComplete(int index, object value) { Changed(); }
        protected override void OnClearComplete() { Changed(); }
        private void Changed() { if (CollectionChanged != null) CollectionChanged(this, EventArgs.Empty); }
    }

    public enum StringId { None, OK, Cancel, Yes, No, CaptionError, InvalidValueText, DateEditToday, DateEditClear, TextEditMenuCopy, TextEditMenuCut, TextEditMenuPaste, TextEditMenuDelete, TextEditMenuSelectAll, TextEditMenuUndo, CheckChecked, CheckUnchecked, CheckIndeterminate, PictureEditMenuCut, PictureEditMenuCopy, PictureEditMenuPaste, PictureEditMenuDelete, PictureEditMenuLoad, PictureEditMenuSave }

    /// <summary>The texts the editors show; the active localizer is shared.</summary>
    public class Localizer : DevExpress.Utils.Localization.XtraLocalizer<StringId>
    {
        private static Localizer _active = new Localizer();
        public static Localizer Active { get { return _active; } set { _active = value ?? new Localizer(); } }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

    /// <summary>The edit mask of a text editor: a .NET format string for numbers and dates.</summary>
    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; } = string.Empty;
        public bool UseMaskAsDisplayFormat { get; set; }
        public CultureInfo Culture { get; set; }
        public bool SaveLiteral { get; set; } = true;
        public bool IgnoreMaskBlank { get; set; } = true;
        public char PlaceHolder { get; set; } = '_';
        public bool BeepOnError { get; set; }
        public bool ShowPlaceHolders { get; set; } = true;
    }
}

namespace DevExpress.XtraEditors.Popup
{
    public class ColorListBoxViewInfo
    {
        private static object[] _webColors;

        /// <summary>The named web colours, Transparent first.</summary>
        public static object[] WebColors
        {
            get
            {
                if (_webColors == null)
                {
                    List<object> colors = new List<object>();
                    for (KnownColor known = KnownColor.Transparent; known <= KnownColor.YellowGreen; known++)
                        colors.Add(Color.FromKnownColor(known));
                    _webColors = colors.ToArray();
                }
                return _webColors;
            }
        }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }

    /// <summary>Keeps an error text per control and shows it with an icon beside the control.</summary>
    public class DXErrorProvider : Component
    {
        private readonly Dictionary<Control, string> _errors = new Dictionary<Control, string>();
        private readonly ErrorProvider _provider = new ErrorProvider();

        public DXErrorProvider() { _provider.BlinkStyle = ErrorBlinkStyle.NeverBlink; }
        public DXErrorProvider(IContainer container) : this() { container.Add(this); }

        public ContainerControl ContainerControl { get; set; }

        public bool HasErrors { get { return _errors.Values.Any(e => !string.IsNullOrEmpty(e)); } }

        public void SetError(Control control, string errorText) { SetError(control, errorText, ErrorType.Default); }

        public void SetError(Control control, string errorText, ErrorType errorType)
        {
            if (string.IsNullOrEmpty(errorText))
                _errors.Remove(control);
            else
                _errors[control] = errorText;
            _provider.SetError(control, errorText ?? string.Empty);
        }

        public string GetError(Control control)
        {
            string error;
            return _errors.TryGetValue(control, out error) ? error : string.Empty;
        }

        public void SetIconAlignment(Control control, ErrorIconAlignment alignment) { _provider.SetIconAlignment(control, alignment); }

        public void ClearErrors()
        {
            foreach (Control control in _errors.Keys.ToList())
                RemoveErrorInfo(control);
        }

        protected void RemoveErrorInfo(Control control)
        {
            _errors.Remove(control);
            _provider.SetError(control, string.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _provider.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.Utils.Menu
{
    /// <summary>Something a drop-down button can show below itself.</summary>
    public interface IDXDropDownControl
    {
        void Show(Control control, Point location);
        void Hide();
        bool Visible { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The settings of an editor, shared by the editor and the cells that use it.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { OnPropertiesChanged(); }

        private bool _readOnly;
        private bool _enabled = true;

        public BaseEdit OwnerEdit { get; internal set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool ReadOnly { get { return _readOnly; } set { _readOnly = value; OnPropertiesChanged(); } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; OnPropertiesChanged(); } }
        public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
        public bool AutoHeight { get; set; } = true;
        public bool AllowFocused { get; set; } = true;
        public BorderStyles BorderStyle { get; set; }
        public string NullText { get; set; } = string.Empty;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel(null);
        public virtual string EditorTypeName { get { return "TextEdit"; } }
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event EventHandler Click;

        internal void RaiseEditValueChanged(object sender) { if (EditValueChanged != null) EditValueChanged(sender, EventArgs.Empty); }
        internal void RaiseEditValueChanging(object sender, ChangingEventArgs e) { if (EditValueChanging != null) EditValueChanging(sender, e); }

        public void BeginUpdate() { }
        public void EndUpdate() { OnPropertiesChanged(); }

        /// <summary>Copies these settings from another item of the same kind.</summary>
        public virtual void Assign(RepositoryItem item)
        {
            _readOnly = item.ReadOnly;
            _enabled = item.Enabled;
            AllowNullInput = item.AllowNullInput;
            AutoHeight = item.AutoHeight;
            BorderStyle = item.BorderStyle;
            NullText = item.NullText;
            Appearance.Assign(item.Appearance);
            DisplayFormat.FormatType = item.DisplayFormat.FormatType;
            DisplayFormat.FormatString = item.DisplayFormat.FormatString;
        }

        /// <summary>The text an editor of this kind shows for the value.</summary>
        public virtual string GetDisplayText(object editValue) { return editValue == null || editValue is DBNull ? NullText : DisplayFormat.GetDisplayText(editValue); }

        public virtual BaseEdit CreateEditor() { return new TextEdit(); }

        protected internal virtual void OnPropertiesChanged()
        {
            if (OwnerEdit != null)
                OwnerEdit.OnPropertiesChanged();
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private bool _useSystemPasswordChar;
        private char _passwordChar;
        private int _maxLength;
        private CharacterCasing _characterCasing;

        public MaskProperties Mask { get; } = new MaskProperties();
        public int MaxLength { get { return _maxLength; } set { _maxLength = value; OnPropertiesChanged(); } }
        public bool UseSystemPasswordChar { get { return _useSystemPasswordChar; } set { _useSystemPasswordChar = value; OnPropertiesChanged(); } }
        public char PasswordChar { get { return _passwordChar; } set { _passwordChar = value; OnPropertiesChanged(); } }
        public CharacterCasing CharacterCasing { get { return _characterCasing; } set { _characterCasing = value; OnPropertiesChanged(); } }
        public bool HideSelection { get; set; } = true;
        public string EditMask { get { return Mask.EditMask; } set { Mask.EditMask = value; OnPropertiesChanged(); } }

        /// <summary>With a mask used as display format, numbers and dates are shown in the mask's format.</summary>
        public override string GetDisplayText(object editValue)
        {
            if (Mask.UseMaskAsDisplayFormat && !string.IsNullOrEmpty(Mask.EditMask) && editValue != null && !(editValue is DBNull))
            {
                IFormatProvider culture = Mask.Culture ?? CultureInfo.CurrentCulture;
                if (editValue is DateTime)
                    return ((DateTime)editValue).ToString(Mask.EditMask, culture);
                decimal number;
                if (Mask.MaskType != MaskType.DateTime && decimal.TryParse(Convert.ToString(editValue, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                    return number.ToString(Mask.EditMask, culture);
            }
            return base.GetDisplayText(editValue);
        }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            RepositoryItemTextEdit source = item as RepositoryItemTextEdit;
            if (source == null)
                return;
            Mask.EditMask = source.Mask.EditMask;
            Mask.MaskType = source.Mask.MaskType;
            Mask.UseMaskAsDisplayFormat = source.Mask.UseMaskAsDisplayFormat;
            _maxLength = source.MaxLength;
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public bool WordWrap { get; set; } = true;
        public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
        public bool AcceptsReturn { get; set; } = true;
        public bool AcceptsTab { get; set; }
        public override string EditorTypeName { get { return "MemoEdit"; } }
        public override BaseEdit CreateEditor() { return new MemoEdit(); }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles _textEditStyle;

        public RepositoryItemButtonEdit()
        {
            Buttons.CollectionChanged += (s, e) => OnPropertiesChanged();
            Buttons.Add(new EditorButton(DefaultButtonKind));
        }

        protected virtual ButtonPredefines DefaultButtonKind { get { return ButtonPredefines.Ellipsis; } }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get { return _textEditStyle; } set { _textEditStyle = value; OnPropertiesChanged(); } }
        public BorderStyles ButtonsStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        public override string EditorTypeName { get { return "ButtonEdit"; } }
        public override BaseEdit CreateEditor() { return new ButtonEdit(); }

        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) { if (ButtonClick != null) ButtonClick(sender, e); }
        internal void RaiseButtonPressed(object sender, ButtonPressedEventArgs e) { if (ButtonPressed != null) ButtonPressed(sender, e); }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        protected override ButtonPredefines DefaultButtonKind { get { return ButtonPredefines.Combo; } }
        public bool PopupSizeable { get; set; } = true;
        public bool ShowPopupCloseButton { get; set; }
        public Size PopupFormSize { get; set; }
        public Size PopupFormMinSize { get; set; }
        public DefaultBoolean AllowDropDownWhenReadOnly { get; set; } = DefaultBoolean.Default;
        public bool ImmediatePopup { get; set; }
        public event CancelEventHandler QueryPopUp;
        public event EventHandler Popup;
        public event CloseUpEventHandler CloseUp;
        public event ClosedEventHandler Closed;
        internal void RaiseQueryPopUp(object sender, CancelEventArgs e) { if (QueryPopUp != null) QueryPopUp(sender, e); }
        internal void RaisePopup(object sender) { if (Popup != null) Popup(sender, EventArgs.Empty); }
        internal void RaiseCloseUp(object sender, CloseUpEventArgs e) { if (CloseUp != null) CloseUp(sender, e); }
        internal void RaiseClosed(object sender, ClosedEventArgs e) { if (Closed != null) Closed(sender, e); }
    }

    public class RepositoryItemMemoExEdit : RepositoryItemPopupBase
    {
        public bool ShowIcon { get; set; } = true;
        public bool WordWrap { get; set; } = true;
        public ScrollBars ScrollBars { get; set; } = ScrollBars.Both;
        public override string EditorTypeName { get { return "MemoExEdit"; } }
        public override BaseEdit CreateEditor() { return new MemoExEdit(); }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public RepositoryItemComboBox() { Items = CreateItemCollection(); }
        protected virtual ComboBoxItemCollection CreateItemCollection() { return new ComboBoxItemCollection(this); }
        public ComboBoxItemCollection Items { get; private set; }
        public bool Sorted { get; set; }
        public int DropDownRows { get; set; } = 7;
        public bool CycleOnDblClick { get; set; } = true;
        public bool UseCtrlScroll { get; set; }
        public HorzAlignment HighlightedItemStyle { get; set; }
        public event EventHandler SelectedIndexChanged;
        internal void RaiseSelectedIndexChanged(object sender) { if (SelectedIndexChanged != null) SelectedIndexChanged(sender, EventArgs.Empty); }
        public override string EditorTypeName { get { return "ComboBoxEdit"; } }
        public override BaseEdit CreateEditor() { return new ComboBoxEdit(); }
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        protected override ComboBoxItemCollection CreateItemCollection() { return new ImageComboBoxItemCollection(this); }
        public new ImageComboBoxItemCollection Items { get { return (ImageComboBoxItemCollection)base.Items; } }
        public object SmallImages { get; set; }
        public object LargeImages { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public override string EditorTypeName { get { return "ImageComboBoxEdit"; } }
        public override BaseEdit CreateEditor() { return new ImageComboBoxEdit(); }

        public override string GetDisplayText(object editValue)
        {
            ImageComboBoxItem item = Items.GetItem(editValue);
            return item != null ? item.Description : base.GetDisplayText(editValue);
        }
    }

    public class RepositoryItemFontEdit : RepositoryItemComboBox
    {
        public int RecentlyUsedItemCount { get; set; }
        public bool ShowSymbolFontPreview { get; set; }
        public override string EditorTypeName { get { return "FontEdit"; } }
        public override BaseEdit CreateEditor() { return new FontEdit(); }
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        private RepositoryItemTimeEdit _timeProperties;

        public RepositoryItemDateEdit() { Mask.MaskType = MaskType.DateTime; Mask.EditMask = "d"; Mask.UseMaskAsDisplayFormat = true; }

        public object NullDate { get; set; } = DateTime.MinValue;
        public DateTime MinValue { get; set; } = DateTime.MinValue;
        public DateTime MaxValue { get; set; } = DateTime.MinValue;
        public bool ShowToday { get; set; } = true;
        public bool ShowClear { get; set; } = true;
        public bool ShowWeekNumbers { get; set; }
        public WeekNumberRule WeekNumberRule { get; set; }
        public DefaultBoolean VistaDisplayMode { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean VistaEditTime { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean ShowOk { get; set; } = DefaultBoolean.Default;
        public RepositoryItemTimeEdit VistaTimeProperties { get { return _timeProperties ?? (_timeProperties = new RepositoryItemTimeEdit()); } }
        public RepositoryItemTimeEdit CalendarTimeProperties { get { return VistaTimeProperties; } }
        public DateTime? CalendarTimeEditing { get; set; }
        public override string EditorTypeName { get { return "DateEdit"; } }
        public override BaseEdit CreateEditor() { return new DateEdit(); }

        /// <summary>A null value or the null date shows the null text.</summary>
        public override string GetDisplayText(object editValue)
        {
            if (editValue is DateTime && NullDate is DateTime && (DateTime)editValue == (DateTime)NullDate)
                return NullText;
            return base.GetDisplayText(editValue);
        }
    }

    public class RepositoryItemBaseSpinEdit : RepositoryItemButtonEdit
    {
        protected override ButtonPredefines DefaultButtonKind { get { return ButtonPredefines.SpinUp; } }
        public SpinStyles SpinStyle { get; set; }
        public event SpinEventHandler Spin;
        internal void RaiseSpin(object sender, SpinEventArgs e) { if (Spin != null) Spin(sender, e); }
    }

    public enum SpinStyles { Vertical, Horizontal }

    public class RepositoryItemSpinEdit : RepositoryItemBaseSpinEdit
    {
        public RepositoryItemSpinEdit() { Mask.MaskType = MaskType.Numeric; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;
        public override string EditorTypeName { get { return "SpinEdit"; } }
        public override BaseEdit CreateEditor() { return new SpinEdit(); }

        /// <summary>Keeps a value within MinValue and MaxValue, when a range is set.</summary>
        public decimal CheckValue(decimal value)
        {
            if (MaxValue > MinValue)
                value = Math.Max(MinValue, Math.Min(MaxValue, value));
            return IsFloatValue ? value : decimal.Truncate(value);
        }
    }

    public class RepositoryItemTimeEdit : RepositoryItemBaseSpinEdit
    {
        public RepositoryItemTimeEdit() { Mask.MaskType = MaskType.DateTime; Mask.EditMask = "T"; Mask.UseMaskAsDisplayFormat = true; }
        public TimeEditStyle TimeEditStyle { get; set; }
        public override string EditorTypeName { get { return "TimeEdit"; } }
        public override BaseEdit CreateEditor() { return new TimeEdit(); }
    }

    public enum TimeEditStyle { SpinButtons, TouchUI }

    public class RepositoryItemColorEdit : RepositoryItemPopupBase
    {
        public HorzAlignment ColorAlignment { get; set; }
        public bool ShowColorDialog { get; set; } = true;
        public bool StoreColorAsInteger { get; set; }
        public override string EditorTypeName { get { return "ColorEdit"; } }
        public override BaseEdit CreateEditor() { return new ColorEdit(); }
    }

    public class RepositoryItemColorPickEdit : RepositoryItemColorEdit
    {
        public override string EditorTypeName { get { return "ColorPickEdit"; } }
        public override BaseEdit CreateEditor() { return new ColorPickEdit(); }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public string Caption { get; set; } = string.Empty;
        public CheckStyles CheckStyle { get; set; }
        public bool AllowGrayed { get; set; }
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
        public object ValueGrayed { get; set; }
        public StyleIndeterminate NullStyle { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public Image PictureChecked { get; set; }
        public Image PictureUnchecked { get; set; }
        public override string EditorTypeName { get { return "CheckEdit"; } }
        public override BaseEdit CreateEditor() { return new CheckEdit(); }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public PictureSizeMode SizeMode { get; set; }
        public bool ShowMenu { get; set; } = true;
        public ContentAlignment PictureAlignment { get; set; }
        public System.Drawing.Drawing2D.InterpolationMode PictureInterpolationMode { get; set; }
        public override string EditorTypeName { get { return "PictureEdit"; } }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        public bool SingleClick { get; set; }
        public string Caption { get; set; }
        public event OpenLinkEventHandler OpenLink;
        internal void RaiseOpenLink(object sender, OpenLinkEventArgs e) { if (OpenLink != null) OpenLink(sender, e); }
        public override string EditorTypeName { get { return "HyperLinkEdit"; } }
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

    public class OpenLinkEventArgs : HandledEventArgs
    {
        public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
        public object EditValue { get; set; }
    }

    /// <summary>A label shown under a track bar at a value.</summary>
    public class TrackBarLabel
    {
        public TrackBarLabel() { }
        public TrackBarLabel(string label, int value) : this(label, value, true) { }
        public TrackBarLabel(string label, int value, bool visible) { Label = label; Value = value; Visible = visible; }
        public string Label { get; set; }
        public int Value { get; set; }
        public bool Visible { get; set; } = true;
        public override string ToString() { return Label; }
    }

    public class TrackBarLabelCollection : CollectionBase
    {
        public event CollectionChangeEventHandler CollectionChanged;
        public TrackBarLabel this[int index] { get { return (TrackBarLabel)List[index]; } }
        public int Add(TrackBarLabel label) { return List.Add(label); }
        public void AddRange(TrackBarLabel[] labels) { foreach (TrackBarLabel label in labels) List.Add(label); }
        public void Remove(TrackBarLabel label) { List.Remove(label); }
        protected override void OnInsertComplete(int index, object value) { Changed(CollectionChangeAction.Add, value); }
        protected override void OnRemoveComplete(int index, object value) { Changed(CollectionChangeAction.Remove, value); }
        protected override void OnClearComplete() { Changed(CollectionChangeAction.Refresh, null); }
        private void Changed(CollectionChangeAction action, object element) { if (CollectionChanged != null) CollectionChanged(this, new CollectionChangeEventArgs(action, element)); }
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        public RepositoryItemTrackBar() { Labels.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 10;
        public int SmallChange { get; set; } = 1;
        public int LargeChange { get; set; } = 5;
        public int TickFrequency { get; set; } = 1;
        public TickStyle TickStyle { get; set; } = TickStyle.BottomRight;
        public Orientation Orientation { get; set; }
        public bool ShowLabels { get; set; }
        public bool ShowValueToolTip { get; set; }
        public TrackBarLabelCollection Labels { get; } = new TrackBarLabelCollection();
        public AppearanceObject LabelAppearance { get; } = new AppearanceObject();
        public override string EditorTypeName { get { return "TrackBarControl"; } }
        public override BaseEdit CreateEditor() { return new TrackBarControl(); }
        public int CheckValue(int value) { return Math.Max(Minimum, Math.Min(Maximum, value)); }
    }

    public class RepositoryItemRichTextEdit : RepositoryItem
    {
        public string DocumentFormat { get; set; }
        public override string EditorTypeName { get { return "RichTextEdit"; } }
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public PopupContainerControl PopupControl { get; set; }
        public bool ShowPopupShadow { get; set; }
        public override string EditorTypeName { get { return "PopupContainerEdit"; } }
        public override BaseEdit CreateEditor() { return new PopupContainerEdit(); }
    }

    /// <summary>The repository items of a control, found by name.</summary>
    public class RepositoryItemCollection : CollectionBase
    {
        public RepositoryItem this[int index] { get { return (RepositoryItem)List[index]; } }
        public RepositoryItem this[string name] { get { return List.Cast<RepositoryItem>().FirstOrDefault(r => r.Name == name); } }
        public int Add(RepositoryItem item) { return List.Add(item); }
        public void AddRange(RepositoryItem[] items) { foreach (RepositoryItem item in items) List.Add(item); }
        public void Remove(RepositoryItem item) { List.Remove(item); }
        public bool Contains(RepositoryItem item) { return List.Contains(item); }
    }

    public class PersistentRepository : Component
    {
        public PersistentRepository() { }
        public PersistentRepository(IContainer container) { container.Add(this); }
        public RepositoryItemCollection Items { get; } = new RepositoryItemCollection();
    }
}

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }

    public enum FormBorderEffect { Default, None, Shadow, Glow }

    public enum SplitPanelVisibility { Both, Panel1, Panel2 }

    public enum SplitFixedPanel { Panel1, Panel2, None }

    public enum FindMode { Default, Always, FindClick }

    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    /// <summary>The base of the editors: a look and feel, tool tips and a loaded notification.</summary>
    public class BaseControl : Control
    {
        private bool _loaded;
        private ToolTipController _toolTipController;

        public BaseControl() { LookAndFeel = new UserLookAndFeel(this); SetStyle(ControlStyles.SupportsTransparentBackColor, true); }

        public UserLookAndFeel LookAndFeel { get; private set; }
        public virtual BorderStyles BorderStyle { get; set; }
        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ToolTipIconType ToolTipIconType { get; set; }
        public bool IsLoaded { get { return _loaded; } }
        public bool IsDesignMode { get { return DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime; } }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set { _toolTipController = value; UpdateToolTip(); }
        }

        /// <summary>Runs once, when the control is first created.</summary>
        protected virtual void OnLoaded() { UpdateToolTip(); }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!_loaded)
            {
                _loaded = true;
                OnLoaded();
            }
        }

        public virtual Size CalcBestSize() { return GetPreferredSize(Size.Empty); }

        private void UpdateToolTip()
        {
            string text = SuperTip != null ? SuperTip.ToString() : ToolTip;
            if (!string.IsNullOrEmpty(text))
                (_toolTipController ?? ToolTipController.DefaultController).SetToolTip(this, text);
        }
    }

    public enum ToolTipIconType { None, Application, Asterisk, Error, Exclamation, Hand, Information, Question, Warning, WindLogo }

    /// <summary>An editor of one value: EditValue, its change events and its settings (Properties).</summary>
    public class BaseEdit : BaseControl
    {
        private object _editValue;
        private RepositoryItem _properties;

        public BaseEdit() { SetStyle(ControlStyles.Selectable, true); }

        protected virtual RepositoryItem CreateRepositoryItem() { return new RepositoryItem(); }

        public RepositoryItem Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = CreateRepositoryItem();
                    _properties.OwnerEdit = this;
                }
                return _properties;
            }
        }

        public virtual string EditorTypeName { get { return Properties.EditorTypeName; } }
        public bool IsModified { get; set; }
        public string ErrorText { get; set; }
        public bool InplaceType { get; set; }
        public virtual bool ReadOnly { get { return Properties.ReadOnly; } set { Properties.ReadOnly = value; } }
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event EventHandler Modified;

        [Bindable(true)]
        public virtual object EditValue
        {
            get { return _editValue; }
            set
            {
                if (Equals(_editValue, value))
                    return;
                ChangingEventArgs e = new ChangingEventArgs(_editValue, value);
                OnEditValueChanging(e);
                if (e.Cancel)
                {
                    OnEditValueCancelled();
                    return;
                }
                _editValue = e.NewValue;
                IsModified = true;
                OnEditValueChanged();
            }
        }

        /// <summary>Shows the current value again, after a change was refused.</summary>
        protected virtual void OnEditValueCancelled() { }

        /// <summary>
        /// Asks before a change of a created editor; a value set while the editor is still being
        /// built (no window yet, e.g. in its owner's constructor) is taken without asking.
        /// </summary>
        protected virtual void OnEditValueChanging(ChangingEventArgs e)
        {
            if (!IsHandleCreated)
                return;
            Properties.RaiseEditValueChanging(this, e);
            if (EditValueChanging != null)
                EditValueChanging(this, e);
        }

        protected virtual void OnEditValueChanged()
        {
            Properties.RaiseEditValueChanged(this);
            if (EditValueChanged != null)
                EditValueChanged(this, EventArgs.Empty);
            if (Modified != null)
                Modified(this, EventArgs.Empty);
        }

        public virtual void SelectAll() { }
        public virtual void Reset() { EditValue = null; }
        public void BeginUpdate() { SuspendLayout(); }
        public void EndUpdate() { ResumeLayout(); Invalidate(); }
        public virtual bool DoValidate() { CancelEventArgs e = new CancelEventArgs(); OnValidating(e); if (!e.Cancel) OnValidated(EventArgs.Empty); return !e.Cancel; }
        public virtual void SendKey(object message, KeyEventArgs e) { }
        public virtual string GetDisplayText(object value) { return Properties.GetDisplayText(value); }

        /// <summary>Applies changed settings (read-only, colours) to the inner controls.</summary>
        protected internal virtual void OnPropertiesChanged()
        {
            if (Properties.Appearance.Options.UseBackColor && !Properties.Appearance.BackColor.IsEmpty)
                BackColor = Properties.Appearance.BackColor;
            if (Properties.Appearance.Options.UseForeColor && !Properties.Appearance.ForeColor.IsEmpty)
                ForeColor = Properties.Appearance.ForeColor;
            Invalidate();
        }
    }

    /// <summary>The inner text box of a text editor.</summary>
    public class TextBoxMaskBox : TextBox
    {
        public TextBoxMaskBox(TextEdit owner) { OwnerEdit = owner; }
        public TextEdit OwnerEdit { get; private set; }
        public object EditValue { get { return OwnerEdit.EditValue; } }
    }

    /// <summary>A text editor: a control hosting a TextBox that shows EditValue as text.</summary>
    public class TextEdit : BaseEdit
    {
        private readonly TextBoxMaskBox _maskBox;
        private bool _updatingText;

        public TextEdit()
        {
            _maskBox = new TextBoxMaskBox(this);
            _maskBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            _maskBox.Dock = DockStyle.Fill;
            _maskBox.TextChanged += (s, e) => OnMaskBox_ValueChanged(s, e);
            _maskBox.Click += (s, e) => OnMaskBox_Click(s, e);
            _maskBox.KeyDown += (s, e) => OnKeyDown(e);
            _maskBox.KeyPress += (s, e) => OnKeyPress(e);
            _maskBox.KeyUp += (s, e) => OnKeyUp(e);
            _maskBox.MouseWheel += (s, e) => OnMaskBox_MouseWheel(e);
            _maskBox.GotFocus += (s, e) => OnGotFocus(e);
            _maskBox.LostFocus += (s, e) => OnLostFocus(e);
            _maskBox.DoubleClick += (s, e) => OnDoubleClick(e);
            _maskBox.MouseDown += (s, e) => OnMouseDown(e);
            _maskBox.MouseUp += (s, e) => OnMouseUp(e);
            Controls.Add(_maskBox);
            Size = new Size(100, _maskBox.PreferredHeight);
            ApplyProperties();
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTextEdit(); }
        public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }
        public TextBoxMaskBox MaskBox { get { return _maskBox; } }
        public override bool Focused { get { return base.Focused || _maskBox.Focused; } }
        public int SelectionStart { get { return _maskBox.SelectionStart; } set { _maskBox.SelectionStart = value; } }
        public int SelectionLength { get { return _maskBox.SelectionLength; } set { _maskBox.SelectionLength = value; } }
        public string SelectedText { get { return _maskBox.SelectedText; } set { _maskBox.SelectedText = value; } }
        public bool CanUndo { get { return _maskBox.CanUndo; } }
        public void Undo() { _maskBox.Undo(); }
        public void Copy() { _maskBox.Copy(); }
        public void Cut() { _maskBox.Cut(); }
        public void Paste() { _maskBox.Paste(); }
        public void DeselectAll() { _maskBox.DeselectAll(); }
        public void Select(int start, int length) { _maskBox.Select(start, length); }
        public override void SelectAll() { _maskBox.SelectAll(); }
        public override BorderStyles BorderStyle { get { return base.BorderStyle; } set { base.BorderStyle = value; _maskBox.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; } }

        /// <summary>The shown text; setting it sets the value parsed from it.</summary>
        public override string Text
        {
            get { return _maskBox.Text; }
            set { _maskBox.Text = value ?? string.Empty; }
        }

        public override object EditValue
        {
            get { return base.EditValue; }
            set { base.EditValue = value; UpdateMaskBoxText(); }
        }

        /// <summary>
        /// Turns the typed text into the value: a number for a numeric mask (null when empty), a
        /// date for a date mask, else the text itself. Text that does not parse keeps the value.
        /// </summary>
        protected virtual object ParseEditValue(string text)
        {
            CultureInfo culture = Properties.Mask.Culture ?? CultureInfo.CurrentCulture;
            if (Properties.Mask.MaskType == MaskType.Numeric)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return null;
                decimal number;
                return decimal.TryParse(text, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, culture, out number) ? (object)number : EditValue;
            }
            if (Properties.Mask.MaskType == MaskType.DateTime || Properties.Mask.MaskType == MaskType.DateTimeAdvancingCaret)
            {
                DateTime date;
                return string.IsNullOrWhiteSpace(text) ? null : DateTime.TryParse(text, culture, DateTimeStyles.None, out date) ? (object)date : EditValue;
            }
            return text;
        }

        /// <summary>Leaving the editor shows the value in its display format again.</summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            UpdateMaskBoxText();
        }

        protected void UpdateMaskBoxText()
        {
            if (_updatingText)
                return;
            _updatingText = true;
            try
            {
                string text = GetDisplayText(EditValue) ?? string.Empty;
                if (_maskBox.Text != text)
                    _maskBox.Text = text;
            }
            finally
            {
                _updatingText = false;
            }
        }

        protected override void OnEditValueCancelled() { UpdateMaskBoxText(); }

        protected virtual void OnMaskBox_ValueChanged(object sender, EventArgs e)
        {
            if (!_updatingText)
            {
                _updatingText = true;
                try
                {
                    EditValue = ParseEditValue(_maskBox.Text);
                }
                finally
                {
                    _updatingText = false;
                }
            }
            OnTextChanged(EventArgs.Empty);
        }

        protected virtual void OnMaskBox_Click(object sender, EventArgs e) { OnClick(e); }

        protected virtual void OnMaskBox_MouseWheel(MouseEventArgs e) { OnMouseWheel(e); }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!_maskBox.Focused && _maskBox.CanFocus)
                _maskBox.Focus();
        }

        protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); _maskBox.BackColor = BackColor.A == 255 ? BackColor : SystemColors.Window; }
        protected override void OnForeColorChanged(EventArgs e) { base.OnForeColorChanged(e); _maskBox.ForeColor = ForeColor; }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); _maskBox.Font = Font; }

        protected internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            ApplyProperties();
        }

        /// <summary>Read-only, password, length and casing settings go to the inner text box.</summary>
        protected virtual void ApplyProperties()
        {
            if (_maskBox == null)
                return;
            _maskBox.ReadOnly = Properties.ReadOnly || TextReadOnly;
            _maskBox.UseSystemPasswordChar = Properties.UseSystemPasswordChar;
            _maskBox.PasswordChar = Properties.PasswordChar;
            _maskBox.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
            _maskBox.CharacterCasing = Properties.CharacterCasing;
        }

        /// <summary>True where the editor takes no typed text (a list-only combo box).</summary>
        protected virtual bool TextReadOnly { get { return false; } }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            MaskBox.Multiline = true;
            MaskBox.AcceptsReturn = true;
            MaskBox.ScrollBars = ScrollBars.Vertical;
            Size = new Size(100, 96);
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemMemoEdit(); }
        public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }
        public string[] Lines { get { return MaskBox.Lines; } set { MaskBox.Lines = value; } }
        public bool AcceptsReturn { get { return Properties.AcceptsReturn; } set { Properties.AcceptsReturn = value; OnPropertiesChanged(); } }
        public bool AcceptsTab { get { return Properties.AcceptsTab; } set { Properties.AcceptsTab = value; OnPropertiesChanged(); } }
        public bool UseOptimizedRendering { get; set; }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            if (MaskBox == null)
                return;
            MaskBox.WordWrap = Properties.WordWrap;
            MaskBox.ScrollBars = Properties.ScrollBars;
            MaskBox.AcceptsTab = Properties.AcceptsTab;
            MaskBox.AcceptsReturn = Properties.AcceptsReturn;
        }
    }

    /// <summary>A text editor with buttons at its right.</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly FlowLayoutPanel _buttonPanel;

        public ButtonEdit()
        {
            _buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };
            Controls.Add(_buttonPanel);
            _buttonPanel.SendToBack();
            LayoutButtons();
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemButtonEdit(); }
        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;

        protected internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            LayoutButtons();
        }

        protected override bool TextReadOnly { get { return Properties.TextEditStyle != TextEditStyles.Standard; } }

        /// <summary>One small button for each visible editor button, in order.</summary>
        private void LayoutButtons()
        {
            if (_buttonPanel == null)
                return;
            _buttonPanel.Controls.Clear();
            MaskBox.Visible = Properties.TextEditStyle != TextEditStyles.HideTextEditor;
            foreach (EditorButton editorButton in Properties.Buttons)
            {
                if (!editorButton.Visible)
                    continue;
                EditorButton current = editorButton;
                Button button = new Button
                {
                    Text = current.DisplayText,
                    Image = current.Image,
                    Enabled = current.Enabled,
                    Width = current.Width > 0 ? current.Width : 18,
                    Height = Math.Max(MaskBox.PreferredHeight, 18),
                    Margin = Padding.Empty,
                    FlatStyle = FlatStyle.Flat,
                    TabStop = false
                };
                if (current.Image == null && string.IsNullOrEmpty(current.Caption) && IsArrow(current.Kind))
                {
                    button.Text = string.Empty;
                    button.Paint += (s, e) => DrawArrow(e.Graphics, ((Control)s).ClientRectangle, current.Kind, ((Control)s).Enabled);
                }
                button.MouseDown += (s, e) => OnButtonPressed(current);
                button.Click += (s, e) => OnClickButton(current);
                _buttonPanel.Controls.Add(button);
            }
        }

        private static bool IsArrow(ButtonPredefines kind)
        {
            return kind == ButtonPredefines.Combo || kind == ButtonPredefines.DropDown || kind == ButtonPredefines.Down || kind == ButtonPredefines.SpinDown || kind == ButtonPredefines.Up || kind == ButtonPredefines.SpinUp;
        }

        /// <summary>A small triangle pointing up or down in the middle of the button.</summary>
        private static void DrawArrow(Graphics g, Rectangle bounds, ButtonPredefines kind, bool enabled)
        {
            int x = bounds.X + bounds.Width / 2, y = bounds.Y + bounds.Height / 2;
            bool up = kind == ButtonPredefines.Up || kind == ButtonPredefines.SpinUp;
            Point[] points = up ? new[] { new Point(x - 4, y + 2), new Point(x + 4, y + 2), new Point(x, y - 2) } : new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) };
            g.FillPolygon(enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText, points);
        }

        protected virtual void OnButtonPressed(EditorButton button)
        {
            ButtonPressedEventArgs e = new ButtonPressedEventArgs(button);
            Properties.RaiseButtonPressed(this, e);
            if (ButtonPressed != null)
                ButtonPressed(this, e);
        }

        protected virtual void OnClickButton(EditorButton button)
        {
            if (Properties.ReadOnly)
                return;
            ButtonPressedEventArgs e = new ButtonPressedEventArgs(button);
            Properties.RaiseButtonClick(this, e);
            if (ButtonClick != null)
                ButtonClick(this, e);
        }

        public void PerformClick(EditorButton button) { OnClickButton(button); }
    }

    /// <summary>A button editor that shows a drop-down below itself when its combo button is clicked.</summary>
    public class PopupBaseEdit : ButtonEdit
    {
        private ToolStripDropDown _popup;
        private Control _popupContent;

        public PopupBaseEdit() { MaskBox.Click += (s, e) => { if (Properties.TextEditStyle == TextEditStyles.DisableTextEditor) ShowPopup(); }; }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemPopupBase(); }
        public new RepositoryItemPopupBase Properties { get { return (RepositoryItemPopupBase)base.Properties; } }
        public bool IsPopupOpen { get { return _popup != null && _popup.Visible; } }
        public event CancelEventHandler QueryPopUp;
        public event EventHandler Popup;
        public event CloseUpEventHandler CloseUp;
        public event ClosedEventHandler Closed;

        /// <summary>The control shown in the drop-down; null shows nothing.</summary>
        protected virtual Control CreatePopupContent() { return null; }

        /// <summary>The value the drop-down holds when it closes.</summary>
        protected virtual object GetPopupValue(Control content) { return EditValue; }

        protected override void OnClickButton(EditorButton button)
        {
            base.OnClickButton(button);
            if (button.Kind == ButtonPredefines.Combo || button.Kind == ButtonPredefines.DropDown)
                ShowPopup();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down)))
                ShowPopup();
        }

        public virtual void ShowPopup()
        {
            if (IsPopupOpen || (Properties.ReadOnly && Properties.AllowDropDownWhenReadOnly != DefaultBoolean.True))
                return;
            CancelEventArgs query = new CancelEventArgs();
            Properties.RaiseQueryPopUp(this, query);
            if (QueryPopUp != null)
                QueryPopUp(this, query);
            if (query.Cancel)
                return;
            _popupContent = CreatePopupContent();
            if (_popupContent == null)
                return;
            ToolStripControlHost host = new ToolStripControlHost(_popupContent) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = _popupContent.Size };
            _popup = new ToolStripDropDown { Padding = Padding.Empty, AutoClose = true };
            _popup.Items.Add(host);
            _popup.Closed += (s, e) => OnPopupClosed();
            Properties.RaisePopup(this);
            if (Popup != null)
                Popup(this, EventArgs.Empty);
            _popup.Show(this, new Point(0, Height));
        }

        /// <summary>Closes the drop-down, taking its value.</summary>
        public virtual void ClosePopup() { ClosePopup(true); }

        public void CancelPopup() { ClosePopup(false); }

        private bool _acceptPopupValue;

        private void ClosePopup(bool accept)
        {
            if (!IsPopupOpen)
                return;
            _acceptPopupValue = accept;
            _popup.Close();
        }

        private void OnPopupClosed()
        {
            Control content = _popupContent;
            ToolStripDropDown popup = _popup;
            _popup = null;
            _popupContent = null;
            CloseUpEventArgs e = new CloseUpEventArgs(GetPopupValue(content), _acceptPopupValue);
            Properties.RaiseCloseUp(this, e);
            if (CloseUp != null)
                CloseUp(this, e);
            if (e.AcceptValue)
                EditValue = e.Value;
            _acceptPopupValue = false;
            ClosedEventArgs closed = new ClosedEventArgs(PopupCloseMode.Normal);
            Properties.RaiseClosed(this, closed);
            if (Closed != null)
                Closed(this, closed);
            if (popup != null)
                BeginInvokeDispose(popup);
        }

        private void BeginInvokeDispose(ToolStripDropDown popup)
        {
            if (IsHandleCreated)
                BeginInvoke(new Action(popup.Dispose));
        }

        /// <summary>Lets a drop-down content close the drop-down with its choice.</summary>
        protected void AcceptPopup() { ClosePopup(true); }
    }

    /// <summary>A one-line text editor whose whole (multi-line) text is edited in a drop-down memo.</summary>
    public class MemoExEdit : PopupBaseEdit
    {
        private TextBox _memo;

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemMemoExEdit(); }
        public new RepositoryItemMemoExEdit Properties { get { return (RepositoryItemMemoExEdit)base.Properties; } }

        /// <summary>Takes the text typed in the open drop-down as the value.</summary>
        public void RefreshEditValue()
        {
            if (IsPopupOpen && _memo != null)
                EditValue = _memo.Text;
        }

        protected override Control CreatePopupContent()
        {
            _memo = new TextBox { Multiline = true, AcceptsReturn = true, WordWrap = Properties.WordWrap, ScrollBars = Properties.ScrollBars, ReadOnly = Properties.ReadOnly, Text = Convert.ToString(EditValue) };
            _memo.Size = new Size(Math.Max(Width, 120), 100);
            return _memo;
        }

        protected override object GetPopupValue(Control content) { return content is TextBox ? ((TextBox)content).Text : EditValue; }

        public override string GetDisplayText(object value) { return (Convert.ToString(value) ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' '); }

        /// <summary>The whole text (the value); the box shows it on one line.</summary>
        public override string Text { get { return Convert.ToString(EditValue) ?? string.Empty; } set { EditValue = value; } }
    }

    /// <summary>A combo box: picks EditValue from Properties.Items in a drop-down list.</summary>
    public class ComboBoxEdit : PopupBaseEdit
    {
        private int _selectedIndex = -1;

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemComboBox(); }
        public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)base.Properties; } }
        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= Properties.Items.Count)
                    value = -1;
                EditValue = value == -1 ? null : GetItemValue(Properties.Items[value]);
                SetSelectedIndex(value);
            }
        }

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 && _selectedIndex < Properties.Items.Count ? Properties.Items[_selectedIndex] : null; }
            set { SelectedIndex = Properties.Items.IndexOf(value); }
        }

        /// <summary>The value an item stands for; a plain item stands for itself.</summary>
        protected virtual object GetItemValue(object item) { return item; }

        protected virtual int FindItemIndex(object value)
        {
            for (int i = 0; i < Properties.Items.Count; i++)
            {
                if (Equals(GetItemValue(Properties.Items[i]), value))
                    return i;
            }
            return -1;
        }

        protected override object ParseEditValue(string text)
        {
            for (int i = 0; i < Properties.Items.Count; i++)
            {
                if (Convert.ToString(Properties.Items[i]) == text)
                    return GetItemValue(Properties.Items[i]);
            }
            return text;
        }

        protected override void OnEditValueChanged()
        {
            SetSelectedIndex(FindItemIndex(EditValue));
            base.OnEditValueChanged();
        }

        private void SetSelectedIndex(int index)
        {
            if (_selectedIndex == index)
                return;
            _selectedIndex = index;
            Properties.RaiseSelectedIndexChanged(this);
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, EventArgs.Empty);
            if (SelectedValueChanged != null)
                SelectedValueChanged(this, EventArgs.Empty);
        }

        protected override Control CreatePopupContent()
        {
            ListBox list = new ListBox { IntegralHeight = false, BorderStyle = System.Windows.Forms.BorderStyle.None };
            list.Sorted = Properties.Sorted;
            foreach (object item in Properties.Items)
                list.Items.Add(item);
            list.SelectedItem = SelectedItem;
            list.Width = Math.Max(Width, 60);
            list.Height = Math.Max(1, Math.Min(Properties.DropDownRows, Math.Max(1, list.Items.Count))) * list.ItemHeight + 4;
            list.Click += (s, e) => AcceptPopup();
            list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) AcceptPopup(); };
            return list;
        }

        protected override object GetPopupValue(Control content)
        {
            ListBox list = content as ListBox;
            return list != null && list.SelectedItem != null ? GetItemValue(list.SelectedItem) : EditValue;
        }

        /// <summary>The arrow keys step through the items.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || e.Alt || Properties.ReadOnly || Properties.Items.Count == 0)
                return;
            if (e.KeyCode == Keys.Down)
                SelectedIndex = Math.Min(Properties.Items.Count - 1, SelectedIndex + 1);
            else if (e.KeyCode == Keys.Up)
                SelectedIndex = Math.Max(0, SelectedIndex - 1);
        }
    }

    /// <summary>A combo box of image items; EditValue is the chosen item's Value.</summary>
    public class ImageComboBoxEdit : ComboBoxEdit
    {
        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemImageComboBox(); }
        public new RepositoryItemImageComboBox Properties { get { return (RepositoryItemImageComboBox)base.Properties; } }
        protected override object GetItemValue(object item) { ImageComboBoxItem imageItem = item as ImageComboBoxItem; return imageItem != null ? imageItem.Value : item; }
    }

    /// <summary>A combo box of the installed font names.</summary>
    public class FontEdit : ComboBoxEdit
    {
        public FontEdit()
        {
            foreach (FontFamily family in FontFamily.Families)
                Properties.Items.Add(family.Name);
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemFontEdit(); }
        public new RepositoryItemFontEdit Properties { get { return (RepositoryItemFontEdit)base.Properties; } }
    }

    /// <summary>A date editor: EditValue is a DateTime, picked from a month calendar.</summary>
    public class DateEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemDateEdit(); }
        public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }
        public event EventHandler DateTimeChanged;

        public DateTime DateTime
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : Properties.NullDate is DateTime ? (DateTime)Properties.NullDate : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override object ParseEditValue(string text)
        {
            DateTime value;
            if (string.IsNullOrEmpty(text))
                return null;
            return DateTime.TryParse(text, out value) ? (object)value : EditValue;
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            if (DateTimeChanged != null)
                DateTimeChanged(this, EventArgs.Empty);
        }

        protected override Control CreatePopupContent()
        {
            MonthCalendar calendar = new MonthCalendar { MaxSelectionCount = 1, ShowWeekNumbers = Properties.ShowWeekNumbers, ShowToday = Properties.ShowToday };
            if (EditValue is DateTime && (DateTime)EditValue >= calendar.MinDate && (DateTime)EditValue <= calendar.MaxDate)
                calendar.SelectionStart = (DateTime)EditValue;
            calendar.DateSelected += (s, e) => AcceptPopup();
            calendar.Size = calendar.PreferredSize;
            return calendar;
        }

        /// <summary>The picked day keeps the time of day of the current value.</summary>
        protected override object GetPopupValue(Control content)
        {
            MonthCalendar calendar = content as MonthCalendar;
            if (calendar == null)
                return EditValue;
            return calendar.SelectionStart.Date + (EditValue is DateTime ? ((DateTime)EditValue).TimeOfDay : TimeSpan.Zero);
        }
    }

    /// <summary>A button editor with spin buttons; a spin step runs OnSpin.</summary>
    public class BaseSpinEdit : ButtonEdit
    {
        public BaseSpinEdit()
        {
            Properties.Buttons.Clear();
            Properties.Buttons.Add(new EditorButton(ButtonPredefines.SpinUp));
            Properties.Buttons.Add(new EditorButton(ButtonPredefines.SpinDown));
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemBaseSpinEdit(); }
        public event SpinEventHandler Spin;

        protected override void OnClickButton(EditorButton button)
        {
            base.OnClickButton(button);
            if (button.Kind == ButtonPredefines.SpinUp || button.Kind == ButtonPredefines.Up)
                DoSpin(true);
            else if (button.Kind == ButtonPredefines.SpinDown || button.Kind == ButtonPredefines.Down)
                DoSpin(false);
        }

        protected override void OnMaskBox_MouseWheel(MouseEventArgs e)
        {
            base.OnMaskBox_MouseWheel(e);
            if (e.Delta != 0)
                DoSpin(e.Delta > 0);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
            {
                DoSpin(e.KeyCode == Keys.Up);
                e.Handled = true;
            }
        }

        public void DoSpin(bool isUp)
        {
            if (Properties.ReadOnly)
                return;
            OnSpin(new SpinEventArgs(isUp));
        }

        protected virtual void OnSpin(SpinEventArgs e)
        {
            ((RepositoryItemBaseSpinEdit)Properties).RaiseSpin(this, e);
            if (Spin != null)
                Spin(this, e);
        }
    }

    /// <summary>A number editor: EditValue is a decimal, stepped by Properties.Increment.</summary>
    public class SpinEdit : BaseSpinEdit
    {
        public SpinEdit() { EditValue = 0m; }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemSpinEdit(); }
        public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)base.Properties; } }

        public decimal Value
        {
            get
            {
                decimal value;
                return EditValue != null && decimal.TryParse(Convert.ToString(EditValue, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0m;
            }
            set { EditValue = Properties.CheckValue(value); }
        }

        /// <summary>Typed text counts by its digits (and a decimal separator), so masked text reads back as its number.</summary>
        protected override object ParseEditValue(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Properties.AllowNullInput == DefaultBoolean.True ? null : (object)0m;
            decimal value;
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
                return value;
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string digits = new string(text.Where(c => char.IsDigit(c) || c == '-' || (Properties.IsFloatValue && separator.IndexOf(c) >= 0)).ToArray());
            return decimal.TryParse(digits, NumberStyles.Number, CultureInfo.CurrentCulture, out value) ? (object)value : EditValue;
        }

        protected override void OnSpin(SpinEventArgs e)
        {
            base.OnSpin(e);
            if (!e.Handled)
                Value = Value + (e.IsSpinUp ? Properties.Increment : -Properties.Increment);
        }
    }

    /// <summary>A time editor: EditValue is a DateTime; spinning steps the hour or minute the caret is on.</summary>
    public class TimeEdit : BaseSpinEdit
    {
        public TimeEdit() { EditValue = DateTime.Today; }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTimeEdit(); }
        public new RepositoryItemTimeEdit Properties { get { return (RepositoryItemTimeEdit)base.Properties; } }

        public DateTime Time
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override object ParseEditValue(string text)
        {
            DateTime value;
            if (string.IsNullOrEmpty(text))
                return Properties.AllowNullInput == DefaultBoolean.True ? null : EditValue;
            return DateTime.TryParse(text, out value) ? (object)(Time.Date + value.TimeOfDay) : EditValue;
        }

        protected override void OnSpin(SpinEventArgs e)
        {
            base.OnSpin(e);
            if (e.Handled)
                return;
            int sign = e.IsSpinUp ? 1 : -1;
            int separator = Text.IndexOf(CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, StringComparison.Ordinal);
            bool onHours = separator < 0 || SelectionStart <= separator;
            Time = onHours ? Time.AddHours(sign) : Time.AddMinutes(sign);
        }
    }

    /// <summary>A colour editor: EditValue is a Color, picked in the colour dialog.</summary>
    public class ColorEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemColorEdit(); }
        public new RepositoryItemColorEdit Properties { get { return (RepositoryItemColorEdit)base.Properties; } }
        public event EventHandler ColorChanged;

        public Color Color
        {
            get { return EditValue is Color ? (Color)EditValue : Color.Empty; }
            set { EditValue = value; }
        }

        protected override object ParseEditValue(string text)
        {
            Color color = Color.FromName(text ?? string.Empty);
            return color.IsKnownColor ? (object)color : EditValue;
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            if (ColorChanged != null)
                ColorChanged(this, EventArgs.Empty);
        }

        public override void ShowPopup()
        {
            if (Properties.ReadOnly)
                return;
            using (ColorDialog dialog = new ColorDialog { Color = Color })
            {
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                    Color = dialog.Color;
            }
        }
    }

    public class ColorPickEdit : ColorEdit
    {
        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemColorPickEdit(); }
        public new RepositoryItemColorPickEdit Properties { get { return (RepositoryItemColorPickEdit)base.Properties; } }
    }

    /// <summary>A panel shown in a popup container editor's drop-down.</summary>
    public class PopupContainerControl : PanelControl
    {
        public PopupContainerEdit OwnerEdit { get; internal set; }
    }

    /// <summary>An editor whose drop-down shows a given panel.</summary>
    public class PopupContainerEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemPopupContainerEdit(); }
        public new RepositoryItemPopupContainerEdit Properties { get { return (RepositoryItemPopupContainerEdit)base.Properties; } }
        public event QueryResultValueEventHandler QueryResultValue;
        public event QueryDisplayTextEventHandler QueryDisplayText;

        protected override Control CreatePopupContent()
        {
            PopupContainerControl control = Properties.PopupControl;
            if (control != null)
            {
                control.OwnerEdit = this;
                control.Visible = true;
            }
            return control;
        }

        protected override object GetPopupValue(Control content)
        {
            QueryResultValueEventArgs e = new QueryResultValueEventArgs { Value = EditValue };
            if (QueryResultValue != null)
                QueryResultValue(this, e);
            return e.Value;
        }

        public override string GetDisplayText(object value)
        {
            QueryDisplayTextEventArgs e = new QueryDisplayTextEventArgs(value, base.GetDisplayText(value));
            if (QueryDisplayText != null)
                QueryDisplayText(this, e);
            return e.DisplayText;
        }
    }

    public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);

    public class QueryResultValueEventArgs : EventArgs
    {
        public object Value { get; set; }
    }

    public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);

    public class QueryDisplayTextEventArgs : EventArgs
    {
        public QueryDisplayTextEventArgs(object editValue, string displayText) { EditValue = editValue; DisplayText = displayText; }
        public object EditValue { get; private set; }
        public string DisplayText { get; set; }
    }

    /// <summary>A check box editor: EditValue is the checked value.</summary>
    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _checkBox = new CheckBox { Dock = DockStyle.Fill, AutoSize = false };

        public CheckEdit()
        {
            _checkBox.CheckStateChanged += (s, e) => OnCheckBoxChanged();
            Controls.Add(_checkBox);
            Size = new Size(75, 19);
            EditValue = false;
        }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemCheckEdit(); }
        public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }
        public event EventHandler CheckedChanged;
        public event EventHandler CheckStateChanged;
        public override string Text { get { return Properties.Caption; } set { Properties.Caption = value; _checkBox.Text = value; } }
        public bool Checked { get { return CheckState == CheckState.Checked; } set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; } }

        public CheckState CheckState
        {
            get { return Equals(EditValue, Properties.ValueChecked) ? CheckState.Checked : Equals(EditValue, Properties.ValueUnchecked) ? CheckState.Unchecked : CheckState.Indeterminate; }
            set { EditValue = value == CheckState.Checked ? Properties.ValueChecked : value == CheckState.Unchecked ? Properties.ValueUnchecked : Properties.ValueGrayed; }
        }

        private void OnCheckBoxChanged()
        {
            if (_checkBox.CheckState != CheckState)
                CheckState = _checkBox.CheckState;
        }

        protected override void OnEditValueChanged()
        {
            _checkBox.CheckState = CheckState;
            base.OnEditValueChanged();
            if (CheckedChanged != null)
                CheckedChanged(this, EventArgs.Empty);
            if (CheckStateChanged != null)
                CheckStateChanged(this, EventArgs.Empty);
        }

        protected internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            _checkBox.AutoCheck = !Properties.ReadOnly;
            _checkBox.Text = Properties.Caption;
            _checkBox.ThreeState = Properties.AllowGrayed;
        }
    }

    /// <summary>A button with an appearance, an image location and a border style.</summary>
    public class SimpleButton : Button
    {
        private ImageLocation _imageLocation;
        private BorderStyles _buttonStyle;
        private bool _allowFocus = true;

        public SimpleButton() { LookAndFeel = new UserLookAndFeel(this); }

        public UserLookAndFeel LookAndFeel { get; private set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public AppearanceObject AppearancePressed { get; } = new AppearanceObject();
        public bool AutoWidthInLayoutControl { get; set; }
        public string ToolTip { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public bool AllowHtmlDraw { get; set; }
        public DefaultBoolean ShowFocusRectangle { get; set; }
        public object ImageList { get; set; }
        public SimpleButtonImageOptions ImageOptions { get { return new SimpleButtonImageOptions(this); } }
        public bool AllowFocus { get { return _allowFocus; } set { _allowFocus = value; SetStyle(ControlStyles.Selectable, value); TabStop = value; } }

        public ImageLocation ImageLocation
        {
            get { return _imageLocation; }
            set
            {
                _imageLocation = value;
                ImageAlign = ToContentAlignment(value);
                TextImageRelation = value == ImageLocation.MiddleCenter || value == ImageLocation.Default ? TextImageRelation.ImageBeforeText : TextImageRelation.Overlay;
            }
        }

        /// <summary>Flat kinds draw flat, the others as a standard button.</summary>
        public BorderStyles ButtonStyle
        {
            get { return _buttonStyle; }
            set
            {
                _buttonStyle = value;
                FlatStyle = value == BorderStyles.NoBorder || value == BorderStyles.UltraFlat || value == BorderStyles.Flat || value == BorderStyles.HotFlat ? FlatStyle.Flat : FlatStyle.Standard;
                if (value == BorderStyles.NoBorder || value == BorderStyles.UltraFlat)
                    FlatAppearance.BorderSize = 0;
                else
                    FlatAppearance.BorderSize = 1;
                Invalidate();
            }
        }

        public virtual Size CalcBestSize() { return GetPreferredSize(Size.Empty); }

        /// <summary>Clicks the button, also when it takes no focus.</summary>
        public new void PerformClick() { if (Enabled && Visible) OnClick(EventArgs.Empty); }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty && BackColor != Appearance.BackColor)
                BackColor = Appearance.BackColor;
            if (Appearance.Options.UseForeColor && !Appearance.ForeColor.IsEmpty && ForeColor != Appearance.ForeColor)
                ForeColor = Appearance.ForeColor;
            base.OnPaint(pevent);
        }

        private static ContentAlignment ToContentAlignment(ImageLocation location)
        {
            switch (location)
            {
                case ImageLocation.TopCenter: return ContentAlignment.TopCenter;
                case ImageLocation.TopLeft: return ContentAlignment.TopLeft;
                case ImageLocation.TopRight: return ContentAlignment.TopRight;
                case ImageLocation.MiddleLeft: return ContentAlignment.MiddleLeft;
                case ImageLocation.MiddleRight: return ContentAlignment.MiddleRight;
                case ImageLocation.BottomCenter: return ContentAlignment.BottomCenter;
                case ImageLocation.BottomLeft: return ContentAlignment.BottomLeft;
                case ImageLocation.BottomRight: return ContentAlignment.BottomRight;
                default: return ContentAlignment.MiddleCenter;
            }
        }
    }

    public class SimpleButtonImageOptions
    {
        private readonly SimpleButton _owner;
        internal SimpleButtonImageOptions(SimpleButton owner) { _owner = owner; }
        public Image Image { get { return _owner.Image; } set { _owner.Image = value; } }
        public ImageLocation Location { get { return _owner.ImageLocation; } set { _owner.ImageLocation = value; } }
    }

    public enum DropDownArrowStyle { Default, SplitButton, Show, Hide }

    /// <summary>A button that shows its drop-down control below itself.</summary>
    public class DropDownButton : SimpleButton
    {
        public IDXDropDownControl DropDownControl { get; set; }
        public bool ActAsDropDown { get; set; }
        public DropDownArrowStyle DropDownArrowStyle { get; set; }
        public bool IsOpened { get { return DropDownControl != null && DropDownControl.Visible; } }
        public event EventHandler ShowDropDownControl;

        public void ShowDropDown()
        {
            if (DropDownControl == null)
                return;
            if (ShowDropDownControl != null)
                ShowDropDownControl(this, EventArgs.Empty);
            DropDownControl.Show(this, new Point(0, Height));
        }

        public void HideDropDown() { if (DropDownControl != null) DropDownControl.Hide(); }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (ActAsDropDown)
                ShowDropDown();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (DropDownArrowStyle == DropDownArrowStyle.Hide)
                return;
            int x = Width - 12, y = Height / 2 - 1;
            pevent.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) });
        }
    }

    /// <summary>A form with a look and feel.</summary>
    public class XtraForm : Form
    {
        public XtraForm() { LookAndFeel = new UserLookAndFeel(this); }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public FormBorderEffect FormBorderEffect { get; set; }
        public DefaultBoolean AllowFormGlass { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty && BackColor != Appearance.BackColor)
                BackColor = Appearance.BackColor;
            base.OnPaintBackground(e);
        }
        public bool AllowFormSkin { get; set; } = true;
        public string HtmlText { get { return Text; } set { Text = value; } }

        /// <summary>An auto-sized form keeps its minimum size, as on Windows (Mono's Form drops it).</summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (AutoSize)
            {
                width = Math.Max(width, MinimumSize.Width);
                height = Math.Max(height, MinimumSize.Height);
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl() { LookAndFeel = new UserLookAndFeel(this); }
        public UserLookAndFeel LookAndFeel { get; private set; }
    }

    public class XtraScrollableControl : ScrollableControl
    {
        public XtraScrollableControl() { LookAndFeel = new UserLookAndFeel(this); AutoScroll = true; }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool FireScrollEventOnMouseWheel { get; set; }
    }

    /// <summary>A panel with a border style and an appearance.</summary>
    public class PanelControl : Panel
    {
        private BorderStyles _borderStyle;

        public PanelControl() { LookAndFeel = new UserLookAndFeel(this); }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public new BorderStyles BorderStyle { get { return _borderStyle; } set { _borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; } }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty && BackColor != Appearance.BackColor)
                BackColor = Appearance.BackColor;
            base.OnPaintBackground(e);
        }
    }

    /// <summary>A panel with a caption at its top.</summary>
    public class GroupControl : PanelControl
    {
        public GroupControl() { Padding = new Padding(2, 20, 2, 2); }
        public bool ShowCaption { get; set; } = true;
        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ShowCaption)
                TextRenderer.DrawText(e.Graphics, Text, AppearanceCaption.Font, new Rectangle(4, 2, Width - 8, 16), ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
    }

    public class LabelControl : Label
    {
        public LabelControl() { LookAndFeel = new UserLookAndFeel(this); }
        public UserLookAndFeel LookAndFeel { get; private set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public new LabelAutoSizeMode AutoSizeMode { get; set; }
        public bool AllowHtmlString { get; set; }
    }

    /// <summary>One side of a split container.</summary>
    public class SplitGroupPanel : PanelControl
    {
        public bool ShowCaption { get; set; }
    }

    /// <summary>Two panels side by side (Horizontal) or one above the other, with a splitter between them.</summary>
    public class SplitContainerControl : BaseControl
    {
        private const int SplitterWidth = 5;
        private int splitterPosition = 100;
        private bool _horizontal = true;
        private SplitPanelVisibility _panelVisibility;
        private bool _dragging;

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel { Name = "Panel1" };
            Panel2 = new SplitGroupPanel { Name = "Panel2" };
            Controls.Add(Panel1);
            Controls.Add(Panel2);
            Size = new Size(300, 200);
        }

        public SplitGroupPanel Panel1 { get; private set; }
        public SplitGroupPanel Panel2 { get; private set; }
        public SplitFixedPanel FixedPanel { get; set; }
        public bool IsSplitterFixed { get; set; }
        public event EventHandler SplitterPositionChanged;
        public event EventHandler SplitGroupPanelCollapsed;

        public bool Horizontal
        {
            get { return _horizontal; }
            set { _horizontal = value; PerformLayout(); Invalidate(); }
        }

        public int SplitterPosition
        {
            get { return splitterPosition; }
            set
            {
                int max = Math.Max(0, (_horizontal ? Width : Height) - SplitterWidth);
                value = Math.Max(0, IsHandleCreated && max > 0 ? Math.Min(value, max) : value);
                if (splitterPosition == value)
                    return;
                splitterPosition = value;
                PerformLayout();
                if (SplitterPositionChanged != null)
                    SplitterPositionChanged(this, EventArgs.Empty);
            }
        }

        public virtual SplitPanelVisibility PanelVisibility
        {
            get { return _panelVisibility; }
            set
            {
                _panelVisibility = value;
                PerformLayout();
                if (SplitGroupPanelCollapsed != null)
                    SplitGroupPanelCollapsed(this, EventArgs.Empty);
            }
        }

        public bool Collapsed { get { return _panelVisibility != SplitPanelVisibility.Both; } }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Panel1 == null)
                return;
            Rectangle r = ClientRectangle;
            Panel1.Visible = _panelVisibility != SplitPanelVisibility.Panel2;
            Panel2.Visible = _panelVisibility != SplitPanelVisibility.Panel1;
            if (_panelVisibility == SplitPanelVisibility.Panel1)
                Panel1.Bounds = r;
            else if (_panelVisibility == SplitPanelVisibility.Panel2)
                Panel2.Bounds = r;
            else if (_horizontal)
            {
                Panel1.Bounds = new Rectangle(r.X, r.Y, splitterPosition, r.Height);
                Panel2.Bounds = new Rectangle(r.X + splitterPosition + SplitterWidth, r.Y, Math.Max(0, r.Width - splitterPosition - SplitterWidth), r.Height);
            }
            else
            {
                Panel1.Bounds = new Rectangle(r.X, r.Y, r.Width, splitterPosition);
                Panel2.Bounds = new Rectangle(r.X, r.Y + splitterPosition + SplitterWidth, r.Width, Math.Max(0, r.Height - splitterPosition - SplitterWidth));
            }
        }

        private bool OnSplitter(Point p)
        {
            if (_panelVisibility != SplitPanelVisibility.Both || IsSplitterFixed)
                return false;
            int v = _horizontal ? p.X : p.Y;
            return v >= splitterPosition && v < splitterPosition + SplitterWidth;
        }

        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); _dragging = e.Button == MouseButtons.Left && OnSplitter(e.Location); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); _dragging = false; }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragging)
                SplitterPosition = _horizontal ? e.X : e.Y;
            Cursor = _dragging || OnSplitter(e.Location) ? (_horizontal ? Cursors.VSplit : Cursors.HSplit) : Cursors.Default;
        }
    }

    /// <summary>A checked list: items with check boxes, shown by a WinForms checked list box.</summary>
    public class CheckedListBoxControl : BaseControl
    {
        private readonly CheckedListBox _list = new CheckedListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private bool _syncing;

        public CheckedListBoxControl()
        {
            Controls.Add(_list);
            Items.CollectionChanged += (s, e) => SyncItems();
            _list.ItemCheck += List_ItemCheck;
            _list.SelectedIndexChanged += (s, e) => OnSelectedIndexChanged(e);
            _list.DoubleClick += (s, e) => OnDoubleClick(e);
            _list.MouseDown += (s, e) => OnMouseDown(e);
            Size = new Size(120, 95);
        }

        public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }

        /// <summary>Fills the items from a list: each element's ValueMember is its value, its DisplayMember its text.</summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                Items.Clear();
                System.Collections.IEnumerable list = value as System.Collections.IEnumerable;
                if (list == null)
                    return;
                foreach (object element in list)
                    Items.Add(new CheckedListBoxItem(GetMember(element, ValueMember), Convert.ToString(GetMember(element, DisplayMember))));
            }
        }

        private object _dataSource;

        private static object GetMember(object element, string member)
        {
            if (element == null || string.IsNullOrEmpty(member))
                return element;
            System.Reflection.PropertyInfo property = element.GetType().GetProperty(member);
            return property != null ? property.GetValue(element, null) : null;
        }

        public bool CheckOnClick { get { return _list.CheckOnClick; } set { _list.CheckOnClick = value; } }
        public int SelectedIndex { get { return _list.SelectedIndex; } set { _list.SelectedIndex = value; } }
        public object SelectedItem { get { return SelectedIndex >= 0 ? Items[SelectedIndex] : null; } }
        public object SelectedValue { get { return SelectedIndex >= 0 ? Items[SelectedIndex].Value : null; } }
        public int ItemCount { get { return Items.Count; } }
        public int CheckedItemsCount { get { return CheckedIndices.Count; } }
        // the WinForms checked list box refuses multi-selection, so the mode is kept here only
        public System.Windows.Forms.SelectionMode SelectionMode { get; set; } = System.Windows.Forms.SelectionMode.One;
        public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo GetViewInfo() { return new DevExpress.XtraEditors.ViewInfo.CheckedListBoxViewInfo(_list.ItemHeight); }
        public event DevExpress.XtraEditors.Controls.ItemCheckEventHandler ItemCheck;
        public event DevExpress.XtraEditors.Controls.ItemCheckingEventHandler ItemChecking;
        public event EventHandler SelectedIndexChanged;

        public List<object> CheckedItems { get { return Items.Cast<CheckedListBoxItem>().Where(i => i.CheckState == CheckState.Checked).Cast<object>().ToList(); } }
        public List<int> CheckedIndices { get { return Enumerable.Range(0, Items.Count).Where(i => Items[i].CheckState == CheckState.Checked).ToList(); } }

        public bool GetItemChecked(int index) { return Items[index].CheckState == CheckState.Checked; }
        public CheckState GetItemCheckState(int index) { return Items[index].CheckState; }
        public object GetItemValue(int index) { return Items[index].Value; }
        public string GetItemText(int index) { return Items[index].ToString(); }
        public bool GetItemEnabled(int index) { return Items[index].Enabled; }
        public void SetItemChecked(int index, bool value) { SetItemCheckState(index, value ? CheckState.Checked : CheckState.Unchecked); }
        public void SetItemCheckState(int index, CheckState state) { _list.SetItemCheckState(index, state); }
        public void CheckAll() { for (int i = 0; i < Items.Count; i++) SetItemChecked(i, true); }
        public void UnCheckAll() { for (int i = 0; i < Items.Count; i++) SetItemChecked(i, false); }
        public int IndexFromPoint(Point p) { return _list.IndexFromPoint(p); }
        public void BeginUpdate() { _list.BeginUpdate(); }
        public void EndUpdate() { _list.EndUpdate(); }

        protected virtual void OnSelectedIndexChanged(EventArgs e) { if (SelectedIndexChanged != null) SelectedIndexChanged(this, e); }

        private void SyncItems()
        {
            _syncing = true;
            try
            {
                _list.Items.Clear();
                foreach (CheckedListBoxItem item in Items)
                    _list.Items.Add(item, item.CheckState);
            }
            finally
            {
                _syncing = false;
            }
        }

        private void List_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            if (_syncing)
                return;
            if (!Items[e.Index].Enabled || !Enabled)
            {
                e.NewValue = e.CurrentValue;
                return;
            }
            ItemCheckingEventArgs checking = new ItemCheckingEventArgs(e.Index, e.NewValue, e.CurrentValue);
            if (ItemChecking != null)
                ItemChecking(this, checking);
            if (checking.Cancel)
            {
                e.NewValue = e.CurrentValue;
                return;
            }
            Items[e.Index].CheckState = e.NewValue;
            if (ItemCheck != null)
                ItemCheck(this, new DevExpress.XtraEditors.Controls.ItemCheckEventArgs(e.Index, e.NewValue));
        }
    }

    public delegate void TrackBarValueToolTipEventHandler(object sender, TrackBarValueToolTipEventArgs e);

    /// <summary>The value tool tip about to be shown while the thumb is dragged; Cancel hides it.</summary>
    public class TrackBarValueToolTipEventArgs : CancelEventArgs
    {
        public TrackBarValueToolTipEventArgs(ToolTipControllerShowEventArgs showArgs) { ShowArgs = showArgs; }
        public ToolTipControllerShowEventArgs ShowArgs { get; private set; }
    }

    /// <summary>
    /// A track bar drawn by the painter its editor kind registers: a click or drag moves the thumb to
    /// the nearest value, the arrow keys and the wheel step it. While dragging, the value is shown in
    /// a tool tip, which BeforeShowValueToolTip may change or cancel.
    /// </summary>
    public class TrackBarControl : BaseEdit, ISupportInitialize
    {
        private DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo _viewInfo;
        public void BeginInit() { }
        public void EndInit() { }
        private readonly ToolTip _valueToolTip = new ToolTip();
        private bool _dragging;

        public TrackBarControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Size = new Size(150, 45);
            EditValue = Properties.Minimum;
        }

        /// <summary>The settings of the registered editor kind of this control.</summary>
        protected override RepositoryItem CreateRepositoryItem() { return (RepositoryItem)Activator.CreateInstance(ClassInfo.PropertiesType); }
        public new RepositoryItemTrackBar Properties { get { return (RepositoryItemTrackBar)base.Properties; } }
        public override string EditorTypeName { get { return "TrackBarControl"; } }
        public event EventHandler ValueChanged;
        public event TrackBarValueToolTipEventHandler BeforeShowValueToolTip;

        public int Value
        {
            get { return EditValue is int ? (int)EditValue : Convert.ToInt32(EditValue ?? Properties.Minimum); }
            set { EditValue = Properties.CheckValue(value); }
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>The view info of the registered editor kind (the plain track bar where the kind is unknown).</summary>
        public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo
        {
            get
            {
                if (_viewInfo == null)
                    _viewInfo = ClassInfo.CreateViewInfo(Properties);
                _viewInfo.Bounds = ClientRectangle;
                _viewInfo.EditValue = Value;
                _viewInfo.State = Enabled ? (_dragging ? DevExpress.Utils.Drawing.ObjectState.Pressed : DevExpress.Utils.Drawing.ObjectState.Normal) : DevExpress.Utils.Drawing.ObjectState.Disabled;
                return _viewInfo;
            }
        }

        private DevExpress.XtraEditors.Registrator.EditorClassInfo ClassInfo
        {
            get { return DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors[EditorTypeName] ?? DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors["TrackBarControl"]; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (PaintsChildBackground(e))
                return;
            DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo vi = ViewInfo;
            vi.CalcViewInfo(e.Graphics);
            using (DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(e))
                ClassInfo.Painter.Draw(new DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs(vi, cache, ClientRectangle));
        }

        /// <summary>
        /// Mono paints a transparent child's background by calling this OnPaint with the child's
        /// area, the graphics moved by the child's location. Drawing the labels there would lay
        /// out label controls again (the product's painter moves them and brings them to the
        /// front), which repaints the children, which paint this again, without end.
        /// </summary>
        private bool PaintsChildBackground(PaintEventArgs e)
        {
            using (System.Drawing.Drawing2D.Matrix transform = e.Graphics.Transform)
            {
                foreach (Control child in Controls)
                {
                    if (child.Bounds.Contains(e.ClipRectangle) && transform.OffsetX == -child.Left && transform.OffsetY == -child.Top)
                        return true;
                }
            }
            return false;
        }

        protected internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            Invalidate();
        }

        private int PointToValue(int x)
        {
            DevExpress.XtraEditors.ViewInfo.TrackBarViewInfo vi = ViewInfo as DevExpress.XtraEditors.ViewInfo.TrackBarViewInfo;
            return vi != null ? vi.PointToValue(x) : Value;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || Properties.ReadOnly)
                return;
            Focus();
            _dragging = true;
            Value = PointToValue(e.X);
            ShowValueToolTip(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_dragging)
                return;
            Value = PointToValue(e.X);
            ShowValueToolTip(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _dragging = false;
            _valueToolTip.Hide(this);
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!Properties.ReadOnly && e.Delta != 0)
                Value += e.Delta > 0 ? Properties.SmallChange : -Properties.SmallChange;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Left || key == Keys.Right || key == Keys.Up || key == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || Properties.ReadOnly)
                return;
            switch (e.KeyCode)
            {
                case Keys.Left: case Keys.Down: Value -= Properties.SmallChange; break;
                case Keys.Right: case Keys.Up: Value += Properties.SmallChange; break;
                case Keys.PageDown: Value -= Properties.LargeChange; break;
                case Keys.PageUp: Value += Properties.LargeChange; break;
                case Keys.Home: Value = Properties.Minimum; break;
                case Keys.End: Value = Properties.Maximum; break;
            }
        }

        private void ShowValueToolTip(Point location)
        {
            if (!Properties.ShowValueToolTip)
                return;
            TrackBarValueToolTipEventArgs args = new TrackBarValueToolTipEventArgs(new ToolTipControllerShowEventArgs(this, Value.ToString()));
            if (BeforeShowValueToolTip != null)
                BeforeShowValueToolTip(this, args);
            if (args.Cancel || string.IsNullOrEmpty(args.ShowArgs.ToolTip))
            {
                _valueToolTip.Hide(this);
                return;
            }
            string text = string.IsNullOrEmpty(args.ShowArgs.Title) ? args.ShowArgs.ToolTip : args.ShowArgs.Title + Environment.NewLine + args.ShowArgs.ToolTip;
            _valueToolTip.Show(text, this, location.X, -20);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _valueToolTip.Dispose();
            base.Dispose(disposing);
        }
    }

    public class XtraMessageBox
    {
        public static DialogResult Show(string text) { return MessageBox.Show(text); }
        public static DialogResult Show(string text, string caption) { return MessageBox.Show(text, caption); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(text, caption, buttons, icon); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(owner, text, caption, buttons, icon); }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public delegate void ItemCheckingEventHandler(object sender, ItemCheckingEventArgs e);

    public class ItemCheckingEventArgs : CancelEventArgs
    {
        public ItemCheckingEventArgs(int index, CheckState newValue, CheckState oldValue) { Index = index; NewValue = newValue; OldValue = oldValue; }
        public int Index { get; private set; }
        public CheckState NewValue { get; set; }
        public CheckState OldValue { get; private set; }
    }
}

namespace DevExpress.XtraEditors.Controls.Rtf
{
    /// <summary>Measures RTF text: the height its text takes at a width.</summary>
    public class RtfViewer : IDisposable
    {
        public RtfViewer(RepositoryItemRichTextEdit properties) { Properties = properties; }

        public RepositoryItemRichTextEdit Properties { get; private set; }
        public object EditValue { get; set; }
        public Font Font { get; set; } = Control.DefaultFont;

        /// <summary>The height of the text wrapped at the width, at the zoom, at most maxHeight.</summary>
        public int GetEditorHeight(Graphics graphics, int width, int maxHeight, float zoomFactor)
        {
            string text = DevExpress.XtraRichEdit.RtfConverter.ToPlainText(Convert.ToString(EditValue));
            if (text.Length == 0)
                text = " ";
            float zoom = zoomFactor <= 0 ? 1f : zoomFactor;
            SizeF size = graphics.MeasureString(text, Font, Math.Max(1, (int)(width / zoom)));
            return (int)Math.Min(maxHeight, Math.Ceiling(size.Height * zoom));
        }

        public void Dispose() { }
    }
}

namespace DevExpress.XtraEditors.Filtering
{
    /// <summary>A column the filter editor offers.</summary>
    public abstract class FilterColumn
    {
        public abstract string ColumnCaption { get; }
        public virtual string FieldName { get { return ColumnCaption; } }
        public override string ToString() { return ColumnCaption; }
    }

    public class FilterColumnCollection : List<FilterColumn> { }

    /// <summary>The filter editor: the columns a filter can be built on.</summary>
    public class FilterControl : Control
    {
        public FilterColumnCollection FilterColumns { get; } = new FilterColumnCollection();
        public DevExpress.Data.Filtering.CriteriaOperator FilterCriteria { get; set; }
    }
}

namespace DevExpress.XtraEditors.Design
{
    /// <summary>
    /// Edits an expression as text; it starts from the Expression property of the edited object
    /// and gives the typed expression back in Expression when closed with OK.
    /// </summary>
    public class UnboundColumnExpressionEditorForm : XtraForm
    {
        private readonly TextBox _expression = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };

        public UnboundColumnExpressionEditorForm(object contextInstance, object designerHost)
        {
            Text = "Expression Editor";
            Size = new Size(500, 300);
            System.Reflection.PropertyInfo property = contextInstance != null ? contextInstance.GetType().GetProperty("Expression") : null;
            _expression.Text = property != null ? Convert.ToString(property.GetValue(contextInstance, null)) : string.Empty;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(_expression);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Expression { get { return _expression.Text; } set { _expression.Text = value; } }
    }
}

namespace DevExpress.XtraEditors.Registrator
{
    /// <summary>How an editor kind is built and drawn: its control, settings, view info and painter.</summary>
    public class EditorClassInfo
    {
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, DevExpress.XtraEditors.Drawing.BaseEditPainter painter, bool designTimeVisible, Image image)
        {
            Name = name; EditorType = editorType; PropertiesType = propertiesType; ViewInfoType = viewInfoType; Painter = painter; DesignTimeVisible = designTimeVisible; Image = image;
        }

        public string Name { get; private set; }
        public Type EditorType { get; private set; }
        public Type PropertiesType { get; private set; }
        public Type ViewInfoType { get; private set; }
        public DevExpress.XtraEditors.Drawing.BaseEditPainter Painter { get; private set; }
        public bool DesignTimeVisible { get; private set; }
        public Image Image { get; private set; }

        /// <summary>A view info of this kind for the settings.</summary>
        public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo(RepositoryItem item) { return (DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo)Activator.CreateInstance(ViewInfoType, item); }
    }

    /// <summary>The editor kinds by name; a kind registered again replaces the earlier one.</summary>
    public class EditorClassInfoCollection : CollectionBase
    {
        public EditorClassInfo this[int index] { get { return (EditorClassInfo)List[index]; } }
        public EditorClassInfo this[string name] { get { return List.Cast<EditorClassInfo>().FirstOrDefault(i => i.Name == name); } }
        public int Add(EditorClassInfo info)
        {
            EditorClassInfo existing = this[info.Name];
            if (existing != null)
                List.Remove(existing);
            return List.Add(info);
        }
        public bool Contains(string name) { return this[name] != null; }
    }

    public class EditorRegistrationInfo
    {
        private static readonly EditorRegistrationInfo _default = new EditorRegistrationInfo();
        private EditorRegistrationInfo()
        {
            Editors.Add(new EditorClassInfo("TrackBarControl", typeof(TrackBarControl), typeof(RepositoryItemTrackBar), typeof(DevExpress.XtraEditors.ViewInfo.TrackBarViewInfo), new DevExpress.XtraEditors.Drawing.TrackBarPainter(), true, null));
        }
        public static EditorRegistrationInfo Default { get { return _default; } }
        public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>The layout of a checked list: the height of one item.</summary>
    public class CheckedListBoxViewInfo : BaseEditViewInfo
    {
        public CheckedListBoxViewInfo(int itemHeight) : base(null) { ItemHeight = itemHeight; }
        public int ItemHeight { get; private set; }
    }

    /// <summary>The layout of an editor for drawing: its settings, bounds and state.</summary>
    public class BaseEditViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item) { Item = item; }
        public RepositoryItem Item { get; private set; }
        public Rectangle Bounds { get; set; }
        public DevExpress.Utils.Drawing.ObjectState State { get; set; }
        public object EditValue { get; set; }
        public virtual bool DrawFocusRect { get { return true; } }
        public bool Focused { get; set; }
        public virtual void CalcViewInfo(Graphics g) { }
    }

    /// <summary>Where a label of a track bar is drawn.</summary>
    public class TrackBarLabelInfo
    {
        public TrackBarLabelInfo(TrackBarLabel label, Rectangle bounds) { Label = label; Bounds = bounds; }
        public TrackBarLabel Label { get; private set; }
        public Rectangle Bounds { get; private set; }
    }

    /// <summary>The layout of a track bar: the track, the thumb at the value, the labels below.</summary>
    public class TrackBarViewInfo : BaseEditViewInfo
    {
        private DevExpress.XtraEditors.Drawing.SkinTrackBarObjectPainter _trackPainter;

        public TrackBarViewInfo(RepositoryItem item) : base(item) { TrackInfo = new DevExpress.XtraEditors.Drawing.TrackBarObjectInfoArgs(this); }

        public new RepositoryItemTrackBar Item { get { return (RepositoryItemTrackBar)base.Item; } }
        public DevExpress.XtraEditors.Drawing.TrackBarObjectInfoArgs TrackInfo { get; private set; }
        public DevExpress.XtraEditors.Drawing.SkinTrackBarObjectPainter TrackPainter { get { return _trackPainter ?? (_trackPainter = new DevExpress.XtraEditors.Drawing.SkinTrackBarObjectPainter(Item.LookAndFeel)); } }
        public int Value { get { return EditValue is int ? (int)EditValue : Item.Minimum; } }
        public List<TrackBarLabelInfo> Labels { get; } = new List<TrackBarLabelInfo>();

        /// <summary>The x of a value on the track.</summary>
        public int ValueToPoint(int value)
        {
            Rectangle track = TrackBounds;
            int range = Math.Max(1, Item.Maximum - Item.Minimum);
            return track.X + (int)((long)(value - Item.Minimum) * track.Width / range);
        }

        /// <summary>The value nearest to an x on the track.</summary>
        public int PointToValue(int x)
        {
            Rectangle track = TrackBounds;
            int range = Item.Maximum - Item.Minimum;
            if (track.Width <= 0 || range <= 0)
                return Item.Minimum;
            return Item.CheckValue(Item.Minimum + (int)Math.Round((double)(x - track.X) * range / track.Width));
        }

        public Rectangle TrackBounds { get { return new Rectangle(Bounds.X + 8, Bounds.Y + 10, Math.Max(0, Bounds.Width - 16), 4); } }
        public Rectangle ThumbBounds { get { int x = ValueToPoint(Value); return new Rectangle(x - 5, Bounds.Y + 2, 10, 20); } }

        /// <summary>Lays the visible labels out under their values.</summary>
        public override void CalcViewInfo(Graphics g)
        {
            Labels.Clear();
            if (!Item.ShowLabels)
                return;
            foreach (TrackBarLabel label in Item.Labels)
            {
                if (!label.Visible)
                    continue;
                Size size = TextRenderer.MeasureText(g, label.Label ?? string.Empty, Item.LabelAppearance.Font);
                int x = ValueToPoint(label.Value) - size.Width / 2;
                Labels.Add(new TrackBarLabelInfo(label, new Rectangle(x, Bounds.Y + 26, size.Width, size.Height)));
            }
        }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors.ViewInfo;

    /// <summary>An editor being drawn: its view info, cache and bounds.</summary>
    public class ControlGraphicsInfoArgs
    {
        public ControlGraphicsInfoArgs(BaseEditViewInfo viewInfo, GraphicsCache cache, Rectangle bounds) { ViewInfo = viewInfo; Cache = cache; Bounds = bounds; }
        public BaseEditViewInfo ViewInfo { get; private set; }
        public GraphicsCache Cache { get; private set; }
        public Rectangle Bounds { get; private set; }
        public Graphics Graphics { get { return Cache.Graphics; } }
    }

    /// <summary>Draws an editor: its border and its content, in the order it asks for.</summary>
    public class BaseEditPainter
    {
        public virtual void Draw(ControlGraphicsInfoArgs info)
        {
            if (IsDrawBorderLast(info))
            {
                DrawContent(info);
                DrawBorder(info);
            }
            else
            {
                DrawBorder(info);
                DrawContent(info);
            }
        }

        protected virtual void DrawContent(ControlGraphicsInfoArgs info) { }
        protected virtual bool IsDrawBorderLast(ControlGraphicsInfoArgs info) { return false; }

        protected virtual void DrawBorder(ControlGraphicsInfoArgs info)
        {
            if (info.ViewInfo.Item.BorderStyle != BorderStyles.NoBorder && info.ViewInfo.Item.BorderStyle != BorderStyles.Default)
                info.Cache.DrawRectangle(info.Cache.GetPen(SystemColors.ControlDark), new Rectangle(info.Bounds.X, info.Bounds.Y, info.Bounds.Width - 1, info.Bounds.Height - 1));
        }
    }

    public class TrackBarPainter : BaseEditPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            TrackBarViewInfo vi = (TrackBarViewInfo)info.ViewInfo;
            vi.TrackInfo.Bounds = info.Bounds;
            vi.TrackInfo.State = vi.State;
            ObjectPainter.DrawObject(info.Cache, vi.TrackPainter, vi.TrackInfo);
        }
    }

    /// <summary>What a track bar painter draws: the view info of the track bar.</summary>
    public class TrackBarObjectInfoArgs : ObjectInfoArgs
    {
        public TrackBarObjectInfoArgs(TrackBarViewInfo viewInfo) { ViewInfo = viewInfo; }
        public TrackBarViewInfo ViewInfo { get; private set; }
    }

    /// <summary>Draws a track bar: the track, the ticks, the thumb and the labels.</summary>
    public class SkinTrackBarObjectPainter : ObjectPainter
    {
        private readonly DevExpress.Skins.ISkinProvider provider;

        public SkinTrackBarObjectPainter(DevExpress.Skins.ISkinProvider provider) { this.provider = provider; }

        public override void DrawObject(ObjectInfoArgs e)
        {
            TrackBarObjectInfoArgs args = (TrackBarObjectInfoArgs)e;
            TrackBarViewInfo vi = args.ViewInfo;
            RepositoryItemTrackBar item = vi.Item;
            Rectangle track = vi.TrackBounds;
            e.Cache.FillRectangle(SystemColors.ControlDark, track);
            if (item.TickStyle != TickStyle.None && item.TickFrequency > 0)
            {
                for (int value = item.Minimum; value <= item.Maximum; value += item.TickFrequency)
                {
                    int x = vi.ValueToPoint(value);
                    e.Graphics.DrawLine(e.Cache.GetPen(SystemColors.ControlDarkDark), x, track.Bottom + 2, x, track.Bottom + 5);
                }
            }
            Rectangle thumb = vi.ThumbBounds;
            e.Cache.FillRectangle((vi.State & ObjectState.Disabled) != 0 ? SystemColors.ControlLight : SystemColors.Highlight, thumb);
            e.Cache.DrawRectangle(e.Cache.GetPen(SystemColors.ControlDarkDark), thumb);
            foreach (TrackBarLabelInfo label in vi.Labels)
                DrawLabel(args, label);
        }

        protected virtual void DrawLabel(TrackBarObjectInfoArgs e, TrackBarLabelInfo info)
        {
            e.ViewInfo.Item.LabelAppearance.DrawString(e.Cache, info.Label.Label, info.Bounds);
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>The control a range control client draws in.</summary>
    public interface IRangeControl
    {
        Rectangle ContentBounds { get; }
        RangeControlRange SelectedRange { get; }
        void Invalidate();
    }

    /// <summary>What a range control shows: the client draws the content, gives the ruler and maps values to 0..1.</summary>
    public interface IRangeControlClient
    {
        bool IsValidType(Type type);
        void UpdateHotInfo(RangeControlHitInfo hitInfo);
        void UpdatePressedInfo(RangeControlHitInfo hitInfo);
        void OnClick(RangeControlHitInfo hitInfo);
        bool IsValid { get; }
        string InvalidText { get; }
        object GetOptions();
        event ClientRangeChangedEventHandler RangeChanged;
        void OnRangeChanged(object rangeMinimum, object rangeMaximum);
        bool SupportOrientation(Orientation orientation);
        bool DrawRuler(RangeControlPaintEventArgs e);
        bool IsCustomRuler { get; }
        string RulerToString(int index);
        List<object> GetRuler(RulerInfoArgs e);
        object RulerDelta { get; }
        double NormalizedRulerDelta { get; }
        object GetValue(double normalizedValue);
        double GetNormalizedValue(object value);
        string ValueToString(double normalizedValue);
        void DrawContent(RangeControlPaintEventArgs e);
        int RangeBoxTopIndent { get; }
        int RangeBoxBottomIndent { get; }
        void ValidateRange(NormalizedRangeInfo info);
        void OnResize();
        void Calculate(Rectangle contentRect);
        double ValidateScale(double newScale);
        void OnRangeControlChanged(IRangeControl rangeControl);
    }

    /// <summary>A range between two values of the client's kind.</summary>
    public class RangeControlRange
    {
        public RangeControlRange() { }
        public RangeControlRange(object minimum, object maximum) { Minimum = minimum; Maximum = maximum; }
        public object Minimum { get; set; }
        public object Maximum { get; set; }
    }

    /// <summary>A range on the 0..1 scale of the control.</summary>
    public class NormalizedRange
    {
        public NormalizedRange(double minimum, double maximum) { Minimum = minimum; Maximum = maximum; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }

    public enum RangeControlValidationType { Range, Selection }

    /// <summary>The selection as it is about to be set; the client may move its ends.</summary>
    public class NormalizedRangeInfo
    {
        public NormalizedRangeInfo(NormalizedRange range, RangeControlValidationType type) { Range = range; Type = type; }
        public NormalizedRange Range { get; private set; }
        public RangeControlValidationType Type { get; private set; }
    }

    public enum RangeControlHitTest { None, Client, MinRangeThumb, MaxRangeThumb, RangeBox, Ruler }

    public class RangeControlHitInfo
    {
        public RangeControlHitInfo(Point hitPoint, RangeControlHitTest hitTest) { HitPoint = hitPoint; HitTest = hitTest; }
        public Point HitPoint { get; private set; }
        public RangeControlHitTest HitTest { get; private set; }
        public bool InClient { get { return HitTest == RangeControlHitTest.Client; } }
    }

    /// <summary>The graphics and areas the client draws its content or ruler in.</summary>
    public class RangeControlPaintEventArgs : EventArgs
    {
        public RangeControlPaintEventArgs(RangeControl rangeControl, DevExpress.Utils.Drawing.GraphicsCache cache, Rectangle contentBounds) { RangeControl = rangeControl; Cache = cache; ContentBounds = contentBounds; }
        public RangeControl RangeControl { get; private set; }
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; private set; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public Rectangle ContentBounds { get; private set; }
        public Rectangle RulerBounds { get; internal set; }
        public bool Handled { get; set; }
    }

    public class RulerInfoArgs
    {
        public RulerInfoArgs(object minValue, object maxValue, double rangeLength) { MinValue = minValue; MaxValue = maxValue; RangeLength = rangeLength; }
        public object MinValue { get; private set; }
        public object MaxValue { get; private set; }
        public double RangeLength { get; private set; }
    }

    public class RangeControlRangeEventArgs : EventArgs
    {
        public RangeControlRange Range { get; set; }
    }

    public class RangeControlClientRangeEventArgs : EventArgs
    {
        public RangeControlRange Range { get; set; }
        public bool InvalidateContent { get; set; }
    }

    public delegate void RangeChangedEventHandler(object sender, RangeControlRangeEventArgs e);

    public delegate void ClientRangeChangedEventHandler(object sender, RangeControlClientRangeEventArgs e);

    /// <summary>
    /// Shows a client's content with a ruler below and a selected range over it. Dragging an end
    /// of the selection moves it (the client validates the new ends), dragging the middle moves the
    /// whole selection; the client and RangeChanged are told of the new range.
    /// </summary>
    public class RangeControl : BaseControl, IRangeControl
    {
        private const int RulerHeight = 20;
        private const int ThumbWidth = 6;
        private IRangeControlClient _client;
        private RangeControlHitTest _dragging;
        private double _dragOffset;

        public RangeControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Size = new Size(300, 90);
        }

        public RangeControlRange SelectedRange { get; set; } = new RangeControlRange();
        public bool ShowLabels { get; set; } = true;
        public event RangeChangedEventHandler RangeChanged;

        public IRangeControlClient Client
        {
            get { return _client; }
            set
            {
                _client = value;
                if (_client != null)
                {
                    _client.OnRangeControlChanged(this);
                    _client.Calculate(ContentBounds);
                }
                Invalidate();
            }
        }

        public Rectangle ContentBounds { get { return new Rectangle(0, 0, Width, Math.Max(0, Height - RulerHeight)); } }
        private Rectangle RulerBounds { get { return new Rectangle(0, Math.Max(0, Height - RulerHeight), Width, RulerHeight); } }

        private double Normalized(object value)
        {
            if (_client == null || value == null)
                return 0;
            try { return Math.Max(0, Math.Min(1, _client.GetNormalizedValue(value))); }
            catch (Exception) { return 0; }
        }

        private double SelectionMin { get { return SelectedRange == null || SelectedRange.Minimum == null ? 0 : Normalized(SelectedRange.Minimum); } }
        private double SelectionMax { get { return SelectedRange == null || SelectedRange.Maximum == null ? 1 : Normalized(SelectedRange.Maximum); } }
        private int ToX(double normalized) { return (int)Math.Round(normalized * Math.Max(1, Width - 1)); }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_client != null)
            {
                _client.OnResize();
                _client.Calculate(ContentBounds);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(SystemColors.Window);
            if (_client == null)
                return;
            using (DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(e))
            {
                if (!_client.IsValid)
                {
                    TextRenderer.DrawText(e.Graphics, _client.InvalidText, Font, ClientRectangle, SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    return;
                }
                _client.DrawContent(new RangeControlPaintEventArgs(this, cache, ContentBounds));
                RangeControlPaintEventArgs rulerArgs = new RangeControlPaintEventArgs(this, cache, ContentBounds) { RulerBounds = RulerBounds };
                if (!_client.DrawRuler(rulerArgs))
                    DrawRuler(e.Graphics);
                int minX = ToX(SelectionMin), maxX = ToX(SelectionMax);
                using (SolidBrush shade = new SolidBrush(Color.FromArgb(96, SystemColors.ControlDark)))
                {
                    e.Graphics.FillRectangle(shade, 0, 0, minX, ContentBounds.Height);
                    e.Graphics.FillRectangle(shade, maxX, 0, Math.Max(0, Width - maxX), ContentBounds.Height);
                }
                e.Graphics.FillRectangle(SystemBrushes.Highlight, minX - ThumbWidth / 2, 0, ThumbWidth, ContentBounds.Height);
                e.Graphics.FillRectangle(SystemBrushes.Highlight, maxX - ThumbWidth / 2, 0, ThumbWidth, ContentBounds.Height);
            }
        }

        /// <summary>The ruler: the client's own values, or a mark every NormalizedRulerDelta.</summary>
        private void DrawRuler(Graphics g)
        {
            Rectangle ruler = RulerBounds;
            g.DrawLine(SystemPens.ControlDark, ruler.Left, ruler.Top, ruler.Right, ruler.Top);
            List<object> values = _client.IsCustomRuler ? _client.GetRuler(new RulerInfoArgs(_client.GetValue(0), _client.GetValue(1), 1)) : null;
            int count = values != null ? values.Count : (_client.NormalizedRulerDelta > 0 ? (int)Math.Floor(1 / _client.NormalizedRulerDelta) + 1 : 0);
            for (int i = 0; i < count && i < 1000; i++)
            {
                double normalized = values != null ? Normalized(values[i]) : i * _client.NormalizedRulerDelta;
                int x = ToX(normalized);
                g.DrawLine(SystemPens.ControlDark, x, ruler.Top, x, ruler.Top + 4);
                if (ShowLabels)
                    TextRenderer.DrawText(g, _client.RulerToString(i), Font, new Point(x + 2, ruler.Top + 3), ForeColor);
            }
        }

        public RangeControlHitInfo CalcHitInfo(Point p)
        {
            if (RulerBounds.Contains(p))
                return new RangeControlHitInfo(p, RangeControlHitTest.Ruler);
            if (!ContentBounds.Contains(p))
                return new RangeControlHitInfo(p, RangeControlHitTest.None);
            int minX = ToX(SelectionMin), maxX = ToX(SelectionMax);
            if (Math.Abs(p.X - minX) <= ThumbWidth)
                return new RangeControlHitInfo(p, RangeControlHitTest.MinRangeThumb);
            if (Math.Abs(p.X - maxX) <= ThumbWidth)
                return new RangeControlHitInfo(p, RangeControlHitTest.MaxRangeThumb);
            return new RangeControlHitInfo(p, p.X > minX && p.X < maxX ? RangeControlHitTest.RangeBox : RangeControlHitTest.Client);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_client == null || e.Button != MouseButtons.Left)
                return;
            RangeControlHitInfo hit = CalcHitInfo(e.Location);
            _client.UpdatePressedInfo(hit);
            _dragging = hit.HitTest;
            _dragOffset = (double)e.X / Math.Max(1, Width - 1) - SelectionMin;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_client == null)
                return;
            if (_dragging == RangeControlHitTest.None || _dragging == RangeControlHitTest.Client || _dragging == RangeControlHitTest.Ruler)
            {
                _client.UpdateHotInfo(CalcHitInfo(e.Location));
                return;
            }
            double x = Math.Max(0, Math.Min(1, (double)e.X / Math.Max(1, Width - 1)));
            double min = SelectionMin, max = SelectionMax;
            if (_dragging == RangeControlHitTest.MinRangeThumb)
                min = Math.Min(x, max);
            else if (_dragging == RangeControlHitTest.MaxRangeThumb)
                max = Math.Max(x, min);
            else
            {
                double length = max - min;
                min = Math.Max(0, Math.Min(1 - length, x - _dragOffset));
                max = min + length;
            }
            SetNormalizedSelection(min, max);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_client != null && _dragging == RangeControlHitTest.Client)
                _client.OnClick(CalcHitInfo(e.Location));
            _dragging = RangeControlHitTest.None;
        }

        /// <summary>Sets the selection from 0..1 ends, as validated by the client, and tells of the change.</summary>
        public void SetNormalizedSelection(double minimum, double maximum)
        {
            NormalizedRangeInfo info = new NormalizedRangeInfo(new NormalizedRange(minimum, maximum), RangeControlValidationType.Selection);
            _client.ValidateRange(info);
            SelectedRange = new RangeControlRange(_client.GetValue(info.Range.Minimum), _client.GetValue(info.Range.Maximum));
            _client.OnRangeChanged(SelectedRange.Minimum, SelectedRange.Maximum);
            if (RangeChanged != null)
                RangeChanged(this, new RangeControlRangeEventArgs { Range = SelectedRange });
            Invalidate();
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A rich text editor; edits its value as plain text.</summary>
    public class RichTextEdit : BaseEdit { }
}
