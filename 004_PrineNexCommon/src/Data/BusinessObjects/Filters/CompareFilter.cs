/*
 * Describes a comparison between two properties and renders it as a condition fragment that starts
 * with AND.
 */
using System;
using System.Linq;
using System.Text;

namespace PrineNex.Common.Data.BusinessObjects.Filters
{
    public class CompareFilter : BusinessObjects.Filters.Filter
    {
        #region Properties

        private string _comparePropertyName;
        public string ComparePropertyName
        {
            get
            {
                return _comparePropertyName;
            }
            // Null is refused, but a new filter starts with both names null, so ToString can run
            // before they are set and then appends nothing for them.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ComparePropertyName::value");
                }
                _comparePropertyName = value;
            }
        }


        private string _compareToPropertyName;
        public string CompareToPropertyName
        {
            get
            {
                return _compareToPropertyName;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("CompareToPropertyName::value");
                }
                _compareToPropertyName = value;
            }
        }


        private CompareOperator _operator;
        public CompareOperator Operator
        {
            get
            {
                return _operator;
            }
            set
            {
                // Only named members of CompareOperator are accepted; an integer cast to the enum
                // that matches no member throws.
                if (!Enum.IsDefined(typeof(CompareOperator), ((int)value)))
                {
                    throw new ArgumentOutOfRangeException("Operator::value");
                }
                _operator = value;
            }
        }

        #endregion Properties


        public CompareFilter()
            : base()
        {
        }


        /// <summary>
        /// Example: ComparePropertyName Start, Operator GreaterEqual and CompareToPropertyName End
        /// give "AND Start &gt;= End". Both names are appended as given, without quoting.
        /// </summary>
        public override string ToString()
        {
            string opString = string.Empty;
            switch (this.Operator)
            {
                case CompareOperator.Equal:
                    opString = " = ";
                    break;
                case CompareOperator.Greater:
                    opString = " > ";
                    break;
                case CompareOperator.GreaterEqual:
                    opString = " >= ";
                    break;
                case CompareOperator.Lesser:
                    opString = " < ";
                    break;
                case CompareOperator.LesserEqual:
                    opString = " <= ";
                    break;
                case CompareOperator.NotEqual:
                    opString = " <> ";
                    break;
                // Reached for any operator value that has no case above.
                default:
                    throw new NotImplementedException("Operator not implemented");
            }
            StringBuilder builder = new StringBuilder("AND ");
            builder.Append(this.ComparePropertyName);
            builder.Append(opString);
            builder.Append(this.CompareToPropertyName);
            return builder.ToString();
        }
    }
}
