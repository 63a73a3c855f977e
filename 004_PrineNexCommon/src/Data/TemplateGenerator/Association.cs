/*
 * Holds the two ends of a foreign-key association for the EDMX writer; each end names an entity,
 * its key property, its multiplicity and an optional display name.
 */
using System;

namespace PrineNex.Common.Data.TemplateGenerator
{
    public class Association
    {

        public Association()
        {
            Source = new AssociationEntry();
            Target = new AssociationEntry();
            IsTwoWayBinding = false;
        }
        public string Name
        {
            get
            {
                // For example, Target.Entity "Customer" and Source.Entity "Order" give
                // "FK_Customer_Order"; if either entity is null the name is empty.
                if (Source.Entity != null && Target.Entity != null)
                    return "FK_" + Target.Entity + "_" + Source.Entity;
                else
                    return "";
            }
        }

        public AssociationEntry Source { get; set; }

        public AssociationEntry Target { get; set; }

        public bool IsTwoWayBinding { get; set; }

    }

    public class AssociationEntry
    {
        private string name;
        public String Name
        {
            get
            {
                // Falls back to Entity when no name was set, so a navigation property built from
                // this end is named after the entity by default.
                if (this.name == null)
                {
                    return this.Entity;
                }
                else
                {
                    return this.name;
                }
            }
            set { this.name = value; }
        }

        public string Entity { get; set; }
        public string Property { get; set; }
        public Multiplicity Multiplicity { get; set; }


    }
}
