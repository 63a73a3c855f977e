/*
 * Contract for a view that edits a current BusinessObject within a mergeable list and a data
 * model. The two transfer methods copy data between the object and the view in either direction,
 * by their names. Save, Buffer, Delete and AbortAndClose finish the edit, and the first three also
 * come in close variants.
 */
namespace PrineNex.Common.Windows.Views
{
    using PrineNex.Common.Data;
    using PrineNex.Common.Data.BusinessObjects;
    using System;

    public interface IIQBusinessObjectView
    {
        IMergableCollection CurrentBusinessObjectList { get; set; }
        BusinessObject CurrentBusinessObject { get; set; }
        IDataModel DataModel { get; set; }

        void Dispose();
        void TransferBusinessObjectDataOnView();
        void TransferViewDataToBusinessObject();

        void AbortAndClose();
        void Buffer();
        void BufferAndClose();
        void Delete();
        void DeleteAndClose();
        void Save();
        void SaveAndClose();
    }
}
