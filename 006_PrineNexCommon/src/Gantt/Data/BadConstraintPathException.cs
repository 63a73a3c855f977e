using System;
using System.Runtime.Serialization;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The exception thrown when a constraint would make a cycle, link an activity to one of its
	/// ancestors, or duplicate an existing link.
	/// </summary>
	[Serializable]
	public class BadConstraintPathException : InvalidOperationException
	{
		/// <summary>
		/// Initializes a new instance with the given message.
		/// </summary>
		public BadConstraintPathException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance from serialized data.
		/// </summary>
		protected BadConstraintPathException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
