using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraCharts;
using DevExpress.XtraLayout;
using PrineNex.Common.Data.BusinessObjects.MetaData;


namespace PrineNex.Common.Windows.Controls.Grid
{
	/// <summary>
	/// The layout holds LayoutControlItem instances, so serializing it needs those to be
	/// serializable as well.
	/// </summary>
	[Serializable]
	public class IQCardGridViewDefaultLayout
	{
		private List<Tuple<string, LayoutControlItem>> _cardColumns;

		public string CardImage
		{
			get;
			private set;
		}

		public string CardCaption
		{
			get;
			private set;
		}

        

		/// <summary>
		/// Created on first access, so a layout with no added columns never carries a null list.
		/// </summary>
		private List<Tuple<string, LayoutControlItem>> CardColumns
		{
			get
			{
				if (_cardColumns == null)
				{
					_cardColumns = new List<Tuple<string, LayoutControlItem>>();
				}

				return _cardColumns;
			}
		}

        /// <summary>
        /// Setzt spalte die als Caption im IQCardView angezeigt wird
        /// </summary>
        /// <param name="columnName"></param>
        public void SetCardCaption(string columnName)
        {
            CardCaption = columnName;
        }

		/// <summary>
		/// Setzt spalte die als Bildspalte angezeigt wird
		/// </summary>
		/// <param name="columnName"></param>
		public void SetCardImage(string columnName)
		{
			CardImage = columnName;
		}

		/// <summary>
		/// Fügt der Cardview eine spalte und deren Layout hinzu.
		/// </summary>
		/// <param name="columnName"></param>
		/// <param name="cardLayout"></param>
		public void AddCardColumn(string columnName, LayoutControlItem cardLayout)
		{
			// Duplicate names are allowed; GetLayout returns only the first one added.
			CardColumns.Add(new Tuple<string, LayoutControlItem>(columnName, cardLayout));
		}
		
		internal LayoutControlItem GetLayout(string promptName)
		{
			// The match is case-sensitive and returns null when the name was never added.
			Tuple<string, LayoutControlItem> persistentDistrict = CardColumns.FirstOrDefault(c => c.Item1 == promptName);

			if (persistentDistrict == null)
			{
				return null;
			}

			return persistentDistrict.Item2;
		}
		
		internal IEnumerable<LayoutControlItem> GetAllLayouts()
		{
			return CardColumns.Select(column => column.Item2);
		}
	}
}
