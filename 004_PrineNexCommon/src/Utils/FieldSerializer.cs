/*
 * Converts object graphs to and from a binary form by reflecting over every instance field, public
 * or not, of a type and all its base types. Serialize walks the fields and hands each value to
 * WriteToStream. WriteToStream writes an entry of name, type name, optional array length, byte
 * length and payload, and recurses into Serialize for non-primitive values. Deserialize reverses
 * this through ReadFromStream. Both directions number non-primitive objects in the order they are
 * first met, so an object seen again is written once and afterwards only as a negative number.
 * Primitive values travel as UTF-8 text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.Utils
{
    [DoNotObfuscateType]
    public class FieldSerializer
    {
        /// <summary>
        /// The blob holds no element count for a top-level array, so the count of its top-level
        /// entries is taken as the array size before allocation.
        /// </summary>
        public static T Deserialize<T>(byte[] data)
        {
            var type = typeof (T);
            return (T) Deserialize(data, type, IsArray(type) ? CountEntries(data) : 0);
        }

        /// <summary>
        /// Walks entries without decoding payloads. For example, two entries with lengths 4 and -1
        /// give a count of 2.
        /// </summary>
        private static int CountEntries(byte[] data)
        {
            var count = 0;
            using (var r = new BinaryReader(new MemoryStream(data)))
            {
                while (r.BaseStream.Position != r.BaseStream.Length)
                {
                    r.ReadString();
                    var t = GetTypeFromString(r.ReadString());
                    // An array entry stores its element count ahead of the payload length, so that
                    // count must be consumed to reach the length.
                    if (t != null && IsArray(t))
                        r.ReadInt32();
                    var len = r.ReadInt32();
                    // A reference entry has a negative length and no payload, so the position does
                    // not move for it.
                    r.BaseStream.Position += Math.Max(len, 0);
                    count++;
                }
            }
            return count;
        }

        private static object Deserialize(byte[] data, Type type, int size = 0,
            Dictionary<int, object> objDict = null)
        {
            // Objects are made without running a constructor, so fields with no entry in the data
            // keep their default values.
            var obj = CreateInstance(type, size);
            var fields = GetAllFields(type);
            using (var ms = new BinaryReader(new MemoryStream(data)))
            {
                if (objDict == null)
                    objDict = new Dictionary<int, object>();
                // Numbered in the order the writer met them, so a later reference finds this one.
                objDict.Add(objDict.Count + 1, obj);
                // Array elements come first as exactly size unnamed entries, and any entries left
                // after them are treated as fields.
                if (IsArray(type))
                {
                    var arr = obj as Array;
                    for (var i = 0; i < size; i++)
                    {
                        var info = ReadFromStream(ms, type, objDict);
                        try
                        {
                            arr.SetValue(info.Item2, i);
                        }
                        catch (Exception ex)
                        {
                            throw new SerializationException(
                                "can not set array of type " + type.Name + " at " + i + " to value " + info.Item2, ex);
                        }
                    }
                }
                // GetAllFields lists a derived type's fields before its base type's, the same
                // order the writer uses. So when a base field shares a name with a derived one,
                // the nth entry with that name fills the nth matching field.
                var assigned = new HashSet<FieldInfo>();
                while (ms.BaseStream.Position != ms.BaseStream.Length)
                {
                    var info = ReadFromStream(ms, type, objDict);
                    var field = fields.Where(k => k.Name == info.Item1 && !assigned.Contains(k)).FirstOrDefault();
                    if (field == null)
                        throw new Exception("cant find field with name " + info.Item1);
                    assigned.Add(field);
                    try
                    {
                        field.SetValue(obj, info.Item2);
                    }
                    catch (Exception ex)
                    {
                        throw new SerializationException(
                            "can not set field " + field.Name + " of type " + type.Name + " to value " + info.Item2,
                            ex);
                    }
                }
                return obj;
            }
        }

        /// <summary>
        /// Reads one entry and returns its field name with the decoded value. Nested objects are
        /// decoded recursively, sharing objDict so reference numbers stay consistent.
        /// </summary>
        private static Tuple<string, object> ReadFromStream(BinaryReader sw, Type type,
            Dictionary<int, object> objDict)
        {
            var name = sw.ReadString();
            var fieldType = GetTypeFromString(sw.ReadString());
            // The type name "null" resolves to no type, which skips the check and leaves the value
            // null.
            if (fieldType != null)
            {
                // For an array, every entry is checked against the element type instead of a
                // field.
                var expectedType = GetExpectedType(type, name);
                if (expectedType == null)
                    throw new Exception("cant find field with name " + name);
                if (!expectedType.IsAssignableFrom(fieldType))
                    throw new SerializationException(
                        "type " + fieldType.FullName + " does not match " + name + " of type " + type.Name);
            }
            var size = 0;
            if (fieldType != null && IsArray(fieldType))
                size = sw.ReadInt32();

            object val = null;
            var len = sw.ReadInt32();
            // A negative length is a reference to an object written before.
            if (len < 0)
                return new Tuple<string, object>(name, objDict[-len]);
            // The payload is exactly the bytes a nested Serialize call produced, so the recursion
            // reads it through a fresh reader of its own.
            var data = new byte[len];
            sw.Read(data, 0, len);
            if (fieldType != null)
            {
                if (IsSerializerPrimitive(fieldType))
                {
                    val = DeserializePrimitive(data, fieldType);
                }
                else
                {
                    // Example: the top object gets number 1 and its first nested object gets 2. If
                    // a later field points back at the top object, its length reads -1 and the
                    // value resolves to objDict[1].
                    val = Deserialize(data, fieldType, size, objDict);
                }
            }
            return new Tuple<string, object>(name, val);
        }

        private static Type GetExpectedType(Type type, string name)
        {
            if (IsArray(type))
                return type.GetElementType();
            var field = GetAllFields(type).FirstOrDefault(k => k.Name == name);
            return field == null ? null : field.FieldType;
        }

        /// <summary>
        /// Recurses up to System.Object, listing the most derived type's fields first.
        /// </summary>
        private static IEnumerable<FieldInfo> GetAllFields(Type t)
        {
            var l = new List<FieldInfo>();
            var fi = t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            l.AddRange(fi);
            if (t.BaseType != null)
            {
                return l.Concat(GetAllFields(t.BaseType));
            }
            return l;
        }

        /// <summary>
        /// func decides per field whether it is written, and it is applied again at every nesting
        /// level.
        /// </summary>
        public static byte[] Serialize(object obj, Func<FieldInfo, bool> func)
        {
            return Serialize(obj, func, null, null);
        }

        private static byte[] Serialize(object obj, Func<FieldInfo, bool> func, MemoryStream stream,
            ObjectIDGenerator so)
        {
            // obj must not be null here; null values are only handled as entries inside
            // WriteToStream.
            var type = obj.GetType();
            var fields = GetAllFields(type);
            var top = false;
            if (stream == null)
            {
                top = true;
                stream = new MemoryStream();
            }
            var sw = new BinaryWriter(stream);
            if (so == null)
            {
                so = new ObjectIDGenerator();
            }
            bool first;
            // The object gets its number before any field is written. A field that points back at
            // it, directly or through a cycle, then finds an id and is written as a reference
            // instead of recursing again.
            so.GetId(obj, out first);
            if (IsArray(type))
            {
                // Elements are written as entries with an empty name, ahead of any fields.
                foreach (var val in (Array) obj)
                {
                    WriteToStream(val, "", func, sw, so);
                }
            }
            foreach (var field in fields)
            {
                if (func(field) == false)
                    continue;
                WriteToStream(field.GetValue(obj), field.Name, func, sw, so);
            }
            sw.Flush();
            var retVal = stream.ToArray();
            if (top)
            {
                sw.Dispose();
                stream.Dispose();
            }

            return retVal;
        }

        private static void WriteToStream(object val, string fName, Func<FieldInfo, bool> func, BinaryWriter sw,
            ObjectIDGenerator so = null)
        {
            // The empty payload is what null values and references end up writing.
            var serVal = new byte[0];
            long id = 0;
            bool first;
            Type valType = null;
            if (val != null)
            {
                valType = val.GetType();
            }
            if (valType != null)
            {
                // Primitives, strings included, never receive an id, so the same string is written
                // out in full each time it appears.
                if (IsSerializerPrimitive(valType) || val == null)
                {
                    serVal = SerializePrimitive(val);
                }
                else if ((id = so.HasId(val, out first)) == 0)
                {
                    // A nested object is serialized into a buffer of its own, which becomes this
                    // entry's payload. The id generator is shared so numbering continues across
                    // the graph.
                    serVal = Serialize(val, func, null, so);
                }
            }
            sw.Write(fName);
            if (valType != null)
            {
                // Primitives are named by their short type name, and other types by their
                // assembly-qualified name, which GetTypeFromString resolves back.
                sw.Write(GetStringFromType(valType));
                if (IsArray(valType))
                    sw.Write(((Array) val).Length);
            }
            else
            {
                sw.Write("null");
            }
            // An object written before goes as its number, negated, in place of the length.
            sw.Write(id == 0 ? serVal.Length : (int) -id);
            sw.Write(serVal);
        }

        private static Type GetTypeFromString(string typeName)
        {
            // These cases match the short names GetStringFromType writes for primitives. Any other
            // name is resolved as an assembly-qualified name, and "null" yields no type.
            switch (typeName)
            {
                case "String":
                    return typeof (string);
                case "Int16":
                    return typeof (short);
                case "Int32":
                    return typeof (int);
                case "Int64":
                    return typeof (long);
                case "UInt32":
                    return typeof (uint);
                case "UInt64":
                    return typeof (ulong);
                case "Single":
                    return typeof (float);
                case "Double":
                    return typeof (double);
                case "Boolean":
                    return typeof (bool);
                case "Guid":
                    return typeof (Guid);
                case "DateTime":
                    return typeof(DateTime);
                case "Byte":
                    return typeof(byte);
                case "SByte":
                    return typeof(sbyte);
                case "UInt16":
                    return typeof(ushort);
                case "Char":
                    return typeof(char);
            }
            return Type.GetType(typeName);
        }

        private static string GetStringFromType(Type type)
        {
            if (IsSerializerPrimitive(type))
                return type.Name;
            return type.AssemblyQualifiedName;
        }

        private static bool IsArray(Type t)
        {
            // Detects array types by their direct base type being System.Array.
            return t.BaseType != null && t.BaseType == typeof(Array);
        }

        private static object CreateInstance(Type t, int size)
        {
            if (IsArray(t))
            {
                return Array.CreateInstance(t.GetElementType(), size);
            }
            // Skips constructors and field initializers entirely; Deserialize then fills fields
            // from the data.
            return FormatterServices.GetUninitializedObject(t);
        }

        public static bool IsSerializerPrimitive(Type t)
        {
            // Nullable types are judged by their underlying type, so a field of type int? counts
            // as primitive like int.
            if (Nullable.GetUnderlyingType(t) != null)
            {
                return IsSerializerPrimitive(Nullable.GetUnderlyingType(t));
            }
            if (t.IsPrimitive == true)
                return true;
            if (t == typeof (string))
                return true;
            if (t == typeof (DateTime))
                return true;
            if (t == typeof (Guid))
                return true;
            return false;
        }

        private static object DeserializePrimitive(byte[] data, Type type)
        {
            // Every primitive payload is the UTF-8 text of the value, parsed back according to the
            // declared type.
            var val = System.Text.Encoding.UTF8.GetString(data);
            if (type == typeof (string))
                return val;
            if (type == typeof (int))
                return Convert.ToInt32(val);
            if (type == typeof (short))
                return Convert.ToInt16(val);
            if (type == typeof (long))
                return Convert.ToInt64(val);
            if (type == typeof (bool))
                return Convert.ToBoolean(val);
            // RoundtripKind restores the DateTimeKind that the "O" format wrote.
            if (type == typeof (DateTime))
                return DateTime.Parse(val, null, System.Globalization.DateTimeStyles.RoundtripKind);
            if (type == typeof (float))
                return Convert.ToSingle(val, System.Globalization.CultureInfo.InvariantCulture);
            if (type == typeof (double))
                return Convert.ToDouble(val, System.Globalization.CultureInfo.InvariantCulture);
            if (type == typeof (uint))
                return Convert.ToUInt32(val);
            if (type == typeof (ulong))
                return Convert.ToUInt64(val);
            if (type == typeof(byte))
                return Convert.ToByte(val);
            if (type == typeof(sbyte))
                return Convert.ToSByte(val);
            if (type == typeof(ushort))
                return Convert.ToUInt16(val);
            if (type == typeof(char))
                return Convert.ToChar(val);
            if (type == typeof(Guid))
                return Guid.Parse(val);
            return null;
        }

        private static byte[] SerializePrimitive(object val)
        {
            if (val == null)
                return new byte[0];
            var valType = val.GetType();
            if (IsSerializerPrimitive(val.GetType()) == false)
                throw new ArgumentException("use primitive otherwise object.toString() will be used");
            if (valType == typeof (DateTime))
            {
                // The "O" format keeps full tick precision and the kind, so the value parses back
                // unchanged.
                var dtStr = ((DateTime) val).ToString("O");
                return System.Text.Encoding.UTF8.GetBytes(dtStr);
            }
            if (valType == typeof (double) || valType == typeof (float))
                return System.Text.Encoding.UTF8.GetBytes(((IFormattable) val).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            // Other primitives use ToString. For example, true becomes "True", which
            // Convert.ToBoolean accepts on the way back.
            return System.Text.Encoding.UTF8.GetBytes(val.ToString());
        }
    }
}
