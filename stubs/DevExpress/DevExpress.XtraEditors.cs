// Stand-in for the DevExpress.XtraEditors library (namespace DevExpress.XtraEditors and its
// sub-namespaces), which no served package provides. Only the members this product calls.
namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Flat,
        HotFlat,
        UltraFlat,
        Simple,
        Office2003,
        Style3D
    }
}
