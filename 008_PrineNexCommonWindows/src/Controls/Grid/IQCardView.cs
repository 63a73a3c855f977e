/*
 * Shows rows as cards in a DevExpress layout view, taking each card's caption and caption image
 * through reflection from the properties named by CardCaptionField and CardImageField. The
 * constructor wires handlers that draw captions with a highlight behind the text, leave empty
 * picture fields blank and restyle card backgrounds when the selection changes. Background colours
 * come from OutlookAppConfig.CurrentStyle and are painted into small cached bitmaps that are
 * stretched over the card. Selected cards get the selection colour, unselected search results get
 * the search colour, and all other cards get no background image.
 */
using System;
using System.Linq;
using System.Resources;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.Events;
using DevExpress.XtraGrid.Views.Layout.Handler;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;
using System.Reflection;
using System.Data;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using System.Diagnostics.CodeAnalysis;
using DevExpress.Utils;
using System.Drawing;
using DevExpress.XtraGrid.Views.Base;
using System.Windows.Forms;
using DevExpress.Data;

namespace PrineNex.Common.Windows.Controls.Grid
{
    public class IQCardView : LayoutView
	{
        /// <summary>
        /// Built lazily by the properties below; each colour is read once, when its bitmap is first
        /// created.
        /// </summary>
        private Image _selectedBackgroundImage = null;
        private Image _searchBackgroundImage = null;

		/// <summary>
		/// Name of a row property that holds the caption image; when it is empty or null, image
		/// lookup is off.
		/// </summary>
		public string CardImageField
		{
			get;
			internal set;
		}

        /// <summary>
        /// For business objects this is a property name; for DataRow sources it is matched against
        /// a column's Name.
        /// </summary>
        public string CardCaptionField
        {
            get;
            internal set;
        }


        /// <summary>
        /// Hintergrundfarbe Selektierte Rows
        /// </summary>
        protected Image SelectedBackgroundImage
        {
            get
            {
                if (_selectedBackgroundImage == null)
                {
                    // A 16x16 block of one colour is enough, because cards stretch it over their
                    // whole background.
                    _selectedBackgroundImage = new System.Drawing.Bitmap(16, 16);

                    using (Graphics graphics = Graphics.FromImage(_selectedBackgroundImage))
                    {
                        Color color = OutlookAppConfig.CurrentStyle.GetSelectionColor();
                        graphics.FillRectangle(new SolidBrush(color), new Rectangle(0, 0, 16, 16));
                    }
                }
                return _selectedBackgroundImage;
            }
        }


        /// <summary>
        /// Hintergrundbild wenn cards von der Suche angezeigt werden
        /// </summary>
        protected Image SearchBackgroundImage
        {
            get
            {
                if (_searchBackgroundImage == null)
                {
                    _searchBackgroundImage = new System.Drawing.Bitmap(16, 16);

                    using (Graphics graphics = Graphics.FromImage(_searchBackgroundImage))
                    {
                        Color color = OutlookAppConfig.CurrentStyle.GetSearchHighligtColor();
                        graphics.FillRectangle(new SolidBrush(color), new Rectangle(0, 0, 16, 16));
                    }
                }
                return _searchBackgroundImage;
            }
        }


