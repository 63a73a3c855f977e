using System;
using System.Collections.Generic;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// The primary keys of the business objects being dragged, with their type and an optional
    /// tag (such as the key of their parent).
    /// </summary>
    [Serializable]
    public class DragDropList : List<Guid>
    {
        public Type ObjectType { get; set; }

        public object Tag { get; set; }
    }
}
