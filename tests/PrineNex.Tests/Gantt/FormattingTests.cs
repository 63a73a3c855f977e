using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using PrineNex.Common.Internal.Drawing;
using PrineNex.Common.Util;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    public class FormattingTests
    {
        // Job 10: dates with quarters and weeks, durations by parts, percentages, and colours
        // in other colour spaces.
        [Fact]
        public void DatesDurationsPercentagesAndColoursAreFormatted()
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            string quarter = string.Format(ExtendedDateTimeFormatInfo.GetInstance(invariant), "{0:yyyy-MM-dd QQ}", new DateTime(2024, 5, 2));
            Assert.StartsWith("2024-05-02 ", quarter);
            Assert.EndsWith("2 2024", quarter);

            string duration = string.Format(ExtendedTimeSpanFormatInfo.GetInstance(invariant), "{0:f}", new TimeSpan(1, 2, 3, 4));
            Assert.Equal("01:02:03:04", duration);

            FloatPercentConverter percent = new FloatPercentConverter();
            Assert.Equal(0.45f, (float)percent.ConvertFrom(null, invariant, "45 %"), 3);
            Assert.Equal("45 %", percent.ConvertTo(null, invariant, 0.45f, typeof(string)));

            HSLColor blue = HSLColor.Parse("170, 255, 128");
            Assert.Equal(Color.FromArgb(1, 1, 255).ToArgb(), blue.ToColor().ToArgb(), new ArgbTolerance(2));
            Assert.Throws<ArgumentException>(() => HSLColor.Parse("1, 2"));
        }

        private class ArgbTolerance : System.Collections.Generic.IEqualityComparer<int>
        {
            private readonly int _tolerance;

            public ArgbTolerance(int tolerance)
            {
                _tolerance = tolerance;
            }

            public bool Equals(int x, int y)
            {
                Color a = Color.FromArgb(x), b = Color.FromArgb(y);
                return Math.Abs(a.R - b.R) <= _tolerance && Math.Abs(a.G - b.G) <= _tolerance && Math.Abs(a.B - b.B) <= _tolerance;
            }

            public int GetHashCode(int obj)
            {
                return 0;
            }
        }
    }
}
