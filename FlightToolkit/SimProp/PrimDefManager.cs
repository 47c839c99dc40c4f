/*
 * Loads symbol definition XML into namespace objects and resolves names and GUIDs across them. The
 * NamespaceDef constructor reads only the SymbolDef root's name and its included filenames, which
 * it returns to the caller. Validate then receives the included namespaces and parses property and
 * set definitions. Lookups check local properties, then local sets, then each include in list
 * order, recursing depth first, so the first match wins. EnumDef separately reads an enum's symbol
 * prefix and its value names.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

using FlightToolkit;

namespace FlightToolkit.SimProp
{
  internal class EnumDef
  {
    internal EnumDef(XElement def)
    {
      // The list is created before the null check, so a null element leaves an empty list and a
      // null Prefix.
      EnumValues = new List<string>();

      if (def == null)
      {
        return;
      }

      // Both spellings of the prefix attribute are accepted, and the lowercase one is checked
      // first.
      XAttribute prefixAttr = def.Attribute("symbolprefix");
      if (prefixAttr == null)
      {
        prefixAttr = def.Attribute("symbolPrefix");
      }
      Prefix = prefixAttr.Value;

      // Descendants searches the whole subtree, so nested EnumVal elements are also collected, in
      // document order.
      foreach (XElement enumValueElement in def.Descendants("EnumVal"))
      {
        string name = enumValueElement.Attribute("name").Value;

        // When xml_name is present it replaces name; name="A" with xml_name="B" stores B.
        XAttribute xmlNameAttr = enumValueElement.Attribute("xml_name");
        if (xmlNameAttr != null)
        {
          name = xmlNameAttr.Value;
        }

        EnumValues.Add(name);
      }
    }
    internal string Prefix { get; private set; }
    internal List<string> EnumValues { get; private set; }
  }

  internal class NamespaceDef
  {
    /// <summary>
    /// Used by GetNamespaceAndName to resolve a qualified name's namespace part.
    /// </summary>
    private Symbols symbols;
    /// <summary>
    /// Searched after local definitions; assigned only in Validate.
    /// </summary>
    private List<NamespaceDef> Includes;

    internal NamespaceDef(Symbols symbols, XElement def, out List<string> includeFiles)
    {
      // Only the local name is compared, so a root element in an XML namespace is still accepted.
      if (def.Name.LocalName != "SymbolDef")
      {
        throw new InvalidDataException("Error parsing propdef, SymbolDef is missing.");
      }
      this.symbols = symbols;
      Name = def.Attribute("name").Value;

      includeFiles = new List<string>();
      foreach (XElement symbolIncludeElement in def.Descendants("SymbolInclude"))
      {
        string filename = symbolIncludeElement.Attribute("filename").Value;
        // Guid.Parse throws FormatException on a malformed id before the checks below run.
        Guid id = Guid.Parse(symbolIncludeElement.Attribute("id").Value);

        // Each include needs a non-empty filename and an id other than Guid.Empty; otherwise the
        // namespace is rejected.
        if (filename != string.Empty && id != Guid.Empty)
        {
          includeFiles.Add(filename);
        }
        else
        {
          throw new InvalidDataException("Error parsing SymbolInclude");
        }
      }
    }

    /// <summary>
    /// Must run before any lookup, because PropertyDefs, SetDefs and Includes are only assigned
    /// here.
    /// </summary>
    internal void Validate(XElement def, List<NamespaceDef> includeNamespaceDefs)
    {
      Includes = includeNamespaceDefs;

      IEnumerable<XElement> propertyDefElements = def.Descendants("PropertyDef");
      PropertyDefs = new Dictionary<Guid, SymbolDef>();
      foreach (XElement propertyElement in propertyDefElements)
      {
        var property = new PropertyDef(symbols, this, propertyElement);
        // Dictionary.Add throws on a repeated Id, so duplicate property ids in one file fail the
        // load.
        PropertyDefs.Add(property.Id, property);
      }

      // Elements named SetDef or SetDev are both read as sets; Union drops an element matched
      // twice.
      IEnumerable<XElement> setDefElements = def.Descendants("SetDef").Union(def.Descendants("SetDev"));
      SetDefs = new Dictionary<Guid, SymbolDef>();
      foreach (XElement setElement in setDefElements)
      {
        var set = new PropertySetDef(symbols, this, setElement);
        SetDefs.Add(set.Id, set);
      }

      // Member names are resolved only after every local property and set exists, so a set may
      // name items defined later in the file or in an include.
      foreach (var setKVP in SetDefs)
      {
        PropertySetDef set = setKVP.Value as PropertySetDef;
        if (set.propertyNames != null)
        {
          foreach (string propName in set.propertyNames)
          {
            // The name may match a property or a set, locally or in an include; an unmatched name
            // aborts validation.
            Guid id = LookupSymbolIDByName(propName);
            if (id != Guid.Empty)
              set.properties.Add(id);
            else
              throw new InvalidDataException(String.Format("Warning: Unknown property '{0}' in set '{1}' while processing symbol file '{2}'", propName, set.Name, this.Name));
          }
        }

      }
    }

    internal string Name { get; private set; }

    internal Dictionary<Guid, SymbolDef> PropertyDefs { get; private set; }
    internal Dictionary<Guid, SymbolDef> SetDefs { get; private set; }

    internal SymbolDef GetLocalSymbolDef(Guid guid)
    {
      SymbolDef symbolDef;
      // If an id is in both dictionaries, the property wins.
      if (PropertyDefs.TryGetValue(guid, out symbolDef)) return symbolDef;
      if (SetDefs.TryGetValue(guid, out symbolDef)) return symbolDef;
      return null;
    }

    internal SymbolDef GetSymbolDef(Guid guid)
    {
      SymbolDef symbolDef = GetLocalSymbolDef(guid);
      if (symbolDef != null) return symbolDef;
      foreach (NamespaceDef includedFile in Includes)
      {
        symbolDef = includedFile.GetSymbolDef(guid);
        if (symbolDef != null) return symbolDef;
      }
      return null;
    }

    internal SymbolDef GetSymbolDef(string name)
    {
      //first look for it in properties then look for it in the sets

      var possibleProperties = from x in PropertyDefs where x.Value.Name.Equals(name, StringComparison.OrdinalIgnoreCase) select x;
      // Matching ignores case; among several matches, First takes one in dictionary enumeration
      // order.
      if (possibleProperties.Count() > 0) return possibleProperties.First().Value;

      var possibleSets = from x in SetDefs where x.Value.Name.Equals(name, StringComparison.OrdinalIgnoreCase) select x;
      if (possibleSets.Count() > 0) return possibleSets.First().Value;

      foreach (NamespaceDef includedFile in Includes)
      {
        SymbolDef symbolDef = includedFile.GetSymbolDef(name);
        if (symbolDef != null) return symbolDef;
      }
      return null;
    }

    internal Guid LookupSymbolIDByName(string name)
    {
      var possibleProperties = from x in PropertyDefs where x.Value.Name.Equals(name, StringComparison.OrdinalIgnoreCase) select x;
      if (possibleProperties.Count() > 0) return possibleProperties.First().Key;

      var possibleSets = from x in SetDefs where x.Value.Name.Equals(name, StringComparison.OrdinalIgnoreCase) select x;
      if (possibleSets.Count() > 0) return possibleSets.First().Key;

      foreach (NamespaceDef includedFile in Includes)
      {
        Guid id = includedFile.LookupSymbolIDByName(name);
        if (id != Guid.Empty) return id;
      }
      // Guid.Empty is the not-found result that Validate checks for.
      return Guid.Empty;
    }

    internal PropertySetDef LookupSetDefByName(string name)
    {
      // Only sets are considered, so a property with the same name is ignored.
      var possibleSets = from x in SetDefs where x.Value.Name.Equals(name, StringComparison.OrdinalIgnoreCase) select x;
      if (possibleSets.Count() > 0) return possibleSets.First().Value as PropertySetDef;

      foreach (NamespaceDef includedFile in Includes)
      {
        PropertySetDef setDef = includedFile.LookupSetDefByName(name);
        if (setDef != null) return setDef;
      }
      return null;
    }

    internal void GetNamespaceAndName(string name, out NamespaceDef newNamespace, out string newName)
    {
      string[] fullName = name.Split('.');

      // "A.B" resolves namespace A through symbols and returns name B; "B" stays in this
      // namespace; "A.B.C" throws.
      if (fullName.Count() == 2)
      {
        newNamespace = symbols.GetNamespaceDef(fullName[0]);
        newName = fullName[1];
      }
      else if (fullName.Count() == 1)
      {
        newNamespace = this;
        newName = fullName[0];
      }
      else
      {
        throw new ArgumentException("Invalid name", "name");
      }
    }
  }
}
