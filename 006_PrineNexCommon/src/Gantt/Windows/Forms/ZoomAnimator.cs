/*
 * ZoomAnimator moves a TimeControl from its current visible interval to a target interval through
 * a series of frames, redrawing after each frame and sleeping so that each frame lasts about
 * Interval milliseconds. SetTimeInterval turns on the time line's Adjusting flag while it plays
 * the frames and then puts back the flag's earlier value. CreateIntervalList builds the frames by
 * stepping the start and the duration linearly.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace PrineNex.Common.Gantt.Windows.Forms {
    internal class ZoomAnimator {
        private TimeControl _timeControl;
        private int _interval;

        public ZoomAnimator(TimeControl tc) {
            this._timeControl = tc;
            this.Interval = 50;
        }

        public int Interval {
            get {
                return this._interval;
            }
            set {
                this._interval = value;
            }
        }

        public void SetTimeInterval(DateTime startTime, DateTime endTime) {
            // With zero animation steps, the target interval is applied at once and no frames are
            // built.
            if (this._timeControl.ZoomAnimationSteps == 0) {
                this._timeControl.SetTimeInterval(startTime, endTime);
                return;
            }
            bool adjusting = this._timeControl.TimeLine.Adjusting;
            this._timeControl.TimeLine.Adjusting = true;

            foreach (DateTimeInterval timeInterval in this.CreateIntervalList(
                this._timeControl.FirstVisibleTime, 
                this._timeControl.VisibleDuration, 
                startTime, endTime.Subtract(startTime))) {
                int tickCount = Environment.TickCount;
                this._timeControl.SetTimeInterval(timeInterval.Start, timeInterval.End);
                this._timeControl.Update();

                // The thread sleeps only for what is left of Interval after the frame was set and
                // redrawn, so a slow frame gets no sleep at all.
                int interval = this.Interval - (Environment.TickCount - tickCount);

                if (interval > 0) {
                    Thread.Sleep(interval);
                }
            }
            this._timeControl.TimeLine.Adjusting = adjusting;

        }

        private ICollection<DateTimeInterval> CreateIntervalList(DateTime oldTime, TimeSpan oldDuration, DateTime newTime, TimeSpan newDuration) {
            List<DateTimeInterval> list = new List<DateTimeInterval>();

            long ticks_old_time = oldTime.Ticks;
            long ticks_old_duration = oldDuration.Ticks;
            DateTimeInterval newInterval = new DateTimeInterval(newTime, newDuration);

            long ticks_time_diff = newInterval.Start.Ticks - ticks_old_time;
            long ticks_duration_diff = newInterval.Duration.Ticks - ticks_old_duration;

            // anything to change?
            if (ticks_time_diff == 0L && ticks_duration_diff == 0L) {
                return list;
            }

            // adjust the number of steps
            int steps = this._timeControl.ZoomAnimationSteps + 1;
            float limit = 0.01f;

            // Each count is the change divided by 1% of the old duration, capped at
            // ZoomAnimationSteps+1. For example, with an old duration of 100 h, a start shift of 3
            // h and 9 steps, the cap is 10 and 3/(100*0.01)=3, so the time change needs 3 steps.
            int steps_for_time = Math.Min(steps,(int) (Math.Abs(ticks_time_diff) / (ticks_old_duration * limit)));
            int steps_for_duration = Math.Min(steps, (int) (Math.Abs(ticks_duration_diff) / (ticks_old_duration * limit)));

            steps = Math.Max(1,Math.Max(steps_for_time, steps_for_duration));

            // Integer division truncates the step sizes, but the exact target is added as the last
            // frame, so the rounding error never reaches the end position.
            long ticks_time_steps = ticks_time_diff / steps;
            long ticks_duration_steps = ticks_duration_diff / steps;

            // This loop makes steps-1 intermediate frames. For example, steps=3 gives frames at
            // 1/3 and 2/3 of the change, and then the target frame.
            for (int i = 1; i < steps; i++) {
                ticks_old_time += ticks_time_steps;
                ticks_old_duration += ticks_duration_steps;
                list.Add(new DateTimeInterval(new DateTime(ticks_old_time), new TimeSpan(ticks_old_duration)));
            }

            list.Add( newInterval );

            return list;
        }
    }
}
