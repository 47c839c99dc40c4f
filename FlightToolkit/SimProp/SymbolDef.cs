using System;
using System.Xml.Linq;

namespace FlightToolkit.SimProp
{
    /// <summary>
    /// Common part of a property or set definition: its id, name, type and cardinality, read from
    /// the definition's element in a symbol file.
    /// </summary>
    internal abstract class SymbolDef
    {
        internal NamespaceDef namespaceDef;

        internal SymbolDef(NamespaceDef namespaceDef, XElement def, Cardinality defaultCardinality)
        {
            this.namespaceDef = namespaceDef;
            XAttribute id = def.Attribute("id");
            Id = id != null ? Guid.Parse(id.Value) : Guid.Empty;
            Name = def.Attribute("name").Value;

            XAttribute cardinality = def.Attribute("cardinality");
            Cardinality = cardinality != null ? LookupCardinalityByName(cardinality.Value) : defaultCardinality;
        }

        internal Guid Id { get; private set; }
        internal string Name { get; private set; }
        internal TypeDef Type { get; set; }
        internal Cardinality Cardinality { get; private set; }

        internal static Localize LookupLocalizeByName(string name)
        {
            if (name.Equals("no", StringComparison.OrdinalIgnoreCase))
                return Localize.No;
            else if (name.Equals("yes", StringComparison.OrdinalIgnoreCase))
                return Localize.Yes;
            throw new Exception("Unknown SimProp localize '" + name + "'");
        }

        internal static Cardinality LookupCardinalityByName(string name)
        {
            if (name.Equals("single", StringComparison.OrdinalIgnoreCase))
                return Cardinality.Single;
            else if (name.Equals("multiple", StringComparison.OrdinalIgnoreCase))
                return Cardinality.Multiple;
            throw new Exception("Unknown SimProp cardinality '" + name + "'");
        }
    }
}
