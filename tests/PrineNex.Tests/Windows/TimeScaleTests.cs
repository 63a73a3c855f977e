using System;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Windows.Utils;
using Xunit;

namespace PrineNex.Tests.Windows
{
    public class TimeScaleTests
    {
        // Job 9: the time scale picks its rows from the visible span; bars snap one unit finer.
        [Fact]
        public void TimeScaleRowsFollowTheVisibleSpan()
        {
            TimeScaleRow top = new TimeScaleRow(), bottom = new TimeScaleRow();
            DateTime start = new DateTime(2024, 1, 1);

            TimeScaleUtils.LocalizeTimeScale(top, bottom, start, start.AddDays(10));
            Assert.Equal(TimeUnit.Quarter, top.TimeUnit);
            Assert.Equal("MMM yyyy", top.DisplayFormat);
            Assert.Equal(TimeUnit.Week, bottom.TimeUnit);

            TimeScaleUtils.LocalizeTimeScale(top, bottom, start, start.AddDays(200));
            Assert.Equal(TimeUnit.Year, top.TimeUnit);
            Assert.Equal("yyyy", top.DisplayFormat);
            Assert.Equal(TimeUnit.Quarter, bottom.TimeUnit);

            Assert.Equal(TimeUnit.HalfHour, TimeScaleUtils.GetTimeSnapUnit(TimeUnit.Hour));
            Assert.Throws<NotImplementedException>(() => TimeScaleUtils.GetTimeSnapUnit(TimeUnit.Minute));
        }
    }
}
