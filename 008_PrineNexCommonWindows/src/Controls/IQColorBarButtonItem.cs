/*
 * Bar button whose drop-down is a colour gallery, built on the first access to GalleryDropDown and
 * cached after that. The gallery has five rows of 48x16 images placed to the right of the
 * captions, and GalleryUtils.InitColorGallery fills it. Each item image is painted as a solid
 * rectangle in the Color held in that item's Tag.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using PrineNex.Common.Windows.Controls.Utils;

namespace PrineNex.Common.Windows.Controls
{
	public class IQColorBarButtonItem : BarButtonItem
	{
		public IQColorBarButtonItem()
		{
		}

		public override PopupControl DropDownControl
		{
			get { return GalleryDropDown; }
		}

		public GalleryDropDown GalleryDropDown
		{
			get
			{
				if (_galleryDropDown == null)
				{
					_galleryDropDown = new GalleryDropDown();

					_galleryDropDown.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseFont = true;
					_galleryDropDown.Gallery.Appearance.ItemCaptionAppearance.Normal.TextOptions.HAlignment = HorzAlignment.Center;
					_galleryDropDown.Gallery.FilterCaption = "All Colors";
					_galleryDropDown.Gallery.FixedImageSize = false;
					_galleryDropDown.Gallery.ImageSize = new Size(48, 16);
					_galleryDropDown.Gallery.ItemImageLocation = Locations.Right;
					_galleryDropDown.Gallery.RowCount = 5;
					_galleryDropDown.Gallery.ShowItemText = true;
					_galleryDropDown.Gallery.SizeMode = GallerySizeMode.Both;

					// Name and Ribbon are read from the item only at first access; later changes
					// to either do not reach the cached drop-down.
					_galleryDropDown.Name = this.Name + "gddBackgroundColor";
					_galleryDropDown.Ribbon = this.Ribbon;
	
					GalleryUtils.InitColorGallery(_galleryDropDown);

					_galleryDropDown.GalleryCustomDrawItemImage += CustomDrawItemText;
				}
				return _galleryDropDown;
			}
		}


		private void CustomDrawItemText(object sender, GalleryItemCustomDrawEventArgs e)
		{
			// The cast needs every gallery item's Tag to be a Color. Setting Handled replaces the
			// default image drawing.
			using (Brush brush = new SolidBrush((Color)e.Item.Tag))
			{
				e.Cache.FillRectangle(brush, e.Bounds);
				e.Handled = true;
			}
		}

		private GalleryDropDown _galleryDropDown;
	}
}
