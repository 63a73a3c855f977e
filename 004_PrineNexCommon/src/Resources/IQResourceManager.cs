using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

namespace PrineNex.Common.Resources
{
    /// <summary>
    ///     Base of the application's resource managers. StringResources reads the translations of
    ///     ResourceDirectory\strings.xml (see <see cref="XmlResourceManager"/>); ImagesResources reads
    ///     the images embedded in this assembly.
    /// </summary>
    public class IQResourceManager
    {
        #region Fields

        private const string StringResourceName = "strings";
        private const string ImageResourceName = "PrineNex.Common.Resources.Images";

        private static IQResourceManager _stringResources;
        private static IQEmbeddedResourceManager _imagesResources;
        private static CultureInfo _currentCulture;

        private readonly string _resourcePath;

        protected ResourceManager _innerResoucreManager;

        #endregion

        #region Static Properties

        public static IQResourceManager StringResources
        {
            get { return _stringResources ?? (_stringResources = new IQResourceManager(StringResourceName)); }
        }

        public static IQEmbeddedResourceManager ImagesResources
        {
            get { return _imagesResources ?? (_imagesResources = new IQEmbeddedResourceManager(typeof(IQResourceManager).Assembly, ImageResourceName)); }
        }

        /// <summary>
        /// The culture of the user interface; the current UI culture unless set.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get { return _currentCulture ?? CultureInfo.CurrentUICulture; }
            set { _currentCulture = value; }
        }

        public static string CurrencySymbol
        {
            get { return CurrentCulture.NumberFormat.CurrencySymbol; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The base name of the resources: the file name without ".xml" for string resources, the
        /// manifest name without ".resources" for embedded ones.
        /// </summary>
        public string ResourcePath
        {
            get { return _resourcePath; }
        }

        /// <summary>
        /// The folder holding the translation files.
        /// </summary>
        public string ResourceDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); }
        }

        protected virtual ResourceManager InnerResourceManager
        {
            get
            {
                if (_innerResoucreManager == null)
                {
                    _innerResoucreManager = new XmlResourceManager(Path.Combine(ResourceDirectory, ResourcePath + ".xml"));
                }
                return _innerResoucreManager;
            }
        }

        protected virtual CultureInfo Culture
        {
            get { return CurrentCulture; }
        }

        #endregion

        #region Constructors

        public IQResourceManager(string baseName)
        {
            _resourcePath = baseName;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the resource, or null when there is none. Image data stored as bytes is returned
        /// as an Image.
        /// </summary>
        public virtual Object GetObject(string name)
        {
            Object obj;
            try
            {
                obj = InnerResourceManager.GetObject(name, Culture);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }

            byte[] data = obj as byte[];
            if (data != null)
            {
                // GDI+ reads the image lazily, so the stream stays open with the image.
                return Image.FromStream(new MemoryStream(data));
            }
            return obj;
        }

        /// <summary>
        /// Returns the text of the current culture (or the fallback language); a name without a
        /// text returns the name itself, so the user interface shows the key.
        /// </summary>
        public virtual string GetString(string name)
        {
            return GetObject(name) as string ?? name;
        }

        public Image GetImage(string name)
        {
            return GetObject(name) as Image;
        }

        public bool Contains(string name)
        {
            return name != null && GetObject(name) != null;
        }

        #endregion
    }
}
