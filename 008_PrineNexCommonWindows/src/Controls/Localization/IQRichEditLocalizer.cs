/*
 * Looks up rich text editor strings in the application's resource manager under the
 * XtraRichEditStringId member name. Any id without a matching resource keeps the editor's built-in
 * text. The manager is stored once and exposed read-only.
 */
using System;
using DevExpress.XtraRichEdit.Localization;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Localization {
    [Obsolete("Use satellite assemblies instead")]
    class IQRichEditLocalizer : XtraRichEditLocalizer {
        private IQResourceManager _resourceManager;

        public IQRichEditLocalizer(IQResourceManager resourceManager) {
            this._resourceManager = resourceManager;
        }

        public IQResourceManager ResourceManager {
            get { return _resourceManager; }
        }

        public override string GetLocalizedString(XtraRichEditStringId id) {
            if (ResourceManager.Contains(id.ToString())) {
                return ResourceManager.GetString(id.ToString());
            }
            return base.GetLocalizedString(id);
        }
    }
}
