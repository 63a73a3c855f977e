/*
 * Renumbers list items through a caller-supplied callback, and moves one item a step toward the
 * front or back by swapping it with its neighbour. MoveUp and MoveDown only pick the direction for
 * MoveItem, which changes the list in place.
 */
using System;
using System.Collections.Generic;

namespace PrineNex.Common.Utils
{
    public class ListUtils
    {
        public static void UpdateNumbers<T>(IList<T> list, int start, Action<T, int> updateFcn)
        {
            foreach (T item in list)
            {
                // Numbers follow enumeration order, so start 1 over three items passes 1, 2, 3.
                updateFcn(item, start);
                start++;
            }
        }

        public static bool MoveUp<T>(List<T> list, int index)
        {
            return MoveItem(list, index, true);
        }

        public static bool MoveDown<T>(List<T> list, int index)
        {
            return MoveItem(list, index, false);
        }

        private static bool MoveItem<T>(List<T> list, int index, bool moveUp)
        {
            // Only an out-of-range index returns false, while items at an edge that cannot move
            // still report true.
            if (index >= list.Count || index < 0)
                return false;

            if (list.Count == 1)
                return true;

            if (moveUp)
            {
                if (index == 0)
                    return true;

                //Get
                T upItem = list[index - 1];
                T currentItem = list[index];

                // For index 2, the item ends at index 1 and its former neighbour takes index 2.
                list[index] = upItem;
                list[index - 1] = currentItem;
            }
            else
            {
                if (index == list.Count - 1)
                    return true;

                //Get
                T downItem = list[index + 1];
                T currentItem = list[index];

                list[index] = downItem;
                list[index + 1] = currentItem;
            }

            return true;
        }     
    }
}
