using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using GarraTo.Setup.InstallerAction;
using Microsoft.Deployment.WindowsInstaller;

namespace GarraTo.Setup.Example
{
    /// <summary>
    /// Does the installer's part for the custom actions of GarraTo.Setup: makes a Session with the
    /// properties an action reads and calls the action by name, as Windows Installer would. A
    /// deferred action reads its data from the CustomActionData property ("key=value;key=value").
    /// </summary>
    public static class InstallerHost
    {
        /// <summary>
        /// Runs one action: "GarraTo.Setup.Example.exe ActionName PROPERTY=value ...". Prints the
        /// log, the properties afterwards and the result; the exit code is 0 for Success.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: GarraTo.Setup.Example.exe ActionName [PROPERTY=value ...]");
                Console.Error.WriteLine("actions: " + string.Join(", ", GetActions().Keys.OrderBy(k => k)));
                return 2;
            }

            var session = CreateSession(args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : string.Empty));
            session.LogWriter = Console.Out;
            PrepareMachine();
            ActionResult result = Run(args[0], session);
            foreach (KeyValuePair<string, string> property in session.Properties.OrderBy(p => p.Key))
            {
                Console.WriteLine("{0}={1}", property.Key, property.Value);
            }

            Console.WriteLine(args[0] + ": " + result);
            return result == ActionResult.Success ? 0 : 1;
        }

        /// <summary>
        /// A session holding the given properties.
        /// </summary>
        public static Session CreateSession(IDictionary<string, string> properties)
        {
            var session = new Session();
            foreach (KeyValuePair<string, string> property in properties)
            {
                session[property.Key] = property.Value;
            }

            return session;
        }

        /// <summary>
        /// Calls the custom action of that name with the session, as the installer does.
        /// </summary>
        public static ActionResult Run(string actionName, Session session)
        {
            MethodInfo action;
            if (!GetActions().TryGetValue(actionName, out action))
            {
                throw new ArgumentException("No custom action named " + actionName);
            }

            session.Log("Calling custom action GarraTo.Setup!" + action.DeclaringType.FullName + "." + action.Name);
            try
            {
                return (ActionResult)action.Invoke(null, new object[] { session });
            }
            catch (TargetInvocationException exception)
            {
                // An exception out of a custom action fails the installation.
                session.Log("Exception thrown by custom action: " + exception.InnerException);
                return ActionResult.Failure;
            }
        }

        /// <summary>
        /// Gives this machine what a Windows machine has and the actions expect: an event log
        /// (Mono's file-based one, in the folder MONO_EVENTLOG_TYPE names, else the local
        /// application data's "EventLog") and the machine's personal certificate store.
        /// </summary>
        public static void PrepareMachine()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE")))
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EventLog"));
            }

            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Close();
        }

        /// <summary>
        /// The custom actions of GarraTo.Setup by name.
        /// </summary>
        public static Dictionary<string, MethodInfo> GetActions()
        {
            var actions = new Dictionary<string, MethodInfo>();
            foreach (MethodInfo method in typeof(CustomAction).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                var attribute = (CustomActionAttribute)Attribute.GetCustomAttribute(method, typeof(CustomActionAttribute));
                if (attribute != null)
                {
                    actions[attribute.Name ?? method.Name] = method;
                }
            }

            return actions;
        }
    }
}
