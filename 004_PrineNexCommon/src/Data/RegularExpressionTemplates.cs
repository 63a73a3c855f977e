#region Using directives

using System;

#endregion

namespace PrineNex.Common.Data
{
    #region RegularExpressionTemplates

    /// <summary>
    /// Provides useful regular expression templates.
    /// </summary>
    public static class RegularExpressionTemplates
    {
        #region Class Members

        /// <summary>
        /// This implementation is taken blindly from: http://www.regular-expressions.info/email.html
        /// More useful information for validating emails: http://stackoverflow.com/questions/201323/what-is-the-best-regular-expression-for-validating-email-addresses/201378#201378
        /// </summary>
        public static String EMAIL_ADDRESS = "[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?";

        #endregion
    }

    #endregion
}
