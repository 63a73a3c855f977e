/*
 * Resolves ribbon menu bar strings the same way as the bar localizer. The BarString member name is
 * looked up in the resource manager, and the library default is used when no such key exists.
 */
using System;
using DevExpress.XtraBars.Localization;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Localization {
    [Obsolete("Use satellite assemblies instead")]
    class IQRibbonMenuLocalizer : BarLocalizer {
        private IQResourceManager _resourceManager;

        public IQRibbonMenuLocalizer(IQResourceManager resourceManager) {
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
