/*
 * Widget host for the kanban view that holds back resize and layout passes until it sits inside a
 * kanban chart that has at least one document and its layout is not suspended. The chart is found
 * by walking up the parent chain, and OnLayoutBase lets callers force a base layout past that
 * guard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.Widget;

namespace PrineNex.Common.Windows.Controls.Kanban    
{
    public class IQKanbanHost : WidgetsHost
    {
        private IQKanbanChart _kanbanChart;
        private Dictionary<Control, bool> _widgets;

        public IQKanbanHost(IDocumentsHostOwner owner) : base(owner)
        {
            this.DrawWidget = true;
        }

        public IQKanbanChart KanbanChart
        {
            get
            {
                // The search starts at the host itself; a found chart is cached, while a miss is
                // retried on every access.
                return _kanbanChart ?? (_kanbanChart = FindControl<IQKanbanChart>(this));
            }
        }

        public bool DrawWidget { get; set; }  

        public Dictionary<Control, bool> Widgets
        {
            get { return _widgets ?? (_widgets = new Dictionary<Control, bool>()); }
        }

        private T FindControl<T>(Control parent) where T : Control
        {
            if (parent is T)
            {
                return parent as T;
            }

            // Recursion stops at the first control of type T, or returns null after the topmost
            // parent.
            return parent != null ? FindControl<T>(parent.Parent) : null;
        }

        protected override void OnResize(EventArgs eventargs)
        {
            if (KanbanChart != null && KanbanChart.Documents.Count > 0 && !this.GetLayoutSuspended())
            {
                base.OnResize(eventargs);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (KanbanChart != null && KanbanChart.Documents.Count > 0 && !this.GetLayoutSuspended())
            {
                base.OnLayout(levent);
            }
        }


        protected internal void OnLayoutBase()
        {
            base.OnLayout(new LayoutEventArgs(this, String.Empty));
        }
    }
}
