/*
 * Ribbon button whose drop-down is a single-column gallery for choosing a font, with a spin editor
 * for the font size linked into it. The gallery and the size editor are both created on first
 * access. Both are registered with the item's Ribbon, so Ribbon must be assigned before either is
 * touched. Each gallery item's caption is drawn in the Font stored in its Tag. Size changes are
 * passed on through SizeSpinEditValueChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using PrineNex.Common.Windows.Controls.Utils;

namespace PrineNex.Common.Windows.Controls
{
    public class IQFontBarButtonItem : BarButtonItem
    {
        #region Felder

        private GalleryDropDown _galleryDropDown;
        private BarEditItem _sizeSpinEdit;

        #endregion Felder

        #region Konstruktoren

        public IQFontBarButtonItem()
        {
        }

        #endregion Konstruktoren

        #region Ereignisse

        /// <summary>
        /// Raised whenever the size editor's value changes. The sender is the size BarEditItem, not
        /// this button.
        /// </summary>
        public event EventHandler SizeSpinEditValueChanged;

        #endregion Ereignisse

        #region Eigenschaften

        /// <summary>
        /// Built on first use. The spin repository item is added to Ribbon.RepositoryItems and the
        /// edit item to Ribbon.Items, so the ribbon owns both.
        /// </summary>
        private BarEditItem SizeSpinEdit
        {
            get
            {
                if (_sizeSpinEdit == null)
                {
                    _sizeSpinEdit = new BarEditItem
                    {
                        Caption = @"FontSize",
                        Id = 229,
                        Name = Name + @"reiFontSize"
                    };
                    // At this point the field is already assigned, so the property returns it
                    // without building a second editor.
                    SizeSpinEdit.EditValueChanged += SizeSpinEdit_EditValueChanged;
                    // The value cannot be cleared and is capped at 200.
                    RepositoryItemSpinEdit spin = new RepositoryItemSpinEdit
                    {
                        AllowNullInput = DefaultBoolean.False,
                        AutoHeight = false,
                        Buttons = { new EditorButton() },
                        MaxValue = 200,
                        Name = Name + @"repositoryItemSpinEdit1"
                    };
                    // If the collection initializer left more than one button, the one at index 1
                    // is removed.
                    if (spin.Buttons.Count > 1)
                    {
                        spin.Buttons.RemoveAt(1);
                    }
                    _sizeSpinEdit.Edit = spin;
                    Ribbon.RepositoryItems.Add(spin);
                    Ribbon.Items.Add(_sizeSpinEdit);
                }
                return _sizeSpinEdit;
            }
        }

        /// <summary>
        /// Asking for the drop-down control triggers the lazy build of the gallery.
        /// </summary>
        public override PopupControl DropDownControl => GalleryDropDown;

        [Browsable(false)]
        [DefaultValue(8d)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double SizeEditValue
        {
            get
            {
                // An editor with no value reads as 8, the same as the DefaultValue attribute.
                // Otherwise the value is converted, so a decimal 12 reads as 12.0.
                if (SizeSpinEdit.EditValue == null)
                {
                    return 8;
                }
                return Convert.ToDouble(SizeSpinEdit.EditValue);
            }

            // Setting the value also creates the size editor if it does not exist yet.
            set => SizeSpinEdit.EditValue = value;
        }

        #endregion Eigenschaften

        #region GalleryDropDown

        public DevExpress.XtraBars.Ribbon.Gallery.InDropDownGallery Gallery => GalleryDropDown.Gallery;

        /// <summary>
        /// Built on first access. It shows one font per row with six rows visible, captions
        /// left-aligned next to their images, and no group captions.
        /// </summary>
        public GalleryDropDown GalleryDropDown
        {
            get
            {
                if (_galleryDropDown == null)
                {
                    _galleryDropDown = new GalleryDropDown();

                    _galleryDropDown.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseFont = true;
                    _galleryDropDown.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseTextOptions = true;
                    _galleryDropDown.Gallery.Appearance.ItemCaptionAppearance.Normal.TextOptions.HAlignment = HorzAlignment.Near;
                    _galleryDropDown.Gallery.Appearance.ItemCaptionAppearance.Normal.TextOptions.VAlignment = VertAlignment.Center;
                    _galleryDropDown.Gallery.Appearance.ItemDescriptionAppearance.Normal.Options.UseTextOptions = true;
                    _galleryDropDown.Gallery.Appearance.ItemDescriptionAppearance.Normal.TextOptions.HAlignment = HorzAlignment.Near;
                    _galleryDropDown.Gallery.Appearance.ItemDescriptionAppearance.Normal.TextOptions.VAlignment = VertAlignment.Center;
                    _galleryDropDown.Gallery.ColumnCount = 1;
                    _galleryDropDown.Gallery.FixedImageSize = false;
                    _galleryDropDown.Gallery.ItemImageLocation = Locations.Left;
                    _galleryDropDown.Gallery.RowCount = 6;
                    _galleryDropDown.Gallery.ShowGroupCaption = false;
                    _galleryDropDown.Gallery.ShowItemText = true;
                    _galleryDropDown.Gallery.SizeMode = GallerySizeMode.Both;

                    // Linking the size editor here makes the spin field appear inside the font
                    // drop-down.
                    _galleryDropDown.ItemLinks.Add(SizeSpinEdit);
                    _galleryDropDown.Name = Name + @"_galleryDropDown";
                    _galleryDropDown.Ribbon = Ribbon;
                    // The font gallery is filled only at run time, not inside the designer.
                    if (!DesignMode)
                    {
                        GalleryUtils.InitFontGallery(_galleryDropDown);
                    }
                    _galleryDropDown.GalleryCustomDrawItemText += CustomDrawItemText;
                }
                return _galleryDropDown;
            }
        }

        /// <summary>
        /// Draws each item by hand. The description uses its normal appearance. The caption uses a
        /// clone of the caption appearance whose font is replaced by the Font in the item's Tag, so
        /// every font name is shown in its own face.
        /// </summary>
        private void CustomDrawItemText(object sender, GalleryItemCustomDrawEventArgs e)
        {
            GalleryItemViewInfo viewInfo = e.ItemInfo as GalleryItemViewInfo;
            viewInfo.PaintAppearance.ItemDescription.DrawString(e.Cache, e.Item.Description, viewInfo.DescriptionBounds);
            // Working on a clone keeps the shared caption appearance unchanged, and the using
            // block disposes the clone afterwards.
            using (AppearanceObject appObject = viewInfo.PaintAppearance.ItemCaption.Clone() as AppearanceObject)
            {

                appObject.Font = (Font)e.Item.Tag;
                e.Cache.Graphics.DrawString(e.Item.Caption, appObject.Font, appObject.GetForeBrush(e.Cache), viewInfo.CaptionBounds);
            }
            // Marks the text as drawn, so the gallery does not draw it a second time.
            e.Handled = true;
        }

        #endregion GalleryDropDown

        #region EventHandling

        private void SizeSpinEdit_EditValueChanged(object sender, EventArgs e)
        {
            if (SizeSpinEditValueChanged != null)
            {
                SizeSpinEditValueChanged(sender, e);
            }
        }

        #endregion EventHandling
    }
}
