/*
 * Builds a property definition from its XML element, taking the value type, the XML form, the
 * localization mode and, for enums, the list of names that Property uses when reading and writing
 * values.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace FlightToolkit.SimProp
{
    class PropertyDef : SymbolDef
    {
        internal bool SerializeAsXmlAttribute { get; private set; }
        internal Localize Localize { get; private set; }
        internal EnumDef EnumDef { get; private set; }

        internal PropertyDef(Symbols symbols, NamespaceDef namespaceDef, XElement def)
            : base(namespaceDef, def, Cardinality.Single)
        {
            // An empty id skips the type attribute and uses the type named "UNDEFINED".
            if (this.Id != Guid.Empty)
                this.Type = symbols.LookupTypeDefByName(def.Attribute("type").Value);
            else
                this.Type = symbols.LookupTypeDefByName("UNDEFINED");

            XAttribute attr = def.Attribute("xml_io");
            if (attr != null) // do we serialize as an xml element?
            {
                // Only the value "attribute", in any letter case, selects the attribute form. Any
                // other value, or no xml_io attribute, gives the element form.
                SerializeAsXmlAttribute = attr.Value.Equals("attribute", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                SerializeAsXmlAttribute = false;
            }

            XAttribute localize = def.Attribute("localize");
            if (localize != null)
            {
                Localize = LookupLocalizeByName(localize.Value);
            }
            else
            {
                Localize = Localize.No;
            }

            if (this.Type.Type == FlightToolkit.SimProp.Type.Enum)
            {
                // Enum definitions take their names from a child EnumDef element.
                XElement enumdef = def.Element("EnumDef");
                this.EnumDef = new EnumDef(enumdef);
            }
        }
    }
}
