/*
 * Wraps a DevExpress combo box so that callers fill a separate source list (Items) of arbitrary
 * objects, while the editor itself shows IQDropDownListItem wrappers built from each object with
 * DisplayMember and ValueMember. Assigning DataSource clears and refills Items from an IList or
 * DataTable, and the Items CollectionChanged handler adds or removes the matching wrappers.
 * Changing either member name rebuilds every wrapper through Refetch. SelectedValue and
 * SelectedItem unwrap the selected wrapper. The control also shows grey hint text while empty,
 * switches lock colours, stores its selected index in the registry under the view's FQN plus its
 * Name, and swaps string items and the hint for resource strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Controls.Utils;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;
using DevExpress.Utils;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmapAttribute(typeof (ComboBoxEdit))]
    public class IQDropDownList : ComboBoxEdit, IIQControl, IResource
    {
        /// <summary>
        /// Hint state is not kept in a flag: HintMode reads true whenever ForeColor equals this
        /// colour, so giving the control this ForeColor by any other route also makes it count as
        /// showing the hint.
        /// </summary>
        private static Color HINTCOLOR = Color.Gray;

        #region Load From XML

        #region Events

        /// <summary>
        /// Raised by AssignResourceData after the arguments are checked and before the items and
        /// hint are replaced.
        /// </summary>
        public delegate void AssignResourceDataEventHandler(object sender, AssignResourceDataEventArgs e);

        public event AssignResourceDataEventHandler AssigningResourceData;

        public delegate void UpdateResourceDataEventHandler(object sender, UpdateResourceDataEventArgs e);

        /// <summary>
        /// Raised by UpdateResourceData after the arguments are checked and before any missing
        /// entries are written.
        /// </summary>
        public event UpdateResourceDataEventHandler UpdatingResourceData;

        #endregion

        #region Hint

        [Category("Appearance")]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(null)]
        [Browsable(true), Description("Gets or sets the hint text displayed in the edit box.")]
        public string HintText
        {
            get { return _hintText; }
            // Both handlers are removed first so repeated assignments never attach them twice;
            // null detaches them and leaves the current text as it is. When the box is empty or
            // already shows a hint, the new hint is applied at once, so a changed hint text
            // replaces the old one on screen.
            set
            {
                _hintText = value;
                Enter -= IQTextBox_Enter;
                Leave -= IQTextBox_Leave;
                if (value != null)
                {
                    if (String.IsNullOrEmpty(Text) || HintMode)
                    {
                        HintMode = true;
                    }
                    Enter += IQTextBox_Enter;
                    Leave += IQTextBox_Leave;
                }
            }
        }


        /// <summary>
        /// Keeps the colour in step with the content whenever a hint is set: writing exactly the
        /// hint text turns the box grey, and thus into hint mode, while any other value turns it
        /// black.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                if (!String.IsNullOrEmpty(HintText))
                {
                    ForeColor = (value == HintText) ? HINTCOLOR : Color.Black;
                }
            }
        }

        /// <summary>
        /// Setting true turns the box grey, writes the hint and turns off the password character so
        /// the hint is readable. Setting false turns it black, empties the text and turns the
        /// password character back on if it was on when the control was created.
        /// </summary>
        public bool HintMode
        {
            get { return (ForeColor == HINTCOLOR); }
            private set
            {
                if (value)
                {
                    ForeColor = HINTCOLOR;
                    Text = HintText;
                    Properties.UseSystemPasswordChar = false; //show as real text!!
                }
                else
                {
                    ForeColor = Color.Black;
                    Text = String.Empty;
                    //check if we have to workaround a systempasswordChar
                    if (_useSystemPasswordChar)
                    {
                        Properties.UseSystemPasswordChar = true; //set it back to passwordchar mode
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Created on first use and distinct from Properties.Items, which holds the wrappers the
        /// editor shows. The constructor subscribes to its CollectionChanged, so objects must be
        /// added here to appear in the list.
        /// </summary>
        [Category("Data")]
        [Localizable(true)]
        [Description("Gets the collection of items displayed by the current combo box editor.")]
        [Editor(typeof (DevExpress.XtraCharts.Design.StringCollectionEditor), typeof (System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ComboBoxItemCollection Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new ComboBoxItemCollection(Properties);
                }
                return _items;
            }
        }

        [Category("Data")]
        [DefaultValue(null)]
        [Editor(typeof (String), typeof (System.Drawing.Design.UITypeEditor))]
        public string DisplayMember
        {
            get { return _displayMember; }
            set
            {
                _displayMember = value;
                Refetch();
            }
        }

        [Category("Data")]
        [DefaultValue(null)]
        [Editor(typeof (String), typeof (System.Drawing.Design.UITypeEditor))]
        public string ValueMember
        {
            get { return _valueMember; }
            set
            {
                _valueMember = value;
                Refetch();
            }
        }

        [Browsable(true)]
        [DefaultValue(ComboBoxStyle.DropDown)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                switch (Properties.TextEditStyle)
                {
                    case TextEditStyles.HideTextEditor:
                    case TextEditStyles.DisableTextEditor:
                        return ComboBoxStyle.DropDownList;
                    default:
                        return ComboBoxStyle.DropDown;
                }
            }
            set
            {
                if (!Enum.IsDefined(typeof (ComboBoxStyle), value))
                {
                    throw new ArgumentOutOfRangeException("DropDownStyle::value is invalid");
                }
                switch (value)
                {
                    case ComboBoxStyle.DropDown:
                        Properties.TextEditStyle = TextEditStyles.Standard;
                        break;
                    case ComboBoxStyle.DropDownList:
                        Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                        break;
                    case ComboBoxStyle.Simple:
                        Properties.TextEditStyle = TextEditStyles.Standard;
                        break;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                BindDataSource();
            }
        }

        #region Resource

        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IQView CurrentView {
            get
            {
                if (_currentView == null)
                {
                    var view = FindForm() as IQView;
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        #endregion

        #region Selected Value

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object SelectedValue
        {
            get
            {
                return (base.SelectedItem is IQDropDownListItem) ? (base.SelectedItem as IQDropDownListItem).Value : base.SelectedItem;
            }
            set
            {
                if (value == null)
                {
                    SelectedIndex = -1;
                    return;
                }
                foreach (var item in Properties.Items)
                {
                    var innerItem = item as IQDropDownListItem;
                    if (innerItem != null && (innerItem.Value != null && innerItem.Value.Equals(value)))
                    {
                        base.SelectedItem = item;
                        break;
                    }
                }
                return;
            }
        }

        #endregion

        #region Selected Item

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(null)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object SelectedItem
        {
            get
            {
                return (base.SelectedItem is IQDropDownListItem) ? (base.SelectedItem as IQDropDownListItem).Item : base.SelectedItem;
            }
            set
            {
                foreach (var item in Properties.Items)
                {
                    if (item is IQDropDownListItem && ((item as IQDropDownListItem).Item != null && (item as IQDropDownListItem).Item.Equals(value)))
                    {
                        base.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        #endregion

        [Editor(typeof (Boolean), typeof (System.Drawing.Design.UITypeEditor))]
        [Category("Data")]
        [DefaultValue(false)]
        public bool Sorted
        {
            get { return Properties.Sorted; }
            set { Properties.Sorted = value; }
        }

        #endregion

        #region Fields

        private string _hintText;
        private IQView _currentView;
        private object _dataSource;
        private string _displayMember;
        private string _valueMember;
        private ComboBoxItemCollection _items;
        /// <summary>
        /// Captured in OnCreateControl so that leaving hint mode can restore password masking that
        /// showing the hint switched off.
        /// </summary>
        private bool _useSystemPasswordChar;

        #endregion

        /// <summary>
        /// Subscribing to Items here, before any data arrives, makes every later addition appear as
        /// a wrapper. The list style keeps the text from being typed over.
        /// </summary>
        public IQDropDownList()
        {
            InitializeComponent();
            DropDownStyle = ComboBoxStyle.DropDownList;
            Items.CollectionChanged += Items_CollectionChanged;
            Height = 20;
        }

        #region OnCreateControl

        /// <summary>
        /// Runs after designer properties are applied, so the stored password state reflects them.
        /// A combo button is added only when none exist, as when the designer cleared the buttons.
        /// </summary>
        protected override void OnCreateControl()                                              
        {
            base.OnCreateControl();
            //save passwordchar state, for hintwork-around
            _useSystemPasswordChar = this.Properties.UseSystemPasswordChar;

            if (Properties.Buttons.Count == 0)
            {
                Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
            }

        }

        #endregion

        #region OnPaint (Border)

        /// <summary>
        /// When a border colour is enabled, two one-pixel frames are drawn over the base painting:
        /// the outer in BorderColor, the inner one pixel in at 90% of each channel, e.g. R 200
        /// becomes 180. Width minus one is used because DrawRectangle covers width plus one pixels.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Properties.Appearance.Options.UseBorderColor)
            {
                var clipRectangle = new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1,
                                                  ClientRectangle.Height - 1);
                var pen = new Pen(Properties.Appearance.BorderColor, 1f);
                e.Graphics.DrawRectangle(pen, clipRectangle);

                var innerClipRectangle = new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1,
                                                       ClientRectangle.Width - 3, ClientRectangle.Height - 3);
                var innerPen =
                    new Pen(
                        Color.FromArgb((int)(Properties.Appearance.BorderColor.R * 0.9),
                                       (int)(Properties.Appearance.BorderColor.G * 0.9),
                                       (int)(Properties.Appearance.BorderColor.B * 0.9)),
                        1f);
                e.Graphics.DrawRectangle(innerPen, innerClipRectangle);
            }
        }

        #endregion

        #region Items

        /// <summary>
        /// Add wraps the new element and appends the wrapper. Remove wraps the element only to get
        /// its value, then removes the first wrapper with an equal non-null Value, so with
        /// duplicate values only the first goes and a null value removes nothing. Refresh rebuilds
        /// every wrapper.
        /// </summary>
        private void Items_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            var action = e.Action;
            switch (action)
            {
                case CollectionChangeAction.Add:
                    var item = new IQDropDownListItem(e.Element, DisplayMember, ValueMember);
                    Properties.Items.Add(item);
                    break;
                case CollectionChangeAction.Remove:
                    var remItem = new IQDropDownListItem(e.Element, DisplayMember, ValueMember);
                    foreach (var contains in Properties.Items)
                    {
                        if (contains is IQDropDownListItem && (contains as IQDropDownListItem).Value != null && (contains as IQDropDownListItem).Value.Equals(remItem.Value))
                        {
                            Properties.Items.Remove(contains);
                            break;
                        }
                    }
                    break;
                case CollectionChangeAction.Refresh:
                    Refetch();
                    break;
            }
        }

        #endregion

        #region Refetch

        /// <summary>
        /// Drops every wrapper and rewraps all Items with the current member names, then repaints
        /// unless layout is suspended.
        /// </summary>
        private void Refetch()
        {
            Properties.Items.Clear();
            if (Items.Count > 0)
            {
                foreach (var itm in Items)
                {
                    var item = new IQDropDownListItem(itm, DisplayMember, ValueMember);
                    Properties.Items.Add(item);
                }
            }
            if (!this.GetLayoutSuspended())
            {
                Refresh();
                Update();
            }
        }

        #endregion

        #region Lock/Unlock

        /// <summary>
        /// Makes the editor read-only and applies the current style's lock colour; Unlock reverses
        /// both.
        /// </summary>
        public void Lock()
        {
            Properties.ReadOnly = true;
            BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();
        }

        public void Unlock()
        {
            Properties.ReadOnly = false;
            BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();
        }

        #endregion

        #region LoadStateFromRegistry/SaveStateToRegistry

        /// <summary>
        /// Stores the index, not the value, under "&lt;view FQN&gt;.&lt;Name&gt;", so a restored
        /// selection is right only if the items come back in the same order. Nothing is saved
        /// without a view or while SelectedValue is null.
        /// </summary>
        public void SaveStateToRegistry()
        {
            if (CurrentView == null || SelectedValue == null)
                return;

            var fqn = CurrentView.GetFQN() + "." + Name;
            ControlConfiguration.GetRKControls().SetValue(fqn, SelectedIndex);
        }

        /// <summary>
        /// The current index is the default, so a missing key re-applies the current selection;
        /// only Int32 values are applied and anything else is ignored.
        /// </summary>
        public void LoadStateFromRegistry()
        {
            if (CurrentView == null)
                return;

            var fqn = CurrentView.GetFQN() + "." + Name;

            var val = ControlConfiguration.GetRKControls().GetValue(fqn, SelectedIndex);
            if (val is Int32)
            {
                SelectedIndex = (int)val;
            }
        }

        #endregion

        #region SetDataSource (Member/Value)

        /// <summary>
        /// Runs through IQAppDomain.Invoke. Member names are set before the data, so the binding
        /// wraps each pair with Key shown and Value stored; each member setter first rebuilds the
        /// old items. The control is then made visible.
        /// </summary>
        public void SetDataSource(List<KeyValuePair<string, BusinessObject>> data)
        {
            IQAppDomain.Invoke(new Action(() =>
            {
                DisplayMember = "Key";
                ValueMember = "Value";
                DataSource = data;
                Visible = true;
            }));
        }

        #endregion

        #region ComboBox DataSource-Binding

        /// <summary>
        /// The try/finally makes EndUpdate and the repaint run even on the early return for a null
        /// source. An IList is sorted in place when Sorted and a DisplayMember are set, which
        /// reorders the caller's own list; DataTable rows are added unsorted. Each Items.Add
        /// creates a wrapper through the change handler, and the first entry is then selected.
        /// Other source types leave the list empty.
        /// </summary>
        private void BindDataSource()
        {
            try
            {
                BeginUpdate();
                Items.Clear();

                Properties.Items.Clear();

                if (DataSource == null)
                    return;

                if (DataSource is IList)
                {
                    var list = DataSource as IList;
                    if (Sorted && DisplayMember != null)
                        ArrayList.Adapter(list).Sort(new MemberComparer(DisplayMember));

                    foreach (var item in list)
                    {
                        Items.Add(item);
                    }
                    SelectedIndex = 0;
                }
                else if (DataSource is DataTable)
                {
                    foreach (DataRow row in (DataSource as DataTable).Rows)
                    {
                        Items.Add(row);
                    }
                    SelectedIndex = 0;
                }
            }
            finally
            {
                EndUpdate();
                if (!this.GetLayoutSuspended())
                {
                    Refresh();
                    Update();
                }
            }
        }

        #endregion

        #region SetControlProperty(string propName, object value)

        /// <summary>
        /// Runs through IQAppDomain.Invoke and sets the named public property by reflection.
        /// Unknown names are ignored, and the value is written only when its runtime type equals
        /// the property type exactly, so a subclass or a boxed int for a long property is skipped;
        /// value must not be null, since its type is read.
        /// </summary>
        public void SetControlProperty(string propertyName, object value)
        {
            IQAppDomain.Invoke(new Action(() =>
            {
                PropertyInfo pInfo = GetType().GetProperty(propertyName);
                if (pInfo != null && pInfo.PropertyType == value.GetType())
                {
                    pInfo.SetValue(this, value, null);
                }
            }));
        }

        #endregion

        #region IQTextBox_Leave/IQTextBox_Enter

        /// <summary>
        /// An empty box shows the hint again when focus leaves.
        /// </summary>
        private void IQTextBox_Leave(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Text))
            {
                HintMode = true;
            }
        }

        /// <summary>
        /// Clears a showing hint on entry so typing starts in an empty box.
        /// </summary>
        private void IQTextBox_Enter(object sender, EventArgs e)
        {
            if (HintMode)
            {
                HintMode = false;
            }
        }

        #endregion

        #region IResource Members

        /// <summary>
        /// After the checks and the event, each string item is looked up as
        /// "&lt;prefix&gt;_&lt;item&gt;Text", e.g. prefix "Main" and item "Red" give
        /// "Main_RedText", and replaced when found; other items are skipped.
        /// "&lt;prefix&gt;_HintText" then sets HintText, which may put the box into hint mode.
        /// </summary>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            //check parameters
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }
            if (String.IsNullOrEmpty(resourcePraefix))
                throw new ArgumentException("resourcePraefix is null or Empty");

            //we need to inform our wrapped control to assign their resourceData
            if (AssigningResourceData != null)
            {
                var arde = new AssignResourceDataEventArgs(resourceManager, resourcePraefix);
                AssigningResourceData(this, arde);
            }

            //replace the combobox items
            for (int i = 0; i <= Items.Count - 1; i++)
            {
                var itm = Items[i] as string;
                if (itm != null)
                {
                    var resName = resourcePraefix + "_" + itm + "Text";
                    if (resourceManager.Contains(resName))
                    {
                        Items[i] = resourceManager.GetString(resName);
                    }
                }
            }

            //set the resource for the hinttext
            var resHint = resourcePraefix + "_HintText";

            if (resourceManager.Contains(resHint))
            {
                HintText = resourceManager.GetString(resHint);
            }


        }


        /// <summary>
        /// Writes only keys the manager lacks and leaves existing ones alone. These keys put Name
        /// after the prefix: prefix "Main", Name "cbColor" and item "Red" give
        /// "MaincbColor_RedText" with the item text as its value. The hint entry gets the control's
        /// Name as its value.
        /// </summary>
        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (String.IsNullOrEmpty(resourcePraefix))
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");

            if (UpdatingResourceData != null)
            {
                var urde = new UpdateResourceDataEventArgs(resourceManager, writer, resourcePraefix);
                UpdatingResourceData(this, urde);
            }

            foreach (var itm in Items)
            {
                var itmStr = itm as string;
                if (itmStr != null)
                {
                    var resName = resourcePraefix + Name + "_" + itmStr + "Text";
                    if (!resourceManager.Contains(resName))
                    {
                        writer.AddResource(resName, itmStr);
                    }
                }
            }

            var resHint = resourcePraefix + Name + "_HintText";
            if (!resourceManager.Contains(resHint))
            {
                writer.AddResource(resHint, Name);
            }


        }

        #endregion

        #region Dispose

        /// <summary>
        /// The cached view is dropped, and the tooltip controller is disposed only when it is not
        /// the shared default, which other controls go on using.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            _currentView = null;
            if (ToolTipController != null && ToolTipController != DevExpress.Utils.ToolTipController.DefaultController)
            {
                ToolTipController.Dispose();
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
