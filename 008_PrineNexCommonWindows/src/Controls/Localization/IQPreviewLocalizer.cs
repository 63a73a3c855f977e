/*
 * Serves print preview strings from the application's resource manager, keyed by PreviewStringId
 * member name. For any id the manager does not contain, it returns the library's default text. The
 * manager passed to the constructor is kept and exposed through a read-only property.
 */
using System;
using DevExpress.XtraPrinting.Localization;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Controls.Localization {
    [Obsolete("Use satellite assemblies instead")]
    class IQPreviewLocalizer : PreviewLocalizer {
        private IQResourceManager _resourceManager;

        public IQPreviewLocalizer(IQResourceManager resourceManager) {
            this._resourceManager = resourceManager;
        }

        public IQResourceManager ResourceManager {
            get { return _resourceManager; }
        }

        public override string GetLocalizedString(PreviewStringId id) {
            if(ResourceManager.Contains(id.ToString())) {
                return ResourceManager.GetString(id.ToString());
            }
            return base.GetLocalizedString(id);
        }
    }
}
