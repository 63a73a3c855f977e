/*
 * Extension methods that find tab pages by Name. Remove drops every page with that name, copying
 * the matches first so the collection is not changed while it is being enumerated. GetPage returns
 * the first match, or null when none exists.
 */
using System;
using System.Linq;
using DevExpress.XtraTab;

namespace PrineNex.Common.Windows.Controls
{
  public static class IQTabPageCollection
  {
    public static void Remove(this XtraTabPageCollection collection, String tabPageName)
    {
      foreach (XtraTabPage page in collection.Where(page => page.Name == tabPageName).ToList())
      {
        collection.Remove(page);
      }
    }

    public static XtraTabPage GetPage(this XtraTabPageCollection collection, String tabPageName)
    {
      return collection.FirstOrDefault(page => page.Name == tabPageName);
    }

  }
}
