/*
 * Declares marker attributes that hold no data. Each constructor only calls the base, so nothing
 * is stored and code can only check whether a marker is present. Each AttributeUsage sets where a
 * marker may be placed and whether derived types and overrides inherit it. None may be applied
 * twice to the same target, since AllowMultiple keeps its default of false.
 */
using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// Allowed on classes, structs, constructors and methods, and inherited through the
    /// AttributeUsage default.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Constructor |
        AttributeTargets.Method)
    ]
    public sealed class DoNotCaptureVariablesAttribute : Attribute
    {
        public DoNotCaptureVariablesAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Allowed on classes, structs and fields; the marker type itself carries two other markers
    /// from this file.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Field,
        Inherited = true)
    ]
    [DoNotObfuscate]
    [DoNotPrune]
    public sealed class DoNotCaptureAttribute : Attribute
    {
        public DoNotCaptureAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Classes only; it cannot be placed on structs or members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DoNotSealTypeAttribute : Attribute
    {
        public DoNotSealTypeAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Methods only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ReportExceptionAttribute : Attribute
    {
        public ReportExceptionAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Left unsealed, unlike the other markers here, so it can be subclassed; allowed on
    /// constructors and methods.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Constructor |
        AttributeTargets.Method)
    ]
    public class ReportUsageAttribute : Attribute
    {
        public ReportUsageAttribute() : base()
        {
        }

        public ReportUsageAttribute(string featureName)
            : base()
        {
        }
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Constructor |
        AttributeTargets.Method)
    ]
    public sealed class ObfuscateControlFlowAttribute : Attribute
    {
        public ObfuscateControlFlowAttribute()
            : base()
        {
        }
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Constructor |
        AttributeTargets.Method)
    ]
    public sealed class DoNotObfuscateControlFlowAttribute : Attribute
    {
        public DoNotObfuscateControlFlowAttribute()
            : base()
        {
        }
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Constructor |
        AttributeTargets.Method)
    ]
    public sealed class EncodeStringsAttribute : Attribute
    {
        public EncodeStringsAttribute()
            : base()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DoNotMoveAttribute : Attribute
    {
        public DoNotMoveAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Classes only, whereas the marker before it is for single methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DoNotMoveMethodsAttribute : Attribute
    {
        public DoNotMoveMethodsAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Allowed on any target; Inherited = false keeps derived classes and overriding members from
    /// picking it up through inherited attribute lookup.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class DoNotObfuscateAttribute : Attribute
    {
        public DoNotObfuscateAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Type-level form: limited to classes, structs, interfaces, enums and delegates, and also not
    /// inherited.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Interface |
        AttributeTargets.Enum |
        AttributeTargets.Delegate,
        Inherited = false)
    ]
    public sealed class DoNotObfuscateTypeAttribute : Attribute
    {
        public DoNotObfuscateTypeAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Same targets and inheritance rule as the any-target marker above.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class DoNotPruneAttribute : Attribute
    {
        public DoNotPruneAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Type-level form with the same restrictions as the other type-only marker.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Interface |
        AttributeTargets.Enum |
        AttributeTargets.Delegate,
        Inherited = false)
    ]
    public sealed class DoNotPruneTypeAttribute : Attribute
    {
        public DoNotPruneTypeAttribute()
            : base()
        {
        }
    }
}
