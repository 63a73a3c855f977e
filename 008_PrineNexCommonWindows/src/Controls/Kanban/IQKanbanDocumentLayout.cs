/*
 * Holds the layout settings that the stack groups read when they build each kanban document:
 * content types, content and header heights, and a view type whose changes are passed on to
 * subscribers.
 */
using System;

namespace PrineNex.Common.Windows.Controls.Kanban
{
    public class IQKanbanDocumentLayout
    {
        private KanbanViewTypes _viewType;

        public Type ContentType { get; set; }

        public Type MaximizedContentType { get; set; }

        public Int32 ContentHeight { get; set; }

        public Int32 HeaderHeight { get; set; }

        public KanbanViewTypes ViewType
        {
            get { return _viewType; }
            set
            {
                // Assigning the current value again raises nothing; only a real change reaches
                // ViewTypeChanged, which gets the new value.
                if (_viewType!=value)
                {
                    _viewType = value;
                    if (ViewTypeChanged!=null)
                    {
                        ViewTypeChanged(value);
                    }
                }
            }
        }

        public delegate void ViewTypeChangedEventHandler(KanbanViewTypes newViewType);

        public event ViewTypeChangedEventHandler ViewTypeChanged;
    }
}
