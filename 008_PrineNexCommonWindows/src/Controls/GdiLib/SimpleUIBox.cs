/*
 * Lays out and paints rectangular boxes and picks a date scale for a ruler. Margin and SimpleBox
 * define the nested margin, border and content rectangles. Draw fills the content area, outlines
 * the border area and then raises OnDrawContent. UIBox nests boxes, keeping each child's Parent in
 * step with its Components collection and running Update and Draw parent first.
 * DateTimeRulerManager builds seven DateTimeRuler units, each pairing a label function with a step
 * function. FindBestRulerUnit walks them with GetRulerSteps to find one whose labels fit the
 * available width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;
namespace PrineNex.Common.Windows.Controls.GdiLib
{
    public struct Margin
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        /// <summary>
        /// This write-only shortcut sets all four sides to one value.
        /// </summary>
        public int AllBorders
        {
            set
            {
                Left = Top = Right = Bottom=value;
            }
        }
    }
    public class SimpleBox
    {
        public delegate void DrawContent(GraphicsWrapper gw, SimpleBox sb);

        /// <summary>
        /// A transparent BorderColor makes Draw skip the outline.
        /// </summary>
        public Color BorderColor = Color.Black;
        public Border Border;

        public Color BackgroundColor=Color.Transparent;
        public Margin Margin;

        public Brush BackgroundBrush;
        public int X;
        public int Y;
        public int Width;
        public int Height;


        public event DrawContent OnDrawContent;

        /// <summary>
        /// The setter sizes the whole box around a content height. With Border top and bottom of 1
        /// and Margin top and bottom of 1, setting 20 gives a Height of 24. The getter reads the
        /// value back through ContentBox.
        /// </summary>
        public int ContentHeight
        {
            get
            {
                return ContentBox.Height;
            }
            set
            {
                Height = Border.Top + Border.Bottom + Margin.Top + Margin.Bottom;
                Height += value;
            }
        }

        /// <summary>
        /// Works like ContentHeight on the horizontal axis, using the left and right border and
        /// margin.
        /// </summary>
        public int ContentWidth
        {
            get
            {
                return ContentBox.Width;
            }
            set
            {
                Width = Border.Left + Border.Right + Margin.Left + Margin.Right;
                Width += value;
            }
        }

        public Rectangle ContentBox
        {
            get
            {
                return GetContentBox();
            }
        }

        public Rectangle BorderBox
        {
            get
            {
                return GetBorderBox();
            }
        }

        public Size Size
        {
            get
            {
                return new Size(Width, Height);
            }
            set
            {
                Height = value.Height;
                Width = value.Width;
            }
        }

        public Point Location
        {
            get
            {
                return new Point(X, Y);
            }
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        public SimpleBox()
        {
        }

        public SimpleBox(Rectangle r)
            : this(r.Location, r.Size)
        {
        }

        public SimpleBox(Point p, Size s)
            : this(p.X, p.Y, s.Width, s.Height)
        {
        }

        public SimpleBox(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The content box is the outer box inset by the margin and then the border on each side.
        /// For example, X 0, Y 0, 100 x 30 with Margin top and bottom of 1 and no border gives (0,
        /// 1, 100, 28). Large insets can make the size negative.
        /// </summary>
        private Rectangle GetContentBox()
        {
            Point location = Location;
            location.X += Margin.Left + Border.Left;
            location.Y += Margin.Top + Border.Top;

            Size s = Size;
            s.Width -= Margin.Left + Border.Left;
            s.Width -= Margin.Right + Border.Right;

            s.Height -= Margin.Top + Border.Top;
            s.Height -= Margin.Bottom + Border.Bottom;

            return new Rectangle(location, s);
        }

        /// <summary>
        /// Works like the content box but is inset by the margin only, so the border outline sits
        /// between the margin and the content.
        /// </summary>
        private Rectangle GetBorderBox()
        {
            Point location = Location;
            location.X += Margin.Left;
            location.Y += Margin.Top;

            Size s = Size;
            s.Width -= Margin.Left;
            s.Width -= Margin.Right;

            s.Height -= Margin.Top;
            s.Height -= Margin.Bottom;

            return new Rectangle(location, s);
        }

        public Rectangle GetBoundingBox()
        {
            return new Rectangle(Location, Size);
        }

        public virtual void Update(GraphicsWrapper gw)
        {
        }

        /// <summary>
        /// BackgroundBrush is used only when BackgroundColor is Transparent; with both a colour and
        /// a brush set, no background is filled. The fill, the border and the content callback run
        /// in that order, so the callback paints on top.
        /// </summary>
        public virtual void Draw(GraphicsWrapper gw)
        {
            if (BackgroundColor != Color.Transparent)
            {
                if (BackgroundBrush == null)
                {
                    using (SolidBrush sb = new SolidBrush(BackgroundColor))
                    {
                        gw.g.FillRectangle(sb, ContentBox);
                    }
                }
            }
            else if (BackgroundBrush != null)
            {
                gw.g.FillRectangle(BackgroundBrush, ContentBox);
            }

            if (BorderColor != Color.Transparent)
            {
                using (Pen p = new Pen(BorderColor))
                {
                    gw.g.DrawRectangle(p, BorderBox);
                }
            }

            if (OnDrawContent != null)
            {
                OnDrawContent.Invoke(gw, this);
            }
        }
    }

    internal class UIBox : SimpleBox
    {
        public UIBox Parent { get; private set; }
        public ObservableCollection<UIBox> Components = new ObservableCollection<UIBox>();

        public UIBox()
            : base()
        {
            Components.CollectionChanged += Components_CollectionChanged;
        }

        private void Components_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace events carry both lists, so the new item gains this parent and the old one
            // loses it. Clear raises Reset without OldItems, so children removed that way keep
            // their Parent.
            if (e.NewItems != null)
            {
                foreach (UIBox c in e.NewItems)
                {
                    c.Parent = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (UIBox c in e.OldItems)
                {
                    c.Parent = null;
                }
            }
        }

        /// <summary>
        /// The parent is painted before its children, and children in collection order, so later
        /// children draw over earlier ones.
        /// </summary>
        public override void Draw(GraphicsWrapper gw)
        {
            base.Draw(gw);
            foreach (UIBox c in Components)
            {
                c.Draw(gw);
            }
        }

        public override void Update(GraphicsWrapper gw)
        {
            base.Update(gw);
            foreach (UIBox c in Components)
            {
                c.Update(gw);
            }
        }
    }

    public class DateTimeRulerManager
    {
        List<DateTimeRuler> rulerList = new List<DateTimeRuler>();
        public int RulerTextMargin { get; set; }

        private void InitDateTimeFormats()
        {
            // Captured by the week-of-year label, so labels follow the calendar of the culture
            // that was current when the manager was built.
            System.Globalization.CultureInfo cul = System.Globalization.CultureInfo.CurrentCulture;

            DateTimeRuler rulerShortWeek = new DateTimeRuler(DateTimeRuler.RulerUnit.ShortWeekDay);
            rulerShortWeek.ToStringFunc = (d) =>
            {
                return d.ToString("ddd");
            };
            rulerShortWeek.NextDateFunc = (d) =>
            {
                return d.AddDays(1);
            };

            DateTimeRuler rulerWeek = new DateTimeRuler(DateTimeRuler.RulerUnit.WeekDay);

            rulerWeek.ToStringFunc = (d) =>
            {
                return d.ToString("dddd");
            };
            rulerWeek.NextDateFunc = (d) =>
            {
                return d.AddDays(1);
            };

            DateTimeRuler rulerWeekOfYear = new DateTimeRuler(DateTimeRuler.RulerUnit.WeekOfYear);

            rulerWeekOfYear.ToStringFunc = (d) =>
            {
                // Week 1 is the first week with four or more days in the year, with weeks starting
                // on Monday; the label is "W " followed by that number.
                int week = cul.Calendar.GetWeekOfYear(d, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
                return "W " + week;
            };

            rulerWeekOfYear.NextDateFunc = (d) =>
            {
                // Any day other than Monday advances to the next Monday, so from a Wednesday the
                // first step is five days. From a Monday the step is a full week.
                if (d.DayOfWeek != DayOfWeek.Monday)
                {
                    for (; d.DayOfWeek != DayOfWeek.Monday; d = d.AddDays(1))
                    {
                    }
                }
                else
                {
                    d = d.AddDays(7);
                }
                return d;
            };

            DateTimeRuler rulerMonthShort = new DateTimeRuler(DateTimeRuler.RulerUnit.MonthShort);
            rulerMonthShort.ToStringFunc = (d) =>
            {
                return d.ToString("MMM");
            };

            rulerMonthShort.NextDateFunc = (d) =>
            {
                // Rebuilding the date drops the time of day. AddMonths clamps the day, so 31
                // January becomes the last day of February.
                return new DateTime(d.Year, d.Month, d.Day).AddMonths(1);
            };

            DateTimeRuler rulerMonth = new DateTimeRuler(DateTimeRuler.RulerUnit.Month);
            rulerMonth.ToStringFunc = (d) =>
            {
                return d.ToString("MMMM");
            };

            rulerMonth.NextDateFunc = (d) =>
            {
                return new DateTime(d.Year, d.Month, d.Day).AddMonths(1);
            };

            DateTimeRuler rulerQuarter = new DateTimeRuler(DateTimeRuler.RulerUnit.Quarter);
            rulerQuarter.ToStringFunc = (d) =>
            {
                // Months 1 to 3 give 1, months 4 to 6 give 2, and so on.
                int quarter = ((d.Month - 1) / 3) + 1;
                return "Q " + quarter;
            };

            // Moves by quarter: Q1 becomes 1 April, Q2 1 July, Q3 1 October, Q4 1 January of
            // the next year.
            rulerQuarter.NextDateFunc = (d) =>
            {
                // The result is always the first day of a month, so a start date in the middle of
                // a quarter aligns every later step to quarter boundaries.
                int quarter = ((d.Month - 1) / 3) + 1;
                if (quarter < 4)
                {
                    return new DateTime(d.Year, quarter * 3 + 1, 1);
                }
                else
                {
                    return new DateTime(d.Year + 1, 1, 1);
                }
            };

            DateTimeRuler rulerYear = new DateTimeRuler(DateTimeRuler.RulerUnit.Year);
            rulerYear.ToStringFunc = (d) =>
            {
                return d.ToString("yyyy");
            };

            rulerYear.NextDateFunc = (d) =>
            {
                // The result is always the next 1 January, with month, day and time dropped.
                return new DateTime(d.Year, 1, 1).AddYears(1);
            };

            // The list runs from years down to days. FindBestRulerUnit keeps the last ruler that
            // fits, so later entries win.
            rulerList.Add(rulerYear);
            rulerList.Add(rulerQuarter);
            rulerList.Add(rulerMonthShort);
            rulerList.Add(rulerMonth);
            rulerList.Add(rulerWeekOfYear);
            rulerList.Add(rulerShortWeek);
            rulerList.Add(rulerWeek);
        }

        public DateTimeRulerManager()
        {
            InitDateTimeFormats();
            RulerTextMargin = 3;
        }

        public DateTimeRuler FindBestRulerUnit(GraphicsWrapper gw,DateTime start, DateTime end, int maxElementsCount, int maxWidth)
        {
            // This is integer division: 600 px for 10 elements gives 60 px per step. A
            // maxElementsCount of 0 throws DivideByZeroException.
            int minimumStepWidth = maxWidth / maxElementsCount;

            // Year is returned when no ruler fits.
            DateTimeRuler bestRuler = rulerList[0];
            int maxTextWidth=0;
            int steps = 0;
            foreach (DateTimeRuler ruler in rulerList)
            {
                ruler.TextMargin = RulerTextMargin;
                ruler.StartDate = start;
                ruler.EndDate = end;
                // Asking for one step more than allowed lets a range that needs too many steps
                // show up as steps > maxElementsCount. The ruler's own dates and margin are
                // overwritten on every call.
                ruler.GetRulerSteps(gw, ruler, maxElementsCount + 1, out steps,out maxTextWidth);
                // Example with 60 px per step: a ruler whose widest label is 45 px and which needs
                // 8 steps qualifies. The loop carries on, so a finer qualifying ruler later in the
                // list replaces it.
                if (maxTextWidth < minimumStepWidth && steps <= maxElementsCount)
                {
                    bestRuler = ruler;
                }
                
            }
            return bestRuler;
        }
    }

    public class DateTimeRuler
    {
        public enum RulerUnit
        {
            ShortWeekDay,
            WeekDay,
            WeekOfYear,
            MonthShort,
            Month,
            Quarter,
            Year
        }
        public Func<DateTime, string> ToStringFunc;
        public Func<DateTime, DateTime> NextDateFunc;
        public DateTime StartDate;
        public DateTime EndDate;
        public string Name { get; set; }
        public int TextMargin { get; set; }

        public RulerUnit CurrentRulerUnit { get; set; }

        public DateTimeRuler(RulerUnit unit)
        {
            CurrentRulerUnit = unit;
            Name = CurrentRulerUnit.ToString();
        }

        /// <summary>
        /// Walks from StartDate with NextDateFunc until EndDate is reached or maxSteps are counted,
        /// measuring each label with the default format in a 1000 x 1000 area. A start on or after
        /// EndDate yields 0 steps and a width of 0. Labels and steps come from the ruler argument,
        /// and dates from this instance.
        /// </summary>
        public void GetRulerSteps(GraphicsWrapper gw, DateTimeRuler ruler, int maxSteps, out int steps, out int maxTextWidth)
        {
            steps = 0;
            DateTime activeDate =StartDate;
            maxTextWidth = 0;
            RectangleF r = new RectangleF(0, 0, 1000, 1000);
            while (steps < maxSteps && activeDate < EndDate)
            {
                string t =ruler.ToStringFunc(activeDate);
                int w = (int)gw.MeasureText(t, r,gw.DefaultStringFormat).Width;
                if (w > maxTextWidth)
                {
                    maxTextWidth = w;
                }
                steps++;
                activeDate = ruler.NextDateFunc(activeDate);
            }
            
        }
    }

}
