/*
 * Contract for a control bound to a BusinessObject: a DataBind switch and two setters, one taking
 * data into the control and one writing it back, by their names.
 */
namespace PrineNex.Common.Windows.Controls
{
    using PrineNex.Common.Data.BusinessObjects;

    public interface IIQBusinessObjectControl
    {
        bool DataBind { get; set; }
        void SetBusinessObjectData(BusinessObject businessObject);
        void SetControlData(BusinessObject businessObject);
    }
}
