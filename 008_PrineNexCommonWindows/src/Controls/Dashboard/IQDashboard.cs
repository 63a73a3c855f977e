/*
 * Extends the DevExpress dashboard with localized WinForms strings, object data sources that carry
 * a custom pick manager, and a scan that reports, per data source, which fields a saved layout
 * uses. Much of it reaches non-public dashboard members through reflection: an item's data source,
 * its actual filter criteria, its data item repository and the pickManager field. IQSimpleOperator
 * turns one filter condition of a dashboard item into an ExpressionOperation, a property of the
 * data source's object type and a constant value, using GetDataSource and GetDataItemRepository to
 * resolve the operand. GetUsedFields first loads the layout into the dashboard, then reads the
 * same stream again as raw XML. Connection information passes its values to the SQL Server
 * parameter base, and DecryptPassword falls back to the text it was given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using DevExpress.Data.Filtering;
using DevExpress.DashboardCommon;
using DevExpress.DashboardCommon.Localization;
using DevExpress.DashboardCommon.Native;
using DevExpress.DashboardWin.Localization;
using PrineNex.Common.Controls;
using PrineNex.Common.Resources;
using PrineNex.Common.Utils;

namespace PrineNex.Common.Windows.Controls.Dashboard
{
    /// <summary>
    /// Serializable holder for a layout as raw bytes together with its name; both setters are
    /// internal, so only this assembly fills it.
    /// </summary>
    [Serializable]
    internal class IQUnderlayingControlLayout
    {
        public byte[] Layout { get; internal set; }
        public string Name { get; internal set; }
    }

    /// <summary>
    /// Serializable holder pairing a field name with an integer width; setters are internal to this
    /// assembly.
    /// </summary>
    [Serializable]
    internal class IQUnderlayingControlLayoutColumns
    {
        public string FieldName { get; internal set; }
        public int Width { get; internal set; }
    }

    /// <summary>
    /// Is raised when a data source is neccessary.
    /// </summary>
    public class DataSourceRequiredArgs : System.EventArgs
    {
        /// <summary>
        /// Name of the data source.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the data for the data source specified by the Name property.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Name is fixed here and read-only afterwards; Data stays null until a handler assigns it.
        /// </summary>
        public DataSourceRequiredArgs(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Localizer for WinForms dashboard strings that prefers entries in the application's string
    /// resources and defers to the stock DevExpress localizer for the rest.
    /// </summary>
    internal class IQDashboardLocalizer : DashboardWinResLocalizer
    {
        private DashboardWinResLocalizer _baseLocalizer;

        public DashboardWinResLocalizer BaseLocalizer
        {
            get
            {
                // Created on first use and reused for every later lookup.
                if (_baseLocalizer == null)
                {
                    _baseLocalizer = new DashboardWinResLocalizer();
                }
                return _baseLocalizer;
            }
        }

        public override string GetLocalizedString(DashboardWinStringId id)
        {
            try
            {
                // The key is the enum value's name prefixed by the type name, so an id named Foo
                // is looked up as "DashboardWinStringId.Foo".
                string key = "DashboardWinStringId." + id;
                if (IQResourceManager.StringResources.Contains(key))
                {
                    return IQResourceManager.StringResources.GetString(key);
                }
                return BaseLocalizer.GetLocalizedString(id);
            }
            catch
            {
                // Any exception from either lookup yields an empty string instead of propagating.
                return string.Empty;
            }
        }
    }


    /// <summary>
    /// All three properties have private setters and are set only in the constructor, so an
    /// instance does not change after it is built.
    /// </summary>
    public class IQSimpleOperator
    {
        #region Properties

        public bool IsValid
        {
            get { return this.OperatorType != null; }
        }

        public PropertyInfo LeftOperand { get; private set; }

        public PrineNex.Common.Data.ExpressionOperation? OperatorType { get; private set; }

        public object RightOperand { get; private set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Reads a binary or function operator of a dashboard item's filter. The left operand names
        /// a data item of the item, whose data member becomes the property of the data source's
        /// object type; the right operand gives the value. Other operators, and operands that name
        /// no data item, leave the operator invalid.
        /// </summary>
        public IQSimpleOperator(CriteriaOperator condition, DevExpress.DashboardCommon.DashboardItem item)
        {
            CriteriaOperator left = null;
            CriteriaOperator right = null;

            if (condition is BinaryOperator)
            {
                var binary = (BinaryOperator)condition;
                OperatorType = ConvertBinaryOperatorType(binary.OperatorType);
                left = binary.LeftOperand;
                right = binary.RightOperand;
            }
            else if (condition is FunctionOperator)
            {
                var function = (FunctionOperator)condition;
                OperatorType = ConvertFunctionOperatorType(function.OperatorType);
                // For function operators the first operand is the field and the second the value;
                // with fewer operands the missing ones stay null.
                left = function.Operands.FirstOrDefault();
                right = function.Operands.Skip(1).FirstOrDefault();
            }

            // Only a constant operand keeps a value; a field reference or any other expression on
            // the right leaves RightOperand null.
            var value = right as OperandValue;
            RightOperand = value != null ? value.Value : null;

            IDashboardDataSource dataSource = item.GetDataSource();
            // Without a data source or its Data object no lookup is attempted, which also
            // invalidates the operator below.
            DataItem dataItem = (dataSource != null && dataSource.Data != null) ? item.GetDataItemRepository(left, dataSource) : null;
            // The property is looked up by the data item's DataMember on the runtime type of the
            // Data object, so a member that type lacks gives null.
            LeftOperand = dataItem != null ? dataSource.Data.GetType().GetProperty(dataItem.DataMember) : null;

            // Clearing OperatorType here is what makes IsValid false even when the operator kind
            // itself was recognized.
            if (LeftOperand == null)
            {
                OperatorType = null;
            }
        }

        #endregion Constructor

        #region Methods

        #region private

        /// <summary>
        /// Maps string and date-interval functions to the library's operation; Contains becomes
        /// Like, both Today forms become Today, and every other function gives null.
        /// </summary>
        private PrineNex.Common.Data.ExpressionOperation? ConvertFunctionOperatorType(FunctionOperatorType functionOperatorType)
        {
            switch (functionOperatorType)
            {
                case FunctionOperatorType.StartsWith:
                    return PrineNex.Common.Data.ExpressionOperation.StartsWith;


                case FunctionOperatorType.EndsWith:
                    return PrineNex.Common.Data.ExpressionOperation.EndsWith;


                case FunctionOperatorType.Contains:
                    return PrineNex.Common.Data.ExpressionOperation.Like;


                case FunctionOperatorType.IsOutlookIntervalToday:
                case FunctionOperatorType.Today:
                    return PrineNex.Common.Data.ExpressionOperation.Today;


                case FunctionOperatorType.IsOutlookIntervalNextWeek:
                    return PrineNex.Common.Data.ExpressionOperation.NextWeek;


                case FunctionOperatorType.IsOutlookIntervalLaterThisYear:
                    return PrineNex.Common.Data.ExpressionOperation.LaterThisYear;


                case FunctionOperatorType.IsOutlookIntervalLaterThisWeek:
                    return PrineNex.Common.Data.ExpressionOperation.LaterThisWeek;


                case FunctionOperatorType.IsOutlookIntervalLaterThisMonth:
                    return PrineNex.Common.Data.ExpressionOperation.LaterThisMonth;


                case FunctionOperatorType.IsOutlookIntervalLastWeek:
                    return PrineNex.Common.Data.ExpressionOperation.LastWeek;


                case FunctionOperatorType.IsOutlookIntervalEarlierThisYear:
                    return PrineNex.Common.Data.ExpressionOperation.EarlierThisYear;


                case FunctionOperatorType.IsOutlookIntervalEarlierThisWeek:
                    return PrineNex.Common.Data.ExpressionOperation.EarlierThisWeek;


                case FunctionOperatorType.IsOutlookIntervalEarlierThisMonth:
                    return PrineNex.Common.Data.ExpressionOperation.EarlierThisMonth;


                case FunctionOperatorType.IsThisWeek:
                    return PrineNex.Common.Data.ExpressionOperation.ThisWeek;


                case FunctionOperatorType.IsOutlookIntervalTomorrow:
                    return PrineNex.Common.Data.ExpressionOperation.Tomorrow;


                case FunctionOperatorType.IsOutlookIntervalYesterday:
                    return PrineNex.Common.Data.ExpressionOperation.Yesterday;


                case FunctionOperatorType.IsThisYear:
                    return PrineNex.Common.Data.ExpressionOperation.ThisYear;


                case FunctionOperatorType.IsOutlookIntervalBeyondThisYear:
                    return PrineNex.Common.Data.ExpressionOperation.BeyondThisYear;


                case FunctionOperatorType.IsOutlookIntervalPriorThisYear:
                    return PrineNex.Common.Data.ExpressionOperation.PriorThisYear;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps only the six comparison operators; any other binary operator kind returns null and
        /// so marks the operator invalid.
        /// </summary>
        private PrineNex.Common.Data.ExpressionOperation? ConvertBinaryOperatorType(BinaryOperatorType binaryOperatorType)
        {
            switch (binaryOperatorType)
            {
                case BinaryOperatorType.Equal:
                    return PrineNex.Common.Data.ExpressionOperation.Equal;


                case BinaryOperatorType.Greater:
                    return PrineNex.Common.Data.ExpressionOperation.Greater;


                case BinaryOperatorType.GreaterOrEqual:
                    return PrineNex.Common.Data.ExpressionOperation.GreaterOrEqual;


                case BinaryOperatorType.Less:
                    return PrineNex.Common.Data.ExpressionOperation.Less;


                case BinaryOperatorType.LessOrEqual:
                    return PrineNex.Common.Data.ExpressionOperation.LessOrEqual;


                case BinaryOperatorType.NotEqual:
                    return PrineNex.Common.Data.ExpressionOperation.NotEqual;
                default:
                    return null;
            }
        }

        #endregion private

        #endregion Methods
    }

    /// <summary>
    /// Dashboard whose constructor fixes the currency culture and a synchronization context, and
    /// which can report the fields a layout uses per data source.
    /// </summary>
    public class IQDashboard : DevExpress.DashboardCommon.Dashboard
    {
        #region Constructor

        /// <summary>
        /// Runs once, before the first instance is created, and installs IQDashboardLocalizer as
        /// the active provider for all WinForms dashboard strings.
        /// </summary>
        static IQDashboard()
        {
            DevExpress.Utils.Localization.XtraLocalizer<DevExpress.DashboardWin.Localization.DashboardWinStringId>.SetActiveLocalizerProvider(new DevExpress.Utils.Localization.Internal.DefaultActiveLocalizerProvider<DevExpress.DashboardWin.Localization.DashboardWinStringId>(new IQDashboardLocalizer()));
        }

        public IQDashboard()
        {
            // Just to make sure, when the user doesn't changes anything that the dashboard
            // uses the correct culture.
            this.CurrencyCultureName = IQResourceManager.CurrentCulture.Name;

            // Without this the dashboard runs into a NullReferenceException on
            // SynchronizationContext.Current
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Wraps the object in an object data source and swaps in IQPickManager before the source
        /// is added, so the dashboard only ever holds it with the custom pick manager.
        /// </summary>
        public void AddDataSource(string name, object data)
        {
            IDashboardDataSource dataSource = new DashboardObjectDataSource(name, data);

            dataSource.CreateIQPickManager();

            this.DataSources.Add(dataSource);
        }

        /// <summary>
        /// Encodes the text as UTF-8 into a memory stream that is disposed once the overload
        /// returns; the result is fully built by then.
        /// </summary>
        public Dictionary<string, List<string>> GetUsedFields(string xml)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return GetUsedFields(ms);
            }
        }

        /// <summary>
        /// Returns field names keyed by data source Name. LoadFromXml replaces this dashboard's
        /// current layout, so calling this also leaves the given layout loaded.
        /// </summary>
        public Dictionary<string, List<string>> GetUsedFields(Stream stream)
        {
            // The stream is rewound before each of the two reads, so it must support seeking.
            stream.Seek(0, SeekOrigin.Begin);
            this.LoadFromXml(stream);

            Dictionary<string, List<string>> remainingFields = new Dictionary<string, List<string>>();
            Dictionary<string, string> datasourceNames = new Dictionary<string, string>();

            //fill list of usedFields with entries in CalculatedFields

            foreach (DevExpress.DashboardCommon.IDashboardDataSource datasource in this.DataSources)
            {
                // Data sources sharing a Name are merged into one list.
                if (!remainingFields.ContainsKey(datasource.Name))
                {
                    remainingFields.Add(datasource.Name, new List<string>());
                }

                // ComponentName is what the XML DataSource attributes refer to; if two sources
                // share one, the first keeps the mapping.
                if (!datasourceNames.ContainsKey(datasource.ComponentName))
                {
                    datasourceNames.Add(datasource.ComponentName, datasource.Name);
                }

                remainingFields[datasource.Name].AddRange(GetUsedFieldForDataSource(datasource));
            }

            stream.Seek(0, SeekOrigin.Begin);

            foreach (KeyValuePair<string, List<string>> item in this.InternalGetUsedFields(stream))
            {
                // Every DataSource attribute in the XML must name the ComponentName of a loaded
                // data source; an unknown one makes this indexer throw KeyNotFoundException.
                string realDatasourceName = datasourceNames[item.Key];

                if (!remainingFields.ContainsKey(realDatasourceName))
                {
                    remainingFields.Add(realDatasourceName, new List<string>());
                }

                remainingFields[realDatasourceName].AddRange(item.Value);
            }


            // Keys are copied to an array because assigning through the indexer while enumerating
            // Keys would invalidate the enumeration. Duplicates from the two passes are removed
            // here.
            foreach (string key in remainingFields.Keys.ToArray())
            {
                if (remainingFields[key] != null)
                {
                    remainingFields[key] = remainingFields[key].Distinct().ToList();
                }
            }
            return remainingFields;
        }

        #region calculatedFields

        /// <summary>
        /// Captures the shortest text between a pair of square brackets, so "[Price] * [Qty]"
        /// yields Price and Qty; compiled once and shared by all instances.
        /// </summary>
        static Regex fieldRegEx = new Regex(@"\[(.+?)\]", RegexOptions.Compiled);

        private static List<string> GetUsedFieldForDataSource(IDashboardDataSource datasource)
        {
            List<string> fieldsInCalculatedFields = GetUsedFieldsInCalculatedFields(datasource);

            List<string> fieldsInFilter = GetUsedFieldsInFilter(datasource);

            List<string> calculatedFieldNames = GetCalculatedFieldNames(datasource);

            // Example: calculated field Total = "[Price] * [Qty]" and filter "[Total] > 5" give
            // Price, Qty and Total, and removing the calculated field names leaves Price and Qty.
            // Union also drops duplicates across both lists.
            return fieldsInCalculatedFields.Union(fieldsInFilter).Except(calculatedFieldNames).ToList();
        }

        /// <summary>
        /// Collects bracketed names from every calculated field expression of the source,
        /// deduplicated; this includes names of other calculated fields, which the caller removes.
        /// </summary>
        private static List<string> GetUsedFieldsInCalculatedFields(IDashboardDataSource datasource)
        {
            List<string> usedFields = new List<string>();
            foreach (var calcField in datasource.CalculatedFields)
            {
                foreach (Match me in fieldRegEx.Matches(calcField.Expression))
                {
                    if (me.Groups.Count > 0)
                    {
                        // Group 1 is the text inside the brackets; group 0 would include the
                        // brackets themselves.
                        usedFields.Add(me.Groups[1].Value);
                    }
                }
            }
            return usedFields.Distinct().ToList();
        }

        private static List<string> GetCalculatedFieldNames(IDashboardDataSource datasource)
        {
            List<string> names = new List<string>();
            foreach (var field in datasource.CalculatedFields)
            {
                names.Add(field.Name);
            }
            return names;
        }

        /// <summary>
        /// Scans the data source's filter string with the same pattern; a null filter gives an
        /// empty list.
        /// </summary>
        private static List<string> GetUsedFieldsInFilter(IDashboardDataSource datasource)
        {
            var fields = new List<string>();

            string filter = datasource.Filter;
            if (filter == null)
            {
                return fields;
            }

            foreach (Match me in fieldRegEx.Matches(filter))
            {
                if (me.Groups.Count > 0)
                {
                    fields.Add(me.Groups[1].Value);
                }
            }
            return fields.Distinct().ToList();

        }

        #endregion calculatedFieldsS

        #region private

        /// <summary>
        /// Reads the stream as plain XML and groups DataMember values by the DataSource attribute
        /// value, which is a component name rather than the display Name.
        /// </summary>
        private Dictionary<string, List<string>> InternalGetUsedFields(Stream stream)
        {
            XDocument document = XDocument.Load(stream);
            // Any element carrying a DataSource attribute counts, at any depth, and becomes the
            // anchor for collecting members.
            List<XElement> nodes = document.Descendants().Attributes().Where(a => a.Name == "DataSource").Select(v => v.Parent).ToList();

            Dictionary<string, List<string>> fields = new Dictionary<string, List<string>>();

            if (nodes.Count == 0)
            {
                // for 13.1, 
                nodes.AddRange(nodes.Descendants().Attributes("DataSource").Select(v => v.Parent).ToList());
            }

            foreach (XElement node in nodes)
            {

                // Several elements can point to the same source; their members accumulate in one
                // list, duplicates included.
                string dataSource = node.Attribute("DataSource").Value;
                if (!fields.ContainsKey(dataSource))
                {
                    fields.Add(dataSource, new List<string>());
                }
                List<string> fieldList = fields[dataSource];

                List<string> dataMembers = this.GetDataMembers(node);

                fieldList.AddRange(dataMembers);
            }

            return fields;
        }

        /// <summary>
        /// Descendants excludes the element itself, so a DataMember attribute on the element that
        /// holds DataSource is not collected, while one nested deeper is collected under every
        /// ancestor that carries DataSource.
        /// </summary>
        private List<string> GetDataMembers(XElement node)
        {
            return node.Descendants().Attributes().Where(a => a.Name == "DataMember").Select(a => a.Value).ToList();
        }

        #endregion private

        #endregion Methods
    }
     
    /// <summary>
    /// SQL Server connection parameters built from server, database, user name and password; the
    /// public string constants hold fixed key names that this class does not read itself.
    /// </summary>
    public class IQDashboardDatabaseConnectionInformation : DevExpress.DataAccess.ConnectionParameters.SqlServerConnectionParametersBase
    {
        public const string DATABASE_NAME = "Database";
        public const string SERVER_NAME = "Server";
        public const string USER_NAME = "UserName";
        public const string PASSWORD_NAME = "Password";

        public const string CONNECTION_NAME = "Connection";
        public const string INFORMATION_NAME = "DatabaseInformation";

        /// <summary>
        /// All four values go straight to the base constructor with no checks or decryption.
        /// </summary>
        public IQDashboardDatabaseConnectionInformation(string serverName, string databaseName, string userName, string password) : base(serverName, databaseName, userName, password) { }

        /// <summary>
        /// The password as a layout keeps it: encrypted by IQSecurity. A layout saved before that keeps
        /// it as plain text, which is returned as it is.
        /// </summary>
        public static string DecryptPassword(string password)
        {
            // Only these two exception types are caught; any other failure from IQSecurity
            // propagates to the caller.
            try
            {
                return PrineNex.Common.Security.IQSecurity.Instance.Decrypt(password);
            }
            catch (FormatException)
            {
                return password;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return password;
            }
        }
    }

    public static class IQDashboardDataSourceExtension
    {
        /// <summary>
        /// Scans the dashboard's items in order and stops at the first whose data source is this
        /// instance; the interface comparison is by reference, so a separate but equal source is no
        /// match.
        /// </summary>
        public static bool IsUsedInDashboard(this IDashboardDataSource dataSource, DevExpress.DashboardCommon.Dashboard dashboard)
        {
            foreach (DevExpress.DashboardCommon.DashboardItem dashboardItem in dashboard.Items)
            {
                IDashboardDataSource ds = dashboardItem.GetIDashboardDataSource();
                if (ds != null && ds == dataSource)
                {
                    return true;
                }
            }
            return false;
        }

        #region PickManager

        public static void CreateIQPickManager(this IDashboardDataSource dataSource)
        {
            // The pick manager is bound to this data source when it is created and then written
            // into the source's private field.
            PickManager pickManager = new IQPickManager(dataSource);
            dataSource.SetPickManager(pickManager);
        }

        #region PickManager

        /// <summary>
        /// Writes the private pickManager field declared on DashboardObjectDataSource; the data
        /// source must be that type or derived from it, or reflection's SetValue throws
        /// ArgumentException. A missing field throws ArgumentNullException with the message given.
        /// </summary>
        internal static void SetPickManager(this IDashboardDataSource dataSource, PickManager picker)
        {
            // Private field in DashboardObjectDataSource, logically it should be AbstractDataSource, however its private (pickManager) field
            FieldInfo pickManagerField = typeof(DashboardObjectDataSource).GetField("pickManager", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (pickManagerField == null)
                throw new ArgumentNullException("PickManager field not found");

            pickManagerField.SetValue(dataSource, picker);
        }

        /// <summary>
        /// Reads the same field; returns null when it holds something other than a PickManager.
        /// </summary>
        internal static PickManager GetPickManager(this IDashboardDataSource dataSource)
        {
            // Private field in DashboardObjectDataSource, logically it should be AbstractDataSource, however its private (pickManager) field
            FieldInfo pickManagerField = typeof(DashboardObjectDataSource).GetField("pickManager", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (pickManagerField == null)
                throw new ArgumentNullException("PickManager field not found");

            return pickManagerField.GetValue(dataSource) as PickManager;
        }

        #endregion PickManager

        #endregion PickManager

        #region Properties

        /// <summary>
        /// Builds a data browser for the property path on the data source's Data object and reads
        /// the descriptor from the browser's non-public prop field.
        /// </summary>
        internal static System.ComponentModel.PropertyDescriptor FindProperty(this IDashboardDataSource dataSource, string propertyName)
        {
            DevExpress.Data.Browsing.RelatedDataBrowser rdb = new IQPropertiesProvider().DataContext.GetDataBrowser(dataSource.Data, propertyName, true) as DevExpress.Data.Browsing.RelatedDataBrowser;

            return rdb.GetType().GetField("prop", PrineNex.Common.Data.BusinessObjects.BusinessObjectBindingFlags.InstanceFields).GetValue(rdb) as System.ComponentModel.PropertyDescriptor;
        }

        #endregion Properties

        #region External datasource / InternalDatasource

        /// <summary>
        /// Reads the non-public DataProvider property through reflection; true only when its value
        /// implements IDataProvider, so a null provider gives false.
        /// </summary>
        public static bool IsExternalDataSource(this IDashboardDataSource dataSource)
        {
            object dataProvider = typeof(DevExpress.DashboardCommon.IDashboardDataSource).GetProperty("DataProvider", PrineNex.Common.Data.BusinessObjects.BusinessObjectBindingFlags.InstanceProperties | BindingFlags.NonPublic).GetValue(dataSource, null);

            if (!(dataProvider is DevExpress.DataAccess.Native.Data.IDataProvider))
            {
                return false;
            }
            return true;
        }

        #endregion External datasource / InternalDatasource
    }

    public static class IQDashboardItem
    {
        /// <summary>
        /// Looks up a DataSource property on the item's runtime type, public or not; null when the
        /// type has none or its value is not an IDashboardDataSource.
        /// </summary>
        public static IDashboardDataSource GetIDashboardDataSource(this DevExpress.DashboardCommon.DashboardItem item)
        {
            PropertyInfo DataSourcePropertyInfo = item.GetType().GetProperty("DataSource", PrineNex.Common.Data.BusinessObjects.BusinessObjectBindingFlags.InstanceProperties | BindingFlags.NonPublic);

            if (DataSourcePropertyInfo != null)
            {
                return DataSourcePropertyInfo.GetValue(item, null) as IDashboardDataSource;
            }
            return null;
        }

        /// <summary>
        /// Same lookup and result as GetIDashboardDataSource.
        /// </summary>
        public static IDashboardDataSource GetDataSource(this DevExpress.DashboardCommon.DashboardItem item)
        {
            PropertyInfo pi = item.GetType().GetProperty("DataSource", PrineNex.Common.Data.BusinessObjects.BusinessObjectBindingFlags.InstanceProperties | BindingFlags.NonPublic);

            if (pi != null)
            {
                return pi.GetValue(item, null) as IDashboardDataSource;
            }
            return null;
        }

        #region FilterOperator

        /// <summary>
        /// Null when the item has no data source, no ActualFilterCriteria property or no criteria;
        /// otherwise the criteria and the item are passed on together so operands can be resolved
        /// against the item.
        /// </summary>
        public static IQOperatorCollection GetFilterCriteria(this DevExpress.DashboardCommon.DashboardItem item)
        {
            if (GetDataSource(item) == null)
            {
                return null;
            }

            //' This is a internal property of the Dashboard, the way it should work (public accessable) in this version...
            PropertyInfo pi = item.GetType().GetProperty("ActualFilterCriteria", PrineNex.Common.Data.BusinessObjects.BusinessObjectBindingFlags.InstanceProperties | BindingFlags.NonPublic);

            if (pi != null)
            {
                DevExpress.Data.Filtering.CriteriaOperator co = pi.GetValue(item, null) as DevExpress.Data.Filtering.CriteriaOperator;
                if (co != null)
                {
                    return new IQOperatorCollection(co, item);
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the data item a filter operand refers to by matching the operand's text with the
        /// names stored in the item's non-public DataItemRepository dictionary.
        /// </summary>
        internal static DataItem GetDataItemRepository(this DevExpress.DashboardCommon.DashboardItem item, DevExpress.Data.Filtering.CriteriaOperator filterOperator, IDashboardDataSource dataSource)
        {
            if (filterOperator == null)
                return null;

            // A field operand prints as its name in brackets, so "[DataItem0]" becomes DataItem0
            // once both bracket characters are removed; brackets elsewhere in the text are removed
            // too.
            string realMemberName = filterOperator.ToString();
            realMemberName = realMemberName.Replace("[", string.Empty);
            realMemberName = realMemberName.Replace("]", string.Empty);

            PropertyInfo pi = item.GetType().GetProperty("DataItemRepository", PrineNex.Common.Data.BusinessObjects.BusinessObjectBindingFlags.InstanceProperties | BindingFlags.NonPublic);

            if (pi != null)
            {
                DataItemRepository dataItemRepository = pi.GetValue(item, null) as DataItemRepository;

                FieldInfo fi = dataItemRepository.GetType().GetField("dictionary", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fi != null)
                {
                    Dictionary<DataItem, string> Dict = fi.GetValue(dataItemRepository) as Dictionary<DataItem, string>;

                    if (Dict != null)
                    {
                        // Metadata of the Data object's runtime type restricts matches to data
                        // items whose DataMember names one of its columns.
                        PrineNex.Common.Data.BusinessObjects.MetaData.BusinessObjectMetaData bmd = new PrineNex.Common.Data.BusinessObjects.MetaData.BusinessObjectMetaData(dataSource.Data.GetType());
                        foreach (KeyValuePair<DataItem, string> dataItem in Dict)
                        {
                            // The first entry in dictionary enumeration order that passes both
                            // tests wins; if none does, the method falls through to null.
                            if (dataItem.Value == realMemberName && bmd.ColumnMetaData.Any(m => m.ColumnName == dataItem.Key.DataMember))
                            {
                                return dataItem.Key;
                            }
                        }
                    }
                }
            }
            return null;
        }

        #endregion FilterOperator
    }
}
