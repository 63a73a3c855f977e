/*
 * Carries a query result across the wire as a detached list of DataTables, together with output
 * parameter values or an error, in serializable form. IQDbCommand checks Error and OutParameter.
 * The implicit operator then turns the tables into a DataTableReader for callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PrineNex.Common.Data.BusinessObjects;
using System.Runtime.Serialization;

namespace PrineNex.Common.WebSqlClient.Sql
{
    [Serializable, DoNotObfuscateType, DoNotObfuscate]
    public class IQDbDataReader : ISerializable
    {
        public IQDbDataReader(Exception error)
        {
            this._error = error;
        }

        /// <summary>
        /// Initializes a new instance of the IQDbDataReader class.
        /// </summary>
        /// <param name="reader">The DbDataReader instance.</param>
        public IQDbDataReader(DbDataReader reader) 
            : this(reader, null)
        { 
        }

        public IQDbDataReader(DbDataReader reader, IEnumerable<DbParameter> outParameters)
        {
            // Each DataTable.Load consumes one result set and advances the reader. The loop ends
            // when the reader has closed after the last set. Because it is a do-while, at least
            // one table is added. Each table gets a random Guid name so names cannot clash.
            do
            {
                DataTable schemeTable = new DataTable(Guid.NewGuid().ToString());
                schemeTable.Load(reader);
                this.DataSet.Add(schemeTable);
            }
            while (!reader.IsClosed);

            // OutParameter stays null when there are no output parameters. ToDictionary throws
            // ArgumentException if two parameters share a name.
            if (outParameters != null && outParameters.Count() > 0)
            {
                this._outParameter = outParameters.ToDictionary(p => p.ParameterName, p => p.Value);
            }
        }

        public List<DataTable> DataSet
        {
            get
            {
                if (this._dataSet == null)
                    this._dataSet = new List<DataTable>();
                return this._dataSet;
            }
        }

        public Dictionary<string, object> OutParameter { get { return this._outParameter; } }

        internal Exception Error
        {
            get { return this._error; }
        }

        public static implicit operator DbDataReader(IQDbDataReader reader)
        {
            // The DataSet getter creates the list when it is empty, so this branch is taken even
            // for a reader built only from an error.
            if (reader.DataSet != null)
            {
                return new DataTableReader(reader.DataSet.ToArray());
            }
            return null;
        }

        #region ISerializable Member

        public IQDbDataReader(SerializationInfo info, StreamingContext context)
        {
            info.WriteObject(this);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddObject(this);
        }

        #endregion

        /// <summary>
        /// Set by the reader-based constructors. A reader created from an error has no tables until
        /// DataSet is first read.
        /// </summary>
        private List<DataTable> _dataSet; 
        private Dictionary<string, object> _outParameter;
        private Exception _error;
    }
}
