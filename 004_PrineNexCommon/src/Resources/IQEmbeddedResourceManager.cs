using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Reflection;
using System.Resources;

using PrineNex.Common.Controls;
namespace PrineNex.Common.Resources
{
	/// <summary>
	///     IQResourceManager specialization for assembly localization.
	/// </summary>
	public class IQEmbeddedResourceManager : IQResourceManager
	{
		#region Fields

		/// <summary>
		/// Shared by all instances: the outer key is the ResourcePath and the inner key is the
		/// resource name. The thumbnail cache below uses the same layout.
		/// </summary>
		private static Dictionary<string, Dictionary<string, object>> _imageCache;

		private static Dictionary<string, Dictionary<string, object>> _thumbnailImageCache;

		private readonly Assembly _assembly;

		#endregion

		#region Properties

		private static Dictionary<string, Dictionary<string, object>> ImageCache
		{
			get
			{
				if (_imageCache == null)
				{
					_imageCache = new Dictionary<string, Dictionary<string, object>>();
				}
				return _imageCache;
			}
		}

		private static Dictionary<string, Dictionary<string, object>> ThumbnailImageCache
		{
			get
			{
				if (_thumbnailImageCache == null)
				{
					_thumbnailImageCache = new Dictionary<string, Dictionary<string, object>>();
				}
				return _thumbnailImageCache;
			}
		}

		/// <summary>
		/// reserver resource manager for menu translation
		/// </summary>
		internal IQEmbeddedResourceManager FallbackResourceManager { get; set; }

		private Assembly Assembly
		{
			get { return _assembly; }
		}

		// images are cached per assembly name
		private Dictionary<string, object> CurrentCache
		{
			get
			{
				Dictionary<string, object> result = null;
				// Each ResourcePath gets one inner cache, so managers over the same base name
				// share cached objects.
				if (!ImageCache.TryGetValue(ResourcePath, out result))
				{
					result = new Dictionary<string, object>();
					ImageCache.Add(ResourcePath, result);
				}
				return result;
			}
		}


		// images are cached per assembly name
		private Dictionary<string, object> CurrentThumbNailCache
		{
			get
			{
				Dictionary<string, object> result = null;
				if (!ThumbnailImageCache.TryGetValue(ResourcePath, out result))
				{
					result = new Dictionary<string, object>();
					ThumbnailImageCache.Add(ResourcePath, result);
				}
				return result;
			}
		}


		protected override ResourceManager InnerResourceManager
		{
			get
			{
				if (_innerResoucreManager == null)
				{
					_innerResoucreManager = new ResourceManager(ResourcePath, Assembly);
				}
				return _innerResoucreManager;
			}
		}

		/// <summary>
		/// Always a new en-US culture, whatever the current UI culture.
		/// </summary>
		protected override CultureInfo Culture
		{
			get { return new CultureInfo("en-US"); }
		}
		#endregion

		#region Constructors

		public IQEmbeddedResourceManager(Assembly assembly, string baseName)
			: base(baseName)
		{
			_assembly = assembly;
		}
		#endregion

		#region Overridden Methods

		/// <summary>
		/// Found objects are cached per ResourcePath. A null result is not cached, so a missing
		/// name is looked up again on every call.
		/// </summary>
		public override Object GetObject(string name)
		{
			Object obj = null;
			//try to get image from cache
			if (!CurrentCache.TryGetValue(name, out obj))
			{
				obj = base.GetObject(name);

				// if create image works, add it to cache
				if (obj != null)
				{
					lock (CurrentCache)
					{
						// The name is checked again under the lock so a concurrent add of the same
						// name does not make Add throw.
						if (CurrentCache.ContainsKey(name) == false)
						{
							CurrentCache.Add(name, obj);
						}
					}
				}
			}
			// if fallback manager is available try to fetch image there
			if (obj == null && FallbackResourceManager != null)
			{
				// Reached only when this manager has nothing. A cache hit never asks the fallback.
				obj = FallbackResourceManager.GetObject(name);
			}

			return obj;
		}

		/// <summary>
		/// Gets the object of type Image and creat thumbnail
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Image GetScaledImage(string name)
		{
			Object obj = null;

			//try to get image from cache
			if (!CurrentThumbNailCache.TryGetValue(name, out obj))
			{
				obj = base.GetObject(name);
				var image = obj as Image;
				// A non-image object leaves this null. Nothing is cached, the fallback is skipped
				// because obj is not null, and null is returned.
				Image thumbnailImage = obj as Image;
				if (image != null)
				{
					// The thumbnail is square and sized from the height only: a 16-pixel-high
					// image with a scale factor of 1.5 becomes 24 x 24. Math.Round rounds halves
					// to even, so 2.5 gives 2.
					var orgHeight = (int)Math.Round(image.Height * ControlHelper.ScaleFactorHeight);
                   

					thumbnailImage = image.GetThumbnailImage(orgHeight, orgHeight, null, IntPtr.Zero);
					obj = thumbnailImage;
				}

				// if create image works, add it to cache
				if (thumbnailImage != null  )
				{
					lock (CurrentCache)
					{
						if (!CurrentThumbNailCache.ContainsKey(name))
						{
							CurrentThumbNailCache.Add(name, thumbnailImage);
						}
					}
				}
			}


			// if fallback manager is available try to fetch image there
			if (obj == null && FallbackResourceManager != null)
			{
				// The fallback result comes from GetObject, so it is unscaled and is not put in
				// the thumbnail cache.
				obj = FallbackResourceManager.GetObject(name);
			}

			return obj as Image;
		}
		#endregion
	}
}
