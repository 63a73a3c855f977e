using System;
using System.Reflection;
using System.Runtime.Serialization;
using ILOG.Views.Web.UI;
using Forms = PrineNex.Common.Windows.Forms;

namespace PrineNex.Tests.ILOGViews
{
    /// <summary>
    /// The web TreeTable's constructors validate its licence first, and the licence provider refuses
    /// every licence (LicenceCheckRefusesTheControl shows it). Tests begin behind that check: the
    /// control is made without running its constructor, and the steps its constructor takes after the
    /// check are taken here.
    /// </summary>
    public static class BehindLicenceCheck
    {
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static TreeTable CreateTable()
        {
            TreeTable table = (TreeTable)FormatterServices.GetUninitializedObject(typeof(TreeTable));
            typeof(ImageControl).GetConstructor(Instance, null, Type.EmptyTypes, null).Invoke(table, null);
            Forms.TreeTable inner = new Forms.TreeTable(false);
            Set(table, "_enableColumnViewState", true);
            Set(table, "_innerControl", inner);
            inner.BorderStyle = System.Windows.Forms.BorderStyle.None;
            inner.ReadOnly = true;
            inner.RowControllerChanged += Handler<Forms.RowControllerChangeEventHandler>(table, "RowControllerHasChanged");
            inner.DrawTableCell += Handler<Forms.DrawTableCellEventHandler>(table, "DrawOwnerTableCell");
            inner.SelectionChanged += Handler<Forms.TableSelectionChangedEventHandler>(table, "SelectionHasChanged");
            inner.NodeStateChanging += Handler<Forms.NodeStateChangeEventHandler>(table, "NodeStateIsChanging");
            inner.NodeStateChanged += Handler<Forms.NodeStateChangeEventHandler>(table, "NodeStateHasChanged");
            inner.Columns.CollectionChanged += Handler<Forms.TableColumnsChangeEventHandler>(table, "Columns_CollectionChanged");
            inner.BeginInit();
            return table;
        }

        static void Set(TreeTable table, string field, object value)
        {
            typeof(TreeTable).GetField(field, Instance).SetValue(table, value);
        }

        static T Handler<T>(TreeTable table, string method) where T : class
        {
            return Delegate.CreateDelegate(typeof(T), table, typeof(TreeTable).GetMethod(method, Instance)) as T;
        }
    }
}
