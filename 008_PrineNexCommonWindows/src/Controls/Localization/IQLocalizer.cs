/*
 * Supplies DevExpress grid strings from the application's resource manager, using the StringId
 * member name as the key. Any id the manager lacks falls back to the grid's built-in text. The
 * manager is kept for the localizer's lifetime and exposed read-only.
 */
using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Localization;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Localization {
    [Obsolete("Use satellite assemblies instead")]
    class IQLocalizer : Localizer {
        private IQResourceManager _resourceManager;

        public IQLocalizer(IQResourceManager resourceManager) {
            this._resourceManager = resourceManager;
        }

        public IQResourceManager ResourceManager {
            get { return _resourceManager; }
        }

        public override string GetLocalizedString(StringId id) {
            if(ResourceManager.Contains(id.ToString()))
                return ResourceManager.GetString(id.ToString());
            return base.GetLocalizedString(id);
        }
    }
}
