/*
 * Retries a database operation when it fails with an exception counted as transient, pausing a
 * fixed delay between attempts. Both ExecuteAction overloads share one loop: run the target, and
 * on an exception rethrow it unless it is transient and attempts remain. IsTransient checks the
 * exception's type hierarchy against TransientExceptions and then its inner exceptions, so a
 * wrapped DbException still counts. A lazily created shared instance uses the default settings.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Threading;

namespace PrineNex.Common.Data.SQL
{
    [Serializable]
    public class SQLTransientFaultHandling
    {
        public static int DEFAULT_RETRY_COUNT = 5;
        /// <summary>
        /// One tick, which is 100 nanoseconds, so the default pause between attempts is almost
        /// none.
        /// </summary>
        public static TimeSpan DEFAULT_DELAY = new TimeSpan(1);

        static SQLTransientFaultHandling _transientController;
        TimeSpan _delay;
        int _retryCount;
        List<Type> _transientExceptions;
        public SQLTransientFaultHandling() : this(DEFAULT_RETRY_COUNT, DEFAULT_DELAY) { }
        public SQLTransientFaultHandling(int retryCont, TimeSpan delay)
        {
            this._retryCount = retryCont;
            this._delay = delay;
        }
        public static SQLTransientFaultHandling TransientController
        {
            get
            {
                if (_transientController == null)
                {
                    _transientController = new SQLTransientFaultHandling();
                }
                return _transientController;
            }
        }
        /// <summary>
        /// Created on first access holding DbException and EntityException. The live list is
        /// returned, so types that callers add take part in later checks.
        /// </summary>
        public List<Type> TransientExceptions
        {
            get
            {
                if (this._transientExceptions == null)
                {
                    this._transientExceptions = new List<Type>();

                    this._transientExceptions.Add(typeof(DbException));
                    this._transientExceptions.Add(typeof(EntityException));
                }
                return this._transientExceptions;
            }
        }
        public TimeSpan Delay { get { return this._delay; } }
        public int RetryCount { get { return this._retryCount; } }
        /// <summary>
        /// RetryCount is the total number of attempts: with 5, the target runs up to five times,
        /// and the fifth failure is rethrown. A negative Delay is treated as zero, and if
        /// RetryCount is zero or less the target never runs.
        /// </summary>
        public virtual void ExecuteAction(Action target)
        {
            TimeSpan delay = this.Delay;
            if (delay < TimeSpan.Zero)
            {
                delay = TimeSpan.Zero;
            }


            for (int i = 0; i < this.RetryCount; i++)
            {
                try
                {
                    target();
                    break;
                }
                catch (Exception ex)
                {
                    if (!this.IsTransient(ex) || i == this.RetryCount - 1)
                    {
                        throw;
                    }
                    Thread.Sleep(delay);
                }
            }
        }
        public virtual T ExecuteAction<T>(Func<T> target)
        {
            TimeSpan delay = this.Delay;
            if (delay < TimeSpan.Zero)
            {
                delay = TimeSpan.Zero;
            }
            for (int i = 0; i < this.RetryCount; i++)
            {
                try
                {
                    return target();
                }
                catch (Exception ex)
                {
                    if (!this.IsTransient(ex) || i == this.RetryCount - 1)
                    {
                        throw;
                    }
                    Thread.Sleep(delay);
                }
            }
            // Reached only when RetryCount is zero or less, since every other path returns or
            // throws.
            return default(T);
        }
        /// <summary>
        /// Checks the exception's own type first, then recurses into InnerException until a match
        /// is found or the chain ends.
        /// </summary>
        bool IsTransient(Exception ex)
        {
            bool flag = this.IsTransient(ex.GetType());
            if (!flag && ex.InnerException != null)
            {
                flag = IsTransient(ex.InnerException);
            }
            return flag;
        }
        /// <summary>
        /// Matches a listed type or any of its subclasses, so SqlException, which derives from
        /// DbException, counts as transient.
        /// </summary>
        bool IsTransient(Type ex)
        {
            bool flag = this.TransientExceptions.Contains(ex);
            if (!flag && ex.BaseType != null)
            {
                flag = this.IsTransient(ex.BaseType);
            }
            return flag;
        }
    }
}
