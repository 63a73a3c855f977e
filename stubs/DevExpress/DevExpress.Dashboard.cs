// Stand-in for the DevExpress dashboard libraries (namespaces DevExpress.DashboardCommon,
// DevExpress.DashboardWin, DevExpress.Dashboard.ViewerData and their sub-namespaces), which no
// served package provides. Only the members this product calls: a dashboard of data sources
// (object sources over the application's objects, SQL Server sources that are named but not
// connected) and items bound to them, saved to and loaded from XML; a viewer that asks for the
// data of its sources when a dashboard is loaded, and a designer built on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data.Browsing.Design;
using DevExpress.Data.Filtering;
using DevExpress.DashboardCommon;
using DevExpress.DashboardCommon.Native;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Native.Data;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DashboardCommon
{
    public interface IDashboardComponent
    {
        string Name { get; set; }

        string ComponentName { get; set; }
    }

    /// <summary>A calculated field of a data source: a name and the expression computing it.</summary>
    public class CalculatedField
    {
        public CalculatedField()
        {
        }

        public CalculatedField(string expression, string name)
        {
            Expression = expression;
            Name = name;
        }

        public string Name { get; set; }

        public string Expression { get; set; }
    }

    public class CalculatedFieldCollection : List<CalculatedField>
    {
    }

    /// <summary>A data source of a dashboard.</summary>
    public interface IDashboardDataSource : IDashboardComponent
    {
        /// <summary>The data (an object or list); setting a data source uses that source's data.</summary>
        object Data { get; set; }

        string Filter { get; set; }

        CalculatedFieldCollection CalculatedFields { get; }

        /// <summary>Whether the data comes from a provider (a database) rather than from Data.</summary>
        bool HasDataProvider { get; }

        /// <summary>The provider of an external (database) source; null for an object source.</summary>
        IDataProvider DataProvider { get; }
    }

    /// <summary>A data source over the application's objects (an object or a list).</summary>
    public class DashboardObjectDataSource : ObjectDataSource, IDashboardDataSource, IListSource
    {
        // The pick manager describing the source's fields (set by the application through reflection).
        private PickManager pickManager;
        private readonly CalculatedFieldCollection _calculatedFields = new CalculatedFieldCollection();

        public DashboardObjectDataSource()
        {
        }

        public DashboardObjectDataSource(string name)
        {
            Name = name;
        }

        public DashboardObjectDataSource(string name, object dataSource)
            : this(name)
        {
            Data = dataSource;
        }

        public string Name { get; set; }

        public string ComponentName { get; set; }

        public object Data
        {
            get { return DataSource; }
            set
            {
                DashboardObjectDataSource source = value as DashboardObjectDataSource;
                DataSource = source != null ? source.Data : value;
            }
        }

        public string Filter { get; set; }

        public CalculatedFieldCollection CalculatedFields
        {
            get { return _calculatedFields; }
        }

        public bool HasDataProvider
        {
            get { return false; }
        }

        IDataProvider IDashboardDataSource.DataProvider
        {
            get { return null; }
        }

        /// <summary>The fields the source offers, as its pick manager describes them.</summary>
        public IPropertyDescriptor[] GetFields()
        {
            PickManager manager = pickManager ?? new PickManager(Name, this, DataMember);
            return manager.GetDataMembers();
        }

        bool IListSource.ContainsListCollection
        {
            get { return false; }
        }

        IList IListSource.GetList()
        {
            object data = Data;
            IList list = data is IListSource ? ((IListSource)data).GetList() : data as IList;
            if (list != null)
                return list;
            if (data == null)
                return new ArrayList();
            Type listType = typeof(List<>).MakeGenericType(data.GetType());
            IList single = (IList)Activator.CreateInstance(listType);
            single.Add(data);
            return single;
        }

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }

    /// <summary>A data source reading a SQL Server database through a named connection; the stand-in does not connect.</summary>
    public class DashboardSqlDataSource : SqlDataSource, IDashboardDataSource
    {
        private readonly CalculatedFieldCollection _calculatedFields = new CalculatedFieldCollection();

        public DashboardSqlDataSource()
        {
        }

        public DashboardSqlDataSource(string name, DataConnectionParametersBase connectionParameters)
            : base("Connection", connectionParameters)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string ComponentName { get; set; }

        public object Data { get; set; }

        public string Filter { get; set; }

        public CalculatedFieldCollection CalculatedFields
        {
            get { return _calculatedFields; }
        }

        public bool HasDataProvider
        {
            get { return true; }
        }

        IDataProvider IDashboardDataSource.DataProvider
        {
            get { return this; }
        }
    }

    public class DataSourceCollection : List<IDashboardDataSource>
    {
    }

    /// <summary>A data item of a dashboard item: the data member (field) it shows.</summary>
    public class DataItem
    {
        public DataItem(string dataMember)
        {
            DataMember = dataMember;
        }

        public string DataMember { get; set; }

        /// <summary>"Dimension" or "Measure".</summary>
        public string Kind { get; set; } = "Dimension";

        public override string ToString()
        {
            return DataMember;
        }
    }

    /// <summary>A dashboard item: a named element (grid, chart, pivot, ...) of the dashboard.</summary>
    public class DashboardItem : IDashboardComponent
    {
        public DashboardItem(string itemType)
        {
            ItemType = itemType;
        }

        public string Name { get; set; }

        public string ComponentName { get; set; }

        /// <summary>The kind of item, as named in the dashboard XML ("Grid", "Chart", "Pivot", ...).</summary>
        public string ItemType { get; private set; }
    }

    /// <summary>
    /// An item showing data of a data source: its data items, keyed by unique names such as
    /// "DataItem0", and a filter criteria naming those unique names.
    /// </summary>
    public class DataDashboardItem : DashboardItem
    {
        private readonly DataItemRepository _dataItemRepository = new DataItemRepository();

        public DataDashboardItem(string itemType) : base(itemType)
        {
        }

        public IDashboardDataSource DataSource { get; set; }

        public string FilterString { get; set; }

        internal DataItemRepository DataItemRepository
        {
            get { return _dataItemRepository; }
        }

        /// <summary>The item's filter as a criteria, or null.</summary>
        internal CriteriaOperator ActualFilterCriteria
        {
            get { return CriteriaOperator.Parse(FilterString); }
        }

        public IEnumerable<DataItem> DataItems
        {
            get { return _dataItemRepository.Items; }
        }

        /// <summary>Marks the item as bound to the current data of its source.</summary>
        internal void DataBind()
        {
            BoundData = DataSource != null ? DataSource.Data : null;
        }

        internal object BoundData { get; private set; }
    }

    public class DashboardItemCollection : List<DashboardItem>
    {
    }

    public class DashboardInternalException : Exception
    {
        public DashboardInternalException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A dashboard: data sources and the items bound to them. The XML written by SaveToXml is read
    /// back by LoadFromXml: data sources under DataSources (ObjectDataSource, SqlDataSource with its
    /// Connection), items under Items with their DataItems and FilterString.
    /// </summary>
    public class Dashboard : IDisposable
    {
        private readonly DataSourceCollection _dataSources = new DataSourceCollection();
        private readonly DashboardItemCollection _items = new DashboardItemCollection();
        private int _updateCount;

        public DataSourceCollection DataSources
        {
            get { return _dataSources; }
        }

        public DashboardItemCollection Items
        {
            get { return _items; }
        }

        public string Title { get; set; }

        public string CurrencyCultureName { get; set; }

        public bool IsUpdateLocked
        {
            get { return _updateCount > 0; }
        }

        /// <summary>Raised after the dashboard was loaded from XML or its data changed.</summary>
        internal event EventHandler Changed;

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0)
                _updateCount--;
        }

        public void SaveToXml(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Dashboard");
            document.AppendChild(root);
            if (!string.IsNullOrEmpty(CurrencyCultureName))
                root.SetAttribute("CurrencyCulture", CurrencyCultureName);
            if (Title != null)
            {
                XmlElement title = document.CreateElement("Title");
                title.SetAttribute("Text", Title);
                root.AppendChild(title);
            }
            XmlElement dataSources = document.CreateElement("DataSources");
            root.AppendChild(dataSources);
            int number = 1;
            foreach (IDashboardDataSource dataSource in _dataSources)
            {
                DashboardSqlDataSource sql = dataSource as DashboardSqlDataSource;
                XmlElement element = document.CreateElement(sql != null ? "SqlDataSource" : "ObjectDataSource");
                if (string.IsNullOrEmpty(dataSource.ComponentName))
                    dataSource.ComponentName = (sql != null ? "dashboardSqlDataSource" : "dashboardObjectDataSource") + number;
                number++;
                element.SetAttribute("ComponentName", dataSource.ComponentName);
                element.SetAttribute("Name", dataSource.Name ?? string.Empty);
                if (dataSource.CalculatedFields.Count > 0)
                {
                    XmlElement fields = document.CreateElement("CalculatedFields");
                    foreach (CalculatedField field in dataSource.CalculatedFields)
                    {
                        XmlElement fieldElement = document.CreateElement("CalculatedField");
                        fieldElement.SetAttribute("Name", field.Name);
                        fieldElement.SetAttribute("Expression", field.Expression);
                        fields.AppendChild(fieldElement);
                    }
                    element.AppendChild(fields);
                }
                if (!string.IsNullOrEmpty(dataSource.Filter))
                {
                    XmlElement filter = document.CreateElement("Filter");
                    filter.InnerText = dataSource.Filter;
                    element.AppendChild(filter);
                }
                if (sql != null)
                    WriteConnection(document, element, sql);
                dataSources.AppendChild(element);
            }
            XmlElement items = document.CreateElement("Items");
            root.AppendChild(items);
            foreach (DashboardItem item in _items)
            {
                XmlElement element = document.CreateElement(item.ItemType);
                element.SetAttribute("ComponentName", item.ComponentName ?? string.Empty);
                element.SetAttribute("Name", item.Name ?? string.Empty);
                DataDashboardItem dataItem = item as DataDashboardItem;
                if (dataItem != null)
                {
                    if (dataItem.DataSource != null)
                        element.SetAttribute("DataSource", dataItem.DataSource.ComponentName);
                    XmlElement dataItems = document.CreateElement("DataItems");
                    foreach (KeyValuePair<DataItem, string> entry in dataItem.DataItemRepository.Entries)
                    {
                        XmlElement entryElement = document.CreateElement(entry.Key.Kind);
                        entryElement.SetAttribute("DataMember", entry.Key.DataMember);
                        entryElement.SetAttribute("UniqueName", entry.Value);
                        dataItems.AppendChild(entryElement);
                    }
                    element.AppendChild(dataItems);
                    if (!string.IsNullOrEmpty(dataItem.FilterString))
                    {
                        XmlElement filter = document.CreateElement("FilterString");
                        filter.InnerText = dataItem.FilterString;
                        element.AppendChild(filter);
                    }
                }
                items.AppendChild(element);
            }
            document.Save(stream);
        }

        private static void WriteConnection(XmlDocument document, XmlElement element, DashboardSqlDataSource sql)
        {
            XmlElement connection = document.CreateElement("Connection");
            connection.SetAttribute("Name", sql.ConnectionName ?? "Connection");
            connection.SetAttribute("ProviderKey", "MSSqlServer");
            XmlElement parameters = document.CreateElement("Parameters");
            SqlServerConnectionParametersBase sqlServer = sql.ConnectionParameters as SqlServerConnectionParametersBase;
            if (sqlServer != null)
            {
                AddParameter(document, parameters, "server", sqlServer.ServerName);
                AddParameter(document, parameters, "database", sqlServer.DatabaseName);
            }
            connection.AppendChild(parameters);
            element.AppendChild(connection);
            foreach (CustomSqlQuery query in sql.Queries)
            {
                XmlElement queryElement = document.CreateElement("Query");
                queryElement.SetAttribute("Type", "CustomSqlQuery");
                queryElement.SetAttribute("Name", query.Name);
                XmlElement text = document.CreateElement("Sql");
                text.InnerText = query.Sql;
                queryElement.AppendChild(text);
                element.AppendChild(queryElement);
            }
        }

        private static void AddParameter(XmlDocument document, XmlElement parameters, string name, string value)
        {
            XmlElement parameter = document.CreateElement("Parameter");
            parameter.SetAttribute("Name", name);
            parameter.SetAttribute("Value", value ?? string.Empty);
            parameters.AppendChild(parameter);
        }

        /// <summary>Replaces the data sources and items with those of the XML.</summary>
        public void LoadFromXml(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(stream);
            XmlElement root = document.DocumentElement;
            if (root == null || root.Name != "Dashboard")
                throw new XmlException("The stream holds no dashboard.");
            _dataSources.Clear();
            _items.Clear();
            if (root.HasAttribute("CurrencyCulture"))
                CurrencyCultureName = root.GetAttribute("CurrencyCulture");
            XmlElement title = root.SelectSingleNode("Title") as XmlElement;
            Title = title != null ? title.GetAttribute("Text") : null;
            Dictionary<string, IDashboardDataSource> byComponentName = new Dictionary<string, IDashboardDataSource>();
            XmlNode dataSources = root.SelectSingleNode("DataSources");
            if (dataSources != null)
            {
                foreach (XmlElement element in dataSources.ChildNodes.OfType<XmlElement>())
                {
                    IDashboardDataSource dataSource = element.Name == "SqlDataSource" ? ReadSqlDataSource(element) : (IDashboardDataSource)new DashboardObjectDataSource(element.GetAttribute("Name"));
                    dataSource.Name = element.GetAttribute("Name");
                    dataSource.ComponentName = element.GetAttribute("ComponentName");
                    foreach (XmlElement field in element.SelectNodes("CalculatedFields/CalculatedField").OfType<XmlElement>())
                        dataSource.CalculatedFields.Add(new CalculatedField(field.GetAttribute("Expression"), field.GetAttribute("Name")));
                    XmlNode filter = element.SelectSingleNode("Filter");
                    if (filter != null)
                        dataSource.Filter = filter.InnerText;
                    _dataSources.Add(dataSource);
                    byComponentName[dataSource.ComponentName] = dataSource;
                }
            }
            XmlNode items = root.SelectSingleNode("Items");
            if (items != null)
            {
                foreach (XmlElement element in items.ChildNodes.OfType<XmlElement>())
                {
                    DashboardItem item;
                    if (element.HasAttribute("DataSource"))
                    {
                        DataDashboardItem dataItem = new DataDashboardItem(element.Name);
                        IDashboardDataSource dataSource;
                        if (byComponentName.TryGetValue(element.GetAttribute("DataSource"), out dataSource))
                            dataItem.DataSource = dataSource;
                        foreach (XmlElement entry in element.SelectNodes("DataItems/*").OfType<XmlElement>())
                        {
                            DataItem data = new DataItem(entry.GetAttribute("DataMember")) { Kind = entry.Name };
                            dataItem.DataItemRepository.Add(data, entry.GetAttribute("UniqueName"));
                        }
                        XmlNode filter = element.SelectSingleNode("FilterString");
                        if (filter != null)
                            dataItem.FilterString = filter.InnerText;
                        item = dataItem;
                    }
                    else
                    {
                        item = new DashboardItem(element.Name);
                    }
                    item.Name = element.GetAttribute("Name");
                    item.ComponentName = element.GetAttribute("ComponentName");
                    _items.Add(item);
                }
            }
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        private static DashboardSqlDataSource ReadSqlDataSource(XmlElement element)
        {
            XmlElement connection = element.SelectSingleNode("Connection") as XmlElement;
            MsSqlConnectionParameters parameters = new MsSqlConnectionParameters();
            if (connection != null)
            {
                foreach (XmlElement parameter in connection.SelectNodes("Parameters/Parameter").OfType<XmlElement>())
                {
                    string name = parameter.GetAttribute("Name").ToLowerInvariant();
                    string value = parameter.GetAttribute("Value");
                    if (name == "server")
                        parameters.ServerName = value;
                    else if (name == "database")
                        parameters.DatabaseName = value;
                }
            }
            DashboardSqlDataSource dataSource = new DashboardSqlDataSource(element.GetAttribute("Name"), parameters);
            if (connection != null && connection.HasAttribute("Name"))
                dataSource.ConnectionName = connection.GetAttribute("Name");
            foreach (XmlElement query in element.SelectNodes("Query").OfType<XmlElement>())
            {
                XmlNode sql = query.SelectSingleNode("Sql");
                dataSource.Queries.Add(new CustomSqlQuery(query.GetAttribute("Name"), sql != null ? sql.InnerText : string.Empty));
            }
            return dataSource;
        }

        public void Dispose()
        {
            _dataSources.Clear();
            _items.Clear();
        }
    }

    public delegate void DataLoadingEventHandler(object sender, DataLoadingEventArgs e);

    /// <summary>Raised when the dashboard needs the data of an object data source.</summary>
    public class DataLoadingEventArgs : EventArgs
    {
        public DataLoadingEventArgs(string dataSourceName)
        {
            DataSourceName = dataSourceName;
        }

        public string DataSourceName { get; private set; }

        public object Data { get; set; }
    }
}

