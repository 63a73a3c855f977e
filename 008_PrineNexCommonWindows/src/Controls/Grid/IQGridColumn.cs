/*
 * A grid column that configures itself from a reflected property's PromptNameAttribute and a
 * default layout, then adds optional owner drawing. Setting HighlightText or HeaderEditor, or
 * calling AddCustomImage, subscribes handlers to the owning GridView's CustomDrawCell,
 * CustomDrawColumnHeader or MouseDown events, and each handler first checks that the event is for
 * this column. HighlightText and HeaderEditor wire their handlers only when the column already has
 * a GridView. The Caption property appends a suffix and remembers earlier caption spellings. Both
 * cell handlers return early on cells already marked Handled, so whichever draws first wins.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Utils;
using DevExpress.Utils;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

#endregion

namespace PrineNex.Common.Windows.Controls.Grid
{
  public partial class IQGridColumn : GridColumn
  {
    #region Fields

    /// <summary>
    /// Substring searched for in each cell's display text; a non-empty value switches highlight
    /// drawing on.
    /// </summary>
    private string _highlightText;

    /// <summary>
    /// With CheckBox, the header is drawn as a check box and a click on the header toggles every
    /// row.
    /// </summary>
    private EditorTypes _headerEditor;

    private string _captionSuffix;

    /// <summary>
    /// Set by the Caption getter when this column is one of the grouped columns, and reset after it
    /// is used once.
    /// </summary>
    private bool _tolower;

    /// <summary>
    /// Name of a row property holding an Image, and the side of the cell where OnCustomDrawImage
    /// draws it.
    /// </summary>
    private Tuple<string, ImageAlignment> _customImage;

    /// <summary>
    /// Each distinct caption ever assigned (compared ignoring case), kept in its original casing so
    /// the getter can return it instead of an upper-cased base caption.
    /// </summary>
    private List<string> _oldcaptions = new List<string>();

    #endregion

    #region Constructors

    public IQGridColumn()
    {
    }

    /// <summary>
    /// Throws when the property has no PromptNameAttribute. Layout lookups that return -1 leave the
    /// grid's own index and width untouched.
    /// </summary>
    public IQGridColumn(PropertyInfo promptInfo, IQDataGridViewDefaultLayout defaultLayout)
    {
      PromptNameAttribute namePropert = Attribute.GetCustomAttribute(promptInfo, typeof(PromptNameAttribute)) as PromptNameAttribute;
      if (namePropert == null)
      {
        throw new ArgumentNullException("No prompt name attribute defined");
      }

      IQResourceManager strRes = IQResourceManager.StringResources;
      IQEmbeddedResourceManager imgRes = IQResourceManager.ImagesResources;

      string name = namePropert.Name;

      Name = name;
      Visible = defaultLayout.IsDefaultColumn(name);
      OptionsColumn.AllowEdit = false;

      int defIndex = defaultLayout.GetDefaultIndex(name);
      if (defIndex != -1)
      {
        VisibleIndex = defIndex;
      }

      int defWidth = defaultLayout.GetDefaultWidth(name);
      if (defWidth != -1)
      {
        Width = defWidth;

        // A fixed column pins min and max width to the default, so it cannot be resized.
        if (defaultLayout.IsFixedColumn(name))
        {
          MaxWidth = defWidth;
          MinWidth = defWidth;
          OptionsColumn.FixedWidth = true;
        }
      }

      // A sort-group name sends sorting and grouping through that other field, and group rows use
      // the "[#image]" format string.
      if (!string.IsNullOrEmpty(namePropert.SortGroupName))
      {
        FieldNameSortGroup = namePropert.SortGroupName;
        GroupFormat.FormatString = "[#image]";
        OptionsColumn.AllowSort = DefaultBoolean.True;
        OptionsColumn.AllowGroup = DefaultBoolean.True;
      }
      else
      {
        // Image columns without a sort group can be neither sorted nor grouped.
        if (promptInfo.PropertyType == typeof(Image))
        {
          OptionsColumn.AllowSort = DefaultBoolean.False;
          OptionsColumn.AllowGroup = DefaultBoolean.False;
        }
      }

      if (promptInfo.PropertyType == typeof(bool?) || promptInfo.PropertyType == typeof(bool))
      {
        RepositoryItemCheckEdit checkBoxEdit = new RepositoryItemCheckEdit();
        // Null booleans are shown unchecked rather than in the indeterminate state.
        checkBoxEdit.NullStyle = StyleIndeterminate.Unchecked;
        ColumnEdit = checkBoxEdit;
      }
      else if (promptInfo.PropertyType == typeof(Image))
      {
        RepositoryItemPictureEdit imgEdit = new RepositoryItemPictureEdit();
        imgEdit.NullText = " ";
        imgEdit.SizeMode = PictureSizeMode.Zoom;
        imgEdit.PictureInterpolationMode = InterpolationMode.HighQualityBicubic;
        ColumnEdit = imgEdit;
      }
    }

    #endregion

    #region Properties

    #region Public 

    public string CaptionSuffix
    {
      get { return _captionSuffix; }
      set
      {
        // Upper-cased when the current style asks for upper-case captions; null passes through
        // unchanged.
        if (OutlookAppConfig.CurrentStyle.IsUpperCaseCaption())
          value = value?.ToUpper();
        _captionSuffix = value;
        OnChanged();
      }
    }

    public override string Caption
    {
      get
      {
        // The cast compares the version's numeric value, so only versions above 5 track grouping,
        // matching column names without regard to case.
        if (GridView != null && GridView.GroupedColumns.Any() && (int)OutlookAppConfig.CurrentOutlookVersion > 5)
        {
          _tolower = GridView.GroupedColumns.ToList().Exists(x => x.Name.ToLower().Equals(Name.ToLower()));
        }
        if (_tolower)
        {
          // Finds the remembered spelling, e.g. base "STATUS" returns a stored "Status"; if none
          // matches, the null result concatenates as empty and only the suffix is returned.
          string result = _oldcaptions.Where(x => x.ToLower().Equals(base.Caption.ToLower())).FirstOrDefault();
          _tolower = false;
          return result + CaptionSuffix;
        }
        return base.Caption + CaptionSuffix;
      }
      set
      {
        // Only the first spelling of a caption is stored, so later case variants do not replace
        // it.
        if (!_oldcaptions.Exists(x => x.ToLower() == value.ToLower()))
        {
          _oldcaptions.Add(value);
        }
        if (OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2013)
        {
          value = value?.ToUpper();
        }
        base.Caption = value;
      }
    }

    public GridView GridView
    {
      get { return View as GridView; }
    }

    public string HighlightText
    {
      get { return _highlightText; }
      internal set
      {
        _highlightText = value;

        if (GridView != null)
        {
          // Removing before adding keeps the handler from being attached twice; null or empty text
          // leaves it detached.
          GridView.CustomDrawCell -= OnCustomDrawHighligtText;

          if (!string.IsNullOrEmpty(_highlightText))
          {
            GridView.CustomDrawCell += OnCustomDrawHighligtText;
          }
        }
      }
    }

    public EditorTypes HeaderEditor
    {
      get { return _headerEditor; }
      set
      {
        _headerEditor = value;
        // Sorting is turned off so a header click is not also taken as a sort.
        OptionsColumn.AllowSort = DefaultBoolean.False;

        if (GridView != null)
        {
          GridView.CustomDrawColumnHeader -= OnCustomDrawHeader;
          GridView.MouseDown -= view_MouseDown;

          GridView.CustomDrawColumnHeader += OnCustomDrawHeader;
          GridView.MouseDown += view_MouseDown;
        }
      }
    }

    /// <summary>
    /// Setting Name also binds the column to the field of the same name.
    /// </summary>
    public override string Name
    {
      get => base.Name;
      set
      {
        base.Name = value;
        FieldName = value;
      }
    }

    #endregion

    #endregion

    #region Methods

    private void view_MouseDown(object sender, MouseEventArgs e)
    {
      // Hit-tests the current cursor position. All rows get the negation of AllRowsChecked, so a
      // fully checked column is cleared and any other state becomes fully checked.
      if (e.Clicks == 1 && e.Button == MouseButtons.Left)
      {
        Point p = GridView.GridControl.PointToClient(Control.MousePosition);
        GridHitInfo info = GridView.CalcHitInfo(p);
        if (info.InColumn && info.Column == this)
        {
          bool allRowsChecked = this.AllRowsChecked();
          for (int i = 0; i < GridView.DataRowCount; i++)
          {
            GridView.SetRowCellValue(i, info.Column, !allRowsChecked);
          }
        }
      }
    }

    private void OnCustomDrawHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
    {
      if (e.Column == this)
      {
        EditorTypes editor = this.HeaderEditor;

        if (editor == EditorTypes.CheckBox)
        {
          this.DrawRepositoryItem(e, new RepositoryItemCheckEdit());
        }
      }
    }

    /// <summary>
    /// Non-bool values, including null, are skipped, so a column of nulls or a view with no rows
    /// counts as all checked.
    /// </summary>
    private bool AllRowsChecked()
    {
      for (int i = 0; i < GridView.DataRowCount; i++)
      {
        object value = GridView.GetRowCellValue(i, this);
        if ((value is bool) && !((bool)value))
        {
          return false;
        }
      }
      return true;
    }

    internal void AddCustomImage(string property, ImageAlignment alignment)
    {
      _customImage = new Tuple<string, ImageAlignment>(property, alignment);

      GridView.CustomDrawCell -= OnCustomDrawImage;
      GridView.CustomDrawCell += OnCustomDrawImage;
    }

    private void OnCustomDrawHighligtText(object sender, RowCellCustomDrawEventArgs e)
    {
      if (e.Handled)
      {
        return;
      }

      if (e.Column == this)
      {
        // Case-sensitive search; only the first match is passed on to be coloured.
        int matchStartIndex = e.DisplayText.IndexOf(HighlightText);
        if (matchStartIndex >= 0)
        {
          Color highlightColour = OutlookAppConfig.CurrentStyle.GetSearchHighligtColor();
          // The base text is forced to black so that it contrasts with the highlight colour.
          e.Appearance.ForeColor = Color.Black;

          XPaint.Graphics.DrawMultiColorString(e.Cache, e.Bounds, e.DisplayText, HighlightText, e.Appearance, Color.Black, highlightColour, false, matchStartIndex);
          e.Handled = true;
        }
      }
    }

    private void OnCustomDrawImage(object sender, RowCellCustomDrawEventArgs e)
    {
      if (e.Handled || _customImage == null)
      {
        return;
      }

      if (e.Column == this)
      {
        // The property is found by reflection on the row's runtime type on every draw; a missing
        // property or non-Image value leaves the cell to default drawing.
        object row = GridView.GetRow(e.RowHandle);
        if (row != null)
        {
          string propertyName = _customImage.Item1;
          ImageAlignment alignment = _customImage.Item2;

          PropertyInfo property = row.GetType().GetProperty(propertyName);
          Image image = property != null ? property.GetValue(row, null) as Image : null;
          string value = e.DisplayText ?? string.Empty;

          if (image != null)
          {
            int left = e.Bounds.X;
            int top = e.Bounds.Y;
            int width = e.Bounds.Width;

            // Image size follows the DPI scale factors, e.g. a 16 px image at 1.5 becomes 24 px; a
            // resized thumbnail is made only when the size changes and is disposed after drawing.
            int ImgWidth = (int)Math.Round(image.Width * ControlScaling.ScaleFactorWidth);
            int ImgHeight = (int)Math.Round(image.Height * ControlScaling.ScaleFactorHeight);
            Image thumbnail = null;
            if (ImgWidth != image.Width || ImgHeight != image.Height)
            {
              thumbnail = image.GetThumbnailImage(ImgWidth, ImgHeight, null, IntPtr.Zero);
              image = thumbnail;
            }
            int padding = (int)Math.Round(4f * ControlScaling.ScaleFactorWidth);
            // Example: width 100, image 24, padding 6 gives text width 70; Left puts the image at
            // left and the text at left+30, while Right puts the text at left and the image at
            // left+70.
            int textWidth = e.Bounds.Width - ImgWidth - padding;
            int textLeft = alignment == Grid.ImageAlignment.Left ? left + ImgWidth + padding : left;
            int imageLeft = alignment == Grid.ImageAlignment.Left ? left : left + width - ImgWidth - padding;

            Rectangle textBounds = new Rectangle(textLeft, top, textWidth, e.Bounds.Height);
            Rectangle imgageBound = new Rectangle(imageLeft, top, ImgWidth, ImgHeight);

            e.Cache.Graphics.DrawImage(image, imgageBound);
            thumbnail?.Dispose();

            StringFormat textFromat = e.Appearance.TextOptions.GetStringFormat();
            textFromat.Trimming = StringTrimming.EllipsisCharacter;
            textFromat.FormatFlags = StringFormatFlags.NoWrap;
            // Only right alignment is trimmed by hand; the left case relies on the StringFormat's
            // ellipsis trimming.
            if (alignment == Grid.ImageAlignment.Right)
            {
              value = Trim(value, e.Appearance.Font, textWidth);
            }
            e.Appearance.DrawString(e.Cache, value, textBounds, e.Appearance.Font, textFromat);
            e.Handled = true;
          }
        }
      }
    }

    /// <summary>
    /// Drops characters from the end until the text plus "..." fits the width, which is first
    /// raised to at least the width of "..." itself; text that already fits is returned unchanged.
    /// </summary>
    private string Trim(string value, Font font, int width)
    {
      if (width < TextRenderer.MeasureText("...", font).Width)
      {
        width = TextRenderer.MeasureText("...", font).Width;
      }

      if (TextRenderer.MeasureText(value, font).Width > width)
      {
        while (TextRenderer.MeasureText(value + "...", font).Width > width)
        {
          value = value.Substring(0, value.Length - 1);
        }
        return value + "...";
      }
      return value;
    }

    #endregion
  }
}
