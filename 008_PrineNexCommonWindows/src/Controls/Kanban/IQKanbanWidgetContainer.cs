/*
 * Container for each kanban widget document that extends the stock widget container. It paints
 * with the kanban float-form painter when the manager exposes a skin provider, and intercepts one
 * window message: five parameter values go to the chart's header double-click handler, and another
 * is dropped while the chart or document is locked. Maximizing goes through the base class, then
 * tells the host's handler about the maximized container and schedules a host layout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Customization;
using DevExpress.XtraBars.Docking2010.Dragging;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Widget;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Threading;

namespace PrineNex.Common.Windows.Controls.Kanban
{
    public class IQKanbanWidgetContainer : WidgetContainer 
    {

        public IQKanbanWidgetContainer(BaseDocument document) : base(document)
        {
        }

        public IQKanbanHost KanbanHost  
        {
            get
            {
                return Host as IQKanbanHost;
            }
        }

        public IQKanbanChart KanbanChart
        {
            get
            {
                return KanbanHost != null ? KanbanHost.KanbanChart : null;
            }
        }

        protected override FloatDocumentFormPainter CreatePainter()
        {
            if (Manager!=null)
            {
                object manager = Manager;
                // LookAndFeel is read by reflection, non-public instance properties included; if
                // it is missing or is not a skin provider, the base painter is used.
                PropertyInfo property = manager.GetType().GetProperty("LookAndFeel", BusinessObjectBindingFlags.InstanceProperties | BindingFlags.NonPublic);
                ISkinProvider skinProvider = property != null ? property.GetValue(manager, null) as ISkinProvider : null;

                if (skinProvider!=null)
                {
                    return new IQFloatDocumentFormPainter(skinProvider, Document as IQKanbanDocument);
                }   
            }
            return base.CreatePainter();
        }

        protected override void WndProc(ref Message m)
        {
            // Only messages with code 274 are inspected; all others go straight to the base
            // handler.
            if (m.Msg == 274)
            {
                // On x86 the parameter is read as 32 bits, on other architectures as 64.
                long num = ((AppConfig.Architecture == CPUArchitectures.x86) ? m.WParam.ToInt32() : m.WParam.ToInt64());

                IQKanbanDocument document = Document as IQKanbanDocument;

                // When maximizing is allowed, these five values are handed to the chart's header
                // double-click handler and never reach the base class.
                if (document != null && document.Properties != null && document.Properties.AllowMaximize == DevExpress.Utils.DefaultBoolean.True && (num == 61472 || num == 61488 || num == 61490 || num == 61728 || num == 61730))
                {
                    KanbanChart.OnHeaderDoubleClick();
                    return;
                }
                
                // Masking with 65520 clears the low four bits, so e.g. 61458 and 61456 both match
                // 61456.
                num &= 65520;
                if (num == 61456)
                {
                    // While the chart is locked the command is dropped; a locked document also
                    // drops it and resets its header image, to the widget's header image when
                    // collapsed or the locked image otherwise.
                    if (KanbanChart != null && KanbanChart.Locked)
                    {
                        return;
                    }
                    if (document != null && document.IsLocked())
                    {
                        IIQKanbanWidget widget = document.Control as IIQKanbanWidget;
                        if (widget != null)
                        {
                            document.Image = document.IsCollapsed ? widget.HeaderImage : IQKanbanDocument.LOCKEDIMAGE;
                        }
                        return;
                    }
                }
            }
            try
            {
                // An ObjectDisposedException thrown by the base handler is caught and discarded,
                // so it does not leave WndProc.
                base.WndProc(ref m);
            }
            catch (ObjectDisposedException)
            {         
            }
        }

        internal void SetMaximized(Boolean maximize)
        {
            try
            {
                base.SetMaximized(maximize);

                // UpdateMaximizedContainer is looked up by reflection on the host's handler and,
                // when found, gets this container when maximizing or null when restoring.
                MethodInfo method = Host.Handler.GetType().GetMethod("UpdateMaximizedContainer", BusinessObjectBindingFlags.InstanceMethods);
                if (method != null)
                {
                    if (maximize)
                    {
                        method.Invoke(Host.Handler, new Object[] { this });
                    }
                    else
                    {
                        method.Invoke(Host.Handler, new Object[] { null });
                    }
                }

                if (Host != null)
                {
                    // The host's LayoutChanged is handed to IQAppDomain.Invoke instead of being
                    // called directly.
                    IQAppDomain.Invoke(new Action(Host.LayoutChanged));
                   
                }
            }
            finally
            {
            }
        }

        internal void UpdateLayout()
        {
            // UpdateLayout only invalidates the container's non-client area through the base
            // class.
            base.InvalidateNC();
        }
    }
}
