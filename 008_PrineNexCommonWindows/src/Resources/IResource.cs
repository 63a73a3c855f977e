using System.Resources;

namespace PrineNex.Common.Resources
{
    /// <summary>
    /// A control whose texts come from a resource manager. AssignResourceData reads them with keys
    /// built from the prefix; UpdateResourceData writes the keys that are still missing.
    /// </summary>
    public interface IResource
    {
        void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix);

        void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix);
    }
}
