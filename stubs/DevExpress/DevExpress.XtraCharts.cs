// Stand-in for the DevExpress.XtraCharts library (namespace DevExpress.XtraCharts and its
// sub-namespaces), which no served package provides. Only the members this product calls: a chart
// control drawing its series as bars on an XY diagram, coloured from the palette named by
// PaletteName, with a legend, axes styling and a pane.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraCharts
{
    public enum LegendDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }

    public enum LegendAlignmentHorizontal { LeftOutside, Left, Center, Right, RightOutside }

    public enum LegendAlignmentVertical { TopOutside, Top, Center, Bottom, BottomOutside }

    public enum NumericFormat { General, Scientific, FixedPoint, Currency, Percent, Number }

    public enum ScrollBarAlignment { Near, Far }

    public enum FillMode { Empty, Solid, Gradient, Hatch }

    public enum ViewType { Bar, Line, Pie, Area, Point }

    /// <summary>A colour pair of a palette.</summary>
    public class PaletteEntry
    {
        public PaletteEntry(Color color, Color color2)
        {
            Color = color;
            Color2 = color2;
        }

        public Color Color { get; set; }

        public Color Color2 { get; set; }
    }

    /// <summary>A named list of colour pairs; series take the entries in turn.</summary>
    public class Palette : List<PaletteEntry>
    {
        public Palette(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void Add(Color color, Color color2)
        {
            Add(new PaletteEntry(color, color2));
        }
    }

    /// <summary>Palettes by name.</summary>
    public class PaletteRepository
    {
        private readonly Dictionary<string, Palette> _palettes = new Dictionary<string, Palette>();

        public Palette this[string name]
        {
            get
            {
                Palette palette;
                return name != null && _palettes.TryGetValue(name, out palette) ? palette : null;
            }
        }

        public string[] PaletteNames
        {
            get { return _palettes.Keys.ToArray(); }
        }

        public void Add(string name, Palette palette)
        {
            _palettes[name] = palette;
        }

        public void Clear()
        {
            _palettes.Clear();
        }
    }

    public class RectangleFillStyle
    {
        public FillMode FillMode { get; set; }
    }

    public class BorderOptions
    {
        public Color Color { get; set; }

        public bool Visibility { get; set; } = true;
    }

    public class Legend
    {
        private readonly BorderOptions _border = new BorderOptions();

        public Color BackColor { get; set; }

        public BorderOptions Border
        {
            get { return _border; }
        }

        public LegendDirection Direction { get; set; }

        public LegendAlignmentHorizontal AlignmentHorizontal { get; set; } = LegendAlignmentHorizontal.RightOutside;

        public LegendAlignmentVertical AlignmentVertical { get; set; }

        public Font Font { get; set; } = new Font("Tahoma", 8.25f);

        public bool Antialiasing { get; set; }

        public bool EquallySpacedItems { get; set; } = true;

        public bool Visible { get; set; } = true;
    }

    public class TickmarksX
    {
        public bool Visible { get; set; } = true;

        public bool MinorVisible { get; set; } = true;
    }

    public class AxisLabel
    {
        public Font Font { get; set; } = new Font("Tahoma", 8.25f);

        public bool Antialiasing { get; set; }
    }

    public class AxisTitle
    {
        public Font Font { get; set; } = new Font("Tahoma", 14f);

        public string Text { get; set; }

        public bool Visible { get; set; }
    }

    public class GridLines
    {
        public Color Color { get; set; }

        public bool Visible { get; set; } = true;
    }

    public class NumericOptions
    {
        public NumericFormat Format { get; set; }

        public int Precision { get; set; } = 2;

        /// <summary>The value as the axis labels show it.</summary>
        public string FormatValue(double value)
        {
            string specifier = Format == NumericFormat.FixedPoint ? "F" : Format == NumericFormat.Currency ? "C" : Format == NumericFormat.Percent ? "P" : Format == NumericFormat.Number ? "N" : "G";
            return value.ToString(specifier + (specifier == "G" ? string.Empty : Precision.ToString(CultureInfo.InvariantCulture)), CultureInfo.CurrentCulture);
        }
    }

    public class Axis
    {
        private readonly TickmarksX _tickmarks = new TickmarksX();
        private readonly AxisLabel _label = new AxisLabel();
        private readonly AxisTitle _title = new AxisTitle();
        private readonly GridLines _gridLines = new GridLines();
        private readonly NumericOptions _numericOptions = new NumericOptions();

        public bool Visible { get; set; } = true;

        public Color Color { get; set; } = Color.Gray;

        public TickmarksX Tickmarks
        {
            get { return _tickmarks; }
        }

        public AxisLabel Label
        {
            get { return _label; }
        }

        public AxisTitle Title
        {
            get { return _title; }
        }

        public GridLines GridLines
        {
            get { return _gridLines; }
        }

        public NumericOptions NumericOptions
        {
            get { return _numericOptions; }
        }
    }

    public class ScrollBarOptions
    {
        public Color BackColor { get; set; }

        public Color BarColor { get; set; }

        public int BarThickness { get; set; } = 10;

        public Color BorderColor { get; set; }

        public ScrollBarAlignment XAxisScrollBarAlignment { get; set; }

        public bool XAxisScrollBarVisible { get; set; }
    }

    public class XYDiagramDefaultPane
    {
        private readonly ScrollBarOptions _scrollBarOptions = new ScrollBarOptions();
        private readonly RectangleFillStyle _fillStyle = new RectangleFillStyle();

        public ScrollBarOptions ScrollBarOptions
        {
            get { return _scrollBarOptions; }
        }

        public bool BorderVisible { get; set; } = true;

        public Color BackColor { get; set; }

        public RectangleFillStyle FillStyle
        {
            get { return _fillStyle; }
        }
    }

    public abstract class Diagram : ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A diagram with an argument axis (X) and a value axis (Y) in one pane.</summary>
    public class XYDiagram : Diagram
    {
        private readonly Axis _axisX = new Axis();
        private readonly Axis _axisY = new Axis();
        private readonly XYDiagramDefaultPane _defaultPane = new XYDiagramDefaultPane();

        public Axis AxisX
        {
            get { return _axisX; }
        }

        public Axis AxisY
        {
            get { return _axisY; }
        }

        public XYDiagramDefaultPane DefaultPane
        {
            get { return _defaultPane; }
        }

        public bool Rotated { get; set; }
    }

    /// <summary>A point of a series: an argument and its value.</summary>
    public class SeriesPoint
    {
        public SeriesPoint(object argument, params double[] values)
        {
            Argument = Convert.ToString(argument, CultureInfo.CurrentCulture);
            Values = values;
        }

        public string Argument { get; private set; }

        public double[] Values { get; private set; }
    }

    public class SeriesPointCollection : List<SeriesPoint>
    {
    }

    public class SeriesLabel
    {
        public Font Font { get; set; } = new Font("Tahoma", 8.25f);

        public bool Antialiasing { get; set; }

        public Color TextColor { get; set; }
    }

    /// <summary>
    /// A series: its points, given directly or read from DataSource by ArgumentDataMember and
    /// ValueDataMembers.
    /// </summary>
    public class Series
    {
        private readonly SeriesPointCollection _points = new SeriesPointCollection();
        private readonly List<string> _valueDataMembers = new List<string>();
        private readonly SeriesLabel _label = new SeriesLabel();

        public Series()
        {
        }

        public Series(string name, ViewType viewType)
        {
            Name = name;
            ViewType = viewType;
        }

        public string Name { get; set; }

        public ViewType ViewType { get; set; }

        public bool Visible { get; set; } = true;

        public object DataSource { get; set; }

        public string ArgumentDataMember { get; set; }

        public List<string> ValueDataMembers
        {
            get { return _valueDataMembers; }
        }

        public SeriesPointCollection Points
        {
            get { return _points; }
        }

        public SeriesLabel Label
        {
            get { return _label; }
        }

        public Color Color { get; set; }

        /// <summary>The points to draw: the data source's rows when it is set, else Points.</summary>
        public List<SeriesPoint> GetPoints()
        {
            IEnumerable rows = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource as IEnumerable;
            if (rows == null || string.IsNullOrEmpty(ArgumentDataMember) || _valueDataMembers.Count == 0)
                return _points.ToList();
            List<SeriesPoint> points = new List<SeriesPoint>();
            foreach (object row in rows)
            {
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(row);
                PropertyDescriptor argument = properties.Find(ArgumentDataMember, false);
                double[] values = _valueDataMembers.Select(m => properties.Find(m, false)).Select(p => p == null || p.GetValue(row) == null ? 0d : Convert.ToDouble(p.GetValue(row), CultureInfo.InvariantCulture)).ToArray();
                points.Add(new SeriesPoint(argument != null ? argument.GetValue(row) : null, values));
            }
            return points;
        }
    }

    public class SeriesCollection : List<Series>
    {
        private readonly ChartControl _chart;

        public SeriesCollection(ChartControl chart)
        {
            _chart = chart;
        }

        public new void Add(Series series)
        {
            base.Add(series);
            _chart.Invalidate();
        }

        public new void Remove(Series series)
        {
            base.Remove(series);
            _chart.Invalidate();
        }

        public new void Clear()
        {
            base.Clear();
            _chart.Invalidate();
        }

        public Series this[string name]
        {
            get { return this.FirstOrDefault(s => s.Name == name); }
        }
    }

    /// <summary>
    /// The chart control: draws its visible series as bars grouped by argument on an XY diagram,
    /// with the value axis labelled by its numeric options, and a legend of the series names.
    /// </summary>
    public class ChartControl : Control, ISupportInitialize
    {
        private readonly PaletteRepository _paletteRepository = new PaletteRepository();
        private readonly SeriesCollection _series;
        private readonly Legend _legend = new Legend();

        public ChartControl()
        {
            _series = new SeriesCollection(this);
            BackColor = Color.White;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public PaletteRepository PaletteRepository
        {
            get { return _paletteRepository; }
        }

        public string PaletteName { get; set; }

        public SeriesCollection Series
        {
            get { return _series; }
        }

        public Legend Legend
        {
            get { return _legend; }
        }

        /// <summary>The diagram; null until one is set (an XY diagram is used for drawing then).</summary>
        public Diagram Diagram { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        /// <summary>The colour the series at the index is drawn with: its own, or the palette's entry.</summary>
        public Color GetSeriesColor(int index)
        {
            Series series = index >= 0 && index < _series.Count ? _series[index] : null;
            if (series != null && !series.Color.IsEmpty)
                return series.Color;
            Palette palette = _paletteRepository[PaletteName];
            if (palette != null && palette.Count > 0)
                return palette[index % palette.Count].Color;
            return new[] { Color.SteelBlue, Color.Orange, Color.SeaGreen, Color.IndianRed }[Math.Max(0, index) % 4];
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            XYDiagram diagram = Diagram as XYDiagram ?? new XYDiagram();
            List<Series> visible = _series.Where(s => s.Visible).ToList();
            List<List<SeriesPoint>> points = visible.Select(s => s.GetPoints()).ToList();
            List<string> arguments = points.SelectMany(p => p).Select(p => p.Argument).Distinct().ToList();
            double max = Math.Max(1, points.SelectMany(p => p).SelectMany(p => p.Values).DefaultIfEmpty(0).Max());
            int legendHeight = _legend.Visible && visible.Count > 0 ? _legend.Font.Height + 6 : 0;
            Rectangle plot = new Rectangle(50, 10, Math.Max(1, ClientSize.Width - 60), Math.Max(1, ClientSize.Height - 40 - legendHeight));
            if (!diagram.DefaultPane.BackColor.IsEmpty)
            {
                using (Brush pane = new SolidBrush(diagram.DefaultPane.BackColor))
                    g.FillRectangle(pane, plot);
            }
            using (Pen axis = new Pen(diagram.AxisX.Color))
            {
                if (diagram.AxisX.Visible)
                    g.DrawLine(axis, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
                if (diagram.AxisY.Visible)
                    g.DrawLine(axis, plot.Left, plot.Top, plot.Left, plot.Bottom);
            }
            for (int tick = 0; tick <= 4; tick++)
            {
                double value = max * tick / 4;
                int y = plot.Bottom - (int)(plot.Height * tick / 4.0);
                g.DrawString(diagram.AxisY.NumericOptions.FormatValue(value), diagram.AxisY.Label.Font, Brushes.Gray, 2, y - 6);
                if (tick > 0 && diagram.AxisY.GridLines.Visible)
                {
                    using (Pen grid = new Pen(diagram.AxisY.GridLines.Color.IsEmpty ? Color.Gainsboro : diagram.AxisY.GridLines.Color))
                        g.DrawLine(grid, plot.Left + 1, y, plot.Right, y);
                }
            }
            if (arguments.Count > 0 && visible.Count > 0)
            {
                int groupWidth = plot.Width / arguments.Count;
                int barWidth = Math.Max(1, (groupWidth - 6) / visible.Count);
                for (int a = 0; a < arguments.Count; a++)
                {
                    g.DrawString(arguments[a] ?? string.Empty, diagram.AxisX.Label.Font, Brushes.Gray, plot.Left + a * groupWidth + 3, plot.Bottom + 3);
                    for (int s = 0; s < visible.Count; s++)
                    {
                        SeriesPoint point = points[s].FirstOrDefault(p => p.Argument == arguments[a]);
                        if (point == null || point.Values.Length == 0)
                            continue;
                        int height = (int)(plot.Height * point.Values[0] / max);
                        using (Brush bar = new SolidBrush(GetSeriesColor(_series.IndexOf(visible[s]))))
                            g.FillRectangle(bar, plot.Left + a * groupWidth + 3 + s * barWidth, plot.Bottom - height, barWidth - 1, height);
                    }
                }
            }
            if (legendHeight > 0)
            {
                int x = 10;
                int y = ClientSize.Height - legendHeight;
                for (int s = 0; s < visible.Count; s++)
                {
                    using (Brush mark = new SolidBrush(GetSeriesColor(_series.IndexOf(visible[s]))))
                        g.FillRectangle(mark, x, y + 3, 10, 10);
                    string name = visible[s].Name ?? string.Empty;
                    g.DrawString(name, _legend.Font, Brushes.Black, x + 14, y);
                    x += 24 + (int)g.MeasureString(name, _legend.Font).Width;
                }
            }
        }
    }
}

namespace DevExpress.XtraCharts.Native
{
    /// <summary>Formats chart values for display.</summary>
    public static class ChartValueFormatter
    {
        public static string Format(double value, NumericOptions options)
        {
            return options.FormatValue(value);
        }
    }
}

namespace DevExpress.XtraCharts.UserDesigner
{
    /// <summary>Shows a chart's settings in a property grid window.</summary>
    public class ChartDesigner
    {
        private readonly ChartControl _chart;

        public ChartDesigner(ChartControl chart)
        {
            _chart = chart;
        }

        public DialogResult ShowDialog()
        {
            using (Form form = new Form())
            {
                form.Text = "Chart Designer";
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = _chart };
                form.Controls.Add(grid);
                return form.ShowDialog();
            }
        }
    }
}

namespace DevExpress.XtraCharts.Design
{
    /// <summary>Edits a list of strings in a text box, one per line.</summary>
    public class StringCollectionEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IEnumerable<string> lines = value as IEnumerable<string>;
            using (Form form = new Form())
            {
                TextBox text = new TextBox { Multiline = true, Dock = DockStyle.Fill, Text = lines != null ? string.Join(Environment.NewLine, lines) : string.Empty };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                if (form.ShowDialog() != DialogResult.OK)
                    return value;
                return text.Lines.Where(l => l.Length > 0).ToList();
            }
        }
    }
}
