/*
 * Supplies DevExpress bar strings from the application's resource manager, using each BarString
 * member's name as the resource key. If the manager has no entry for that name, the library's
 * built-in text is returned, so an untranslated key still shows the stock wording.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars.Localization;
using DevExpress.XtraGrid.Localization;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Localization {
    [Obsolete("Use satellite assemblies instead")]
    class IQBarLocalizer : BarLocalizer {
        private IQResourceManager _resourceManager;

        public IQBarLocalizer(IQResourceManager resourceManager) {
            this._resourceManager = resourceManager;
        }

        public IQResourceManager ResourceManager {
            get { return _resourceManager; }
        }

        public override string GetLocalizedString(BarString id) {
            if(ResourceManager.Contains(id.ToString())) {
                return ResourceManager.GetString(id.ToString());
            }
            return base.GetLocalizedString(id);
        }
    }
}
