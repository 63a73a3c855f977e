/*
 * Document manager that registers the kanban registrator for the widget view, so that view builds
 * its host, documents and containers from the kanban types. It also gives the kanban code three
 * helpers that work on its owner control or a document's control: a screen-visibility test for
 * documents, removal of the owner from the animator, and a forced host layout.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils.Drawing.Animation;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Widget;

namespace PrineNex.Common.Windows.Controls.Kanban    
{
    public class IQKanbanDocumentManager : DocumentManager
    {
        public IQKanbanDocumentManager()
        {
        }

        public IQKanbanDocumentManager(IContainer container) : base(container)
        {
        }

        protected override void RegisterViews()
        {
            base.RegisterViews();
            RegisterView<IQKanbanRegistrator>(ViewType.Widget);
        }

        internal Boolean IsDocumentVisible(IQKanbanDocument document)
        {
            Int32 index = document.StackGroup.Items.IndexOf(document);
            // The first ten documents of a column count as visible without any screen check; e.g.
            // index 3 returns true at once.
            if (index < 10)
                return true;

            Boolean isHandleCreated = document.Control.IsHandleCreated;
            var screenBounds = Screen.FromControl(document.Control).Bounds;

            var controlBounds = document.Control.RectangleToScreen(document.Control.Bounds);
            // Past that, a negative screen X or Y rules the document out; otherwise it is visible
            // when its rectangle overlaps the bounds of the screen it is on.
            if (controlBounds.Y < 0 || controlBounds.X < 0) return false;

            return screenBounds.IntersectsWith(controlBounds);
        }

        internal void RemoveAnimation()
        {
            ISupportXtraAnimation control = GetOwnerControl() as ISupportXtraAnimation;
            if (control != null)
            {
                XtraAnimator.RemoveObject(control);
            }
        }

        internal void UpdateLayout()
        {
            IQKanbanHost host = GetOwnerControl() as IQKanbanHost;
            if (host != null)
            {
                // OnLayoutBase runs the base layout even when the host's own OnLayout override
                // would skip it.
                host.OnLayoutBase();
            }
        }
    }
}
