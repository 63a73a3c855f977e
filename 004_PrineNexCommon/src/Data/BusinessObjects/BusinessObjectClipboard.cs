/*
 * Keeps one object in a static field that is shared across the process and separate from the
 * system clipboard, and hands it back as a typed list copy; only GetTextData reads the system
 * clipboard. The getters copy the elements into a new list, so callers can change the result
 * without touching the stored object, and they get an empty list when nothing or a different type
 * is stored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// generic businessobject clipboard
    /// </summary>
    /// <remarks>
    /// we use a type independed clipboard object to store the value regardless of the businessobject type stored within
    /// </remarks>
    public class BusinessObjectClipboard
    {
        private static Object _objectData;

        private static Object ObjectData
        {
            get
            {
                return _objectData;
            }
            set
            {
                _objectData = value;
            }
        }

        public static BusinessObjectList<T> GetBusinessObjectListData<T>() where T : BusinessObject
        {
            var list = new BusinessObjectList<T>();
            // The as cast yields null when the stored object is not this exact list type, for
            // example a list of another element type, and the result is then left empty.
            var localList = GetObjectData() as BusinessObjectList<T>;
            if (localList != null && localList.Count > 0)
            {
                foreach (var businessObject in localList)
                {
                    list.Add(businessObject);
                }
            }
            return list;
        }

        public static List<T> GetListData<T>() 
        {
            var list = new List<T>();
            var localList = GetObjectData() as List<T>;
            if(localList != null && localList.Count > 0)
            {
                foreach (var elem in localList)
                {
                    list.Add(elem);
                }
            }
            return list;
        }

        private static Object GetObjectData()
        {
            return ObjectData;
        }

        /// <summary>
        /// Sets the businessobject to the clipboard object
        /// </summary>
        /// <param name="obj"></param>
        public static void SetObjectData(Object obj)
        {
            if (ObjectData == null)
                ObjectData = new Object();
            // Passing null clears the store, after which ContainsData returns false.
            ObjectData = obj;
        }
        
        public static bool ContainsData()
        {
            return ObjectData != null;
        }

        /// <summary>
        /// gets textdata
        /// </summary>
        /// <returns></returns>
        public static string GetTextData()
        {
            // Clipboard.GetDataObject must be called on an STA thread.
            var data = (DataObject)Clipboard.GetDataObject();
            if (data.GetDataPresent(DataFormats.Text))
            {
                return data.GetData(DataFormats.Text).ToString();
            }
            return null;
        }
    }
}
