// Stand-in for the DevExpress skins library (namespace DevExpress.Skins), which no served package
// provides. Only the members this product calls: the provider of a skin name.
namespace DevExpress.Skins
{
    public interface ISkinProvider
    {
        string SkinName { get; }
    }
}
