using System.Resources;

namespace TorvaNo
{
    /// <summary>
    /// The resource managers of the setup program.
    /// </summary>
    internal static class ResourceManagerStatic
    {
        /// <summary>
        /// Strings of the setup program (Properties/Resources.resx).
        /// </summary>
        internal static ResourceManager CommonResourceManager
        {
            get { return Properties.Resources.ResourceManager; }
        }
    }
}
