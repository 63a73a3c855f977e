// Stand-in for the DevExpress.Utils library (namespace DevExpress.Utils), which no served package
// provides. Only the members this product calls: three-state booleans, text alignments, text
// appearance options and an image collection.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }

    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far
    }

    public enum VertAlignment
    {
        Default,
        Top,
        Center,
        Bottom
    }

    /// <summary>Which appearance settings are in force.</summary>
    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
    }

    /// <summary>How text is aligned.</summary>
    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }

        public VertAlignment VAlignment { get; set; }

        /// <summary>Returns a string format aligning text as set here.</summary>
        public StringFormat GetStringFormat()
        {
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.Alignment = HAlignment == HorzAlignment.Center ? StringAlignment.Center : HAlignment == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
            format.LineAlignment = VAlignment == VertAlignment.Top ? StringAlignment.Near : VAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
            return format;
        }
    }

    /// <summary>The appearance of an element: its text options.</summary>
    public class AppearanceObject
    {
        private readonly AppearanceOptions _options = new AppearanceOptions();
        private readonly TextOptions _textOptions = new TextOptions();

        public AppearanceOptions Options
        {
            get { return _options; }
        }

        public TextOptions TextOptions
        {
            get { return _textOptions; }
        }
    }

    /// <summary>A list of images, read by index.</summary>
    public class ImageCollection : IDisposable
    {
        private readonly List<Image> _images = new List<Image>();

        public DefaultBoolean IsDpiAware { get; set; }

        public List<Image> Images
        {
            get { return _images; }
        }

        public void AddImage(Image image)
        {
            _images.Add(image);
        }

        public void Dispose()
        {
            _images.Clear();
        }
    }
}
