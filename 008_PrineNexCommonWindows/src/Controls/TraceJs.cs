using System;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// One entry of a change history as the timeline shows it: what was done (a localized text
    /// with {tBo} and {tVal} placeholders), when, by whom and in which project.
    /// </summary>
    public class TraceJs
    {
        public string ActionLocalized { get; set; }

        public DateTime ActionDateTime { get; set; }

        public Guid ChangedById { get; set; }

        public Guid ProjectId { get; set; }

        /// <summary>
        /// Gets or sets whether the entry offers a delete action.
        /// </summary>
        public bool ShowDelete { get; set; }

        /// <summary>
        /// Gets or sets the values for the placeholders of <see cref="ActionLocalized"/>.
        /// </summary>
        public ReplaceValues ReplValues { get; set; }
    }

    /// <summary>
    /// The values put into the placeholders of a trace text: tBo is the key of the business
    /// object the trace names, tVal a plain value.
    /// </summary>
    public class ReplaceValues
    {
        public string tBo { get; set; }

        public string tVal { get; set; }
    }
}
