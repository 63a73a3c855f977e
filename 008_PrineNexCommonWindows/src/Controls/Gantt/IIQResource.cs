/*
 * A Gantt resource tied to a BusinessObject, with a node image and a child flag.
 */
namespace PrineNex.Common.Windows.Controls.Gantt
{
    using PrineNex.Common.Data.BusinessObjects;
    using PrineNex.Common.Gantt.Data;
    using System.Drawing;

    public interface IIQResource : IResource
    {
        BusinessObject DataItem { get; set; }
        Image NodeImage { get; }
        bool HasChildren { get; }
    }
}
