/*
 * Extends a dashboard viewer so that it supplies SQL Server credentials to the dashboard's own
 * queries, feeds object data into internal data sources, keeps pivot grid column widths in the
 * user's registry, and reads a dashboard item's filter as a flat list of simple operators.
 * Credentials come from a cache keyed by "server;database". The dashboard's SQL data sources fill
 * it on first access, and a DatabaseInformation element in each loaded layout adds to it.
 * ConfigureDataConnection then copies the cached user name and password into each connection.
 * DataLoading raises DataSourceRequired on a background invocation, and the handler's data is
 * wrapped and attached to the data source. The helper types below flatten filter criteria and hide
 * or relabel fields in the field pickers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using DevExpress.DashboardCommon;
using DevExpress.DashboardCommon.Native;
using DevExpress.DashboardWin;
using DevExpress.DashboardWin.Native;
using DevExpress.Data.Browsing.Design;
using DevExpress.Data.Filtering;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.DataAccess.Sql;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Resources;
using PrineNex.Common.Telemetry;
using PrineNex.Common.Threading;
using PrineNex.Common.Utils;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Views;
using Microsoft.Win32;

namespace PrineNex.Common.Windows.Controls.Dashboard {
    public class IQDashboardViewer : DashboardViewer, IIQControl {
        public delegate void DataSourceRequiredHandler(object sender, DataSourceRequiredArgs args);

        public enum DataSources {
            Project, WorkPackage, Planning, Action, Budget, BudgetPosition
        }

        private IQView _currentView;
        private string _fqn;
        /// <summary>
        /// Map from "server;database" to connection parameters that hold a user name and password;
        /// see DatabaseConnections.
        /// </summary>
        private Dictionary<string, SqlServerConnectionParametersBase> _databaseConnections;
        /// <summary>
        /// Set when DataLoading fires and cleared by EndValidateDataSource; LoadLayout returns
        /// false while it is set.
        /// </summary>
        private bool _loading;
        public static object _lockObject = new object();
        private string _name;

        /// <summary>
        /// Built on first access from the current Dashboard's external SQL data sources, keeping
        /// only those whose server, database, user name and password are all non-empty. The first
        /// entry for a key wins. Once built, the map is kept for the life of the viewer, and
        /// LoadConnectionInfos only adds to it.
        /// </summary>
        protected Dictionary<string, SqlServerConnectionParametersBase> DatabaseConnections {
            get {
                if (_databaseConnections == null) {
                    _databaseConnections = new Dictionary<string, SqlServerConnectionParametersBase>();
                    foreach (var item in Dashboard.DataSources) {
                        if (item.IsExternalDataSource()) {
                            var sqlDataSource = item as DashboardSqlDataSource;
                            if (sqlDataSource != null) {
                                var sqlServerConnectionParametersBase = ((SqlDataSource)sqlDataSource).ConnectionParameters as SqlServerConnectionParametersBase;
                                if (sqlServerConnectionParametersBase != null) {
                                    if (!string.IsNullOrEmpty(sqlServerConnectionParametersBase.ServerName) &&
                                        !string.IsNullOrEmpty(sqlServerConnectionParametersBase.DatabaseName) &&
                                        !string.IsNullOrEmpty(sqlServerConnectionParametersBase.UserName) &&
                                        !string.IsNullOrEmpty(sqlServerConnectionParametersBase.Password)) {
                                        // Example: server "srv1" and database "Sales" give the key
                                        // "srv1;Sales"; the same key is built in
                                        // ConfigureDataConnection and LoadConnectionInfos.
                                        var key = sqlServerConnectionParametersBase.ServerName + ";" + sqlServerConnectionParametersBase.DatabaseName;
                                        if (!_databaseConnections.ContainsKey(key)) {
                                            _databaseConnections.Add(key, sqlServerConnectionParametersBase);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return _databaseConnections;
            }
        }

        /// <summary>
        /// Cached only once GetFQN returns a non-empty value, so an empty result is computed again
        /// on the next read.
        /// </summary>
        public string FQN {
            get {
                if (string.IsNullOrEmpty(_fqn)) {
                    _fqn = this.GetFQN();
                }
                return _fqn;
            }
        }

        public event DataSourceRequiredHandler DataSourceRequired;

        /// <summary>
        /// Both constructors wire the same three handlers and start with an empty IQDashboard; only
        /// the container argument differs.
        /// </summary>
        public IQDashboardViewer(IContainer container) : base(container) {
            AllowPrintDashboardItems = true;
            DashboardLoaded += IQDashboardViewer_DashboardLoaded;
            DataLoading += IQDashboardViewer_DataLoading;
            ConfigureDataConnection += IQDashboardViewer_ConfigureDataConnection;
            Dashboard = new IQDashboard();
        }

        public IQDashboardViewer() {
            AllowPrintDashboardItems = true;
            DataLoading += IQDashboardViewer_DataLoading;
            DashboardLoaded += IQDashboardViewer_DashboardLoaded;
            ConfigureDataConnection += IQDashboardViewer_ConfigureDataConnection;
            Dashboard = new IQDashboard();
        }

        /// <summary>
        /// Only SQL Server parameters whose "server;database" key is cached get the user name and
        /// password set; all other connections pass through unchanged.
        /// </summary>
        void IQDashboardViewer_ConfigureDataConnection(object sender, ConfigureDataConnectionEventArgs e) {
            var connectionParameters = e.ConnectionParameters as SqlServerConnectionParametersBase;
            if (connectionParameters != null) {
                var key = connectionParameters.ServerName + ";" + connectionParameters.DatabaseName;
                if (DatabaseConnections.ContainsKey(key)) {
                    var param = DatabaseConnections[connectionParameters.ServerName + ";" + connectionParameters.DatabaseName];

                    connectionParameters.UserName = param.UserName;
                    connectionParameters.Password = param.Password;
                }
            }
        }

        /// <summary>
        /// Returns false for a null array, while a data load is being validated, or when any step
        /// throws. The same stream is read twice: once for connection infos and once for the
        /// layout.
        /// </summary>
        public bool LoadLayout(byte[] layoutStream) {
            try {
                if ((layoutStream == null) || _loading) return false;
                using (var stream = new MemoryStream(layoutStream, false)) {
                    // Must run before LoadFromXml: it caches the credentials and rewinds the
                    // stream to position 0, so the dashboard is read from the start.
                    LoadConnectionInfos(stream);
                    // A fresh IQDashboard replaces the current one, and its currency culture
                    // follows the application's current culture before the XML is applied.
                    Dashboard = new IQDashboard();
                    Dashboard.CurrencyCultureName = IQResourceManager.CurrentCulture.Name;
                    Dashboard.LoadFromXml(stream);
                }
                return true;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Reads only the first DatabaseInformation element. Each child node must carry Server,
        /// Database, UserName and Password attributes; a missing attribute makes .Value throw, so
        /// LoadLayout returns false. Passwords pass through DecryptPassword before caching, and
        /// keys that are already cached are left as they are.
        /// </summary>
        private void LoadConnectionInfos(MemoryStream stream) {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, the XmlDocument does not fetch external DTDs or entities while
            // parsing the layout.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stream);
            var databaseInformation = xmlDocument.DocumentElement.GetElementsByTagName("DatabaseInformation");
            if (databaseInformation.Count > 0) {
                foreach (XmlNode databaseNode in databaseInformation[0].ChildNodes) {
                    var server = databaseNode.Attributes["Server"].Value;
                    var dbName = databaseNode.Attributes["Database"].Value;
                    var userName = databaseNode.Attributes["UserName"].Value;
                    var password = IQDashboardDatabaseConnectionInformation.DecryptPassword(databaseNode.Attributes["Password"].Value);

                    if (!string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(dbName) && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password)) {
                        var key = server + ";" + dbName;
                        if (!DatabaseConnections.ContainsKey(key)) {
                            DatabaseConnections.Add(key, new IQDashboardDatabaseConnectionInformation(server, dbName, userName, password));
                        }
                    }
                }
            }
            // Rewinds for the second read in LoadLayout.
            stream.Position = 0;
        }

        void IQDashboardViewer_DashboardLoaded(object sender, DashboardLoadedEventArgs e) {
        }

        /// <summary>
        /// The registry value name is FQN + "_" + _name; any value that is not a byte array is
        /// ignored.
        /// </summary>
        private void LoadPivotGridLayout() {
            var data = GetRKControls().GetValue(FQN + "_" + _name, null);
            if (data is byte[])
                LoadPivotGridLayout((byte[])data);
        }

        /// <summary>
        /// The outer list holds one entry per underlying control, and each entry's Layout is itself
        /// a serialized list of field widths. Controls are matched by name and fields by field
        /// name; names that no longer exist are skipped.
        /// </summary>
        private void LoadPivotGridLayout(byte[] value) {
            var list = ((byte[])value).DeserializeObject<List<IQUnderlayingControlLayout>>();
            foreach (var item in list) {
                var pgc = ((IUnderlyingControlProvider)this).GetUnderlyingControl(item.Name) as DevExpress.XtraPivotGrid.PivotGridControl;
                if (pgc != null) {
                    var colList = item.Layout.DeserializeObject<List<IQUnderlayingControlLayoutColumns>>();
                    foreach (var col in colList) {
                        var field = pgc.Fields[col.FieldName];
                        if (field != null) {
                            field.Width = col.Width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saving runs before base disposal, while the underlying pivot grids can still be queried.
        /// </summary>
        protected override void Dispose(bool disposing) {
            SavePivotGridLayout();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nothing is written when FQN is empty.
        /// </summary>
        private void SavePivotGridLayout() {
            if (string.IsNullOrEmpty(FQN)) return;
            var binaryData = GetPivotGridLayout();
            GetRKControls().SetValue(FQN + "_" + _name, binaryData);
        }

        /// <summary>
        /// Mirrors the nested format read by LoadPivotGridLayout: the field widths of each pivot
        /// grid are serialized first, then the list of all grids.
        /// </summary>
        private byte[] GetPivotGridLayout() {
            var list = new List<IQUnderlayingControlLayout>();
            foreach (var control in ((IUnderlyingControlProvider)this).GetUnderlyingControls()) {
                var pgc = control as DevExpress.XtraPivotGrid.PivotGridControl;
                if (pgc != null) {
                    list.Add(new IQUnderlayingControlLayout {
                        Name = control.Name,
                        Layout = pgc.Fields.OfType<DevExpress.XtraPivotGrid.PivotGridField>().Select(c => new IQUnderlayingControlLayoutColumns { FieldName = c.FieldName, Width = c.Width }).ToList().SerializeObject()
                    });
                }
            }
            return list.SerializeObject();
        }

        /// <summary>
        /// Opens HKEY_CURRENT_USER\Software for writing and opens or creates the settings subkey
        /// beneath it; CreateSubKey returns the existing key when present.
        /// </summary>
        private Microsoft.Win32.RegistryKey GetRKControls() {
            try {
                return Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey(ControlConfiguration.RegistryPathControlSettings);
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Collects the filter criteria of every item bound to the named internal data source, so
        /// several items on one source all add their operators. A source without data gets a
        /// temporary object data source built from GetInstance&lt;T&gt;() through
        /// IQAppDomain.Invoke. The finally block puts the original Data back whenever it was
        /// replaced, even if reading the criteria throws.
        /// </summary>
        public IQOperatorCollection GetConditions<T>(String dataSourceName) where T : BusinessObject, new() {
            var result = new IQOperatorCollection();
            foreach (var item in Dashboard.Items) {
                var dataSource = item.GetDataSource();
                if (dataSource != null && ((IDashboardComponent)dataSource).Name == dataSourceName && !dataSource.IsExternalDataSource()) {
                    dataSource.CreateIQPickManager();
                    var oldData = dataSource.Data;
                    try {
                        if (dataSource.Data == null) {
                            IQAppDomain.Invoke(() => {
                                var o = GetInstance<T>();
                                dataSource.Data = new DashboardObjectDataSource(((IDashboardComponent)dataSource).Name, o);
                            });
                        }
                        var condition = item.GetFilterCriteria();
                        if (condition != null) {
                            result.AddRange(condition);
                        }
                    }
                    finally {
                        if (dataSource.Data != oldData) {
                            IQAppDomain.Invoke(() => { dataSource.Data = oldData; });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a T whose writable DateTime and DateTime? properties are set to DateTime.Now;
        /// all other properties keep their defaults.
        /// </summary>
        private T GetInstance<T>() where T : BusinessObject, new() {
            T result = new T();
            foreach (var item in result.GetType().GetProperties()) {
                if (item.CanWrite) {
                    if (item.PropertyType == typeof(DateTime) || item.PropertyType == typeof(DateTime?)) {
                        item.SetValue(result, DateTime.Now);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Marks the viewer as loading, then hands ValidateDataSource to IQAppDomain.BeginInvoke
        /// together with EndValidateDataSource, which clears the flag.
        /// </summary>
        void IQDashboardViewer_DataLoading(object sender, DataLoadingEventArgs e) {
            _loading = true;
            Action validateDataSourceAsync = delegate {
                ValidateDataSource(e.DataSourceName);
            };
            Action endValidateDataSource = EndValidateDataSource;
            IQAppDomain.BeginInvoke(validateDataSourceAsync, endValidateDataSource);
        }

        /// <summary>
        /// Runs under a lock on this viewer, so validations of different data sources happen one at
        /// a time.
        /// </summary>
        private void ValidateDataSource(String dataSourceName) {
            lock (this) {
                var dataSource = Dashboard.DataSources.FirstOrDefault(d => ((IDashboardComponent)d).Name == dataSourceName);                
                if (dataSource != null && !dataSource.IsExternalDataSource()) {
                   
                    dataSource.CreateIQPickManager();                    
                    // The event is raised only when it has subscribers and the source is used in
                    // the dashboard and is not yet wrapped in a DashboardObjectDataSource. Once
                    // wrapped, later loads of the same source skip it.
                    if (DataSourceRequired != null && !(dataSource.Data is DashboardObjectDataSource) && dataSource.IsUsedInDashboard(Dashboard)) {
                        var args = new DataSourceRequiredArgs(((IDashboardComponent)dataSource).Name);
                        DataSourceRequired(this, args);
                        // The handler's args.Data is attached through IQAppDomain.Invoke, between
                        // BeginUpdate and EndUpdate. DashboardInternalException is rethrown and
                        // any other exception is written to the event log.
                        IQAppDomain.Invoke(() => {
                            try {
                                Dashboard.BeginUpdate();
                                dataSource.Data = new DashboardObjectDataSource(((IDashboardComponent)dataSource).Name, args.Data);
                                Dashboard.EndUpdate();
                            }
                            catch (DashboardInternalException ex) {
                                throw ex;
                            }
                            catch (Exception ex) {
                                EventLogger.WriteEntry(ex);
                            }
                        });
                    }
                }
            }
        }

        private void EndValidateDataSource() {
            _loading = false;
        }

        /// <summary>
        /// Calls each item's instance method DataBind by reflection when the item has no data
        /// source or an internal one; items without such a method are skipped.
        /// </summary>
        private void LoadInternalDataSources() {
            foreach (var item in Dashboard.Items) {
                var dataSource = item.GetIDashboardDataSource();
                if (dataSource == null || !dataSource.IsExternalDataSource()) {
                    var m = item.GetType().GetMethod("DataBind", BusinessObjectBindingFlags.InstanceMethods);
                    if (m != null) {
                        m.Invoke(item, null);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the base viewer's LoadData(bool) by reflection with false. Our DataLoading handler
        /// is detached for the call so that this load does not start a validation, and the finally
        /// block reattaches it even if the call throws.
        /// </summary>
        private void LoadExternalDataSources() {
            var method = typeof(DashboardViewer).GetMethod("LoadData", BusinessObjectBindingFlags.InstanceMethods, null, new Type[] { typeof(bool) }, new ParameterModifier[1] { new ParameterModifier(1) });
            if (method != null) {
                try {
                    DataLoading -= IQDashboardViewer_DataLoading;
                    method.Invoke(this, new Object[] { false });
                }
                finally {
                    DataLoading += IQDashboardViewer_DataLoading;
                }
            }
        }

        /// <summary>
        /// Runs under a static lock shared by every viewer instance. Data is set to null only on
        /// sources without a data provider, then the collection is cleared. Errors from either step
        /// are ignored.
        /// </summary>
        public void ClearDataSource() {
            lock (_lockObject) {
                if (Dashboard != null && Dashboard.DataSources != null) {
                    var dataSources = Dashboard.DataSources;
                    foreach (var dataSource in dataSources) {
                        try {
                            if (!dataSource.HasDataProvider) {
                                dataSource.Data = null;
                            }
                        }
                        catch { }
                    }
                    try {
                        dataSources.Clear();
                    }
                    catch { }

                    GC.WaitForFullGCComplete();
                }
            }
        }

        /// <summary>
        /// Taken from the hosting form when that form implements IQView, and cached once found;
        /// stays null for any other host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false)]
        public IQView CurrentView {
            get {
                if (_currentView == null) {
                    var form = FindForm() as IQView;
                    if (form != null) {
                        _currentView = form.CurrentView;
                    }
                }
                return _currentView;
            }
        }


        public void Lock() {}

        public void Unlock() {}
    }

    /// <summary>
    /// A flat list of simple operators read from a filter criterion.
    /// </summary>
    public class IQOperatorCollection : List<IQSimpleOperator> {

        public IQOperatorCollection() { 
        }

        /// <summary>
        /// Keeps only the leaf operators that IQSimpleOperator reports as valid. For example, A = 1
        /// AND (B &gt; 2 OR Contains(C, 'x')) gives three operators, and the AND/OR nesting is not
        /// kept.
        /// </summary>
        public IQOperatorCollection(CriteriaOperator condition, DashboardItem item) {
            foreach(var op in ResolveOperands(condition)) {
                var simpleOp = new IQSimpleOperator(op, item);
                if (simpleOp != null && simpleOp.IsValid) {
                    Add(simpleOp);
                }
            }
        }

        /// <summary>
        /// Recursive. Binary and function operators become leaves, and group operators are searched
        /// operand by operand. Any other operator type, and null, add nothing.
        /// </summary>
        private CriteriaOperatorCollection ResolveOperands(CriteriaOperator condition) {
            var result = new CriteriaOperatorCollection();
            if(condition is BinaryOperator || condition is FunctionOperator) {
                result.Add(condition);
            }
            else if(condition is GroupOperator) {
                foreach (var op in (condition as GroupOperator).Operands) {
                    var resolved = ResolveOperands(op);
                    if (resolved.Count > 0) {
                        result.AddRange(resolved);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The data member is passed only when the source is a DashboardObjectDataSource;
    /// CreateProvider swaps in the filtering provider below.
    /// </summary>
    public class IQPickManager : PickManagerWithCalcFields {
       
        public IQPickManager(IDashboardDataSource dataSource)
            : base(((IDashboardComponent)dataSource).Name, dataSource, dataSource is DashboardObjectDataSource ? ((ObjectDataSource)(dataSource as DashboardObjectDataSource)).DataMember : null, new CalculatedFieldsController(dataSource)) { 
            
        }

        protected override IPropertiesProvider CreateProvider() {
            return new IQPropertiesProvider();
        }
    }

    /// <summary>
    /// List and item property requests share one path, so the same fields are hidden and relabeled
    /// in both.
    /// </summary>
    public class IQPropertiesProvider : PropertiesProvider {

        public override void GetListItemProperties(object dataSource, string dataMember, EventHandler<GetPropertiesEventArgs> action) {
            CreateDataSourceProperties(dataSource, dataMember, action);
        }

        public override void GetItemProperties(object dataSource, string dataMember, EventHandler<GetPropertiesEventArgs> action) {
            CreateDataSourceProperties(dataSource, dataMember, action);
        }

        /// <summary>
        /// Filters with the PropertyDescriptor overload of IsVisibleProperty. It then calls the
        /// base class's non-public ProcessProperties by reflection on the remaining descriptors,
        /// relabels the result, and passes it to the callback.
        /// </summary>
        private void CreateDataSourceProperties(object dataSource, string dataMember, EventHandler<GetPropertiesEventArgs> action) {
            PropertyDescriptorCollection collection = DataContext.GetItemProperties(dataSource, dataMember);
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor wrapperdescriptor in collection) {
                if (IsVisibleProperty(wrapperdescriptor))
                    descriptors.Add(wrapperdescriptor);
            }
            IPropertyDescriptor[] args = (IPropertyDescriptor[])typeof(PropertiesProvider).GetMethod("ProcessProperties", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, new Object[] { new PropertyDescriptorCollection(descriptors.ToArray()), dataSource, dataMember });
            AssignResourceData(args);
            action(this, CreatePropertiesEventArgs(args));
        }

        /// <summary>
        /// Expand descriptors keep their own display name. Other fields look up
        /// "Reporting.Label.Field." + Name; for example, Name "StartDate" gives the key
        /// "Reporting.Label.Field.StartDate". A found string is written into the private
        /// displayName field by reflection, and a missing key leaves the label unchanged.
        /// </summary>
        private void AssignResourceData(IPropertyDescriptor[] args) {
            foreach (var arg in args) {
                string name = null;
                var fpd = arg as FakedPropertyDescriptor;
                if (fpd.RealProperty is CustomExpandPropertyDescriptor) {
                    name = fpd.DisplayName;
                }
                else {
                    string key = "Reporting.Label.Field." + fpd.Name;
                    if (IQResourceManager.StringResources.Contains(key)) {
                        name = IQResourceManager.StringResources.GetString(key);
                    }
                }
                if (name != null)
                    fpd.GetType().GetField("displayName", BusinessObjectBindingFlags.InstanceFields).SetValue(fpd, name);

            }
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method outside DEBUG builds. It writes every
        /// visible field key that has no string resource to "_&lt;dataSource&gt;_keys.xml", using
        /// the key as its own value, and generates the file only when at least one key was added.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void UpdateResourceData(IPropertyDescriptor[] args, string dataSource) {
            bool dirty = false;
            if (!string.IsNullOrEmpty(dataSource)) {
                using (FileStream stream = new FileStream(IQResourceManager.StringResources.ResourceDirectory + "\\_" + dataSource + "_keys.xml", FileMode.OpenOrCreate)) {
                    using (IResourceWriter writer = new XmlResourceWriter(stream)) {
                        foreach (var arg in args) {
                            var wrapper = arg as FakedPropertyDescriptor;
                            if (IsVisibleProperty(wrapper)) {
                                var key = "Reporting.Label.Field." + wrapper.Name;
                                if (!IQResourceManager.StringResources.Contains(key)) {
                                    writer.AddResource(key, key);
                                    dirty = true;
                                }
                            }
                        }
                        if (dirty) {
                            writer.Generate();
                        }
                        writer.Close();
                        stream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Judges a wrapper by the property it wraps.
        /// </summary>
        private bool IsVisibleProperty(FakedPropertyDescriptor fakePropery) {
            FakedPropertyDescriptor wrapper = fakePropery as FakedPropertyDescriptor;
            return IsVisibleProperty(wrapper.RealProperty);
        }

        /// <summary>
        /// Expand descriptors are always visible. Null properties, Guid properties and names ending
        /// in "ID" or "ACCESS" in any case are hidden; "ProjectId" becomes "PROJECTID" and is
        /// hidden, and so is "Paid". After that, report visibility decides: Hidden hides, Depends
        /// shows the field only with a ColumnInfoAttribute, and any other value shows it.
        /// </summary>
        private bool IsVisibleProperty(PropertyDescriptor property) {
            if (property is CustomExpandPropertyDescriptor) {
                return true;
            }
            if (property == null || property.PropertyType == typeof(Guid) || property.DisplayName.ToUpper().EndsWith("ID") || property.DisplayName.ToUpper().EndsWith("ACCESS"))
                return false;
            var visible = MemberVisibilityAttribute.IsVisibleMember(property, Section.Report);
            switch (visible) {
                case (Visiblity.Hidden): {
                        return false;
                    }
                case (Visiblity.Depends): {
                        if (property.Attributes[typeof(ColumnInfoAttribute)] is ColumnInfoAttribute) {
                            return true;
                        }
                        else {
                            return false;
                        }
                    }
                default:
                    break;
            }
            return true;
        }
    }
}