        /// <summary>
        /// Chains to the grid constructor with no grid.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Objekte verwerfen, bevor Bereich verloren geht",
            Justification = "The GridControl take owner ship over the view.")]
		public IQCardView() 
			: this(null)
		{
		}


        /// <summary>
        /// Initializes a new instance of the IQCardView class using the specified grid control.
        /// </summary>
        /// <param name="grid"></param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public IQCardView(GridControl grid) 
			: base(grid)
		{
			CustomDrawCardCaption += new LayoutViewCustomDrawCardCaptionEventHandler(IQLayoutView_CustomDrawCardCaption);
			CustomCardLayout += new LayoutViewCustomCardLayoutEventHandler(IQLayoutView_CustomCardLayout);
			CustomCardCaptionImage += new LayoutViewCardCaptionImageEventHandler(IQLayoutView_CustomCardCaptionImage);
			CustomDrawCardFieldValue += new RowCellCustomDrawEventHandler(IQLayoutView_CustomDrawCardFieldValue);
            SelectionChanged += new SelectionChangedEventHandler(IQLayoutView_SelectionChanged);
		}

        #region CardView Eventbehandler
        /// <summary>
        /// Repaints only the cards that are currently visible. Selection takes precedence over the
        /// search highlight. A card that is neither selected nor a search result has its background
        /// image hidden, so an earlier highlight does not linger.
        /// </summary>
        void IQLayoutView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int[] selectedRows = GetSelectedRows();

            foreach (LayoutViewCard card in this.ViewInfo.VisibleCards)
            {
                if (card != null)
                {
                    bool isSelected = selectedRows.Contains(card.RowHandle);
                    if (isSelected)
                    {
                        card.BackgroundImage = SelectedBackgroundImage;
                        card.BackgroundImageLayout = ImageLayout.Stretch;
                        card.BackgroundImageVisible = isSelected;
                    }
                    else
                    {
                        // Rows that are not BusinessObject instances, such as DataRows, never get
                        // the search background.
                        BusinessObject bo = this.GetRow(card.RowHandle) as BusinessObject;
                        if ((bo != null) && (bo.IsSearchResult))
                        {
                            card.BackgroundImage = SearchBackgroundImage;
                            card.BackgroundImageLayout = ImageLayout.Stretch;
                            card.BackgroundImageVisible = true;
                        }
                        else
                        {
                            card.BackgroundImageVisible = false;
                        }
                    }
                }
            }
        }


        void IQLayoutView_CustomDrawCardFieldValue(object sender, RowCellCustomDrawEventArgs e)
        {
            // For picture columns with no value, marking the event handled skips default drawing
            // and leaves the field blank.
            if (e.Column.ColumnEdit is RepositoryItemPictureEdit)
            {
                if (e.CellValue == null)
                {
                    e.Handled = true;
                }
            }
        }


		protected override string ViewName
		{
			// Returns the runtime type name, which for this class matches the ViewName reported by
			// IQLayoutViewInfoRegistrator.
			get { return GetType().Name; }
		}

		#region EventHandling-CustomDrawCardCaption
		/// <summary>
		/// Zeichnet die Caption der Card
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void IQLayoutView_CustomDrawCardCaption(object sender, LayoutViewCustomDrawCardCaptionEventArgs e)
		{
			string captionText = e.CardCaption;
			if (!string.IsNullOrEmpty(captionText))
			{
				int width = e.CaptionBounds.Width;
				int height = e.Info.TextBounds.Height;
				int x = e.Info.TextBounds.X;
				int y = e.Info.TextBounds.Y;
				// The text area spans the caption width less 15 pixels, at the text bounds'
				// position and height.
				Rectangle text = new Rectangle( x, y, width - 15, height );
				StringFormat sf = new StringFormat();
				sf.Trimming = StringTrimming.EllipsisCharacter;
				// The caption stays on one line and is trimmed with an ellipsis when it is too
				// long.
				sf.FormatFlags = StringFormatFlags.NoWrap;

                ////Textlänge vom Text Messen
                Size textSize = TextRenderer.MeasureText(captionText, e.Appearance.Font);
               
                //////Background Rechteck für den Text bestimmen
                Rectangle background = new Rectangle(text.X, text.Y, text.Width, text.Height);

				////Brauchen wir den gesamten Background?
				if (textSize.Width < width)
				{
					// The background shrinks to the measured text when the text is narrower than
					// the caption: a caption width of 200 and a text width of 120 give a 120-pixel
					// background instead of 185.
					background.Width = textSize.Width;
				}

                BusinessObject bo = this.GetRow(e.RowHandle) as BusinessObject;
                // Search results get the search highlight colour behind the caption; every other
                // row, including non-BusinessObject rows, gets white.
                Color color =bo != null && bo.IsSearchResult ? OutlookAppConfig.CurrentStyle.GetSearchHighligtColor() : Color.White;
                e.Graphics.FillRectangle( new SolidBrush(color), background);
				e.Graphics.DrawString(captionText, e.Appearance.Font, e.Cache.GetSolidBrush(e.Appearance.ForeColor), text, sf);
				// Marks the caption as drawn, so default caption painting does not run over it.
				e.Handled = true;
			}
		}

		private void IQLayoutView_CustomCardCaptionImage(object sender, LayoutViewCardCaptionImageEventArgs e)
		{
            Image image = GetCardImage(e.RowHandle);
            // When no image is found, the event's image is left as it was.
            if (image != null)
            {
				e.Image = image; 
			}
        }
		
		#region EventHandling-CustomDrawCard
		private void IQLayoutView_CustomCardLayout(object sender, LayoutViewCustomCardLayoutEventArgs e)
		{
		}
		#endregion
        #endregion
        #endregion
		public Image GetCardImage(int rowHandle)
		{
			// Returns null when CardImageField is empty, the row is not a BusinessObject, its
			// runtime type has no such property, or the value is not an Image.
			if (!string.IsNullOrEmpty(CardImageField))
			{
				BusinessObject bo = this.GetRow(rowHandle) as BusinessObject;
				if (bo != null)
				{
					PropertyInfo pi = bo.GetType().GetProperty(CardImageField);
					if (pi != null)
					{
						return pi.GetValue(bo, null) as Image;
					}

				}

            }
            return null;
        }

        /// <summary>
        /// Liefert die CaptionText der jeweiligen Card
        /// </summary>
        /// <param name="rowHandle"></param>
        /// <returns></returns>
        public override string GetCardCaption(int rowHandle)
        {
            // For a BusinessObject with a matching property, that property's value is returned as
            // a string, which gives null for non-string values. Otherwise the DataRow path finds
            // the column whose Name equals CardCaptionField and reads the row by that column's
            // FieldName. Anything left unresolved falls back to LayoutView's own caption.
            if (!string.IsNullOrEmpty(CardCaptionField))
            {
                BusinessObject bo = this.GetRow(rowHandle) as BusinessObject;

                if (bo != null)
                {
                    PropertyInfo pi = bo.GetType().GetProperty(CardCaptionField);
                    if (pi != null)
                    {
                        return pi.GetValue(bo, null) as string;
                    }
                }
                else
                {
                    //// wir besitzen keine ViewModelObjecte; also z.B. MetaData
                    DataRow currRow = GetDataRow(rowHandle);
                    if (currRow != null)
                    {
                        LayoutViewColumn layoutColumn = Columns.OfType<LayoutViewColumn>()
                                                               .Where(c => c.Name == CardCaptionField)
                                                               .FirstOrDefault();

                        if (layoutColumn != null && currRow.Table.Columns.Contains(layoutColumn.FieldName))
                        {
                            // A database null arrives as DBNull.Value, whose ToString returns an
                            // empty string.
                            object value = currRow[layoutColumn.FieldName];
                            if (value == null)
                            {
                                return string.Empty;
                            }

                            return value.ToString();
                        }
                    }
                }
            }
            return base.GetCardCaption(rowHandle);
        }


        protected override DevExpress.XtraGrid.Views.Printing.BaseViewPrintInfo CreatePrintInfoInstance(DevExpress.XtraGrid.Views.Printing.PrintInfoArgs args)
        {
            return base.CreatePrintInfoInstance(args);
        }
	}

}
