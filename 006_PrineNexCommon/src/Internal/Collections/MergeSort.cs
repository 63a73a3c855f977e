using System.Collections.Generic;

namespace PrineNex.Common.Internal.Collections
{
	/// <summary>
	/// A stable sort: items that compare equal keep their order.
	/// </summary>
	/// <typeparam name="T">The type of the items.</typeparam>
	public static class MergeSort<T>
	{
		/// <summary>
		/// Sorts the list in place with the given comparer, keeping the order of equal items.
		/// </summary>
		public static void Sort(IList<T> list, IComparer<T> comparer)
		{
			int count = list.Count;
			if (count < 2)
				return;
			T[] items = new T[count];
			list.CopyTo(items, 0);
			T[] buffer = new T[count];
			for (int width = 1; width < count; width *= 2)
			{
				for (int left = 0; left < count; left += 2 * width)
				{
					int middle = System.Math.Min(left + width, count);
					int right = System.Math.Min(left + 2 * width, count);
					int i = left, j = middle, k = left;
					while (i < middle && j < right)
						buffer[k++] = comparer.Compare(items[j], items[i]) < 0 ? items[j++] : items[i++];
					while (i < middle)
						buffer[k++] = items[i++];
					while (j < right)
						buffer[k++] = items[j++];
				}
				T[] swap = items;
				items = buffer;
				buffer = swap;
			}
			for (int n = 0; n < count; n++)
				list[n] = items[n];
		}
	}
}
