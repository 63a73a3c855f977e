/*
 * Turns a layout stored as XML bytes, with its root at GridEXLayoutFile/RootTable, into a
 * DevExpress grid layout byte array. The constructor parses the bytes once and keeps only the
 * RootTable node. A null node means the input was not recognized. GetDevExpressGridLayout fills a
 * temporary grid with columns and their sort and group settings, then saves that grid's layout.
 * Failures return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;

namespace PrineNex.Common.Windows.Controls.Grid
{
	public class IQDataGridViewLayoutConverter
	{
		private XmlNode _rootTableNode;

		public IQDataGridViewLayoutConverter(byte[] layoutArray)
		{
			using (var ms = new MemoryStream(layoutArray, false))
			{

				// Any parse failure leaves _rootTableNode null, so IsJanusLayout reports false and
				// no conversion is attempted.
				try
				{
					var xmlDocument = new XmlDocument();
					// Setting the resolver to null keeps loading from fetching external DTDs or
					// entities.
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(ms);
					_rootTableNode = xmlDocument.SelectSingleNode("/GridEXLayoutFile/RootTable");
				}
				catch (Exception)
				{
				}
			}
		}

		public bool IsJanusLayout
		{
			get { return RootTableNode != null; }
		}

		private XmlNode RootTableNode
		{
			get { return _rootTableNode; }
		}

		/// <summary>
		/// Gets the layout for the DevExpress data grid.
		/// </summary>
		/// <returns>Datagrid layout as byte array, or null when the layout can't be converted.</returns>
		public byte[] GetDevExpressGridLayout()
		{
			try
			{
				if (!IsJanusLayout)
				{
					return null;
				}
				var tempGrid = new IQDataGridView();
				try
				{
					tempGrid.GridView.BeginUpdate();

					var sortColumnIndexes = GetColumnIndexes("SortKeys");
					var groupColumnIndexes = GetColumnIndexes("Groups");

					var columnsNodes = RootTableNode.ChildNodes.Item("Columns");
					if (columnsNodes != null)
					{
						// The counter advances only for columns with a non-empty Key, and sort and
						// group ColIndex values are matched against it.
						var columnCounter = 0;
						foreach (XmlNode columnNode in columnsNodes.ChildNodes)
						{
							var fieldName = GetValue(columnNode, "Key", (string)null);
							if (!string.IsNullOrEmpty(fieldName))
							{
								var column = new IQGridColumn();
								column.FieldName = fieldName;
								column.Name = fieldName;
								column.Width = GetValue(columnNode, "Width", column.Width);
								column.VisibleIndex = GetValue(columnNode, "Position", -1);
								column.Visible = GetValue(columnNode, "Visible", true);

								tempGrid.GridView.Columns.Add(column);

								if (sortColumnIndexes.Contains(columnCounter))
								{
									// Every listed sort column gets ascending order, because the
									// sort entry's direction is not read.
									column.SortOrder = ColumnSortOrder.Ascending;
								}

								if (groupColumnIndexes.Contains(columnCounter))
								{
									// Group order follows list order: Groups ColIndex values [3,
									// 1] give column 3 GroupIndex 0 and column 1 GroupIndex 1.
									column.GroupIndex = groupColumnIndexes.IndexOf(columnCounter);
								}

								columnCounter++;
							}
						}
					}
				}
				finally
				{
					tempGrid.EndUpdate();
				}
				using (var ms = new MemoryStream())
				{
					tempGrid.GridView.SaveLayoutToStream(ms, tempGrid.LayoutStoreOptions);
					return ms.ToArray();
				}
			}
			catch (Exception)
			{
			}

			return null;
		}

		private List<int> GetColumnIndexes(string nodeKey)
		{
			var result = new List<int>();
			var sortKeysNode = RootTableNode.ChildNodes.Item(nodeKey);
			if (sortKeysNode != null)
			{
				foreach (XmlNode currentNode in sortKeysNode.ChildNodes)
				{
					// Entries whose ColIndex is missing or unparsable are skipped, and duplicates
					// are kept.
					var columnIndex = GetValue(currentNode, "ColIndex", -1);
					if (columnIndex != -1)
					{
						result.Add(columnIndex);
					}
				}
			}
			return result;
		}

		private T GetValue<T>(XmlNode columnNode, string subNodeKey, T defaultValue)
		{
			var subNode = columnNode.ChildNodes.Item(subNodeKey);
			if (subNode != null)
			{
				try
				{
					// Text that fails to convert, such as a Width of "abc", falls back to
					// defaultValue.
					var convertedValue = Convert.ChangeType(subNode.InnerText, typeof(T));
					if (convertedValue is T)
					{
						return (T)convertedValue;
					}
				}
				catch (Exception)
				{
				}
			}
			return defaultValue;
		}
	}
}
