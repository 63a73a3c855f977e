// Stand-in for the DevExpress ASP.NET controls (namespace DevExpress.Web), which no served package
// provides: only the members the rich-edit dialog forms call. Each control derives from the nearest
// ASP.NET web control, so a page holding them renders as plain HTML; the client-side events and
// client instance names are kept for the page but no client script is rendered for them.
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>
    /// Items of a list editor: each has a shown text and a value (rendered as its invariant text).
    /// </summary>
    public class ListEditItemCollection
    {
        readonly ListItemCollection items;

        internal ListEditItemCollection(ListItemCollection items)
        {
            this.items = items;
        }

        /// <summary>
        /// Adds an item showing <paramref name="text"/> with the value <paramref name="value"/>.
        /// </summary>
        public void Add(string text, object value)
        {
            items.Add(new ListItem(text, Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Removes all items.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }
    }

    /// <summary>
    /// Client-side event handlers of a text box (JavaScript function text).
    /// </summary>
    public class TextBoxClientSideEvents
    {
        public string LostFocus { get; set; }
    }

    /// <summary>
    /// Client-side event handlers of a spin editor (JavaScript function text).
    /// </summary>
    public class SpinEditClientSideEvents : TextBoxClientSideEvents
    {
        public string ValueChanged { get; set; }
    }

    /// <summary>
    /// Client-side event handlers of a combo box (JavaScript function text).
    /// </summary>
    public class ComboBoxClientSideEvents
    {
        public string ValueChanged { get; set; }
    }

    /// <summary>
    /// Client-side event handlers of a list box (JavaScript function text).
    /// </summary>
    public class ListBoxClientSideEvents
    {
        public string SelectedIndexChanged { get; set; }
    }

    /// <summary>
    /// Client-side event handlers of a button (JavaScript function text).
    /// </summary>
    public class ButtonClientSideEvents
    {
        public string Click { get; set; }
    }

    /// <summary>
    /// A text label (renders as a span).
    /// </summary>
    public class ASPxLabel : Label
    {
        /// <summary>
        /// Applies the control's own style-sheet theme; the stand-in has none beyond the page's
        /// StyleSheetTheme skin, which ApplyStyleSheetSkin applies.
        /// </summary>
        public void ApplyStyleSheetThemeInternal()
        {
        }
    }

    /// <summary>
    /// A one-line text editor (renders as a text input).
    /// </summary>
    public class ASPxTextBox : TextBox
    {
        TextBoxClientSideEvents clientSideEvents;

        public string ClientInstanceName { get; set; }

        public TextBoxClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents ?? (clientSideEvents = new TextBoxClientSideEvents()); }
        }

        /// <summary>
        /// Applies the control's own style-sheet theme; the stand-in has none beyond the page's
        /// StyleSheetTheme skin, which ApplyStyleSheetSkin applies.
        /// </summary>
        public void ApplyStyleSheetThemeInternal()
        {
        }
    }

    /// <summary>
    /// A numeric editor (renders as a text input; spinning is client-side work the stand-in does not render).
    /// </summary>
    public class ASPxSpinEdit : TextBox
    {
        SpinEditClientSideEvents clientSideEvents;

        public ASPxSpinEdit()
        {
            Increment = 1m;
        }

        public string ClientInstanceName { get; set; }

        public SpinEditClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents ?? (clientSideEvents = new SpinEditClientSideEvents()); }
        }

        /// <summary>
        /// Digits shown after the decimal point.
        /// </summary>
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// The step of one spin.
        /// </summary>
        public decimal Increment { get; set; }

        /// <summary>
        /// The least value accepted.
        /// </summary>
        public decimal MinValue { get; set; }

        /// <summary>
        /// Composite format the value is shown with, such as "{0} cm".
        /// </summary>
        public string DisplayFormatString { get; set; }

        /// <summary>
        /// Applies the control's own style-sheet theme; the stand-in has none beyond the page's
        /// StyleSheetTheme skin, which ApplyStyleSheetSkin applies.
        /// </summary>
        public void ApplyStyleSheetThemeInternal()
        {
        }
    }

    /// <summary>
    /// A button (renders as an input); with AutoPostBack off it is a plain client button that
    /// does not submit the form.
    /// </summary>
    public class ASPxButton : Button
    {
        ButtonClientSideEvents clientSideEvents;

        public ASPxButton()
        {
            AutoPostBack = true;
        }

        /// <summary>
        /// Whether a click posts the page back to the server.
        /// </summary>
        public bool AutoPostBack { get; set; }

        public ButtonClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents ?? (clientSideEvents = new ButtonClientSideEvents()); }
        }

        /// <summary>
        /// Applies the control's own style-sheet theme; the stand-in has none beyond the page's
        /// StyleSheetTheme skin, which ApplyStyleSheetSkin applies.
        /// </summary>
        public void ApplyStyleSheetThemeInternal()
        {
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (AutoPostBack)
            {
                base.AddAttributesToRender(writer);
                return;
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (ID != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            if (!Enabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (ControlStyleCreated)
                ControlStyle.AddAttributesToRender(writer, this);
        }
    }

    /// <summary>
    /// A drop-down list editor (renders as a select).
    /// </summary>
    public class ASPxComboBox : DropDownList
    {
        ComboBoxClientSideEvents clientSideEvents;
        ListEditItemCollection items;

        public string ClientInstanceName { get; set; }

        public ComboBoxClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents ?? (clientSideEvents = new ComboBoxClientSideEvents()); }
        }

        /// <summary>
        /// The type of the item values.
        /// </summary>
        public Type ValueType { get; set; }

        public new ListEditItemCollection Items
        {
            get { return items ?? (items = new ListEditItemCollection(base.Items)); }
        }

        /// <summary>
        /// Applies the control's own style-sheet theme; the stand-in has none beyond the page's
        /// StyleSheetTheme skin, which ApplyStyleSheetSkin applies.
        /// </summary>
        public void ApplyStyleSheetThemeInternal()
        {
        }
    }

    /// <summary>
    /// A list editor (renders as a select list).
    /// </summary>
    public class ASPxListBox : ListBox
    {
        ListBoxClientSideEvents clientSideEvents;
        ListEditItemCollection items;

        public string ClientInstanceName { get; set; }

        public ListBoxClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents ?? (clientSideEvents = new ListBoxClientSideEvents()); }
        }

        public new ListEditItemCollection Items
        {
            get { return items ?? (items = new ListEditItemCollection(base.Items)); }
        }

        /// <summary>
        /// Applies the control's own style-sheet theme; the stand-in has none beyond the page's
        /// StyleSheetTheme skin, which ApplyStyleSheetSkin applies.
        /// </summary>
        public void ApplyStyleSheetThemeInternal()
        {
        }

    }

    /// <summary>
    /// The content of a panel: holds the panel's child controls.
    /// </summary>
    public class PanelContent : Control
    {
    }

    /// <summary>
    /// The contents of an <see cref="ASPxPanel"/>; an added content becomes a child of the panel.
    /// </summary>
    public class PanelCollection
    {
        readonly Control owner;

        internal PanelCollection(Control owner)
        {
            this.owner = owner;
        }

        public void Add(PanelContent content)
        {
            owner.Controls.Add(content);
        }
    }

    /// <summary>
    /// A panel (renders as a div) whose contents are given through <see cref="PanelCollection"/>.
    /// </summary>
    public class ASPxPanel : Panel
    {
        PanelCollection panelCollection;

        public PanelCollection PanelCollection
        {
            get { return panelCollection ?? (panelCollection = new PanelCollection(this)); }
        }

        /// <summary>
        /// Applies the control's own style-sheet theme; the stand-in has none beyond the page's
        /// StyleSheetTheme skin, which ApplyStyleSheetSkin applies.
        /// </summary>
        public void ApplyStyleSheetThemeInternal()
        {
        }
    }
}
