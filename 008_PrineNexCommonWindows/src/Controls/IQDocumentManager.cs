/*
 * Internal subclass of the DevExpress DocumentManager that adds no behavior of its own.
 */
using DevExpress.XtraBars.Docking2010;

namespace PrineNex.Common.Windows.Controls
{
	internal class IQDocumentManager : DocumentManager
	{
		public IQDocumentManager()
		{
		}
	}
}
