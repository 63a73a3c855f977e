/*
 * Registrator that tells the widget view which classes to build: the standard widget painter, view
 * info and hit info, but kanban documents, containers and host. Documents can only be made from
 * IQKanbanDocumentUserControl controls; any other control throws ArgumentException.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Widget;

namespace PrineNex.Common.Windows.Controls.Kanban
{
    public class IQKanbanRegistrator : BaseRegistrator
    {
        public IQKanbanRegistrator() : base(null)
        {
        }

        public IQKanbanRegistrator(WidgetView view) : base(view)
        {
        }

        public override BaseViewPainter CreatePainter()
        {
            return new WidgetViewPainter(this.View as WidgetView);
        }

        public override BaseViewInfo CreateViewInfo()
        {
            return new WidgetViewInfo(this.View as WidgetView);
        }

        public override BaseViewHitInfo CreateHitInfo()
        {
            return new WidgetViewHitInfo(this.View as WidgetView);
        }

        public override BaseDocument CreateDocument(Control control)
        {
            var userControl = control as IQKanbanDocumentUserControl;
            if (!(control is IQKanbanDocumentUserControl))
            {
                throw new ArgumentException("Control not type of IQKanbanDocumentUserControl");
            }

            // The view's document properties are passed cast as IDocumentProperties, so properties
            // of another type arrive as null.
            return new IQKanbanDocument(userControl, this.View.DocumentProperties as IDocumentProperties);
        }

        protected override Create Register()
        {
            // The factory binds each new registrator to the view it is given; a view that is not a
            // WidgetView yields a registrator whose view is null.
            return view => new IQKanbanRegistrator(view as WidgetView);
        }

        public override DocumentContainer CreateDocumentContainer(BaseDocument document)
        {
            return new IQKanbanWidgetContainer(document);
        }

        public override Control CreateDocumentsHost(IDocumentsHostOwner owner)
        {
            return new IQKanbanHost(owner);
        }
    }
}
