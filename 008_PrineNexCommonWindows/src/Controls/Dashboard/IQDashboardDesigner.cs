/*
 * Extends the dashboard designer so that saved layouts carry their SQL connection credentials and
 * internal data sources get their data from the host. GetLayout saves the dashboard XML and
 * appends a DatabaseInformation element with server, database, user name and encrypted password
 * for each connection. LoadLayout reads that element into the connection cache first, then rewinds
 * the stream and loads the dashboard, so the ConfigureDataConnection handler can fill in
 * credentials by "server;database" key. DataLoading routes through ValidateDataSource, which
 * raises DataSourceRequired for internal sources. Reflection reaches private base-class fields so
 * the data source selector and UI-update service events can be forwarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.DashboardCommon;
using DevExpress.DashboardWin;
using DevExpress.DataAccess.ConnectionParameters;
using PrineNex.Common.Data.BusinessObjects;
using System.Xml;
using System.IO;
using static PrineNex.Common.Resources.IQResourceManager;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls.Dashboard
{
    public class IQDashboardDesigner : DashboardDesigner
    {
        public enum DataSources
        {
            Project,
            WorkPackage,
            PlanningSnapshotView,
            Action,
            Budget,
            BudgetPosition,
        }

        /// <summary>
        /// Cache of connection parameters keyed as server + ";" + database, e.g. "srv;db". Null
        /// means the getter rebuilds it from the dashboard's data sources on the next read.
        /// </summary>
        private Dictionary<string, SqlServerConnectionParametersBase> _databaseConnections;
  
        protected Dictionary<string, SqlServerConnectionParametersBase> DatabaseConnections
        {
            get
            {
                // Only external SQL Server sources whose server, database, user name and password
                // are all non-empty are cached. When two sources share a key, the first one wins.
                if (_databaseConnections == null)
                {
                    _databaseConnections = new Dictionary<string, SqlServerConnectionParametersBase>();

                    foreach(var ds in Dashboard.DataSources)
                    {
                        if (ds.IsExternalDataSource())
                        {
                            var sqlDataSource = ds as DashboardSqlDataSource;

                            if (sqlDataSource != null)
                            {
                                var sqlConnectionParameters = sqlDataSource.ConnectionParameters as SqlServerConnectionParametersBase;

                                if (sqlConnectionParameters != null && !String.IsNullOrEmpty(sqlConnectionParameters.ServerName) &&
                                    !String.IsNullOrEmpty(sqlConnectionParameters.DatabaseName) &&
                                    !String.IsNullOrEmpty(sqlConnectionParameters.UserName) &&
                                    !String.IsNullOrEmpty(sqlConnectionParameters.Password))
                                {
                                    var key = sqlConnectionParameters.ServerName + ";" + sqlConnectionParameters.DatabaseName;

                                    if (!_databaseConnections.ContainsKey(key))
                                    {
                                        _databaseConnections.Add(key, sqlConnectionParameters);
                                    }
                                }
                            }
                        }
                    }
                }
              
                return _databaseConnections;
            }
            set 
            {
                _databaseConnections = value;
            }

        }
        /// <summary>
        /// Handlers receive the data source name in the args and set args.Data, which
        /// ValidateDataSource then wraps in a DashboardObjectDataSource.
        /// </summary>
        public delegate void DataSourceRequiredHandler(object sender, DataSourceRequiredArgs args);
        public event DataSourceRequiredHandler DataSourceRequired;
        public event EventHandler<EventArgs> DashboardItemSelectionChanged;
        public event EventHandler<EventArgs> SelectedDataSourceChanged;
        public event EventHandler<EventArgs> UpdateUI;
        
        /// <summary>
        /// DataLoading is attached before the dashboard is replaced with an IQDashboard.
        /// InitCustomEvents relies on the base designer's private fields already being set up by
        /// the base constructor.
        /// </summary>
        public IQDashboardDesigner()
        {
            DataLoading += IQDashboardDesigner_DataLoading;
            Dashboard = new IQDashboard();

            InitCustomEvents();
        }

        /// <summary>
        /// Round-trips with LoadLayout. The saved XML is parsed again so the DatabaseInformation
        /// element can be appended, and the result is returned as UTF-8 bytes.
        /// </summary>
        public byte[] GetLayout()
        {
            using (var stream = new MemoryStream())
            {
                Dashboard.SaveToXml(stream);
                stream.Position = 0;

                var document = new XmlDocument();
                document.Load(stream);

                AddDatabaseConntectionInformationToXml(document);

                return System.Text.Encoding.UTF8.GetBytes(document.OuterXml);
            }
        }

        private void IQDashboardDesigner_DataLoading(object sender, DataLoadingEventArgs e)
        {
            ValidateDataSource(e.DataSourceName);
        }

        /// <summary>
        /// The lock serializes concurrent DataLoading calls. A second call for the same source
        /// finds Data already wrapped in a DashboardObjectDataSource and does not raise the event
        /// again. An unknown name or an external source does nothing.
        /// </summary>
        private void ValidateDataSource(string dataSourceName)
        {
            lock (this)
            {
                var dataSource = Dashboard.DataSources.Where(d => d.Name == dataSourceName).FirstOrDefault();

                if (dataSource != null && !dataSource.IsExternalDataSource())
                {
                    // Runs on every load of an internal source, even when its data is already
                    // bound.
                    dataSource.CreateIQPickManager();

                    if (DataSourceRequired != null && !(dataSource.Data is DashboardObjectDataSource))
                    {
                        DataSourceRequiredArgs dataSourceRequiredArgs = new DataSourceRequiredArgs(dataSource.Name);
                        DataSourceRequired(this, dataSourceRequiredArgs);
                        // Whatever the handler left in args.Data is wrapped, so later loads of
                        // this source skip the event.
                        dataSource.Data = new DashboardObjectDataSource(dataSource.Name, dataSourceRequiredArgs.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for null input. Any exception, including a malformed DatabaseInformation
        /// element, shows the localized error box and returns false.
        /// </summary>
        public bool LoadLayout(byte[] layoutStream)
        {
            try
            {
                if (layoutStream == null)
                {
                    return false;
                }

                using (MemoryStream stream = new MemoryStream(layoutStream, false))
                {
                    // This must come first: it consumes the stream and resets Position to 0 so
                    // LoadFromXml reads from the start, and it fills the cache before ReloadData
                    // connects.
                    LoadConnectionInformation(stream);

                    Dashboard.LoadFromXml(stream);

                    ReloadData(true);

                    return true;
                }
            }
           
            catch
            {
                MessageBox.Show(StringResources.GetString("ERROR_CANNOT_OPEN_VIEW_TEXT"), StringResources.GetString("ERROR_CANNOT_OPEN_VIEW_CAPTION"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Looks up a LoadData(bool) method on DashboardViewer by reflection. If it is not found,
        /// nothing happens.
        /// </summary>
        private void LoadExternalDataSources()
        {
            MethodInfo mi = typeof(DashboardViewer).GetMethod("LoadData", BusinessObjectBindingFlags.InstanceMethods, null, new Type[] { typeof(bool) }, new ParameterModifier[] { new ParameterModifier(1) });
            if (mi != null)
            {
                try
                {
                    // DataLoading is detached so this load skips ValidateDataSource. The finally
                    // block reattaches it even when the invoked method throws.
                    DataLoading -= IQDashboardDesigner_DataLoading;

                    mi.Invoke(this, new object[] {false});
                }
                finally
                {
                    DataLoading += IQDashboardDesigner_DataLoading;
                }
            }
        }

        private void LoadConnectionInformation(MemoryStream stream)
        {
            var document = new XmlDocument();
            // With no resolver, external entities and DTD references in the layout are not
            // fetched.
            document.XmlResolver = null;
            document.Load(stream);

            var nodeList = document.DocumentElement.GetElementsByTagName("DatabaseInformation");

            // Only the first DatabaseInformation element is read. A Connection element missing one
            // of the four attributes throws here.
            if (nodeList.Count > 0)
            {
                foreach (XmlNode dbConnection in nodeList[0].ChildNodes)
                {
                    var server = dbConnection.Attributes["Server"].Value;
                    var database = dbConnection.Attributes["Database"].Value;
                    var username = dbConnection.Attributes["UserName"].Value;
                    var password = IQDashboardDatabaseConnectionInformation.DecryptPassword(dbConnection.Attributes["Password"].Value);

                    if (!String.IsNullOrEmpty(server) && !String.IsNullOrEmpty(database) && !String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password))
                    {
                        var key = server + ";" + database;

                        // The getter builds the cache from the dashboard's data sources before
                        // this check, so credentials already on a data source take precedence over
                        // those in the file.
                        if (!DatabaseConnections.ContainsKey(key))
                        {
                            DatabaseConnections.Add(key, new IQDashboardDatabaseConnectionInformation(server, database, username, password));
                        }
                    }
                }
            }

            stream.Position = 0;
        }

        /// <summary>
        /// Every item whose data source is null or internal gets its DataBind method invoked by
        /// reflection when the item's type has one. Items bound to external sources are skipped.
        /// </summary>
        public void BindInternalDataSources()
        {
            foreach (var item in Dashboard.Items) 
            {
                var dataSource = item.GetIDashboardDataSource();

                if (dataSource == null || !dataSource.IsExternalDataSource())
                {
                    var mi = item.GetType().GetMethod("DataBind", BusinessObjectBindingFlags.InstanceMethods);

                    if (mi != null)
                    {
                        mi.Invoke(item, null);
                    } 
                }
            }
        }

        private void InitCustomEvents()
        {
            InitSelectedDataSourceChangedEvent();
            InitUpdateUIEvent();

            ConfigureDataConnection += IQDashboardDesigner_ConfigureDataConnection;
        }

        /// <summary>
        /// Fills in user name and password from the cache when the key matches. Otherwise the
        /// parameters are left as they are, and non-SQL Server parameters are ignored.
        /// </summary>
        private void IQDashboardDesigner_ConfigureDataConnection(object sender, DevExpress.DataAccess.Sql.ConfigureDataConnectionEventArgs e)
        {
            var connectionParameters = e.ConnectionParameters as SqlServerConnectionParametersBase;

            if (connectionParameters != null)
            {
                var key = connectionParameters.ServerName + ";" + connectionParameters.DatabaseName;

                if (DatabaseConnections.ContainsKey(key))
                {
                    var connection = DatabaseConnections[connectionParameters.ServerName + ";" + connectionParameters.DatabaseName];

                    connectionParameters.UserName = connection.UserName;
                    connectionParameters.Password = connection.Password;
                }
            }
        }

        public void AddDatabaseConntectionInformationToXml(XmlDocument document)
        {
            // Clearing the cache forces a rebuild from the current data sources, so only
            // connections still in the dashboard that carry full credentials are written.
            DatabaseConnections = null;
            var databaseInformation = document.CreateElement("DatabaseInformation");

            foreach (var item in DatabaseConnections)
            {
                var connection = item.Value;
                var connectionNode = document.CreateElement("Connection");

                var serverAttribute = document.CreateAttribute("Server");
                serverAttribute.Value = connection.ServerName;
                connectionNode.Attributes.Append(serverAttribute);

                var databaseAttribute = document.CreateAttribute("Database");
                databaseAttribute.Value = connection.DatabaseName;
                connectionNode.Attributes.Append(databaseAttribute);

                var userAttribute = document.CreateAttribute("UserName");
                userAttribute.Value = connection.UserName;
                connectionNode.Attributes.Append(userAttribute);

                var passwordAttribute = document.CreateAttribute("Password");
                // Only the password is encrypted. LoadConnectionInformation reverses this with
                // IQDashboardDatabaseConnectionInformation.DecryptPassword.
                passwordAttribute.Value = PrineNex.Common.Security.IQSecurity.Instance.Encrypt(connection.Password);
                connectionNode.Attributes.Append(passwordAttribute);

                databaseInformation.AppendChild(connectionNode);
            }

            // The element is appended even when no connections qualify, producing an empty
            // DatabaseInformation element that the loader reads without effect.
            document.DocumentElement.AppendChild(databaseInformation);
        }

        public void InitUpdateUIEvent()
        {
            // Reads the base designer's private serviceContainer field to reach the update-UI
            // service and subscribe to its UpdateUI event. If the field is missing, no
            // subscription is made.
            FieldInfo fi = typeof(DashboardDesigner).GetField("serviceContainer", BusinessObjectBindingFlags.InstanceFields);
            if (fi != null)
            {
                var container = fi.GetValue(this) as System.ComponentModel.Design.IServiceContainer;
                if (container != null)
                {
                    (container.GetService(typeof(DevExpress.DashboardWin.ServiceModel.IDashboardDesignerUpdateUIService)) as DevExpress.DashboardWin.ServiceModel.DashboardDesignerUpdateUIService).UpdateUI += DashboardDesigner_UpdateUI;
                }
            }
        }
        
        private void InitSelectedDataSourceChangedEvent()
        {
            // Walks from the designer's private dataSourceBrowser field to that browser's private
            // dataSourceSelector field. Each step is skipped when the field or value is not found.
            FieldInfo dataSourceBrowserInfo = typeof(DashboardDesigner).GetField("dataSourceBrowser", BusinessObjectBindingFlags.InstanceFields);
            if (dataSourceBrowserInfo != null)
            {
                DevExpress.DashboardWin.Native.DataSourceBrowser dataSourceBrowser = dataSourceBrowserInfo.GetValue(this) as DevExpress.DashboardWin.Native.DataSourceBrowser;
                if (dataSourceBrowser != null)
                {
                    FieldInfo dataSourceSelectorInfo = typeof(DevExpress.DashboardWin.Native.DataSourceBrowser).GetField("dataSourceSelector", BusinessObjectBindingFlags.InstanceFields);
                    if (dataSourceSelectorInfo != null)
                    {
                        DevExpress.DashboardWin.Native.DataSourceSelector dataSourceSelector = dataSourceSelectorInfo.GetValue(dataSourceBrowser) as DevExpress.DashboardWin.Native.DataSourceSelector;
                        dataSourceSelector.SelectedDataSourceChanged += DataSourceSelector_SelectedDataSourceChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Re-raises the selector's event with the selector's own sender, only when a subscriber
        /// exists.
        /// </summary>
        [DoNotObfuscate]
        private void DataSourceSelector_SelectedDataSourceChanged(object sender, EventArgs e)
        {
            if (SelectedDataSourceChanged != null)
            {
                SelectedDataSourceChanged(sender, e);
            }
        }

        /// <summary>
        /// Forwards the original sender and args unchanged to DashboardItemSelectionChanged
        /// subscribers.
        /// </summary>
        [DoNotObfuscate]
        private void DashboardViewer_DashboardItemSelectionChanged(object sender, EventArgs e)
        {
            if (DashboardItemSelectionChanged != null)
            {
                DashboardItemSelectionChanged(sender, e);
            }
        }

        /// <summary>
        /// Detaches the DataLoading and ConfigureDataConnection handlers attached during
        /// construction before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DataLoading -= IQDashboardDesigner_DataLoading;
            ConfigureDataConnection -= IQDashboardDesigner_ConfigureDataConnection;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Relays the designer service's UpdateUI notification to this control's UpdateUI
        /// subscribers.
        /// </summary>
        [DoNotObfuscate]
        private void DashboardDesigner_UpdateUI(object sender, EventArgs e)
        {
            if (UpdateUI != null)
            { 
                UpdateUI(sender, e);
            }
        }
    }
}
