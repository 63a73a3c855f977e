using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Columns.Serialization;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using System.ComponentModel;
using PrineNex.Common.Windows.Controls.Grid;

namespace PrineNex.Common.Windows.Controls.Grid
{
	/// <summary>
	/// Store and load layout
	/// </summary>
	public class IQDataGridViewLayoutStoreOptions
   {
      /// <summary>
      /// Creates options with layout loading and storing enabled
      /// </summary>
      public IQDataGridViewLayoutStoreOptions()
      {
         LoadGridLayoutFromRegistry = true;
         StoreGridLayoutToRegistry = true;
      }

      #region Properties
      /// <summary>
      /// Should the grid's layout be loaded from the registry
      /// </summary> 
      [DefaultValue(true)]
      public bool LoadGridLayoutFromRegistry { get; set; }

      /// <summary>
      /// Should the grid's layout be stored to the registry
      /// </summary>
      [DefaultValue(true)]
      public bool StoreGridLayoutToRegistry { get; set; }
		#endregion
   }
}
