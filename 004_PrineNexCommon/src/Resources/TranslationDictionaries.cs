/*
 * Holds translations as one key-to-string table per language code, filled by the AddEntry
 * overloads from entries, single values or data tables, and read back by key and language.
 * Language tables are created on demand, and a later value for the same key and language
 * overwrites the earlier one. GetSortedEntries and GenerateDataSet both rebuild their view from
 * the union of keys across all languages, with keys and languages ordered by the default string
 * comparer, so their output does not depend on insertion order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace PrineNex.Common.Resources
{
	/// <summary>
	///     Contains several languages dictionaries.
	/// </summary>
	public class TranslationDictionaries
	{
		#region Fields

		private readonly Dictionary<string, Dictionary<string, string>> _dictionaries;

		#endregion

		/// <summary>
		///     Initializes a new instance of the <see cref="TranslationDictionaries" /> class.
		/// </summary>
		internal TranslationDictionaries()
		{
			_dictionaries = new Dictionary<string, Dictionary<string, string>>();
		}

		#region Public Methods

		internal void AddEntry(TranslationEntry entry)
		{
			foreach (var translation in entry.Translations)
			{
				AddEntry(entry.Key, translation.Value, translation.Language);
			}
		}

		internal void AddEntry(string key, string value, CultureInfo lang)
		{
			// Reduces the culture to its two-letter code, so "fr-CA" and "fr-FR" share the "fr"
			// table.
			AddEntry(key, value, lang.TwoLetterISOLanguageName);
		}

		internal void AddEntry(string key, string value, string language)
		{
			// Creates the language table on first use; an existing key is overwritten, not
			// rejected, so importing the same key twice keeps the last value.
			if (!_dictionaries.ContainsKey(language))
			{
				var d = new Dictionary<string, string>();
				_dictionaries.Add(language, d);
			}
			if (!_dictionaries[language].ContainsKey(key))
			{
				_dictionaries[language].Add(key, value);
			}
			else
			{
				_dictionaries[language][key] = value;
			}
		}

		internal string GetEntry(string key, CultureInfo culture)
		{
			return GetEntry(key, culture.TwoLetterISOLanguageName);
		}

		internal string GetEntry(string key, string lang)
		{
			// A missing language and a missing key both yield null, which callers treat as not
			// translated.
			if (_dictionaries.ContainsKey(lang) && _dictionaries[lang].ContainsKey(key))
			{
				return _dictionaries[lang][key];
			}
			return null;
		}

		internal List<TranslationEntry> GetSortedEntries()
		{
			var result = new List<TranslationEntry>();
			var keys = GetAllKeysSorted();

			foreach (var k in keys)
			{
				result.Add(GetEntry(k));
			}
			return result;
		}

		/// <summary>
		/// Builds one entry per key holding only the languages that have a value, ordered by
		/// language code; e.g. "welcome" stored under "fr" and "en" gives values en then fr.
		/// </summary>
		private TranslationEntry GetEntry(string key)
		{
			var values = new List<TranslationValue>();
			var lngs = GetSortedLanguages();
			foreach (var lng in lngs)
			{
				var v = GetEntry(key, lng);
				if (v != null)
				{
					values.Add(new TranslationValue(v, lng));
				}
			}
			return new TranslationEntry(key, values);
		}

		#endregion

		#region Private Methods

		private IEnumerable<string> GetSortedLanguages()
		{
			return
				_dictionaries.Keys.OrderBy(lng => lng);
        }

		private List<string> GetAllKeysSorted()
		{
			var lngs = GetSortedLanguages();

			// The SortedSet drops keys that appear in several languages and orders the rest.
			var sortedKeys = new SortedSet<string>();
			foreach (var lng in lngs)
			{
				foreach (var keyValuePair in GetDictionary(lng))
				{
					sortedKeys.Add(keyValuePair.Key);
				}
			}
			return sortedKeys.ToList();
		}

		private Dictionary<string, string> GetDictionary(CultureInfo culture)
		{
			return GetDictionary(culture.TwoLetterISOLanguageName);
		}
		public Dictionary<string, string> GetDictionary(string lang)
		{
			if (_dictionaries.ContainsKey(lang))
			{
				// Returns a copy, so callers can change it without touching the stored table; null
				// for an unknown language.
				return new Dictionary<string, string>(_dictionaries[lang]);
			}
			return null;
		}

		public SortedDictionary<string, string> GetDictionarySorted(string lang)
		{
			if (_dictionaries.ContainsKey(lang))
			{
				return new SortedDictionary<string, string>(_dictionaries[lang]);
			}
			return null;
		}

		#endregion

		#region Internal Methods

		public DataTable GenerateDataSet(bool withPrimaryKey = true)
		{
			var dt = new DataTable();

			var primaryColumn = dt.Columns.Add(XmlResources.ATTRIBUTEKEY_NAME, typeof (string));
			if (withPrimaryKey)
			{
				// The key column can be primary because the keys come from a set and are unique.
				dt.PrimaryKey = new[] {primaryColumn};
				
			}

			var languages = GetSortedLanguages();
			foreach (var lang in languages)
			{
				dt.Columns.Add(lang, typeof (string));
			}

			var entries = GetSortedEntries();
			foreach (var entry in entries)
			{
				var row = dt.NewRow();
				row[XmlResources.ATTRIBUTEKEY_NAME] = entry.Key;
				foreach (var translationValue in entry.Translations)
				{
					// Languages with no value for this key leave the cell as DBNull.
					row[translationValue.Language] = translationValue.Value;
				}
				dt.Rows.Add(row);
			}
			return dt;
		}

		internal void ClearDictionary()
		{
			_dictionaries.Clear();
		}

		internal void ImportFromDataSet(DataTable table)
		{
			var cols = new List<string>();

			foreach (DataColumn col in table.Columns)
			{
				cols.Add(col.ColumnName);
			}
			// Every column other than the key column is read as a language code; a DBNull cell
			// becomes a null value, and a null key makes the dictionary throw
			// ArgumentNullException.
			if (!cols.Contains(XmlResources.ATTRIBUTEKEY_NAME))
			{
				throw new Exception("no key column");
			}
			cols.Remove(XmlResources.ATTRIBUTEKEY_NAME);

			foreach (DataRow row in table.Rows)
			{
				foreach (var lng in cols)
				{
					AddEntry(row[XmlResources.ATTRIBUTEKEY_NAME] as string, row[lng] as string, lng);
				}
			}
		}

		internal void ReplaceValue(string oldValue, string newValue)
		{
			foreach (var dic in _dictionaries)
			{
				// The keys are copied to a list first so values can be reassigned while looping.
				foreach (var k in dic.Value.Keys.ToList())
				{
					var curVal = dic.Value[k];
					// Substitutes ordinally in every language; null or empty values are left as
					// they are.
					if (!string.IsNullOrEmpty(curVal))
					{
						dic.Value[k] = curVal.Replace(oldValue, newValue);
					}
				}
			}
		}

	}
	#endregion
}
