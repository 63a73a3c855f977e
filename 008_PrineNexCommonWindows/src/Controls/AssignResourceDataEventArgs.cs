/*
 * Carries the resource manager and a non-empty resource key prefix from the code that raises the
 * event to its handlers. Both values are fixed at construction and exposed read-only.
 */
using System;
using PrineNex.Common.Exceptions;
using DevExpress.XtraEditors.Controls;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Domain;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Controls
{
    public class AssignResourceDataEventArgs : EventArgs
    {
        IQResourceManager _resourceManager;
        String _resourcePraefix;

        public IQResourceManager ResourceManager
        {
            get { return _resourceManager; }
        }

        public String ResourcePraefix
        {
            get { return _resourcePraefix; }
        }

        /// <summary>
        /// The constructor is internal, so only this assembly can create these arguments. A null
        /// manager throws ArgumentNullException and a null or empty prefix throws
        /// StringArgumentNullOrEmptyException; the manager is checked first.
        /// </summary>
        internal AssignResourceDataEventArgs(IQResourceManager resourceManager, String resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }
            else if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new StringArgumentNullOrEmptyException("resourcePraefix");
            }
            _resourceManager = resourceManager;
            _resourcePraefix = resourcePraefix;
        }
    }
}
