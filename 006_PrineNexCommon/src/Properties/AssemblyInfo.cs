using System.Runtime.CompilerServices;

// The tests reach the internal drawing and expression helpers.
[assembly: InternalsVisibleTo("PrineNex.Tests")]
