using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// Carries the name of the navigation property being initialized.
    /// </summary>
    public class BusinessObjectNavigationPropertyInitializeEventArgs : EventArgs
    {
        public BusinessObjectNavigationPropertyInitializeEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// Prototype class
    /// </summary>
    [Serializable]
    public abstract class BusinessObject : IBusinessObject, IEqualityComparer<BusinessObject>
    {
        #region variables
        private bool _isSearchResult;

        [NonSerialized]
        private List<PropertyInfo> _mergedValues;

        [NonSerialized]
        private List<PropertyInfo> _changedValues;
        public const string CONTACTFROMAUTHTICKET = "ContactFromAuthTicket";
        /// <summary>
        /// reference to the primary key value when a new object is created using the copy mechanism
        /// </summary>
        [NonSerialized]
        private Guid _originalPrimaryKeyValue;

        [NonSerialized]
        private Guid _primaryKeyValue;

        private BusinessObjectState _objectState;
        [NonSerialized]
        private BusinessObjectMetaData _metaData;
        #endregion variables

        #region fields
        protected bool _isMerged;

        [NonSerialized]
        protected BusinessObject _parent;

        [NonSerialized]
        protected WeakReference _dataModel;

        /// <summary>
        /// Global switch. While it is true, constructors skip Init, and Lock and Unlock do nothing.
        /// </summary>
        public static bool IsSetupMode = false;
        #endregion fields

        #region events
        protected abstract void LockObject();
        protected abstract void UnlockObject();
        public delegate void UpdateCommittedEventHandler(object sender, EventArgs e);
        protected internal event EventHandler<BusinessObjectStateChangedEventArgs> StateChanged;
        /// <summary>
        /// fires when a property is changed
        /// </summary>
        public event EventHandler<BusinessObjectPropertyValueChangedEventArgs> PropertyValueChanged;

        /// <summary>
        /// event before the property is set
        /// </summary>
        public event EventHandler<BusinessObjectPropertyValueChangingEventArgs> PropertyValueChanging;

        /// <summary>
        /// fires before a navigation property is accessed (navigation property)
        /// </summary>
        public event EventHandler<BusinessObjectNavigationPropertyBeforeAcessEventArgs> NavigationPropertyBeforeAccess;


        #endregion events

        #region eventHandlers
        /// <summary>
        ///  Indicates whether the business object should not be saved.
        /// </summary>
        public bool SaveLocked { get; set; }

        [MemberVisibility(Section.None)]
        public virtual bool IsSearchResult
        {
            get { return _isSearchResult; }
            set { _isSearchResult = value; }
        }

        [MemberVisibility(Section.None)]
        public virtual IObserverList CustomExpands
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the underlying datamodel of the businessobject
        /// </summary>
        [MemberVisibility(Section.None)]
        public virtual IDataModel DataModel
        {
            get
            {
                if (_dataModel == null)
                    return null;
                return _dataModel.Target as IDataModel;
            }
        }

        /// <summary>
        /// Returns the connected parent object.
        /// </summary>
        [MemberVisibility(Section.None)]
        public virtual BusinessObject Parent
        {
            get
            {
                return _parent;
            }
        }

        [MemberVisibility(Section.None)]
        public bool IsMerged
        {
            get { return _isMerged; }
        }

        [MemberVisibility(Section.None)]
        public List<PropertyInfo> MergedValues
        {
            // Created on first access, because the field is NonSerialized and is null after
            // deserialization.
            get { return _mergedValues ?? (_mergedValues = new List<PropertyInfo>()); }
        }

        [MemberVisibility(Section.None)]
        public List<PropertyInfo> ChangedValues
        {
            get { return _changedValues ?? (_changedValues = new List<PropertyInfo>()); }
        }

        /// <summary>
        /// Indicates whether the business object is currently being refreshed
        /// </summary>
        public bool IsRefreshing { get; set; }

        /// <summary>
        /// Indicates whether the business object is currently being saved
        /// </summary>
        protected bool IsSaving { get; set; }

        /// <summary>
        /// Returns the previous state of the objec
        /// </summary>
        [MemberVisibility(Section.None)]
        public BusinessObjectState PreviousObjectState { get; private set; }

        /// <summary>
        /// The state of the businessobject
        /// </summary>
        [MemberVisibility(Section.None)]
        public virtual BusinessObjectState ObjectState
        {
            get { return _objectState; }
            // The value is validated against EntityState, not against BusinessObjectState. This
            // relies on both enums sharing numeric values.
            set
            {
                if (!Enum.IsDefined(typeof(EntityState), (int)value))
                {
                    throw new ArgumentOutOfRangeException("ObjectState::value");
                }
                BusinessObjectState oldState = _objectState;
                _objectState = value;

                // StateChanged fires only on a real transition. PreviousObjectState is updated
                // only then.
                if (oldState != value)
                {
                    PreviousObjectState = oldState;
                    var eventArgs = new BusinessObjectStateChangedEventArgs(this, oldState, value);
                    OnStateChanged(eventArgs);
                }
            }
        }

        /// <summary>
        /// Indicates whether the state of the businessobject is Added
        /// </summary>
        [MemberVisibility(Section.None)]
        public bool IsCreated
        {
            get { return (BusinessObjectState.Added == ObjectState); }
        }

        /// <summary>
        /// Indicates whether the state of the businessobject is Deleted
        /// </summary>
        [MemberVisibility(Section.None)]
        public bool IsDeleted
        {
            get { return (BusinessObjectState.Deleted == ObjectState); }
        }

        /// <summary>
        /// Indicates whether the state of the businessobject is Modified
        /// </summary>
        [MemberVisibility(Section.None)]
        public bool IsModified
        {
            get { return (BusinessObjectState.Modified == ObjectState); }
        }

        /// <summary>
        /// Indicates whether the state of the businessobject is Unchanged
        /// </summary>
        [MemberVisibility(Section.None)]
        public bool IsUnchanged
        {
            get { return (BusinessObjectState.Unchanged == ObjectState); }
        }

        /// <summary>
        /// Indicates whether the businessobject is not mapped to the database
        /// </summary>
        [MemberVisibility(Section.None)]
        public virtual bool Unmapped
        {
            get { return false; }
        }

        /// <summary>
        /// indicates whether the busiensobject is connected to a database view
        /// </summary>
        [MemberVisibility(Section.None)]
        public bool IsView
        {
            get { return MetaData.IsView; }
        }

        /// <summary>
        /// the stored value of the primary key. If the primary key was changed, the stored value of the OPK is not.
        /// </summary>
        [MemberVisibility(Section.None)]
        protected Guid OriginalPrimaryKeyValue
        {
            get { return _originalPrimaryKeyValue; }
        }

        /// <summary>
        /// the primary key value of the businessobject.
        /// </summary>
        [MemberVisibility(Section.None)]
        public Guid PrimaryKeyValue
        {
            get
            {
                if (Guid.Empty == _primaryKeyValue)
                    _primaryKeyValue = DetectPrimaryKeyValue();
                return _primaryKeyValue;
            }
        }

        /// <summary>
        /// Indicates whether business object is locked (CCO, Locked, MRUToken, ...)
        /// </summary>
        [MemberVisibility(Section.None)]
        public virtual bool IsLocked
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the metadata object of the businessobject.
        /// </summary>
        [MemberVisibility(Section.None)]
        protected internal BusinessObjectMetaData MetaData
        {
            get
            {
                if (_metaData == null)
                    _metaData = new BusinessObjectMetaData(GetType());
                return _metaData;
            }
        }


        /// <summary>
        /// Indicates whether the businessobject can only be handled while locked
        /// </summary>
        protected virtual bool IsLockable
        {
            get
            {
                return MetaData.IsLockable; 
            }
        }

        public virtual string LockedBySid { get { return null; } set { } }

        public virtual bool IsOwnLocked { get { return false; } }
        public virtual bool IsForeignLocked { get { return false; } }


        #endregion eventHandlers

        #region constructors
        /// <summary>
        /// Registers a custom type descriptor for all business objects, which controls what
        /// property grids and data binding see.
        /// </summary>
        static BusinessObject()
        {
            TypeDescriptor.AddProvider(new BusinessObjectTypeDescriptorProvider(), typeof(BusinessObject));
        }
        protected BusinessObject()
        {
            // Every new instance starts in the Added state. Deserialization goes through the other
            // constructor, which does not set this.
            _objectState = BusinessObjectState.Added;
            if (!IsSetupMode)
            {
                Init();
            }
        }

        #endregion constructors

        #region methods
        protected virtual void OnNavigationPropertyValueChanging(BusinessObjectPropertyValueChangingEventArgs args)
        {

        }

        protected virtual void OnNavigationPropertyValueChanged(BusinessObjectPropertyValueChangedEventArgs args)
        {

        }

        public virtual void OnPropertyValueChanging(BusinessObjectPropertyValueChangingEventArgs args)
        {
            if (PropertyValueChanging != null)
                PropertyValueChanging(this, args);
        }

        public virtual void OnPropertyValueChanged(BusinessObjectPropertyValueChangedEventArgs args)
        {
            // The first property change moves a record from Unchanged to Modified. Added and
            // Deleted records keep their state.
            if (IsUnchanged)
            {
                ObjectState = BusinessObjectState.Modified;
            }
            if (PropertyValueChanged != null)
                PropertyValueChanged(this, args);
        }

        protected virtual void OnNavigationPropertyBeforeAccess(BusinessObjectNavigationPropertyBeforeAcessEventArgs args)
        {
            if (NavigationPropertyBeforeAccess != null)
                NavigationPropertyBeforeAccess(this, args);
        }

        public event EventHandler<EventArgs> Refreshed;

        public virtual void OnRefreshed()
        {
            if (Refreshed != null)
                Refreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Deletes the businessobject from the datamodel if connected to one.
        /// </summary>
        /// <remarks>
        /// If not connected to a datamodel, businessobject will perform no operation...
        /// </remarks>
        public virtual void Delete()
        {
            if (DataModel != null)
                DataModel.Delete(this);
        }

        /// <summary>
        /// IMPORTANT NOTE: returns the changes delta, NOT the total number of changes!
        /// </summary>
        /// <returns>the internal number of changes that are performed when the save operation is performed</returns>
        public virtual int SaveChanges()
        {
            if (DataModel != null)
            {
                // A record that is not deleted is added to the model before saving. The result is
                // the model's change count, not anything specific to this record.
                if (!IsDeleted)
                    DataModel.Add(this);
                return DataModel.SaveChanges();
            }
            return 0;
        }

        /// <summary>
        /// Sets the datamodel for this busniessobject.
        /// </summary>
        /// <remarks>
        /// to ensure an active datamodel for deactivated businessobjects, we create thesse by using an injected NonAuthDataModel
        /// this causes a wrong ownership of the businessobject, so we have to set this by explicit method if necessary.
        /// </remarks>
        /// <param name="model"></param>
        public void SetDataModel(IDataModel model)
        {
            if (model == null)
            {
                _dataModel = null;
            }
            else
            {
                // The model is held only weakly, so a record never extends its model's lifetime.
                _dataModel = new WeakReference(model);

            }

        }

        /// <summary>
        /// Fires the statechanged event after the businessobject has changed its state.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnStateChanged(BusinessObjectStateChangedEventArgs e)
        {
            if (StateChanged != null)
                StateChanged(this, e);
        }

        /// <summary>
        /// if the businessobject is saved, this event is fired internally
        /// </summary>
        public virtual void OnSaving()
        {
            IsSaving = true;
        }

        public virtual void OnSaved()
        {
            IsSaving = false;
        }

        protected virtual BusinessObject GetAuthenticatedContact()
        {
            return null;
        }

        /// <summary>
        /// attaches the businessobject to a datamodel, and if an objectstate is passed, defines the state.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="objectState"></param>
        public virtual void Attach(IDataModel model, BusinessObjectState objectState)
        {
        }

        /// <summary>
        /// Method for initializing non-storage relevant fields
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Tries to lock the object if Lock or Proxy Lock is supported by the object
        /// </summary>
        public void Lock()
        {
            if (!IsSetupMode) LockObject();
        }

        /// <summary>
        /// Tries to unlock the object if Lock or Proxy Lock is supported by the object
        /// </summary>
        public void Unlock()
        {
            if (!IsSetupMode) UnlockObject();
        }

        /// <summary>
        /// Method for detecting the primary key value on loading of an object from database.
        /// </summary>
        private Guid DetectPrimaryKeyValue()
        {
            if (MetaData.PrimaryKeyFieldInfo != null)
                return (Guid)MetaData.PrimaryKeyFieldInfo.GetValue(this);
            return Guid.Empty;
        }

        /// <summary>
        /// Method for modifying the primary key value. This need special care, in order to reset the proper references within irqa.
        /// </summary>
        /// <param name="guid"></param>
        public void SetPrimaryKeyValue(Guid guid)
        {
            if (MetaData.PrimaryKeyFieldInfo != null)
            {
                // The cached key and the backing field are updated together, so PrimaryKeyValue
                // does not go stale.
                _primaryKeyValue = guid;

                MetaData.PrimaryKeyFieldInfo.SetValue(this, guid);
            }
        }

        /// <summary>
        /// sets the parent data object and inherits the datamodel
        /// </summary>
        /// <param name="parent"></param>
        public void SetParentBusinessObject(BusinessObject parent)
        {
            if (parent == null)
                return;
            _parent = parent;
            // Inherits the parent's model. A null parent is ignored and leaves both the parent and
            // the model unchanged.
            SetDataModel(parent.DataModel);
        }

        /// <summary>
        /// Used for finding the root parent in the family tree
        /// </summary>
        /// <returns></returns>
        public virtual BusinessObject FindRootParent()
        {
            return null;
        }



        internal void ConvertToMergedBusinessObject()
        {
            // The handler is removed before it is added, so calling this twice does not record
            // each change twice.
            PropertyValueChanged -= BusinessObject_PropertyValueChanged;
            PropertyValueChanged += BusinessObject_PropertyValueChanged;
            _isMerged = true;
        }

        public bool IsPropertyMerged(string pInfoCheck)
        {
            // Throws if no public property with this name exists, because the overload below
            // dereferences it.
            PropertyInfo mergedTargetInfoCheck = GetType().GetProperty(pInfoCheck);
            return IsPropertyMerged(mergedTargetInfoCheck);
        }

        public bool IsPropertyMerged(PropertyInfo pInfoCheck)
        {
            foreach (PropertyInfo p in MergedValues)
            {
                if (pInfoCheck.Name == p.Name)
                    return true;
            }
            return false;
        }

        private void BusinessObject_PropertyValueChanged(object sender, BusinessObjectPropertyValueChangedEventArgs e)
        {
            PropertyInfo changedPropertyInfo = GetType().GetProperty(e.PropertyName);
            if (!ChangedValues.Contains(changedPropertyInfo))
                ChangedValues.Add(changedPropertyInfo);
        }


        /// <summary>
        /// Copies the target type's metadata fields by name. A field the source type lacks makes
        /// GetField return null, and that throws. The lock owner is never carried over.
        /// </summary>
        public T ConvertTo<T>() where T : BusinessObject
        {
            T bo = (T)Activator.CreateInstance(typeof(T));
            Type boType = bo.GetType();
            Type boTypeMaster = GetType();
            foreach (FieldInfo fInfo in bo.MetaData.FieldInfos) // copy all attributes even if not exist in new class type
            {
                if (fInfo.Name == "_lockedBySid")
                    continue;

                FieldInfo fromInfo = boTypeMaster.GetField(fInfo.Name, BusinessObjectBindingFlags.InstanceFields);
                FieldInfo toInfo = boType.GetField(fInfo.Name, BusinessObjectBindingFlags.InstanceFields);

                object value = fromInfo.GetValue(this);
                toInfo.SetValue(bo, value);
            }
            return bo;
        }

        public T Clone<T>() where T : BusinessObject
        {
            return Clone<T>(null);
        }

        /// <summary>
        /// Copies the non-public instance fields that both types share by name. Reading uses the
        /// target's FieldInfo on this object, so it assumes T's fields are declared on this
        /// object's type hierarchy.
        /// </summary>
        public T Clone<T>(T newBo) where T : BusinessObject
        {
            if (newBo == null)
            {
                newBo = (T)Activator.CreateInstance(typeof(T));
            }

            FieldInfo[] newBoFields = typeof(T).GetFields(BusinessObjectBindingFlags.InstanceFields);

            FieldInfo[] currentBoFields = GetType().GetFields(BusinessObjectBindingFlags.InstanceFields);

            foreach (FieldInfo info in newBoFields)
            {
                if (currentBoFields.Any(p => p.Name == info.Name))
                {
                    object value = info.GetValue(this);
                    info.SetValue(newBo, value);
                }
            }

            return newBo;
        }


        /// <summary>
        /// copies the current businessobject to a newly created businessobject type of the same class or to a subclass of the same class .
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Copy<T>() where T : BusinessObject
        {
            T newBo = Activator.CreateInstance<T>();
            return Copy(newBo);
        }

        /// <summary>
        /// copies the businessobject to one of the same base class subclass
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="newBo"></param>
        /// <returns></returns>
        public T Copy<T>(T newBo) where T : BusinessObject
        {
            return Copy(newBo, true);
        }

        /// <summary>
        /// copy the businessobject with a potentially newly generated primary key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="newBo">the businessobject to copy to</param>
        /// <param name="newPrimaryKey">Indicating whether a new primary key should be generated</param>
        /// <returns>copied businessobject</returns>
        public virtual T Copy<T>(T newBo, bool newPrimaryKey) where T : BusinessObject
        {
            // Inherits this record's model only when the target has none and this model is still
            // alive.
            if (newBo._dataModel == null && _dataModel != null && _dataModel.Target != null)
            {
                newBo.SetDataModel(DataModel);
            }
            foreach (MemberMetaData info in MetaData.ColumnMetaData)
            {
                // The lock owner is never copied. A copy starts unlocked.
                if (info.ColumnName == "LockedBySid")
                    continue;

                FieldInfo fInfo = info.Field;
                FieldInfo targetInfo = GetTargetFieldInfo<T>(fInfo);
                if (targetInfo == null)
                    continue;
                if (!info.IsPrimaryKey)
                {
                    object value = fInfo.GetValue(this);

                    targetInfo.SetValue(newBo, value);

                }
                else
                {
                    if (fInfo.FieldType == typeof(Guid))
                    {
                        // Only Guid keys are copied. With newPrimaryKey set, the copy gets a fresh
                        // Guid, so it is stored as a new row instead of overwriting the original.
                        object pk = newPrimaryKey ? Guid.NewGuid() : (Guid)fInfo.GetValue(this);
                        targetInfo.SetValue(newBo, pk);
                    }
                }
            }

            // The copy hook runs only when the source type is exactly T. Copies into a subclass
            // skip it, so their original key is not recorded.
            if (newBo != null && GetType() == typeof(T))
            {
                newBo.CopyHook((T)this);
            }
            return newBo;
        }


        private FieldInfo GetTargetFieldInfo<T>(FieldInfo sourceInfo) where T : BusinessObject
        {
            // A field declared on another type is looked up by name in T's metadata. The result is
            // null when T has no field with that name.
            if (sourceInfo.DeclaringType != typeof(T))
            {
                var metaDataObject = new BusinessObjectMetaData(typeof(T));
                FieldInfo inf =
                    metaDataObject.FieldInfos.Where(f => f.Name == sourceInfo.Name).FirstOrDefault();
                return inf;
            }
            return sourceInfo;
        }

        public virtual void CopyHook<T>(T sourceObject) where T : BusinessObject
        {

            // Remembers the source key so the copy can still refer back to the record it came
            // from.
            _originalPrimaryKeyValue = sourceObject.PrimaryKeyValue;
        }

        /// <summary>
        /// Sets Change Information in cases where this is not happening on the database level
        /// </summary>
        public virtual void SetChangeInformation()
        {

        }

        /// <summary>
        /// Sets Create Information in cases where this is not happening on the database level
        /// </summary>
        public virtual void SetCreatedInformation()
        {

        }

        /// <summary>
        /// used for forceful resource cleanup
        /// </summary>
        public virtual void Dispose()
        {

        }

        public Image GetMemberIcon()
        {
            return GetMemberIcon(new Size(16, 16));
        }

        public virtual Image GetMemberIcon(Size size)
        {
            return null;
        }

        /// <summary>
        /// requires Name, Description or DisplayName property that is set with a value to be.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reads the first property that exists, in the order Name, DisplayName, Description. A
            // property that is not a string, or that is null, gives null, not an empty string.
            PropertyInfo pInfo = GetType().GetProperty("Name");
            if (pInfo == null)
                pInfo = GetType().GetProperty("DisplayName");
            if (pInfo == null)
                pInfo = GetType().GetProperty("Description");
            if (pInfo != null && pInfo.CanRead) return pInfo.GetValue(this, null) as string;
            return string.Empty;
        }

        internal bool GetIsLockable()
        {
            return IsLockable;
        }

        public virtual IDescription GetInnerDescription(bool isMerged = false)
        {
            return null;
        }
        #endregion methods

        #region ISerializable Members

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }



        protected BusinessObject(SerializationInfo info, StreamingContext context)
        {
        }

        public void SetObjectState(BusinessObjectState businessObjectState)
        {
            _objectState = businessObjectState;
        }

        #endregion

        #region IBusinessObject Members

        /// <summary>
        /// Returns the first readable string column containing searchString, ignoring case. Guid,
        /// binary, RTF, id, SID and audit-name columns are skipped. Returns null when nothing
        /// matches, and throws when searchString is null.
        /// </summary>
        public virtual string ContainsString(string searchString)
        {
            foreach (MemberMetaData info in MetaData.ColumnMetaData)
            {
                if (info.Property.PropertyType != typeof(Guid) && info.Property.PropertyType != typeof(byte[]) && info.Property.CanRead && !info.ColumnName.EndsWith("RTF") && !info.ColumnName.EndsWith("EntryId") &&
                    !info.ColumnName.EndsWith("Sid") && !info.ColumnName.EndsWith("LastChangedByName") && !info.ColumnName.EndsWith("CreatedByName"))
                {
                    string value = info.Property.GetValue(this, null) as string;

                    if (value != null)
                    {
                        value = ValidateSearchValue(info.Property, value);
                        if (value.ToLower().Contains(searchString.ToLower()))
                        {
                            return value;
                        }
                    }

                }
            }
            return null;
        }
        protected virtual string ValidateSearchValue(PropertyInfo info, string value)
        {
            return value;
        }

        #endregion

        #region IEqualityComparer<BusinessObject> Members

        /// <summary>
        /// Equality is by primary key only, so two distinct unsaved records that both have an empty
        /// key compare equal.
        /// </summary>
        public bool Equals(BusinessObject x, BusinessObject y)
        {
            if (x == y)
                return true;
            if (x == null || y == null)
                return false;
            return x.PrimaryKeyValue == y.PrimaryKeyValue;
        }

        public int GetHashCode(BusinessObject obj)
        {
            if (obj == null)
                return 0;
            Guid primaryKeyValue = obj.PrimaryKeyValue;
            // Consistent with Equals: records with equal keys give the same hash code.
            return obj.PrimaryKeyValue.GetHashCode();
        }

        #endregion

    }

}
