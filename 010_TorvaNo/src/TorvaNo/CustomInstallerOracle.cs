using System;
using System.Collections;
using System.ComponentModel;
using PrineNex.Common.Data.SQL;

namespace TorvaNo
{
    /// <summary>
    /// Installs the Oracle data provider when its assembly is installed on this machine; without it
    /// there is nothing to install.
    /// </summary>
    [RunInstaller(true)]
    public class CustomInstallerOracle : DataProviderInstaller
    {
        private const string OracleFactoryTypeName = "Devart.Data.Oracle.OracleProviderFactory, Devart.Data.Oracle";

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            Type factoryType = Type.GetType(OracleFactoryTypeName, false);
            if (factoryType != null)
            {
                RegisterProvider(stateSaver, "dotConnect for Oracle", "Devart dotConnect for Oracle", DatabaseProviderNames.ParamOracleProvider, factoryType);
            }
        }
    }
}
