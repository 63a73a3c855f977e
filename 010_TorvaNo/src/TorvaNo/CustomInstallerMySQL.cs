using System.Collections;
using System.ComponentModel;
using MySql.Data.MySqlClient;

namespace TorvaNo
{
    /// <summary>
    /// Installs the MySQL data provider (MySql.Data, shipped beside the program). Fails when
    /// MySql.Data cannot be loaded.
    /// </summary>
    [RunInstaller(true)]
    public class CustomInstallerMySQL : DataProviderInstaller
    {
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            RegisterProvider(stateSaver, "MySQL Data Provider", ".Net Framework Data Provider for MySQL", "MySql.Data.MySqlClient", typeof(MySqlClientFactory));
        }
    }
}
