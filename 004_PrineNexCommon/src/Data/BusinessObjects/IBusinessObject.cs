using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using PrineNex.Common.Utils;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// A record identified by a Guid primary key.
    /// </summary>
    public interface IBusinessObject
    {
        Guid PrimaryKeyValue { get; }

        string ContainsString(string searchString);
    }

    /// <summary>
    /// A list of business objects.
    /// </summary>
    public interface IBusinessObjectList<T> : IList<T>, IMergableCollection where T : BusinessObject
    {
    }

    /// <summary>
    /// Objects edited together: one merged object stands for all of them, and its edits are
    /// written back to each.
    /// </summary>
    public interface IMergableCollection : IEnumerable
    {
        int Count { get; }

        BusinessObject GetMergedBusinessObject();

        void AssignMergedBusinessObject(BusinessObject businessObject);
    }

    /// <summary>
    /// The data model (a DbContext) the business objects are loaded from and saved to.
    /// </summary>
    public interface IDataModel : IDisposable
    {
        /// <summary>
        /// True when the model can no longer be used, so loaders return nothing.
        /// </summary>
        bool IsFaultState { get; }

        DbSet<T> GetQueryable<T>() where T : class;

        DbSet GetQueryable(Type type);

        BusinessObjectDataLoader<T> GetLoader<T>() where T : BusinessObject;

        BusinessObjectDataTypeLoader GetTypeLoader();

        void Add(BusinessObject businessObject);

        void Delete(BusinessObject businessObject);

        int SaveChanges();
    }

    /// <summary>
    /// A cache of loaded business objects by type.
    /// </summary>
    public interface IDataCache
    {
        /// <summary>
        /// Returns the cached list of the type, or null when the type is not cached.
        /// </summary>
        IList GetByType(Type type);
    }

    /// <summary>
    /// A business object that is loaded through a stored procedure.
    /// </summary>
    public interface IStoredProcedure
    {
        /// <summary>
        /// Returns the call that runs the procedure on a data model with the given parameters.
        /// </summary>
        Func<IDataModel, object[], IEnumerable> ExecuteFunc();

        void SetDataModel(IDataModel model);

        void LoadFromResultSet(IEnumerable resultSet);
    }

    /// <summary>
    /// The description (plain and RTF text) of a business object.
    /// </summary>
    public interface IDescription
    {
        BusinessObjectState ObjectState { get; set; }

        string Text { get; set; }

        string TextRTF { get; set; }
    }

    /// <summary>
    /// The definition of a custom field.
    /// </summary>
    public interface ICustomExpandDefault
    {
        Guid PrimaryKeyValue { get; }

        string DisplayName { get; }

        Type CLRType { get; }
    }

    /// <summary>
    /// The value of a custom field on a business object.
    /// </summary>
    public interface ICustomExpand
    {
        ICustomExpandDefault CustomExpandDefault { get; }

        BusinessObjectState ObjectState { get; set; }

        bool IsUnchanged { get; }

        bool IsMerged { get; }

        bool IsSearchResult { get; }

        string DisplayName { get; }

        int OrdinalPosition { get; }

        DataTypes Type { get; }

        string StringValue { get; set; }

        int? IntValue { get; set; }

        double? DecimalValue { get; set; }

        DateTime? DateTimeValue { get; set; }

        bool? BoolValue { get; set; }

        object ListValue { get; set; }

        IQCurrency CurrencyValue { get; }

        object GetValue();

        void ApplyValues(ICustomExpand customExpand);

        void SetMergedState(bool isMerged);
    }
}
