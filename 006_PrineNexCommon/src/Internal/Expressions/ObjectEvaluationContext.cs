namespace PrineNex.Common.Internal.Expressions
{
    using System;

    /// <summary>
    /// This evaluation context provides expando object function : objects are evaluated by name through <see cref="System.ComponentModel.TypeDescriptor" />.
    /// </summary>
    internal class ObjectEvaluationContext : DefaultEvaluationContext
    {
        private object _obj;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectEvaluationContext" /> class with the specified object.
        /// </summary>
        /// <param name="obj">object used to evaluate expressions.</param>
        public ObjectEvaluationContext(object obj)
        {
            this._obj = obj;
        }

        /// <summary>
        /// Instance of the object evaluated by properties.
        /// </summary>
        public virtual System.Object Object
        {
            get
            {
                return this._obj;
            }
            // Can be swapped, so one context can evaluate the same expression against several
            // objects in turn.
            set
            {
                this._obj = value;
            }
        }

        /// <summary>
        /// Gets the instance to evaluate properties (override to allow empty properties).
        /// </summary>
        public override object Instance
        {
            get
            {
                // A null object leaves TypeDescriptor without an instance; "this" then yields
                // null.
                return this.Object;
            }
        }
    }
}
