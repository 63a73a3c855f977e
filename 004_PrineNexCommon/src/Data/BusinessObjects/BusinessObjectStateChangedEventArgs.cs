/*
 * Carries one state transition of a business object: the object together with its previous and
 * current BusinessObjectState. The internal constructor rejects a null object and any state value
 * that is not a named enum member, so handlers can read all three properties without checking
 * them. BusinessObjectList reads Item and CurrentState from it to drop an object that has become
 * Deleted.
 */
using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    public class BusinessObjectStateChangedEventArgs : EventArgs
    {
        private BusinessObject _item;
        private BusinessObjectState _oldState;
        private BusinessObjectState _currentState;

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <value>The item.</value>
        public BusinessObject Item
        {
            get { return _item; }
        }

        /// <summary>
        /// Gets old state.
        /// </summary>
        /// <value>The old state.</value>
        public BusinessObjectState OldState
        {
            get { return _oldState; }
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <value>The current state.</value>
        public BusinessObjectState CurrentState
        {
            get { return _currentState; }
        }

        internal BusinessObjectStateChangedEventArgs(BusinessObject businessObject, BusinessObjectState oldState, BusinessObjectState currentState)
        {
            if (businessObject == null)
                throw new ArgumentNullException("businessObject");

            // Enum.IsDefined accepts only named members, so an integer cast to BusinessObjectState
            // with no matching member throws ArgumentOutOfRangeException here.
            if (!Enum.IsDefined(typeof(BusinessObjectState), oldState))
                throw new ArgumentOutOfRangeException("oldState is invalid");

            if (!Enum.IsDefined(typeof(BusinessObjectState), currentState))
                throw new ArgumentOutOfRangeException("currentState is invalid");

            _item = businessObject;
            _oldState = oldState;
            _currentState = currentState;
        }
    }
}
