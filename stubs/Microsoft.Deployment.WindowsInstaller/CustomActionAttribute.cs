// Stand-in for the Windows Installer managed API (DTF, Microsoft.Deployment.WindowsInstaller), whose
// Session only a running Windows Installer can give: the attribute that marks a custom action.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Marks a public static method taking a Session and returning an ActionResult as a custom
    /// action the installer may call by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
        public CustomActionAttribute()
        {
        }

        /// <summary>
        /// The name the installer calls the action by; the method name when not given.
        /// </summary>
        public CustomActionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
