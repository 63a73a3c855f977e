using PrineNex.Common.Data.SQL;
using PrineNex.Common.Utils;
using PrineNex.Common.Web;
using PrineNex.Common.Web.Azure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace PrineNex.Common
{
    public class AppConfig
    {
        #region Azure

        private static AzureDeploymenSlots? _azureDeployment = null;
        private static AzureTargetEnvironments? _targetEnvironments = null;

        public static AzureTargetEnvironments AzureTargetEnvironment
        {
            get
            {
                if (_targetEnvironments == null)
                {
                    _targetEnvironments = AzureTargetEnvironments.Unkown;
                    if (RoleEnvironment.IsAvailable)
                    {
                        string value = RoleEnvironment.GetConfiguration("Target");
                        string target = Enum.GetNames(typeof(AzureTargetEnvironments)).FirstOrDefault(t => t.ToLower() == value.ToLower());
                        if (target != null)
                        {
                            _targetEnvironments = (AzureTargetEnvironments)Enum.Parse(typeof(AzureTargetEnvironments), target);
                        }
                    }
                }
                return _targetEnvironments.Value;
            }
        }

        public static AzureDeploymenSlots AzureDeployment
        {
            get
            {
                if (_azureDeployment == null)
                {
                    _azureDeployment = AzureDeploymenSlots.Unkown;
                    if (RoleEnvironment.IsAvailable)
                    {
                        string value = RoleEnvironment.CurrentDeploymentSlot();
                        string target = Enum.GetNames(typeof(AzureDeploymenSlots)).FirstOrDefault(t => (value != null) && (value.ToLower().Contains(t.ToLower())));
                        if (target != null)
                        {
                            _azureDeployment = (AzureDeploymenSlots)Enum.Parse(typeof(AzureDeploymenSlots), target);
                        }
                    }
                }
                return _azureDeployment.Value;
            }
        }

        public static string AzureCDNEndPoint
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("CDNEndPoint");
                }
                return null;
            }
        }

        public static string AzureGarraToStoreServiceEndPoint
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    string endpoint = RoleEnvironment.GetConfiguration("GarraToStoreServiceEndPoint");
                    if ((endpoint != null) && (!endpoint.EndsWith("/")))
                    {
                        return endpoint + "/";
                    }
                    return endpoint;
                }
                return null;
            }
        }

        public static string AzureStorage
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("Storage");
                }
                return null;
            }
        }

        public static string AzureBackupStorage
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("StorageBackup");
                }
                return null;
            }
        }

        public static decimal PricingP1M
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return decimal.Parse(RoleEnvironment.GetConfiguration("PricingP1M"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                }
                return decimal.Zero;
            }
        }

        public static decimal PricingE1M
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return decimal.Parse(RoleEnvironment.GetConfiguration("PricingE1M"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                }
                return decimal.Zero;
            }
        }

        public static decimal PricingP12M
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return decimal.Parse(RoleEnvironment.GetConfiguration("PricingP12M"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                }
                return decimal.Zero;
            }
        }

        public static decimal PricingE12M
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return decimal.Parse(RoleEnvironment.GetConfiguration("PricingE12M"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                }
                return decimal.Zero;
            }
        }

        public static decimal PricingS1M
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return decimal.Parse(RoleEnvironment.GetConfiguration("PricingS1M"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                }
                return decimal.Zero;
            }
        }

        public static decimal PricingS12M
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return decimal.Parse(RoleEnvironment.GetConfiguration("PricingS12M"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                }
                return decimal.Zero;
            }
        }

        public static string CurrencyMask
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("CurrencyMask");
                }
                return null;
            }
        }

        public static string EUVatEnabled
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("EUVatEnabled");
                }
                return null;
            }
        }

        public static string ConfigurationConnection
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("InlooxnowServiceDbConfiguration");
                }
                return null;
            }
        }

        public static string BraintreeUseSandBox
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("BraintreeUseSandBox");
                }
                return null;
            }
        }

        public static string BraintreeMerchantAccountId
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("BraintreeMerchantAccountId");
                }
                return null;
            }
        }

        public static string BraintreeMerchantId
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("BraintreeMerchantId");
                }
                return null;
            }
        }

        public static string BraintreePublicKey
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("BraintreePublicKey");
                }
                return null;
            }
        }

        public static string BraintreePrivateKey
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("BraintreePrivateKey");
                }
                return null;
            }
        }

        public static bool ReportErrors
        {
            get
            {
                if ((AzureTargetEnvironment == AzureTargetEnvironments.Local) || (AzureTargetEnvironment == AzureTargetEnvironments.Unkown) || (AzureTargetEnvironment == AzureTargetEnvironments.Beta) || (AzureTargetEnvironment == AzureTargetEnvironments.Dev))
                {
                    return false;
                }
                return true;
            }
        }

        public static RedisCacheConfiguration AzureRedisCache
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    string redisCacheValue = RoleEnvironment.GetConfiguration("RedisCache");
                    if (!string.IsNullOrEmpty(redisCacheValue))
                    {
                        return new RedisCacheConfiguration(redisCacheValue);
                    }
                }
                return null;
            }
        }

        public static int AzureAccountDemoDays
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return int.Parse(RoleEnvironment.GetConfiguration("AzureAccountDemoDays"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                }
                return 30;
            }
        }

        public static string AzureAccountServicePassword
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("AzureAccountServicePassword");
                }
                return null;
            }
        }

        public static string NotificationEndPoint
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("NotificationEndPoint");
                }
                return null;
            }
        }

        public static int AzureAccountDemoUser
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return int.Parse(RoleEnvironment.GetConfiguration("AzureAccountDemoUser"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                }
                return 30;
            }
        }

        public static string SendGridAccountPassword
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("SendGridAccountPassword");
                }
                return null;
            }
        }

        public static string AzureApplicationInsightsKey
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("AzureApplicationInsightsKey");
                }
                return null;
            }
        }

        public static string AzureAccountMaintenancePassword
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("AzureAccountMaintenancePassword");
                }
                return null;
            }
        }

        public static string AzurePassPhraseExtension
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("AzurePassPhraseExtension");
                }
                return null;
            }
        }

        public static IEnumerable<IPAddress> AzureAccountMaintenanceAccessIP
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    var addresses = RoleEnvironment.GetConfiguration("AzureAccountMaintenanceAccessIP");
                    if (addresses != null)
                    {
                        return addresses.Split(';').Select(p => IPAddress.Parse(p)).ToList();
                    }
                }
                return null;
            }
        }

        public static string SendGridAccountLogin
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("SendGridAccountLogin");
                }
                return null;
            }
        }

        public static int EnglishDBCount
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return int.Parse(RoleEnvironment.GetConfiguration("EnglishDBCount"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                }
                return 2;
            }
        }

        public static int GermanDBCount
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return int.Parse(RoleEnvironment.GetConfiguration("GermanDBCount"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                }
                return 2;
            }
        }

        public static string SupressRequestSubmitPattern
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("SupressRequestSubmitPattern");
                }
                return null;
            }
        }

        #endregion

        public const String Version = "9.0.11";
        public const String TFSChangeSetId = "10644";

        private static String _build;
        public const String BuildDateTime = "08.03.2017 13:54:37";

        public static bool IsDebug
        {
            get
            {
#if DEBUG
                return true;
#else
           return false;
#endif
            }
        }

        #region Application and IIS

        public static CPUArchitectures Architecture
        {
            get { return IntPtr.Size == 8 ? CPUArchitectures.x64 : CPUArchitectures.x86; }
        }

        public static OperatingSystems OperatingSystem
        {
            get
            {
                var osVersion = Environment.OSVersion;

                switch (osVersion.Platform)
                {
                    case PlatformID.Win32Windows:
                        switch (osVersion.Version.Minor)
                        {
                            case 0:
                                return OperatingSystems.Windows95;
                            case 10:
                                switch (osVersion.Version.Revision.ToString())
                                {
                                    case "2222A":
                                        return OperatingSystems.Windows98_SE;
                                    default:
                                        return OperatingSystems.Windows98;
                                }
                            case 90:
                                return OperatingSystems.WindowsME;
                        }
                        break;
                    case PlatformID.Win32NT:
                        switch (osVersion.Version.Major)
                        {
                            case 3:
                                return OperatingSystems.WindowsNT_351;
                            case 4:
                                return OperatingSystems.WindowsNT_40;
                            case 5:
                                switch (osVersion.Version.Minor)
                                {
                                    case 0:
                                        return OperatingSystems.Windows2000;
                                    case 2:
                                        return OperatingSystems.Windows2003;
                                    default:
                                        return OperatingSystems.WindowsXP;
                                }
                            case 6:
                                switch (osVersion.Version.Minor)
                                {
                                    case 0:
                                        return OperatingSystems.WindowsVista;
                                    case 1:
                                        return OperatingSystems.Windows7;
                                    case 2:
                                        return OperatingSystems.Windows8;
                                    case 3:
                                    default:
                                        return OperatingSystems.Windows81;
                                }
                            case 10:
                                switch (osVersion.Version.Minor)
                                {
                                    default:
                                        return OperatingSystems.Windows10;
                                }
                        }
                        break;
                }
                return OperatingSystems.Unknown;
            }
        }

        public static IPAddress IPAddress
        {
            get
            {
                try
                {
                    if (!NetworkInterface.GetIsNetworkAvailable())
                    {
                        return null;
                    }
                    return Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }


        static AppKeys _registryAppKey;
        
        public static AppKeys Application
        {
            get { return _registryAppKey; }
            set { _registryAppKey = value; }
        }

        public static String ApplicationName
        {
            get { return Enum.GetName(typeof(AppKeys), Application).Replace("_", " "); }
        }

        public static String CompanyName
        {
            get
            {
                if (_companyName == null)
                {
                    _companyName = String.Empty;
                    var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
                    foreach (object attr in attributes)
                    {
                        _companyName = ((AssemblyCompanyAttribute)attr).Company;
                    }
                }
                return _companyName;
            }
        }

        static String _companyName;

        public static String InstallationRootKey
        {
            get { return @"Software\" + CompanyName + @"\Installation\"; }
        }

        public static String RegistryRootKey
        {
            get { return @"Software\" + CompanyName + @"\" + ApplicationName; }
        }

        static String _applicationPath;

        public static String ApplicationPath
        {
            get
            {
                if (_applicationPath == null)
                {

                    switch (AppConfig.Application)
                    {
                        case AppKeys.Webserver:
                        case AppKeys.GarraTo_PM:
                            _applicationPath = System.IO.Path.GetDirectoryName(new Uri(typeof(AppConfig).Assembly.CodeBase).LocalPath);
                            break;
                        case AppKeys.GarraTo_WA:
                        case AppKeys.Portal:
                            try
                            {
                                var temp = AppDomain.CurrentDomain.BaseDirectory;
                                while (temp.EndsWith(@"\")) temp = temp.Remove(temp.Length - 1, 1);
                                _applicationPath = temp;
                            }
                            catch
                            {

                            }
                            break;
                    }
                }
                return _applicationPath;
            }
        }

        private static String GetIISRoot()
        {
            var appPath = ApplicationPath;
            if ((AppConfig.Application != AppKeys.Portal) && (AppConfig.Application != AppKeys.GarraTo_WA))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(appPath);
                return dirInfo.Parent.FullName;
            }
            else
            {
                return appPath;
            }
        }

        static String _privateDocumentFolderPath;

        public static String PrivateDocumentFolderPath
        {
            get
            {
                if (_privateDocumentFolderPath == null)
                {
                    try
                    {
                        var path = ConfigurationManager.AppSettings["PrivateUserDocumentsPath"];
                        if (String.IsNullOrEmpty(path))
                        {
                            _privateDocumentFolderPath = Path.Combine(GetIISRoot(), @"PrivateUserDocuments\");
                        }
                        else
                        {
                            _privateDocumentFolderPath = FileUtils.ToDirectoryPath(path);
                        }

                    }
                    catch
                    {
                        _privateDocumentFolderPath = Path.Combine(GetIISRoot(), @"PrivateUserDocuments\");
                    }
                }
                return _privateDocumentFolderPath;
            }
        }

        public static String WebServiceUrl
        {
            get
            {
                if (RoleEnvironment.IsAvailable)
                {
                    return RoleEnvironment.GetConfiguration("WebServiceURL");
                }
                return ConfigurationManager.AppSettings["WebServiceURL"];
            }
        }
        #endregion


        public static readonly Guid GARRATO_PM_APPLICATION_PROGRAMMID = new Guid("EA243F7B-80E6-43EE-87F9-63163B37B182");

        public static void SetApplicationPath(String path)
        {
            _applicationPath = path;
        }

        /// <summary>
        /// Check if Version is the latest Version available
        /// May return true when the Version is unknown or connection could not be established
        /// </summary>
        /// <returns></returns>
        public static bool IsLatestVersion()
        {
            try
            {
                var request = WebRequest.CreateHttp(new Uri("https://services.product.example/api/version/IsLatestVersion?" + string.Format("Version={0}%20{1}", Version, Build)));
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = 0;

                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    using (Stream dataStream = response.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        using (StreamReader reader = new StreamReader(dataStream, Encoding.UTF8))
                        {
                            try
                            {
                                // Read the content.
                                var content = reader.ReadToEnd();

                                if (!string.IsNullOrEmpty(content))
                                {
                                    var result = BinaryUtils.DeserializeObject<ApplicationVersionResults>(Encoding.UTF8.GetBytes(content), Serializer.Json);
                                    return result == ApplicationVersionResults.IsLatestVersion;
                                }
                            }
                            finally
                            {
                                reader.Close();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return true;
        }

        #region Database

        static DBMSType _dbType;

        public static DBMSType DbType
        {
            get { return _dbType; }
        }

        public static void SetDbType(DBMSType type)
        {
            _dbType = type;
        }

        public static void SetDbType(string providerName)
        {
            if (providerName == null) return;

            SetDbType(DatabaseProviderNames.GetDbType(providerName));
        }
        #endregion

        public static bool IsBeta
        {
            get
            {
                return _isBeta;
            }
        }

        static bool _isBeta = false;

        public static string Build
        {
            get
            {
                if (string.IsNullOrEmpty(_build))
                {
                    _build = TFSChangeSetId.PadLeft(4, '0');
                }
                return _build;
            }
        }

        public static Version AssemblyVersion
        {
            get
            {
                return new Version(Version);
            }
        }
    }
}
