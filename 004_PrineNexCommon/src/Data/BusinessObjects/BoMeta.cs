/*
 * Declares attributes that attach display and visibility metadata to business-object members, and
 * works out by reflection whether a property shows in a requested section. PromptNameAttribute and
 * PropertyNameAttribute only store values that are set once in their constructors.
 * MemberVisibilityAttribute has two forms. On a class, built from member names, it maps each name
 * to a section. On a property, built from one section, it answers through its VisibleIn
 * properties. IsVisibleMember checks the class map first and the property's own attribute second,
 * and reports NotFound when neither covers the property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace PrineNex.Common.Data.BusinessObjects
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PromptNameAttribute : Attribute
    {
        private readonly string _name;
        public string Name
        {
            get { return _name; }
        }

        private readonly string _sortGroupName;
        public string SortGroupName
        {
            get { return _sortGroupName; }
        }

        private readonly bool _isTree;
        public bool IsTree
        {
            get { return _isTree; }
        }

        private readonly bool _allowSort;
        public bool AllowSort
        {
            get { return _allowSort; }
        }

        /// <summary>
        /// Only name is required and must be non-empty; by default there is no sort group, the
        /// member is not a tree and sorting is not allowed.
        /// </summary>
        public PromptNameAttribute(string name, string sortGroupName = null, bool isTree = false, bool allowSort = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name is null or empty");
            }
            _name = name;
            _sortGroupName = sortGroupName;
            _isTree = isTree;
            _allowSort = allowSort;
        }
    }

    public class PropertyNameAttribute : Attribute
    {
        private readonly string _name;
        public string Name
        {
            get { return _name; }
        }

        public PropertyNameAttribute(string name)
        {
            // An empty or null name is refused at attribute construction, which happens when the
            // attribute is read by reflection.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name is null or empty");
            }
            _name = name;
        }
    }

    public class MemberVisibilityAttribute : Attribute
    {
        private Section _section;
        private Dictionary<string, Section> _innerMembers;

        /// <summary>
        /// Maps every listed member name to the same section; a name listed twice makes
        /// Dictionary.Add throw ArgumentException. The single stored section is set only by the
        /// other constructor.
        /// </summary>
        public MemberVisibilityAttribute(Section section, params string[] fieldNames)
        {
            foreach (var fieldName in fieldNames)
            {
                InnerMembers.Add(fieldName, section);
            }
        }

        public MemberVisibilityAttribute(Section section)
        {
            _section = section;
        }

        //От параметра конструктора
        public Dictionary<string, Section> InnerMembers
        {
            // Created on first access, so callers never get null, even from a property-level
            // instance.
            get { return _innerMembers ?? (_innerMembers = new Dictionary<string, Section>()); }
        }

        public bool Suppress
        {
            get { return (Section & Section.None) == 0; }
        }

        public bool VisibleInReport
        {
            // Each VisibleIn check needs every bit of that section flag to be present in the
            // stored section.
            get { return (Section & Section.Report) == Section.Report; }
        }

        public bool VisibleInDashboard
        {
            get { return (Section & Section.Dashboard) == Section.Dashboard; }
        }

        public bool VisibleInTemplate
        {
            get { return (Section & Section.Template) == Section.Template; }
        }

        public bool VisibleInApi
        {
            get { return (Section & Section.Api) == Section.Api; }
        }

        private Section Section
        {
            get { return _section; }
        }

        //1.если Поле в списке по ссылки на класс и оно записан через конструктор класса и оно имеет соответствующую видимость. Visible 	
        //2.если Поле в списке по ссылки на класс и оно записан через конструктор класса и НЕ имеет соответствующую видимость. Hidden 				
        //3.если поля НЕТ в списке по ссылки на класс но оно имеет атрибут видимости. Visible||Hidden
        //4.если поля НЕТ в списке по ссылки на класс и оно НЕ имеет атрибут видимости. NotFound
        public static Visiblity IsVisibleMember(PropertyDescriptor property, Section visibility)
        {
            // Maps the descriptor to the reflection property with the same name and type on its
            // component type, then applies the rules below.
            return IsVisibleMember(property.ComponentType.GetProperty(property.Name, property.PropertyType), visibility);
        }

        public static Visiblity IsVisibleMember(PropertyInfo property, Section visibility)
        {
            // Looks on the type the property was reflected from, so asking through a derived type
            // finds that type's class attribute; attributes inherited from base classes count too.
            var classAttribute = Attribute.GetCustomAttribute(property.ReflectedType, typeof(MemberVisibilityAttribute)) as
                MemberVisibilityAttribute;
            if (classAttribute != null)
            {
                var section = Section.None;
                // Only members named in the class map are decided here; any other member falls
                // through to its own attribute.
                if (classAttribute.InnerMembers.TryGetValue(property.Name, out section))
                {
                    // Visible as soon as any requested section is also in the member's section:
                    // asking for Report|Api on a member mapped to Api fails Report, Dashboard and
                    // Template, then matches Api.
                    if (visibility.HasFlag(Section.Report) && section.HasFlag(Section.Report))
                    {
                        return Visiblity.Visible;
                    }
                    if (visibility.HasFlag(Section.Dashboard) && section.HasFlag(Section.Dashboard))
                    {
                        return Visiblity.Visible;
                    }
                    if (visibility.HasFlag(Section.Template) && section.HasFlag(Section.Template))
                    {
                        return Visiblity.Visible;
                    }
                    if (visibility.HasFlag(Section.Api) && section.HasFlag(Section.Api))
                    {
                        return Visiblity.Visible;
                    }
                    return Visiblity.Hidden;
                }
            }

            var propertyAttribute = Attribute.GetCustomAttribute(property, typeof(MemberVisibilityAttribute)) as MemberVisibilityAttribute;
            if (propertyAttribute != null)
            {
                if (visibility.HasFlag(Section.Report) && propertyAttribute.VisibleInReport)
                {
                    return Visiblity.Visible;
                }
                if (visibility.HasFlag(Section.Dashboard) && propertyAttribute.VisibleInDashboard)
                {
                    return Visiblity.Visible;
                }
                if (visibility.HasFlag(Section.Template) && propertyAttribute.VisibleInTemplate)
                {
                    return Visiblity.Visible;
                }
                if (visibility.HasFlag(Section.Api) && propertyAttribute.VisibleInApi)
                {
                    return Visiblity.Visible;
                }
                return Visiblity.Hidden;
            }
            return Visiblity.NotFound;
        }
    }
}
