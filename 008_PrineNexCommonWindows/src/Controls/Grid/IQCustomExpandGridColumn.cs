/*
 * Grid column built from an ICustomExpand definition. Currency fields show values in the current
 * culture's currency format, but with the definition's own symbol. Bool fields use a check box
 * that shows null as a grayed, indeterminate state. The definition stays available through
 * CustomExpand, and FieldNameId reads the primary key of its default entry.
 */
using System;
using System.Globalization;
using DevExpress.XtraEditors.Repository;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.Windows.Controls.Grid
{
    internal class IQCustomExpandGridColumn : IQGridColumn
    {
        public IQCustomExpandGridColumn(ICustomExpand customExpand)
        {
            CustomExpand = customExpand;
            if (customExpand != null && customExpand.Type == DataTypes.Currency)
            {
                // A new CultureInfo built from the current culture's name can be changed, so the
                // symbol is replaced without touching CurrentCulture itself.
                var culture = new CultureInfo(CultureInfo.CurrentCulture.Name);
                culture.NumberFormat.CurrencySymbol = customExpand.CurrencyValue.Symbol;
                DisplayFormat.Format = culture;
                DisplayFormat.FormatString = "{0:c}";
            }
            else if (customExpand != null && customExpand.Type == DataTypes.Bool)
            {
                var repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
                repositoryItemCheckEdit1.NullStyle = DevExpress.XtraEditors.Controls.StyleIndeterminate.Grayed;
                ColumnEdit = repositoryItemCheckEdit1;
            }
        }

        public ICustomExpand CustomExpand { get; private set; }

        public Guid FieldNameId { get { return CustomExpand.CustomExpandDefault.PrimaryKeyValue; } }

    }
}