namespace DevExpress.DashboardCommon.Native
{
    /// <summary>The data items of a dashboard item, each with its unique name.</summary>
    public class DataItemRepository
    {
        // Data item -> unique name (read by the application through reflection).
        private readonly Dictionary<DataItem, string> dictionary = new Dictionary<DataItem, string>();

        public void Add(DataItem dataItem, string uniqueName)
        {
            dictionary[dataItem] = uniqueName;
        }

        public IEnumerable<DataItem> Items
        {
            get { return dictionary.Keys; }
        }

        internal IEnumerable<KeyValuePair<DataItem, string>> Entries
        {
            get { return dictionary; }
        }

        public DataItem GetDataItem(string uniqueName)
        {
            return dictionary.Where(e => e.Value == uniqueName).Select(e => e.Key).FirstOrDefault();
        }
    }

    /// <summary>Describes the fields (data members) a data source offers, through its properties provider.</summary>
    public class PickManager
    {
        private IPropertiesProvider _provider;

        public PickManager(string dataSourceName, IDashboardDataSource dataSource, string dataMember)
        {
            DataSourceName = dataSourceName;
            DataSource = dataSource;
            DataMember = dataMember;
        }

        public string DataSourceName { get; private set; }

        public IDashboardDataSource DataSource { get; private set; }

