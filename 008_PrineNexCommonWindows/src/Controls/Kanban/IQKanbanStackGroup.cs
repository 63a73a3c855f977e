/*
 * A kanban column that keeps its widget documents in step with a list of business objects, read by
 * reflection from the property named by the chart's StackGroupItemsMember. Changes to Items are
 * copied into that list by Items_CollectionChanged, while LoadItems, RefreshItem and Filter raise
 * IsLoading across all columns so their own changes are not copied back. RefreshItems is the full
 * resync: it refreshes inner items matching the chart's filter text, drops documents whose object
 * has left the list, then filters and restores the list order.
 */
namespace PrineNex.Common.Windows.Controls.Kanban    
{
    using DevExpress.XtraBars.Docking2010.Base;
    using DevExpress.XtraBars.Docking2010.Views.Widget;
    using PrineNex.Common.Collections.Generics;
    using PrineNex.Common.Data.BusinessObjects;
    using PrineNex.Common.Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public class IQKanbanStackGroup : StackGroup
    {
        private Boolean _isLayoutChangeRestricted = false;
        internal Boolean _isLoading;
        private IObserverList _innerItems;

        public IQKanbanStackGroup(IQKanbanChart parent, BusinessObject innerBusinessObject)
        {
            this.KanbanChart = parent;
            this.InnerBusinessObject = innerBusinessObject;
            this.ItemsMember = parent.StackGroupItemsMember;
            // Every later change to Items passes through Items_CollectionChanged, which ignores it
            // while IsLoading is set.
            this.Items.CollectionChanged += Items_CollectionChanged;
        }

        protected override bool IsLayoutChangeRestricted
        {
            get
            {
                // Restricted when the loading flag set by IsLoading is on or the base class
                // restricts layout changes itself.
                return _isLayoutChangeRestricted || base.IsLayoutChangeRestricted;
            }
        }

        protected IQKanbanChart KanbanChart { get; private set; }

        protected String ItemsMember { get; private set; }

        public BusinessObject InnerBusinessObject { get; private set; }

        /// <summary>
        /// Setting this flag sets it on every column of the chart and marks each as layout-change
        /// restricted. Clearing the flag lifts that restriction again.
        /// </summary>
        internal Boolean IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                foreach (IQKanbanStackGroup stackGroup in this.KanbanChart.StackGroups)
                {
                    stackGroup._isLoading =  value;
                    stackGroup._isLayoutChangeRestricted = value;
                }
            }
        }

        public IObserverList InnerItems
        {
            get
            {
                // Resolved once by reflection: the property named ItemsMember is read from
                // InnerBusinessObject; a value that is not an IObserverList leaves the cache null,
                // so the lookup repeats on the next access.
                if (_innerItems == null) 
                {
                    PropertyInfo propInfo = this.InnerBusinessObject.GetType().GetProperty(ItemsMember);
                    _innerItems = propInfo.GetValue(this.InnerBusinessObject, null) as IObserverList;
                }
                return _innerItems;
            }
        }

        private void Items_CollectionChanged(CollectionChangedEventArgs<Document> ea)
        {
            // Changes made while loading or disposing are ignored, so programmatic loads never
            // write back into the business list.
            if (this.IsDisposing || this.IsLoading) return;
            try
            {
                // Animation stays suspended for the whole handler and is resumed in finally, also
                // on the early return for a non-kanban control and for EmptyDocument placeholders,
                // which are otherwise skipped.
                KanbanChart.SuspendAnimation();

                if (!(ea.Element is EmptyDocument))
                {
                    IQKanbanDocumentUserControl user = ea.Element.Control as IQKanbanDocumentUserControl;
                    if (user == null) return;
                    BusinessObject bus = user.BusinessObject;

                    // Read after the change, so for an added document it is the document's new
                    // index in Items.
                    int newPosition = this.Items.IndexOf(ea.Element);
                    switch (ea.ChangedType)
                    {
                        case CollectionChangedType.ElementAdded:

                            //nur hinzufügen, wenn es noch nicht existiert
                            if (!InnerItems.Contains(bus))
                            {
                                // The object goes to the same index it has in Items when the list
                                // is long enough, else to the end; e.g. new index 2 with 5 inner
                                // items inserts at 2, with 2 inner items it appends.
                                if (InnerItems.Count > newPosition)
                                {
                                    InnerItems.Insert(newPosition, bus);
                                }
                                else
                                {
                                    InnerItems.Add(bus);
                                }
                            }
                            (ea.Element as IQKanbanDocument).Update();

                            break;
                        case CollectionChangedType.ElementRemoved:
                            // Only an object still in the list is removed, so a repeated removal
                            // changes nothing.
                            if (InnerItems.Contains(bus))
                            {
                                InnerItems.Remove(bus);
                            }

                            break;
                    }
                }
            }
            finally
            {
                KanbanChart.ResumeAnimation();
            }
        }

        private IQKanbanDocument FindDocument(BusinessObject item)
        {
            // Matches by reference, not by equality, and returns null when no document shows the
            // object.
            return this.Items
                .OfType<IQKanbanDocument>()
                .FirstOrDefault(d => ReferenceEquals(item, d.BusinessObject));
        }

        internal void LoadItems(IQKanbanDocumentLayout layout)
        {
            try
            {
                // All columns are marked loading so the documents added below are not copied back
                // into InnerItems.
                IsLoading = true;

                // Documents are collected first and added with one AddRange, in the order of
                // InnerItems.
                List<Document> documents = new List<Document>();

                foreach(BusinessObject item in this.InnerItems)
                {
                    documents.Add(this.AddDocument(item, layout));
                }

                this.Items.AddRange(documents);
            }
            finally
            {
                IsLoading = false;
            }
        }

        internal void RefreshItem(BusinessObject item, IQKanbanDocumentLayout layout)
        {
            if (item == null) return;

            try
            {
                IsLoading = true;

                // An object without a document gets a new one appended at the end of Items; Sort
                // in RefreshItems moves it into place afterwards.
                IQKanbanDocument document = FindDocument(item);

                if (document == null)
                {
                    document = this.AddDocument(item, layout);
                    this.Items.Add(document);
                }
                else
                {
                    //Gegebenenfalls werden nun alle Dokumente aufgelöst, die gerade geöffnet sind.
                    //Falls das in einer Schleife passiert und anschließend auf dem Item eine Methode im Order aufgerufen wird
                    //(Da bei setmaximized,  pro kindwidget ein setmaximized ausgelöst wird und die geschachtelten setmax bei unbekannten
                    //inkonsistenzen versucht werden aufzulösen, so dass die Layoutchange events iwann mal nicht mehr auftreten) schmiert die visuelle
                    //Komponente off
                    if (document.IsMaximized)
                    {
                        document.SetMaximized(false);
                        this.OnLayoutChanged();
                        base.LayoutChanged();
                    }
                }

                // Update runs for new and existing documents alike.
                document.Update();
               
            }
            finally
            {
                IsLoading = false;
            }
        }

        internal void RefreshItems(IQKanbanDocumentLayout layout)
        {
            // Only inner items matching the chart's filter text are refreshed: an empty filter
            // matches all, otherwise ContainsString must return non-null.
            for (int i = 0; i < this.InnerItems.Count; i++)
            {
                BusinessObject item = this.InnerItems[i] as BusinessObject;
                if (string.IsNullOrEmpty(this.KanbanChart.FilterText) || item.ContainsString(this.KanbanChart.FilterText) != null)
                {
                    this.RefreshItem(item, layout);
                }
            }
            try
            {
                KanbanChart.SuppressSelectionChange = true;
                // Walking backwards keeps removals from shifting indices still to be visited; e.g.
                // removing the document at index 4 leaves indices 0 to 3 where they were.
                for (int i = this.Items.Count - 1; i >= 0; i--)
                {
                    if (i < 0)
                    {
                        break;
                    }
                    if (i >= this.Items.Count)
                    {
                        return;
                    }
                    IQKanbanDocument iqKanbanDocument = this.Items[i] as IQKanbanDocument;
                    BusinessObject businessObject = iqKanbanDocument.BusinessObject;
                    // A document whose business object is no longer in InnerItems is removed
                    // through the chart's Documents collection.
                    if (!InnerItems.Contains(businessObject))
                    {
                        KanbanChart.Documents.Remove(iqKanbanDocument);
                    }
                }
            }
            finally
            {
                // Filtering and sorting run in finally, so they happen even when the removal loop
                // returns early or throws, and selection changes are allowed again afterwards.
                this.Filter();
                this.Sort();
                KanbanChart.SuppressSelectionChange = false;
            }
        }

        private void Filter()
        {
            String filter = KanbanChart.FilterText;
            try
            {
                KanbanChart.SuspendAnimation();
                KanbanChart.SuppressSelectionChange = true;
                IsLoading = true;

                // Each document gets the chart's current filter text through SetFilter, with
                // animation and selection changes held back and all columns marked loading.
                for (Int32 i = this.Items.Count - 1; i >= 0; i--)
                {
                    (this.Items[i] as IQKanbanDocument).SetFilter(filter);
                }
            }
            finally
            {
                KanbanChart.SuppressSelectionChange = false;
                KanbanChart.ResumeAnimation();
                IsLoading = false;
            }
        }

        private void Sort()
        {
            for (Int32 i = 0; i < InnerItems.Count; i++)
            {
                // Brings Items into the order of InnerItems by moving each object's document to
                // the object's index; e.g. inner [A,B,C] with Items [B,A,C] moves A to 0, after
                // which B and C already match. Objects without a document are passed over.
                Document document = FindDocument(InnerItems[i] as BusinessObject);

                if (document != null && this.Items.IndexOf(document) != i)
                {
                    this.Items.Move(i, document);
                }
            }
        }
    
        private IQKanbanDocument AddDocument(BusinessObject item, IQKanbanDocumentLayout layout)
        {
            // The user control is built from the layout and the business object; adding it to the
            // widget view produces the document through the registrator's CreateDocument.
            IQKanbanDocumentUserControl userControl = new IQKanbanDocumentUserControl(layout, item);

            // The document is not put into Items here; callers add it, singly or in a batch.
            IQKanbanDocument document = KanbanChart.WidgetView.AddDocument(userControl) as IQKanbanDocument;

            try
            {
                // Layout is suspended while permissions, heights and the maximized layout are set,
                // and resumed in finally once the document has been returned or setup has failed.
                document.SuspendLayout();

                document.Properties.AllowClose = DevExpress.Utils.DefaultBoolean.True;
                document.Properties.AllowCollapse = DevExpress.Utils.DefaultBoolean.True;
                document.Properties.AllowMaximize = DevExpress.Utils.DefaultBoolean.True;
                document.Properties.AllowResize = DevExpress.Utils.DefaultBoolean.True;
                document.ContentHeight = layout.ContentHeight;
                document.HeaderHeight = layout.HeaderHeight;

                document.SetMaximizedLayout(layout);

                KanbanViewTypes viewType = layout.ViewType;
                // Only the Detailed view type starts the document expanded; every other type
                // starts collapsed.
                switch (viewType)
                {
                    case KanbanViewTypes.Detailed:
                        document.Expand();
                        break;
                    default:
                        document.Collapse();
                        break;
                }

                // Widget events are hooked when the content reports it has loaded; click and
                // double click go to the chart with this document, key down with its event args,
                // which the lambda names s.
                userControl.ContentLoaded += new IQKanbanDocumentUserControl.ContentLoadedHandler(widget =>
                {
                    widget.Click += (e, s) =>
                        {
                            this.KanbanChart.OnDocumentClick(document);
                        };

                    widget.DoubleClick += (e, s) =>
                        {
                            this.KanbanChart.OnDocumentDoubleClick(document);
                        };

                    widget.KeyDown += (e, s) =>
                        {
                            this.KanbanChart.OnDocumentKeyDown(s);
                        };
                });

                return document;

            }
            finally
            {
                document.ResumeLayout();
            }
        }

        internal int CalculateYPosition(Document document)
        {
            // Sums the heights of the documents before the given one in Items; e.g. heights 40 and
            // 60 ahead of it give 100. A document not in Items yields the total height of all
            // documents.
            var y = 0;
            foreach (Document doc in this.Items)
            {
                if (ReferenceEquals(doc, document))
                {
                    break;
                }
                y += doc.Height;
            }
            return y;
        }  
    }
}
