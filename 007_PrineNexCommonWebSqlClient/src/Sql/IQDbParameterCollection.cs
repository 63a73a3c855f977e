/*
 * A List-backed collection of IQDbParameter used by IQDbCommand. Values that are not IQDbParameter
 * become null through the as casts in Add, Insert and SetParameter. Name lookups use exact,
 * case-sensitive equality, and the first match wins. Serialization stores the whole list under the
 * single "InnerParameters" entry.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Collections;
using PrineNex.Common.Data.BusinessObjects;
using System.Data;
using System.Runtime.Serialization;

namespace PrineNex.Common.WebSqlClient.Sql
{
    [Serializable, DoNotObfuscateType, DoNotObfuscate]
    public class IQDbParameterCollection : DbParameterCollection, ISerializable
    {
        /// <summary>
        /// Null until first use. Every member goes through InnerParameters, which creates it.
        /// </summary>
        private List<IQDbParameter> _innerParameters;

        /// <summary>
        /// Initializes a new instance of the IQDbParameterCollection class.
        /// </summary>
        public IQDbParameterCollection()
        {
            
        }

        #region ISerializable Member

        public IQDbParameterCollection(SerializationInfo info, StreamingContext context)
        {
            // Restores the list from the "InnerParameters" entry. If the stored value is not a
            // List<IQDbParameter> the field becomes null, and the lazy getter later replaces it
            // with an empty list.
            _innerParameters = info.GetValue("InnerParameters", typeof(List<IQDbParameter>)) as List<IQDbParameter>;
        }

        #endregion

        #region IQDbParameterCollection Member

        private List<IQDbParameter> InnerParameters
        {
            get
            {
                if (this._innerParameters == null)
                    this._innerParameters = new List<IQDbParameter>();
                return this._innerParameters;
            }
        }

        public override int Count
        {
            get { return this.InnerParameters.Count; }
        }

        /// <summary>
        /// A List&lt;T&gt; always casts to IList, so this reports the list's own value, false.
        /// IsReadOnly and IsSynchronized below work the same way.
        /// </summary>
        public override bool IsFixedSize
        {
            get 
            {
                IList list = this.InnerParameters as IList;
                return (list != null && list.IsFixedSize); 
            }
        }

        public override bool IsReadOnly
        {
            get 
            {
                IList list = this.InnerParameters as IList;
                return (list != null && list.IsReadOnly); 
            }
        }

        public override bool IsSynchronized
        {
            get 
            {
                IList list = this.InnerParameters as IList;
                return (list != null && list.IsSynchronized); 
            }
        }

        public override object SyncRoot
        {
            get 
            {
                ICollection collection = this.InnerParameters as ICollection;
                // Returns the list's own SyncRoot, because List<T> always implements ICollection.
                return (collection != null ? collection.SyncRoot : false); 
            }
        }
        #endregion

        #region ISerializable Member

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("InnerParameters", this.InnerParameters);
        }

        #endregion

        #region DbParameterCollection Member

        /// <summary>
        /// Duplicates are detected by reference equality, since DbParameter does not override
        /// Equals. Adding the same instance twice returns 0, then -1. A value of another type is
        /// turned into null, and that null can be added once.
        /// </summary>
        public override int Add(object value)
        {
            IQDbParameter parameter = value as IQDbParameter;

            if (!this.InnerParameters.Contains(parameter))
            {
                this.InnerParameters.Add(parameter);
                return this.InnerParameters.IndexOf(parameter);
            }
            return -1;
            
        }

        /// <summary>
        /// The results of Add are ignored, so duplicates inside values are skipped silently.
        /// </summary>
        public override void AddRange(Array values)
        {
            foreach (var item in values)
            {
                this.Add(item);
            }
        }

        public override void Clear()
        {
            this.InnerParameters.Clear();
        }

        public override bool Contains(string value)
        {
            return (this.IndexOf(value) == -1) ? false : true;
        }

        public override bool Contains(object value)
        {
            return (this.IndexOf(value) == -1) ? false : true;
        }

        /// <summary>
        /// Copies a snapshot array. Later changes to the collection do not affect the target array.
        /// </summary>
        public override void CopyTo(Array array, int index)
        {
            this.InnerParameters.ToArray().CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return this.InnerParameters.GetEnumerator();
        }

        /// <summary>
        /// Returns null when no name matches exactly.
        /// </summary>
        protected override DbParameter GetParameter(string parameterName)
        {
            return this.InnerParameters.Find(parameter => parameter.ParameterName == parameterName);
        }

        protected override DbParameter GetParameter(int index)
        {
            return this.InnerParameters[index];
        }

        public override int IndexOf(string parameterName)
        {
            // Returns -1 for an unknown name, which both Contains overloads rely on.
            return this.InnerParameters.FindIndex(parameter => parameter.ParameterName == parameterName);
        }

        public override int IndexOf(object value)
        {
            IQDbParameter parameter = value as IQDbParameter;
            return this.InnerParameters.IndexOf(parameter);
        }

        public override void Insert(int index, object value)
        {
            IQDbParameter parameter = value as IQDbParameter;
            this.InnerParameters.Insert(index, parameter);
        }

        public override void Remove(object value)
        {
            // Values that are not DbParameter are ignored. Another provider's parameter becomes
            // null through the cast, which removes the first null entry, if any.
            if (value is DbParameter)
            {
                IQDbParameter parameter = value as IQDbParameter;
                this.InnerParameters.Remove(parameter);
            }
        }

        /// <summary>
        /// An unknown name yields null from GetParameter, and Remove ignores null because it is not
        /// a DbParameter, so nothing is removed.
        /// </summary>
        public override void RemoveAt(string parameterName)
        {
            IQDbParameter parameter = this.GetParameter(parameterName) as IQDbParameter;
            this.Remove(parameter);
        }

        public override void RemoveAt(int index)
        {
            this.InnerParameters.RemoveAt(index);
        }

        /// <summary>
        /// For an unknown name IndexOf returns -1, and the list indexer then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected override void SetParameter(string parameterName, DbParameter value)
        {
            int index = this.IndexOf(parameterName);
            this.SetParameter(index, value);
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            // Replaces the entry in place. A value that is not IQDbParameter is stored as null.
            this.InnerParameters[index] = value as IQDbParameter;
        }

        #endregion
    }
}