        public string DataMember { get; private set; }

        protected IPropertiesProvider Provider
        {
            get { return _provider ?? (_provider = CreateProvider()); }
        }

        protected virtual IPropertiesProvider CreateProvider()
        {
            return new PropertiesProvider();
        }

        /// <summary>The fields of the data source's rows.</summary>
        public IPropertyDescriptor[] GetDataMembers()
        {
            IPropertyDescriptor[] result = new IPropertyDescriptor[0];
            Provider.GetItemProperties(DataSource, DataMember, (sender, e) => result = e.Properties);
            return result;
        }
    }
}

namespace DevExpress.DashboardCommon.Localization
{
    public enum DashboardStringId
    {
        DefaultDataSourceName,
        DefaultNameGridItem,
        DefaultNameChartItem,
        DefaultNamePivotItem
    }

    /// <summary>The dashboard's texts; the stand-in gives the id's name.</summary>
    public class DashboardLocalizer : DevExpress.Utils.Localization.XtraLocalizer<DashboardStringId>
    {
        public static string GetString(DashboardStringId id)
        {
            return new DashboardLocalizer().GetLocalizedString(id);
        }
    }
}

namespace DevExpress.DashboardWin
{
    public delegate void DashboardLoadedEventHandler(object sender, DashboardLoadedEventArgs e);

