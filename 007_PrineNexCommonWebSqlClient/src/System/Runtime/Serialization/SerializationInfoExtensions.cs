/*
 * Packs an object's instance fields into a single SerializationInfo entry and restores them, so a
 * class can implement ISerializable with one call in each direction. AddObject gathers the
 * non-null fields that lack NonSerialized into a Hashtable keyed by field name, then serializes,
 * compresses and Base64-encodes it under the type's short name. WriteObject reverses those steps
 * back into the same fields. Fields typed List<DataTable> become lists of binary-serialized byte
 * arrays on the way out and are rebuilt into tables on the way in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Utils;

namespace System.Runtime.Serialization
{
    internal static class SerializationInfoExtensions
    {
        public static void AddObject(this SerializationInfo info, object obj)
        {
            Hashtable ht = new Hashtable();

            foreach (FieldInfo fi in GetSerializableFields(obj))
            {
                object value = fi.GetValue(obj);
                // Null fields are left out of the table, so on restore they keep whatever value
                // the instance already holds.
                if (value != null)
                {
                    // Only a field declared exactly as List<DataTable> is converted; each table
                    // becomes a binary byte array, and the list of arrays replaces the field's
                    // value.
                    if (fi.FieldType == typeof(List<DataTable>))
                    {
                        List<byte[]> l = new List<byte[]>();
                        List<DataTable> lt = value as List<DataTable>;
                        if (lt != null)
                        {
                            foreach (DataTable dt in lt)
                            {
                                byte[] ba = dt.SerializeObject(Serializer.Binary);
                                l.Add(ba);
                            }
                        }
                        value = l;
                    }
                    ht.Add(fi.Name, value);
                }
            }

            string cs = Convert.ToBase64String(BinaryUtils.CompressArray(ht.SerializeObject()));
            // The key is the type's short name, so WriteObject finds this entry only when it is
            // given an object of the same type.
            info.AddValue(obj.GetType().Name, cs);
        }

        public static void WriteObject(this SerializationInfo info, object obj)
        {
            string cs = info.GetValue(obj.GetType().Name, typeof(string)) as string;

            if (cs != null)
            {
                Hashtable ht = Convert.FromBase64String(cs).DecompressArray().DeserializeObject<Hashtable>();

                foreach (FieldInfo fi in GetSerializableFields(obj))
                {
                    // Fields missing from the table, such as those that were null when saved, are
                    // left untouched.
                    if (ht.ContainsKey(fi.Name))
                    {
                        object value = ht[fi.Name];
                        // Mirrors AddObject by turning the stored byte arrays back into tables; if
                        // the stored value is not a List<byte[]>, the field gets an empty list.
                        if (fi.FieldType == typeof(List<DataTable>))
                        {
                            List<byte[]> lb = value as List<byte[]>;

                            List<DataTable> lt = new List<DataTable>();
                            if (lb != null)
                                foreach (byte[] ba in lb)
                                {
                                    lt.Add(ba.DeserializeObject<DataTable>(Serializer.Binary));
                                }
                            value = lt;
                        }

                        fi.SetValue(obj, value);
                    }
                }
            }
        }

        /// <summary>
        /// Both directions use this same field set, so marking a field NonSerialized drops it from
        /// both saving and restoring.
        /// </summary>
        private static IEnumerable<FieldInfo> GetSerializableFields(object obj)
        {
            return
                obj.GetType()
                    .GetFields(BusinessObjectBindingFlags.InstanceFields)
                    .Where(f => f.CustomAttributes.All(a => a.AttributeType != typeof(NonSerializedAttribute)));
        }
    }
}
