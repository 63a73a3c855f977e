/*
 * Shows an object's properties in a property grid only when a string resource exists for them.
 * Each property is wrapped in a descriptor whose display name is the resource text, and properties
 * without a resource are dropped.
 */
using System.ComponentModel;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Grid
{
   #region IQTypeConverter
   /// <summary>
   /// Defines a converter for data grid view property serialization
   /// </summary>
   internal class IQTypeConverter : ExpandableObjectConverter
   {
      public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
      {
         var properties = base.GetProperties(context, value, attributes);

         var newProperties = new System.Collections.Generic.List<PropertyDescriptor>(properties.Count);

         var valueType = value.GetType();
         foreach (PropertyDescriptor property in properties)
         {
            // The key joins namespace, type name and property name with dots; for example,
            // property Width on type A.B.Opts gives key A.B.Opts.Width.
            string resourceID = valueType.Namespace + "." + valueType.Name + "." + property.Name;

            if (IQResourceManager.StringResources.Contains(resourceID))
               newProperties.Add(new IQDisplayNamePropertyDescriptor(property, IQResourceManager.StringResources.GetString(resourceID)));
         }

         return new PropertyDescriptorCollection(newProperties.ToArray(), true);
      }
   }
   #endregion
}
