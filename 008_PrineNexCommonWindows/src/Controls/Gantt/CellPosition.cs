/*
 * Row and column indexes of a grid cell, fixed at construction and exposed read-only.
 */
namespace PrineNex.Common.Windows.Controls.Gantt
{
    public class CellPosition
    {
        public CellPosition(int columnIndex, int rowIndex)
        {
            this.ColumnIndex = columnIndex;
            this.RowIndex = rowIndex;
        }

        public int ColumnIndex { get; private set; }
        public int RowIndex { get; private set; }

        public override string ToString()
        {
            // The row is printed first: column 2, row 5 gives "(5, 2)".
            return "(" + this.RowIndex + ", " + this.ColumnIndex + ")";
        }
    }
}
