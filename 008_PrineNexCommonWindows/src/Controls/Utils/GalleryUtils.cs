/*
 * Static helpers for DevExpress ribbon galleries. They build a color gallery and a font gallery,
 * keep track of which color item is checked, and add a "more colors" group for colors not yet
 * listed. They also pick random colors and fill galleries from arbitrary objects through
 * reflection. Each color item stores its Color in Tag, and the selection methods later match on
 * that Tag by ARGB value. The web and theme color lists and the font preview cache are static,
 * created on first use and shared by every caller, with no locking.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Utils {
    public class GalleryUtils {
        /// <summary>
        /// Null until WebColors is first read; after that it holds the same list for the life of
        /// the process.
        /// </summary>
        private static List<Color> _webColors;
        private static List<Color> _themeColors;
        /// <summary>
        /// Maps a font name to its preview image. Entries are only ever added, never removed or
        /// replaced.
        /// </summary>
        private static Dictionary<string, Image> _fontImageCache;

        /// <summary>
        /// On first read, copies each entry of the DevExpress web color array into a new
        /// List&lt;Color&gt;. Every later read returns that same list instance, so a caller that
        /// changes it changes it for everyone.
        /// </summary>
        public static List<Color> WebColors {
            get {
                if(_webColors == null) {
                    _webColors = new List<Color>();
                    object[] colors = DevExpress.XtraEditors.Popup.ColorListBoxViewInfo.WebColors;
                    foreach(Color c in colors) {
                        _webColors.Add(c);
                    }
                }
                return _webColors;
            }
        }

        /// <summary>
        /// Builds a fixed list of eight colors on first read and returns the same instance
        /// afterwards.
        /// </summary>
        public static List<Color> ThemeColors {
            get {
                if(_themeColors == null) {
                    _themeColors = new List<Color>();
                    _themeColors.Add(Color.FromArgb(127, 127, 127));
                    _themeColors.Add(Color.FromArgb(196, 189, 151));
                    _themeColors.Add(Color.FromArgb(141, 179, 226));
                    _themeColors.Add(Color.FromArgb(217, 150, 148));
                    _themeColors.Add(Color.FromArgb(195, 214, 155));
                    _themeColors.Add(Color.FromArgb(178, 162, 199));
                    _themeColors.Add(Color.FromArgb(146, 205, 220));
                    _themeColors.Add(Color.FromArgb(250, 192, 143));
                }
                return _themeColors;
            }
        }

        private static Dictionary<string, Image> FontImageCache {
            get {
                if(_fontImageCache == null) {
                    _fontImageCache = new Dictionary<string, Image>();
                }
                return _fontImageCache;
            }
        }

        /// <summary>
        /// Returns the Tag of the first item, in GetAllItems order, that is both checked and tagged
        /// with a Color. A checked item with a non-Color tag is skipped. An empty gallery, or one
        /// with no such item, yields defaultColor.
        /// </summary>
        public static Color GetSelectedGalleryColor(InDropDownGallery inDropDownGallery, Color defaultColor) {
            List<GalleryItem> items = inDropDownGallery.GetAllItems();
            if(items.Count > 0) {
                foreach(GalleryItem customItem in items) {
                    if(!(customItem.Tag is Color) || !customItem.Checked)
                        continue;
                    return (Color) customItem.Tag;
                }
            }
            return defaultColor;
        }

        /// <summary>
        /// Works like a radio group: the clicked item is checked and scrolled into view through its
        /// own gallery, and every other item is unchecked. If clickedItem is not in this gallery,
        /// all items end up unchecked. A null gallery does nothing.
        /// </summary>
        public static void SetGalleryItemChecked(GalleryItem clickedItem, InDropDownGallery gallery) {
            if(gallery == null)
                return;
            foreach(GalleryItem itm in gallery.GetAllItems()) {
                if(itm == clickedItem) {
                    itm.Checked = true;
                    clickedItem.Gallery.MakeVisible(itm);
                }
                else
                    itm.Checked = false;
            }
        }

        /// <summary>
        /// Adds an unchecked item for the color to the "more colors" group, creating the group if
        /// needed. It returns early when any Color-tagged item already has the same ARGB value. For
        /// example, Color.Red and Color.FromArgb(255, 0, 0) count as duplicates even though the two
        /// Color values are not equal.
        /// </summary>
        public static void AddCustomGalleryColor(InDropDownGallery gallery, Color color) {
            GalleryItem gi;
            // don't add the color if it already exists in the gallery
            foreach(GalleryItem itm in gallery.GetAllItems()) {
                if(!(itm.Tag is Color))
                    continue;
                if(((Color) itm.Tag).ToArgb() == color.ToArgb())
                    return;
            }
            gi = new GalleryItem();
            // Caption and hint use Color.Name. For an unnamed color such as FromArgb(128, 64, 32),
            // that is the hex text "ff804020".
            gi.Caption = color.Name;
            gi.Tag = color;
            gi.Hint = color.Name;
            const string groupKey = "MORE_COLORS_GROUP";
            GalleryItemGroup customGroup = null;
            // The "as string" cast skips groups whose tag is null or not a string. When several
            // groups carry the key, the last one wins.
            foreach(GalleryItemGroup g in gallery.Groups) {
                if(g.Tag as string != groupKey)
                    continue;
                customGroup = g;
            }
            // The group is created on first use, with its caption taken from the string resources
            // under the same key as its tag.
            if(customGroup == null) {
                customGroup = new GalleryItemGroup();
                customGroup.Caption = IQResourceManager.StringResources.GetString(groupKey);
                customGroup.Tag = groupKey;
                gallery.Groups.Add(customGroup);
            }
            customGroup.Items.Add(gi);
        }

        /// <summary>
        /// Unchecks every item and checks only the first item whose Tag has the same ARGB value,
        /// scrolling it into view. The loop keeps going after a match so that later items are still
        /// unchecked.
        /// </summary>
        public static void SetSelectedGalleryColor(InDropDownGallery gallery, Color color) {
            bool colorFound = false;
            foreach(GalleryItem itm in gallery.GetAllItems()) {
                if(itm.Checked)
                    itm.Checked = false;
                if(colorFound || !(itm.Tag is Color))
                    continue;
                if(((Color) itm.Tag).ToArgb() != color.ToArgb())
                    continue;
                itm.Checked = true;
                colorFound = true;
                gallery.MakeVisible(itm);
            }
            // A match was found, so no new item is needed. Otherwise a new item is added to the
            // "more colors" group, as in AddCustomGalleryColor.
            if(colorFound)
                return;

            GalleryItem gi = new GalleryItem();
            gi.Caption = color.Name;
            gi.Tag = color;
            gi.Hint = color.Name;
            const string groupKey = "MORE_COLORS_GROUP";
            GalleryItemGroup customGroup = null;
            foreach(GalleryItemGroup g in gallery.Groups) {
                if(g.Tag as string != groupKey)
                    continue;
                customGroup = g;
            }
            if(customGroup == null) {
                customGroup = new GalleryItemGroup();
                customGroup.Caption = IQResourceManager.StringResources.GetString(groupKey);
                customGroup.Tag = groupKey;
                gallery.Groups.Add(customGroup);
            }
            // Unlike AddCustomGalleryColor, the new item starts checked and is scrolled into view,
            // so it becomes the selected color at once.
            gi.Checked = true;
            customGroup.Items.Add(gi);
            gallery.MakeVisible(gi);
        }

        public static Color GetRandomWebColor() {
            return GetRandomWebColor(false);
        }

        public static Color GetRandomWebColor(bool skipWhite) {
            // Works on a copy, so removing the light colors never shrinks the shared WebColors
            // list.
            List<Color> colors = new List<Color>(WebColors);
            if(skipWhite) {
                // remove white/nearwhite colors
                colors.Remove(Color.Transparent);
                colors.Remove(Color.Wheat);
                colors.Remove(Color.White);
                colors.Remove(Color.WhiteSmoke);
            }
            Random r = new Random();
            // Next(count) returns an index from 0 to count - 1. With an empty list it returns 0,
            // and the indexer then throws.
            int i = r.Next(colors.Count);
            return colors[i];
        }

        /// <summary>
        /// Chooses uniformly among the eight theme colors, so the index ranges from 0 to 7.
        /// </summary>
        public static Color GetRandomThemeColor() {
            List<Color> colors = new List<Color>(ThemeColors);
            Random r = new Random();
            int i = r.Next(colors.Count);
            return colors[i];
        }

        /// <summary>
        /// Replaces every group of the drop-down, including any "more colors" group, with a single
        /// web colors group that has one item per WebColors entry. BeginUpdate and EndUpdate wrap
        /// the change so the gallery refreshes once.
        /// </summary>
        public static void InitColorGallery(GalleryDropDown gallery) {
            gallery.BeginUpdate();
            gallery.Gallery.FilterCaption = IQResourceManager.StringResources.GetString("All_colors");
            GalleryItemGroup itemGroup = new GalleryItemGroup();
            itemGroup.Caption = IQResourceManager.StringResources.GetString("Web Colors");
            foreach(Color color in WebColors) {
                GalleryItem item = new GalleryItem();
                // Transparent gets the caption "Standard", while its hint still shows the real
                // name "Transparent".
                item.Caption = color.Name == "Transparent" ? item.Caption = "Standard" : color.Name;
                item.Tag = color;
                item.Hint = color.Name;
                itemGroup.Items.Add(item);
            }
            gallery.Gallery.Groups.Clear();
            gallery.Gallery.Groups.AddRange(new[] { itemGroup });
            gallery.EndUpdate();
        }

        /// <summary>
        /// Fills the drop-down with one item for each installed font family that has a regular
        /// style. Each item gets a cached "Aa" preview image and a 9-point Font in Tag. EndUpdate
        /// runs in finally, so the gallery leaves update mode even when building fails.
        /// </summary>
        public static void InitFontGallery(GalleryDropDown gallery) {
            gallery.BeginUpdate();
            try {
                GalleryItemGroup itemGroup = new GalleryItemGroup();
                itemGroup.Caption = IQResourceManager.StringResources.GetString("Fonts");
                FontFamily[] fonts = FontFamily.Families;
                for(int x = 0; x < fonts.Length; x++) {
                    // Families without a regular style are skipped, because the preview and Tag
                    // fonts are both created in the regular style.
                    if(FontFamily.Families[x].IsStyleAvailable(FontStyle.Regular)) {
                        string fontName = fonts[x].Name;
                        GalleryItem item = new GalleryItem();
                        item.Caption = fontName;
                        item.Image = GetFontImage(32, 28, fontName, 12);
                        item.HoverImage = item.Image;
                        item.Description = fontName;
                        item.Hint = fontName;
                        try {
                            item.Tag = new Font(fontName, 9.0f);
                            // A symbol font would not show readable text, so its Tag is swapped
                            // for a 9-point font in the default appearance family, and the
                            // description marks the item.
                            if(ControlUtils.IsSymbolFont((Font) item.Tag)) {
                                item.Tag = new Font(AppearanceObject.DefaultFont.FontFamily, 9.0f);
                                item.Description += " (Symbol Font)";
                            }
                        }
                        catch {
                            // If creating the Font throws, the item is dropped and never added to
                            // the group.
                            continue;
                        }
                        itemGroup.Items.Add(item);
                        // Each family object is disposed once its item is added; the item keeps
                        // only the name and the fonts built from it.
                        if(fonts[x] != null)
                            fonts[x].Dispose();
                    }
                }
                gallery.Gallery.Groups.Clear();
                gallery.Gallery.Groups.Add(itemGroup);
            }
            finally {
                gallery.EndUpdate();
            }
        }

        /// <summary>
        /// A cache hit returns the stored image whatever width, height and size are asked for, so
        /// the first request for a font name fixes its preview. If drawing fails, the bitmap is
        /// still cached with nothing drawn on it, and that font is not tried again.
        /// </summary>
        private static Image GetFontImage(int width, int height, string fontName, int fontSize) {
            if(FontImageCache.ContainsKey(fontName))
                return FontImageCache[fontName];

            Rectangle boundsBox = new Rectangle(0, 0, width, height);
            Image fontpreviewimage = new Bitmap(width, height);
            try {
                using(Font font = new Font(fontName, fontSize)) {
                    using(Graphics g = Graphics.FromImage(fontpreviewimage)) {
                        g.FillRectangle(Brushes.White, boundsBox);
                        using(StringFormat sf = new StringFormat()) {
                            sf.Alignment = StringAlignment.Center;
                            sf.LineAlignment = StringAlignment.Center;
                            g.TextRenderingHint = TextRenderingHint.AntiAlias;
                            g.DrawString("Aa", font, Brushes.Black, boundsBox, sf);
                        }
                    }
                }
            }
            catch {
            }
            FontImageCache.Add(fontName, fontpreviewimage);
            return fontpreviewimage;
        }

        /// <summary>
        /// Builds one ungrouped-looking gallery of five 32x32 columns from any collection and
        /// returns the group it created. If the collection's type has a public parameterless Sort
        /// method, that method is called first, which sorts the caller's collection in place. Each
        /// item's caption comes from the named property; it is empty when the property is missing
        /// and null when the property's value is not a string. Each item's Tag holds the source
        /// object.
        /// </summary>
        public static GalleryItemGroup AssignRibbonGallery(System.Collections.IEnumerable bussinessObjects, RibbonGalleryBarItem control, string itemCaptionPropertyName, Image image) {
            GalleryItemGroup groupItemQuickViewDataSearch = new GalleryItemGroup();
            groupItemQuickViewDataSearch.CaptionAlignment = DevExpress.XtraBars.Ribbon.GalleryItemGroupCaptionAlignment.Left;
            Type bussinessObjectType = bussinessObjects.GetType();
            System.Reflection.MethodInfo sortMethod = bussinessObjectType.GetMethod("Sort", new Type[] {});
            if(sortMethod != null) {
                sortMethod.Invoke(bussinessObjects, null);
            }
            foreach(object bussinessObject in bussinessObjects) {
                // The property is looked up on each object, so a collection of mixed types works
                // as long as each type exposes a property with that name.
                System.Reflection.PropertyInfo propertyInfoItemCaption = bussinessObject.GetType().GetProperty(itemCaptionPropertyName);
                string itemCaption = propertyInfoItemCaption != null ? propertyInfoItemCaption.GetValue(bussinessObject, null) as string : string.Empty;
                DevExpress.XtraBars.Ribbon.GalleryItem q = new DevExpress.XtraBars.Ribbon.GalleryItem();
                q.Caption = itemCaption;
                q.Hint = itemCaption;
                q.Image = image;
                q.Tag = bussinessObject;
                groupItemQuickViewDataSearch.Items.Add(q);
            }
            control.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            control.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            control.Gallery.Appearance.ItemCaption.TextOptions.HAlignment = HorzAlignment.Center;
            control.Gallery.Appearance.ItemCaption.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            control.Gallery.Appearance.ItemCaption.Options.UseTextOptions = true;
            control.Gallery.ColumnCount = 5;
            control.Gallery.MinimumColumnCount = 5;
            // Any groups already in the inline gallery are removed before the new group is added.
            control.Gallery.Groups.Clear();
            control.Gallery.ShowItemText = true;
            control.Gallery.ShowGroupCaption = false;
            control.Gallery.Groups.Add(groupItemQuickViewDataSearch);
            control.Gallery.ImageSize = new Size(32, 32);
            // A new drop-down replaces the old one. It shares the same group instance as the
            // inline gallery, so both list the same items, and unlike the inline gallery it shows
            // the group caption.
            GalleryDropDown fileTreeQuickViewGalleryDropDown = new GalleryDropDown();
            fileTreeQuickViewGalleryDropDown.Gallery.ShowGroupCaption = true;
            fileTreeQuickViewGalleryDropDown.Gallery.ShowItemText = true;
            fileTreeQuickViewGalleryDropDown.Gallery.Groups.Add(groupItemQuickViewDataSearch);
            fileTreeQuickViewGalleryDropDown.Gallery.ColumnCount = 5;
            fileTreeQuickViewGalleryDropDown.Gallery.ImageSize = new Size(32, 32);
            fileTreeQuickViewGalleryDropDown.Gallery.Appearance.ItemCaption.TextOptions.HAlignment = HorzAlignment.Center;
            fileTreeQuickViewGalleryDropDown.Gallery.Appearance.ItemCaption.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            fileTreeQuickViewGalleryDropDown.Gallery.Appearance.ItemCaption.Options.UseTextOptions = true;
            control.GalleryDropDown = fileTreeQuickViewGalleryDropDown;
            return groupItemQuickViewDataSearch;
        }

        /// <summary>
        /// Adds one left-captioned group to the inline gallery and, if a drop-down exists, to the
        /// drop-down as well. Because both share the same instance, items added to the group later
        /// appear in both places.
        /// </summary>
        public static DevExpress.XtraBars.Ribbon.GalleryItemGroup AddGalleryBarItemGroup(RibbonGalleryBarItem control, string groupCaption) {
            DevExpress.XtraBars.Ribbon.GalleryItemGroup ribbonGalleryBarItemGroup = new DevExpress.XtraBars.Ribbon.GalleryItemGroup();
            ribbonGalleryBarItemGroup.Caption = groupCaption;
            ribbonGalleryBarItemGroup.CaptionAlignment = DevExpress.XtraBars.Ribbon.GalleryItemGroupCaptionAlignment.Left;
            control.Gallery.Groups.Add(ribbonGalleryBarItemGroup);
            if(control.GalleryDropDown != null)
                control.GalleryDropDown.Gallery.Groups.Add(ribbonGalleryBarItemGroup);
            return ribbonGalleryBarItemGroup;
        }

        /// <summary>
        /// Adds a captioned item with an image to the group, leaving its Tag null.
        /// </summary>
        public static DevExpress.XtraBars.Ribbon.GalleryItem AddGalleryBarItem(RibbonGalleryBarItem control, DevExpress.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup, string itemCaption, Image image) {
            return AddGalleryBarItem(control, galleryItemGroup, itemCaption, image, null);
        }

        /// <summary>
        /// Creates an item whose hint repeats its caption, stores the given tag, appends it to the
        /// group and returns it; the control argument plays no part in this.
        /// </summary>
        public static DevExpress.XtraBars.Ribbon.GalleryItem AddGalleryBarItem(RibbonGalleryBarItem control, DevExpress.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup, string itemCaption, Image image, object tag) {
            DevExpress.XtraBars.Ribbon.GalleryItem ribbonGalleryBarItem = new DevExpress.XtraBars.Ribbon.GalleryItem();
            ribbonGalleryBarItem.Caption = itemCaption;
            ribbonGalleryBarItem.Hint = itemCaption;
            ribbonGalleryBarItem.Tag = tag;
            ribbonGalleryBarItem.Image = image;
            galleryItemGroup.Items.Add(ribbonGalleryBarItem);
            return ribbonGalleryBarItem;
        }
    }
}
