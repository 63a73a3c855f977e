/*
 * Holds business objects in an observable list and subscribes each one to its StateChanged event,
 * so an item that reports the Deleted state is dropped from the list. Subscription happens in the
 * Inserted handler and in the copying constructor, and Clear and Remove(Guid) undo it. EntityList
 * keeps the sequence the items came from, and Include joins it against the data model to fill a
 * related field on every item. GetMergedBusinessObject folds several items into one object that
 * holds only the values they share, and AssignMergedBusinessObject later writes the edits made on
 * that object back to every item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Collections;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Data.BusinessObjects.Filters;
using System.Linq;
using System.Data.Entity;
using System.Linq.Expressions;
using PrineNex.Common.Data.Extensions;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// A BusinessObjectList serves as the container of <see cref="BusinessObject"/>s.
    /// </summary>
    /// <typeparam name="T">A class which derives from <see cref="BusinessObject"/>.</typeparam>
    [Serializable()]
    public class BusinessObjectList<T> : ObserverList<T>, IBusinessObjectList<T>
        where T : BusinessObject
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the BusinessObjetList class that is empty, has the default initial capacity, and uses the default equality comparer for the item type.
        /// </summary>
        public BusinessObjectList() : base()
        {
            // Items added after construction are subscribed to StateChanged through the Inserted
            // notification that the base list raises.
            Inserted += BusinessObjectList_Inserted;
        }

        /// <summary>
        /// Builds the list from collection and then makes parent the parent of every item through
        /// SetParentBusinessObject.
        /// </summary>
        public BusinessObjectList(IEnumerable<T> collection, BusinessObject parent)
            : this(collection)
        {
            SetParentBusinessObject(parent);
        }

        /// <summary>
        /// Initializes a new instance of the BusinessObjectList class that contains elements copied from the specified collection and has sufficient capacity to accommodate the number of elements copied.
        /// </summary>
        public BusinessObjectList(IEnumerable<T> collection) : base(collection)
        {
            Inserted += BusinessObjectList_Inserted;
            // The copied items are not inserted one by one, so they are subscribed here.
            foreach (T item in this)
            {
                if (item != null) item.StateChanged += new EventHandler<BusinessObjectStateChangedEventArgs>(BusinessObject_StateChanged);
            }
            // When copying another BusinessObjectList, its EntityList is carried over so Include
            // can still reach the original query; any other sequence becomes the EntityList
            // itself, and Include then does nothing unless that sequence is an IQueryable<T>.
            if(collection is BusinessObjectList<T>)
                this.EntityList = (collection as BusinessObjectList<T>).EntityList;
            else
                this.EntityList = collection;
        }

        #endregion

        #region Property Tag

        /// <summary>
        /// Gets or sets an object that contains data about the BusinessObjectList.
        /// </summary>
        public Object Tag { get; set; }

        #endregion

        /// <summary>
        /// Source sequence of the items; Include only acts when it is an IQueryable&lt;T&gt;, and
        /// FindAll passes it on to its result.
        /// </summary>
        public IEnumerable EntityList { get; set; }

        /// <summary>
        /// Loads related TTarget objects for all items with one query and stores them in each
        /// item's field behind property. The target DbSet is joined with EntityList where
        /// primaryKey equals foreignKey, and the results are then matched to each item in memory by
        /// comparing keys: a collection field gets a new list of every match, and any other field
        /// gets the first match. Returns this list for chaining, unchanged when EntityList is null
        /// or the list is empty.
        /// </summary>
        public BusinessObjectList<T> Include<TTarget, TKey>(
            Expression<Func<T, object>> property,
            Expression<Func<TTarget, TKey>> primaryKey,
            Expression<Func<T, TKey>> foreignKey)
            where TTarget : BusinessObject
        {
            if (EntityList != null)
            {
                // The first item supplies the data model used to reach the TTarget set; an empty
                // list skips the whole include.
                BusinessObject bo = this.FirstOrDefault();

                if (bo != null)
                {
                    // The field is resolved before the queryable check, so a property without a
                    // usable FieldNameAttribute throws even when EntityList is not an
                    // IQueryable<T>.
                    FieldInfo fi = GetFieldInfo(property);

                    IQueryable<T> queryable = EntityList as IQueryable<T>;
                    if (queryable == null)
                        return this;

                    // The target set comes from the first item's data model, and the joined
                    // objects are converted to a list with that same model.
                    DbSet<TTarget> dbSet = bo.DataModel.GetQueryable<TTarget>();

                    Expression<Func<TTarget, TKey>> firstKeySelector = primaryKey;
                    Expression<Func<T, TKey>> secondKeySelector = foreignKey;
                    ParameterExpression parameterExpression = Expression.Parameter(typeof(TTarget), "target");
                    ParameterExpression parameterExpression2 = Expression.Parameter(typeof(T), "source");

                    // The result selector is (target, source) => target, so the query yields one
                    // TTarget per matching source row; a target referenced by two items therefore
                    // appears twice in the joined list.
                    BusinessObjectList<TTarget> joinedBusinessObjectList =
                        dbSet.Join(queryable, firstKeySelector, secondKeySelector, Expression.Lambda<Func<TTarget, T, TTarget>>(parameterExpression, parameterExpression, parameterExpression2)).ToBusinessObjectList(bo.DataModel);

                    if (joinedBusinessObjectList.Count > 0)
                    {
                        // Compiled copies of the same key selectors used in the join do the
                        // in-memory matching below.
                        Func<T, TKey> secondKey = foreignKey.Compile();
                        Func<TTarget, TKey> firstKey = primaryKey.Compile();

                        foreach (T secondObject in this)
                        {
                            TKey joinedKeyValue = secondKey(secondObject);

                            // When BusinessObjectMetaData reports the field type as a generic
                            // business-object type, the field is treated as a collection and gets
                            // a fresh list of every matching target; otherwise it gets a single
                            // object.
                            if (BusinessObjectMetaData.IsGenericBusinessObjectType(fi.FieldType))
                            {
                                BusinessObjectList<TTarget> businessObjectList = new BusinessObjectList<TTarget>();
                                foreach (TTarget firstObject in joinedBusinessObjectList)
                                {
                                    TKey firstKeyValue = firstKey(firstObject);
                                    if (firstKeyValue.Equals(joinedKeyValue))
                                        businessObjectList.Add(firstObject);
                                }

                                // The value goes straight into the backing field found by
                                // GetFieldInfo, so the property's setter is not run.
                                fi.SetValue(secondObject, businessObjectList);
                            }
                            else
                            {
                                foreach (TTarget firstObject in joinedBusinessObjectList)
                                {
                                    TKey firstKeyValue = firstKey(firstObject);
                                    if (firstKeyValue.Equals(joinedKeyValue))
                                    {
                                        // break keeps the first matching target; an item with no
                                        // match keeps whatever its field held before.
                                        fi.SetValue(secondObject, firstObject);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Maps a property lambda such as x =&gt; x.Customer to its backing field: the member must
        /// be a property carrying a FieldNameAttribute, and that attribute's Name must match a
        /// field listed in the metadata of T. Each of these checks throws ArgumentNullException
        /// when it fails; a lambda body that is not a plain member access leaves memberExpression
        /// null, so reading Member throws first.
        /// </summary>
        private FieldInfo GetFieldInfo(LambdaExpression property)
        {
            MemberExpression memberExpression = property.Body as MemberExpression;
            PropertyInfo pi = memberExpression.Member as PropertyInfo;
            if (pi == null) throw new ArgumentNullException("Could not find include property");

            FieldNameAttribute fieldNameAttribute = Attribute.GetCustomAttribute(pi, typeof(FieldNameAttribute)) as FieldNameAttribute;
            if (fieldNameAttribute == null) throw new ArgumentNullException("No FieldNameAttribute defined");

            BusinessObjectMetaData metaData = new BusinessObjectMetaData(typeof(T));

            // Names are compared with ==, so the attribute must give the field name with exactly
            // the same case.
            FieldInfo fi = metaData.FieldInfos.Where(p => p.Name == fieldNameAttribute.Name).FirstOrDefault();
            if (fi == null) throw new ArgumentNullException("Could not find include field");

            return fi;
        }

        #region FindAll

        /// <summary>
        /// Retrieves all the businessObjects that match the conditions defined by the specified predicate.
        /// </summary>
        public BusinessObjectList<T> FindAll(Predicate<T> match)
        {
            // The result keeps this list's EntityList rather than the list that FindAll returns.
            BusinessObjectList<T> result = new BusinessObjectList<T>(base.FindAll(match));
            result.EntityList = this.EntityList;
            return result;
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copies the items without assigning a parent to the new objects.
        /// </summary>
        public BusinessObjectList<T> Copy()
        {
            return this.Copy(null);
        }

        /// <summary>
        /// Builds a new list of fresh T instances. Each instance is created with the parameterless
        /// constructor, given parent when one is passed, and then filled by the source item's Copy.
        /// The new list starts with no EntityList and no Tag.
        /// </summary>
        public BusinessObjectList<T> Copy(BusinessObject parent)
        {
            if (Count == 0)
                new BusinessObjectList<T>();

            BusinessObjectList<T> copyList = new BusinessObjectList<T>();

            foreach (T businessObject in this)
            {
                // Activator.CreateInstance<T> needs a public parameterless constructor on T and
                // throws MissingMethodException without one.
                T bo = Activator.CreateInstance<T>();
                if (parent != null)
                    bo.SetParentBusinessObject(parent);

                // The object returned by Copy replaces bo, and the as-cast turns a result that is
                // not a T into null, which the next check leaves out of the copy.
                bo = businessObject.Copy(bo) as T;

                if (bo != null)
                    copyList.Add(bo);
            }

            return copyList;
        }

        #endregion

        #region GetBusinessObjectKeys

        /// <summary>
        /// Gets the PrimaryKeys of all BusinessObjects in the list.
        /// </summary>
        /// <returns></returns>
        public ObserverList<Guid> GetBusinessObjectKeys()
        {
            // Keys are collected in list order, one for each non-null item, and duplicate keys are
            // kept.
            ObserverList<Guid> list = new ObserverList<Guid>();
            using (List<T>.Enumerator value = this.GetEnumerator())
            {
                while (value.MoveNext())
                {
                    BusinessObject businessObject = value.Current;
                    if (businessObject != null)
                    {
                        list.Add(businessObject.PrimaryKeyValue);
                    }
                }
            }

            return list;
        }

        #endregion

        #region Contains

        /// <summary>
        /// Gets a value indicating whether the BusinessObjectList contains a businessObject with the specified primary key.
        /// </summary>
        /// <param name="primaryKeyValue">The Guid of the businessObject to locate in the BusinessObjectList.</param>
        /// <returns>
        /// true if the BusinessObjectList contains a businessObject with the specified primary key value: otherwise, false.
        /// </returns>
        public bool Contains(Guid primaryKeyValue)
        {
            // Linear scan by index that skips null entries; unlike the key indexer, Guid.Empty is
            // matched like any other key.
            if (0 < this.Count)
            {
                for (Int32 i = 0; i < this.Count; i++)
                {
                    BusinessObject bo = (BusinessObject)this[i];
                    if (bo != null && bo.PrimaryKeyValue == primaryKeyValue)
                        return true;
                }
            }

            return false;
        }

        #endregion

        #region GetByPrimaryKey

        /// <summary>
        /// Gets the <see cref="BusinessObject"/> associated with a specified primary key value.
        /// </summary>
        /// <param name="primaryKeyValue">The primary key of the BusinessObject to get.</param>
        /// <returns>
        /// A BusinessObject.
        /// </returns>
        public T this[Guid primaryKey]
        {
            // Returns the first item with that key, or null when none matches, the list is empty
            // or the key is Guid.Empty.
            get { return GetBusinessObjectByPrimaryKey(primaryKey); }
            // Replaces only the first item whose key matches; when no item matches, the assignment
            // has no effect and raises no error.
            set
            {
                for (Int32 i = 0; i < this.Count; i++)
                {
                    if (this[i].PrimaryKeyValue == primaryKey)
                    {
                        this[i] = value;
                        return;
                    }
                }
            }
        }

        private T GetBusinessObjectByPrimaryKey(Guid primaryKeyValue)
        {
            // Guid.Empty is rejected up front, so it finds nothing even when an item carries that
            // key.
            if (!Guid.Empty.Equals(primaryKeyValue) && 0 < Count)
            {
                return this.FirstOrDefault(bo => bo.PrimaryKeyValue == primaryKeyValue);
            }

            return null;
        }

        /// <summary>
        /// Removes the BussinesObject with the specified primary key from the BusinessObjectList.
        /// </summary>
        /// <param name="primaryKeyValue">The Guid that identifies the BusinessObject in the BusinessObjectList.</param>
        /// <returns>
        /// true if the BusinessObject was removed; otherwise, false.
        /// </returns>
        public bool Remove(Guid primaryKeyValue)
        {
            // The search runs from the end, so when several items share the key the last one is
            // removed; Guid.Empty or an empty list returns false at once.
            if (!Guid.Empty.Equals(primaryKeyValue) && 0 < Count)
            {
                for (Int32 i = this.Count; i > 0; i--)
                {
                    T bo = this[i - 1];
                    if (bo.PrimaryKeyValue == primaryKeyValue)
                    {
                        // The finally block unsubscribes the object from StateChanged whatever
                        // base.Remove returns or throws, so it no longer calls back into this
                        // list.
                        try
                        {
                            return base.Remove(bo);
                        }
                        finally
                        {
                            bo.StateChanged -= new EventHandler<BusinessObjectStateChangedEventArgs>(BusinessObject_StateChanged);
                        }
                    }
                }
            }

            return false;
        }

        #endregion

        #region Cast

        /// <summary>
        /// Fills a new ObserverList&lt;K&gt; with the same item references, stopping with false at
        /// the first item that is not a K; a null item counts as a failure too. list is replaced in
        /// every case, so after false it holds only the items before the failing one, and an empty
        /// source gives true with an empty result.
        /// </summary>
        public bool TryParse<K>(ref ObserverList<K> list) where K : BusinessObject
        {
            list = new ObserverList<K>();

            foreach (T businessObject in this)
            {
                K result = businessObject as K;

                if (result == null)
                    return false;

                list.Add(result);
            }

            return true;
        }

        private bool IsDerived(Type typeToCheck, Type baseType)
        {
            bool typeCheckFailed = true;

            while (null != typeToCheck && typeToCheck != baseType)
            {
                typeToCheck = typeToCheck.BaseType;
            }

            return typeCheckFailed;
        }

        #endregion

        #region Events

        #region ObserverList

        /// <summary>
        /// Handles the base list's Inserted event: the new item is subscribed so that its later
        /// deletion removes it from this list, and a null item is ignored.
        /// </summary>
        private void BusinessObjectList_Inserted(object sender, ObserverListInsertEventArgs<T> e)
        {
            BusinessObject businessObject = (BusinessObject)e.Item;
            if (businessObject != null)
            {
                businessObject.StateChanged += new EventHandler<BusinessObjectStateChangedEventArgs>(BusinessObject_StateChanged);
            }
        }

        #endregion

        /// <summary>
        /// Every item is unsubscribed before the list is emptied, so cleared objects no longer
        /// reach this list's handler.
        /// </summary>
        public override void Clear()
        {
            foreach (T item in this)
            {
                if (item != null) item.StateChanged -= new EventHandler<BusinessObjectStateChangedEventArgs>(BusinessObject_StateChanged);
            }
            base.Clear();
        }

        /// <summary>
        /// An item that reports the Deleted state is removed with the base Remove(T); the key
        /// lookup first makes sure an object with that key is still in the list.
        /// </summary>
        void BusinessObject_StateChanged(object sender, BusinessObjectStateChangedEventArgs e)
        {
            if (e.CurrentState == BusinessObjectState.Deleted
                && this.Contains(e.Item.PrimaryKeyValue))
            {
                T item = e.Item as T;
                if (item != null)
                    this.Remove(item);
            }
        }

        #endregion

        /// <summary>
        /// Returns a String representing this BusinessObject instance.
        /// </summary>
        /// <returns>T で指定された型名</returns>
        public override string ToString()
        {
            // BusinessObject<DataRow> のような指定があるときは DataRow を判別して返す
            if (this.GetType().ContainsGenericParameters)
            {
                // T で指定された型名
                return this.GetType().GetGenericArguments()[0].GetType().Name;
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Widens the list by adding the same item references to a new
        /// BusinessObjectList&lt;BusinessObject&gt;; the result starts without this list's
        /// EntityList and Tag.
        /// </summary>
        public static explicit operator BusinessObjectList<BusinessObject>(BusinessObjectList<T> businessObjectList)
        {
            BusinessObjectList<BusinessObject> result = new BusinessObjectList<BusinessObject>();
            foreach (T item in businessObjectList)
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Returns null for an empty list and the first item itself when there is only one. For
        /// several items, it creates a new T with the first item's parent, data model and state,
        /// and copies each readable and writable column only when every item holds the same value,
        /// recording the property in MergedValues. A column that differs is blanked for string,
        /// Guid, Guid?, DateTime and DateTime? and left at the new object's own value for other
        /// types. Locks, descriptions and custom expands are merged afterwards, before the object
        /// is converted to a merged object.
        /// </summary>
        public BusinessObject GetMergedBusinessObject()
        {
            try
            {
                BusinessObject firstObject = this.FirstOrDefault();
                if (firstObject != null)
                {
                    if (this.Count > 1)
                    {
                        BusinessObjectMetaData businessObjectMetaData = new BusinessObjectMetaData(typeof(T));
                        BusinessObject commonBussinessObject = Activator.CreateInstance(typeof(T)) as BusinessObject;
                        commonBussinessObject.SetParentBusinessObject(firstObject.Parent);
                        commonBussinessObject.Attach(firstObject.DataModel, firstObject.ObjectState);

                        foreach (MemberMetaData columnMetaData in businessObjectMetaData.ColumnMetaData)
                        {
                            if (columnMetaData.Property.CanRead && columnMetaData.Property.CanWrite)
                            {
                                bool takeDefault = false;
                                // The first item's value is the reference every item, the first
                                // one included, is compared with.
                                object defaultValue = columnMetaData.Property.GetValue(this[0], null);

                                foreach (T listObject in this)
                                {
                                    object listValue = columnMetaData.Property.GetValue(listObject, null);

                                    // Dates are compared after Truncate, so two dates that
                                    // Truncate maps to the same value count as equal, and the
                                    // truncated value is what the merged object receives.
                                    if (defaultValue is DateTime && listValue is DateTime)
                                    {
                                        DateTime defaultDate = (DateTime)defaultValue;
                                        DateTime listDate = (DateTime)listValue;

                                        defaultValue = defaultDate.Truncate();
                                        listValue = listDate.Truncate();
                                    }

                                    // A null reference value matches only another null; otherwise
                                    // Equals decides. For example, 5 against 5 keeps the column
                                    // shared, while 5 against null sets takeDefault, which here
                                    // means the column is not shared.
                                    if (defaultValue == null && listValue != null || defaultValue != null && !defaultValue.Equals(listValue))
                                    {
                                        takeDefault = true;
                                        break;
                                    }
                                }

                                if (!takeDefault)
                                {
                                    columnMetaData.Property.SetValue(commonBussinessObject, defaultValue, null);
                                    commonBussinessObject.MergedValues.Add(columnMetaData.Property);
                                }
                                else
                                {
                                    // DateTime? receives DateTime.MinValue rather than null, while
                                    // Guid? receives null; types not listed here keep the value
                                    // the new instance was created with.
                                    if (columnMetaData.Property.PropertyType == typeof(String))
                                        columnMetaData.Property.SetValue(commonBussinessObject, String.Empty, null);
                                    else if (columnMetaData.Property.PropertyType == typeof(Guid?))
                                        columnMetaData.Property.SetValue(commonBussinessObject, null, null);
                                    else if (columnMetaData.Property.PropertyType == typeof(Guid))
                                        columnMetaData.Property.SetValue(commonBussinessObject, Guid.Empty, null);
                                    else if (columnMetaData.Property.PropertyType == typeof(DateTime?) || columnMetaData.Property.PropertyType == typeof(DateTime))
                                        columnMetaData.Property.SetValue(commonBussinessObject, DateTime.MinValue, null);
                                }
                            }
                        }

                        // These helpers read the original items and write only to the merged
                        // object; they run only when there are two or more items.
                        SetLockedState(commonBussinessObject);
                        SetDescriptionValues(firstObject, commonBussinessObject);
                        SetCustomExpandValues(firstObject, commonBussinessObject);

                        commonBussinessObject.ConvertToMergedBusinessObject();
                        return commonBussinessObject;
                    }
                    else
                        return firstObject;
                }
                else
                    return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A lockable merged object takes the LockedBySid of the first item that is foreign-locked,
        /// or null when no item is.
        /// </summary>
        private void SetLockedState(BusinessObject commonBussinessObject)
        {
            if (commonBussinessObject.GetIsLockable() && this.Count > 1)
            {
                commonBussinessObject.LockedBySid = null;
                foreach (T businessObject in this)
                {
                    if (businessObject.IsForeignLocked)
                    {
                        commonBussinessObject.LockedBySid = businessObject.LockedBySid;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the description text to the merged object only when every item has a description
        /// whose TextRTF equals the first item's. One missing or different description ends the
        /// method with the merged description's text as it was created. The merged description is
        /// requested with true, the items' with false, and its state is set to Unchanged first.
        /// </summary>
        private void SetDescriptionValues(BusinessObject firstObject, BusinessObject commonBussinessObject)
        {
            IDescription defaultBOMemo = firstObject.GetInnerDescription(false);
            if (defaultBOMemo != null)
            {
                IDescription commonBOMemo = commonBussinessObject.GetInnerDescription(true);
                commonBOMemo.ObjectState = BusinessObjectState.Unchanged;
                if (commonBOMemo != null)
                {
                    foreach (T businessObject in this)
                    {
                        IDescription innerDescription = businessObject.GetInnerDescription(false);
                        // Only TextRTF is compared, and then both TextRTF and Text are copied from
                        // the first item.
                        if (innerDescription == null || innerDescription.TextRTF != defaultBOMemo.TextRTF)
                            return;
                    }

                    commonBOMemo.TextRTF = defaultBOMemo.TextRTF;
                    commonBOMemo.Text = defaultBOMemo.Text;
                }
            }
        }

        /// <summary>
        /// For each custom expand on the merged object, it looks up the expand with the same
        /// default key on the first item and on every item. When all of them equal the first item's
        /// expand, its values are applied; otherwise the merged expand is set to Unchanged. Each
        /// expand is flagged as merged in both cases.
        /// </summary>
        private void SetCustomExpandValues(BusinessObject firstObject, BusinessObject commonBussinessObject)
        {
            foreach (ICustomExpand customExpandValue in commonBussinessObject.CustomExpands)
            {
                bool takeDefault = true;
                ICustomExpand defaultExpand = GetCustomExpandByPrimaryKeyId(firstObject.CustomExpands, customExpandValue.CustomExpandDefault.PrimaryKeyValue);
                foreach (BusinessObject businessObject in this)
                {
                    ICustomExpand listExpand = GetCustomExpandByPrimaryKeyId(businessObject.CustomExpands, customExpandValue.CustomExpandDefault.PrimaryKeyValue);
                    // ICustomExpand.Equals decides sameness, with the first item's expand as the
                    // reference, the first item included.
                    if (!defaultExpand.Equals(listExpand))
                    {
                        takeDefault = false;
                        break;
                    }
                }

                if (takeDefault)
                    customExpandValue.ApplyValues(defaultExpand);
                else
                    customExpandValue.ObjectState = BusinessObjectState.Unchanged;

                customExpandValue.SetMergedState(true);
            }
        }

        /// <summary>
        /// Writes edits made on a merged object back to every item. Each property in ChangedValues
        /// is read from the merged object and set on all items, a Modified description replaces
        /// each item's Text and TextRTF, and each changed custom expand is applied to the item
        /// expand with the same default key. An object whose IsMerged is false is ignored.
        /// </summary>
        public void AssignMergedBusinessObject(BusinessObject businessObject)
        {
            if (businessObject.IsMerged)
            {
                for (int i = (int)(businessObject.ChangedValues.Count - 1); i >= 0; i--)
                {

                    PropertyInfo changedPropertyInfo = businessObject.ChangedValues[i];

                    // The value is read once from the merged object and assigned to each item
                    // through PropertyInfo.SetValue, so each item's property setter runs.
                    object newValue = changedPropertyInfo.GetValue(businessObject, null);
                    foreach (BusinessObject businessBbject in this)
                    {
                        changedPropertyInfo.SetValue(businessBbject, newValue, null);
                    }
                }

                IDescription memo = businessObject.GetInnerDescription(false);
                // Descriptions are written back only when the merged description exists and is
                // Modified, and then to every item in the list.
                if(memo != null && memo.ObjectState == BusinessObjectState.Modified)
                {
                    foreach (BusinessObject businessBbject in this)
                    {
                        IDescription memoext = businessBbject.GetInnerDescription(false);
                        memoext.Text = memo.Text;
                        memoext.TextRTF = memo.TextRTF;
                    }
                }

                foreach (ICustomExpand customExpandValue in businessObject.CustomExpands)
                {
                    if (!customExpandValue.IsUnchanged)
                    {
                        foreach (BusinessObject businessBbject in this)
                        {
                            // Items that have no expand with that default key are skipped.
                            ICustomExpand customExpand = GetCustomExpandByPrimaryKeyId(businessBbject.CustomExpands, customExpandValue.CustomExpandDefault.PrimaryKeyValue);
                            if (customExpand != null)
                                customExpand.ApplyValues(customExpandValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by the default's primary key that returns the first match or null; each
        /// entry must be an ICustomExpand with a non-null CustomExpandDefault.
        /// </summary>
        private ICustomExpand GetCustomExpandByPrimaryKeyId(System.Collections.IList customExpands, Guid primaryKey)
        {
            foreach (ICustomExpand customExpand in customExpands)
            {
                if (customExpand.CustomExpandDefault.PrimaryKeyValue == primaryKey)
                    return customExpand;
            }

            return null;
        }

        /// <summary>
        /// Sets parent on the items currently in the list; items added later are not affected.
        /// </summary>
        public void SetParentBusinessObject(BusinessObject parent)
        {
            foreach(T item in this)
            {
                item.SetParentBusinessObject(parent);
            }
        }
    }
}
