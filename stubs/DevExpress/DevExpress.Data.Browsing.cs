// Stand-in for the data browsing part of the DevExpress.Data library (namespaces
// DevExpress.Data.Browsing and DevExpress.Data.Browsing.Design), which no served package provides.
// Only the members this product calls: browsing the properties of a data source along a member
// path, and a provider describing them (name and display name) for field lists.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Browsing.Design;

namespace DevExpress.Data.Browsing
{
    /// <summary>Browses a data source: the properties of its rows.</summary>
    public class DataBrowser
    {
        public DataBrowser(object dataSource, DataBrowser parent)
        {
            DataSource = dataSource;
            Parent = parent;
        }

        public object DataSource { get; private set; }

        public DataBrowser Parent { get; private set; }

        /// <summary>The type of the rows browsed.</summary>
        public virtual Type DataSourceType
        {
            get { return DataSource == null ? typeof(object) : ListBindingHelper.GetListItemType(DataSource); }
        }

        public virtual PropertyDescriptorCollection GetItemProperties()
        {
            return DataSource == null ? PropertyDescriptorCollection.Empty : ListBindingHelper.GetListItemProperties(DataSource);
        }
    }

    /// <summary>Browses a property of the rows of its parent browser.</summary>
    public class RelatedDataBrowser : DataBrowser
    {
        private readonly PropertyDescriptor prop;

        public RelatedDataBrowser(DataBrowser parent, PropertyDescriptor property)
            : base(parent.DataSource, parent)
        {
            prop = property;
        }

        public override Type DataSourceType
        {
            get
            {
                Type type = prop.PropertyType;
                if (typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string))
                    return ListBindingHelper.GetListItemType(type);
                return type;
            }
        }

        public override PropertyDescriptorCollection GetItemProperties()
        {
            return TypeDescriptor.GetProperties(DataSourceType);
        }
    }

    /// <summary>Finds browsers and properties of data sources by member path ("Customer.Address").</summary>
    public class DataContext : IDisposable
    {
        /// <summary>The browser of the member path, or null (when exceptions are suppressed) for a path naming no property.</summary>
        public DataBrowser GetDataBrowser(object dataSource, string dataMember, bool suppressException)
        {
            DataBrowser browser = new DataBrowser(dataSource, null);
            if (string.IsNullOrEmpty(dataMember))
                return browser;
            foreach (string part in dataMember.Split('.'))
            {
                PropertyDescriptor property = browser.GetItemProperties().Find(part, false);
                if (property == null)
                {
                    if (suppressException)
                        return null;
                    throw new ArgumentException("The data member '" + dataMember + "' names no property.", "dataMember");
                }
                browser = new RelatedDataBrowser(browser, property);
            }
            return browser;
        }

        public PropertyDescriptorCollection GetItemProperties(object dataSource, string dataMember)
        {
            DataBrowser browser = GetDataBrowser(dataSource, dataMember, true);
            return browser != null ? browser.GetItemProperties() : PropertyDescriptorCollection.Empty;
        }

        public void Dispose()
        {
        }
    }
}

namespace DevExpress.Data.Browsing.Design
{
    public interface IPropertyDescriptor
    {
        string Name { get; }

        string DisplayName { get; }

        bool IsComplex { get; }

        bool IsListType { get; }
    }

    /// <summary>Describes a property of a data source for a field list, by a display name of its own.</summary>
    public class FakedPropertyDescriptor : PropertyDescriptor, IPropertyDescriptor
    {
        private readonly PropertyDescriptor realProperty;
        private string displayName;

        public FakedPropertyDescriptor(PropertyDescriptor realProperty, string name, string displayName)
            : base(name, null)
        {
            this.realProperty = realProperty;
            this.displayName = displayName;
        }

        public PropertyDescriptor RealProperty
        {
            get { return realProperty; }
        }

        public override string DisplayName
        {
            get { return displayName; }
        }

        public bool IsComplex
        {
            get { return !realProperty.PropertyType.IsPrimitive && realProperty.PropertyType != typeof(string) && realProperty.PropertyType.IsClass && !IsListType; }
        }

        public bool IsListType
        {
            get { return typeof(IList).IsAssignableFrom(realProperty.PropertyType); }
        }

        public override Type ComponentType
        {
            get { return realProperty.ComponentType; }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        public override Type PropertyType
        {
            get { return realProperty.PropertyType; }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            return realProperty.GetValue(component);
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }

    public class GetPropertiesEventArgs : EventArgs
    {
        public GetPropertiesEventArgs(IPropertyDescriptor[] properties)
        {
            Properties = properties;
        }

        public IPropertyDescriptor[] Properties { get; private set; }
    }

    public interface IPropertiesProvider
    {
        void GetItemProperties(object dataSource, string dataMember, EventHandler<GetPropertiesEventArgs> action);

        void GetListItemProperties(object dataSource, string dataMember, EventHandler<GetPropertiesEventArgs> action);
    }

    /// <summary>Gives the properties of a data source's rows, described for a field list.</summary>
    public class PropertiesProvider : IPropertiesProvider
    {
        private readonly DataContext _dataContext = new DataContext();

        public DataContext DataContext
        {
            get { return _dataContext; }
        }

        public virtual void GetItemProperties(object dataSource, string dataMember, EventHandler<GetPropertiesEventArgs> action)
        {
            action(this, CreatePropertiesEventArgs(ProcessProperties(DataContext.GetItemProperties(dataSource, dataMember), dataSource, dataMember)));
        }

        public virtual void GetListItemProperties(object dataSource, string dataMember, EventHandler<GetPropertiesEventArgs> action)
        {
            GetItemProperties(dataSource, dataMember, action);
        }

        /// <summary>Describes each property by its name and display name, ordered by display name.</summary>
        protected IPropertyDescriptor[] ProcessProperties(PropertyDescriptorCollection properties, object dataSource, string dataMember)
        {
            return properties.Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable)
                .Select(p => (IPropertyDescriptor)new FakedPropertyDescriptor(p, p.Name, p.DisplayName))
                .OrderBy(p => p.DisplayName, StringComparer.CurrentCulture)
                .ToArray();
        }

        protected GetPropertiesEventArgs CreatePropertiesEventArgs(IPropertyDescriptor[] properties)
        {
            return new GetPropertiesEventArgs(properties);
        }
    }
}
