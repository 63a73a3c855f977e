using System.Runtime.CompilerServices;

// The tests reach the internal Outlook and MAPI helpers (IQAddressList, MapiSession.GetOutlookContacts ...).
[assembly: InternalsVisibleTo("PrineNex.Tests")]