    public class DashboardLoadedEventArgs : EventArgs
    {
        public DashboardLoadedEventArgs(DevExpress.DashboardCommon.Dashboard dashboard)
        {
            Dashboard = dashboard;
        }

        public DevExpress.DashboardCommon.Dashboard Dashboard { get; private set; }
    }

    public interface IUnderlyingControlProvider
    {
        Control GetUnderlyingControl(string dashboardItemName);

        IEnumerable<Control> GetUnderlyingControls();
    }

    /// <summary>
    /// Shows a dashboard: one panel per item (a pivot grid for pivot items). When a dashboard is
    /// set or loaded, the data of its sources is loaded: DataLoading is raised for each object
    /// data source, ConfigureDataConnection for each SQL data source (which the stand-in names but
    /// does not connect).
    /// </summary>
    public class DashboardViewer : Control, IUnderlyingControlProvider
    {
        private DevExpress.DashboardCommon.Dashboard _dashboard;
        private readonly Dictionary<string, Control> _underlyingControls = new Dictionary<string, Control>();
        private readonly FlowLayoutPanel _itemsPanel = new FlowLayoutPanel();

        public DashboardViewer()
        {
            _itemsPanel.Dock = DockStyle.Fill;
            _itemsPanel.AutoScroll = true;
            Controls.Add(_itemsPanel);
        }

