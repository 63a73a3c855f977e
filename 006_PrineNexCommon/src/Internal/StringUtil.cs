using System.Collections.Generic;
using System.Text;

namespace PrineNex.Common.Internal
{
	/// <summary>
	/// String helpers.
	/// </summary>
	internal static class StringUtil
	{
		/// <summary>
		/// Splits a string at the given separators and trims each part. A separator preceded by a
		/// backslash is kept as text.
		/// </summary>
		public static string[] Split(string value, char[] separators)
		{
			List<string> parts = new List<string>();
			StringBuilder part = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c == '\\' && i + 1 < value.Length && System.Array.IndexOf(separators, value[i + 1]) != -1)
				{
					part.Append(value[++i]);
				}
				else if (System.Array.IndexOf(separators, c) != -1)
				{
					parts.Add(part.ToString().Trim());
					part.Length = 0;
				}
				else
				{
					part.Append(c);
				}
			}
			parts.Add(part.ToString().Trim());
			return parts.ToArray();
		}
	}
}
