/*
 * Keeps a static registry of named built-in expression functions: each nested subclass instance
 * registers itself when constructed, and Find looks one up by its exact name. Callers pass already
 * evaluated arguments as an object array to Eval, which returns a boxed result, while GetNodeType
 * reports the result type the function declares. Numeric functions derive from DoubleFunction,
 * whose Eval forwards to EvalDouble. UnaryDoubleFunction adds a check for exactly one argument,
 * turns it into a double and hands it to an Eval(double) override. Where a function checks its
 * argument count, a wrong count raises FormatException.
 */
namespace PrineNex.Common.Internal.Expressions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    internal abstract class Function
    {
        /// <summary>
        /// Filled by the Function constructor. It must stay declared before the instance fields
        /// below, because static initializers run in textual order; placed after them, the first
        /// constructor would add to a list that is still null. The fields below exist only so that
        /// their constructors register each function, since nothing in this class reads them.
        /// </summary>
        private static List<Function> functionNodes = new List<Function>();
        /// <summary>
        /// Names are registered in uppercase and Find compares them exactly, so Find("weekday")
        /// returns null.
        /// </summary>
        private static Function dayOfWeek = new DayOfWeek("WEEKDAY");
        private static Function minute = new Minute("MINUTE");
        private static Function second = new Second("SECOND");
        private static Function milliSecond = new MilliSecond("MILLISECOND");
        private static Function hour = new Hour("HOUR");
        private static Function day = new Day("DAY");
        private static Function month = new Month("MONTH");
        private static Function year = new Year("YEAR");
        private static Function find = new FindString("FIND");
        private static Function mid = new Mid("MID");
        private static Function upper = new Upper("UPPER");
        private static Function lower = new Lower("LOWER");
        private static Function trim = new Trim("TRIM");
        private static Function len = new Len("LEN");
        private static Function concatenate = new Concat("CONCATENATE");
        private static Function max = new Max("MAX");
        private static Function type = new TypeFunction("TYPE");
        private static Function min = new Min("MIN");
        private static Function date = new Date("DATE");
        private static Function atan2 = new Atan2("ATAN2");
        private static Function sqrt = new Sqrt("SQRT");
        private static Function random = new Random("RANDOM");
        private static Function abs = new Abs("ABS");
        private static Function acos = new Acos("ACOS");
        private static Function round = new Round("ROUND");
        private static Function sin = new Sin("SIN");
        private static Function tan = new Tan("TAN");
        private static Function asin = new Asin("ASIN");
        private static Function atan = new Atan("ATAN");
        private static Function ceiling = new Ceil("CEILING");
        private static Function cos = new Cos("COS");
        private static Function exp = new Exp("EXP");
        private static Function floor = new Floor("FLOOR");
        private static Function log = new Log("LOG");
        private static Function rint = new Rint("RINT");
        /// <summary>
        /// Compared case-sensitively by Find.
        /// </summary>
        private string name;

        protected Function(string n)
        {
            this.name = n;
            // Registration happens in the base constructor, so constructing any subclass instance
            // adds it to the shared list.
            functionNodes.Add(this);
        }

        public virtual double EvalDouble(object[] args)
        {
            // Default numeric view: evaluates the function and converts the boxed result with the
            // invariant culture. A string result "2.5" becomes 2.5, while a non-numeric string
            // throws FormatException.
            return Convert.ToDouble(this.Eval(args), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Receives arguments already evaluated by the caller, where a null element stands for a
        /// null value; many subclasses substitute 0, 0.0 or "" for it.
        /// </summary>
        public abstract object Eval(object[] args);
        public static Function Find(string fun)
        {
            // Searches from the newest registration backward, so if two functions shared a name
            // the one constructed later would be found.
            for (int i = functionNodes.Count; i-- > 0; )
            {
                if (functionNodes[i].name.Equals(fun))
                {
                    return functionNodes[i];
                }
            }
            return null;
        }

        public string GetName()
        {
            return this.name;
        }

        /// <summary>
        /// Result type read by FunctionNode.NodeType; subclasses that do not override it report
        /// string.
        /// </summary>
        public virtual Type GetNodeType()
        {
            return typeof(string);
        }

        private class Abs : Function.UnaryDoubleFunction
        {
            public Abs(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                return Math.Abs(v);
            }
        }

        private class Acos : Function.UnaryDoubleFunction
        {
            public Acos(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Inputs outside -1 to 1 give NaN, and the result is in radians, for example
                // ACOS(1) gives 0.
                return Math.Acos(v);
            }
        }

        private class Asin : Function.UnaryDoubleFunction
        {
            public Asin(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Like ACOS, inputs outside -1 to 1 give NaN and the result is in radians.
                return Math.Asin(v);
            }
        }

        private class Atan : Function.UnaryDoubleFunction
        {
            public Atan(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Result in radians, between -pi/2 and pi/2.
                return Math.Atan(v);
            }
        }

        private class Atan2 : Function.DoubleFunction
        {
            public Atan2(string n) : base(n)
            {
            }

            public override double EvalDouble(object[] args)
            {
                if ((args == null) || (args.Length != 2))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects two and only two arguments.");
                }
                // Nulls count as 0, and the first argument is y and the second x for Math.Atan2,
                // so ATAN2(1, 1) gives about 0.785 (pi/4).
                double d = Convert.ToDouble((args[0] == null) ? ((object) 0) : args[0], CultureInfo.InvariantCulture);
                double d2 = Convert.ToDouble((args[1] == null) ? ((object) 0) : args[1], CultureInfo.InvariantCulture);
                return Math.Atan2(d, d2);
            }
        }

        private class Ceil : Function.UnaryDoubleFunction
        {
            public Ceil(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Rounds toward positive infinity: CEILING(2.1) gives 3 and CEILING(-2.1) gives
                // -2.
                return Math.Ceiling(v);
            }
        }

        private class Concat : Function
        {
            public Concat(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                // With no arguments the result is the empty string, not null.
                if ((args == null) || (args.Length == 0))
                {
                    return "";
                }
                object result = args[0];
                if (result == null)
                {
                    result = "";
                }
                result = result.ToString();
                for (int i = 1; i < args.Length; i++)
                {
                    // Nulls contribute nothing and other values use their ToString text, so
                    // CONCATENATE("a", null, 3) gives "a3".
                    string str = (args[i] == null) ? "" : args[i].ToString();
                    result = ((string) result) + str;
                }
                return result;
            }
        }

        private class Cos : Function.UnaryDoubleFunction
        {
            public Cos(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // The argument is in radians.
                return Math.Cos(v);
            }
        }

        private class Day : Function
        {
            public Day(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                // Only a DateTime argument is read, through the current culture's calendar, so the
                // result depends on that calendar. Any other value, including a date written as a
                // string, gives the int 0.
                if (args[0] is DateTime)
                {
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetDayOfMonth((DateTime) args[0]);
                }
                return 0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class DayOfWeek : Function
        {
            public DayOfWeek(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] is DateTime)
                {
                    // Returns the calendar's System.DayOfWeek enum value boxed, not a number, and
                    // a non-DateTime argument gives 0.
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetDayOfWeek((DateTime) args[0]);
                }
                return 0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        /// <summary>
        /// Base for numeric functions: Eval forwards to EvalDouble and boxes the double. A subclass
        /// has to override EvalDouble, because the inherited Function.EvalDouble calls Eval, and
        /// the two would otherwise call each other endlessly.
        /// </summary>
        private class DoubleFunction : Function
        {
            public DoubleFunction(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                return this.EvalDouble(args);
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class Exp : Function.UnaryDoubleFunction
        {
            public Exp(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // EXP(0) gives 1, and inputs above about 709.78 overflow to positive infinity.
                return Math.Exp(v);
            }
        }

        private class Floor : Function.UnaryDoubleFunction
        {
            public Floor(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Rounds toward negative infinity, so FLOOR(-2.1) gives -3.
                return Math.Floor(v);
            }
        }

        private class FindString : Function
        {
            public FindString(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                // With two arguments the search starts at the beginning; a third argument gives
                // the start index.
                if ((args == null) || ((args.Length != 2) && (args.Length != 3)))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects two or three arguments.");
                }
                if (args.Length == 2)
                {
                    if ((args[0] != null) && (args[1] != null))
                    {
                        // Returns a zero-based position as a double, or -1 when the text is not
                        // found. String.IndexOf(string) compares with the current culture. For
                        // example, FIND("hello", "l") gives 2.
                        return (double) args[0].ToString().IndexOf(args[1].ToString());
                    }
                    return -1.0;
                }
                if (((args[0] != null) && (args[1] != null)) && (args[2] != null))
                {
                    // The start index is truncated to int, so FIND("hello", "l", 3.9) starts at 3
                    // and gives 3. A start past the string's length throws
                    // ArgumentOutOfRangeException.
                    return (double) args[0].ToString().IndexOf(args[1].ToString(), (int) Convert.ToDouble(args[2], CultureInfo.InvariantCulture));
                }
                // A null among the three arguments gives -1.
                return -1.0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class Date : Function
        {
            public Date(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                // The check passes when args is null, when it holds a single empty-string
                // argument, or when it holds three to seven arguments. Any other count throws,
                // including an empty array.
                if (((args != null) && ((args.Length != 1) || !args[0].ToString().Equals(""))) && ((args.Length < 3) || (args.Length > 7)))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects no argument or three to seven arguments.");
                }
                DateTime time;
                // After the check, this branch means three to seven arguments; the other accepted
                // cases return the current local time.
                if ((args != null) && (args.Length > 1))
                {
                    // Each part is parsed as an int from its string form. A double 4.0 whose text
                    // is "4" parses, but 4.5 throws FormatException. A null part becomes 0, which
                    // the DateTime constructor rejects for year, month or day with
                    // ArgumentOutOfRangeException.
                    int year = int.Parse((args[0] == null) ? "0" : args[0].ToString());
                    int month = int.Parse((args[1] == null) ? "0" : args[1].ToString());
                    int day = int.Parse((args[2] == null) ? "0" : args[2].ToString());
                    int length = args.Length;
                    // Time parts that are not given default to 0, so three arguments give midnight
                    // of that day.
                    int hour = (length > 3) ? int.Parse((args[3] == null) ? "0" : args[3].ToString()) : 0;
                    int minute = (length > 4) ? int.Parse((args[4] == null) ? "0" : args[4].ToString()) : 0;
                    int second = (length > 5) ? int.Parse((args[5] == null) ? "0" : args[5].ToString()) : 0;
                    int millisecond = (length > 6) ? int.Parse((args[6] == null) ? "0" : args[6].ToString()) : 0;
                    // Out-of-range parts, such as month 13 or hour 24, make the DateTime
                    // constructor throw ArgumentOutOfRangeException.
                    time = new DateTime(year, month, day, hour, minute, second, millisecond);
                }
                else
                {
                    time = DateTime.Now;
                }
                return time;
            }
        }

        private class Hour : Function
        {
            public Hour(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] is DateTime)
                {
                    // For a DateTime the result is 0 to 23 from the current culture's calendar,
                    // and any other value gives 0.
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetHour((DateTime) args[0]);
                }
                return 0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class Len : Function
        {
            public Len(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                // Null gives the double 0.0, while any other value gives its string length as an
                // int. For example, LEN(12.5) gives 4 from the text "12.5" under a culture that
                // uses a period as the decimal separator.
                if (args[0] == null)
                {
                    return 0.0;
                }
                return args[0].ToString().Length;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class Log : Function.UnaryDoubleFunction
        {
            public Log(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Natural logarithm: LOG(1) gives 0, LOG(0) gives negative infinity and negative
                // inputs give NaN.
                return Math.Log(v);
            }
        }

        private class Lower : Function
        {
            public Lower(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] == null)
                {
                    return "";
                }
                // Lowercases with the current culture's casing rules.
                return args[0].ToString().ToLower(CultureInfo.CurrentCulture);
            }

            public override Type GetNodeType()
            {
                return typeof(string);
            }
        }

        private class Max : Function
        {
            public Max(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                // With no arguments the result is null, not 0.
                if ((args == null) || (args.Length == 0))
                {
                    return null;
                }
                // Nulls are treated as 0.0, so MAX(3.0, null, 7.0) gives 7.0 and MAX(-1.0, null)
                // gives 0.0.
                object largest = args[0];
                if (largest == null)
                {
                    largest = 0.0;
                }
                for (int i = 1; i < args.Length; i++)
                {
                    object arg = args[i];
                    if (arg == null)
                    {
                        arg = 0.0;
                    }
                    // The comparison uses the running largest value's IComparable, so the
                    // arguments must be comparable with each other. Double.CompareTo(object)
                    // throws ArgumentException when handed an int or a string. Only a strictly
                    // larger value replaces the current one, so among equal values the first is
                    // kept.
                    if (((IComparable) largest).CompareTo(arg) < 0)
                    {
                        largest = arg;
                    }
                }
                return largest;
            }
        }

        private class Mid : Function
        {
            public Mid(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 3))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects three arguments.");
                }
                // The text is the first argument's ToString. Start and count are converted to
                // doubles with the invariant culture, and a null start or count becomes 0.
                string str = args[0].ToString();
                if (str == null)
                {
                    str = "";
                }
                double start = Convert.ToDouble((args[1] == null) ? ((object) 0.0) : args[1], CultureInfo.InvariantCulture);
                double count = Convert.ToDouble((args[2] == null) ? ((object) 0.0) : args[2], CultureInfo.InvariantCulture);
                // A negative start or count, or a start at or past the end of the text, returns
                // the int -1 instead of a string.
                if ((start < 0.0) || (count < 0.0))
                {
                    return -1;
                }
                if (start >= str.Length)
                {
                    return -1;
                }
                // Count is clamped to the characters that remain, so MID("hello", 1, 10) uses
                // min(10, 4) = 4 and returns "ello". Both values are truncated only after
                // clamping, so MID("hello", 1.7, 2) returns "el".
                count = Math.Min(count, str.Length - start);
                return str.Substring((int) start, (int) count);
            }

            public override Type GetNodeType()
            {
                return typeof(string);
            }
        }

        private class Min : Function
        {
            public Min(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length == 0))
                {
                    return null;
                }
                object smallest = args[0];
                if (smallest == null)
                {
                    smallest = 0.0;
                }
                for (int i = 1; i < args.Length; i++)
                {
                    object arg = args[i];
                    if (arg == null)
                    {
                        arg = 0.0;
                    }
                    // Mirrors MAX: nulls become 0.0, only a strictly smaller value replaces the
                    // current one, and the arguments must be comparable with each other. For
                    // example, MIN(3.0, null) gives 0.0.
                    if (((IComparable) smallest).CompareTo(arg) > 0)
                    {
                        smallest = arg;
                    }
                }
                return smallest;
            }
        }

        private class Minute : Function
        {
            public Minute(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] is DateTime)
                {
                    // For a DateTime the result is 0 to 59, and any other value gives 0.
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetMinute((DateTime) args[0]);
                }
                return 0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class Month : Function
        {
            public Month(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] is DateTime)
                {
                    // Returns the month number in the current culture's calendar, which need not
                    // be the Gregorian one.
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetMonth((DateTime) args[0]);
                }
                return 0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class MilliSecond : Function
        {
            public MilliSecond(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] is DateTime)
                {
                    // Calendar.GetMilliseconds returns a double from 0 to 999, while a
                    // non-DateTime argument gives the int 0.
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetMilliseconds((DateTime) args[0]);
                }
                return 0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class Random : Function.DoubleFunction
        {
            public Random(string n) : base(n)
            {
            }

            public override double EvalDouble(object[] args)
            {
                // Ignores its arguments and returns, as a double, a non-negative integer below
                // int.MaxValue from a newly created System.Random. FunctionNode.IsConstant never
                // treats this function as constant.
                return new System.Random().Next();
            }
        }

        private class Rint : Function.UnaryDoubleFunction
        {
            public Rint(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Math.Round rounds midpoints to the even neighbour, so RINT(2.5) gives 2 and
                // RINT(3.5) gives 4.
                return Math.Round(v);
            }
        }

        private class Round : Function.UnaryDoubleFunction
        {
            public Round(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Behaves exactly like RINT, so ROUND(-1.5) gives -2.
                return Math.Round(v);
            }
        }

        private class Second : Function
        {
            public Second(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] is DateTime)
                {
                    // For a DateTime the result is 0 to 59, and any other value gives 0.
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetSecond((DateTime) args[0]);
                }
                return 0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }

        private class Sin : Function.UnaryDoubleFunction
        {
            public Sin(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // The argument is in radians.
                return Math.Sin(v);
            }
        }

        private class Sqrt : Function.DoubleFunction
        {
            public Sqrt(string n) : base(n)
            {
            }

            /// <summary>
            /// Takes one argument and returns its square root. For example, 25 gives 5.
            /// </summary>
            public override double EvalDouble(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                // Null counts as 0 and a negative input gives NaN. A string argument is parsed
                // with the invariant culture, so "6.25" gives 2.5.
                double d = Convert.ToDouble((args[0] == null) ? ((object) 0) : args[0], CultureInfo.InvariantCulture);
                return Math.Sqrt(d);
            }
        }

        private class Tan : Function.UnaryDoubleFunction
        {
            public Tan(string n) : base(n)
            {
            }

            public override double Eval(double v)
            {
                // The argument is in radians; TAN(0) gives 0.
                return Math.Tan(v);
            }
        }

        private class Trim : Function
        {
            public Trim(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] == null)
                {
                    return "";
                }
                // Removes leading and trailing white space only, so "  a b " gives "a b".
                return args[0].ToString().Trim();
            }

            public override Type GetNodeType()
            {
                return typeof(string);
            }
        }

        private class TypeFunction : Function
        {
            public TypeFunction(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                // Unlike most functions here, a null argument is rejected, since a null value has
                // no runtime type.
                if (((args == null) || (args.Length != 1)) || (args[0] == null))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one argument.");
                }
                // A double argument gives "System.Double". GetNodeType is inherited, so this
                // result is reported as a string type.
                return args[0].GetType().FullName;
            }
        }

        /// <summary>
        /// Shared path for one-argument numeric functions: EvalDouble checks the count, converts
        /// the argument with the invariant culture (null as 0) and passes it to Eval(double). Each
        /// subclass overrides Eval(double); this base version returns the value unchanged.
        /// </summary>
        private class UnaryDoubleFunction : Function.DoubleFunction
        {
            public UnaryDoubleFunction(string n) : base(n)
            {
            }

            public override double EvalDouble(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                // A non-numeric string throws FormatException here, and a DateTime throws
                // InvalidCastException.
                double v = Convert.ToDouble((args[0] == null) ? ((object) 0) : args[0], CultureInfo.InvariantCulture);
                return this.Eval(v);
            }

            public virtual double Eval(double v)
            {
                return v;
            }
        }

        private class Upper : Function
        {
            public Upper(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] == null)
                {
                    return "";
                }
                // Uppercases with the current culture's casing rules, so the result for some
                // letters depends on that culture.
                return args[0].ToString().ToUpper(CultureInfo.CurrentCulture);
            }

            public override Type GetNodeType()
            {
                return typeof(string);
            }
        }

        private class Year : Function
        {
            public Year(string n) : base(n)
            {
            }

            public override object Eval(object[] args)
            {
                if ((args == null) || (args.Length != 1))
                {
                    throw new FormatException("Error: function " + this.GetName() + " expects one and only one argument.");
                }
                if (args[0] is DateTime)
                {
                    // Returns the year in the current culture's calendar, and a non-DateTime
                    // argument gives 0.
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetYear((DateTime) args[0]);
                }
                return 0;
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }
        }
    }
}
