// Stand-in for protobuf-net-data (ProtoBuf.Data.DataSerializer), which no served package provides.
// Only the members this product calls; tables go through protobuf-net as plain contracts.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ProtoBuf;

namespace ProtoBuf.Data
{
    /// <summary>
    /// Writes DataTables and DataSets to a protocol buffer stream and reads them back: table and
    /// column names, column types and row values (DBNull included).
    /// </summary>
    public static class DataSerializer
    {
        public static void Serialize(Stream stream, DataTable dataTable)
        {
            Serializer.Serialize(stream, new ProtoDataSet { Tables = { ProtoTable.From(dataTable) } });
        }

        public static void Serialize(Stream stream, DataSet dataSet)
        {
            ProtoDataSet proto = new ProtoDataSet { Name = dataSet.DataSetName };
            foreach (DataTable table in dataSet.Tables)
            {
                proto.Tables.Add(ProtoTable.From(table));
            }
            Serializer.Serialize(stream, proto);
        }

        public static DataTable DeserializeDataTable(Stream stream)
        {
            ProtoDataSet proto = Serializer.Deserialize<ProtoDataSet>(stream);
            return proto.Tables.Count > 0 ? proto.Tables[0].ToDataTable() : new DataTable();
        }

        public static DataSet DeserializeDataSet(Stream stream)
        {
            ProtoDataSet proto = Serializer.Deserialize<ProtoDataSet>(stream);
            DataSet dataSet = proto.Name != null ? new DataSet(proto.Name) : new DataSet();
            foreach (ProtoTable table in proto.Tables)
            {
                dataSet.Tables.Add(table.ToDataTable());
            }
            return dataSet;
        }

        [ProtoContract]
        private class ProtoDataSet
        {
            [ProtoMember(1)]
            public string Name;

            [ProtoMember(2)]
            public List<ProtoTable> Tables = new List<ProtoTable>();
        }

        [ProtoContract]
        private class ProtoTable
        {
            [ProtoMember(1)]
            public string Name;

            [ProtoMember(2)]
            public List<string> ColumnNames = new List<string>();

            [ProtoMember(3)]
            public List<string> ColumnTypes = new List<string>();

            [ProtoMember(4)]
            public List<ProtoRow> Rows = new List<ProtoRow>();

            public static ProtoTable From(DataTable table)
            {
                ProtoTable proto = new ProtoTable { Name = table.TableName };
                foreach (DataColumn column in table.Columns)
                {
                    proto.ColumnNames.Add(column.ColumnName);
                    proto.ColumnTypes.Add(column.DataType.FullName);
                }
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    ProtoRow protoRow = new ProtoRow();
                    foreach (DataColumn column in table.Columns)
                    {
                        protoRow.Values.Add(ProtoValue.From(row[column]));
                    }
                    proto.Rows.Add(protoRow);
                }
                return proto;
            }

            public DataTable ToDataTable()
            {
                DataTable table = new DataTable(Name);
                for (int i = 0; i < ColumnNames.Count; i++)
                {
                    table.Columns.Add(ColumnNames[i], Type.GetType(ColumnTypes[i]) ?? typeof(string));
                }
                foreach (ProtoRow protoRow in Rows)
                {
                    object[] values = new object[table.Columns.Count];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = protoRow.Values[i].ToValue(table.Columns[i].DataType);
                    }
                    table.Rows.Add(values);
                }
                table.AcceptChanges();
                return table;
            }
        }

        [ProtoContract]
        private class ProtoRow
        {
            [ProtoMember(1)]
            public List<ProtoValue> Values = new List<ProtoValue>();
        }

        /// <summary>
        /// One cell: DBNull, raw bytes, or the invariant text of the value.
        /// </summary>
        [ProtoContract]
        private class ProtoValue
        {
            [ProtoMember(1)]
            public bool IsNull;

            [ProtoMember(2)]
            public string Text;

            [ProtoMember(3)]
            public byte[] Bytes;

            public static ProtoValue From(object value)
            {
                if (value == null || value is DBNull)
                    return new ProtoValue { IsNull = true };
                if (value is byte[])
                    return new ProtoValue { Bytes = (byte[])value };
                if (value is DateTime)
                    return new ProtoValue { Text = ((DateTime)value).ToBinary().ToString() };
                if (value is TimeSpan)
                    return new ProtoValue { Text = ((TimeSpan)value).Ticks.ToString() };
                return new ProtoValue { Text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty };
            }

            public object ToValue(Type type)
            {
                if (IsNull)
                    return DBNull.Value;
                if (type == typeof(byte[]))
                    return Bytes ?? new byte[0];
                string text = Text ?? string.Empty;
                if (type == typeof(DateTime))
                    return DateTime.FromBinary(long.Parse(text));
                if (type == typeof(TimeSpan))
                    return new TimeSpan(long.Parse(text));
                if (type == typeof(Guid))
                    return new Guid(text);
                return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
