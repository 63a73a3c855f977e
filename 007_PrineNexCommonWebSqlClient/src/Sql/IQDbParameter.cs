/*
 * A plain serializable parameter. Every DbParameter property is an auto-property with no
 * validation, so it stores exactly what it is given. IQDbCommand sends instances of it to the
 * service. CopyParametersTo maps them back onto another provider's parameters by reflection.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Runtime.Serialization;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.WebSqlClient.Sql
{
    [Serializable, DoNotObfuscateType, DoNotObfuscate]
    public class IQDbParameter : DbParameter, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the IQDbParameter class.
        /// </summary>
        public IQDbParameter()
        {

        }

        /// <summary>
        /// IsNullable is not copied and stays false. Value is copied by reference, so a mutable
        /// value such as a byte array is shared with the source parameter.
        /// </summary>
        public IQDbParameter(DbParameter parameter)
        {
            this.DbType = parameter.DbType;
            this.Direction = parameter.Direction;
            this.ParameterName = parameter.ParameterName;
            this.Size = parameter.Size;
            this.SourceColumn = parameter.SourceColumn;
            this.SourceColumnNullMapping = parameter.SourceColumnNullMapping;
            this.SourceVersion = parameter.SourceVersion;
            this.Value = parameter.Value;
        }

        /// <summary>
        /// A new instance starts at the enum's 0 value, AnsiString, until something assigns DbType.
        /// </summary>
        public override System.Data.DbType DbType
        {
            get;
            set;
        }

        public override System.Data.ParameterDirection Direction
        {
            get;
            set;
        }

        public override bool IsNullable
        {
            get;
            set;
        }

        public override string ParameterName
        {
            get;
            set;
        }

        public override int Size
        {
            get;
            set;
        }

        public override string SourceColumn
        {
            get;
            set;
        }

        public override bool SourceColumnNullMapping
        {
            get;
            set;
        }

        /// <summary>
        /// Unset, this holds 0, which is not a DataRowVersion member. IQDbCommand.CopyParametersTo
        /// checks for this before copying.
        /// </summary>
        public override DataRowVersion SourceVersion
        {
            get;
            set;
        }

        public override object Value
        {
            get;
            set;
        }

        /// <summary>
        /// Resetting sets Object. That differs from the AnsiString a fresh instance starts with.
        /// </summary>
        public override void ResetDbType()
        {
            this.DbType = DbType.Object;
        }

        #region ISerializable Member

        public IQDbParameter(SerializationInfo info, StreamingContext context)
        {
            info.WriteObject(this);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddObject(this);
        }

        #endregion
    }
}
