/*
 * Immutable event data that bundles a resource manager, a resource writer and a key prefix for
 * resource updates. The internal constructor applies the same checks as the controls'
 * UpdateResourceData methods. As a result, handlers always receive non-null objects and a
 * non-empty prefix.
 */
using System;
using System.Resources;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls
{
    public class UpdateResourceDataEventArgs : EventArgs
    {
        private IQResourceManager _resourceManager = null;
        private IResourceWriter _resourceWriter = null;
        private string _resourcePraefix = null;

        public IQResourceManager ResourceManager
        {
            get { return _resourceManager; }
        }

        public IResourceWriter ResourceWriter
        {
            get { return _resourceWriter; }
        }

        public string ResourcePraefix
        {
            get { return _resourcePraefix; }
        }

        /// <summary>
        /// Validation runs before any field is assigned, so a failed check leaves no partly filled
        /// instance; an empty prefix is rejected just like null.
        /// </summary>
        internal UpdateResourceDataEventArgs(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            _resourceManager = resourceManager;
            _resourceWriter = writer;
            _resourcePraefix = resourcePraefix;
        }
    }
}
