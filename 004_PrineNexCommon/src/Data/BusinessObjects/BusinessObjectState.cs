using System;
using System.Data.Entity;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// The state of a business object. The values equal those of EF's EntityState, so the two
    /// can be cast into each other.
    /// </summary>
    [Flags]
    public enum BusinessObjectState
    {
        Detached = EntityState.Detached,
        Unchanged = EntityState.Unchanged,
        Added = EntityState.Added,
        Deleted = EntityState.Deleted,
        Modified = EntityState.Modified
    }

    /// <summary>
    /// The sections a member can be shown in.
    /// </summary>
    [Flags]
    public enum Section
    {
        None = 0,
        Report = 1,
        Dashboard = 2,
        Template = 4,
        Api = 8
    }

    /// <summary>
    /// The answer of <see cref="MemberVisibilityAttribute.IsVisibleMember(System.Reflection.PropertyInfo, Section)"/>.
    /// </summary>
    public enum Visiblity
    {
        NotFound,
        Visible,
        Hidden,
        Depends
    }

    /// <summary>
    /// The data type of a custom field.
    /// </summary>
    public enum DataTypes
    {
        String,
        Int,
        Double,
        Bool,
        List,
        Currency,
        DateTime
    }
}
