/*
 * Converts objects to and from byte arrays in one of several formats chosen by the Serializer
 * value. It also has helpers for images, gzip, embedded resources, byte comparison, COM interface
 * lookup and gradient bitmaps. The public SerializeObject and DeserializeObject overloads default
 * to Binary and dispatch to private per-format pairs, and a null input gives null or default(T) on
 * every route. The business-object format flattens a BusinessObject, or a generic list of them,
 * into a DataTable using column metadata and packs that table with IQSerializer. It then wraps the
 * packed bytes with the runtime type in a binary-serialized KeyValuePair, so reading can rebuild
 * the same shape. JSON and protobuf reads need a target type, so only the generic
 * DeserializeObject supports them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.Common.Utils
{
    public class BinaryUtils
    {
        /// <summary>
        /// Uses the Binary format, so the bytes can only be read back through the Binary path, such
        /// as the one-argument DeserializeObject.
        /// </summary>
        public static byte[] SerializeObject(object obj)
        {
            return SerializeObject(obj, Serializer.Binary);
        }

        public static byte[] SerializeObject(object obj, Serializer serializer)
        {
            // Null input returns null before any format is tried; an enum value with no case also
            // returns null rather than throwing.
            if (obj == null)
            {
                return null;
            }

            switch (serializer)
            {
                case Serializer.Binary:
                    return BinarySerializeObject(obj);
                case Serializer.XML:
                    return XMLSerializeObject(obj);
                case Serializer.Json:
                    return JSONSerializeObject(obj);
                case Serializer.ProtoBuf:
                    return ProtoBufSerializeObject(obj);
                case Serializer.BinaryBusinessObject:
                    return BinaryBusinessObjectSerializeObject(obj);
                default:
                    return null;
            }
        }

        public static object DeserializeObject(byte[] serializeData)
        {
            return DeserializeObject(serializeData, Serializer.Binary);
        }

        public static object DeserializeObject(byte[] serializeData, Serializer serializer)
        {
            if (serializeData == null)
            {
                return null;
            }

            switch (serializer)
            {
                case Serializer.Binary:
                    return BinaryDeserializeObject(serializeData);
                case Serializer.XML:
                    return XMLDeserializeObject(serializeData);
                case Serializer.Json:
                    // This overload has no target type, and both DataContractJsonSerializer and
                    // IQSerializer need one to read, so callers must use DeserializeObject<T> for
                    // Json and ProtoBuf.
                    throw new NotImplementedException("Generic type required");
                case Serializer.ProtoBuf:
                    throw new NotImplementedException("Generic type required");
                case Serializer.BinaryBusinessObject:
                    return BinaryBusinessObjectDeserializeObject(serializeData);
                default:
                    return null;
            }
        }

        public static T DeserializeObject<T>(byte[] serializeData)
        {
            return DeserializeObject<T>(serializeData, Serializer.Binary);
        }

        /// <summary>
        /// Returns default(T) for null data or an enum value with no case. The Binary and XML paths
        /// also return default(T) when the decoded object is not a T, while BinaryBusinessObject
        /// casts directly and throws on a mismatch.
        /// </summary>
        public static T DeserializeObject<T>(byte[] serializeData, Serializer serializer)
        {
            if (serializeData == null)
            {
                return default(T);
            }

            switch (serializer)
            {
                case Serializer.Binary:
                    return BinaryDeserializeObject<T>(serializeData);
                case Serializer.XML:
                    return XMLDeserializeObject<T>(serializeData);
                case Serializer.Json:
                    return JSONDeserializeObject<T>(serializeData);
                case Serializer.ProtoBuf:
                    return ProtoBufDeserializeObject<T>(serializeData);
                case Serializer.BinaryBusinessObject:
                    return BinaryBusinessObjectDeserializeObject<T>(serializeData);
                default:
                    return default(T);
            }
        }

        #region JSON
        private static byte[] JSONSerializeObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The serializer is built from the runtime type, so reading the bytes back needs that
            // same concrete type as T.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Encodes the JSON text as UTF-8 and reuses the byte-array overload.
        /// </summary>
        private static T JSONDeserializeObject<T>(string obj)
        {
            return JSONDeserializeObject<T>(Encoding.UTF8.GetBytes(obj));
        }

        private static T JSONDeserializeObject<T>(byte[] obj)
        {
            using (MemoryStream stream = new MemoryStream(obj))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }
        #endregion

        #region XML
        private static byte[] XMLSerializeObject(object obj)
        {
            if (obj == null)
                return null;

            using (MemoryStream stream = new MemoryStream())
            {
                // NetDataContractSerializer writes CLR type names into the XML, which is why the
                // non-generic XML read can rebuild the object without being told its type.
                NetDataContractSerializer formatter = new NetDataContractSerializer();
                formatter.Serialize(stream, obj);

                return stream.ToArray();
            }
        }

        private static T XMLDeserializeObject<T>(byte[] obj)
        {
            object deserializedObject = XMLDeserializeObject(obj);
            // A payload of another type gives default(T) instead of an InvalidCastException.
            if (deserializedObject is T)
            {
                return (T)deserializedObject;
            }
            return default(T);
        }

        private static object XMLDeserializeObject(byte[] obj)
        {
            if (obj == null)
                return null;

            using (MemoryStream stream = new MemoryStream(obj))
            {
                NetDataContractSerializer formatter = new NetDataContractSerializer()
                    {
                        Binder = new SerializationBinder()
                    };

                return formatter.Deserialize(stream);
            }
        }
        #endregion

        #region Binary
        private static T BinaryDeserializeObject<T>(byte[] obj)
        {
            object deserializedObject = BinaryDeserializeObject(obj);
            if (deserializedObject is T)
            {
                return (T)deserializedObject;
            }
            return default(T);
        }
        private static byte[] BinarySerializeObject(object obj)
        {
            if (obj == null)
                return null;

            using (MemoryStream stream = new MemoryStream())
            {
                // The Simple assembly style writes only short assembly names, and the reading side
                // resolves by short name in CurrentDomain_AssemblyResolve.
                BinaryFormatter formatter = new BinaryFormatter()
                    {
                        Binder = new SerializationBinder(),
                        AssemblyFormat = FormatterAssemblyStyle.Simple
                    };
                formatter.Serialize(stream, obj);

                return stream.ToArray();
            }
        }

        private static object BinaryDeserializeObject(byte[] obj)
        {
            using (MemoryStream stream = new MemoryStream(obj))
            {
                try
                {
                    // The handler is attached only for this call and detached in finally, so it is
                    // removed after both success and an exception.
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    BinaryFormatter formatter = new BinaryFormatter();
                    return formatter.Deserialize(stream);
                }
                finally
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                }
            }
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // args.Name is a full display name such as "Asm, Version=..., Culture=...". Only the
            // part before the first comma is compared, so any loaded assembly with that simple
            // name matches. Returns null when none is loaded, so resolution fails as usual.
            string targetName = args.Name.Split(',').FirstOrDefault();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == targetName)
                {
                    return assembly;
                }
            }
            return null;
        }
        #endregion

        #region ProtoBuff
        private static T ProtoBufDeserializeObject<T>(byte[] data)
        {
            if (data == null) return default(T);

            // T needs a public parameterless constructor. The new instance only tells IQSerializer
            // which type to build its model for, and the decoded value replaces it.
            IQSerializer serializer = new IQSerializer(Activator.CreateInstance<T>());
            return (T)serializer.Deserialize(data);
        }

        private static byte[] ProtoBufSerializeObject(object obj)
        {
            if (obj == null) return null;

            IQSerializer serializer = new IQSerializer(obj);
            return serializer.Serialize();
        }
        #endregion

        #region Image

        public static byte[] SerializeImage(Image image, ImageFormat format)
        {
            if (image == null)
                return null;

            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, format);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Unlike SerializeObject, a null array is not turned into null here; the MemoryStream
        /// constructor throws ArgumentNullException.
        /// </summary>
        public static Image DeserializeImage(byte[] obj)
        {
            // The stream must stay open for the lifetime of the image.
            MemoryStream stream = new MemoryStream(obj);
            return Image.FromStream(stream);
        }
        #endregion

        #region Business Object
        private static T BinaryBusinessObjectDeserializeObject<T>(byte[] serializeData)
        {
            // Direct cast, so a result of another type throws InvalidCastException rather than
            // giving default(T).
            return (T) BinaryBusinessObjectDeserializeObject(serializeData);
        }

        private static object BinaryBusinessObjectDeserializeObject(byte[] serializeData)
        {
            if (serializeData == null)
            {
                return null;
            }

            // This is the envelope written by BinaryBusinessObjectSerializeObject. Key is the
            // original runtime type, either a BusinessObject subclass or a generic list, and Value
            // is the protobuf-packed DataTable.
            KeyValuePair<System.Type, byte[]> typeAndData = BinaryDeserializeObject<KeyValuePair<System.Type, byte[]>>(serializeData);
            DataTable dataTable = ProtoBufDeserializeObject<DataTable>(typeAndData.Value);
            // The stored type must have a parameterless constructor. For a list, the first generic
            // argument is the element type, so List<Customer> gives Customer.
            object resultValue = Activator.CreateInstance(typeAndData.Key);
            System.Type businessType = resultValue is BusinessObject ? resultValue.GetType() : resultValue.GetType().GetGenericArguments().FirstOrDefault();
            if (!IsBusinessObjectType(businessType))
            {
                throw new ArgumentException("Object not type of BusinessObject");
            }

            BusinessObjectMetaData bom = new BusinessObjectMetaData(businessType);
            foreach (DataRow row in dataTable.Rows)
            {
                // A single object is written as exactly one row and is filled in place; for a
                // list, each row gets a new element instance.
                object resultObject = resultValue is BusinessObject ? resultValue : Activator.CreateInstance(businessType);

                foreach (MemberMetaData columnMetaData in bom.ColumnMetaData)
                {
                    // Columns are found by ColumnName, matching the names CreateDataTable gave
                    // them on the writing side.
                    DataColumn column = dataTable.Columns[columnMetaData.ColumnName];
                    object value = row[column];
                    // DBNull written for null properties on the way out is turned back into null
                    // before the property is set.
                    if (value == DBNull.Value)
                    {
                        value = null;
                    }
                    columnMetaData.Property.SetValue(resultObject, value);
                }

                // A single BusinessObject already holds the values, so only list results need the
                // new element added.
                if(resultValue is IList)
                {
                    (resultValue as IList).Add(resultObject);
                }
            }

            return resultValue;
        }

        private static byte[] BinaryBusinessObjectSerializeObject(object obj)
        {
            // Mirrors the read side. A BusinessObject gives its own type and anything else gives
            // its first generic argument, so a non-generic, non-BusinessObject yields null and
            // fails the check below. obj is non-null here because SerializeObject filters null.
            System.Type businessType = obj is BusinessObject ? obj.GetType() : obj.GetType().GetGenericArguments().FirstOrDefault();
            if (!IsBusinessObjectType(businessType))
            {
                throw new ArgumentException("Object not type of BusinessObject");
            }

            DataTable dataTable = CreateDataTable(businessType);
            // A single object is wrapped in a one-element list so both shapes go through the same
            // row loop; every list item must be a BusinessObject, or the foreach cast throws.
            IList items = obj is IList ? (obj as IList) : new List<BusinessObject>() { (obj as BusinessObject) };
            BusinessObjectMetaData bom = new BusinessObjectMetaData(businessType);
            foreach (BusinessObject item in items)
            {
                DataRow row = dataTable.NewRow();
                foreach (MemberMetaData columnMetaData in bom.ColumnMetaData)
                {
                    DataColumn column = dataTable.Columns[columnMetaData.ColumnName];
                    object value = columnMetaData.Property.GetValue(item);
                    // DataRow does not accept null, so missing values are stored as DBNull, which
                    // every column allows.
                    if (value == null)
                    {
                        value = DBNull.Value;
                    }
                    row[column] = value;
                }
                dataTable.Rows.Add(row);
            }

            byte[] dataTableBytes = ProtoBufSerializeObject(dataTable);
            // obj.GetType() is stored rather than businessType, so the reader recreates the list
            // type when a collection was written.
            return BinarySerializeObject(new KeyValuePair<System.Type, byte[]>(obj.GetType(), dataTableBytes));
        }

        /// <summary>
        /// Walks BaseType until it reaches BusinessObject (true) or runs out at null (false), so a
        /// subclass at any depth qualifies and a null type gives false.
        /// </summary>
        private static bool IsBusinessObjectType(System.Type type)
        {
            if (type == null)
            {
                return false;
            }
            else if (type == typeof(BusinessObject))
            {
                return true;
            }
            else
            {
                return IsBusinessObjectType(type.BaseType);
            }
        }

        private static DataTable CreateDataTable(System.Type type)
        {
            BusinessObjectMetaData bom = new BusinessObjectMetaData(type);
            DataTable dataTable = new DataTable();

            foreach (MemberMetaData columnMetaData in bom.ColumnMetaData)
            {
                System.Type columnType = columnMetaData.Property.PropertyType;
                // DataColumn cannot hold Nullable<T>, so nullable properties are unwrapped: int?
                // becomes an Int32 column, and nulls are carried by AllowDBNull.
                System.Type baseType = columnType.IsNullable() ? columnType.GetGenericArguments().First() : columnType;

                var column = dataTable.Columns.Add(columnMetaData.ColumnName, baseType);
                column.AllowDBNull = true;
            }

            return dataTable;
        }
        #endregion

        #region GZip

        /// <summary>
        /// Returns false when either array is null, even when both are; otherwise returns true only
        /// for equal lengths with equal bytes at every index.
        /// </summary>
        public static bool CompareByteArray(byte[] arr0, byte[] arr1)
        {
            if (arr0 == null || arr1 == null)
                return false;

            if (arr0.GetLength(0) != arr1.GetLength(0))
                return false;

            for (int i = 0; i < arr0.GetLength(0); i++)
            {
                if (arr0[i] != arr1[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Takes the COM object's IUnknown and queries it for each interface with a non-empty GUID
        /// in the assembly of knownAssemblyType. Returns the first interface the object answers to,
        /// in GetTypes order, or null if none match.
        /// </summary>
        public static System.Type GetUnknownComType(object comObject, System.Type knownAssemblyType)
        {
            Guid guid;
            IntPtr pUnkImplementer = Marshal.GetIUnknownForObject(comObject);

            Assembly tapiassembly = Assembly.GetAssembly(knownAssemblyType);
            System.Type[] types = tapiassembly.GetTypes();

            foreach (System.Type t in types)
            {
                guid = t.GUID;
                if ((t.IsInterface) && (guid != Guid.Empty))
                {
                    IntPtr pIntf = IntPtr.Zero;
                    Marshal.QueryInterface(pUnkImplementer, ref guid, out pIntf);
                    if (pIntf != IntPtr.Zero)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        #endregion

        ///<summary>
        ///GZip Compress/Decompress of Binary Serialization Object
        /// </summary>
        public static byte[] CompressArray(byte[] arr)
        {
            // Closing the GZipStream before ToArray writes the final gzip block into ms;
            // MemoryStream.ToArray still works after the stream is closed.
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                using (GZipStream gzs = new GZipStream(ms, CompressionMode.Compress))
                {
                    gzs.Write(arr, 0, arr.Length);
                    gzs.Close();
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// arr must hold a complete gzip stream; the whole decompressed output is copied into msd
        /// and returned.
        /// </summary>
        public static byte[] DecompressArray(byte[] arr)
        {
            using (MemoryStream ms = new System.IO.MemoryStream(arr))
            {
                using (MemoryStream msd = new MemoryStream())
                {
                    using (GZipStream gzs = new GZipStream(ms, CompressionMode.Decompress))
                    {
                        gzs.CopyTo(msd);
                        gzs.Flush();
                        gzs.Close();
                        return msd.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// fullPath is the manifest resource name. A missing resource gives an empty string rather
        /// than null.
        /// </summary>
        public static string GetEmbeddedResourceString(System.Type assemblyType, string fullPath)
        {
            using (Stream resourceStream = assemblyType.Assembly.GetManifestResourceStream(fullPath))
            {
                if (resourceStream == null)
                {
                    return string.Empty;
                }

                using (StreamReader streamReader = new StreamReader(resourceStream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// A missing resource gives an empty array. Otherwise the whole resource is read in one
        /// call sized by the stream length.
        /// </summary>
        public static byte[] GetEmbeddedResource(System.Type assemblyType, string fullPath)
        {
            using (Stream resourceStream = assemblyType.Assembly.GetManifestResourceStream(fullPath))
            {
                if (resourceStream == null)
                {
                    return new byte[0];
                }

                using (BinaryReader streamReader = new BinaryReader(resourceStream))
                {
                    return streamReader.ReadBytes((int)resourceStream.Length);
                }
            }
        }

        /// <summary>
        /// Copies from the input's current position to its end; the input stream is left open for
        /// the caller.
        /// </summary>
        public static byte[] StreamToArray(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static Image GetGradientImage(int color, Size size)
        {
            return GetGradientImage(color, size, LinearGradientMode.Vertical);
        }

        /// <summary>
        /// color is a packed ARGB int as Color.FromArgb(int) reads it. The end color keeps the same
        /// RGB with alpha 180, so opaque red 0xFFFF0000 fades to partly transparent red. The caller
        /// owns the returned bitmap and must dispose it.
        /// </summary>
        public static Image GetGradientImage(int color, Size size, LinearGradientMode mode)
        {
            Bitmap img = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(img))
            {
                Color topColor = Color.FromArgb(color);
                Color bottomColor = Color.FromArgb(180, topColor);
                Rectangle r = new Rectangle(0, 0, size.Width, size.Height);
                using (LinearGradientBrush br = new LinearGradientBrush(r, topColor, bottomColor, mode))
                {
                    g.FillRectangle(br, r);
                }
            }
            return img;
        }

    }

   
}
