using System;
using System.Diagnostics;
using PrineNex.Common.Exceptions;

namespace PrineNex.Common.Telemetry
{
    /// <summary>
    /// Writes errors to the application's event log source; where that log cannot be written,
    /// the report goes to the trace listeners.
    /// </summary>
    public static class EventLogger
    {
        public static void WriteEntry(Exception exception)
        {
            string message = ExceptionFormatter.Format(exception);
            try
            {
                EventLog.WriteEntry(AppConfig.ApplicationName, message, EventLogEntryType.Error);
            }
            catch (Exception)
            {
                Trace.TraceError(message);
            }
        }
    }
}
