/*
 * Row model for a tree list. It wraps a BusinessObject together with its parent id, a display
 * name, a parental flag, a favourite flag and an optional custom image. The object's id and the
 * favourite image are derived on read rather than stored. The constructor fills every field except
 * the custom image, which is assigned separately.
 */
using System;

using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Controls.Grid;
using PrineNex.Common.Utils;
using PrineNex.Common.Resources;
using System.Drawing;

namespace PrineNex.Common.Windows.Controls
{
    public class IQTreeListItem
    {
        private BusinessObject _innerObject;
        public BusinessObject InnerObject
        {
            get { return _innerObject; }
            set
            {
                _innerObject = value;
            }
        }

        /// <summary>
        /// Returns Guid.Empty when no object is wrapped, so all such rows report the same id.
        /// </summary>
        public Guid InnerObjectId
        {
            get
            {
                if (InnerObject != null)
                    return InnerObject.PrimaryKeyValue;
                else
                    return Guid.Empty;
            }
        }

        private bool _isParentalObject;
        public bool IsParentalObject
        {
            get { return _isParentalObject; }
            set
            {
                _isParentalObject = value;
            }
        }

        private Guid? _parentId;
        public Guid? ParentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                _parentId = value;
            }
        }

        private string _displayName = String.Empty;
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        private bool _isFavorite = false;
        public bool IsFavorite
        {
            get
            {
                return _isFavorite;
            }
            set
            {
                _isFavorite = value;
            }
        }
        /// <summary>
        /// Every read creates a new Bitmap from the chosen resource image, so each caller gets its
        /// own instance. A true IsFavorite picks "AddToOverview" and false picks
        /// "RemoveFromOverview".
        /// </summary>
        public Image FavoriteImage
        {
            get
            {
                if (IsFavorite)
                    return new Bitmap(IQResourceManager.ImagesResources.GetImage("AddToOverview"));

                else
                    return new Bitmap(IQResourceManager.ImagesResources.GetImage("RemoveFromOverview"));
            }
        }

        private Image _customImage = null;
        public Image CustomImage
        {
            get
            {
                return _customImage;
            }
            // A non-null image is replaced by the result of ImageUtils.ResizeImage at 24x24, so
            // the field never holds the size that was passed in. Null is stored as null.
            set
            {
                _customImage = value;
                if (value != null)
                    _customImage = ImageUtils.ResizeImage(_customImage, new Size(24, 24), true);
            }
        }

        /// <summary>
        /// The values are assigned through the properties; no custom image is set here.
        /// </summary>
        public IQTreeListItem(BusinessObject innerObject, bool isParentalObject, Guid? parentId, string displayName, bool isFav)
        {
            IsFavorite = isFav;
            ParentId = parentId;
            InnerObject = innerObject;
            IsParentalObject = isParentalObject;
            DisplayName = displayName;
            

        }
     
    }
}
