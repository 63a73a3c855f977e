/*
 * Contract for a widget docked on a Kanban board. It holds the current BusinessObject, and
 * TransferBusinessObjectDataOnView puts that object's data onto the widget. It also exposes the
 * caption, control, size, header image, lock flag and click, double-click and key events.
 */
namespace PrineNex.Common.Windows.Controls.Kanban
{
    using DevExpress.XtraBars.Docking;
    using PrineNex.Common.Data.BusinessObjects;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public interface IIQKanbanWidget
    {
        BusinessObject CurrentBusinessObject { get; set; }
        string Caption { get; }
        Control Control { get; }
        Size Size { get; }
        List<CustomHeaderButton> HeaderButtons { get; }
        void TransferBusinessObjectDataOnView();

        event EventHandler Click;
        event EventHandler DoubleClick;
        event KeyEventHandler KeyDown;

        bool IsLocked { get; }
        /// <summary>
        /// A button list of its own for the collapsed state, separate from HeaderButtons.
        /// </summary>
        List<CustomHeaderButton> CollapsedHeaderButtons { get; }
        Image HeaderImage { get; }
        //HUMBLE OBJECT: Dockable Widget within a Kanban Board.
    }
}
