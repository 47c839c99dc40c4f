/*
 * Builds one set definition from a schema element: its policy and, per declared child, a name plus
 * optional localize and cardinality overrides kept in parallel lists at matching indices. The type
 * is looked up as SET and the base gets Multiple cardinality. With basedOn, an earlier set's names
 * and overrides come first; the id list is left empty by this constructor.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace FlightToolkit.SimProp
{
    internal class PropertySetDef : SymbolDef
    {
        /// <summary>
        /// Left at the enum's default when the element has no policy attribute.
        /// </summary>
        internal Policy policy;
        /// <summary>
        /// PropertySet reads this at the index it finds in propertyNames, so ids must line up
        /// one-to-one with the names.
        /// </summary>
        internal List<System.Guid> properties;
        internal List<string> propertyNames;
        /// <summary>
        /// Unknown means no override, and PropertySet then falls back to the child symbol's own
        /// cardinality.
        /// </summary>
        internal List<Cardinality> propertyCardinalityOverrides;
        internal List<Localize> propertyLocalizeOverrides;

        internal PropertySetDef(Symbols symbols, NamespaceDef namespaceDef, XElement def)
            :
            base(namespaceDef, def, Cardinality.Multiple)
        {
            this.Type = symbols.LookupTypeDefByName("SET");

            XAttribute policyNode = def.Attribute("policy");
            if (policyNode != null)
                policy = LookupPolicyByName(policyNode.Value);

            XAttribute basedOn = def.Attribute("basedOn");
            if(basedOn != null)
            {
                // A basedOn set must already be defined in the namespace. Its declared children
                // are copied first, and this set's own entries are appended after them. The ids are
                // resolved from the names in Validate, so only the names are copied.
                PropertySetDef baseSet = namespaceDef.LookupSetDefByName(basedOn.Value);
                if(baseSet != null)
                {
                    properties = new List<System.Guid>();
                    propertyNames = new List<string>(baseSet.propertyNames);
                    propertyLocalizeOverrides = new List<Localize>(baseSet.propertyLocalizeOverrides);
                    propertyCardinalityOverrides = new List<Cardinality>(baseSet.propertyCardinalityOverrides);
                }
                else
                    throw new System.Exception("Unknown basedOn set '" + basedOn.Value + "'");
            }
            else
            {
                properties = new List<System.Guid>();
                propertyNames = new List<string>();
                propertyLocalizeOverrides = new List<Localize>();
                propertyCardinalityOverrides = new List<Cardinality>();
            }


            // Descendants matches property elements at any depth under the set element, not only
            // direct children.
            foreach (XElement prop in def.Descendants("property"))
            {
                // properties is not filled here: NamespaceDef.Validate adds one id per name once
                // every symbol of the file is loaded.
                propertyNames.Add(prop.Attribute("name").Value);

                Localize loc = Localize.Unknown;
                XAttribute localize = prop.Attribute("localize");
                if (localize != null)
                    loc = LookupLocalizeByName(localize.Value);

                Cardinality card = Cardinality.Unknown;
                XAttribute cardinality = prop.Attribute("cardinality");
                if (cardinality != null)
                    card = LookupCardinalityByName(cardinality.Value);

                // A value is appended for every name even without the attribute, keeping the three
                // name-indexed lists equal in length.
                propertyLocalizeOverrides.Add(loc);
                propertyCardinalityOverrides.Add(card);
            }
        }

        private static Policy LookupPolicyByName(string name)
        {
            // Both names match ignoring case, so "Inclusive" and "INCLUSIVE" give the same policy;
            // anything else throws below.
            if (name.Equals("unrestricted", System.StringComparison.OrdinalIgnoreCase))
                return Policy.Unrestricted;
            else if (name.Equals("inclusive", System.StringComparison.OrdinalIgnoreCase))
                return Policy.Inclusive;
            throw new System.Exception("Unknown SimProp policy");
        }
    }
}
