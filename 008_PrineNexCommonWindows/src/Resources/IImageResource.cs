using System.Resources;

namespace PrineNex.Common.Resources
{
    /// <summary>
    /// A control whose images come from an embedded resource manager, read and written like the
    /// texts of an <see cref="IResource"/>.
    /// </summary>
    public interface IImageResource
    {
        void AssignImageData(IQEmbeddedResourceManager resourceManager, string resourcePraefix);

        void UpdateImageData(IQEmbeddedResourceManager resourceManager, IResourceWriter writer, string resourcePraefix);
    }
}
