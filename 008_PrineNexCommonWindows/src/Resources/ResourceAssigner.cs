using System;
using System.Resources;
using System.Windows.Forms;

namespace PrineNex.Common.Resources
{
    /// <summary>
    /// Hands the resources of one manager to a control and all controls below it. A string manager
    /// fills the texts of <see cref="IResource"/> controls, an embedded (image) manager the images
    /// of <see cref="IImageResource"/> controls.
    /// </summary>
    /// <remarks>
    /// The root control gets the given prefix; every named control below it gets the prefix plus
    /// "." plus its own name (for example "App.Views.CustomerEdit.btnSave"), whatever container it
    /// sits in. Controls without a name are passed over, but their children are not.
    /// </remarks>
    public class ResourceAssigner
    {
        private readonly IQResourceManager _resourceManager;

        public ResourceAssigner(IQResourceManager resourceManager)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            _resourceManager = resourceManager;
        }

        /// <summary>
        /// Assigns the resources to the control (when assignRoot is set) and to all its children.
        /// </summary>
        public void AssignControlResourceData(Control control, string resourcePraefix, bool assignRoot = true)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            if (assignRoot)
            {
                Assign(control, resourcePraefix);
            }

            AssignChildren(control, resourcePraefix);
        }

        /// <summary>
        /// Writes the keys missing for the control and all its children. A control writes its
        /// own name behind the prefix, so the children get the root prefix plus ".".
        /// </summary>
        public void UpdateControlResourceData(Control control, IResourceWriter writer, string resourcePraefix)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            int lastDot = resourcePraefix.LastIndexOf('.');
            if (lastDot >= 0)
            {
                Update(control, writer, resourcePraefix.Substring(0, lastDot + 1));
            }

            UpdateChildren(control, writer, resourcePraefix + ".");
        }

        private void AssignChildren(Control parent, string resourcePraefix)
        {
            foreach (Control child in parent.Controls)
            {
                if (!string.IsNullOrEmpty(child.Name))
                {
                    Assign(child, resourcePraefix + "." + child.Name);
                }

                AssignChildren(child, resourcePraefix);
            }
        }

        private void UpdateChildren(Control parent, IResourceWriter writer, string resourcePraefix)
        {
            foreach (Control child in parent.Controls)
            {
                if (!string.IsNullOrEmpty(child.Name))
                {
                    Update(child, writer, resourcePraefix);
                }

                UpdateChildren(child, writer, resourcePraefix);
            }
        }

        private void Assign(Control control, string resourcePraefix)
        {
            IQEmbeddedResourceManager imageManager = _resourceManager as IQEmbeddedResourceManager;
            if (imageManager != null)
            {
                IImageResource imageResource = control as IImageResource;
                if (imageResource != null)
                {
                    imageResource.AssignImageData(imageManager, resourcePraefix);
                }
                return;
            }

            IResource resource = control as IResource;
            if (resource != null)
            {
                resource.AssignResourceData(_resourceManager, resourcePraefix);
            }
        }

        private void Update(Control control, IResourceWriter writer, string resourcePraefix)
        {
            IQEmbeddedResourceManager imageManager = _resourceManager as IQEmbeddedResourceManager;
            if (imageManager != null)
            {
                IImageResource imageResource = control as IImageResource;
                if (imageResource != null)
                {
                    imageResource.UpdateImageData(imageManager, writer, resourcePraefix);
                }
                return;
            }

            IResource resource = control as IResource;
            if (resource != null)
            {
                resource.UpdateResourceData(_resourceManager, writer, resourcePraefix);
            }
        }
    }
}
