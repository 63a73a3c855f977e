using System.Drawing.Printing;

namespace PrineNex.Common.Windows.Forms.Printing
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="TreeTablePrintDocument.PrintPageHeader"/>,
	/// <see cref="TreeTablePrintDocument.PrintPageContent"/> or
	/// <see cref="TreeTablePrintDocument.PrintPageFooter"/> event.
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void PrintPageContentEventHandler(object sender, PrintPageEventArgs e);
}
