/*
 * Turns a grid control into a data grid that shows either a DataTable or a typed business-object
 * list. It builds columns from property metadata and resource strings, and stores each grid's
 * layout in the current user's registry under its FQN. The GridView property is the hub: its
 * getter creates and configures the view once and wires the grouping, summary, editor, ribbon and
 * selection handlers, and Dispose unhooks them. Binding runs through AssignDataSource and
 * RefreshDataSource, which record and then restore selection, focus, expanded groups and scroll
 * position using GetViewState and SetViewState. The view's selection handler is detached during
 * bulk changes, and the control then raises its own SelectionChanged event once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Scrolling;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.UI;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Controls.Grid;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Properties;
using PrineNex.Common.Windows.Views;
using Microsoft.Win32;

namespace PrineNex.Common.Windows.Controls.Grid
{
    public partial class IQDataGridView : GridControl, IIQControl
    {
        /// <summary>
        /// Backing flag for NothingFoundMode. While it is true, the note label is a child of this
        /// control and covers the grid area.
        /// </summary>
        private bool _nothingFoundMode;
        private bool _hintMode;
        /// <summary>
        /// Built on the first read of HintLabel, and only when HintText is non-empty at that
        /// moment. Its text is copied once from HintText.
        /// </summary>
        private IQLabel _hintLabel;
        /// <summary>
        /// Cached by CurrentView from the hosting form the first time one is found. Dispose sets it
        /// back to null.
        /// </summary>
        private IQView _currentView;
        private bool _enableFieldChooserContextMenu;
        /// <summary>
        /// Name of the registry value that holds this grid's layout, and the prefix of its caption
        /// and header-image resource keys. GetFQN fills it lazily unless SetFQN supplied a value.
        /// </summary>
        private string _fqn;
        /// <summary>
        /// Created by the GridView getter on first access and set to null in Dispose.
        /// ShowFieldChooser tests this field directly, so it does nothing before the view exists.
        /// </summary>
        private GridView _gridView;
        /// <summary>
        /// Created on first read of LayoutStoreOptions. The same instance is passed to both the
        /// save call and the restore call, so both use the same settings.
        /// </summary>
        private OptionsLayoutGrid _layoutStoreOptions;
        /// <summary>
        /// Created hidden on the first read of FormattingSidePanel. FormattingSidePanelVisible
        /// reports false until that happens.
        /// </summary>
        private IQGridConditionalFormattingControl _formattingSidePanel;
        private IQResourceManager _resourceManager;
        private IQEmbeddedResourceManager _imageResourceManager;
        /// <summary>
        /// Taken from IQDataGridViewFormat.CategoryColumn. Item1 is the property name to split, and
        /// Item2 is the separator string that GetCategoryDataSource splits on.
        /// </summary>
        private Tuple<string, string> _categoryColumn;
        /// <summary>
        /// Holds the unsplit data source while the grid is grouped by the category column. A
        /// non-null value means the split list is the one currently bound. RefreshDataSource clears
        /// it.
        /// </summary>
        private object _originalDatasource;
        /// <summary>
        /// Running total shared by every CustomSummaryCalculate call. It is reset at Start, and its
        /// runtime type (TimeSpan, double or decimal) is fixed by the first value added after the
        /// reset.
        /// </summary>
        private object _totalSummary;
        /// <summary>
        /// Number of rows visited in the Calculate step while a primary column exists. It is the
        /// divisor when the summary is shown as a percentage average.
        /// </summary>
        private int _totalSummaryRows;
        private IQLabel _gridNoteLabel;
        /// <summary>
        /// Culture name in effect when the columns were last built. If it no longer matches,
        /// AssignGridColumns rebuilds all columns.
        /// </summary>
        protected string _resourceCulture;
        /// <summary>
        /// Currency symbol in effect when the columns were last built. If the current symbol
        /// differs, AssignGridColumns rebuilds the columns.
        /// </summary>
        protected string _currencySymbol;
        private bool _autoSize;
        /// <summary>
        /// Ribbon page that was selected before ShowRibbonEdit switched to the format tab.
        /// CloseRibbonEdit selects it again.
        /// </summary>
        private RibbonPage _previousSelectedRibbonTabPage;
        private RichEditBarController _ribbonBarController;
        private IQDataGridViewLayoutStoreOptions _dataGridViewLayoutStoreOptions;
        /// <summary>
        /// Set to true between a ribbon edit item's ShowingEditor and ShownEditor. While true, the
        /// grid's own editor shown and hidden events leave the ribbon alone.
        /// </summary>
        private bool _skipRibbonEvents;

        [DefaultValue( false )]
        public bool IsLocked { get; set; }
        [DefaultValue( false )]
        public bool UseCustomDragCursor { get; set; }
        [Description( "ShowGroupColumnSummary" )]
        [DefaultValue( true )]
        public bool ShowGroupColumnSummary { get; set; }
        [Description( "AllowDrag" )]
        [DefaultValue( false )]
        public bool AllowDrag { get; set; }

        /// <summary>
        /// Setting this to true makes GridView_RowCountChanged resize the control's height whenever
        /// the row count changes. In design mode the flag is only stored.
        /// </summary>
        [Description( "AutoSizeMaxHeight" )]
        [DefaultValue( false )]
        public override bool AutoSize
        {
            get
            {
                return _autoSize;
            }
            set
            {
                _autoSize = value;

                if ( !DesignMode )
                {
                    // The handler is detached first, so assigning true repeatedly subscribes it
                    // only once, and assigning false leaves it detached.
                    GridView.RowCountChanged -= GridView_RowCountChanged;

                    if ( value )
                    {
                        GridView.RowCountChanged += GridView_RowCountChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Stored here and passed to BaseView on every set, except in design mode.
        /// </summary>
        private BorderStyles _boarderStyle = BorderStyles.Default;
        [Description( "AutoSizeMaxHeight" )]
        [DefaultValue( typeof( BorderStyles ), "Default" )]
        public BorderStyles BorderStyle {
            get { return _boarderStyle; }
            set { _boarderStyle = value;
            if (!DesignMode)
            {
                BaseView.BorderStyle = value;
            }
            }
        }
        /// <summary>
        /// A negative value means no height limit. GridView_RowCountChanged then uses int.MaxValue
        /// instead, so any negative number has this effect, not only -1.
        /// </summary>
        private int _autoSizeMaxHeight = -1;
        [Description( "AutoSizeMaxHeight" )]
        [DefaultValue( -1 )]
        public int AutoSizeMaxHeight
        {
            get
            {
                return _autoSizeMaxHeight;
            }
            set
            {
                _autoSizeMaxHeight = value;
            }
        }
        /// <summary>
        /// Passes straight through to the base control. AssignDataSource and RefreshDataSource set
        /// it, and SetCategoryGrouping swaps it between the original list and the split list.
        /// </summary>
        [Browsable( true )]
        [Bindable( true )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [RefreshProperties( RefreshProperties.All )]
        [DefaultValue( ( string )null )]
        public override object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                base.DataSource = value;
            }
        }
        /// <summary>
        /// Read when HintLabel is first built. A later change does not update that label's text; it
        /// only decides whether HintLabel returns null.
        /// </summary>
        [Browsable( true )]
        [Description( "Gets or sets the hint text displayed in the edit box." )]
        [Category( "Appearance" )]
        [Bindable( true )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [RefreshProperties( RefreshProperties.All )]
        [DefaultValue( null )]
        public string HintText { get; set; }

        /// <summary>
        /// Turning the mode on resets the label text to the NOTHING_FOUND_TEXT resource and adds
        /// the label if it is missing. Turning it off removes the label only if it was ever
        /// created.
        /// </summary>
        [Browsable( false )]
        [Bindable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [RefreshProperties( RefreshProperties.All )]
        [DefaultValue( false )]
        public bool NothingFoundMode
        {
            get { return _nothingFoundMode; }
            set
            {
                _nothingFoundMode = value;

                if ( value )
                {
                    // The text is reset each time the mode is switched on. A custom note must
                    // therefore be set after this, which is the order ShowGridNoteLabel uses.
                    NothingFoundText.Text = ResourceManager.GetString( "NOTHING_FOUND_TEXT" );

                    if ( !Controls.Contains( NothingFoundText ) )
                    {
                        Controls.Add( NothingFoundText );
                    }
                }
                else
                {
                    if ( _gridNoteLabel != null && Controls.Contains( NothingFoundText ) )
                        Controls.Remove( NothingFoundText );
                }
            }
        }

        /// <summary>
        /// Without HintText there is no label. In that case the getter returns false and the setter
        /// ignores the value, so the flag cannot be left true with nothing to show.
        /// </summary>
        protected bool HintMode
        {
            get
            {
                if ( HintLabel == null )
                {
                    return false;
                }

                return _hintMode;
            }
            set
            {
                if ( HintLabel == null )
                {
                    return;
                }

                _hintMode = value;

                // The label is docked to fill the control, so while it is present it covers the
                // grid.
                if ( value )
                {
                    if ( !Controls.Contains( HintLabel ) )
                    {
                        Controls.Add( HintLabel );
                    }
                }
                else
                {
                    if ( _hintLabel != null && Controls.Contains( HintLabel ) )
                        Controls.Remove( HintLabel );
                }
            }
        }

        /// <summary>
        /// Returns null whenever HintText is empty, even if a label was built earlier. Callers
        /// treat null as meaning no hint is available.
        /// </summary>
        private IQLabel HintLabel
        {
            get
            {
                if ( string.IsNullOrEmpty( HintText ) )
                {
                    return null;
                }

                if ( _hintLabel == null )
                {
                    _hintLabel = new IQLabel();
                    _hintLabel.Text = HintText;
                    _hintLabel.BackColor = Color.Transparent;
                    _hintLabel.Dock = DockStyle.Fill;
                    _hintLabel.ForeColor = Color.Gray;
                    _hintLabel.TextAlign = ContentAlignment.MiddleCenter;
                    _hintLabel.Font = new Font( _hintLabel.Font, FontStyle.Italic );
                }

                return _hintLabel;
            }
        }
        /// <summary>
        /// The label itself is built once, but each read recomputes its top padding. Every read of
        /// the property, including the several reads inside NothingFoundMode, can therefore shift
        /// the text.
        /// </summary>
        private IQLabel NothingFoundText
        {
            get
            {
                if ( _gridNoteLabel == null )
                {
                    _gridNoteLabel = new IQLabel();
                    _gridNoteLabel.Text = ResourceManager.GetString( "NOTHING_FOUND_TEXT" );
                    _gridNoteLabel.BackColor = Color.Transparent;
                    _gridNoteLabel.Dock = DockStyle.Fill;
                    _gridNoteLabel.TextAlign = ContentAlignment.TopCenter;
                    _gridNoteLabel.ForeColor = Color.Gray;
                    _gridNoteLabel.Font = new Font( _gridNoteLabel.Font, FontStyle.Italic );
                }

                // Base gap of 28 pixels scaled by the height factor. With a factor of 1.5 the gap
                // is Math.Round(42) = 42. With a 30 pixel group panel, the block below makes it
                // 72.
                int margin = (int)Math.Round( 28f * PrineNex.Common.Controls.ControlHelper.ScaleFactorHeight );

                if ( ShowGroupPanel )
                {
                    try
                    {
                        // Recalculates the view info so the group panel rectangle is current. Any
                        // exception here is swallowed and only the base gap is kept.
                        GridViewInfo gridInfo = BaseView.GetViewInfo() as GridViewInfo;
                        gridInfo.Calc( null, gridInfo.Bounds );

                        Rectangle rec = gridInfo.ViewRects.GroupPanel;

                        margin += rec.Height;
                    }
                    catch
                    {
                    }
                }

                _gridNoteLabel.Padding = new Padding( 0, margin, 0, 0 );

                return _gridNoteLabel;
            }
        }
        public int DataRowCount
        {
            get
            {
                return GridView.DataRowCount;
            }
        }
        /// <summary>
        /// Returns true as soon as one selected row handle is a group row. It returns false when
        /// nothing is selected or when BaseView is not a GridView.
        /// </summary>
        public bool IsGroupRowSelected
        {
            get
            {
                bool selected = false;

                GridView view = BaseView as GridView;

                if ( view != null )
                {
                    int[] rowHandels = view.GetSelectedRows();

                    foreach ( int rowHandel in rowHandels )
                    {
                        selected |= view.IsGroupRow( rowHandel );

                        if ( selected )
                        {
                            break;
                        }
                    }
                }

                return selected;
            }
        }

        private Tuple<string, string> CategoryColumn
        {
            get
            {
                return _categoryColumn;
            }
        }
        
        /// <summary>
        /// Taken lazily from the shared string resources. It supplies column captions, menu texts,
        /// condition captions and the export filter.
        /// </summary>
        public IQResourceManager ResourceManager
        {
            get
            {
                if ( _resourceManager == null )
                {
                    _resourceManager = IQResourceManager.StringResources;
                }

                return _resourceManager;
            }
        }

        /// <summary>
        /// Taken lazily from the shared image resources. It supplies the column header images
        /// looked up in AssignGridColumns.
        /// </summary>
        public IQEmbeddedResourceManager ImageResourceManager
        {
            get
            {
                if ( _imageResourceManager == null )
                {
                    _imageResourceManager = IQResourceManager.ImagesResources;
                }

                return _imageResourceManager;
            }
        }

        /// <summary>
        /// These options apply only to layout save and restore, which use them in place of the
        /// view's own OptionsLayout; the GridView getter switches that one off. Data settings,
        /// appearance and column layout are stored, and both column reconciliation flags are on.
        /// </summary>
        public OptionsLayoutGrid LayoutStoreOptions
        {
            get
            {
                if ( _layoutStoreOptions == null )
                {
                    _layoutStoreOptions = new OptionsLayoutGrid();
                    _layoutStoreOptions.StoreAllOptions = false;
                    _layoutStoreOptions.StoreDataSettings = true;
                    _layoutStoreOptions.StoreAppearance = true;
                    _layoutStoreOptions.Columns.AddNewColumns = true;
                    _layoutStoreOptions.Columns.RemoveOldColumns = true;
                    _layoutStoreOptions.Columns.StoreAllOptions = false;
                    _layoutStoreOptions.Columns.StoreLayout = true;
                }

                return _layoutStoreOptions;
            }
        }

        /// <summary>
        /// Computed by GetFQN only while the cached value is empty. An empty result is computed
        /// again on every read, and SaveLayout does nothing while the name is empty.
        /// </summary>
        public string FQN
        {
            get
            {
                if ( string.IsNullOrEmpty( _fqn ) )
                {
                    _fqn = this.GetFQN();
                }

                return _fqn;
            }
        }
        /// <summary>
        /// Members that only need the base view API go through this property rather than GridView.
        /// DeleteRow checks it for IQCardView.
        /// </summary>
        protected virtual BaseView BaseView
        {
            get
            {
                return GridView;
            }
        }

        /// <summary>
        /// On first access this creates an IQDataView bound to this control, sets its options and
        /// subscribes every view handler. Dispose removes the same handlers before disposing the
        /// view.
        /// </summary>
        public virtual GridView GridView
        {
            get
            {
                if ( _gridView == null )
                {
                    _gridView = new IQDataView( this );
                    _gridView.FocusRectStyle = DrawFocusRectStyle.CellFocus;

                    // The view's own layout options are all off. Persistence instead passes
                    // LayoutStoreOptions explicitly to the save and restore calls.
                    _gridView.OptionsLayout.StoreAllOptions = false;
                    _gridView.OptionsLayout.StoreAppearance = false;
                    _gridView.OptionsLayout.StoreDataSettings = false;
                    _gridView.OptionsLayout.StoreVisualOptions = false;
                    _gridView.OptionsLayout.Columns.StoreAllOptions = false;
                    _gridView.OptionsLayout.Columns.StoreAppearance = false;
                    _gridView.OptionsLayout.Columns.StoreLayout = false;

                    // Columns come from AssignGridColumns. DataBind(DataTable) turns
                    // auto-population back on when it binds a new table.
                    _gridView.OptionsBehavior.AutoPopulateColumns = false;
                    _gridView.OptionsBehavior.AllowIncrementalSearch = false;

                    _gridView.OptionsFilter.AllowFilterIncrementalSearch = false;

                    _gridView.OptionsFind.AllowFindPanel = false;

                    _gridView.OptionsView.ShowIndicator = false;
                    _gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
                    _gridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
                    _gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
                    _gridView.OptionsSelection.MultiSelect = true;

                    _gridView.OptionsMenu.EnableColumnMenu = false;
                    _gridView.OptionsMenu.EnableFooterMenu = false;
                    _gridView.OptionsMenu.EnableGroupPanelMenu = false;
                    _gridView.OptionsDetail.ShowDetailTabs = false;
                    _gridView.OptionsDetail.EnableMasterViewMode = false;

                    // In the view's group format, {1} is the group value text and {2} is the group
                    // summary. This is read only once, when the view is created, so a later change
                    // to ShowGroupColumnSummary does not alter it.
                    _gridView.GroupFormat = ShowGroupColumnSummary ? "{1} {2}" : "{1}";

                    _gridView.CustomDrawCell += new RowCellCustomDrawEventHandler( GridView_CustomDrawCell );
                    _gridView.CustomDrawGroupRow += new RowObjectCustomDrawEventHandler( GridView_CustomDrawGroupRow );
                    _gridView.StartGrouping += new EventHandler( GridView_StartGrouping );
                    _gridView.SelectionChanged += new SelectionChangedEventHandler( GridView_SelectionChanged );
                    _gridView.FocusedRowChanged += new FocusedRowChangedEventHandler( GridView_FocusedRowChanged );
                    // These two events supply the custom group summaries that
                    // GridView_StartGrouping creates for the primary numeric or TimeSpan column.
                    _gridView.CustomSummaryExists += new DevExpress.Data.CustomSummaryExistEventHandler( GridView_CustomSummaryExists );
                    _gridView.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler( GridView_CustomSummaryCalculate );
                    _gridView.ShownEditor += new EventHandler( GridView_ShownEditor );
                    _gridView.ShowCustomizationForm += new EventHandler( GridView_ShowCustomizationForm );
                    _gridView.CellValueChanged += new CellValueChangedEventHandler( GridView_CellValueChanged );
                    _gridView.ShowingEditor += GridView_ShowingEditor;
                    // ShownEditor has two handlers: GridView_ShownEditor hides button editors, and
                    // ShowRibbonEdit activates the format tab for rich text editors.
                    _gridView.ShownEditor += ShowRibbonEdit;
                    _gridView.HiddenEditor += CloseRibbonEdit;
                    _gridView.EndGrouping += new EventHandler( GridView_EndGrouping );
                }

                return _gridView;
            }
        }

        [Description( "GridOptionsCustomizationAllowColumnMoving" )]
        [DefaultValue( true )]
        public bool AllowColumnMoving
        {
            get
            {
                return GridView.OptionsCustomization.AllowColumnMoving;
            }
            set
            {
                GridView.OptionsCustomization.AllowColumnMoving = value;
            }
        }
        /// <summary>
        /// Besides the view setting, this decides whether GridView_FocusedRowChanged raises
        /// SelectionChanged and which branch GetSelectedBusinessObjects takes.
        /// </summary>
        [Description( "ColumnViewOptionsSelectionMultiSelect" )]
        [DefaultValue( true )]
        public bool MultiSelect
        {
            get
            {
                return GridView.OptionsSelection.MultiSelect;
            }
            set
            {
                GridView.OptionsSelection.MultiSelect = value;
            }
        }
        /// <summary>
        /// Also decides whether OnCreateControl adds the expand and collapse menu items, and
        /// whether the note label's padding includes the group panel. LoadLayout keeps this value
        /// across a layout restore.
        /// </summary>
        [Description( "GridOptionsViewShowGroupPanel" )]
        [DefaultValue( true )]
        public virtual bool ShowGroupPanel
        {
            get
            {
                return GridView.OptionsView.ShowGroupPanel;
            }
            set
            {
                GridView.OptionsView.ShowGroupPanel = value;
            }
        }
        [Description( "ShowFieldChooserContextMenu" )]
        [DefaultValue( false )]
        public bool EnableFieldChooserContextMenu
        {
            get
            {
                return _enableFieldChooserContextMenu;
            }
            set
            {
                _enableFieldChooserContextMenu = value;
            }
        }
        public bool FormattingSidePanelVisible
        {
            get
            {
                return _formattingSidePanel != null && _formattingSidePanel.Visible;
            }
        }

        /// <summary>
        /// On first read the panel is created hidden, docked right, and added to Parent. If the
        /// control has no parent yet, the panel is created but not placed anywhere.
        /// </summary>
        public IQGridConditionalFormattingControl FormattingSidePanel
        {
            get
            {
                if ( _formattingSidePanel == null )
                {
                    _formattingSidePanel = new IQGridConditionalFormattingControl( GridView.Columns );
                    _formattingSidePanel.Dock = DockStyle.Right;
                    _formattingSidePanel.Visible = false;

                    if ( Parent != null )
                    {
                        Parent.Controls.Add( _formattingSidePanel );
                    }
                }

                return _formattingSidePanel;
            }
        }
        public int GroupCount
        {
            get
            {
                return GridView.GroupCount;
            }
        }
        
        [Category( "Data" )]
        [DefaultValue( (string)null )]
        public HomeRibbonPage RibbonFormatTab { get; set; }

        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public DragDropEffects DefaultDragDropOperation { get; set; }

        /// <summary>
        /// Each assignment hooks ShowingEditor and ShownEditor on every BarEditItem of the
        /// controller. This is how _skipRibbonEvents follows ribbon editors as they open.
        /// </summary>
        [Category( "Data" )]
        [DefaultValue( (string)null )]
        public RichEditBarController RibbonBarController
        {
            get
            {
                return _ribbonBarController;
            }
            set
            {
                _ribbonBarController = value;

                foreach ( BarItem item in value.BarItems )
                {
                    BarEditItem editItem = item as BarEditItem;

                    if ( editItem != null )
                    {
                        editItem.ShowingEditor += new ItemCancelEventHandler( editor_ShowingEditor );
                        editItem.ShownEditor += new ItemClickEventHandler( editor_ShownEditor );
                    }
                }
            }
        }

        /// <summary>
        /// Both flags start as true. LoadLayout and SaveLayout check them before touching the
        /// registry.
        /// </summary>
        public IQDataGridViewLayoutStoreOptions DataGridViewLayoutStoreOptions
        {
            get
            {
                if (_dataGridViewLayoutStoreOptions == null)
                {
                    _dataGridViewLayoutStoreOptions = new IQDataGridViewLayoutStoreOptions();
                    _dataGridViewLayoutStoreOptions.LoadGridLayoutFromRegistry = true;
                    _dataGridViewLayoutStoreOptions.StoreGridLayoutToRegistry = true;
                }

                return _dataGridViewLayoutStoreOptions;
            }
        }

        public IQDataGridView() : this( true )
        {
        }

        /// <summary>
        /// With initGridView false, MainView is not assigned here, and the view is only created
        /// when GridView is first read.
        /// </summary>
        public IQDataGridView( bool initGridView )
        {
            // Set before GridView is first read, so the group format built in the getter includes
            // the summary placeholder.
            ShowGroupColumnSummary = true;
            
            if ( initGridView )
            {
                MainView = GridView;
            }

            DefaultDragDropOperation = DragDropEffects.Copy;

            DataGridViewLayoutStoreOptions.LoadGridLayoutFromRegistry = true;
            DataGridViewLayoutStoreOptions.StoreGridLayoutToRegistry = true;
        }
        /// <summary>
        /// The ribbon item's editor is now open, so grid editor events drive the ribbon again.
        /// </summary>
        private void editor_ShownEditor( object sender, ItemClickEventArgs e )
        {
            _skipRibbonEvents = false;
        }

        /// <summary>
        /// A ribbon edit item is opening its editor. Until its ShownEditor fires, ShowRibbonEdit
        /// and CloseRibbonEdit return early.
        /// </summary>
        private void editor_ShowingEditor( object sender, ItemCancelEventArgs e )
        {
            _skipRibbonEvents = true;
        }

        /// <summary>
        /// In single-select mode, moving the focus is the selection change, so it is re-raised
        /// here. In multi-select mode the view's SelectionChanged covers it.
        /// </summary>
        private void GridView_FocusedRowChanged( object sender, FocusedRowChangedEventArgs e )
        {
            if ( !MultiSelect )
            {
                OnSelectionChanged();
            }
        }


        /// <summary>
        /// Runs when a grid editor opens. For a RichTextEdit, it hands the inner RichEditControl
        /// (first child control) to the ribbon controller. It then shows the format tab's category
        /// and selects that tab, remembering the page that was selected before.
        /// </summary>
        protected void ShowRibbonEdit( object sender, EventArgs e )
        {
            if ( _skipRibbonEvents )
                return;

            RichTextEdit activeEditor = BaseView.ActiveEditor as RichTextEdit;

            if ( activeEditor != null )
            {
                RichEditControl richEdit = ( activeEditor.Controls.Count > 0 ? activeEditor.Controls[0] as RichEditControl : null );

                if ( RibbonBarController != null && richEdit != null )
                {
                    RibbonBarController.RichEditControl = richEdit;
                }

                if ( RibbonFormatTab != null )
                {
                    RibbonFormatTab.Category.Visible = true;

                    if ( RibbonFormatTab.Ribbon.SelectedPage != RibbonFormatTab )
                    {
                        _previousSelectedRibbonTabPage = RibbonFormatTab.Ribbon.SelectedPage;

                        RibbonFormatTab.Ribbon.SelectedPage = RibbonFormatTab;
                    }
                }
            }
        }
        /// <summary>
        /// Runs when a grid editor closes. It hides the format category, refreshes the data so the
        /// edited text shows, and reselects the remembered page. It does nothing after disposal or
        /// while a ribbon editor is opening.
        /// </summary>
        protected void CloseRibbonEdit( object sender, EventArgs e )
        {
            if ( IsDisposed || _skipRibbonEvents )
                return;

            if ( RibbonFormatTab != null && RibbonFormatTab.Category != null && RibbonFormatTab.Ribbon != null )
            {
                RibbonFormatTab.Category.Visible = false;

                RefreshRow();

                if ( _previousSelectedRibbonTabPage != null )
                {
                    RibbonFormatTab.Ribbon.SelectedPage = _previousSelectedRibbonTabPage;
                }
            }
        }

        /// <summary>
        /// Refreshes the data of the whole view, not one row. Derived grids can override it.
        /// </summary>
        protected virtual void RefreshRow()
        {
            GridView.RefreshData();
        }

        /// <summary>
        /// Focuses the given row in the first column whose type is string. It does nothing when no
        /// such column exists, and the row handle is not checked.
        /// </summary>
        public virtual void FocusTextCell( int row )
        {
            GridColumn column = GridView.Columns.FirstOrDefault( c => c.ColumnType == typeof( string ) );

            if ( column != null )
            {
                GridView.FocusedRowHandle = row;
                GridView.FocusedColumn = column;
                GridView.Focus();
            }
        }

        /// <summary>
        /// While IsLocked is true every cell editor is cancelled, so the grid is read-only without
        /// changing OptionsBehavior.
        /// </summary>
        private void GridView_ShowingEditor( object sender, CancelEventArgs e )
        {
            e.Cancel = IsLocked;
        }

        /// <summary>
        /// Detaches itself first, so writing the value back with SetRowCellValue does not re-enter
        /// this handler. The subscription is restored at the end.
        /// </summary>
        private void GridView_CellValueChanged( object sender, CellValueChangedEventArgs e )
        {

            _gridView.CellValueChanged -= GridView_CellValueChanged;

            // Rich text columns are skipped here; their data is refreshed through RefreshRow when
            // the ribbon editor closes.
            if ( !( e.Column.ColumnEdit is RepositoryItemRichTextEdit ) )
            {
                GridView.SetRowCellValue( e.RowHandle, e.Column, e.Value );
                GridView.RefreshData();
            }

            _gridView.CellValueChanged += GridView_CellValueChanged;
        }

        /// <summary>
        /// The base handler runs only while the format tab exists and is the selected ribbon page.
        /// Otherwise the base container-leave processing is skipped.
        /// </summary>
        protected override void OnContainerLeave( EventArgs e )
        {
            if ( RibbonFormatTab != null && RibbonFormatTab.Ribbon.SelectedPage == RibbonFormatTab )
            {
                base.OnContainerLeave( e );
            }
        }

        /// <summary>
        /// Same condition as OnContainerLeave. The Validating event is raised only while the format
        /// tab is selected, so with no format tab it is not raised through this override.
        /// </summary>
        protected override void OnValidating( CancelEventArgs e )
        {
            if ( RibbonFormatTab != null && RibbonFormatTab.Ribbon.SelectedPage == RibbonFormatTab )
            {
                base.OnValidating( e );
            }
        }

        /// <summary>
        /// Forwards the view's selection change with BaseView as the sender.
        /// </summary>
        protected void GridView_SelectionChanged( object sender, DevExpress.Data.SelectionChangedEventArgs e )
        {
            if ( SelectionChanged != null )
            {
                SelectionChanged( BaseView, e );
            }
        }

        /// <summary>
        /// Raises SelectionChanged with a Refresh action for the focused row. Bulk operations call
        /// this once after they reattach the view handler.
        /// </summary>
        private void OnSelectionChanged()
        {
            if ( SelectionChanged != null )
            {
                SelectionChangedEventArgs args = new SelectionChangedEventArgs( System.ComponentModel.CollectionChangeAction.Refresh, GridView.FocusedRowHandle );
                SelectionChanged( BaseView, args );
            }
        }
        /// <summary>
        /// Every change of grouping ends with all groups expanded.
        /// </summary>
        private void GridView_EndGrouping( object sender, EventArgs e )
        {
            ExpandAllGroups();
        }

        /// <summary>
        /// Runs before grouping changes. It first swaps in the split list if needed, then rebuilds
        /// the group summaries. Each grouped column gets one summary: a custom total of the primary
        /// column when one exists, otherwise a row count shown as "(n)".
        /// </summary>
        private void GridView_StartGrouping( object sender, EventArgs e )
        {
            SetCategoryGrouping();
            GridView.GroupSummary.Clear();
            if ( !ShowGroupColumnSummary )
                return;

            GridColumn primaryGroupColumn = GetPrimaryGroupColumn();

            foreach ( GridColumn column in GridView.GroupedColumns )
            {
                // Custom summaries are computed in GridView_CustomSummaryCalculate. The Tag
                // carries the primary column to that handler.
                DevExpress.Data.SummaryItemType type = ( primaryGroupColumn == null ) ? DevExpress.Data.SummaryItemType.Count : DevExpress.Data.SummaryItemType.Custom;

                GridGroupSummaryItem summaryItem = GridView.GroupSummary.Add( type, column.FieldName );
                summaryItem.Tag = primaryGroupColumn;

                if ( primaryGroupColumn != null )
                {
                    // The primary column's format string is wrapped in parentheses. For example,
                    // "{0:N2}" becomes "({0:N2})".
                    summaryItem.DisplayFormat = "(" + primaryGroupColumn.DisplayFormat.FormatString + ")";
                }
                else
                {
                    summaryItem.DisplayFormat = "({0})";
                }

            }
        }
        /// <summary>
        /// Returns the first visible column, in collection order rather than display order, that
        /// has a numeric display format or a TimeSpan type. Returns null if there is none.
        /// </summary>
        private GridColumn GetPrimaryGroupColumn()
        {
            GridColumn result = null;

            foreach ( GridColumn column in GridView.Columns )
            {
                if ( column.Visible )
                {

                    if ( column.DisplayFormat.FormatType == DevExpress.Utils.FormatType.Numeric || column.ColumnType == typeof( TimeSpan ) )
                    {
                        result = column;
                        break;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Lets a summary exist only at the group level whose index matches its column's position
        /// among the grouped columns. With grouping by Region then City, Region's summary appears
        /// on level 0 rows and City's on level 1 rows.
        /// </summary>
        private void GridView_CustomSummaryExists( object sender, DevExpress.Data.CustomSummaryExistEventArgs e )
        {
            e.Exists = false;
            GridSummaryItem item = e.Item as GridSummaryItem;
            if ( item != null )
            {
                for ( int i = 0; i < GridView.GroupedColumns.Count; i++ )
                {
                    if ( item.FieldName == GridView.GroupedColumns[i].FieldName && e.GroupLevel == i )
                    {
                        e.Exists = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Accumulates the primary column over a group's rows. Start clears the shared fields,
        /// Calculate adds each row's value by type, and Finalize writes the total. Values of other
        /// types, such as int, are not added; if nothing was added, TotalValue is left unchanged.
        /// </summary>
        private void GridView_CustomSummaryCalculate( object sender, DevExpress.Data.CustomSummaryEventArgs e )
        {
            GridGroupSummaryItem summaryItem = e.Item as GridGroupSummaryItem;
            GridColumn primaryColumn = summaryItem != null ? ( summaryItem.Tag as GridColumn ) : null;

            switch ( e.SummaryProcess )
            {
                case DevExpress.Data.CustomSummaryProcess.Calculate:
                    if ( primaryColumn != null )
                    {
                        var value = GridView.GetRowCellValue( e.RowHandle, primaryColumn );

                        if ( value is TimeSpan )
                        {
                            var span = ( _totalSummary is TimeSpan ? (TimeSpan)_totalSummary : TimeSpan.Zero );

                            _totalSummary = span.Add( (TimeSpan)value );
                        }
                        else if ( value is double )
                        {
                            double db = ( _totalSummary is double ? (double)_totalSummary : 0 );
                            _totalSummary = db + (double)value;
                        }
                        else if ( value is decimal )
                        {
                            decimal dm = ( _totalSummary is decimal ? (decimal)_totalSummary : 0.0m );
                            _totalSummary = dm + (decimal)value;
                        }

                        // Counted for every row visited while a primary column exists, whatever
                        // the value's type.
                        _totalSummaryRows++;
                    }
                    break;

                case DevExpress.Data.CustomSummaryProcess.Finalize:
                    var summaryFormat = ( primaryColumn != null && primaryColumn.DisplayFormat != null ? primaryColumn.DisplayFormat.FormatString : null );
                    // A percent sign in the format string turns the sum into an average. Values
                    // 0.2, 0.4 and 0.6 with format "{0:P0}" give 1.2 / 3 = 0.4, which displays as
                    // 40%.
                    var calcPct = summaryFormat != null && summaryFormat.Contains( "%" );

                    // TimeSpan totals are never averaged.
                    if ( _totalSummary is TimeSpan )
                    {
                        e.TotalValue = (TimeSpan)_totalSummary;
                    }
                    else if ( _totalSummary is decimal )
                    {
                        decimal d = (decimal)_totalSummary;

                        if ( calcPct && _totalSummaryRows != 0 )
                        {
                            d = d / _totalSummaryRows;
                        }
                        e.TotalValue = d;
                    }
                    else if ( _totalSummary is double )
                    {
                        double d = (double)_totalSummary;

                        if ( calcPct && _totalSummaryRows != 0 )
                        {
                            d = d / _totalSummaryRows;
                        }
                        e.TotalValue = d;
                    }
                    break;
                case DevExpress.Data.CustomSummaryProcess.Start:
                    _totalSummary = null;
                    _totalSummaryRows = 0;
                    break;
            }
        }
        /// <summary>
        /// If the category column is among the grouped columns, the split list is bound once and
        /// the original is kept. When that column is no longer grouped, the original is bound
        /// again. Without a category column nothing happens.
        /// </summary>
        private void SetCategoryGrouping()
        {
            if ( CategoryColumn != null )
            {
                var found = false;
                foreach ( GridColumn column in GridView.GroupedColumns )
                {
                    if ( column.FieldName == CategoryColumn.Item1 )
                    {
                        if ( _originalDatasource == null )
                        {
                            _originalDatasource = DataSource;

                            // Detached while the data source is replaced, so the rebinding cannot
                            // call this grouping handler again in the middle of the swap.
                            GridView.StartGrouping -= GridView_StartGrouping;
                            DataSource = GetCategoryDataSource( DataSource, CategoryColumn.Item1, CategoryColumn.Item2 );
                            GridView.StartGrouping += GridView_StartGrouping;
                        }

                        found = true;
                        break;
                    }
                }

                if ( !found && _originalDatasource != null )
                {
                    DataSource = _originalDatasource;
                    _originalDatasource = null;
                }
            }
        }

        /// <summary>
        /// For an IList source, builds a new list of the same type. A business object whose
        /// category string contains the separator is cloned once per non-empty piece, each clone
        /// holding one trimmed piece. Other business objects that have the property are added as
        /// they are. Non-list sources are returned unchanged.
        /// </summary>
        private object GetCategoryDataSource( object dataSource, string columnName, string splitString )
        {
            IList list = dataSource as IList;

            if ( list != null )
            {
                IList customList = Activator.CreateInstance( list.GetType() ) as IList;

                foreach ( var item in list )
                {
                    BusinessObject bo = item as BusinessObject;

                    if ( bo != null )
                    {
                        // Metadata is built again for each item, and the property is found by
                        // name.
                        PropertyInfo propInfo = new BusinessObjectMetaData( bo.GetType() ).PropertyInfos.FirstOrDefault( p => p.Name == columnName );

                        if ( propInfo != null )
                        {
                            string categories = propInfo.GetValue( bo, null ) as String;

                            if ( categories != null && categories.Contains( splitString ) )
                            {
                                // With separator ";" and the value "A; B", this gives "A" and "
                                // B". The trimmed clones then hold "A" and "B".
                                string[] splitItems = categories.Split( new string[] { splitString }, StringSplitOptions.RemoveEmptyEntries );

                                foreach ( string category in splitItems )
                                {
                                    BusinessObject clone = Clone( bo );
                                    clone.SetDataModel( bo.DataModel );

                                    // If the property has no setter, the clone is dropped, and
                                    // that piece does not appear.
                                    if ( propInfo.CanWrite )
                                    {
                                        propInfo.SetValue( clone, category.Trim(), null );

                                        customList.Add( clone );
                                    }

                                }
                            }
                            else
                            {
                                customList.Add( bo );
                            }
                        }
                    }
                }
                return customList;
            }
            return dataSource;
        }

        /// <summary>
        /// Creates a new instance through the parameterless constructor and copies every field
        /// listed in ColumnMetaData by reflection. Reference-typed values are shared, not
        /// duplicated.
        /// </summary>
        public BusinessObject Clone( BusinessObject bo )
        {
            Type boType = bo.GetType();

            BusinessObject newBo = Activator.CreateInstance( boType ) as BusinessObject;

            BusinessObjectMetaData meta = new BusinessObjectMetaData( boType );

            foreach ( MemberMetaData memberMetaData in meta.ColumnMetaData )
            {
                object val = memberMetaData.Field.GetValue( bo );

                memberMetaData.Field.SetValue( newBo, val );
            }

            return newBo;
        }

        /// <summary>
        /// Custom cell drawing. An image in a button-edit column becomes the first button's glyph,
        /// and Tag false suppresses drawing of the cell. A false bool in a button-edit column is
        /// also suppressed. Search-result rows that are not selected get the highlight colour. Any
        /// exception falls back to default drawing.
        /// </summary>
        protected void GridView_CustomDrawCell( object sender, RowCellCustomDrawEventArgs e )
        {
            try
            {
                if ( e.CellValue is Image )
                {
                    Image image = (Image)e.CellValue;

                    // Colour-pick cells are drawn by the editor's default painter.
                    if ( e.Column.ColumnEdit is RepositoryItemColorPickEdit )
                    {
                        e.Handled = false;
                    }
                    else if ( e.Column.ColumnEdit is RepositoryItemButtonEdit )
                    {
                        RepositoryItemButtonEdit item = e.Column.ColumnEdit as RepositoryItemButtonEdit;

                        // This changes the shared repository item right before the cell is drawn,
                        // so the button shows this cell's image.
                        item.ButtonsStyle = BorderStyles.UltraFlat;
                        item.Buttons[0].Image = image;
                        item.Buttons[0].Kind = ButtonPredefines.Glyph;
                        item.Buttons[0].Visible = true;

                        // Any image Tag other than a bool counts as visible.
                        bool show = ( image.Tag is bool ? (bool)image.Tag : true );
                        e.Handled = !show;
                    }
                }
                else if ( e.Column.ColumnEdit is RepositoryItemButtonEdit )
                {
                    if ( e.CellValue is bool && !(bool)e.CellValue )
                    {
                        e.Handled = true;
                    }
                }

                // Runs for every cell, including those handled above. The highlight colour is
                // skipped for selected rows so the selection colour stays visible.
                BusinessObject item1 = GridView.GetRow( e.RowHandle ) as BusinessObject;

                if ( item1 != null && item1.IsSearchResult && !GridView.IsRowSelected( e.RowHandle ) )
                {
                    e.Appearance.BackColor = OutlookAppConfig.CurrentStyle.GetSearchHighligtColor();
                }
            }
            catch ( Exception )
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Resizes the control to fit its rows, up to AutoSizeMaxHeight. The horizontal scroll
        /// bar's visibility comes from the view's non-public scrollInfo field, read through
        /// reflection.
        /// </summary>
        void GridView_RowCountChanged( object sender, EventArgs e )
        {
            GridViewInfo gvi = ( GridViewInfo )GridView.GetViewInfo();
            ScrollInfo si = ( ScrollInfo )typeof( GridView ).GetField(
            "scrollInfo", System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Instance )
            .GetValue( GridView );

            int maxHeight = ( AutoSizeMaxHeight < 0 ? int.MaxValue : AutoSizeMaxHeight );
            // The measuring rectangle is as tall as the limit. With a limit of 200 and 150 pixels
            // of rows, the height is 150; a visible scroll bar of 17 pixels makes it 167.
            int height = gvi.CalcRealViewHeight( new Rectangle( 0, 0, ClientSize.Width, maxHeight ) );
            // The scroll bar is added after measuring. With 190 pixels of rows this gives 207,
            // which is then capped at 200.
            height = si.HScrollVisible ? height + si.HScrollSize : height;

            // With the default of -1, the height is not capped.
            Height = ( height >= maxHeight ? maxHeight : height );
        }

        /// <summary>
        /// Follows the drawing rules of GridView_CustomDrawCell: a button editor is hidden when its
        /// value is false or when it is an image whose Tag is false.
        /// </summary>
        void GridView_ShownEditor( object sender, EventArgs e )
        {
            if ( GridView.ActiveEditor is ButtonEdit )
            {
                var value = GridView.ActiveEditor.EditValue;

                bool visible = true;

                if ( value is bool )
                {
                    visible = (bool)value;
                }
                else if ( value is Image && ( (Image)value ).Tag is bool )
                {
                    visible = (bool)( (Image)value ).Tag;
                }

                GridView.ActiveEditor.Visible = visible;
            }
        }
        /// <summary>
        /// Keeps the field chooser in front of other windows and gives it a localized title.
        /// </summary>
        private void GridView_ShowCustomizationForm( object sender, EventArgs e )
        {
            GridView.CustomizationForm.TopMost = true;
            GridView.CustomizationForm.Text = ResourceManager.GetString( "GRIDVIEW_SELECTFIELDS" );
        }
        /// <summary>
        /// Items 0 and 1 are the expand and collapse entries, which exist only when OnCreateControl
        /// built the menu with the group panel shown. They are enabled only while the grid is
        /// grouped. With only the field chooser item, the count is 1 and nothing changes.
        /// </summary>
        private void ContextMenuStrip_Opening( object sender, CancelEventArgs e )
        {
            if ( ContextMenuStrip.Items.Count > 1 )
            {
                ContextMenuStrip.Items[0].Enabled = GroupCount > 0;
                ContextMenuStrip.Items[1].Enabled = GroupCount > 0;
            }
        }
        private void expandAllItem_Click( object sender, EventArgs e )
        {
            ExpandAllGroups();
        }

        private void collapseAllItem_Click( object sender, EventArgs e )
        {
            CollapseAllGroups();
        }

        private void fieldChooserItem_Click( object sender, EventArgs e )
        {
            ShowFieldChooser();
        }

        public void ShowFieldChooser()
        {
            ShowFieldChooser( null );
        }

        /// <summary>
        /// Shows the column chooser at the given point, or at the view's default place when
        /// showPoint is null.
        /// </summary>
        public void ShowFieldChooser( System.Drawing.Point? showPoint )
        {
            if ( _gridView != null )
            {
                if ( showPoint.HasValue )
                {
                    GridView.ColumnsCustomization( showPoint.Value );
                }
                else
                    GridView.ColumnsCustomization();
            }
        }

        public void ShowFilterEditor()
        {
            this.ShowFilterEditor( null );
        }

        /// <summary>
        /// Opens the filter editor, preselecting the named column when a name is given.
        /// </summary>
        public virtual void ShowFilterEditor( string defaultColumnName )
        {
            if ( !string.IsNullOrEmpty( defaultColumnName ) )
            {
                GridColumn column = GridView.Columns[defaultColumnName];

                GridView.ShowFilterEditor( column );
            }
            else
            {
                GridView.ShowFilterEditor( null );
            }
        }

        /// <summary>
        /// Hit-tests the current mouse position, converted to client coordinates. It is not tied to
        /// any particular event's location.
        /// </summary>
        private GridHitTest HitTest()
        {
            System.Drawing.Point point = this.PointToClient( System.Windows.Forms.Control.MousePosition );

            GridHitInfo info = GridView.CalcHitInfo( point );

            return info.HitTest;
        }

        /// <summary>
        /// Ctrl+P opens the print preview. Enter raises RowDoubleClick. A letter key with no
        /// modifiers selects the first row whose text starts with that letter.
        /// </summary>
        protected override void OnKeyDown( KeyEventArgs e )
        {
            base.OnKeyDown( e );

            if ( e.Control && e.KeyCode == Keys.P )
            {
                ShowRibbonPrintPreview();
                e.Handled = true;
            }
            else if ( e.KeyValue == 13 ) // return key was pressed
            {
                OnRowDoubleClick();
            }
            else if ( !e.Alt && !e.Control && !e.Shift && e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z )
            {
                // The search starts at the top each time, so pressing the same letter again
                // selects the same row. The match ignores case: Keys.M matches text starting with
                // "m" or "M".
                var rowHandle = FindRowHandle( e.KeyCode );

                if ( rowHandle != null )
                {
                    SelectRow( rowHandle.Value );

                    e.Handled = true;
                }

            }
        }

        /// <summary>
        /// Replaces the selection with the single row and focuses it.
        /// </summary>
        public virtual void SelectRow( int rowHandle )
        {
            GridView.ClearSelection();
            GridView.SelectRow( rowHandle );
            GridView.FocusedRowHandle = rowHandle;
        }

        /// <summary>
        /// A double click anywhere on the control raises RowDoubleClick. Handlers can use the
        /// HitTest in the arguments to ignore clicks outside rows.
        /// </summary>
        protected override void OnDoubleClick( EventArgs ev )
        {
            base.OnDoubleClick( ev );

            OnRowDoubleClick();
        }

        /// <summary>
        /// The hit test is taken from the current mouse position, even when Enter triggered the
        /// call.
        /// </summary>
        protected virtual void OnRowDoubleClick()
        {
            if ( RowDoubleClick != null )
            {
                RowDoubleClickedEventArgs args = new RowDoubleClickedEventArgs();
                args.HitTest = this.HitTest();

                RowDoubleClick( this, args );
            }
        }
        /// <summary>
        /// When loading finishes with no data source, the hint label is shown.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();

            HintMode = ( DataSource == null );
        }
        /// <summary>
        /// Runs once the handle exists, and not at design time. It builds the optional context menu
        /// and, when no CurrentView is found, applies the configured skin.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if ( DesignMode )
            {
                return;
            }

            if ( EnableFieldChooserContextMenu )
            {
                // Items are added in a fixed order: expand, collapse, separator, then field
                // chooser. ContextMenuStrip_Opening depends on the first two positions.
                this.ContextMenuStrip = new ContextMenuStrip();
                this.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler( ContextMenuStrip_Opening );

                if ( ShowGroupPanel )
                {
                    ToolStripMenuItem expandAllItem = new ToolStripMenuItem( ResourceManager.GetString( "CONTEXTMENU_EXPANDGRROUPS" ) );
                    expandAllItem.Image = Properties.Resources.Expand_All;
                    expandAllItem.Click += new EventHandler( expandAllItem_Click );
                    this.ContextMenuStrip.Items.Add( expandAllItem );

                    ToolStripMenuItem collapseAllItem = new ToolStripMenuItem( ResourceManager.GetString( "CONTEXTMENU_COLLAPSEGROUPS" ) );
                    collapseAllItem.Image = Properties.Resources.Collapse_All;
                    collapseAllItem.Click += new EventHandler( collapseAllItem_Click );
                    this.ContextMenuStrip.Items.Add( collapseAllItem );

                    this.ContextMenuStrip.Items.Add( new ToolStripSeparator() );
                }

                ToolStripMenuItem fieldChooserItem = new ToolStripMenuItem( ResourceManager.GetString( "wndchooseFields" ) );
                fieldChooserItem.Image = Properties.Resources.Field;
                fieldChooserItem.Click += new EventHandler( fieldChooserItem_Click );
                this.ContextMenuStrip.Items.Add( fieldChooserItem );
            }

            if ( CurrentView == null )
            {
                // Sets the skin for the whole application through the default look and feel, then
                // sets this control's look and feel. The two older style versions use the Windows
                // theme instead of a skin.
                var skin = OutlookAppConfig.CurrentStyle.GetLookAndFeelSkinName();

                UserLookAndFeel.Default.SetSkinStyle( skin );

                if ( OutlookAppConfig.CurrentStyle.CurrentOutlookVersion == OutlookVersion.OutlookXP ||
                    OutlookAppConfig.CurrentStyle.CurrentOutlookVersion == OutlookVersion.Outlook2002 )
                {
                    LookAndFeel.UseWindowsXPTheme = true;
                    LookAndFeel.UseDefaultLookAndFeel = false;
                }
                else
                {
                    LookAndFeel.SetSkinStyle( skin );
                    LookAndFeel.UseWindowsXPTheme = false;
                }

            }
        }

        /// <summary>
        /// Binds a DataTable's default view inside IQAppDomain.Invoke. A null table clears the data
        /// source. Otherwise the previous layout is saved, columns are rebuilt when the view
        /// changes, and the saved layout is loaded before captions and editors are set.
        /// </summary>
        public virtual void DataBind( DataTable dataTable )
        {
            IQAppDomain.Invoke( new Action( () =>
                {
                    if ( dataTable == null )
                    {
                        DataSource = null;
                        return;
                    }

                    try
                    {
                        GridView.BeginUpdate();

                        if ( DataSource != null )
                        {
                            // The layout of the grid as it was before this binding is written to
                            // the registry first.
                            SaveLayout();
                        }

                        // Binding a different view drops the existing columns and lets the grid
                        // create one column per table column.
                        if ( DataSource != dataTable.DefaultView )
                        {
                            GridView.Columns.Clear();
                            GridView.OptionsBehavior.AutoPopulateColumns = true;
                        }

                        AssignDataSource( dataTable.DefaultView );

                        HintMode = ( dataTable.Rows == null );

                        LoadLayout();

                        GridView.OptionsView.RowAutoHeight = true;

                        // Walks backward because key columns are removed from the collection
                        // during the loop.
                        for ( int i = GridView.Columns.Count - 1; i >= 0; i-- )
                        {
                            GridColumn column = GridView.Columns[i];

                            DataColumn dataColumn = dataTable.Columns[column.FieldName];
                            if ( dataColumn != null )
                            {
                                column.Caption = dataColumn.Caption.ToUpper();
                                column.ColumnEdit = GetEditor( column.ColumnType );

                                // A table column that has the "IsKey" extended property is removed
                                // from the grid after its editor is set.
                                if ( dataColumn.ExtendedProperties.ContainsKey( "IsKey" ) )
                                {
                                    GridView.Columns.Remove( column );
                                }
                            }
                        }
                    }
                    finally
                    {
                        GridView.EndUpdate();
                    }
                }
                ) );
        }

        /// <summary>
        /// Maps a column type to an editor. Strings get rich text, bools a grayed-null check box,
        /// DateTime the SQL Server datetime range, double a 0.1-step spin editor, and int a
        /// whole-number spin editor. Other types return null, which keeps the default editor.
        /// </summary>
        protected virtual RepositoryItem GetEditor( Type columnType )
        {
            if ( columnType == typeof( string ) )
            {
                return new RepositoryItemRichTextEdit();
            }
            else if ( columnType == typeof( bool ) )
            {
                RepositoryItemCheckEdit checkEdit = new RepositoryItemCheckEdit();
                checkEdit.Caption = string.Empty;
                checkEdit.GlyphAlignment = HorzAlignment.Near;
                checkEdit.NullStyle = StyleIndeterminate.Grayed;
                return checkEdit;
            }
            else if ( columnType == typeof( DateTime ) )
            {
                RepositoryItemDateEdit dateEdit = new RepositoryItemDateEdit();
                dateEdit.MaxValue = System.Data.SqlTypes.SqlDateTime.MaxValue.Value;
                dateEdit.MinValue = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                return dateEdit;
            }
            else if ( columnType == typeof( double ) )
            {
                RepositoryItemSpinEdit repEdit = new RepositoryItemSpinEdit();
                repEdit.Increment = 0.1m;
                repEdit.EditFormat.FormatType = FormatType.Numeric;
                repEdit.DisplayFormat.FormatType = FormatType.Numeric;
                repEdit.MaxValue = decimal.MaxValue;
                repEdit.MinValue = decimal.MinValue;
                return repEdit;
            }
            else if ( columnType == typeof( int ) )
            {
                RepositoryItemSpinEdit repEdit = new RepositoryItemSpinEdit();
                repEdit.EditMask = "D";
                repEdit.MaxValue = new decimal( int.MaxValue );
                repEdit.MinValue = new decimal( int.MinValue );
                return repEdit;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Binds a business-object list without formatting or extra conditions.
        /// </summary>
        public virtual void DataBind<T>( BusinessObjectList<T> businessObjectList,
            IQDataGridViewDefaultLayout defaultLayout ) where T : BusinessObject
        {
            DataBind( businessObjectList, defaultLayout, null );
        }

        /// <summary>
        /// Binds with formatting but no extra format conditions.
        /// </summary>
        public virtual void DataBind<T>( BusinessObjectList<T> businessObjectList,
            IQDataGridViewDefaultLayout defaultLayout, IQDataGridViewFormat formatting ) where T : BusinessObject
        {
            DataBind( businessObjectList, defaultLayout, formatting, null );
        }
        /// <summary>
        /// Binding happens in three stages. Columns are built inside IQAppDomain.Invoke, visible
        /// properties of the first item are read on the calling thread, and then formats, data
        /// source and extra conditions are applied inside IQAppDomain.Invoke. Each invoked stage
        /// stops if the control has been disposed.
        /// </summary>
        public virtual void DataBind<T>( BusinessObjectList<T> businessObjectList,
            IQDataGridViewDefaultLayout defaultLayout, IQDataGridViewFormat formatting,
            List<StyleFormatCondition> formatConditions ) where T : BusinessObject
        {
            IQAppDomain.Invoke( new Action( () =>
                {
                    if ( IsDisposed )
                        return;

                    AssignGridColumns<T>( defaultLayout );
                }
                ) );

            AccessVisibleProperties( businessObjectList );

            IQAppDomain.Invoke( new Action( () =>
                {
                    if ( IsDisposed )
                        return;

                    AssignColumnFormats( formatting );

                    AssignDataSource( businessObjectList );

                    AssignExpressionCondition( formatConditions );
                }
                ) );
        }

        /// <summary>
        /// Adds the given conditions as they are. They keep their own Tag, so unless it is
        /// SYSTEMCONDITION they are saved with the layout.
        /// </summary>
        private void AssignExpressionCondition( List<StyleFormatCondition> expressionConditions )
        {
            if ( expressionConditions != null )
            {
                GridView.FormatConditions.AddRange( expressionConditions.ToArray() );
            }
        }

        /// <summary>
        /// Columns are rebuilt only when none exist or when the currency symbol or culture has
        /// changed since the last build. The stored layout is loaded only after a rebuild, and the
        /// default sort and grouping are applied when no stored layout exists.
        /// </summary>
        [DoNotObfuscate]
        private void AssignGridColumns<T>( IQDataGridViewDefaultLayout defaultLayout ) where T : BusinessObject
        {
            BusinessObjectMetaData objectMetaData = new BusinessObjectMetaData( typeof( T ) );

            try
            {
                GridView.BeginUpdate();

                var mustCreateColumns = ( GridView.Columns.Count == 0
                    || _currencySymbol != IQResourceManager.CurrencySymbol
                    || _resourceCulture != IQResourceManager.CurrentCulture.Name );

                if ( mustCreateColumns )
                {
                    _currencySymbol = IQResourceManager.CurrencySymbol;
                    _resourceCulture = IQResourceManager.CurrentCulture.Name;
                    GridView.Columns.Clear();

                    // Only properties with a PromptNameAttribute become columns, and the
                    // attribute's Name is used as the field name.
                    foreach ( PropertyInfo propertyInfo in objectMetaData.PropertyInfos )
                    {
                        PromptNameAttribute propertyName = Attribute.GetCustomAttribute( propertyInfo, typeof( PromptNameAttribute ) ) as PromptNameAttribute;

                        if ( propertyName != null )
                        {
                            if ( propertyName.Name == null )
                            {
                                // A PromptNameAttribute with a null Name stops the whole build
                                // with an exception.
                                throw new NullReferenceException( "AttributeName in PromptNameAttribute is null" );
                            }

                            string columnName = propertyName.Name;

                            if ( !defaultLayout.IsIgnoreColumn( columnName ) )
                            {
                                // Names that end in "id", in any case, are skipped. For example,
                                // CustomerId gets no column.
                                if ( !columnName.ToLower().EndsWith( "id" ) )
                                {
                                    // If a column with this field name already exists, the
                                    // property is skipped, so the first property with a given name
                                    // wins.
                                    if ( GridView.Columns.ColumnByFieldName( columnName ) == null )
                                    {
                                        IQGridColumn column = new IQGridColumn( propertyInfo, defaultLayout );

                                        // With FQN X and prompt name Total, the keys are
                                        // X_Total_HeaderImage and X_Total_Caption.
                                        var columnHeaderResourceName = FQN + "_" + columnName + "_HeaderImage";
                                        var columnCaptionResourceName = FQN + "_" + columnName + "_Caption";

                                        // A column that has a header image falls back to its Name
                                        // when no caption resource exists. Without an image, the
                                        // caption and tooltip come straight from the resource.
                                        if ( ImageResourceManager.Contains( columnHeaderResourceName ) )
                                        {
                                            column.Image = ImageResourceManager.GetScaledImage( columnHeaderResourceName );
                                            column.ImageAlignment = StringAlignment.Center;

                                            if ( ResourceManager.Contains( columnCaptionResourceName ) )
                                            {
                                                column.Caption = ResourceManager.GetString( columnCaptionResourceName );
                                                column.ToolTip = ResourceManager.GetString( columnCaptionResourceName );
                                            }
                                            else
                                            {
                                                column.Caption = column.Name;
                                            }
                                        }
                                        else
                                        {
                                            column.Caption = ResourceManager.GetString( columnCaptionResourceName );
                                            column.ToolTip = ResourceManager.GetString( columnCaptionResourceName );
                                        }

                                        GridView.Columns.Add( column );
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs on every call, not only on a rebuild, so custom expand columns follow the
                // current definitions each time.
                CreateCustomExpandColumns<T>();

                if ( mustCreateColumns )
                {
                    if ( !LoadLayout() )
                    {
                        LoadDefaultDirection( defaultLayout );
                    }
                }
            }
            finally
            {
                GridView.EndUpdate();
            }
        }

        /// <summary>
        /// Applies the default layout's direction per field: ascending sort, descending sort, or
        /// grouping. Fields with no default keep their state.
        /// </summary>
        private void LoadDefaultDirection( IQDataGridViewDefaultLayout defaultLayout )
        {
            foreach ( GridColumn column in GridView.Columns )
            {
                var dir = defaultLayout.GetDefaultDirection( column.FieldName );
                if ( dir.HasValue )
                {
                    switch ( dir.Value )
                    {
                        case DirectionTypes.SortAsc:
                            column.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                            break;
                        case DirectionTypes.SortDesc:
                            column.SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
                            break;
                        case DirectionTypes.Group:
                            column.Group();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A new instance of T supplies CustomExpands. Existing custom columns whose FieldNameId
        /// matches no expand default's primary key are removed, and a hidden, read-only column is
        /// added for each expand that has no column yet.
        /// </summary>
        private void CreateCustomExpandColumns<T>() where T : BusinessObject
        {
            T bo = (T)Activator.CreateInstance( typeof( T ) );

            if ( bo.CustomExpands != null )
            {
                // Walks backward because RemoveAt shifts the indexes of later columns.
                for ( int i = GridView.Columns.Count - 1; i >= 0; i-- )
                {
                    IQCustomExpandGridColumn customGridColumn = GridView.Columns[i] as IQCustomExpandGridColumn;

                    if ( customGridColumn != null )
                    {
                        if ( !bo.CustomExpands.OfType<ICustomExpand>().Any( c => ( (IBusinessObject)c.CustomExpandDefault ).PrimaryKeyValue == customGridColumn.FieldNameId ) )
                        {
                            GridView.Columns.RemoveAt( i );
                        }

                    }
                }


                foreach ( var customExpand in (IEnumerable)bo.CustomExpands )
                {
                    // The default's primary key, as a string, becomes both the lookup key and the
                    // column Name.
                    string customExpandId = ( (IBusinessObject)( (ICustomExpand)customExpand ).CustomExpandDefault ).PrimaryKeyValue.ToString();

                    if ( GridView.Columns.ColumnByFieldName( customExpandId ) == null )
                    {
                        IQCustomExpandGridColumn gridColumn = new IQCustomExpandGridColumn( (ICustomExpand)customExpand );
                        gridColumn.Name = customExpandId;
                        gridColumn.Caption = ( (ICustomExpandDefault)customExpand ).DisplayName;
                        gridColumn.Visible = false;
                        gridColumn.OptionsColumn.AllowEdit = false;
                        GridView.Columns.Add( gridColumn );
                    }
                }
            }
        }

        /// <summary>
        /// Applies the formatting to every column and hooks its editor events. It then adds copies
        /// of the formatting's conditions tagged SYSTEMCONDITION and takes the category column
        /// setting. A null formatting leaves everything unchanged, including the category column.
        /// </summary>
        private void AssignColumnFormats( IQDataGridViewFormat formatting )
        {
            if ( formatting != null )
            {
                foreach ( GridColumn column in GridView.Columns )
                {
                    formatting.Apply( column );

                    if ( column.ColumnEdit != null )
                    {
                        BindEditorEvents( column );

                        // The repository item is named after its column's field name.
                        column.ColumnEdit.Name = column.FieldName;
                    }
                }

                foreach ( var condition in formatting.FormatConditions )
                {
                    var newCondition = CloneFormatCondition( condition );

                    // The copied Tag is first used as a column name. ColumnName is tried only when
                    // the view has no conditions yet and the Tag lookup failed.
                    var column = GridView.Columns[newCondition.Tag as String];

                    if ( GridView.FormatConditions.Count == 0 && column == null )
                    {
                        column = GridView.Columns[newCondition.ColumnName];
                    }

                    if ( column != null )
                    {
                        newCondition.Column = column;

                        if ( !GridView.FormatConditions.Contains( newCondition  ) )
                        {
                            // The SYSTEMCONDITION tag makes RemoveSystemFormatConditions exclude
                            // this condition from saved layouts.
                            newCondition.Tag = IQGridConditionalFormattingControl.ConditionType.SYSTEMCONDITION;
                            GridView.FormatConditions.Add( newCondition );
                        }
                    }
                }

                _categoryColumn = formatting.CategoryColumn;
            }
        }

        /// <summary>
        /// Copies the condition so that setting Column on the copy does not change the condition
        /// held by the formatting object.
        /// </summary>
        private StyleFormatCondition CloneFormatCondition( StyleFormatCondition source )
        {
            var clone = new StyleFormatCondition(
                source.Condition,
                source.Tag,
                source.Appearance,
                source.Value1,
                source.Value2,
                source.Column,
                source.ApplyToRow )
            {
                ColumnName = source.ColumnName
            };
            clone.Enabled = source.Enabled;
            clone.Expression = source.Expression;
            clone.Name = source.Name;
            
            return clone;
        }
        /// <summary>
        /// Hyperlink editors raise LinkItemClicked, button editors raise ButtonItemClicked, and
        /// other editors raise EditorItemClicked. Removing a handler before adding it keeps each
        /// one subscribed once across repeated bindings.
        /// </summary>
        private void BindEditorEvents( GridColumn column )
        {
            if ( column.ColumnEdit is RepositoryItemHyperLinkEdit )
            {
                var hypColumnEdit = column.ColumnEdit as RepositoryItemHyperLinkEdit;
                hypColumnEdit.Click -= OpenLink_ButtonClick;
                hypColumnEdit.Click += OpenLink_ButtonClick;
            }
            else if ( column.ColumnEdit is RepositoryItemButtonEdit )
            {
                var columnEdit = column.ColumnEdit as RepositoryItemButtonEdit;
                columnEdit.ButtonClick -= ButtonEdit_ButtonClick;
                columnEdit.ButtonClick += ButtonEdit_ButtonClick;
            }
            else
            {
                column.ColumnEdit.Click -= ColumnEdit_Click;
                column.ColumnEdit.Click += ColumnEdit_Click;

                // Check editors also trigger validation whenever their value changes.
                if ( column.ColumnEdit is RepositoryItemCheckEdit )
                {
                    column.ColumnEdit.EditValueChanged += ColumnEdit_EditValueChanged;
                }
            }
        }

        /// <summary>
        /// Binds a source, or refreshes it if it is already bound. Groups are collapsed the first
        /// time a source is set. If nothing is selected, the first row is selected and focused and
        /// its group opened. A visible formatting panel is refreshed.
        /// </summary>
        protected virtual void AssignDataSource( object dataSource )
        {
            bool wasSet = ( DataSource != null );

            NothingFoundMode = false;

            HintMode = ( dataSource == null );

            // Passing the same object again only refreshes the data, without the full rebind that
            // records and restores view state.
            if ( DataSource == dataSource )
            {
                RefreshDataSource();
            }
            else
            {
                RefreshDataSource( dataSource );
            }

            if ( !wasSet )
            {
                CollapseAllGroups();
            }

            if ( GridView.SelectedRowsCount == 0 && GridView.DataRowCount > 0 )
            {
                // Select focused cell

                GridView.SelectRow( 0 );
                GridView.FocusedRowHandle = 0;
                // Expands only the immediate parent group of row 0.
                ExpandParentRows( 0 );
            }

            if ( FormattingSidePanelVisible )
            {
                FormattingSidePanel.Refresh();
            }
        }

        /// <summary>
        /// Expands the direct parent group of the row, if it has one. Higher levels are left as
        /// they are.
        /// </summary>
        private void ExpandParentRows( int rowHandle )
        {
            var parentRowHandle = GridView.GetParentRowHandle( rowHandle );

            if ( GridView.IsGroupRow( parentRowHandle ) )
            {
                GridView.ExpandGroupRow( parentRowHandle );
            }
        }

        /// <summary>
        /// Rebinds through null, so the grid reloads even if the reference is unchanged. The view
        /// state is recorded before the change and restored afterward, with one SelectionChanged
        /// raised at the end.
        /// </summary>
        protected virtual void RefreshDataSource( object dataSource )
        {
            IQGridViewState viewState = GetViewState();

            try
            {
                GridView.SelectionChanged -= GridView_SelectionChanged;

                GridView.BeginUpdate();

                // Any category split is discarded, because the new source replaces both lists.
                _originalDatasource = null;

                DataSource = null;

                DataSource = dataSource;

                RefreshDataSource();
            }
            finally
            {
                GridView.EndUpdate();
                GridView.SelectionChanged += GridView_SelectionChanged;
                OnSelectionChanged();
                // The view state is made of row handles, so after the data changes the restored
                // handles can point at different rows than before.
                SetViewState( viewState );
            }
        }

        /// <summary>
        /// A null state expands every group and selects the first row. A saved state collapses all
        /// groups, reopens the recorded ones, reselects the recorded rows, and restores focus and
        /// top row. It does nothing after disposal.
        /// </summary>
        public void SetViewState( IQGridViewState viewState )
        {
            if ( IsDisposed )
                return;

            IQAppDomain.Invoke( new Action( () =>
                {
                    try
                    {
                        GridView.SelectionChanged -= GridView_SelectionChanged;

                        GridView.BeginUpdate();

                        if ( viewState == null )
                        {
                            if ( GroupCount > 0 )
                            {
                                GridView.ExpandGroupRow( -1, true );
                            }

                            if ( GridView.RowCount > 0 )
                            {
                                GridView.ClearSelection();
                                GridView.SelectRow( 0 );
                                GridView.FocusedRowHandle = 0;
                            }
                        }
                        else
                        {
                            if ( GroupCount > 0 )
                            {
                                CollapseAllGroups();

                                foreach ( int row in viewState.ExpandedRows )
                                {
                                    GridView.ExpandGroupRow( row, false );
                                }
                            }

                            GridView.ClearSelection();

                            foreach ( int row in viewState.SelectedRows )
                            {
                                GridView.SelectRow( row );
                            }

                            GridView.FocusedRowHandle = viewState.FocusedRow;
                            GridView.TopRowIndex = viewState.TopRowIndex;
                        }
                    }
                    finally
                    {
                        GridView.EndUpdate();
                        GridView.SelectionChanged += GridView_SelectionChanged;
                        OnSelectionChanged();
                    }
                }
            ) );
        }

        /// <summary>
        /// Returns null when no data source is bound, which makes SetViewState fall back to its
        /// default behaviour.
        /// </summary>
        public IQGridViewState GetViewState()
        {
            if ( DataSource == null )
            {
                return null;
            }

            return new IQGridViewState()
            {
                SelectedRows = GridView.GetSelectedRows(),
                ExpandedRows = GetExpandedRows(),
                FocusedRow = GridView.FocusedRowHandle,
                TopRowIndex = GridView.TopRowIndex,
            };
        }

        /// <summary>
        /// Writes a file listing every column whose caption resource is missing, using the field
        /// name as a placeholder value. It writes a second file listing missing header images with
        /// null values. Each file is deleted if nothing was missing. Calls to this method are
        /// compiled in DEBUG builds only.
        /// </summary>
        [Conditional( "DEBUG" )]
        protected void FindMissingResources()
        {
            bool resourceFound = false;

            string xmlResourceFile = ResourceManager.ResourceDirectory + "\\_" + FQN + ".xml";

            // FileMode.Create overwrites any earlier file of the same name.
            using ( FileStream stringStream = new FileStream( xmlResourceFile, FileMode.Create ) )
            using ( IResourceWriter writer = new XmlResourceWriter( stringStream ) )
            {
                foreach ( GridColumn column in GetColumns() )
                {
                    var columnCaptionResourceName = FQN + "_" + column.FieldName + "_Caption";
                    if ( !ResourceManager.Contains( columnCaptionResourceName ) )
                    {
                        writer.AddResource( columnCaptionResourceName, column.FieldName );

                        resourceFound = true;
                    }
                }

                writer.Generate();
                writer.Close();
                stringStream.Close();
            }

            if ( !resourceFound )
            {
                File.Delete( xmlResourceFile );
            }

            resourceFound = false;

            string imgResourceFile = AppConfig.ApplicationPath + "\\Resources\\_" + FQN + ".resources";

            using ( FileStream imageStream = new FileStream( imgResourceFile, FileMode.Create ) )
            using ( IResourceWriter writer = new ResourceWriter( imageStream ) )
            {
                foreach ( GridColumn column in GetColumns() )
                {
                    var columnImageResourceName = FQN + "_" + column.FieldName + "_HeaderImage";
                    if ( !ImageResourceManager.Contains( columnImageResourceName ) )
                    {
                        writer.AddResource( columnImageResourceName, (string)null );

                        resourceFound = true;
                    }
                }

                writer.Generate();
                writer.Close();
                imageStream.Close();
            }

            if ( !resourceFound )
            {
                File.Delete( imgResourceFile );
            }
        }


        protected virtual GridColumnCollection GetColumns()
        {
            return GridView.Columns;
        }

        /// <summary>
        /// Returns default(T) when the focused row is a group row or is not of type T.
        /// </summary>
        public T GetFocusedBusinessObjects<T>() where T : BusinessObject
        {
            if ( GridView.IsGroupRow( GridView.FocusedRowHandle ) )
            {
                return default( T );
            }
            else
            {
                return GridView.GetFocusedRow() as T;
            }
        }

        /// <summary>
        /// Counts distinct business objects, so a selected group row counts all of its data rows.
        /// </summary>
        public bool IsSingleDataRowSelection()
        {
            return this.GetSelectedBusinessObjects<BusinessObject>().Count == 1;
        }

        /// <summary>
        /// Returns true when at least one business object is selected.
        /// </summary>
        public bool IsMultiDataRowSelection()
        {
            return this.GetSelectedBusinessObjects<BusinessObject>().Count > 0;
        }

        /// <summary>
        /// Returns the first object in selection order, or null when nothing is selected.
        /// </summary>
        public T GetSelectedBusinessObject<T>() where T : BusinessObject
        {
            var businessObject = default( T );
            BusinessObjectList<T> items = this.GetSelectedBusinessObjects<T>();

            if ( items.Count > 0 )
            {
                businessObject = items[0];
            }

            return businessObject;
        }

        /// <summary>
        /// Returns an empty list while DisableSelection is in effect, detected by FocusRectStyle
        /// None. In multi-select mode each selected handle is expanded through its group rows and
        /// duplicates are dropped. Otherwise only the focused data row is returned.
        /// </summary>
        public virtual BusinessObjectList<T> GetSelectedBusinessObjects<T>() where T : BusinessObject
        {
            BusinessObjectList<T> items = new BusinessObjectList<T>();

            if ( GridView.FocusRectStyle == DrawFocusRectStyle.None )
            {
                return items;
            }

            if ( GridView.OptionsSelection.MultiSelect )
            {
                foreach ( int rowHandle in GridView.GetSelectedRows() )
                {
                    foreach ( T item in this.GetSelectedBusinessObject<T>( rowHandle ) )
                    {
                        if ( !items.Contains( item ) )
                        {
                            items.Add( item );
                        }
                    }
                }
            }
            else if ( !GridView.IsGroupRow( GridView.FocusedRowHandle ) )
            {
                T item = GridView.GetRow( GridView.FocusedRowHandle ) as T;

                if ( item != null )
                {
                    items.Add( item );
                }
            }

            return items;
        }

        /// <summary>
        /// A group row yields all data rows beneath it, found recursively through nested groups. A
        /// data row yields itself if it is a T.
        /// </summary>
        private BusinessObjectList<T> GetSelectedBusinessObject<T>( int rowHandle )
        where T : BusinessObject
        {
            BusinessObjectList<T> items = new BusinessObjectList<T>();

            if ( GridView.IsGroupRow( rowHandle ) )
            {
                for ( int i = 0; i < GridView.GetChildRowCount( rowHandle ); i++ )
                {
                    int childRowHandle = GridView.GetChildRowHandle( rowHandle, i );

                    foreach ( T item in this.GetSelectedBusinessObject<T>( childRowHandle ) )
                    {
                        if ( !items.Contains( item ) )
                        {
                            items.Add( item );
                        }
                    }
                }
            }
            else
            {
                T item = GridView.GetRow( rowHandle ) as T;

                if ( item != null && !items.Contains( item ) )
                {
                    items.Add( item );
                }
            }

            return items;
        }

        public virtual void ExpandAllGroups()
        {
            if ( GridView.GroupCount > 0 )
            {
                GridView.ExpandAllGroups();
            }
        }

        public virtual void CollapseAllGroups()
        {
            if ( GridView.GroupCount > 0 )
            {
                GridView.CollapseAllGroups();
            }
        }

        /// <summary>
        /// A null argument clears the selection and does nothing else.
        /// </summary>
        public virtual void SetSelectedBusinessObject( BusinessObject businessObject )
        {
            if ( businessObject == null )
            {
                GridView.ClearSelection();
                return;
            }

            SetSelectedBusinessObject( businessObject.PrimaryKeyValue );
        }

        /// <summary>
        /// Guid.Empty is ignored. A found row replaces the selection and is focused. An unknown key
        /// clears the selection.
        /// </summary>
        public virtual void SetSelectedBusinessObject( Guid primaryKey )
        {
            if ( primaryKey == Guid.Empty )
            {
                return;
            }

            int? rowHandle = FindRowHandle( primaryKey );

            if ( rowHandle != null )
            {
                try
                {
                    // Clearing with the handler detached means only the SelectRow below raises
                    // SelectionChanged.
                    GridView.SelectionChanged -= GridView_SelectionChanged;

                    GridView.ClearSelection();
                }
                finally
                {
                    GridView.SelectionChanged += GridView_SelectionChanged;
                }

                GridView.FocusedRowHandle = rowHandle.Value;
                GridView.SelectRow( rowHandle.Value );
            }
            else
            {
                GridView.ClearSelection();
            }
        }

        /// <summary>
        /// Selects every listed business object that is found. The row is focused only when the
        /// item at index 0 is found, so with [A, B] and A missing, B is selected and focus stays
        /// where it was. One SelectionChanged is raised at the end.
        /// </summary>
        public virtual void SetSelectedBusinessObjects( IList businessObjects )
        {
            GridView.ClearSelection();

            try
            {
                _gridView.SelectionChanged -= GridView_SelectionChanged;

                for ( int i = 0; i < businessObjects.Count; i++ )
                {
                    BusinessObject businessObject = businessObjects[i] as BusinessObject;

                    if ( businessObject != null )
                    {
                        int? rowHandle = FindRowHandle( businessObject.PrimaryKeyValue );

                        if ( rowHandle != null )
                        {
                            GridView.SelectRow( rowHandle.Value );

                            if ( i == 0 )
                            {
                                GridView.FocusedRowHandle = rowHandle.Value;
                            }
                        }
                    }
                }
            }
            finally
            {
                _gridView.SelectionChanged += GridView_SelectionChanged;
                OnSelectionChanged();
            }
        }

        /// <summary>
        /// Reads the registry value named by FQN. Returns true only when the value is a byte array
        /// and restoring it succeeds. Returns false when loading is disabled.
        /// </summary>
        [DoNotObfuscate]
        protected bool LoadLayout()
        {
            if ( !DataGridViewLayoutStoreOptions.LoadGridLayoutFromRegistry )
            {
                return false;
            }

            RegistryKey sk = GetRKControls();

            if ( sk == null )
            {
                throw new NullReferenceException( "ControlsKey in RegistryKey is null" );
            }

            object obj = sk.GetValue( FQN, null );

            if ( obj is byte[] && LoadLayout( (byte[])obj ) )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Restores a layout after validation, converting it first when the converter reports
        /// IsJanusLayout. ShowGroupPanel is kept as it was before the restore. Returns false when
        /// the bytes are not accepted.
        /// </summary>
        public virtual bool LoadLayout( byte[] layoutStream )
        {
            if ( !ValidateStream( ref layoutStream ) )
                return false;

            IQDataGridViewLayoutConverter converter = new IQDataGridViewLayoutConverter( layoutStream );
            if ( converter.IsJanusLayout )
            {
                layoutStream = converter.GetDevExpressGridLayout();
            }

            using ( MemoryStream stream = new MemoryStream( layoutStream, false ) )
            {
                bool showGroupPanel = ShowGroupPanel;

                BaseView.RestoreLayoutFromStream( stream, LayoutStoreOptions );

                ShowGroupPanel = showGroupPanel;

                return true;
            }
        }

        /// <summary>
        /// Accepts the bytes if they parse as XML. Otherwise it treats the first four bytes as an
        /// Int32 prefix, replaces layoutStream with the rest, and accepts that if it parses. With
        /// XmlResolver null, no external entities or DTDs are fetched while parsing.
        /// </summary>
        private bool ValidateStream( ref byte[] layoutStream )
        {
            using ( MemoryStream stream = new MemoryStream( layoutStream, false ) )
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load( stream );
                    return true;
                }
                catch ( Exception )
                {
                    try
                    {
                        stream.Position = 0;
                        using ( BinaryReader sr = new BinaryReader( stream ) )
                        {
                            sr.ReadInt32();
                            layoutStream = sr.ReadBytes( (int)stream.Length );
                            using ( MemoryStream newStream = new MemoryStream( layoutStream, false ) )
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.XmlResolver = null;
                                doc.Load( newStream );
                                return true;
                            }
                        }
                    }
                    catch ( Exception )
                    {
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Writes the layout to the registry value named by FQN. System conditions are removed
        /// before the save and added back afterward. It does nothing when FQN is empty or saving is
        /// disabled. Dispose and DataBind(DataTable) call it.
        /// </summary>
        public virtual void SaveLayout()
        {
            if ( String.IsNullOrEmpty( FQN ) )
            {
                return;
            }

            if ( !DataGridViewLayoutStoreOptions.StoreGridLayoutToRegistry )
            {
                return;
            }

            IList<StyleFormatCondition> systemFormatConditions = RemoveSystemFormatConditions();

            GetRKControls().SetValue( FQN, GetLayout() );

            if ( systemFormatConditions.Count > 0 )
            {
                BaseView.FormatConditions.AddRange( systemFormatConditions.ToArray() );
            }
        }

        /// <summary>
        /// Removes and returns the conditions tagged SYSTEMCONDITION. The loop walks backward, so
        /// with system conditions at 0 and 2 and a user condition at 1, it returns [2, 0] and
        /// leaves only the user condition. Adding them back appends them after the user conditions.
        /// </summary>
        public IList<StyleFormatCondition> RemoveSystemFormatConditions()
        {
            IList<StyleFormatCondition> systemFormatConditions = new List<StyleFormatCondition>();
            for ( int i = BaseView.FormatConditions.Count - 1; i >= 0; i-- )
            {
                StyleFormatCondition formatCondition = BaseView.FormatConditions[i];
                if ( formatCondition.Tag is IQGridConditionalFormattingControl.ConditionType
                    && (IQGridConditionalFormattingControl.ConditionType)formatCondition.Tag == IQGridConditionalFormattingControl.ConditionType.SYSTEMCONDITION )
                {
                    systemFormatConditions.Add( BaseView.FormatConditions[i] );
                    BaseView.FormatConditions.RemoveAt( i );
                }
            }
            return systemFormatConditions;
        }

        /// <summary>
        /// Serializes the view with LayoutStoreOptions. System conditions are left out and then
        /// added back, so the returned bytes hold user conditions only.
        /// </summary>
        public byte[] GetLayout()
        {
            using ( MemoryStream layoutStream = new MemoryStream() )
            {
                IList<StyleFormatCondition> systemFormatConditions = RemoveSystemFormatConditions();

                BaseView.SaveLayoutToStream( layoutStream, LayoutStoreOptions );

                if ( systemFormatConditions.Count > 0 )
                {
                    GridView.FormatConditions.AddRange( systemFormatConditions.ToArray() );
                }

                return layoutStream.ToArray();
            }
        }

        /// <summary>
        /// Opens HKEY_CURRENT_USER\Software for writing and creates or opens the settings subkey
        /// under it. Each grid's layout is stored there as a value named by its FQN.
        /// </summary>
        private RegistryKey GetRKControls()
        {
            try
            {
                RegistryKey reg1 = Registry.CurrentUser.OpenSubKey( @"Software", true );
                return reg1.CreateSubKey( ControlConfiguration.RegistryPathControlSettings );
            }
            catch ( Exception excep )
            {
                throw excep;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Saves the layout while the view still exists, then unhooks every view handler, including
        /// RowClick from DisableSelection. After that it disposes the view, the base control and
        /// both context menus.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            SaveLayout();

            if ( _gridView != null )
            {
                _gridView.RowClick -= GridView_RowClick;
                _gridView.CustomDrawCell -= new RowCellCustomDrawEventHandler( GridView_CustomDrawCell );
                _gridView.CustomDrawGroupRow -= new RowObjectCustomDrawEventHandler( GridView_CustomDrawGroupRow );
                _gridView.StartGrouping -= new EventHandler( GridView_StartGrouping );
                _gridView.SelectionChanged -= new SelectionChangedEventHandler( GridView_SelectionChanged );
                _gridView.FocusedRowChanged -= new FocusedRowChangedEventHandler( GridView_FocusedRowChanged );
                _gridView.CustomSummaryExists -= new DevExpress.Data.CustomSummaryExistEventHandler( GridView_CustomSummaryExists );
                _gridView.CustomSummaryCalculate -= new DevExpress.Data.CustomSummaryEventHandler( GridView_CustomSummaryCalculate );
                _gridView.ShownEditor -= new EventHandler( GridView_ShownEditor );
                _gridView.ShowCustomizationForm -= new EventHandler( GridView_ShowCustomizationForm );
                _gridView.CellValueChanged -= new CellValueChangedEventHandler( GridView_CellValueChanged );
                _gridView.ShowingEditor -= GridView_ShowingEditor;
                _gridView.ShownEditor -= ShowRibbonEdit;
                _gridView.HiddenEditor -= CloseRibbonEdit;
                _gridView.EndGrouping -= new EventHandler( GridView_EndGrouping );
                _gridView.Dispose();
                _gridView = null;
            }

            base.Dispose( disposing );
            _currentView = null;

            if ( this.ContextMenu != null )
            {
                this.ContextMenu.Dispose();
            }
            this.ContextMenu = null;

            if ( this.ContextMenuStrip != null && !this.ContextMenuStrip.IsDisposed )
            {
                this.ContextMenuStrip.Dispose();
            }
            this.ContextMenuStrip = null;

            RibbonFormatTab = null;
        }

        #endregion

        /// <summary>
        /// Tries each handle from 0 to DataRowCount - 1 in turn and returns the first match found
        /// by the recursive overload, or null.
        /// </summary>
        protected int? FindRowHandle( Keys keys )
        {
            for ( int i = 0; i < BaseView.DataRowCount; i++ )
            {
                int? rowHandle = FindRowHandle( keys, i );

                if ( rowHandle != null )
                {
                    return rowHandle;
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as the key overload, matching on a primary key instead of a letter.
        /// </summary>
        protected int? FindRowHandle( Guid primaryKey )
        {
            for ( int i = 0; i < BaseView.DataRowCount; i++ )
            {
                int? rowHandle = FindRowHandle( primaryKey, i );

                if ( rowHandle != null )
                {
                    return rowHandle;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches group rows depth-first through their children and matches data rows by
        /// PrimaryKeyValue. Returns the data row's handle, or null.
        /// </summary>
        protected int? FindRowHandle( Guid primaryKey, int rowHandle )
        {
            if ( IsGroupRow( rowHandle ) )
            {
                for ( int i = 0; i < GetChildRowCount( rowHandle ); i++ )
                {
                    int innerRowHandle = GetChildRowHandle( rowHandle, i );

                    int? index = FindRowHandle( primaryKey, innerRowHandle );

                    if ( index != null )
                    {
                        return index;
                    }
                }
            }
            else
            {
                BusinessObject bo = BaseView.GetRow( rowHandle ) as BusinessObject;

                if ( bo != null && bo.PrimaryKeyValue == primaryKey )
                {

                    return rowHandle;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches a data row when the business object's ToString text starts with the key's name,
        /// ignoring case. Keys.M matches "Miller" and "mail".
        /// </summary>
        protected int? FindRowHandle( Keys keys, int rowHandle )
        {
            if ( IsGroupRow( rowHandle ) )
            {
                for ( int i = 0; i < GetChildRowCount( rowHandle ); i++ )
                {
                    int innerRowHandle = GetChildRowHandle( rowHandle, i );

                    int? index = FindRowHandle( keys, innerRowHandle );

                    if ( index != null )
                    {
                        return index;
                    }
                }
            }
            else
            {
                BusinessObject bo = BaseView.GetRow( rowHandle ) as BusinessObject;

                if ( bo != null )
                {
                    string description = "" + bo;

                    if ( !String.IsNullOrEmpty( description ) && description.ToLower().StartsWith( keys.ToString().ToLower() ) )
                    {

                        return rowHandle;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Virtual hooks for the row searches, so derived grids can supply their own row structure.
        /// </summary>
        protected virtual bool IsGroupRow( int rowHandle )
        {
            return GridView.IsGroupRow( rowHandle );
        }

        protected virtual int GetChildRowHandle( int rowHandle, int index )
        {
            return GridView.GetChildRowHandle( rowHandle, index );
        }

        protected virtual int GetChildRowCount( int rowHandle )
        {
            return GridView.GetChildRowCount( rowHandle );
        }

        /// <summary>
        /// Collects each expanded group row and the group rows above it, with duplicates removed, so
        /// SetViewState can expand them again.
        /// </summary>
        private int[] GetExpandedRows()
        {
            // Walks the visible rows only, so groups hidden inside a collapsed parent are not
            // recorded.
            List<int> expandedrows = new List<int>();

            for ( int i = 0; i < GridView.RowCount; i++ )
            {
                int handle = GridView.GetVisibleRowHandle( i );

                if ( GridView.IsGroupRow( handle ) && GridView.GetRowExpanded( handle ) )
                {
                    var parents = GetParentRows( handle );

                    expandedrows.Add( handle );
                    expandedrows.AddRange( parents );
                }
            }

            return expandedrows.Distinct().ToArray();
        }

        /// <summary>
        /// Returns the parent chain of a row, nearest parent first, walking up until
        /// GetParentRowHandle returns InvalidRowHandle.
        /// </summary>
        private int[] GetParentRows( int rowHandle )
        {
            var parents = new List<int>();

            int parent = GridView.GetParentRowHandle( rowHandle );

            if ( parent != GridView.InvalidRowHandle )
            {
                if ( !parents.Contains( parent ) )
                {
                    parents.Add( parent );
                }

                foreach ( var row in GetParentRows( parent ) )
                {
                    if ( !parents.Contains( row ) )
                    {
                        parents.Add( row );
                    }
                }
            }

            return parents.ToArray();
        }

        public void DeleteRow( BusinessObject businessObject )
        {
            DeleteRow( businessObject.PrimaryKeyValue );
        }

        /// <summary>
        /// Deletes the row with this key from the view. It does nothing when the key is not found.
        /// Card views use their own DeleteRow.
        /// </summary>
        public void DeleteRow( Guid businessObjectId )
        {
            int? rowHandle = this.FindRowHandle( businessObjectId );

            if ( rowHandle != null )
            {
                if ( BaseView is IQCardView )
                {
                    ( BaseView as IQCardView ).DeleteRow( rowHandle.Value );
                }
                else
                {
                    GridView.DeleteRow( rowHandle.Value );

                }
            }
        }

        public void DisableSelection()
        {
            DisableSelection( true );
        }

        /// <summary>
        /// Hides the focus rectangle and focused-row appearance, and raises SelectionChanged. While
        /// selection is disabled, GetSelectedBusinessObjects returns an empty list. With
        /// selectOnClick true, the next row click calls EnableSelection.
        /// </summary>
        public void DisableSelection( bool selectOnClick )
        {
            try
            {
                GridView.FocusRectStyle = DrawFocusRectStyle.None;
                GridView.OptionsSelection.EnableAppearanceFocusedCell = false;
                GridView.OptionsSelection.EnableAppearanceFocusedRow = false;

                GridView.OptionsSelection.EnableAppearanceHideSelection = true;

                OnSelectionChanged();
            }
            finally
            {
                if ( selectOnClick )
                {
                    GridView.RowClick += GridView_RowClick;
                }
            }
        }

        private void GridView_RowClick( object sender, RowClickEventArgs e )
        {
            this.EnableSelection();
        }

        /// <summary>
        /// Restores the focused-row appearance and cell focus rectangle, raises SelectionChanged,
        /// and stops listening for the row click that re-enables selection.
        /// </summary>
        public void EnableSelection()
        {
            try
            {
                GridView.OptionsSelection.EnableAppearanceFocusedRow = true;
                GridView.OptionsSelection.EnableAppearanceHideSelection = true;

                GridView.FocusRectStyle = DrawFocusRectStyle.CellFocus;

                OnSelectionChanged();
            }
            finally
            {
                GridView.RowClick -= GridView_RowClick;
            }
        }

        public void ClearColumnsFilter()
        {
            GridView.ClearColumnsFilter();
        }

        public virtual void ClearGridColumns()
        {
            GridView.Columns.Clear();
        }

        /// <summary>
        /// Exports to the file chosen in the dialog. The format comes from the extension,
        /// capitalised to match an ExportTarget name: "report.xlsx" gives "Xlsx". An extension with
        /// no matching name exports nothing.
        /// </summary>
        public void Export()
        {
            using ( SaveFileDialog exportDialog = new SaveFileDialog() )
            {
                exportDialog.Filter = ResourceManager.GetString( "GRID_EXPORT_FILE_FILTER" );

                if ( exportDialog.ShowDialog() == DialogResult.OK )
                {
                    FileInfo saveInfoFile = new FileInfo( exportDialog.FileName );

                    String fileExtension = saveInfoFile.Extension.Replace( ".", string.Empty );
                    fileExtension = char.ToUpper( fileExtension[0] ) + fileExtension.Substring( 1 ).ToLower();

                    if ( Enum.IsDefined( typeof( ExportTarget ), fileExtension ) )
                    {
                        ExportTarget target = (ExportTarget)Enum.Parse( typeof( ExportTarget ), fileExtension );

                        GridView.Export( target, saveInfoFile.FullName );
                    }
                }
            }
        }

        public void SetLockedImage( bool access, bool modify )
        {
        }

        /// <summary>
        /// An ArgumentException raised while painting the background is swallowed, so painting
        /// continues.
        /// </summary>
        protected override void OnPaintBackground( PaintEventArgs e )
        {
            try
            {
                base.OnPaintBackground( e );
            }
            catch ( ArgumentException )
            {
            }
        }

        /// <summary>
        /// Raises LinkItemClicked with the focused row's business object, or with null if that row
        /// is not one.
        /// </summary>
        private void OpenLink_ButtonClick( object sender, EventArgs e )
        {
            if ( LinkItemClicked != null )
            {
                BusinessObject item = GridView.GetRow( GridView.FocusedRowHandle ) as BusinessObject;

                LinkItemClicked( item );
            }
        }

        private void ButtonEdit_ButtonClick( object sender, ButtonPressedEventArgs e )
        {
            if ( ButtonItemClicked != null )
            {
                // The event is raised unless the button's image has Tag false. This matches the
                // buttons hidden by GridView_CustomDrawCell and GridView_ShownEditor.
                if ( e.Button == null || e.Button.Image == null || ( e.Button.Image.Tag is bool ? (bool)e.Button.Image.Tag : true ) )
                {
                    BusinessObject item = GridView.GetRow( GridView.FocusedRowHandle ) as BusinessObject;

                    ButtonItemClicked( item, e.Button );
                }
            }
        }

        /// <summary>
        /// Calls the base validation directly, bypassing this class's OnValidating override and its
        /// ribbon-tab condition.
        /// </summary>
        private void ColumnEdit_EditValueChanged( object sender, EventArgs e )
        {
            base.OnValidating( new CancelEventArgs() );
        }

        /// <summary>
        /// Raises EditorItemClicked with the focused row's business object.
        /// </summary>
        private void ColumnEdit_Click( object sender, EventArgs e )
        {
            if ( EditorItemClicked != null )
            {
                BusinessObject item = GridView.GetRow( GridView.FocusedRowHandle ) as BusinessObject;
                EditorItemClicked( item );
            }
        }

        /// <summary>
        /// Finds the first group, in visible order, whose trimmed display text equals the trimmed
        /// name. It expands that group and selects its first child row. A null name is treated as
        /// empty, and nothing happens when the grid is not grouped.
        /// </summary>
        public void ExpandGroupByName( string displayName )
        {
            if ( GridView.GroupCount > 0 )
            {
                displayName = (displayName ?? String.Empty);

                for ( int i = 0; i < GridView.RowCount; i++ )
                {
                    int handle = GridView.GetVisibleRowHandle( i );

                    // A visible data row is checked through its parent group, so groups that are
                    // already expanded can also be found.
                    if ( GridView.IsDataRow( handle ) )
                    {
                        handle = GridView.GetParentRowHandle( handle );
                    }

                    if ( GridView.IsGroupRow( handle ) )
                    {
                        if ( (GridView.GetGroupRowDisplayText( handle ) ?? String.Empty).Trim() == displayName.Trim() )
                        {
                            GridView.ExpandGroupRow( handle );
                            GridView.ClearSelection();
                            int row = GridView.GetChildRowHandle( handle, 0 );

                            GridView.SelectRow( row );
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the registry value name and resource prefix directly. It must be called before a
        /// layout is loaded or saved to take effect for that call.
        /// </summary>
        public void SetFQN( string fqn )
        {
            _fqn = fqn;
        }

        /// <summary>
        /// With the custom cursor on, the default cursors are used only for effects other than
        /// Copy, which leaves the Copy cursor to the caller.
        /// </summary>
        protected override void OnGiveFeedback( GiveFeedbackEventArgs gfbevent )
        {
            base.OnGiveFeedback( gfbevent );

            if ( UseCustomDragCursor )
            {
                gfbevent.UseDefaultCursors = ( gfbevent.Effect != DragDropEffects.Copy );
            }
        }

        /// <summary>
        /// When AllowDrag is on and the left button is held over a row cell, starts dragging the
        /// primary keys of the selected objects. ObjectType ends up as the type of the last item.
        /// No items gives DragDropEffects.None, and StartDragItems handlers can change the effect.
        /// </summary>
        protected override void OnMouseMove( MouseEventArgs ev )
        {
            base.OnMouseMove( ev );

            if ( !this.AllowDrag )
                return;

            if ( MouseButtons != MouseButtons.Left )
                return;

            if ( AllowRowDrag( ev.Location ) )
            {
                var selectedBusinessObjects = GetSelectedBusinessObjects<BusinessObject>();
                var dragList = new DragDropList();

                foreach ( IBusinessObject businessObject in selectedBusinessObjects )
                {
                    dragList.Add( businessObject.PrimaryKeyValue );
                    dragList.ObjectType = businessObject.GetType();
                }

                var effect = ( dragList.Count > 0 ? DefaultDragDropOperation : DragDropEffects.None );

                if ( StartDragItems != null )
                {
                    IQDataGridViewDragEventArgs dragArgs = new IQDataGridViewDragEventArgs( dragList, effect );

                    StartDragItems( dragList, dragArgs );
                    effect = dragArgs.Effect;
                }

                DoDragDrop( dragList, effect );
            }
        }

        /// <summary>
        /// Dragging is allowed only when no other drag is active, according to DragController, and
        /// the point is inside a row cell.
        /// </summary>
        protected virtual bool AllowRowDrag( Point dragLocation )
        {
            GridHitInfo hitInfo = GridView.CalcHitInfo( dragLocation );

            return DragController.DragObject == null && hitInfo.InRowCell;
        }

        /// <summary>
        /// Only non-negative row handles, which are data rows, yield an object. Group rows and
        /// empty space return default(T).
        /// </summary>
        public virtual T GetBusinessObjectAt<T>( Point point ) where T : BusinessObject
        {
            GridHitInfo hitInfo = GridView.CalcHitInfo( point );

            if ( hitInfo.InRow && hitInfo.RowHandle >= 0 )
            {
                return GridView.GetRow( hitInfo.RowHandle ) as T;
            }

            return default( T );
        }

        public void CloseEditor()
        {
            BaseView.CloseEditor();
        }

        /// <summary>
        /// USERCONDITION keeps the new condition in saved layouts. With extended true it starts as
        /// an expression condition.
        /// </summary>
        public void NewConditionalFormatting( bool extended )
        {
            StyleFormatCondition newCondition = new StyleFormatCondition();
            newCondition.Tag = IQGridConditionalFormattingControl.ConditionType.USERCONDITION;
            if ( extended )
            {
                newCondition.Condition = FormatConditionEnum.Expression;
            }
            this.ShowConditionalFormatting( newCondition );
        }

        /// <summary>
        /// Adds the condition to the view if it is not there yet. Optionally shows the side panel
        /// bound to it; SendToBack changes its docking order relative to sibling controls.
        /// </summary>
        public void ShowConditionalFormatting( StyleFormatCondition condition, bool openSidePanel = true )
        {
            if ( !GridView.FormatConditions.Contains( condition ) )
            {
                GridView.FormatConditions.Add( condition );
            }

            if ( openSidePanel )
            {
                FormattingSidePanel.Condition = condition;
                FormattingSidePanel.Visible = true;
                FormattingSidePanel.SendToBack();
            }
        }

        public object GetRow( int row )
        {
            return BaseView.GetRow( row );
        }

        public virtual int[] GetSelectedRows()
        {
            return GridView.GetSelectedRows();
        }

        /// <summary>
        /// Gathers the items that the current filter leaves visible. A collapsed group contributes
        /// all of its data rows, while an expanded group is skipped because its rows appear as
        /// visible rows themselves.
        /// </summary>
        public BusinessObjectList<T> GetFilteredItems<T>() where T : BusinessObject
        {
            BusinessObjectList<T> items = new BusinessObjectList<T>();

            for ( int i = 0; i < GridView.RowCount; i++ )
            {
                int handle = GridView.GetVisibleRowHandle( i );

                if ( GridView.IsGroupRow( handle ) )
                {
                    if ( !GridView.GetRowExpanded( handle ) )
                    {
                        items.AddRange( GetItemsInGroup<T>( handle ) );
                    }
                }
                else
                {
                    items.Add( (T)GridView.GetRow( handle ) );
                }
            }

            return items;
        }

        /// <summary>
        /// Collects every data row under a group, recursing into nested groups.
        /// </summary>
        private BusinessObjectList<T> GetItemsInGroup<T>( int groupRowHandle ) where T : BusinessObject
        {
            BusinessObjectList<T> items = new BusinessObjectList<T>();

            for ( int i = 0; i < GridView.GetChildRowCount( groupRowHandle ); i++ )
            {
                int rowHandle = GridView.GetChildRowHandle( groupRowHandle, i );

                if ( GridView.IsGroupRow( rowHandle ) )
                {
                    items.AddRange( GetItemsInGroup<T>( rowHandle ) );
                }
                else
                {
                    items.Add( (T)GridView.GetRow( rowHandle ) );
                }
            }

            return items;
        }


        /// <summary>
        /// Turns the note mode on first, because doing so resets the text, and then sets the
        /// caller's text.
        /// </summary>
        public void ShowGridNoteLabel( string noteText )
        {
            IQAppDomain.Invoke( new Action( () =>
                {
                    NothingFoundMode = true;
                    NothingFoundText.Text = noteText;
                }
                ) );
        }

        public void HideNoteLabel()
        {
            IQAppDomain.Invoke( new Action( () => NothingFoundMode = false ) );
        }

        /// <summary>
        /// Uses the current view info, so cells scrolled out of view have empty bounds and give
        /// false.
        /// </summary>
        public bool IsCellOnScreen( int rowHandle, GridColumn column )
        {
            if ( GetCellRect( rowHandle, column ).IsEmpty )
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private Rectangle GetCellRect( int rowHandle, GridColumn column )
        {
            GridViewInfo gvi = (GridViewInfo)GridView.GetViewInfo();
            GridCellInfo cell = gvi.GetGridCellInfo( rowHandle, column );

            if ( cell != null )
            {
                return cell.Bounds;
            }
            else
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Maps each condition to a readable caption, using the view's own conditions when none are
        /// passed.
        /// </summary>
        public Dictionary<StyleFormatCondition, String> GetFormatConditions( StyleFormatConditionCollection formatConditions = null )
        {
            if ( formatConditions == null )
            {
                formatConditions = GridView.FormatConditions;
            }

            Dictionary<StyleFormatCondition, String> styles = new Dictionary<StyleFormatCondition, string>();

            foreach ( StyleFormatCondition condition in formatConditions )
            {
                var conditionResult = GetConditionCaption( condition );
                styles.Add( condition, conditionResult );
            }
            return styles;
        }

        /// <summary>
        /// Builds one of three caption shapes: a column and value for simple operators, a column
        /// and two values joined by CONDITION_AND for Between and NotBetween, and the expression
        /// text with field names replaced by captions. Between on Amount with 10 and 20 reads
        /// "[Amount] " + the operator text + " 10 " + the AND text + " 20".
        /// </summary>
        private String GetConditionCaption( StyleFormatCondition condition )
        {
            String conditionResult = String.Empty;
            FormatConditionEnum conditionEnum = condition.Condition;
            String formatCondition = null;

            if ( conditionEnum != FormatConditionEnum.Between && conditionEnum != FormatConditionEnum.NotBetween )
            {
                if ( conditionEnum != FormatConditionEnum.Expression )
                {
                    if ( condition.ApplyToRow )
                    {
                        conditionResult += "[" + ResourceManager.GetString( "CONDITION_ALL_COLUMNS" ) + "] - ";
                    }

                    if ( condition.Column != null )
                    {
                        conditionResult += "[" + condition.Column.Caption + "] ";
                    }

                    conditionResult += ResourceManager.GetString( "CONDITION_" + condition.Condition ) + " " + (condition.Value1 ?? String.Empty);
                }
                else
                {
                    if ( condition.ApplyToRow )
                    {
                        conditionResult += "[" + ResourceManager.GetString( "CONDITION_ALL_COLUMNS" ) + "] - ";
                    }

                    if ( condition.Column != null )
                    {
                        conditionResult += "[" + condition.Column.Caption + "] ";
                    }

                    formatCondition = (condition.Expression != null ? String.Copy( condition.Expression ) : String.Empty);

                    // Splitting on both brackets puts bracketed names at the odd indexes. "[Qty] >
                    // 5" splits into "", "Qty" and " > 5", and with a column captioned Quantity
                    // this becomes "[Quantity] > 5".
                    String[] splitFormatCondition = formatCondition.Split( new char[] { '[', ']' } );

                    for ( int i = 0; i < splitFormatCondition.Length; i++ )
                    {
                        if ( i % 2 == 1 )
                        {
                            foreach ( GridColumn column in GridView.Columns )
                            {
                                if ( column.FieldName == splitFormatCondition[i] )
                                {
                                    // The field name is used as a regex pattern, and every
                                    // occurrence in the expression is replaced.
                                    formatCondition = Regex.Replace( formatCondition, splitFormatCondition[i], column.Caption );
                                    break;
                                }
                            }
                        }
                    }

                    conditionResult += formatCondition;
                }
            }
            else
            {
                if ( condition.ApplyToRow )
                {
                    conditionResult += "[" + ResourceManager.GetString( "CONDITION_ALL_COLUMNS" ) + "] - ";
                }

                if ( condition.Column != null )
                {
                    conditionResult += "[" + condition.Column.Caption + "] ";
                }

                object value1 = (condition.Value1 != null ? condition.Value1 : String.Empty);
                object value2 = (condition.Value2 != null ? condition.Value2 : String.Empty);

                conditionResult += ResourceManager.GetString( "CONDITION_" + condition.Condition ) + " " + value1 + " " + ResourceManager.GetString( "CONDITION_AND" ) + " " + value2;
            }
            return conditionResult;
        }

        /// <summary>
        /// Found through FindForm the first time the form is an IQView, and cached from then on.
        /// OnCreateControl skips applying the skin when this is non-null.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Bindable( false )]
        public IQView CurrentView
        {
            get
            {
                if ( _currentView == null )
                {
                    IQView i = FindForm() as IQView;

                    if ( i != null )
                    {
                        _currentView = i.CurrentView;
                    }
                }

                return _currentView;
            }
        }
        /// <summary>
        /// Makes the view read-only and disables the whole control. Unlock reverses both.
        /// </summary>
        public virtual void Lock()
        {
            GridView.OptionsBehavior.ReadOnly = true;
            this.Enabled = false;
        }
        public virtual void Unlock()
        {
            GridView.OptionsBehavior.ReadOnly = false;
            this.Enabled = true;
        }
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// RowDoubleClick is raised with this control as the sender and the hit test at the mouse
        /// position.
        /// </summary>
        public delegate void RowDoubleClickHandler( object sender, RowDoubleClickedEventArgs args );
        public delegate void EditorItemClickedHandler( BusinessObject businessObject );
        public delegate void LinkItemClickedHandler( BusinessObject businessObject );
        public delegate void ButtomItemClickedHandler( BusinessObject businessObject, EditorButton buttonEdit );
        public delegate void StartDragItemsHandler( object sender, IQDataGridViewDragEventArgs args );

        /// <summary>
        /// Raised with BaseView, not this control, as the sender.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;
        public event RowDoubleClickHandler RowDoubleClick;
        public event EditorItemClickedHandler EditorItemClicked;
        public event LinkItemClickedHandler LinkItemClicked;
        /// <summary>
        /// Raised with the focused row's business object and the pressed button, unless the
        /// button's image is tagged false.
        /// </summary>
        public event ButtomItemClickedHandler ButtonItemClicked;
        /// <summary>
        /// Handlers receive the list of dragged keys and may change the drag effect before the drag
        /// starts.
        /// </summary>
        public event StartDragItemsHandler StartDragItems;

        /// <summary>
        /// Reads and discards the value of each visible column's property on the first item only.
        /// Custom expand columns read CustomExpands instead. It does nothing for an empty or null
        /// list.
        /// </summary>
        [DoNotObfuscate]
        private void AccessVisibleProperties<T>(BusinessObjectList<T> businessObjectList) where T : BusinessObject
        {
            if (GridView == null || GridView.VisibleColumns == null)
                return;

            var item = businessObjectList?.FirstOrDefault();
            if (item == null)
                return;

            var type = item.GetType();

            var columns = GridView.VisibleColumns.ToList();

            columns.ForEach(c =>
            {
                if (c is IQCustomExpandGridColumn)
                {
                    // The value is discarded; only the read itself happens here.
                    _ = item.CustomExpands;
                }
                else if (c is IQGridColumn)
                {
                    PropertyInfo propInfo = null;
                    if (type != null)
                        propInfo = type.GetProperty(c.FieldName);
                    if (propInfo != null)
                        propInfo.GetValue(item);
                }
            });
        }
    }
}