        public DashboardViewer(IContainer container) : this()
        {
            if (container != null)
                container.Add(this);
        }

        public bool AllowPrintDashboardItems { get; set; }

        public DevExpress.DashboardCommon.Dashboard Dashboard
        {
            get { return _dashboard; }
            set
            {
                if (_dashboard != null)
                    _dashboard.Changed -= Dashboard_Changed;
                _dashboard = value;
                if (_dashboard != null)
                    _dashboard.Changed += Dashboard_Changed;
                OnDashboardChanged();
            }
        }

        public event DevExpress.DashboardCommon.DataLoadingEventHandler DataLoading;

        public event DashboardLoadedEventHandler DashboardLoaded;

        public event ConfigureDataConnectionEventHandler ConfigureDataConnection;

        private void Dashboard_Changed(object sender, EventArgs e)
        {
            OnDashboardChanged();
        }

        private void OnDashboardChanged()
        {
            CreateItemControls();
            if (_dashboard == null)
                return;
            if (DashboardLoaded != null)
                DashboardLoaded(this, new DashboardLoadedEventArgs(_dashboard));
            LoadData(true);
        }

        /// <summary>Loads the data of the dashboard's sources again.</summary>
        public void ReloadData(bool suppressWaitForm)
        {
            LoadData(suppressWaitForm);
        }

