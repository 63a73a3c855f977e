using System;
using System.Windows.Forms;


namespace PrineNex.Common.Windows.Controls.Calendar
{
    public partial class IQCalendarConditionalFormattingControl
    {

        #region Enums

        public enum ConditionType
        {
            CALENDARCONDITION
        }

        #endregion Enums
        #region Properties

        public System.Attribute DesignerSerializationVisibilityAttribute { get; set; }

        /// <summary>
        /// Access to the condition object
        /// </summary>
        public CalendarStyleFormatCondition Condition
        {
            get
            {
                return _Controller.Condition;
            }
            set
            {
                _Controller.Condition = value;
            }
        }


        /// <summary>
        /// Gets the namespace of this control type, cached on first access.
        /// </summary>
        internal string DefaultResourcePraefix
        {
            get
            {
                if (_defaultResourcePräfix == null)
                {
                    _defaultResourcePräfix = this.GetType().Namespace;
                }
                return _defaultResourcePräfix;
            }
        }

        #endregion Properties
    }

}
