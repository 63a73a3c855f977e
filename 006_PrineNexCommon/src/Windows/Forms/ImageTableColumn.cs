using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Controls;
using PrineNex.Common.Data.Extension;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines a TableColumn that displays an Image, or a list of image contained in an ImageList.
	/// </summary>
	public class ImageTableColumn : TableColumn
	{
		#region Private members
		
		/// <summary>
		/// Default margin scaled to the screen DPI, so the DefaultValue(2) attribute matches only
		/// at a scale factor of 1.
		/// </summary>
		private int _margin = (int)Math.Round(2 * ControlHelper.ScaleFactorWidth);

		#endregion

		/// <summary>
		/// Creates a new instance of the ImageTableColumn
		/// </summary>
		public ImageTableColumn()
		{
			ShowToolTip = true;
		}

		/// <summary>
		/// Returns false.
		/// </summary>
		/// <param name="row">The row to verify</param>
		public override bool IsRowEditable(int row)
		{
			return false;
		}

		/// <summary>
		/// Returns true.
		/// </summary>
		/// <param name="rowIndex">the index of the row where the mouse is</param>
		/// <param name="p">The position of the mouse</param>
		public override bool ShouldShowToolTip(int rowIndex, Point p)
		{
			return true;
		}

		/// <summary>
		/// Overrides to return the tooltip of the image that the mouse hovers. 
		/// </summary>
		public override string GetToolTipValue(int rowIndex, Point p)
		{
			// Uses the hit-tested image's own tooltip first and falls back to the column's default
			// tooltip when the point is over no image.
			Image image = PointToImage(rowIndex, p);

			if(image != null)
				return image.GetToolTip();

			return base.GetToolTipValue(rowIndex, p);
		}

		/// <summary>
		/// Gets or Sets the margin between two images. Default value is 2.
		/// </summary>
		[Description("The margin between two images.")]
		[DefaultValue(2)]
		[Category("Appearance")]
		[Localizable(true)]
		public int ImageMargin
		{
			get{return _margin;}
			set
			{
				// Negative margins are clamped to 0, and the table is refreshed only when the
				// value actually changes.
				if(value < 0)
					value = 0;
				if(_margin != value)
				{
					_margin = value;
					if(Table != null)
						Table.ColumnChanged(this, false);
				}
			}
		}
	
		/// <summary>
		/// Paints the column. This method shouldn't be called by the user.
		/// </summary>
		protected internal override void Paint(Graphics g, 
			Rectangle bounds, int rowIndex, Brush background, Brush foreground, Font font,
			bool isRightToLeft)
		{
			g.FillRectangle(background, bounds);

			Image[] images = GetImages(rowIndex);
			if(images == null)
				return;

			int marge = ImageMargin;
			// The first image starts one margin in from the leading edge, and each image advances
			// the offset by its scaled width plus the margin.
			int x = marge;        
      
			Region oldClip = g.Clip;
			// The clip keeps images that overflow the cell from painting into neighbouring cells;
			// the finally block restores the caller's clip.
			g.IntersectClip(bounds); 
      
			try 
			{
        foreach(Image image in images)
				{
          // Images are positioned using their sizes scaled to the DPI, but DrawImageUnscaled draws
          // them at their native size.
          int imageWidth = (int)Math.Round(image.Width * ControlHelper.ScaleFactorWidth);
          int imageHeight = (int)Math.Round(image.Height * ControlHelper.ScaleFactorHeight);

					int imageY;
					switch (VerticalTextAlignment)
					{
						case StringAlignment.Near:
						{
              imageY = bounds.Y;
							break;	
						}
						case StringAlignment.Center:
						{
              // Centering is limited to the top edge so an image taller than the row starts at the
              // top instead of above it.
              imageY = Math.Max(bounds.Y, bounds.Y + ((bounds.Height - imageHeight)/2));
							break;
						}
						case StringAlignment.Far:
						{
              imageY = bounds.Bottom - imageHeight;
							break;
						}
						default:
							throw new Exception();
					}
      
					if(isRightToLeft)
					{
						g.DrawImageUnscaled(image, 
							bounds.Right - x - imageWidth, 
							imageY);
					}
					else
					{
						g.DrawImageUnscaled(image, 
						bounds.X + x, 
						imageY);
					}

					x += imageWidth + marge;
        }
			} 
			finally 
			{
			  g.Clip = oldClip;
			}
		}

		private Image[] GetImagesFromImageList(ImageList.ImageCollection imgs)
		{
			Image[] images = new Image[imgs.Count];
			int i = 0;
			foreach(Image img in imgs)
				images[i++] = img;
			return images;
		}

		/// <summary>
		/// Returns all the images to be drawn for the specified row index.
		/// </summary>
		/// <param name="rowIndex">The row index concerned</param>
		protected virtual Image[] GetImages(int rowIndex)
		{
			Image[] images = null;

			object obj = GetColumnValueAtRow(rowIndex);
			// When the column has no mapped value, the row's own value is used as the image
			// source.
			if(obj == null)
				obj = Table.GetValueAt(rowIndex);

      if (obj is Image)
			{
				images = new Image[]{(Image)obj};
			}
      else if(obj is Image[])
			{
				images = (Image[])obj;
			}
			else if(obj is ImageList)
			{
				images = GetImagesFromImageList(((ImageList)obj).Images);
			}
      else if (obj is ImageList.ImageCollection)
			{
				images = GetImagesFromImageList((ImageList.ImageCollection)obj);
			}
			else
			{
				// Unsupported value types yield an empty array, not null, so the callers' null
				// checks do not stop them.
				return new Image[0];
			}
			
			if (images != null)
			{
				Image hoverImage = null;
        // Only the first image that has a hover image counts; the rest are not examined.
        foreach (var image in images)
        {
          hoverImage = image.GetHoverImage();
          if (hoverImage != null)
            break;
        }
		if (hoverImage != null)
		{
            // The real mouse position decides the hover state, so the result of this method
            // depends on where the cursor is, not just on the row.
            var hitTest = Table.HitTest(Table.PointToClient(Control.MousePosition));
			if (hitTest.Type == TreeTable.HitTestType.Cell)
            {
				if (hitTest.Row == rowIndex)
				{
                var columnIndex = Table.Columns.IndexOf(this);
                if (hitTest.Column == columnIndex)
				{
                        // While the cell is hovered it is invalidated on each query so it repaints
                        // and shows the hover image; the whole image list is then replaced by that
                        // single image.
                        Table.InvalidateCell(rowIndex, columnIndex);
					images = new Image[]{hoverImage};
					}
					}
					}
		}
			}

			return images;
		}

		/// <summary>
		/// Invokes when resize occurs in the column
		/// </summary>
		/// <param name="e">Parameter is ignored</param>
		protected override void OnWidthChanged(EventArgs e)
		{
			base.OnWidthChanged(e);
			SetImageMargin();
		}

		private void SetImageMargin()
		{
			// Only centred columns recompute the margin. For example, a 40-pixel-wide column at
			// scale 1 gives (40 - 16) / 2 = 12.
			if(HorizontalTextAlignment != StringAlignment.Center)
				return;

			int width = (int)Math.Round(16 * ControlHelper.ScaleFactorWidth); //SMALL_ICON_SIZE;
			ImageMargin = (Width - width) / 2;
		}

		/// <summary>
		/// Returns the image at the specified point for the specified row.
		/// </summary>
		/// <param name="rowIndex">The row index</param>
		/// <param name="p">The X location of the point</param>
		/// <returns>The image at the specified point, or null if there is none</returns>
		public Image PointToImage(int rowIndex, Point p)
		{
			Image[] images = GetImages(rowIndex);
			if(images == null)
				return null;

			int marge = ImageMargin;
			bool isRightToLeft = Table.RightToLeft == RightToLeft.Yes;
			// In right-to-left layout the scan starts from the right edge and moves left;
			// coordinates are relative to the cell.
			int x = isRightToLeft ? Width - marge : marge;
			foreach (Image image in images)
			{
				int w = (int)Math.Round(image.Width * ControlHelper.ScaleFactorWidth);
        int h = (int)Math.Round(image.Height * ControlHelper.ScaleFactorHeight);     

					if (isRightToLeft)
					{
						// The images are ordered along the scan direction, so once the point is
						// before the current image no later image can match.
						if(x < p.X)
							break;

						if(p.X <= x && p.X >= x - w)
						{
							int imageY;
							switch (VerticalTextAlignment)
							{
								case StringAlignment.Near:
								{
									imageY = 0;
									break;
								}
								case StringAlignment.Center:
								{
									imageY = Math.Max(0, (Table.GetRowHeight(rowIndex) - h) / 2);
									break;
								}
								case StringAlignment.Far:
								{
									imageY = Table.GetRowHeight(rowIndex) -h;
									break;
								}
								default:
									throw new Exception();
							}

							// A point in the image's horizontal range but above or below it
							// matches nothing and ends the search.
							if(p.Y < imageY || p.Y > imageY + h)
								return null;

							return image;
						}
						x -= w + marge;
					}
					else
					{
						if(x > p.X)
							break;

						if(p.X >= x && p.X <= x + w)
						{
							int imageY;
							switch (VerticalTextAlignment)
							{
								case StringAlignment.Near:
								{
									imageY = 0;
									break;
								}
								case StringAlignment.Center:
								{
									imageY = Math.Max(0, (Table.GetRowHeight(rowIndex) - h) / 2);
									break;
								}
								case StringAlignment.Far:
								{
									imageY = Table.GetRowHeight(rowIndex) -h;
									break;
								}
								default:
									throw new Exception();
							}

							if(p.Y < imageY || p.Y > imageY + h)
								return null;

							return image;
						}
						x += w + marge;
					}
			}

			return null;
		}

		/// <summary>
		/// Gets all rectangles that shows tool tip when the mouse is over.
		/// </summary>
		/// <param name="rowIndex">The row index</param>
		public override Rectangle[] GetToolTipAreas(int rowIndex)
		{
			if(Table == null)
				throw new NullReferenceException("TableColumn not added to a Table !");

			Image[] images = GetImages(rowIndex);
			if(images == null)
				return new Rectangle[0];

			Rectangle[] result = new Rectangle[images.Length];
			
			int height = Table.GetRowHeight(rowIndex);
			bool isRightToLeft = Table.RightToLeft == RightToLeft.Yes;
			int i = 0;
			int marge = ImageMargin;
			int x = marge;
			// Each tooltip rectangle is clipped to the cell, so images that overflow the cell get
			// shorter or empty areas.
			Rectangle clip = new Rectangle(0, 0, Width, height);
			foreach (Image image in images)
			{
        int imageWidth = (int)Math.Round(image.Width * ControlHelper.ScaleFactorWidth);
        int imageHeight = (int)Math.Round(image.Height * ControlHelper.ScaleFactorHeight);
      
				Rectangle rect = isRightToLeft ?
						new Rectangle(Width - x - imageWidth, 0, imageWidth, height) :
						new Rectangle(x, 0, imageWidth, height);
            
				int imageY;
				switch (VerticalTextAlignment)
				{
					case StringAlignment.Near:
					{
						imageY = 0;
						break;
					}
					case StringAlignment.Center:
					{
						imageY = Math.Max(0, (Table.GetRowHeight(rowIndex) - imageHeight) / 2);
						break;
					}
					case StringAlignment.Far:
					{
						imageY = Table.GetRowHeight(rowIndex) -imageHeight;
						break;
					}
					default:
						throw new Exception();
				}

				rect.Y = imageY;
				rect.Height = imageHeight;

				rect.Intersect(clip);
				result[i++] = rect;
				x += imageWidth + marge;
			}
			return result;
		}

		/// <summary>
		/// Returns the preferred width for the column. This method should not be called by the user.
		/// </summary>
		/// <param name="rowIndex">The index of the row (-1 for the header)</param>
		protected internal override int GetPreferredWidth(Graphics g, int rowIndex)
		{
			Image[] images = GetImages(rowIndex);
			// Margins between images are not counted here; only the scaled widths plus two table
			// margins.
			int width = 2 * TreeTable.xmargin;
			if (images != null)
			{
				foreach (Image image in images)
				{
          int imageWidth = (int)Math.Round(image.Width * ControlHelper.ScaleFactorWidth);
          width += imageWidth;
				}
			}
			return width;
		}

		/// <summary>
		/// Returns the preferred height for the row
		/// </summary>
		/// <param name="rowIndex">The index of the row (-1 for the header)</param>
		protected internal override int GetPreferredHeight(Graphics g, int rowIndex)
		{
			Image[] images = GetImages(rowIndex);
			int height = 0;
			if (images != null)
			{
				foreach (Image image in images)
				{
          int imageHeight = (int)Math.Round(image.Height * ControlHelper.ScaleFactorHeight);
          if (imageHeight > height)
						height = imageHeight;
				}
			}
			return height + 2 * TreeTable.ymargin;
		}
	}
}
