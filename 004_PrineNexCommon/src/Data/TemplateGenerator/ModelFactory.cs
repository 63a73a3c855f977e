/*
 * Writes associations into an Entity Framework EDMX document held as an XElement tree. EdmxElement
 * locates the Runtime, StorageModels and ConceptualModels sections when it is constructed.
 * AddAssociationToEDMX then wraps each model's Schema in a SchemaElement, has EdmxXml build
 * Association and AssociationSet elements, and replaces any same-named elements already present.
 * Only the conceptual schema also gets a pair of NavigationProperty elements per association. All
 * edits are made in place on the tree passed to the constructor, and nothing here saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrineNex.Common.Data.TemplateGenerator
{
    public class EdmxElement
    {
        /// <summary>
        /// Each lookup uses First, so a document lacking Runtime, StorageModels or ConceptualModels
        /// throws InvalidOperationException here. The order matters because both models are
        /// searched for inside Runtime.
        /// </summary>
        public EdmxElement(XElement xmlRoot)
        {
            this.Element = xmlRoot;
            this.ModelRuntime = EdmxElement.GetModelRuntime(xmlRoot);
            this.StorageModel = EdmxElement.GetStorageModel(this.ModelRuntime);
            this.ConceptualModel = EdmxElement.GetConceptualModel(this.ModelRuntime);
        }

        public XElement ModelRuntime { get; set; }

        public XElement StorageModel { get; set;}

        public XElement ConceptualModel { get; set; }

        public XNamespace DefaultNamespace { get; set; }

        public XElement Element { get; set; }

        /// <summary>
        /// The storage schema is processed before the conceptual one; the two differ only in the
        /// namespace used for End types and in whether navigation properties are added.
        /// </summary>
        public void AddAssociationToEDMX(List<Association> associations)
        {
            List<XElement> schemas = new List<XElement>();
            schemas.Add(this.StorageModel);
            schemas.Add(this.ConceptualModel);

            foreach (var xmlSchemaContainer in schemas)
            {
                var defaultxmlNamespace = XNamespace.None;
                var edmxSchema = GetSchema(xmlSchemaContainer);
                string modelNamespace = string.Empty;
                // Storage-model End types are qualified with the "Self" alias, conceptual ones
                // with the schema's Namespace attribute, for example "Model.Customer".
                if (xmlSchemaContainer == this.StorageModel)
                    modelNamespace = "Self";
                else
                    modelNamespace = edmxSchema.EdmxModelNamespace;

                defaultxmlNamespace = edmxSchema.DefaultXmlNamespace;

                // Association elements go directly under Schema, and AssociationSet elements go
                // under its EntityContainer.
                AddAssociation(associations, edmxSchema.Element, assoc => EdmxXml.CreateXmlAssociation(assoc, defaultxmlNamespace, modelNamespace));
                AddAssociation(associations, edmxSchema.EntityContainer, assoc => EdmxXml.CreateXmlAssociationSet(assoc, defaultxmlNamespace));

                if (xmlSchemaContainer == this.ConceptualModel)
                {
                    edmxSchema.AddNavigationProperties(associations, modelNamespace);
                }
            }
        }

        public static IEnumerable<XElement> FindByName(XElement element, string name)
        {
            // Looks only at direct children; an element without a Name attribute never matches a
            // non-null name.
            return element.Elements().Where(e => (string)e.Attribute("Name") == name);
        }

        /// <summary>
        /// Existing elements with the association's name are removed before the new one is added,
        /// so a second run with "FK_Customer_Order" still leaves a single such element.
        /// </summary>
        public void AddAssociation(List<Association> associations, XElement targetElement, Func<Association, XElement> converter)
        {
            foreach (var assoc in associations)
            {
                var xassoc = converter(assoc);
                var xmatches = FindByName(targetElement, assoc.Name);

                if (xmatches != null)
                    xmatches.Remove();

                targetElement.Add(xassoc);
            }
        }

        public static XElement GetStorageModel(XElement edmxRuntime)
        {
            // Matching by local name ignores the element's XML namespace, and First throws if no
            // child matches.
            return edmxRuntime.Elements().Where(e => e.Name.LocalName == "StorageModels").First();
        }

        public static XElement GetConceptualModel(XElement edmxRuntime)
        {
            return edmxRuntime.Elements().Where(e => e.Name.LocalName == "ConceptualModels").First();
        }

        public static XElement GetModelRuntime(XElement xmlRoot)
        {
            return xmlRoot.Elements().Where(e => e.Name.LocalName == "Runtime").First();
        }

        public static SchemaElement GetSchema(XElement element)
        {
            // Takes the first Schema child of the model section.
            return new SchemaElement(element.Elements().Where(e => e.Name.LocalName == "Schema").First());
        }

    }


    public class EdmxXml
    {

        /// <summary>
        /// Name comes from target.Name, which defaults to the target entity. FromRole and ToRole
        /// are entity names, matching the Role values that CreateAssociationEnd writes.
        /// </summary>
        public static XElement CreateNavigationProperty(AssociationEntry source, AssociationEntry target, String relationship, XNamespace ns)
        {
            XElement result = new XElement(ns + "NavigationProperty",
                new XAttribute("Name", target.Name),
                new XAttribute("Relationship", relationship),
                new XAttribute("FromRole", source.Entity),
                new XAttribute("ToRole", target.Entity)
                );
            return result;
        }

        public static XElement CreateAssociationSetEnd(AssociationEntry assoc, XNamespace ns)
        {
            return new XElement(ns + "End",
                new XAttribute("Role", assoc.Entity),
                new XAttribute("EntitySet", assoc.Entity)
                );

        }
        /// <summary>
        /// Each End uses the entity name both as its Role and as its EntitySet name.
        /// </summary>
        public static XElement CreateXmlAssociationSet(Association assoc, XNamespace ns)
        {
            XElement name = new XElement(ns + "AssociationSet",
                new XAttribute("Name", assoc.Name),
                new XAttribute("Association", "Self." + assoc.Name));

            XElement source = EdmxXml.CreateAssociationSetEnd(assoc.Source, ns);
            XElement target = EdmxXml.CreateAssociationSetEnd(assoc.Target, ns);

            name.Add(source);
            name.Add(target);

            return name;
        }
        /// <summary>
        /// Produces an Association holding the source End, then the target End, then a
        /// ReferentialConstraint.
        /// </summary>
        public static XElement CreateXmlAssociation(Association assoc, XNamespace ns, string modelNamespace)
        {

            XElement name = new XElement(ns + "Association",
                new XAttribute("Name", assoc.Name)
                );

            XElement source = EdmxXml.CreateAssociationEnd(assoc.Source, ns, modelNamespace);
            XElement target = EdmxXml.CreateAssociationEnd(assoc.Target, ns, modelNamespace);

            name.Add(source);
            name.Add(target);

            var constraint = EdmxXml.CreateReferentialConstraint(assoc, ns);
            name.Add(constraint);

            return name;


        }

        /// <summary>
        /// Source is the principal and Target the dependent, each referencing its Property as the
        /// single key column.
        /// </summary>
        public static XElement CreateReferentialConstraint(Association assoc, XNamespace ns)
        {
            XElement result = new XElement(ns + "ReferentialConstraint");
            XElement principal = new XElement(ns + "Principal", new XAttribute("Role", assoc.Source.Entity));
            principal.Add(new XElement(ns + "PropertyRef", new XAttribute("Name", assoc.Source.Property)));
            XElement dependent = new XElement(ns + "Dependent", new XAttribute("Role", assoc.Target.Entity));
            dependent.Add(new XElement(ns + "PropertyRef", new XAttribute("Name", assoc.Target.Property)));

            result.Add(principal);
            result.Add(dependent);
            return result;
        }

        public static XElement CreateAssociationEnd(AssociationEntry assoc, XNamespace ns, string modelNamespace)
        {
            var mult = EdmxXml.MultiplicityToString(assoc.Multiplicity);

            var end = new XElement(ns + "End",
                new XAttribute("Role", assoc.Entity),
                new XAttribute("Type", modelNamespace + "." + assoc.Entity),
                new XAttribute("Multiplicity", mult));
            return end;
        }

        /// <summary>
        /// Values other than One, Many and ZeroOrOne map to an empty string.
        /// </summary>
        public static string MultiplicityToString(Multiplicity m)
        {
            string result = "";

            switch (m)
            {
                case Multiplicity.One:
                    result = "1";
                    break;
                case Multiplicity.Many:
                    result = "*";
                    break;
                case Multiplicity.ZeroOrOne:
                    result = "0..1";
                    break;
            }

            return result;
        }


    }

    public class SchemaElement
    {
        /// <summary>
        /// The EntityContainer lookup uses First, so a Schema without one throws here.
        /// </summary>
        public SchemaElement(XElement schema)
        {
            this.Element = schema;
            this.EntityContainer = GetEntityContainer(schema);
            this.EdmxModelNamespace = GetModelNamespace(schema);
            this.DefaultXmlNamespace = schema.GetDefaultNamespace();
        }

        public XElement EntityContainer { get; set; }

        public XElement Element { get; set; }

        public string EdmxModelNamespace { get; set; }

        public XNamespace DefaultXmlNamespace { get; set; }

        /// <summary>
        /// Each relationship is qualified as modelNamespace.Name. Existing navigation properties
        /// for it are removed from both entity types, then one is added on each side pointing at
        /// the other.
        /// </summary>
        public void AddNavigationProperties(List<Association> assocs, string modelNamespace)
        {
            foreach (var assoc in assocs)
            {
                var relationship = modelNamespace + "." + assoc.Name;
                this.ClearNavigationProperties(assoc.Source, relationship);
                this.ClearNavigationProperties(assoc.Target, relationship);
                this.AddNavigationProperty(assoc.Source, assoc.Target, relationship);
                this.AddNavigationProperty(assoc.Target, assoc.Source, relationship);
            }
        }

        public void AddNavigationProperty(AssociationEntry source, AssociationEntry target, string relationship)
        {
            XElement navprop = EdmxXml.CreateNavigationProperty(source, target, relationship, this.DefaultXmlNamespace);
            this.GetEntityType(source.Entity).Add(navprop);
        }

        public void ClearNavigationProperties(AssociationEntry source, string relationship)
        {
            var existins = SchemaElement.GetNavigationProperties(this.GetEntityType(source.Entity), relationship);

            if (existins != null)
                existins.Remove();
        }

        /// <summary>
        /// Matches EntityType elements in the schema's default namespace by Name and returns null
        /// when none matches.
        /// </summary>
        public XElement GetEntityType(string name)
        {
            return this.Element.Elements().Where(k => k.Name == this.DefaultXmlNamespace + "EntityType" && (string)k.Attribute("Name") == name).FirstOrDefault();
        }

        public static string GetModelNamespace(XElement schemaElement)
        {
            return (string)schemaElement.Attribute("Namespace");
        }

        public static IEnumerable<XElement> GetNavigationProperties(XElement entitityType, string relationshipName)
        {
            // Uses the entity type's own default namespace rather than the schema's.
            XNamespace ns = entitityType.GetDefaultNamespace();

            return entitityType.Elements().Where(k => k.Name == ns + "NavigationProperty" && (string)k.Attribute("Relationship") == relationshipName);

        }

        public static XElement GetEntityContainer(XElement schema)
        {
            return schema.Elements().Where(e => e.Name.LocalName == "EntityContainer").First();
        }
    }
}