        // Asks for the data of each data source (read by the application through reflection).
        private void LoadData(bool suppressWaitForm)
        {
            if (_dashboard == null)
                return;
            foreach (DevExpress.DashboardCommon.IDashboardDataSource dataSource in _dashboard.DataSources.ToList())
            {
                DashboardSqlDataSource sql = dataSource as DashboardSqlDataSource;
                if (sql != null)
                {
                    ConfigureDataConnectionEventArgs args = new ConfigureDataConnectionEventArgs(sql.ConnectionName, sql.Name, sql.ConnectionParameters);
                    if (ConfigureDataConnection != null)
                        ConfigureDataConnection(this, args);
                    sql.ConnectionParameters = args.ConnectionParameters;
                    continue;
                }
                DevExpress.DashboardCommon.DataLoadingEventArgs loading = new DevExpress.DashboardCommon.DataLoadingEventArgs(dataSource.Name);
                if (DataLoading != null)
                    DataLoading(this, loading);
                if (loading.Data != null)
                    dataSource.Data = loading.Data;
            }
            foreach (DevExpress.DashboardCommon.DataDashboardItem item in _dashboard.Items.OfType<DevExpress.DashboardCommon.DataDashboardItem>())
                item.DataBind();
        }

        private void CreateItemControls()
        {
            _itemsPanel.Controls.Clear();
            foreach (Control control in _underlyingControls.Values)
                control.Dispose();
            _underlyingControls.Clear();
            if (_dashboard == null)
                return;
            foreach (DevExpress.DashboardCommon.DashboardItem item in _dashboard.Items)
            {
                Control control;
                DevExpress.DashboardCommon.DataDashboardItem dataItem = item as DevExpress.DashboardCommon.DataDashboardItem;
                if (item.ItemType == "Pivot" && dataItem != null)
                {
                    DevExpress.XtraPivotGrid.PivotGridControl pivot = new DevExpress.XtraPivotGrid.PivotGridControl();
                    foreach (DevExpress.DashboardCommon.DataItem data in dataItem.DataItems)
                        pivot.Fields.Add(new DevExpress.XtraPivotGrid.PivotGridField(data.DataMember));
                    control = pivot;
                }
                else
                {
                    control = new Label { Text = item.Name, BorderStyle = BorderStyle.FixedSingle, TextAlign = ContentAlignment.MiddleCenter };
                }
                control.Name = item.ComponentName;
                control.Size = new Size(300, 200);
                _underlyingControls[item.ComponentName ?? string.Empty] = control;
                _itemsPanel.Controls.Add(control);
            }
        }

        Control IUnderlyingControlProvider.GetUnderlyingControl(string dashboardItemName)
        {
            Control control;
            return dashboardItemName != null && _underlyingControls.TryGetValue(dashboardItemName, out control) ? control : null;
        }

        IEnumerable<Control> IUnderlyingControlProvider.GetUnderlyingControls()
        {
            return _underlyingControls.Values.ToList();
        }
    }

    /// <summary>The dashboard designer: a viewer with the designer's services and data source browser.</summary>
    public class DashboardDesigner : DashboardViewer
    {
        // Read by the application through reflection.
        private readonly IServiceContainer serviceContainer = new ServiceContainer();
        private readonly DevExpress.DashboardWin.Native.DataSourceBrowser dataSourceBrowser = new DevExpress.DashboardWin.Native.DataSourceBrowser();

