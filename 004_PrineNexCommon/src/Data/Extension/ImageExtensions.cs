/*
 * Extension methods that keep a hover image and a tooltip on a System.Drawing Image by storing an
 * ImageTag holder in its Tag property. The getters return null unless Tag already holds an
 * ImageTag. The setters reuse an existing holder, so setting one value keeps the other, while any
 * other object in Tag is replaced.
 */
using System.Drawing;

namespace PrineNex.Common.Data.Extension
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Holds both values so they can share the image's single Tag slot.
        /// </summary>
        public class ImageTag
        {
            public Image HoverImage { get; set; }
            public string ToolTip { get; set; }
        }

 
        public static Image GetHoverImage(this Image image)
        {
            ImageTag imageTag = image != null ? image.Tag as ImageTag : null;

            return (imageTag != null ? imageTag.HoverImage : null);
        }
        public static string GetToolTip(this Image image)
        {
            ImageTag imageTag = image != null ? image.Tag as ImageTag : null;
            if (imageTag != null)
            {
                return imageTag.ToolTip;
            }
            return null;
        }
        public static void SetHoverImage(this Image image, Image hoverImage)
        {
            ImageTag imageTag = image != null ? image.Tag as ImageTag : null;


            if (imageTag == null)
            {
                imageTag = new ImageTag();
            }
            imageTag.HoverImage = hoverImage;
            // Writing Tag back is needed when the holder was just created.
            image.Tag = imageTag;
        }
        public static void SetToolTip(this Image image, string toolTip)
        {
            ImageTag imageTag = image != null ? image.Tag as ImageTag : null;

            if (imageTag == null)
            {
                imageTag = new ImageTag();
            }
            imageTag.ToolTip = toolTip;
            image.Tag = imageTag;
        }
    }
}
