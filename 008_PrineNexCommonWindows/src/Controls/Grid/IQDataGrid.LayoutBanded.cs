using System.Collections.Generic;

namespace PrineNex.Common.Windows.Controls.Grid
{
   /// <summary>
   /// BandedGridView Customizations so that columns appear in blocks of DOs on resizing.
   /// </summary>
   public class IQBandedGridViewDefaultLayout : IQDataGridViewDefaultLayout
   {
      #region Fields
      private List<System.Tuple<string, string>> _bandColumns;
      #endregion
	   #region Properties

		/// <summary>
		/// Returns a list of 2-tuples that identity which columns go in bands.
		/// First element = column.FieldName, second element = band.Caption to which it belongs.
		/// </summary>
		private List<System.Tuple<string, string>> BandColumns { get { return _bandColumns ?? (_bandColumns = new List<System.Tuple<string, string>>()); } }

      #endregion

	   #region Public Methods
		/// <summary>
      /// Establishes the relation between a column and a band. This will restrict the number of columns shown per band (based on the gridView.OptionsView.BandColumnsPerBand value) 
      /// and the way these bands will be hidden and shown when expanding or collapsing the grid width.
      /// </summary>
      /// <param name="columnName">The name of the column (column.FieldName).</param>
      /// <param name="bandName">The name of the band (band.Caption) to which the column will be added.</param>
      public void AddBandRelation(string columnName, string bandName)
      {
         System.Tuple<string, string> columnBand = new System.Tuple<string,string>(columnName, bandName);
         this.BandColumns.Add(columnBand);
      }
		#endregion

		#region Internal Methods
		/// <summary>
		/// Gets the name of the band to which the column defined will be added.
		/// </summary>
		/// <param name="columnName">Name of the column (column.FieldName) to identify in the band relation that has been established using the AddBandRelation method.</param>
		/// <returns>The name of the band (band.Caption) to which the column identified will be added.</returns>
		internal string GetBandName(string columnName)
      {
         // Only the first matching relation counts, so a later AddBandRelation for the same column
         // has no effect. Unmapped columns give null.
         System.Tuple<string, string> columnBand = this.BandColumns.Find((System.Tuple<string, string> column) => column.Item1 == columnName);
         if (columnBand != null)
            return  columnBand.Item2;

         return null;
      }
		#endregion
   }
}
