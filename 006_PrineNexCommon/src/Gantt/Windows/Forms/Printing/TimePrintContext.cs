/*
 * Holds the time interval being printed and a linear time line mapping it onto a given width. The
 * constructor builds the line from the interval. The interval field is internal so the print
 * document can replace it after widening the range.
 */
using System;

namespace PrineNex.Common.Gantt.Windows.Forms.Printing
{
    public class TimePrintContext
    {
        internal  DateTimeInterval _interval;
        private ITimeLine _timeLine;
        public TimePrintContext(DateTimeInterval interval, float width)
        {
            _interval = interval;
            _timeLine = new LinearTimeLine();
            _timeLine.SetTimeInterval(_interval.Start, _interval.End, width);
        }
        public ITimeLine TimeLine
        {
            get { return _timeLine; }
        }
        public DateTime StartTime
        {
            get { return _interval.Start; }
        }
        public DateTime EndTime
        {
            get { return _interval.End; }
        }
    }
}
