using System;
using System.Drawing;

namespace PrineNex.Common.Helpers
{
    /// <summary>
    /// A business object a trace refers to, as the timeline shows it: its key, kind, name, an
    /// additional text and an image.
    /// </summary>
    public class BusinessObjectRelation
    {
        public Guid ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the kind of object, for example the name of a <c>BorTypes</c> member.
        /// </summary>
        public string Type { get; set; }

        public string ObjectName { get; set; }

        public string AddInfo { get; set; }

        public Image Image { get; set; }
    }
}
