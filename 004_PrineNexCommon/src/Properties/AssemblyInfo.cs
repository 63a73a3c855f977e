using System.Reflection;

// AppConfig.CompanyName reads this for the registry paths (the company TorvaNo writes under).
[assembly: AssemblyCompany("IQ medialab")]
