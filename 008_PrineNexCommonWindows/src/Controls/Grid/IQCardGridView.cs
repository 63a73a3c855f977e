/*
 * Shows data as cards in a DevExpress layout view instead of grid rows. The card view is created
 * and configured on first access to LayoutGridView, and the constructor makes it the MainView, so
 * base-class code reaches it through BaseView; GridView throws outside the designer.
 * DataBind(DataTable) builds one column and one card field per table column and places the fields
 * by data type. DataBind<T> instead builds columns from business-object properties that the
 * default layout supplies fields for, then applies optional formatting. Both end in
 * AssignDataSource, which rebinds, restores selection and focus by row handle, and selects the
 * first card when nothing is selected. Selection, hit testing, cursor changes and click events all
 * act on that same card view.
 */
namespace PrineNex.Common.Windows.Controls.Grid
{
    using DevExpress.Data;
    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Filtering;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Menu;
    using DevExpress.XtraGrid.Registrator;
    using DevExpress.XtraGrid.Utils;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Layout;
    using DevExpress.XtraGrid.Views.Layout.Events;
    using DevExpress.XtraGrid.Views.Layout.ViewInfo;
    using DevExpress.XtraLayout;
    using DevExpress.XtraLayout.Utils;
    using PrineNex.Common.Data.BusinessObjects;
    using PrineNex.Common.Data.BusinessObjects.MetaData;
    using PrineNex.Common.Resources;
    using PrineNex.Common.Threading;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    public class IQCardGridView : IQDataGridView, IIQControl
    {
        #region Events

        /// <summary>
        /// Shared by CardClick and CardDoubleClick. The args carry hit info computed from the
        /// cursor position at the moment the event is raised.
        /// </summary>
        public delegate void CardDoubleClickHandler(object sender, CardDoubleClickedEventArgs args);

        public event CardDoubleClickHandler CardDoubleClick;

        /// <summary>
        /// Raised from OnClick for any click on the control, not only clicks on a card. Subscribers
        /// check HitInfo to see what was under the mouse.
        /// </summary>
        public event CardDoubleClickHandler CardClick;
        #endregion

        #region Variables

        /// <summary>
        /// Backing field for the card view. The LayoutGridView getter creates and configures it
        /// once, the first time it is read.
        /// </summary>
        private IQCardView _layoutGridView;
        /// <summary>
        /// Pairs of column name and cursor, taken from the formatting in AssignFormat. OnMouseMove
        /// matches the hovered column's Name against Item1. While this is null, OnMouseMove leaves
        /// the cursor alone.
        /// </summary>
        public List<Tuple<string, Cursor>> _cursorColumns;

        #endregion

        #region Properties

        /// <summary>
        /// Inherited logic that works through BaseView therefore always acts on the card view.
        /// </summary>
        protected override BaseView BaseView
        {
            get { return LayoutGridView; }
        }

        /// <summary>
        /// Any run-time access throws, so inherited code that reads GridView cannot be used with
        /// this control outside the designer.
        /// </summary>
        public override GridView GridView
        {
            get
            {
                if (DesignMode)
                {
                    return base.GridView;
                }
                throw new ArgumentException("Use only BaseView or LayoutGridView for cardview");
            }
        }

        /// <summary>
        /// The card view has no group panel. The setter ignores the value, so this always reads
        /// false.
        /// </summary>
        public override bool ShowGroupPanel
        {
            get { return false; }
            set { }
        }

        public IQCardView LayoutGridView
        {
            // The constructor reads this property, so the view and its settings exist before any
            // other member touches it. The layout-store options are switched off so that saved
            // layouts carry no appearance, data settings or column layout.
            get
            {
                if (_layoutGridView == null)
                {
                    _layoutGridView = new IQCardView(this);
                    _layoutGridView.CardHorzInterval = 15;
                    _layoutGridView.CardMinSize = new Size(250, 50);
                    _layoutGridView.CardVertInterval = 20;

                    _layoutGridView.OptionsFind.AlwaysVisible = false;
                    _layoutGridView.OptionsMultiRecordMode.MultiColumnScrollBarOrientation = ScrollBarOrientation.Vertical;
                    _layoutGridView.OptionsMultiRecordMode.MultiRowScrollBarOrientation = ScrollBarOrientation.Vertical;
                    _layoutGridView.OptionsView.ContentAlignment = ContentAlignment.TopLeft;
                    _layoutGridView.OptionsView.ShowCardCaption = true;
                    _layoutGridView.OptionsView.ShowHeaderPanel = false;
                    _layoutGridView.OptionsView.ShowCardExpandButton = false;
                    _layoutGridView.OptionsView.ViewMode = LayoutViewMode.MultiRow;
                    _layoutGridView.OptionsView.ShowCardFieldBorders = false;
                    _layoutGridView.OptionsSelection.MultiSelect = true;
                    _layoutGridView.OptionsLayout.StoreAllOptions = false;
                    _layoutGridView.OptionsLayout.StoreAppearance = false;
                    _layoutGridView.OptionsLayout.StoreDataSettings = false;
                    _layoutGridView.OptionsLayout.StoreVisualOptions = false;
                    _layoutGridView.OptionsLayout.Columns.StoreAllOptions = false;
                    _layoutGridView.OptionsLayout.Columns.StoreAppearance = false;
                    _layoutGridView.OptionsLayout.Columns.StoreLayout = false;
                    _layoutGridView.OptionsBehavior.AutoPopulateColumns = false;
                    _layoutGridView.OptionsFilter.AllowFilterIncrementalSearch = false;

                    // These handlers are attached inside the null check, so they are subscribed
                    // only once per control.
                    _layoutGridView.SelectionChanged += new SelectionChangedEventHandler(GridView_SelectionChanged);
                    _layoutGridView.ShownEditor += ShowRibbonEdit;
                    _layoutGridView.HiddenEditor += CloseRibbonEdit;
                    _layoutGridView.OptionsFind.AllowFindPanel = false;
                }
                return _layoutGridView;
            }
        }

        #endregion

        #region Constructor

        public IQCardGridView()
            : base(false)
        {
            // LayoutGridView is read here, which creates the card view before it is set as
            // MainView.
            MainView = LayoutGridView;
            // A dedicated tooltip controller is created so that
            // ToolTipController_GetActiveObjectInfo can replace the tooltip text with the caption
            // of the hovered card.
            ToolTipController = new ToolTipController();
            ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;
            LayoutGridView.FilterEditorCreated += LayoutGridView_FilterEditorCreated;
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Keeps only the first filter column for each caption, so the filter editor lists every
        /// caption once. The index moves forward only when a column is kept, because RemoveAt
        /// shifts the next column into the same slot. Example: captions A, B, A, C. At i=0 A is
        /// kept, at i=1 B is kept, and at i=2 the second A is removed. C then sits at index 2 and
        /// is kept, leaving A, B, C.
        /// </summary>
        private void LayoutGridView_FilterEditorCreated(object sender, FilterControlEventArgs e)
        {
            List<FilterColumn> columns = new List<FilterColumn>();

            for (int i = 0; i < e.FilterControl.FilterColumns.Count; )
            {
                if (!(columns.Any(p => p.ColumnCaption == e.FilterControl.FilterColumns[i].ColumnCaption)))
                {
                    columns.Add(e.FilterControl.FilterColumns[i]);
                    ++i;
                    continue;
                }

                e.FilterControl.FilterColumns.RemoveAt(i);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// A null table only clears DataSource; the existing columns and card stay as they are. Any
        /// other table replaces every column and the template card, all inside one
        /// BeginUpdate/EndUpdate pair.
        /// </summary>
        public override void DataBind(DataTable dataTable)
        {
            IQAppDomain.Invoke(() =>
            {
                if (dataTable == null)
                {
                    DataSource = null;
                    return;
                }

                LayoutGridView.BeginUpdate();
                try
                {
                    LayoutGridView.Columns.Clear();

                    // left and top give the position of the next field on the template card.
                    // switchToVertical records whether any string column was seen.
                    int left = 0;
                    int top = 0;
                    bool switchToVertical = false;

                    LayoutViewCard layoutViewCard = new LayoutViewCard();
                    layoutViewCard.ExpandButtonLocation = GroupElementLocation.AfterText;
                    layoutViewCard.OptionsItemText.TextToControlDistance = 5;

                    foreach (DataColumn dataColumn in dataTable.Columns)
                    {
                        LayoutViewColumn column = LayoutGridView.Columns.AddField(dataColumn.ColumnName);
                        column.FieldName = dataColumn.ColumnName;
                        column.Caption = dataColumn.Caption;
                        column.Name = "col" + dataColumn.ColumnName;
                        column.SortMode = ColumnSortMode.DisplayText;
                        column.FilterMode = ColumnFilterMode.DisplayText;

                        // Columns that carry an "IsKey" extended property still get a bound,
                        // hidden column, but they get no field on the card.
                        if (dataColumn.ExtendedProperties.ContainsKey("IsKey"))
                        {
                            column.Visible = false;
                        }
                        else
                        {
                            LayoutViewField layoutViewField = new LayoutViewField();

                            layoutViewField.AllowHotTrack = false;
                            layoutViewField.EditorPreferredWidth = 40;
                            // The location is taken before the type checks below, so those checks
                            // only move the next field. Example: int, int, string, bool. The first
                            // int goes to (0,0) and the second to (120,0). The string goes to
                            // (240,0) and is 500 wide. The bool then starts a new line at (0,23).
                            layoutViewField.Location = new Point(left, top);
                            layoutViewField.Name = "layout_" + dataColumn.ColumnName;
                            layoutViewField.Size = new Size(120, 23);
                            layoutViewField.FieldName = dataColumn.ColumnName;
                            layoutViewField.Visibility = LayoutVisibility.Always;

                            column.ColumnEdit = GetEditor(dataColumn.DataType);

                            // A string field is widened to 500, gets a top-aligned caption and is
                            // excluded from filtering. It also starts a new line for the following
                            // field and makes SetCardLayout stretch the cards.
                            if (dataColumn.DataType == typeof(string))
                            {
                                column.OptionsFilter.AllowFilter = false;
                                layoutViewField.AppearanceItemCaption.TextOptions.VAlignment = VertAlignment.Top;
                                layoutViewField.AppearanceItemCaption.Options.UseTextOptions = true;
                                layoutViewField.Size = new Size(500, 23);
                                switchToVertical = true;
                                top = top + 23;
                                left = 0;
                            }
                            else if (dataColumn.DataType == typeof(bool) || dataColumn.DataType == typeof(DateTime)
                                || dataColumn.DataType == typeof(double) || dataColumn.DataType == typeof(int))
                            {
                                // These types step the next field 120 to the right, the width of
                                // one field. Types not listed here leave left and top unchanged,
                                // so the next field receives the same location.
                                left = left + 120;
                            }

                            column.LayoutViewField = layoutViewField;

                            layoutViewCard.Items.AddRange(new BaseLayoutItem[] { layoutViewField });
                        }
                    }

                    // Replaces the 250 by 50 minimum set when the view was created.
                    LayoutGridView.CardMinSize = new Size(350, 20);
                    LayoutGridView.TemplateCard = layoutViewCard;

                    // If any string column is present, the cards stretch to the view width.
                    // Otherwise up to three cards share a row.
                    SetCardLayout(switchToVertical);

                    AssignDataSource(dataTable);
                    HintMode = dataTable.Rows == null;
                }
                finally
                {
                    LayoutGridView.EndUpdate();
                }
            });
        }

        private void LayoutGridView_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
        }

        public void DataBind<T>(BusinessObjectList<T> businessObjectList, IQCardGridViewDefaultLayout defaultLayout) where T : BusinessObject
        {
            DataBind<T>(businessObjectList, defaultLayout, null);
        }

        /// <summary>
        /// The currency symbol and culture are stored before the columns are built. Columns,
        /// LoadLayout and formatting are applied in that order inside one update. The data source
        /// is assigned after EndUpdate, so binding runs against the finished card. The card caption
        /// is shown only when the default layout names a caption field.
        /// </summary>
        public void DataBind<T>(BusinessObjectList<T> businessObjectList, IQCardGridViewDefaultLayout defaultLayout, IQCardGridViewFormat formatting) where T : BusinessObject
        {
            IQAppDomain.Invoke(() =>
            {
                _currencySymbol = IQResourceManager.CurrencySymbol;
                _resourceCulture = IQResourceManager.CurrentCulture.Name;

                try
                {
                    LayoutGridView.BeginUpdate();
                    LayoutGridView.CardCaptionField = defaultLayout.CardCaption;
                    LayoutGridView.CardImageField = defaultLayout.CardImage;
                    LayoutGridView.OptionsView.ShowCardCaption = !string.IsNullOrEmpty(defaultLayout.CardCaption);

                    AssignColumns<T>(defaultLayout);

                    LoadLayout();

                    AssignFormat(defaultLayout, formatting);
                }
                finally
                {
                    LayoutGridView.EndUpdate();
                }

                AssignDataSource(businessObjectList);
            });
        }

        /// <summary>
        /// A null formatting changes nothing, and _cursorColumns keeps its previous value.
        /// </summary>
        private void AssignFormat(IQCardGridViewDefaultLayout defaultLayout, IQCardGridViewFormat formatting)
        {
            if (formatting != null)
            {
                _cursorColumns = formatting.CursorColumns;

                foreach (LayoutViewColumn column in LayoutGridView.Columns)
                {
                    formatting.Apply(column);

                    Font customFont = formatting.GetColumnFont(column.FieldName);

                    if (customFont != null)
                    {
                        // The handler compares e.Column.Name with the column's FieldName.
                        // AssignColumns sets Name and FieldName to the same prompt name, so the
                        // two match for the columns it creates.
                        LayoutGridView.CustomFieldValueStyle += delegate(object sender, LayoutViewFieldValueStyleEventArgs e)
                        {
                            if (e.Column.Name == column.FieldName)
                            {
                                e.Appearance.Font = customFont;
                            }
                        };
                    }
                }

                if (!string.IsNullOrEmpty(defaultLayout.CardCaption))
                {
                    // The caption font is looked up under the caption field's name, the same way
                    // column fonts are looked up by field name.
                    Font customFont = formatting.GetColumnFont(defaultLayout.CardCaption);
                    if (customFont != null)
                    {
                        LayoutGridView.Appearance.CardCaption.Font = customFont;
                    }
                }

                // Each condition names its target column in Tag. A condition whose Tag matches no
                // column is not added to the view.
                foreach (StyleFormatCondition formatCondition in formatting.FormatConditions)
                {
                    LayoutViewColumn column = LayoutGridView.Columns[formatCondition.Tag as string];

                    if (column != null)
                    {
                        formatCondition.Column = column;
                        LayoutGridView.FormatConditions.Add(formatCondition);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one read-only column for each property of T that has a PromptNameAttribute, but
        /// only when the default layout returns a LayoutViewField for that prompt name. Properties
        /// without the attribute or without a field get no column. Sorting, moving, focusing and
        /// hiding are disabled, and the caption is not shown on the card, so the field shows only
        /// its value.
        /// </summary>
        private void AssignColumns<T>(IQCardGridViewDefaultLayout defaultLayout) where T : BusinessObject
        {
            foreach (PropertyInfo pi in new BusinessObjectMetaData(typeof(T)).PropertyInfos)
            {
                PromptNameAttribute att = Attribute.GetCustomAttribute(pi, typeof(PromptNameAttribute)) as PromptNameAttribute;

                if (att != null)
                {
                    string name = att.Name;

                    LayoutViewField layoutViewField = defaultLayout.GetLayout(name) as LayoutViewField;

                    if (layoutViewField != null)
                    {
                        LayoutViewColumn layoutViewColumn = LayoutGridView.Columns.AddField(name);
                        layoutViewColumn.FieldName = name;
                        layoutViewColumn.Name = name;
                        layoutViewColumn.OptionsField.SortFilterButtonShowMode = SortFilterButtonShowMode.Both;
                        layoutViewColumn.OptionsColumn.AllowFocus = false;
                        layoutViewColumn.OptionsColumn.AllowMove = false;
                        layoutViewColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
                        layoutViewColumn.OptionsColumn.FixedWidth = true;
                        layoutViewColumn.OptionsColumn.ShowCaption = false;
                        layoutViewColumn.OptionsFilter.AllowAutoFilter = false;
                        layoutViewColumn.OptionsFilter.AllowFilter = true;
                        layoutViewColumn.OptionsColumn.AllowShowHide = false;
                        layoutViewColumn.OptionsColumn.AllowEdit = false;

                        layoutViewColumn.LayoutViewField = layoutViewField;
                        layoutViewField.AllowHotTrack = false;
                        layoutViewField.FieldName = name;
                        layoutViewField.Name = name;
                        // The editor width follows the width that the default layout gave the
                        // field.
                        layoutViewField.EditorPreferredWidth = layoutViewField.Size.Width;

                        layoutViewField.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
                        layoutViewField.OptionsToolTip.EnableIconToolTip = false;
                        layoutViewField.OptionsToolTip.ToolTip = "test";

                        // Example: if FQN is "Ns.Card" and the prompt name is "Price", the caption
                        // is read from the resource key "Ns.Card_Price_Caption".
                        string key = FQN + "_" + name + "_Caption";
                        string caption = ResourceManager.GetString(key);
                        layoutViewColumn.Caption = caption;

                        // Image properties get a centred picture editor that squeezes the image to
                        // fit, and they cannot be filtered. Every other property gets a
                        // word-wrapping memo editor, so long text wraps inside the field.
                        if (pi.PropertyType == typeof(Image))
                        {
                            RepositoryItemPictureEdit pictureEdit = new RepositoryItemPictureEdit();
                            pictureEdit.PictureInterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            pictureEdit.SizeMode = PictureSizeMode.Squeeze;
                            pictureEdit.PictureAlignment = ContentAlignment.MiddleCenter;
                            layoutViewColumn.ColumnEdit = pictureEdit;
                            layoutViewColumn.OptionsFilter.AllowFilter = false;
                        }
                        else
                        {
                            RepositoryItemMemoEdit repositoryItemMemoEdit = new RepositoryItemMemoEdit();
                            repositoryItemMemoEdit.WordWrap = true;
                            layoutViewColumn.ColumnEdit = repositoryItemMemoEdit;
                        }
                    }
                }
            }

            // The template card is made from every item the default layout returns. If it returns
            // none, the current template card is kept.
            IEnumerable<LayoutControlItem> layoutControlItems = defaultLayout.GetAllLayouts();

            if (layoutControlItems.Count() > 0)
            {
                LayoutViewCard layoutViewCard = new LayoutViewCard();
                layoutViewCard.ExpandButtonLocation = GroupElementLocation.AfterText;
                layoutViewCard.GroupBordersVisible = false;

                layoutViewCard.Items.AddRange(layoutControlItems.ToList().ToArray());
                layoutViewCard.OptionsItemText.TextToControlDistance = 5;
                layoutViewCard.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 2);

                LayoutGridView.TemplateCard = layoutViewCard;
            }
        }

        /// <summary>
        /// Rebinding to the same object only refreshes it in place. A different object goes through
        /// RefreshDataSource(object), which swaps the source and restores selection. Afterwards, if
        /// rows exist but none is selected, the first card is selected, focused and expanded.
        /// </summary>
        protected override void AssignDataSource(object dataSource)
        {
            NothingFoundMode = false;
            HintMode = dataSource == null;

            if (DataSource == dataSource)
            {
                RefreshDataSource();
            }
            else
            {
                RefreshDataSource(dataSource);
            }

            if (LayoutGridView.SelectedRowsCount == 0 && LayoutGridView.DataRowCount > 0)
            {
                LayoutGridView.SelectRow(0);
                LayoutGridView.FocusedRowHandle = 0;
                LayoutGridView.ExpandCard(0);
            }
        }

        /// <summary>
        /// Selected and focused row handles are saved first, because setting DataSource resets
        /// them. Setting null before the new source makes the control rebind even when the source
        /// changes in place. Handles are positions, so the same positions are selected again, not
        /// the same objects. Example: if handles 2 and 5 were selected, rows 2 and 5 of the new
        /// source are selected.
        /// </summary>
        protected override void RefreshDataSource(object dataSource)
        {
            int[] selectedRows = LayoutGridView.GetSelectedRows();
            int focusedRowHandle = LayoutGridView.FocusedRowHandle;

            DataSource = null;
            DataSource = dataSource;

            LayoutGridView.ClearSelection();
            foreach (int rowHandle in selectedRows)
            {
                LayoutGridView.SelectRow(rowHandle);
            }
            LayoutGridView.FocusedRowHandle = focusedRowHandle;
        }

        protected override void RefreshRow()
        {
            // Refreshes the data of the whole view rather than a single card.
            LayoutGridView.RefreshData();
        }

        #endregion

        #region Event Methods

        private void LayoutGridView_HiddenEditor(object sender, EventArgs e)
        {
            LayoutGridView.RefreshData();
        }

        /// <summary>
        /// Expands every card by row handle, and does so only when the view reports at least one
        /// grouping.
        /// </summary>
        public override void ExpandAllGroups()
        {
            if (LayoutGridView.GroupCount > 0)
            {
                for (int i = 0; i < LayoutGridView.DataRowCount; i++)
                {
                    LayoutGridView.ExpandCard(i);
                }
            }
        }

        public override void CollapseAllGroups()
        {
            if (LayoutGridView.GroupCount > 0)
            {
                for (int i = 0; i < LayoutGridView.DataRowCount; i++)
                {
                    LayoutGridView.CollapseCard(i);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Replaces the tooltip text with the caption of the card under the mouse. If that card has
        /// no caption, the text set elsewhere stays.
        /// </summary>
        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.Info != null)
            {
                LayoutViewHitInfo layoutViewHitInfo = LayoutGridView.CalcHitInfo(e.ControlMousePosition);
                string captionText = LayoutGridView.GetCardCaption(layoutViewHitInfo.RowHandle);

                if (!string.IsNullOrEmpty(captionText))
                {
                    e.Info.Text = captionText;
                }
            }
        }

        /// <summary>
        /// True gives horizontal card spacing of 10, MultiColumn mode, no card-column cap and a
        /// horizontal scroll bar. False gives no spacing, at most three cards per row, MultiRow
        /// mode and a vertical scroll bar. Both keep cards stretched to the view width.
        /// TemplateCard must already be set, since its Spacing is written.
        /// </summary>
        public void SetCardLayout(bool stretchToWidth)
        {
            if (stretchToWidth)
            {
                LayoutGridView.TemplateCard.Spacing = new DevExpress.XtraLayout.Utils.Padding(10, 10, 0, 0);
                LayoutGridView.OptionsMultiRecordMode.StretchCardToViewWidth = true;
                LayoutGridView.OptionsMultiRecordMode.MaxCardColumns = 0;
                LayoutGridView.OptionsMultiRecordMode.MultiRowScrollBarOrientation = ScrollBarOrientation.Horizontal;
                LayoutGridView.OptionsView.ViewMode = LayoutViewMode.MultiColumn;
            }
            else
            {
                LayoutGridView.TemplateCard.Spacing = new DevExpress.XtraLayout.Utils.Padding(0);
                LayoutGridView.OptionsMultiRecordMode.StretchCardToViewWidth = true;
                LayoutGridView.OptionsMultiRecordMode.MaxCardColumns = 3;
                LayoutGridView.OptionsMultiRecordMode.MultiRowScrollBarOrientation = ScrollBarOrientation.Vertical;
                LayoutGridView.OptionsView.ViewMode = LayoutViewMode.MultiRow;
            }
        }

        #endregion

        #region Public Methods

        // No layout

        public override bool LoadLayout(byte[] layoutStream)
        {
            // Reports that no layout was loaded for any stream, null included. Together with the
            // empty SaveLayout, the card arrangement is never restored or stored.
            return false;
        }

        public override void SaveLayout()
        {

        }


        #endregion

        #region _______ Event Handling ____________

        protected override void OnClick(EventArgs ev)
        {
            // Base click handling runs first, then CardClick is raised.
            base.OnClick(ev);
            OnCardClick();
        }

        protected void OnCardClick()
        {
            // Position comes from the screen cursor, converted to client coordinates, not from
            // event arguments. The double-click args type is reused for single clicks.
            if(CardClick!=null)
            {
                var args = new CardDoubleClickedEventArgs();
                Point clientMousePosition = this.PointToClient(Cursor.Position);
                args.HitInfo = LayoutGridView.CalcHitInfo(clientMousePosition);
                CardClick(this, args);
            }        
        }

        protected override void OnRowDoubleClick()
        {
            // Hit info is calculated the same way as in OnCardClick, from the current cursor
            // position.
            if (CardDoubleClick != null)
            {
                var args = new CardDoubleClickedEventArgs();
                Point clientMousePosition = this.PointToClient(Cursor.Position);
                args.HitInfo = LayoutGridView.CalcHitInfo(clientMousePosition);
                CardDoubleClick(this, args);
            }        
        }
        #endregion

        #region MouseMove 

        protected override void OnMouseMove(MouseEventArgs ev)
        {
            base.OnMouseMove(ev);

            // The cursor is reset to the default on every move, then set to the cursor of the
            // first entry whose name equals the hovered column's Name. Leaving a listed column
            // therefore restores the default cursor.
            if (_cursorColumns != null)
            {
                Cursor = Cursors.Default;

                LayoutViewHitInfo hitInfo = LayoutGridView.CalcHitInfo(ev.Location);
                if (hitInfo.Column != null)
                {
                    Tuple<string, Cursor> cursorColumn = _cursorColumns.Where(c => c.Item1 == hitInfo.Column.Name).FirstOrDefault();
                    if (cursorColumn != null)
                    {
                        Cursor = cursorColumn.Item2;
                    }
                }
            }
        }

        #endregion

        #region IIQControl Members

        public override BusinessObjectList<T> GetSelectedBusinessObjects<T>()
        {
            BusinessObjectList<T> businessObjectList = new BusinessObjectList<T>();

            // With multi-select, every selected row cast to T is collected, and Contains keeps any
            // object from being added twice. Without multi-select, only the focused row is
            // returned, and only if it is a T.
            if (LayoutGridView.OptionsSelection.MultiSelect)
            {
                foreach (int item in LayoutGridView.GetSelectedRows())
                {
                    T businessObject = LayoutGridView.GetRow(item) as T;
                    if (!businessObjectList.Contains(businessObject))
                    {
                        businessObjectList.Add(businessObject);
                    }
                }
            }
            else
            {
                T businessObject = LayoutGridView.GetRow(LayoutGridView.FocusedRowHandle) as T;
                if (businessObject != null)
                {
                    businessObjectList.Add(businessObject);
                }
            }

            return businessObjectList;
        }

        /// <summary>
        /// Null clears the selection. Otherwise the object is selected through its primary key.
        /// </summary>
        public override void SetSelectedBusinessObject(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                LayoutGridView.ClearSelection();
            }
            else
            {
                SetSelectedBusinessObject(businessObject.PrimaryKeyValue);
            }
        }

        /// <summary>
        /// Clears the selection, then selects every item that is a BusinessObject and whose key is
        /// found. Only the first list item can take focus, and only if it is found. If it is
        /// missing, focus does not move to a later item.
        /// </summary>
        public override void SetSelectedBusinessObjects(IList businessObjects)
        {
            LayoutGridView.ClearSelection();

            for (int i = 0; i < businessObjects.Count; i++)
            {
                BusinessObject businessObject = businessObjects[ i] as BusinessObject;

                if (businessObject != null)
                {
                    int? rowHandle = FindRowHandle(businessObject.PrimaryKeyValue);

                    if (rowHandle != null)
                    {
                        LayoutGridView.SelectRow(rowHandle.Value);

                        if (i == 0)
                        {
                            LayoutGridView.FocusedRowHandle = rowHandle.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty key returns at once and leaves the current selection unchanged. A key with no
        /// matching row leaves nothing selected.
        /// </summary>
        public override void SetSelectedBusinessObject(Guid primaryKey)
        {
            if (primaryKey == Guid.Empty)
            {
                return;
            }

            LayoutGridView.ClearSelection();

            int? rowHandle = FindRowHandle(primaryKey);

            if (rowHandle != null)
            {
                LayoutGridView.SelectRow(rowHandle.Value);

                LayoutGridView.FocusedRowHandle = rowHandle.Value;
            }
            else
            {
                LayoutGridView.ClearSelection();
            }
        }

        /// <summary>
        /// A null or empty name opens the editor without a preselected column.
        /// </summary>
        public override void ShowFilterEditor(string defaultColumnName)
        {
            if (!string.IsNullOrEmpty(defaultColumnName))
            {
                GridColumn column = LayoutGridView.Columns[defaultColumnName];
                LayoutGridView.ShowFilterEditor(column);
            }
            else
            {
                LayoutGridView.ShowFilterEditor(null);
            }
        }

        /// <summary>
        /// Cards have no group rows, so the group hooks report none and no child rows.
        /// </summary>
        protected override bool IsGroupRow(int rowHandle)
        {
            return false;
        }

        protected override int GetChildRowCount(int rowHandle)
        {
            return 0;
        }

        protected override int GetChildRowHandle(int rowHandle, int index)
        {
            return 0;
        }

        /// <summary>
        /// Replaces any selection with the single row and focuses it.
        /// </summary>
        public override void SelectRow(int rowHandle)
        {
            LayoutGridView.ClearSelection();
            LayoutGridView.SelectRow(rowHandle);
            LayoutGridView.FocusedRowHandle = rowHandle;
        }

        public override T GetBusinessObjectAt<T>(Point point)
        {
            // An object is returned only when the point lies on a card with a non-negative handle.
            // Otherwise the result is null.
            LayoutViewHitInfo info = LayoutGridView.CalcHitInfo(point);
            if (info.InCard && info.RowHandle >= 0)
            {
                return LayoutGridView.GetRow(info.RowHandle) as T;
            }
            return null;
        }

        protected override bool AllowRowDrag(Point dragLocation)
        {
            // A drag may start only when no other drag is in progress and the point lies on a
            // card.
            LayoutViewHitInfo info = LayoutGridView.CalcHitInfo(dragLocation);
            return (DragController.DragObject == null && info.InCard);
        }

        #endregion

        #region IIQControl Members

        protected override GridColumnCollection GetColumns()
        {
            return LayoutGridView.Columns;
        }

        #endregion

        #region IIQControl Members

        protected override global::DevExpress.XtraGrid.Views.Base.BaseView CreateDefaultView()
        {
            // Creates the view by the name of IQCardView. RegisterAvailableViewsCore adds the
            // registrator that lets this name resolve.
            return this.CreateView(typeof (IQCardView).Name);
        }

        protected override void RegisterAvailableViewsCore(InfoCollection collection)
        {
            base.RegisterAvailableViewsCore(collection);
            collection.Add(new IQLayoutViewInfoRegistrator());
        }

        #endregion

        public override int[] GetSelectedRows()
        {
            return LayoutGridView.GetSelectedRows();
        }

        public override void ClearGridColumns()
        {
            LayoutGridView.Columns.Clear();
        }

        /// <summary>
        /// Focuses the first string-typed column in the given row. With no string column, focus is
        /// left unchanged.
        /// </summary>
        public override void FocusTextCell(int row)
        {
            var column = LayoutGridView.Columns.FirstOrDefault(c => c.ColumnType == typeof(string));
            
            if (column != null)
            {
                LayoutGridView.FocusedRowHandle = row;
                LayoutGridView.FocusedColumn = column;
                LayoutGridView.Focus();
            }
        }


        /// <summary>
        /// Makes the view read-only and disables the control. Unlock reverses both.
        /// </summary>
        public override void Lock()
        {
            LayoutGridView.OptionsBehavior.ReadOnly = true;
            this.Enabled = false;
        }

        public override void Unlock()
        {
            LayoutGridView.OptionsBehavior.ReadOnly = false;
            this.Enabled = true;
        }
    }
}
