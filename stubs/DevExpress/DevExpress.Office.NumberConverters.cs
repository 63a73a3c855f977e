// Stand-in for the DevExpress office number converters (namespace DevExpress.Office.NumberConverters),
// which no served package provides: only the members the rich-edit dialog forms call. Each numbering
// format offered is converted for real; the text formats are spelled in English.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DevExpress.Office.NumberConverters
{
    /// <summary>
    /// How the numbers of a numbered list are written.
    /// </summary>
    public enum NumberingFormat
    {
        /// <summary>1, 2, 3</summary>
        Decimal,
        /// <summary>I, II, III</summary>
        UpperRoman,
        /// <summary>i, ii, iii</summary>
        LowerRoman,
        /// <summary>A, B, C ... Z, AA, BB</summary>
        UpperLetter,
        /// <summary>a, b, c ... z, aa, bb</summary>
        LowerLetter,
        /// <summary>1st, 2nd, 3rd</summary>
        Ordinal,
        /// <summary>One, Two, Three</summary>
        CardinalText,
        /// <summary>First, Second, Third</summary>
        OrdinalText,
        /// <summary>01, 02, 03</summary>
        DecimalZero
    }

    /// <summary>
    /// The language number words are spelled in.
    /// </summary>
    public enum LanguageId
    {
        English
    }

    /// <summary>
    /// Writes a list number (its ordinal: first, second ...) in one numbering format.
    /// </summary>
    public abstract class OrdinalBasedNumberConverter
    {
        /// <summary>
        /// The numbering formats a converter can be created for.
        /// </summary>
        public static List<NumberingFormat> GetSupportNumberingFormat()
        {
            return new List<NumberingFormat>((NumberingFormat[])Enum.GetValues(typeof(NumberingFormat)));
        }

        /// <summary>
        /// The converter for <paramref name="format"/>; text formats are spelled in <paramref name="language"/>.
        /// </summary>
        public static OrdinalBasedNumberConverter CreateConverter(NumberingFormat format, LanguageId language)
        {
            switch (format)
            {
                case NumberingFormat.Decimal:
                    return new DecimalNumberConverter(1);
                case NumberingFormat.DecimalZero:
                    return new DecimalNumberConverter(2);
                case NumberingFormat.UpperRoman:
                    return new RomanNumberConverter(true);
                case NumberingFormat.LowerRoman:
                    return new RomanNumberConverter(false);
                case NumberingFormat.UpperLetter:
                    return new LetterNumberConverter(true);
                case NumberingFormat.LowerLetter:
                    return new LetterNumberConverter(false);
                case NumberingFormat.Ordinal:
                    return new OrdinalNumberConverter();
                case NumberingFormat.CardinalText:
                    return new EnglishTextNumberConverter(false);
                case NumberingFormat.OrdinalText:
                    return new EnglishTextNumberConverter(true);
                default:
                    throw new ArgumentOutOfRangeException("format", format, "Numbering format not supported.");
            }
        }

        /// <summary>
        /// <paramref name="value"/> written in this converter's format.
        /// </summary>
        public abstract string ConvertNumber(long value);

        protected static void CheckPositive(long value)
        {
            if (value < 1)
                throw new ArgumentOutOfRangeException("value", value, "The format writes positive numbers only.");
        }
    }

    class DecimalNumberConverter : OrdinalBasedNumberConverter
    {
        readonly int minDigits;

        public DecimalNumberConverter(int minDigits)
        {
            this.minDigits = minDigits;
        }

        public override string ConvertNumber(long value)
        {
            string digits = Math.Abs(value).ToString(CultureInfo.InvariantCulture).PadLeft(minDigits, '0');
            return value < 0 ? "-" + digits : digits;
        }
    }

    class RomanNumberConverter : OrdinalBasedNumberConverter
    {
        static readonly int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        static readonly string[] symbols = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        readonly bool upper;

        public RomanNumberConverter(bool upper)
        {
            this.upper = upper;
        }

        public override string ConvertNumber(long value)
        {
            CheckPositive(value);
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                for (; value >= values[i]; value -= values[i])
                    result.Append(symbols[i]);
            }
            return upper ? result.ToString() : result.ToString().ToLowerInvariant();
        }
    }

    /// <summary>
    /// a ... z, then the letter doubled (aa ... zz), tripled, and so on.
    /// </summary>
    class LetterNumberConverter : OrdinalBasedNumberConverter
    {
        readonly bool upper;

        public LetterNumberConverter(bool upper)
        {
            this.upper = upper;
        }

        public override string ConvertNumber(long value)
        {
            CheckPositive(value);
            char letter = (char)((upper ? 'A' : 'a') + (value - 1) % 26);
            return new string(letter, (int)((value - 1) / 26 + 1));
        }
    }

    class OrdinalNumberConverter : OrdinalBasedNumberConverter
    {
        public override string ConvertNumber(long value)
        {
            long lastTwo = Math.Abs(value) % 100;
            string suffix;
            if (lastTwo >= 11 && lastTwo <= 13)
                suffix = "th";
            else if (lastTwo % 10 == 1)
                suffix = "st";
            else if (lastTwo % 10 == 2)
                suffix = "nd";
            else if (lastTwo % 10 == 3)
                suffix = "rd";
            else
                suffix = "th";
            return value.ToString(CultureInfo.InvariantCulture) + suffix;
        }
    }

    /// <summary>
    /// Numbers in English words, first letter capital: "One hundred twenty-one", or as ordinals
    /// "One hundred twenty-first".
    /// </summary>
    class EnglishTextNumberConverter : OrdinalBasedNumberConverter
    {
        static readonly string[] units = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine",
            "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
        static readonly string[] tens = { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };
        static readonly string[] scales = { "", " thousand", " million", " billion", " trillion", " quadrillion", " quintillion" };
        static readonly Dictionary<string, string> irregularOrdinals = new Dictionary<string, string>
        {
            { "one", "first" }, { "two", "second" }, { "three", "third" }, { "five", "fifth" },
            { "eight", "eighth" }, { "nine", "ninth" }, { "twelve", "twelfth" }
        };
        readonly bool ordinal;

        public EnglishTextNumberConverter(bool ordinal)
        {
            this.ordinal = ordinal;
        }

        public override string ConvertNumber(long value)
        {
            CheckPositive(value);
            string text = Cardinal(value);
            if (ordinal)
                text = ToOrdinal(text);
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        static string Cardinal(long value)
        {
            List<string> groups = new List<string>();
            for (int scale = 0; value > 0; scale++, value /= 1000)
            {
                int group = (int)(value % 1000);
                if (group != 0)
                    groups.Insert(0, BelowThousand(group) + scales[scale]);
            }
            return string.Join(" ", groups);
        }

        static string BelowThousand(int value)
        {
            List<string> words = new List<string>();
            if (value >= 100)
            {
                words.Add(units[value / 100] + " hundred");
                value %= 100;
            }
            if (value >= 20)
                words.Add(value % 10 == 0 ? tens[value / 10] : tens[value / 10] + "-" + units[value % 10]);
            else if (value > 0)
                words.Add(units[value]);
            return string.Join(" ", words);
        }

        /// <summary>
        /// Turns the last word of a cardinal into its ordinal: one - first, twenty - twentieth, seven - seventh.
        /// </summary>
        static string ToOrdinal(string cardinal)
        {
            int start = cardinal.LastIndexOfAny(new[] { ' ', '-' }) + 1;
            string last = cardinal.Substring(start);
            string lastOrdinal;
            if (!irregularOrdinals.TryGetValue(last, out lastOrdinal))
                lastOrdinal = last.EndsWith("y") ? last.Substring(0, last.Length - 1) + "ieth" : last + "th";
            return cardinal.Substring(0, start) + lastOrdinal;
        }
    }
}
