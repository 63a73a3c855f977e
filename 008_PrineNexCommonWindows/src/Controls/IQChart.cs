/*
 * Chart control that, on construction, makes the current style's chart color scheme its only
 * palette and gives the legend, axes and default pane a fixed look. The Series list wraps the base
 * chart's series: inserting, removing or clearing items through it makes the same change in
 * base.Series, and each inserted series is passed to SetSeriesStyle. The hosting view is looked up
 * lazily from the form and cached until disposal. Lock and Unlock toggle Enabled, and the resource
 * methods connect print-preview strings to the application's resource manager.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting.Localization;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Chart control using the application's chart style.
    /// </summary>
    public partial class IQChart : ChartControl, IIQControl, IResource
    {
        #region -- Member --

        private IQView _currentView;
        private ObserverList<Series> _series;

        #endregion -- Member --

        #region -- Constructor --

        public IQChart()
        {
            // Clearing first leaves the style's scheme as the only entry in the repository, which
            // PaletteName then selects by its name.
            PaletteRepository.Clear();
            PaletteRepository.Add(
                OutlookAppConfig.CurrentStyle.GetChartColorScheme().Name,
                OutlookAppConfig.CurrentStyle.GetChartColorScheme());
            PaletteName = OutlookAppConfig.CurrentStyle.GetChartColorScheme().Name;

            SetDiagramStyle();
        }

        #endregion -- Constructor --

        #region -- Script Properties --

        #region Series

        public ObserverList<Series> Series
        {
            get
            {

                // The list and its three handlers are created once, on first access. Only changes
                // made through this list reach the chart; series added to base.Series directly
                // never appear in it.
                if (_series == null)
                {
                    _series = new ObserverList<Series>();
                    _series.Inserted += _series_Inserted;
                    _series.Removed += _series_Removed;
                    _series.Cleared += _series_Cleared;
                }

                return _series;
            }
        }

        /// <summary>
        /// Clears the whole base collection, including any series that were added to base.Series
        /// without going through the wrapper list.
        /// </summary>
        void _series_Cleared(object sender, EventArgs args)
        {
            base.Series.Clear();
        }

        void _series_Removed(object sender, ObserverListRemoveEventArgs<Series> e)
        {
            base.Series.Remove(e.Item);
        }

        void _series_Inserted(object sender, ObserverListInsertEventArgs<Series> e)
        {
            // The series is added to the chart before it is styled, so SetSeriesStyle works on a
            // series that already belongs to this chart.
            base.Series.Add(e.Item);
            SetSeriesStyle(e.Item);
        }

        #endregion
        #endregion -- Script Properties --

        #region -- Methods --

        public void SetDiagramStyle()
        {

            // All styling runs inside IQAppDomain.Invoke, the same wrapper the bound rich text box
            // uses when it loads data.
            IQAppDomain.Invoke(() =>
            {

                // Has a diagram be setup ?
                Diagram digram = base.Diagram;
                // If there is no diagram yet, a new XYDiagram is styled and only assigned at the
                // end. An existing diagram of another type still gets the legend styling but skips
                // all axis and pane settings.
                if (digram == null)
                {
                    // setup XYDiagram
                    digram = new XYDiagram();
                }

                #region -- Legende --

                // Setup Legend
                Legend.BackColor = Color.White;
                Legend.Border.Color = Color.FromArgb(150, 150, 150);
                Legend.Direction = DevExpress.XtraCharts.LegendDirection.LeftToRight;
                Legend.AlignmentVertical = LegendAlignmentVertical.BottomOutside;
                Legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;
                // Only the font family changes; the current size is carried over. The axis fonts
                // below follow the same pattern.
                Legend.Font = new Font("Segoe UI", Legend.Font.Size);
                Legend.Antialiasing = true;
                Legend.EquallySpacedItems = false;

                #endregion -- Legende --

                // BeginInit on the chart and on the diagram batches the many property changes.
                // They are closed by EndInit in reverse order at the end of this block.
                if (digram is XYDiagram)
                {
                    ((ISupportInitialize)(this)).BeginInit();
                    ((ISupportInitialize)(digram)).BeginInit();

                    #region -- Axis X --

                    var xyDiagram2D = digram as XYDiagram;
                    xyDiagram2D.AxisX.Visible = true;
                    xyDiagram2D.AxisX.Color = Color.FromArgb(148, 148, 148);
                    xyDiagram2D.AxisX.Tickmarks.MinorVisible = false;
                    xyDiagram2D.AxisX.Tickmarks.Visible = false;
                    xyDiagram2D.AxisX.Label.Font = new Font("Segoe UI", xyDiagram2D.AxisX.Label.Font.SizeInPoints);
                    xyDiagram2D.AxisX.Label.Antialiasing = true;
                    xyDiagram2D.AxisX.Title.Font = new Font("Segoe UI", xyDiagram2D.AxisX.Title.Font.SizeInPoints);

                    #endregion -- Axis X --

                    #region -- Axis Y --

                    xyDiagram2D.AxisY.Visible = true;
                    xyDiagram2D.AxisY.Color = Color.FromArgb(148, 148, 148);
                    xyDiagram2D.AxisY.Tickmarks.MinorVisible = false;
                    xyDiagram2D.AxisY.GridLines.Color = Color.FromArgb(240, 240, 240);
                    xyDiagram2D.AxisY.Label.Font = new Font("Segoe UI", xyDiagram2D.AxisY.Label.Font.SizeInPoints);
                    xyDiagram2D.AxisY.Label.Antialiasing = true;
                    // FixedPoint with Precision 0 shows Y labels as whole numbers, so a value of
                    // 12.7 is displayed as 13.
                    xyDiagram2D.AxisY.NumericOptions.Format = DevExpress.XtraCharts.NumericFormat.FixedPoint;
                    xyDiagram2D.AxisY.NumericOptions.Precision = 0;
                    xyDiagram2D.AxisY.Title.Font = new Font("Segoe UI", xyDiagram2D.AxisY.Title.Font.Size);

                    #endregion -- Axis y --

                    #region -- DefaultPane --

                    // Setup DefaultPane
                    XYDiagramDefaultPane defaultPane = xyDiagram2D.DefaultPane;
                    defaultPane.ScrollBarOptions.BackColor = Color.FromArgb(255, 255, 255);
                    defaultPane.ScrollBarOptions.BarColor = SystemColors.ScrollBar;
                    defaultPane.ScrollBarOptions.BarThickness = 12;
                    defaultPane.ScrollBarOptions.BorderColor = Color.FromArgb(225, 225, 225);
                    defaultPane.ScrollBarOptions.XAxisScrollBarAlignment = DevExpress.XtraCharts.ScrollBarAlignment.Near;
                    defaultPane.ScrollBarOptions.XAxisScrollBarVisible = true;
                    defaultPane.BorderVisible = false;
                    defaultPane.BackColor = Color.White;
                    defaultPane.FillStyle.FillMode = FillMode.Solid;

                    #endregion -- DefaultPane --

                    // set default digram
                    if (Diagram == null)
                        Diagram = digram;

                    ((ISupportInitialize)(digram)).EndInit();
                    ((ISupportInitialize)(this)).EndInit();
                }

            });

        }

        #endregion -- Methods --

        #region -- Implementation of IIQControl --

        /// <summary>Gets a reference to the IQView the control is placed on.</summary>
        [Bindable(false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IQView CurrentView
        {
            get
            {
                // The view is cached after the first successful lookup. While the control is not
                // on an IQView form, each access calls FindForm again and returns null. The cached
                // value is the form's CurrentView, not the form itself.
                if (_currentView == null)
                {
                    var view = FindForm() as IQView;
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        public void Lock()
        {
            // Disabling the control blocks all user interaction with the chart until Unlock is
            // called.
            Enabled = false;
        }
        public void Unlock()
        {
            Enabled = true;
        }

        #endregion -- Implementation of IIQControl --

        #region -- Implementation of IResource --

        public void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            // Sets the shared active preview localizer, so the change affects every print preview
            // in the process, not only this chart.
            PreviewLocalizer.Active = new Localization.IQPreviewLocalizer(resourceManager);
        }

        public void UpdateResourceData(IQResourceManager resourceManager, System.Resources.IResourceWriter writer, string resourcePraefix)
        {
            // Goes through every PreviewStringId name and writes the current localized string only
            // for ids that the resource manager lacks, so existing translations are kept. For
            // example, if one id is missing, the writer receives exactly one entry.
            string[] names = Enum.GetNames(typeof(PreviewStringId));
            foreach (var resId in names)
            {
                if (!resourceManager.Contains(resId))
                {
                    string value = PreviewLocalizer.GetString((PreviewStringId)Enum.Parse(typeof(PreviewStringId), resId));
                    writer.AddResource(resId, value);
                }
            }
        }

        #endregion -- Implementation of IResource --

        #region - IDisposable Support -

        protected override void Dispose(bool disposing)
        {
            // The base chart is disposed first. The context menu strip is then disposed here
            // unless it is already disposed, and the cached view reference is dropped so that
            // CurrentView no longer returns it.
            base.Dispose(disposing);

            if (ContextMenuStrip != null && !ContextMenuStrip.IsDisposed)
                ContextMenuStrip.Dispose();

            _currentView = null;
        }
        #endregion - IDisposable Support -
    }
}
