using System;
using System.Runtime.Serialization;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// The exception thrown when the cell editor of a table refuses the edited value.
	/// </summary>
	[Serializable]
	public class TreeTableValidationException : Exception
	{
		/// <summary>
		/// Initializes a new instance with a message and the error of the editor.
		/// </summary>
		public TreeTableValidationException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance from serialized data.
		/// </summary>
		protected TreeTableValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
