/*
 * Holds the description of a link between business object types: an initial type and property, a
 * destination type with its property and primary key property name, and an interrelation type.
 * Each setter throws on a null type or a null or empty name. Nothing requires any value to be set,
 * so each getter returns null until its setter has run.
 */
using System;
using PrineNex.Common.Exceptions;

// ReSharper disable once CheckNamespace

namespace PrineNex.Common.Data.BusinessObjects
{
    public class BusinessObjectInterrelation
    {
        private Type _initialType = null;
        private Type _destinationTyp = null;
        private Type _interrelationType = null;

        /// <summary>
        /// Property names are kept as plain strings and only checked for being non-empty; nothing
        /// here resolves them against the stored types.
        /// </summary>
        private string _initialPropertyName = null;
        private string _destinationPropertyName = null;
        private string _destinationPrimaryKeyPropertyName=null;

        public Type InitialType
        {
            get { return _initialType; }
            set
            {
                // The string given to ArgumentNullException is its parameter name, so it shows up
                // in the exception's ParamName.
                if (null == value)
                {
                    throw new ArgumentNullException("InitialType::value");
                }
                _initialType = value;
            }
        }

        public Type DestinationTyp
        {
            get { return _destinationTyp; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("InitialType::value");
                }
                _destinationTyp = value;
            }
        }

        public string InitialPropertyName
        {
            get { return _initialPropertyName; }
            set
            {
                // IsNullOrEmpty rejects both null and "", but a name of only spaces such as " "
                // passes and is stored.
                if (string.IsNullOrEmpty(value))
                {
                    throw new StringArgumentNullOrEmptyException("InitialPropertyName::value");
                }
                _initialPropertyName = value;
            }
        }

        public string DestinationPrimaryKeyPropertyName
        {
            get { return _destinationPrimaryKeyPropertyName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new StringArgumentNullOrEmptyException("DestinationPrimaryKeyPropertyName::value");
                }
                _destinationPrimaryKeyPropertyName = value;
            }
        }

        public string DestinationPropertyName
        {
            get { return _destinationPropertyName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new StringArgumentNullOrEmptyException("DestinationPropertyName::value");
                }
                _destinationPropertyName = value;
            }
        }

        public Type InterrelationType
        {
            get { return _interrelationType; }
            set
            {
                // A rejected value leaves the previous type in place, since the field is assigned
                // only after the check.
                if (null == value)
                {
                    throw new ArgumentNullException("InterrelationType::value");
                }
                _interrelationType = value;
            }
        }
    }

}
