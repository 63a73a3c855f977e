using System.Collections.Generic;
using Microsoft.Win32;
using PrineNex.Common.Resources;
using Xunit;

namespace PrineNex.Tests.Windows
{
    [CollectionDefinition("Windows WinForms", DisableParallelization = true)]
    public class WindowsWinFormsCollection
    {
    }

    /// <summary>
    /// A resource manager holding its texts in memory, so a test decides which keys exist.
    /// </summary>
    public class TestResourceManager : IQResourceManager
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public TestResourceManager() : base("test")
        {
        }

        public TestResourceManager Add(string name, object value)
        {
            _values[name] = value;
            return this;
        }

        public override object GetObject(string name)
        {
            object value;
            return _values.TryGetValue(name, out value) ? value : null;
        }
    }

    public static class WindowsSample
    {
        /// <summary>
        /// The views keep their settings below HKEY_CURRENT_USER\Software, which Mono's registry
        /// creates only on first use.
        /// </summary>
        public static void EnsureRegistry()
        {
            Registry.CurrentUser.CreateSubKey("Software").Close();
        }

    }
}
