/*
 * Installs a Windows service that runs as LocalSystem and starts automatically. The service is
 * started right after installation and stopped before uninstall if it is still running. The
 * default name can be replaced from the installer process's command line, but only when both
 * /servicename= and /servicedisplayname= are given. That override is applied at the end of
 * InitializeComponent, so the start and stop handlers use whatever name it leaves behind.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.ServiceProcess;

namespace IWA.WindowsServices
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            // The name is read when the event fires, so any command-line override is used.
            using (var serviceController = new ServiceController(serviceInstaller1.ServiceName))
            {
                serviceController.Start();
            }
        }

        private void serviceInstaller1_BeforeUninstall(object sender, InstallEventArgs e)
        {
            using (var serviceController = new ServiceController(serviceInstaller1.ServiceName))
            {
                // Stop is called only when the service is neither stopped nor already stopping.
                if (serviceController.Status != ServiceControllerStatus.Stopped &&
                    serviceController.Status != ServiceControllerStatus.StopPending)
                {
                    serviceController.Stop();
                }
            }
        }

        private void SetServicePropertiesFromCommandLine(ServiceInstaller serviceInstaller)
        {
            var args = Environment.GetCommandLineArgs();

            if (args.Count() > 0)
            {
                string serviceName;
                string serviceDisplayName;

                ParseServiceNameSwitches(args, out serviceName, out serviceDisplayName);

                // If only one of the two switches is usable, both the name and the display name
                // keep their defaults.
                if (!string.IsNullOrEmpty(serviceName) && !string.IsNullOrEmpty(serviceDisplayName))
                {
                    serviceInstaller.ServiceName = serviceName;
                    serviceInstaller.DisplayName = serviceDisplayName;
                }
            }
        }

        /// <summary>
        /// Takes the first argument that starts with each prefix. For example, /servicename="Worker
        /// A" splits on '=' into two parts, and the second part, once quotes are trimmed, is Worker
        /// A. Text after a second '=' is dropped, so /servicename=a=b gives a. An empty value such
        /// as /servicename= yields an empty name, which the caller then ignores.
        /// </summary>
        private void ParseServiceNameSwitches(string[] commandlineArgs, out string serviceName, out string serviceDisplayName)
        {
            string serviceNameSwitch = commandlineArgs.Where(s => s.StartsWith("/servicename")).FirstOrDefault();
            string serviceDisplayNameSwitch = commandlineArgs.Where(s => s.StartsWith("/servicedisplayname")).FirstOrDefault();
            
            serviceName = string.Empty;
            serviceDisplayName = string.Empty;

            // Both outputs stay empty when either switch is missing.
            if (serviceNameSwitch == null) return;
            if (serviceDisplayNameSwitch == null) return;

            if (!serviceNameSwitch.Contains('=') || (serviceNameSwitch.Split('=').Length < 2)) return;
            if (!serviceDisplayNameSwitch.Contains('=') || (serviceDisplayNameSwitch.Split('=').Length < 2)) return;
            
            serviceName = serviceNameSwitch.Split('=')[1];
            serviceDisplayName = serviceDisplayNameSwitch.Split('=')[1];

            serviceName = serviceName.Trim('"');
            serviceDisplayName = serviceDisplayName.Trim('"');
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller1 = new ServiceProcessInstaller();
            serviceInstaller1 = new ServiceInstaller();

            serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;

            serviceInstaller1.ServiceName = "GarraTo Worker Service";
            serviceInstaller1.Description = "Processes the long term operations";
            serviceInstaller1.StartType = ServiceStartMode.Automatic;
            serviceInstaller1.AfterInstall += serviceInstaller1_AfterInstall;
            serviceInstaller1.BeforeUninstall += serviceInstaller1_BeforeUninstall;

            Installers.AddRange(new Installer[] { serviceProcessInstaller1, serviceInstaller1 });

            SetServicePropertiesFromCommandLine(serviceInstaller1);
        }
    }
}
