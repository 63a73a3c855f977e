using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PrineNex.Common.Telemetry
{
    /// <summary>
    /// Usage telemetry of the user interface: how long views take to show. The timings are kept
    /// per view name in this process (count, total and last) and written to the trace; nothing is
    /// sent anywhere.
    /// </summary>
    public static class ApplicationInsights
    {
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<string, FormViewStatistics> Views = new Dictionary<string, FormViewStatistics>();

        /// <summary>
        /// Records that the view with the name took the time to show.
        /// </summary>
        public static void TrackFormView(string name, TimeSpan loadingTime)
        {
            string key = name ?? string.Empty;
            lock (SyncRoot)
            {
                FormViewStatistics statistics;
                if (!Views.TryGetValue(key, out statistics))
                {
                    statistics = new FormViewStatistics();
                    Views.Add(key, statistics);
                }

                statistics.Count++;
                statistics.Total += loadingTime;
                statistics.Last = loadingTime;
            }

            Trace.WriteLine(string.Format("FormView {0}: {1:0} ms", key, loadingTime.TotalMilliseconds), "ApplicationInsights");
        }

        /// <summary>
        /// Gets the timings recorded for the view, or null when it was never tracked.
        /// </summary>
        public static FormViewStatistics GetFormViewStatistics(string name)
        {
            lock (SyncRoot)
            {
                FormViewStatistics statistics;
                return Views.TryGetValue(name ?? string.Empty, out statistics) ? statistics : null;
            }
        }
    }

    /// <summary>
    /// How often a view was shown and how long it took.
    /// </summary>
    public class FormViewStatistics
    {
        public int Count { get; internal set; }

        public TimeSpan Total { get; internal set; }

        public TimeSpan Last { get; internal set; }
    }
}
