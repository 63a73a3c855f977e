// Stand-in for the ILOG web framework's image handler (no served package provides it): serves the
// PNG images the ImageControls of a page have generated. Register it in web.config:
//   <system.web><httpHandlers><add verb="GET" path="ILOGImage.axd" type="ILOG.Views.Web.UI.ImageHandler, ILOG.Views.Web" /></httpHandlers></system.web>
using System;
using System.Collections.Generic;
using System.Web;

namespace ILOG.Views.Web.UI
{
    /// <summary>
    /// Keeps generated images and serves them at <see cref="Path"/>?id=key. The latest
    /// <see cref="Capacity"/> images are kept.
    /// </summary>
    public class ImageHandler : IHttpHandler
    {
        /// <summary>
        /// The path the handler is registered at, relative to the application.
        /// </summary>
        public const string Path = "ILOGImage.axd";

        /// <summary>
        /// How many images are kept.
        /// </summary>
        public const int Capacity = 256;

        private static readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();
        private static readonly Queue<string> Order = new Queue<string>();

        /// <summary>
        /// Keeps a PNG image and returns its key.
        /// </summary>
        public static string Store(byte[] png)
        {
            string key = Guid.NewGuid().ToString("N");
            lock (Images)
            {
                Images[key] = png;
                Order.Enqueue(key);
                while (Order.Count > Capacity)
                    Images.Remove(Order.Dequeue());
            }
            return key;
        }

        /// <summary>
        /// Returns the PNG image kept under <paramref name="key"/>, or null.
        /// </summary>
        public static byte[] Find(string key)
        {
            byte[] png;
            lock (Images)
                return (key != null && Images.TryGetValue(key, out png)) ? png : null;
        }

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            byte[] png = Find(context.Request.QueryString["id"]);
            if (png == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "image/png";
            context.Response.OutputStream.Write(png, 0, png.Length);
        }
    }
}
