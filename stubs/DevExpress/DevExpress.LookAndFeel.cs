// Stand-in for the DevExpress look-and-feel library (namespace DevExpress.LookAndFeel), which no
// served package provides. Only the members this product calls: the skin a control or the whole
// application is drawn with, kept as a name.
using System;
using DevExpress.Skins;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    /// <summary>The skin settings of a control; UseDefaultLookAndFeel makes it follow the application default.</summary>
    public class UserLookAndFeel : ISkinProvider
    {
        private static readonly UserLookAndFeel _default = new UserLookAndFeel(null);
        private string _skinName = "DevExpress Style";
        private LookAndFeelStyle _style = LookAndFeelStyle.Skin;

        public UserLookAndFeel(object owner) { Owner = owner; }

        public static UserLookAndFeel Default { get { return _default; } }
        public object Owner { get; private set; }
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        public string SkinName { get { return UseDefaultLookAndFeel && this != _default ? _default.SkinName : _skinName; } set { _skinName = value; OnStyleChanged(); } }
        public LookAndFeelStyle Style { get { return _style; } set { _style = value; OnStyleChanged(); } }
        public string ActiveSkinName { get { return SkinName; } }
        public event EventHandler StyleChanged;

        /// <summary>Switches to the named skin; this look and feel stops following the default, unless it is the default.</summary>
        public void SetSkinStyle(string skinName)
        {
            if (this != _default)
                UseDefaultLookAndFeel = false;
            _style = LookAndFeelStyle.Skin;
            SkinName = skinName;
        }

        public void SetDefaultStyle() { UseDefaultLookAndFeel = true; OnStyleChanged(); }

        protected virtual void OnStyleChanged()
        {
            if (StyleChanged != null)
                StyleChanged(this, EventArgs.Empty);
        }
    }
}
