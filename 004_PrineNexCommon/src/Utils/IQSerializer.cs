/*
 * Wraps one object and encodes or decodes it with protobuf-net. DataTable and DataSet go through
 * ProtoBuf.Data's DataSerializer; everything else goes through a RuntimeTypeModel built by
 * reflection. The model is built lazily on first use by walking the item's type, its own public
 * instance fields, base types and generic arguments, then linking subclasses to their bases. Each
 * model is cached per root type in a static table shared by all instances. For Deserialize,
 * construct the serializer with an instance of the target type, because the wrapped item's runtime
 * type picks the branch and the model; afterwards the wrapped item is the decoded value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using ProtoBuf.Data;
using ProtoBuf.Meta;
using System.Linq;
using System.Data;
using System.Reflection;

namespace PrineNex.Common.Utils
{
    internal sealed class IQSerializer
    {
        #region FormatFields
        /// <summary>
        /// Types already visited while building this instance's model; this stops recursion on
        /// self-referencing or repeated types.
        /// </summary>
        [NonSerialized]
        private Hashtable _serializedTypes;
        /// <summary>
        /// Static so that each root type's model is built once and reused by every IQSerializer
        /// instance.
        /// </summary>
        [NonSerialized]
        private static Hashtable _serializationModelCache;
        [NonSerialized]
        private RuntimeTypeModel _serializationModel;
        /// <summary>
        /// Set by the constructor and replaced by the decoded object in Deserialize.
        /// </summary>
        private object _item;
        #endregion

        #region Constructor
        internal IQSerializer(object item)
        {
            _item = item;
        }
        #endregion

        #region Properties
        private System.Type InnerType
        {
            get
            {
                return _item.GetType();
            }
        }

        private object Item
        {
            get
            {
                return _item;
            }
        }

        private Hashtable SerializedTypes
        {
            get
            {
                if (_serializedTypes == null)
                {
                    _serializedTypes = new Hashtable();
                }
                return _serializedTypes;
            }
        }

        private static Hashtable SerializationModelCache
        {
            get
            {
                if (_serializationModelCache == null)
                {
                    _serializationModelCache = new Hashtable();
                }
                return _serializationModelCache;
            }
        }

        private RuntimeTypeModel SerializationModel
        {
            get
            {
                if (_serializationModel == null)
                {
                    // Only the root type is the key, so nested types discovered while building are
                    // reached through the root's model, not through their own entries.
                    System.Type cacheKey = InnerType;

                    if (SerializationModelCache.ContainsKey(cacheKey))
                    {
                        _serializationModel = SerializationModelCache[cacheKey] as RuntimeTypeModel;
                    }
                    else
                    {
                        var serializationModel = TypeModel.Create();
                        AddModelType(serializationModel, InnerType);
                        // Linking runs after every type is added, so each base present in the
                        // model is known when its subclasses are registered.
                        LinkModelTypes(serializationModel);
                        _serializationModel = serializationModel;
                        SerializationModelCache.Add(cacheKey, _serializationModel);
                    }
                }
                return _serializationModel;
            }
        }
        #endregion

        #region Serialize Functions
        private void LinkModelTypes(RuntimeTypeModel serializationModel)
        {
            foreach (MetaType type in serializationModel.GetTypes())
            {
                System.Type baseType = type.Type.BaseType;
                // A subtype link is made only when the base is itself in the model; types whose
                // base is object or outside the model stay unlinked.
                if (baseType != null && baseType != typeof(object) && serializationModel.IsDefined(baseType))
                {
                    MetaType baseMetaType = serializationModel[baseType];
                    int baseIdentifier = 40000;
                    var subTypes = baseMetaType.GetSubtypes();
                    int subTypeCount = subTypes != null ? subTypes.Count() :1;

                    //Generate idintifier based on 40'000 base id + 1 for next identifer, then the subclasses
                    int index = baseIdentifier + 1 + subTypeCount;

                    baseMetaType.AddSubType(index, type.Type);
                }
            }
        }

        /// <summary>
        /// Recurses into the declared type of each field or property; other member kinds are
        /// ignored.
        /// </summary>
        private void AddModelTypes(RuntimeTypeModel serializationModel, IEnumerable<MemberInfo> businessObjectFieldInfos)
        {
            foreach (MemberInfo memberInfo in businessObjectFieldInfos)
            {
                switch (memberInfo.MemberType)
                {
                    case MemberTypes.Field:
                        FieldInfo field = memberInfo as FieldInfo;
                        AddModelType(serializationModel,field.FieldType);
                        break;
                    case MemberTypes.Property:
                        PropertyInfo property = memberInfo as PropertyInfo;
                        AddModelType(serializationModel, property.PropertyType);
                        break;
                    default:
                        break;
                }
            }
        }

        private void AddModelTypes(RuntimeTypeModel serializationModel, IEnumerable<System.Type> businessObjectTypes)
        {
            foreach (System.Type businessObjectType in businessObjectTypes)
            {
                AddModelType(serializationModel, businessObjectType);
            }
        }

        private void AddModelType(RuntimeTypeModel serializationModel, System.Type businessObjectType)
        {
            //Exit condition
            if (businessObjectType == null)
            {
                return;
            }

            // The type is marked visited before recursing, so a type referring to itself ends the
            // recursion here.
            if (SerializedTypes.ContainsKey(businessObjectType))
            {
                return;
            }
            SerializedTypes.Add(businessObjectType, null);

            if (IsSerializableType(businessObjectType))
            {
                // Arrays are modelled through their element type, so Customer[] adds Customer.
                if (businessObjectType.IsArray && businessObjectType.HasElementType)
                {
                    businessObjectType = businessObjectType.GetElementType();
                }          

                //Raw fields
                List<MemberInfo> fieldInfos = new List<MemberInfo>(businessObjectType.GetFields(BusinessObjectBindingFlags.InstanceFields | BindingFlags.Public));

                //Remove non serializable
                fieldInfos.RemoveAll(info => Attribute.GetCustomAttribute(info, typeof(NonSerializedAttribute)) != null);                

                //Remove inherited
                fieldInfos.RemoveAll(info => info.DeclaringType != businessObjectType);

                //Remove events
                fieldInfos.RemoveAll(info => businessObjectType.GetEvent(info.Name, BusinessObjectBindingFlags.InstanceEvents) != null);               

                // Types with no own fields left after filtering are not added to the model.
                if (fieldInfos.Count > 0)
                {
                    MetaType surrogateMetaType = serializationModel.Add(businessObjectType, true);
                    // Reference tracking by default keeps shared and cyclic references as the same
                    // object after a round trip.
                    surrogateMetaType.AsReferenceDefault = true;

                    AddModelTypes(serializationModel,fieldInfos);

                    //Fieldname sort since reflection does not guarentee order
                    var names = fieldInfos.Select(info => info.Name);
                    // Sorting makes field numbers independent of reflection order: fields b and a
                    // always become a=1, b=2.
                    names = names.OrderBy(name => name);

                    System.Type serializableTypeBase = businessObjectType.BaseType;
                    if (serializableTypeBase != typeof(object))
                    {
                        // The base is added before this type's members are registered, so
                        // LinkModelTypes can later attach this type as its subtype.
                        AddModelType(serializationModel, serializableTypeBase);
                    }

                    surrogateMetaType.Add(names.ToArray());
                }                
            }
            else
            {
                // For types that are not serializable and not interfaces, only generic arguments
                // are explored, so List<Order> leads to Order being modelled.
                if (businessObjectType.IsInterface == false)
                {
                    //Other types
                    var genericTypes = businessObjectType.GetGenericArguments();
                    if (genericTypes!= null && genericTypes.Length > 0)
                    {
                        AddModelTypes(serializationModel, genericTypes);
                    }
                }
                return;
            }
        }         
        #endregion

        

        #region Helper Functions

        /// <summary>
        /// Returns false for IList implementers, object, string, structs and enums; returns true
        /// for a class deriving from object. Deeper classes recurse up their bases, so Customer :
        /// BusinessObject : object becomes true through BusinessObject.
        /// </summary>
        internal bool IsSerializableType(System.Type businessObjectType)
        {
            if (businessObjectType.GetInterface(typeof(IList).Name) != null)
            {
                return false;
            }

            if (businessObjectType.IsArray && businessObjectType.HasElementType)
            {
                businessObjectType = businessObjectType.GetElementType();
            }

            if (businessObjectType == null || businessObjectType == typeof(object) || businessObjectType.BaseType == typeof(ValueType))
            {
                return false;
            }
            else 
            {
                if (businessObjectType.BaseType == typeof(object) && businessObjectType != typeof(string))
                {
                    return true;
                }
                else if (businessObjectType != null && businessObjectType.BaseType != null && businessObjectType.BaseType != typeof(IList))
                {
                    return IsSerializableType(businessObjectType.BaseType);
                }
            }

            return false;
        }
        #endregion

        #region Serialize/Deserialize Functions
        /// <summary>
        /// Only the exact DataTable and DataSet types take the DataSerializer path; any other type,
        /// including a DataTable subclass, goes through the model.
        /// </summary>
        internal byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    if (InnerType == typeof(DataTable))
                    {
                        DataSerializer.Serialize(ms, Item as DataTable);
                    }
                    else if (InnerType == typeof(DataSet))
                    {
                        DataSerializer.Serialize(ms, Item as DataSet);
                    }
                    else
                    {
                        SerializationModel.Serialize(ms, Item);
                    }
                    ms.Position = 0;
                    return ms.ToArray();
                }
                finally
                {
                    ms.Close();
                }
            }
        }

        internal object Deserialize(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                try
                {
                    ms.Position = 0;
                    if (InnerType == typeof(DataTable))
                    {
                        _item = DataSerializer.DeserializeDataTable(ms);
                    }
                    else if (InnerType == typeof(DataSet))
                    {
                        _item = DataSerializer.DeserializeDataSet(ms);
                    }
                    else
                    {
                        // The wrapped instance is passed as the existing value, so protobuf-net
                        // fills it in, and the result becomes the new wrapped item.
                        _item = SerializationModel.Deserialize(ms, Item, InnerType);
                    }
                }
                finally
                {
                    ms.Close();
                }
            }
            // Because _item now holds the decoded value, a later InnerType reflects that value's
            // runtime type.
            return Item;

        }
        #endregion
    }
}
