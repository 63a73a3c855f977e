// Stand-in for the ILOG web framework's ImageControl base class (no served package provides it): a
// web control drawn as a generated image. The image is kept by ImageHandler and served at its URL;
// the page shows it with an image map of tooltip areas, a click on it posts back the point clicked,
// and the properties marked [ViewStateProperty] are kept in the view state.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using ILOG.Views.Internal;

namespace ILOG.Views.Web.UI
{
    /// <summary>
    /// A web control rendered as a generated image with an image map.
    /// </summary>
    public abstract class ImageControl : WebControl, IPostBackEventHandler
    {
        private static readonly object EventClick = new object();

        private System.Drawing.Image _image;
        private string _imageUrl;
        private string _errorMessage;

        protected ImageControl()
            : base(HtmlTextWriterTag.Img)
        {
        }

        /// <summary>
        /// Gets or sets the image the control shows; set by <see cref="GenerateImageURL"/> overrides.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// Gets the URL the generated image is served at, once the control has rendered.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ImageUrl
        {
            get { return _imageUrl; }
        }

        /// <summary>
        /// Whether a click on the image posts back; a plain image by default.
        /// </summary>
        protected virtual bool IsInteractive
        {
            get { return false; }
        }

        /// <summary>
        /// Occurs when the image is clicked; the point is in image coordinates.
        /// </summary>
        public event ImageClickEventHandler Click
        {
            add { Events.AddHandler(EventClick, value); }
            remove { Events.RemoveHandler(EventClick, value); }
        }

        /// <summary>
        /// Raises the Click event.
        /// </summary>
        protected virtual void OnClick(ImageClickEventArgs e)
        {
            ImageClickEventHandler handler = (ImageClickEventHandler)Events[EventClick];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Shows <paramref name="message"/> instead of the image.
        /// </summary>
        protected void SetErrorMessage(string message)
        {
            _errorMessage = message;
        }

        /// <summary>
        /// Keeps <see cref="Image"/> as a PNG with the image handler and sets the URL it is served at.
        /// </summary>
        protected virtual void GenerateImageURL()
        {
            _imageUrl = null;
            if (_image == null)
            {
                SetErrorMessage("No image was generated.");
                return;
            }
            byte[] png;
            using (MemoryStream stream = new MemoryStream())
            {
                _image.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            string path = (Context != null && Page != null) ? ResolveUrl("~/" + ImageHandler.Path) : ImageHandler.Path;
            _imageUrl = path + "?id=" + ImageHandler.Store(png);
        }

        /// <summary>
        /// Writes the areas of the image map; none by default.
        /// </summary>
        protected virtual void RenderImageMapAreas(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Writes one rectangular map area showing <paramref name="toolTip"/>. With no
        /// <paramref name="href"/>, a click on the area is a click on the image.
        /// </summary>
        protected void AddToolTipMapArea(HtmlTextWriter writer, Rectangle area, string toolTip, string href)
        {
            writer.AddAttribute("shape", "rect");
            writer.AddAttribute("coords", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
                area.Left, area.Top, area.Right, area.Bottom));
            writer.AddAttribute(HtmlTextWriterAttribute.Title, toolTip);
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, toolTip);
            if (href != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Href, href);
            else if (IsInteractive)
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ClickScript());
            writer.RenderBeginTag(HtmlTextWriterTag.Area);
            writer.RenderEndTag();
        }

        /// <summary>
        /// The client script that posts back the clicked point, relative to the image.
        /// </summary>
        private string ClickScript()
        {
            return "var r=document.getElementById('" + ClientID + "').getBoundingClientRect();" +
                "__doPostBack('" + UniqueID + "',Math.round(event.clientX-r.left)+','+Math.round(event.clientY-r.top));return false;";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Makes the page write its __doPostBack script.
            if (Page != null && IsInteractive)
                Page.ClientScript.GetPostBackEventReference(this, string.Empty);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            GenerateImageURL();
            if (_errorMessage != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(_errorMessage);
                writer.RenderEndTag();
                return;
            }
            string mapName = ClientID + "_map";
            AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, _imageUrl);
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, ToolTip);
            writer.AddAttribute("usemap", "#" + mapName);
            if (IsInteractive)
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, ClickScript());
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Name, mapName);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, mapName);
            writer.RenderBeginTag(HtmlTextWriterTag.Map);
            RenderImageMapAreas(writer);
            writer.RenderEndTag();
        }

        /// <summary>
        /// A postback argument "x,y" is a click at that point of the image.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string[] point = (eventArgument ?? string.Empty).Split(',');
            if (point.Length != 2)
                return;
            OnClick(new ImageClickEventArgs(
                int.Parse(point[0], CultureInfo.InvariantCulture), int.Parse(point[1], CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Lets a subclass drop names from the properties about to be saved in the view state (keys
        /// are property names). The base keeps them all.
        /// </summary>
        protected virtual void FilterViewStateProperties(IDictionary properties)
        {
        }

        /// <summary>
        /// Saves the base view state together with the [ViewStateProperty] properties that differ
        /// from their defaults.
        /// </summary>
        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();
            Hashtable properties = new Hashtable();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
            {
                if (property.Attributes[typeof(ViewStatePropertyAttribute)] != null && property.ShouldSerializeValue(this))
                    properties[property.Name] = property;
            }
            FilterViewStateProperties(properties);
            Hashtable state = new Hashtable();
            foreach (DictionaryEntry entry in properties)
            {
                PropertyDescriptor property = (PropertyDescriptor)entry.Value;
                ViewStatePropertyAttribute attribute = (ViewStatePropertyAttribute)property.Attributes[typeof(ViewStatePropertyAttribute)];
                state[entry.Key] = GetConverter(property, attribute).ConvertTo(new DescriptorContext(this, property),
                    CultureInfo.InvariantCulture, property.GetValue(this), attribute.StateType);
            }
            if (baseState == null && state.Count == 0)
                return null;
            return new Pair(baseState, state);
        }

        /// <summary>
        /// Restores the base view state, then the saved properties; a read-only property (a
        /// collection) is refilled by its converter.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            Pair pair = savedState as Pair;
            if (pair == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(pair.First);
            PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(this);
            foreach (DictionaryEntry entry in (Hashtable)pair.Second)
            {
                PropertyDescriptor property = descriptors[(string)entry.Key];
                ViewStatePropertyAttribute attribute = (ViewStatePropertyAttribute)property.Attributes[typeof(ViewStatePropertyAttribute)];
                object value = GetConverter(property, attribute).ConvertFrom(new DescriptorContext(this, property),
                    CultureInfo.InvariantCulture, entry.Value);
                if (!property.IsReadOnly)
                    property.SetValue(this, value);
            }
        }

        private static TypeConverter GetConverter(PropertyDescriptor property, ViewStatePropertyAttribute attribute)
        {
            return attribute.ConverterType != null
                ? (TypeConverter)Activator.CreateInstance(attribute.ConverterType)
                : property.Converter;
        }

        public override void Dispose()
        {
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }
            base.Dispose();
        }
    }
}
