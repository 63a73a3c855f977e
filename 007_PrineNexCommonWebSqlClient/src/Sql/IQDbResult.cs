/*
 * Carries the outcome of one remote command, which is either a result object or the exception it
 * raised. Serialization goes through the SerializationInfo extensions, which pack the fields into
 * one compressed Base64 string stored under the type's name.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Utils;

namespace PrineNex.Common.WebSqlClient.Sql
{
    [Serializable]
    [DoNotObfuscateType]
    [DoNotObfuscate]
    public class IQDbResult : ISerializable
    {
        private object _result;

        private Exception _error;

        /// <summary>
        /// Each of these two constructors sets one field and leaves the other null.
        /// </summary>
        public IQDbResult(Exception error)
        {
            _error = error;
        }

        public IQDbResult(object result)
        {
            _result = result;
        }

        public object Result { get { return _result; } }

        public Exception Error { get { return _error; } }



        public IQDbResult(SerializationInfo info, StreamingContext context)
        {
            info.WriteObject(this);
        }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddObject(this);
        }
    }
}