        public DashboardDesigner()
        {
            serviceContainer.AddService(typeof(DevExpress.DashboardWin.ServiceModel.IDashboardDesignerUpdateUIService), new DevExpress.DashboardWin.ServiceModel.DashboardDesignerUpdateUIService());
        }

        /// <summary>Selects a data source in the data source browser.</summary>
        public void SelectDataSource(DevExpress.DashboardCommon.IDashboardDataSource dataSource)
        {
            dataSourceBrowser.SelectDataSource(dataSource);
            ((DevExpress.DashboardWin.ServiceModel.DashboardDesignerUpdateUIService)serviceContainer.GetService(typeof(DevExpress.DashboardWin.ServiceModel.IDashboardDesignerUpdateUIService))).RaiseUpdateUI();
        }
    }
}

namespace DevExpress.DashboardWin.Native
{
    /// <summary>Keeps the calculated fields of a data source up to date.</summary>
    public class CalculatedFieldsController
    {
        public CalculatedFieldsController(DevExpress.DashboardCommon.IDashboardDataSource dataSource)
        {
            DataSource = dataSource;
        }

        public DevExpress.DashboardCommon.IDashboardDataSource DataSource { get; private set; }
    }

    /// <summary>A pick manager that also offers the data source's calculated fields.</summary>
    public class PickManagerWithCalcFields : PickManager
    {
        public PickManagerWithCalcFields(string dataSourceName, DevExpress.DashboardCommon.IDashboardDataSource dataSource, string dataMember, CalculatedFieldsController calculatedFieldsController)
            : base(dataSourceName, dataSource, dataMember)
        {
            CalculatedFieldsController = calculatedFieldsController;
        }

        public CalculatedFieldsController CalculatedFieldsController { get; private set; }
    }

    /// <summary>Picks the selected data source.</summary>
    public class DataSourceSelector
    {
        public DevExpress.DashboardCommon.IDashboardDataSource SelectedDataSource { get; private set; }

        public event EventHandler SelectedDataSourceChanged;

        internal void Select(DevExpress.DashboardCommon.IDashboardDataSource dataSource)
        {
            if (SelectedDataSource == dataSource)
                return;
            SelectedDataSource = dataSource;
            if (SelectedDataSourceChanged != null)
                SelectedDataSourceChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>The designer's data source browser and its selector.</summary>
    public class DataSourceBrowser
    {
        // Read by the application through reflection.
        private readonly DataSourceSelector dataSourceSelector = new DataSourceSelector();

        internal void SelectDataSource(DevExpress.DashboardCommon.IDashboardDataSource dataSource)
        {
            dataSourceSelector.Select(dataSource);
        }
    }
}

namespace DevExpress.DashboardWin.ServiceModel
{
    public interface IDashboardDesignerUpdateUIService
    {
        event EventHandler UpdateUI;
    }

    /// <summary>Tells the designer's UI to update.</summary>
    public class DashboardDesignerUpdateUIService : IDashboardDesignerUpdateUIService
    {
        public event EventHandler UpdateUI;

        public void RaiseUpdateUI()
        {
            if (UpdateUI != null)
                UpdateUI(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.DashboardWin.Localization
{
    public enum DashboardWinStringId
    {
        DefaultNameGridItem,
        DefaultNameChartItem,
        DefaultNamePivotItem,
        DataSourceBrowserFields,
        DataSourceBrowserCalculatedFields,
        CommandNewDashboardCaption,
        CommandOpenDashboardCaption,
        CommandSaveDashboardCaption,
        MessageNewDashboard
    }

    /// <summary>The dashboard window's texts; the stand-in gives the id's name.</summary>
    public class DashboardWinResLocalizer : DevExpress.Utils.Localization.XtraLocalizer<DashboardWinStringId>
    {
    }
}

namespace DevExpress.Dashboard.ViewerData
{
    /// <summary>The values of a dashboard item's data items for one row of its data.</summary>
    public class DashboardItemDataRow
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string dataMember]
        {
            get
            {
                object value;
                return _values.TryGetValue(dataMember, out value) ? value : null;
            }
            set { _values[dataMember] = value; }
        }
    }
}
