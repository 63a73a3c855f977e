using System;

namespace PrineNex.Common.Internal
{
	/// <summary>
	/// String helpers.
	/// </summary>
	internal static class StringUtil
	{
		/// <summary>
		/// Splits a string at the given separators and trims each part.
		/// </summary>
		public static string[] Split(string value, char[] separators)
		{
			string[] parts = value.Split(separators);
			for (int i = 0; i < parts.Length; i++)
				parts[i] = parts[i].Trim();
			return parts;
		}
	}
}
