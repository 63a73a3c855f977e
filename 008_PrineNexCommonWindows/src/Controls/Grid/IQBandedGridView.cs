/*
 * Hosts a DevExpress banded grid as the control's main view and fills it from a list of business
 * objects. DataBind rebuilds columns, bands and format conditions only on first use or when the
 * currency symbol or resource culture has changed, and then always rebinds the data. Columns come
 * from properties that carry PromptNameAttribute. The default layout object decides which of them
 * are skipped, shown, placed, sized and banded. The view is built lazily on first access, and the
 * constructor triggers that access.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.Data.Filtering;
using PrineNex.Common.Data;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Threading;
using PrineNex.Common.Resources;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Controls.Grid
{
	public class IQBandedGridView : IQDataGridView, IIQControl
	{
		/// <summary>
		/// Created on the first read of BandedGridView and reused afterwards, so its option setup
		/// and event wiring happen once.
		/// </summary>
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridView _bandedGridView;

		/// <summary>
		/// Hands the banded view to base-class code that works on BaseView; reading it creates the
		/// view if needed.
		/// </summary>
		protected override BaseView BaseView
		{
			get
			{
				return BandedGridView;
			}
		}

		public DevExpress.XtraGrid.Views.BandedGrid.BandedGridView BandedGridView
		{
			get
			{
				if ( _bandedGridView == null )
				{
					// The options below make the view read-only and single-select, with no group
					// panel, find panel, menus, band moving or detail tabs. Automatic column
					// population is off, so only AssignColumns adds columns.
					_bandedGridView = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView(this);
					_bandedGridView.FocusRectStyle = DrawFocusRectStyle.None;
					_bandedGridView.OptionsLayout.StoreAllOptions = false;
					_bandedGridView.OptionsLayout.StoreAppearance = false;
					_bandedGridView.OptionsLayout.StoreDataSettings = false;
					_bandedGridView.OptionsLayout.StoreVisualOptions = false;
					_bandedGridView.OptionsLayout.Columns.StoreAllOptions = false;
					_bandedGridView.OptionsLayout.Columns.StoreAppearance = false;
					_bandedGridView.OptionsLayout.Columns.StoreLayout = false;
					_bandedGridView.OptionsBehavior.AutoPopulateColumns = false;
					_bandedGridView.OptionsBehavior.Editable = false;
					_bandedGridView.OptionsBehavior.AllowIncrementalSearch = false;
					_bandedGridView.OptionsFilter.AllowFilterIncrementalSearch = false;
					_bandedGridView.OptionsFind.AllowFindPanel = false;
					_bandedGridView.OptionsView.ShowIndicator = false;
					_bandedGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
					_bandedGridView.OptionsSelection.EnableAppearanceFocusedRow = false;
					_bandedGridView.OptionsSelection.MultiSelect = false;
					_bandedGridView.OptionsSelection.EnableAppearanceHideSelection = true;
					_bandedGridView.OptionsCustomization.AllowGroup = false;
					_bandedGridView.OptionsView.ShowGroupPanel = false;
                    _bandedGridView.OptionsMenu.EnableColumnMenu = false;
                    _bandedGridView.OptionsMenu.EnableFooterMenu = false;
                    _bandedGridView.OptionsMenu.EnableGroupPanelMenu = false;
					_bandedGridView.OptionsCustomization.AllowChangeColumnParent = false;
					_bandedGridView.OptionsCustomization.AllowBandMoving = false;
					_bandedGridView.OptionsDetail.ShowDetailTabs = false;
					_bandedGridView.OptionsDetail.EnableMasterViewMode = false;					
					// Subscribed inside the null check, so the handler is attached only once per
					// view.
					_bandedGridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(GridView_CustomDrawCell);
				}
				return _bandedGridView;
			}
		}

		public IQBandedGridView()
			: base(false)
		{
			// Assigning MainView forces creation of the banded view and makes it the view the
			// control displays.
			MainView = BandedGridView;
		}

		public void DataBind<T>(BusinessObjectList<T> businessObjectList, IQBandedGridViewDefaultLayout defaultLayout, IQDataGridViewFormat formatting) where T : BusinessObject
		{
			IQAppDomain.Invoke( () =>
			{
				// Captions and formats depend on resources. Columns are therefore rebuilt when
				// none exist yet or when the cached currency symbol or culture name differs from
				// IQResourceManager. For example, a switch from de-DE to en-US triggers a full
				// rebuild on the next call; otherwise only the data is refreshed.
				if (BandedGridView.Columns.Count == 0 ||
					_currencySymbol != IQResourceManager.CurrencySymbol || 
					_resourceCulture != IQResourceManager.CurrentCulture.Name)
				{
					_currencySymbol = IQResourceManager.CurrencySymbol;
					_resourceCulture = IQResourceManager.CurrentCulture.Name;

					try
					{
						// The finally block guarantees the EndUpdate that matches this BeginUpdate
						// even if building throws, so the view is not left locked.
						BandedGridView.BeginUpdate();

						BandedGridView.FormatConditions.Clear();
						BandedGridView.Columns.Clear();

						AssignColumns<T>(defaultLayout);
						// Runs after the columns exist, so a stored layout can apply to them, and
						// before formatting, so formatting is applied last.
						LoadLayout();

						if (formatting != null)
						{
							foreach (DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn column in BandedGridView.Columns)
							{
								formatting.Apply(column);
							}

							// Each condition's Tag holds the name of its target column. A
							// condition is bound and added only when a column by that name exists
							// in the rebuilt view.
							foreach (StyleFormatCondition condition in formatting.FormatConditions)
							{
								DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn column = BandedGridView.Columns[condition.Tag as string];
								if (column != null)
								{
									condition.Column = column;
									BandedGridView.FormatConditions.Add(condition);
								}
							}
						}
					}
					finally
					{
						BandedGridView.EndUpdate();
					}
				}

				// Runs on every call, whether or not the columns were rebuilt.
				RefreshDataSource(businessObjectList);
			});
		}

		private void AssignColumns<T>(IQBandedGridViewDefaultLayout defaultLayout) where T : BusinessObject
		{
			BusinessObjectMetaData metadata = new BusinessObjectMetaData( typeof( T ) );			
			foreach (System.Reflection.PropertyInfo property in metadata.PropertyInfos)
			{
				var attribute = Attribute.GetCustomAttribute( property, typeof( PromptNameAttribute ) ) as PromptNameAttribute;
				if ( attribute != null )
				{
					string columnName = attribute.Name;
					// Names ending in "id" in any casing, such as "CustomerId" or "CustomerID",
					// never get a column, and neither do names the layout marks as ignored.
					if ( !defaultLayout.IsIgnoreColumn( columnName ) && !columnName.ToLower().EndsWith( "id" ) )
					{
						DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn column = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
						column.FieldName = columnName;
						column.Name = columnName;
						column.OptionsColumn.AllowShowHide = false;
						column.Visible = defaultLayout.IsDefaultColumn( columnName );

						// The resource key joins FQN, the column name and "Caption" with
						// underscores: FQN "Orders" and column "Total" look up
						// "Orders_Total_Caption".
						string resourceName = String.Concat( FQN, "_", columnName, "_Caption" );
						string caption = ResourceManager.GetString( resourceName );
						if ( OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2013 )
						{
							caption = caption.ToUpper();
						}
						column.Caption = caption;

						int index = defaultLayout.GetDefaultIndex( columnName );
						// A value of -1 means the layout has no default, so the column keeps the
						// index it was created with; the width check below follows the same rule.
						if ( index != -1 )
						{
							column.VisibleIndex = index;
						}

						int width = defaultLayout.GetDefaultWidth( columnName );
						if ( width != -1 )
						{
							column.Width = width;
						}

						// With a sort group name, the column sorts and groups by that other field,
						// and group rows use the "[#image]" format.
						if ( !string.IsNullOrEmpty( attribute.SortGroupName ) )
						{
							column.FieldNameSortGroup = attribute.SortGroupName;
							column.GroupFormat.FormatString = "[#image]";
						}

						string bandName = defaultLayout.GetBandName( columnName );
						// Bands are found by name, so every column mapped to the same band name
						// lands in one band; the first such column creates it.
						var band = BandedGridView.Bands[bandName];
						if ( band == null )
						{
							band = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
							band.Name = bandName;

							string resourceBandName = String.Concat( FQN, "_", bandName, "_Caption" );
							// A single space is the caption when no band resource exists.
							string bandCaption = " ";
							if ( ResourceManager.Contains( resourceBandName ) )
							{
								bandCaption = ResourceManager.GetString( resourceBandName );
							}

							if ( OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2013 )
							{
								bandCaption = bandCaption.ToUpper();
							}

							band.Caption = bandCaption;
							BandedGridView.Bands.Add( band );
						}

						band.Columns.Add( column );
					}
				}
			}
		}

		private void RefreshDataSource<T>(BusinessObjectList<T> businessObjectList) where T : BusinessObject
		{
            NothingFoundMode = false;
            // HintMode is on exactly when no list is given.
            HintMode = businessObjectList == null;

            // Comparing as object checks reference identity. Reassigning the same list is no
            // change, so the parameterless RefreshDataSource re-reads it instead.
            if ((object)this.DataSource == (object)businessObjectList)
            {
                RefreshDataSource();
                return;
            }

            this.DataSource = businessObjectList;
		}
	}
}
