using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace FlightToolkit.SimProp
{
    /// <summary>
    /// Set of properties &amp; set definition. Any set name can be used for for constructor, file must match correct version for simulator used on import.
    /// </summary>
    /// <remarks>
    /// Only one PropertySet may exist per file, but it may contain many child PropertySets.
    /// </remarks>
    public class PropertySet
    {
        /// <summary>
        /// Create a PropertySet from a specific format.
        /// </summary>
        /// <param name="symbols">Symbols index (FSX, ESP, or FS9)</param>
        public static PropertySet CreateDocument(Symbols symbols)
        {
            // A null symbols argument falls back to Symbols.Load(null), and the other factories
            // follow the same rule.
            symbols = symbols ?? Symbols.Load(null);
            return new PropertySet(symbols, "SimBase.Document");
        }

        /// <summary>
        /// Create a PropertySet from a specific format given name and symbols file.
        /// </summary>
        /// <param name="symbols">Symbols index (FSX, ESP, or FS9)</param>
        /// <param name="name">PropertySet name e.g. Airplane, Document.Airplane, Effects.Surface.</param>
        /// <returns>empty PropertySet</returns>
        /// <remarks>if name includes namespace prefix, symbols must be appropriate version</remarks>
        public static PropertySet Create(Symbols symbols, string name)
        {
            symbols = symbols ?? Symbols.Load(null);
            return new PropertySet(symbols, name);
        }

        ///<summary>Load a simprop file</summary>
        ///<param name="symbols">symbol definitions for the file</param>
        ///<param name="inputStream">simprop document to deserialize</param>
        public static PropertySet Load(Symbols symbols, Stream inputStream)
        {
            symbols = symbols ?? Symbols.Load(null);
            // The stream is probed for the binary layout first, and anything that is not
            // recognised as binary is parsed as XML.
            return SPB.IsSPBFormat(inputStream) ? SPB.Read(symbols, inputStream) : XML.Read(symbols, inputStream);
        }

        /// <summary>Load a simprop file</summary>
        /// <param name="symbols">symbol definitions for the file</param>
        /// <param name="input">simprop (xml or binary) document to deserialize</param>
        public static PropertySet Load(Symbols symbols, string input)
        {
            // The file is opened only for the duration of the load, so the returned set keeps no
            // handle on it.
            using (var iStream = File.OpenRead(input))
            {
                return Load(symbols, iStream);
            }
        }

        private PropertySetDef def;
        private List<Property> childProperties;
        private List<PropertySet> childSets;

        /// <summary>
        /// The qualified name is resolved against the symbols, so it must name a known namespace
        /// and a set symbol. Otherwise construction throws before any child list exists.
        /// </summary>
        internal PropertySet(Symbols symbols, string qualifiedname)
        {
            NamespaceDef ns;
            string name;

            symbols.GetNamespaceAndName(qualifiedname, out ns, out name);
            if (ns == null)
                throw new InvalidOperationException("Invalid namespace");
            this.def = ns.GetSymbolDef(name) as PropertySetDef;
            if (def == null)
                throw new InvalidOperationException("Invalid symbol");

            childProperties = new List<Property>();
            childSets = new List<PropertySet>();
        }

        /// <summary>
        /// Used by readers and factories that already hold the resolved definition, so no name
        /// lookup is done here.
        /// </summary>
        internal PropertySet(PropertySetDef def)
        {
            this.def = def;
            childProperties = new List<Property>();
            childSets = new List<PropertySet>();
        }

        /// <summary>
        /// PropertySet name e.g. Airplane, Document.Airplane, Effects.Surface.
        /// </summary>
        /// <value>Name</value>
        /// <remarks>Excludes Namespace Prefix</remarks>
        public string Name
        {
            get
            {
                return def.Name;
            }
        }

        /// <summary>
        /// PropertySet name e.g. Simbase.Document, FlightSim.Document, FlightSim.Effects.Surface.
        /// </summary>
        /// <value>Namespace qualified name</value>
        public string NamespacedName
        {
            get
            {
                // For a set whose namespace is named FlightSim and whose definition is
                // Effects.Surface, this gives "FlightSim.Effects.Surface".
                return string.Format("{0}.{1}", def.namespaceDef.Name, def.Name);
            }
        }

        /// <summary>Save to xml format</summary>
        public override string ToString()
        {
            using (var oStream = new StringWriter())
            {
                using (var xw = new XmlTextWriter(oStream))
                {
                    xw.Formatting = Formatting.Indented;
                    // A null parent namespace makes the root element always carry its namespace
                    // prefix.
                    WriteXML(null, xw);
                }

                // The XmlTextWriter is disposed first so that all pending output is flushed into
                // the StringWriter before it is read.
                return oStream.ToString();
            }
        }

        /// <summary>
        /// Save file as type specified
        /// </summary>
        /// <param name="outputStream">stream to write/serialize content to</param>
        /// <param name="format">file type to write/serialize to</param>
        public void Save(Stream outputStream, Format format)
        {
            // Xml is the only text format, and every other Format value is passed on to the binary
            // writer.
            if (format == Format.XML)
            {
                XML.Write(this, outputStream);
            }
            else
            {
                SPB.Write(this, outputStream, format);
            }
        }

        /// <summary>
        /// Save file as type specified
        /// </summary>
        /// <param name="output">file to write</param>
        /// <param name="format">file type to write</param>
        public void Save(string output, Format format)
        {
            // FileMode.Create truncates an existing file, so a shorter document leaves no trailing
            // bytes from the old one.
            using (var oStream = File.Open(output, FileMode.Create, FileAccess.Write))
            {
                Save(oStream, format);
            }
        }

        /// <summary>
        /// Child properties of this property set
        /// </summary>
        public IEnumerable<Property> ChildProperties
        {
            get { return childProperties; }
        }

        /// <summary>
        /// Child sets of this property set
        /// </summary>
        public IEnumerable<PropertySet> ChildSets
        {
            get { return childSets; }
        }

        /// <summary>
        /// A cardinality override on the set definition wins over the symbol's own cardinality.
        /// Unknown in the override falls through to the symbol.
        /// </summary>
        private bool IsPropertyMultipleCardinality(NamespaceDef namespaceDef, string name)
        {
            var card = Cardinality.Unknown;

            var index = def.propertyNames.IndexOf(name);
            if (index >= 0)
                card = def.propertyCardinalityOverrides[index];
            if (card == Cardinality.Unknown)
                card = namespaceDef.GetSymbolDef(name).Cardinality;

            return (card == Cardinality.Multiple);
        }

        /// <summary>
        /// Get a specific child set
        /// </summary>
        /// <param name="name">set name</param>
        /// <params name="name">delimeted by backslash "\"</params>
        /// <returns>PropertySet if match found</returns>
        public PropertySet GetChildSet(string name)
        {
            // "A\B\C" walks down through the first child set named A, then the first named B, and
            // returns the first set named C, or null when any of them is missing.
            return GetChildSets(name.Split('\\'), 0).FirstOrDefault();
        }

        /// <summary>
        /// Get child sets with the same name
        /// </summary>
        /// <param name="name">set name</param>
        /// <params name="name">delimeted by backslash "\"</params>
        /// <returns>Collection of PropertySet if match found</returns>
        public IEnumerable<PropertySet> GetChildSets(string name)
        {
            return GetChildSets(name.Split('\\'), 0);
        }

        /// <summary>
        /// Get a specific child set
        /// </summary>
        /// <param name="name">set name</param>
        /// <params name="name">delimeted by backslash "\"</params>
        /// <returns>PropertySet if match found</returns>
        public PropertySet ChildSet(string name)
        {
            IEnumerable<PropertySet> childSets = GetChildSets(name);

            // This is equivalent to FirstOrDefault, but it enumerates the match twice.
            if (childSets.Count() <= 0)
                return null;
            return childSets.First();
        }

        /// <summary>
        /// Get child properties by name
        /// </summary>
        /// <param name="name">set name</param>
        /// <params name="name">delimeted by backslash "\"</params>
        /// <returns>Collection of Property if any match found</returns>
        public IEnumerable<Property> GetChildProperties(string name)
        {
            return GetChildProperties(name.Split('\\'), 0);
        }

        /// <summary>
        /// Get a specific child property
        /// </summary>
        /// <param name="name">property name</param>
        /// <params name="name">delimeted by backslash "\"</params>
        /// <returns>Property if match found</returns>
        public Property GetChildProperty(string name)
        {
            var childProps = GetChildProperties(name);

            // The null check is needed because the private lookup returns null, not an empty
            // sequence, when an intermediate set is missing.
            if (childProps == null || childProps.Count() <= 0)
                return null;
            return childProps.First();
        }

        /// <summary>
        /// Removes child property
        /// </summary>
        /// <param name="prop">removes first occurance of property</param>
        public bool RemoveChildProperty(Property prop)
        {
            return childProperties.Remove(prop);
        }
        /// <summary>
        /// Removes child property
        /// </summary>
        /// <param name="name">removes first occurance of property</param>
        /// <returns>return true if successfully removes property</returns>
        public bool RemoveChildProperty(string name)
        {
            // This removes only the first property whose short name matches. The namespaced form
            // is not matched at the last segment.
            return RemoveChildProperties(name.Split('\\'), 0, false);
        }

        /// <summary>
        /// Removes all child properties
        /// </summary>
        /// <param name="name">delimeted by backslash "\"</param>
        /// <returns>true if successfully removes all instances</returns>
        public bool RemoveChildProperties(string name)
        {
            return RemoveChildProperties(name.Split('\\'), 0, true);
        }

        /// <summary>
        /// Removes child set
        /// </summary>
        /// <param name="name">removes first occurance of set</param>
        /// <returns>return true if successfully removes</returns>
        public bool RemoveChildSet(string name)
        {
            return RemoveChildSets(name.Split('\\'), 0, false);
        }

        /// <summary>
        /// Removes child set
        /// </summary>
        /// <param name="set">removes child set</param>
        /// <returns>return true if successfully removes</returns>
        public bool RemoveChildSet(PropertySet set)
        {
            return childSets.Remove(set);
        }

        /// <summary>
        /// Removes all child sets
        /// </summary>
        /// <param name="name">child set to remove</param>
        /// <returns>true if successfully removes all instances</returns>
        public bool RemoveChildSets(string name)
        {
            return RemoveChildSets(name.Split('\\'), 0, true);
        }

        /// <summary>
        /// Create a new property as child of this set
        /// </summary>
        /// <param name="name">property name, delimeted by backslash "\"</param>
        /// <returns>a new instance of Property added to Simprop</returns>
        public Property CreateChildProperty(string name)
        {
            return CreateChildProperty(name.Split('\\'), 0);
        }

        /// <summary>
        /// Create a new property as child of this set
        /// </summary>
        /// <param name="names">array of child set names</param>
        /// <param name="nameIndex">position of name in names array</param>
        /// <returns>a new instance of Property added to Simprop</returns>
        public Property CreateChildProperty(string[] names, int nameIndex)
        {
            // At the last path segment the property is created here. Earlier segments descend into
            // child sets, creating missing ones along the way.
            if (nameIndex == names.Length - 1)
            {
                // Create a property
                string name;
                NamespaceDef namespaceDef;
                def.namespaceDef.GetNamespaceAndName(names[nameIndex], out namespaceDef, out name);

                // Names in the set definition are compared case-insensitively, so "Id" and "id"
                // resolve to the same declared property.
                int index = def.propertyNames.FindIndex(x => x.Equals(name, System.StringComparison.OrdinalIgnoreCase));

                SymbolDef symDef;
                if (index < 0)
                {
                    // Not specified in set definition

                    if (def.policy == Policy.Inclusive)
                        throw new System.InvalidOperationException("Unexpected child property name '" + name + "' in set '" + Name + "'");

                    symDef = namespaceDef.GetSymbolDef(name);
                    if (symDef == null)
                        throw new System.InvalidOperationException("Could not find symbol '" + name + "' in namespace '" + namespaceDef.Name + "'.  Referenced from set '" + Name + "'");

                    if (!(symDef is PropertyDef))
                        throw new System.InvalidOperationException("Symbol '" + name + "' in namespace '" + namespaceDef.Name + "' is not a property.  Referenced from set '" + Name + "'");

                    if (symDef.Cardinality == Cardinality.Single)
                    {
                        // An undeclared single property may be added once: the check looks at
                        // the existing children.
                        if (childProperties.FirstOrDefault(x => x.def.Id == symDef.Id) != null)
                            throw new System.InvalidOperationException("Property '" + name + "'already exists in set '" + Name + "'");
                    }
                }
                else
                {
                    // Specified in set definition
                    symDef = def.namespaceDef.GetSymbolDef(def.properties[index]);
                    if (symDef == null)
                        throw new System.InvalidOperationException("Could not find symbol '" + name + "' in namespace '" + def.namespaceDef.Name + "'");
                    if (!(symDef is PropertyDef))
                        throw new System.InvalidOperationException("Symbol '" + name + "' in namespace '" + def.namespaceDef.Name + "' is not a property.  Referenced from set '" + Name + "'");

                    // An explicit override in the set takes precedence. Only when the override is
                    // Unknown does the symbol's own cardinality decide single-ness.
                    if (def.propertyCardinalityOverrides[index] == Cardinality.Single || (def.propertyCardinalityOverrides[index] == Cardinality.Unknown && symDef.Cardinality == Cardinality.Single))
                    {
                        if (childProperties.FirstOrDefault(x => x.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase)) != null)
                            throw new System.InvalidOperationException("Property '" + name + "'already exists in set '" + Name + "'");
                    }
                }
                var newProp = new Property((PropertyDef)symDef);
                // Attribute-serialized properties are kept ahead of the others. The insert goes
                // before the last existing attribute property, or at position 0 if there is none.
                if (newProp.def.SerializeAsXmlAttribute)
                {
                    var last = childProperties.FindLastIndex(x => x.def.SerializeAsXmlAttribute);
                    if (last < 0)
                        last = 0;
                    childProperties.Insert(last, newProp);
                }
                else
                    childProperties.Add(newProp);

                return newProp;
            }
            else
            {
                // An intermediate segment matches either the short name or the namespaced name of
                // an existing child set.
                var parentSet = childSets.Where(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase) || x.NamespacedName.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase));
                if (parentSet.Count() == 0)
                {
                    // A missing intermediate set is created with the same validation as a leaf, so
                    // policy and cardinality rules apply to every level of the path.
                    var newSet = CreateChildSet(names[nameIndex]);
                    return newSet.CreateChildProperty(names, nameIndex + 1);
                }
                else
                {
                    return parentSet.First().CreateChildProperty(names, nameIndex + 1);
                }
            }
        }

        /// <summary>
        /// Creates a new child set
        /// </summary>
        /// <param name="name">delimeted by backslash "\"</param>
        /// <returns>instance of new PropertySet</returns>
        public PropertySet CreateChildSet(string name)
        {
            return CreateChildSet(name.Split('\\'), 0);
        }


        /// <summary>
        /// Create a new child set as child of this set
        /// </summary>
        /// <param name="names">array of child set names</param>
        /// <param name="nameIndex">position of name in names array</param>
        /// <returns>a new PropertySet added to Simprop</returns>
        public PropertySet CreateChildSet(string[] names, int nameIndex)
        {
            // This mirrors CreateChildProperty: the leaf is validated and created, and
            // intermediate sets are found or created on the way down.
            if (nameIndex == names.Length - 1)
            {
                // Create a property set
                string name;
                NamespaceDef namespaceDef;
                def.namespaceDef.GetNamespaceAndName(names[nameIndex], out namespaceDef, out name);

                // find child name in child definitions
                int index = def.propertyNames.FindIndex(x => x.Equals(name, System.StringComparison.OrdinalIgnoreCase));

                SymbolDef symDef;
                if (index < 0)
                {
                    // Not specified in set definition

                    if (def.policy == Policy.Inclusive)
                        throw new System.InvalidOperationException("Unexpected child property name '" + name + "' in set '" + Name + "'");

                    symDef = namespaceDef.GetSymbolDef(name);
                    if (symDef == null)
                        throw new System.InvalidOperationException("Could not find symbol '" + name + "' in namespace '" + namespaceDef.Name + "'");
                    if (!(symDef is PropertySetDef))
                        throw new System.InvalidOperationException("Symbol '" + symDef.Type.Name + "' in namespace '" + namespaceDef.Name + "' is not a set.  Referenced from set '" + Name + "'");
                }
                else
                {
                    // Specified in set definition
                    symDef = def.namespaceDef.GetSymbolDef(def.properties[index]);
                    if (symDef == null)
                        throw new System.InvalidOperationException("Could not find symbol '" + name + "' in namespace '" + def.namespaceDef.Name + "'");
                    if (!(symDef is PropertySetDef))
                        throw new System.InvalidOperationException("Symbol '" + symDef.Type.Name + "' in namespace '" + def.namespaceDef.Name + "' is not a set.  Referenced from set '" + Name + "'");
                }

                // handle the case where we're adding a node without actually have added multiple cardinality
                if (!IsPropertyMultipleCardinality(namespaceDef, name))
                {
                    // This uses an ordinal, case-sensitive comparison, unlike the case-insensitive
                    // lookups used for path matching.
                    if (childSets.FirstOrDefault(x => string.Equals(x.Name, name)) != null)
                        throw new System.InvalidOperationException(string.Format("PropertySet {0} already contains a value for {1}", this.Name, name));
                }

                var newSet = new PropertySet((PropertySetDef)symDef);
                childSets.Add(newSet);

                return newSet;
            }
            else
            {
                var parentSet = childSets.Where(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase) || x.NamespacedName.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase));
                if (parentSet.Count() == 0)
                {
                    // Cannot find parent set.  Create one.
                    var newSet = CreateChildSet(names[nameIndex]);

                    // create remaining pieces
                    return newSet.CreateChildSet(names, nameIndex + 1);
                }
                else
                {
                    return parentSet.First().CreateChildSet(names, nameIndex + 1);
                }
            }
        }






        /// <summary>
        /// Adds a child set
        /// </summary>
        /// <param name="childSet">childset to add</param>
        public void AddChildSet(PropertySet childSet)
        {
            // An inclusive parent accepts only children whose symbol id appears in its
            // definition's declared list.
            if (this.def.policy == Policy.Inclusive && !this.def.properties.Contains(childSet.def.Id))
                throw new System.InvalidOperationException(string.Format("{1} is not a valid child of PropertySet {0}", this.Name, childSet.Name));

            if (!IsPropertyMultipleCardinality(childSet.def.namespaceDef, childSet.Name))
            {
                if(childSets.FirstOrDefault(x => string.Equals(x.Name, childSet.Name)) != null)
                    throw new System.InvalidOperationException(string.Format("PropertySet {0} already contains a value for {1}", this.Name, childSet.Name));
            }
            childSets.Add(childSet);
        }
        /// <summary>
        /// Adds a child property to this set
        /// </summary>
        /// <param name="childProperty">child property to add</param>
        public void AddChildProperty(Property childProperty)
        {
            if (this.def.policy == Policy.Inclusive && !this.def.properties.Contains(childProperty.def.Id))
                throw new System.InvalidOperationException(string.Format("{1} is not a valid child of PropertySet {0}", this.Name, childProperty.Name));

            if (!IsPropertyMultipleCardinality(childProperty.def.namespaceDef, childProperty.Name))
            {
                if (childProperties.FirstOrDefault(x => string.Equals(x.Name, childProperty.Name)) != null)
                    throw new InvalidOperationException(string.Format("PropertySet {0} already contains a value for {1}", this.Name, childProperty.Name));
            }
            childProperties.Add(childProperty);
        }
        /// <summary>
        /// The id value is upper-cased so that merge matching ignores case. A set without an "id"
        /// property yields null and is left out of merging.
        /// </summary>
        private string GetIDProperty(PropertySet set)
        {
            var idProp = set.GetChildProperty("id");
            if (idProp != null)
                return idProp.String.ToUpper();
            return null;
        }
        /// <summary>
        /// Merge a PropertySet to another
        /// </summary>
        /// <param name="mergeSet">Simprop file to merge with.  This is overwritten by contents in Simprop</param>
        public void Merge(PropertySet mergeSet)
        {
            // strPrevID holds the id of the previous merge entry, so that each inserted or moved
            // entry lands right after its predecessor in this set.
            string strPrevID = string.Empty;
            var mappedBaseSets = new Dictionary<string, PropertySet>();
            foreach (PropertySet set in childSets)
            {
                if (GetIDProperty(set) != null)
                    mappedBaseSets.Add(GetIDProperty(set), set);
            }

            for (int index = 0; index < mergeSet.childSets.Count; index++)
            {
                var set = mergeSet.childSets[index];
                string ID = GetIDProperty(set);

                bool wasMerged = false;
                if (ID != null)
                {
                    if (mappedBaseSets.ContainsKey(ID))
                    {
                        // A matched entry counts as changed when its serialized XML differs,
                        // ignoring case, so a difference only in letter case does not trigger a
                        // replacement.
                        bool valChanged = mappedBaseSets[ID].ToString().ToLower() != set.ToString().ToLower();
                        bool idMoved = false;
                        int mgrPreviousIndex = childSets.IndexOf(mappedBaseSets[ID]);
                        // A match also counts as moved when the entry before it here differs from
                        // the entry before it in the merge source. For example, base order A,B and
                        // merge order C,B makes B moved.
                        if (mgrPreviousIndex > 0 && index > 0)
                        {
                            var prevChildID = GetIDProperty(childSets[mgrPreviousIndex - 1]);
                            var mergePrevID = GetIDProperty(mergeSet.childSets[index - 1]);
                            idMoved = prevChildID != mergePrevID;
                        }
                        else if (mgrPreviousIndex > 0 && index == 0)
                            strPrevID = GetIDProperty(childSets[mgrPreviousIndex - 1]) ?? string.Empty;

                        if (valChanged || idMoved)
                        {

                            // A changed or moved entry is removed here and re-inserted below from
                            // the merge source, so the incoming copy replaces the old one.
                            childSets.Remove(mappedBaseSets[ID]);
                            mappedBaseSets.Remove(ID);
                            wasMerged = true;
                        }
                    }
                    else
                    {
                        // An id not present here is always inserted.
                        wasMerged = true;
                    }

                    if (wasMerged)
                    {
                        
                        int mgrNewIndex = -1;
                        // Without an anchor id the entry is appended. With one, it goes right
                        // after the anchor, or is appended when the anchor is the last entry.
                        if (strPrevID != string.Empty)
                        {
                            PropertySet prev = mappedBaseSets[strPrevID];
                            mgrNewIndex = childSets.IndexOf(prev);
                        }

                        if (mgrNewIndex == -1 || mgrNewIndex == childSets.Count - 1)
                            childSets.Add(set);
                        else
                            childSets.Insert(mgrNewIndex + 1, set);
                        mappedBaseSets.Add(ID, set);
                    }
                    // Only entries with an id update the anchor. Sets without an id in the merge
                    // source are skipped entirely.
                    strPrevID = ID;
                }

            }
        }

        private IEnumerable<PropertySet> GetChildSets(string[] names, int nameIndex)
        {
            var child = childSets.Where(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase) || x.NamespacedName.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase));
            if (nameIndex == names.Length - 1)
            {
                return child;
            }
            // An intermediate segment with no matching child set gives no sets.
            if (child.Count() == 0)
                return Enumerable.Empty<PropertySet>();
            return child.First().GetChildSets(names, nameIndex + 1);
        }

        private IEnumerable<Property> GetChildProperties(string[] names, int nameIndex)
        {
            if (nameIndex == names.Length - 1)
            {
                return childProperties.Where(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase) || x.NamespacedName.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase));
            }

            var childSet = childSets.Where(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase) || x.NamespacedName.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase));
            if (childSet.Count() == 0)
                return null;

            return childSet.First().GetChildProperties(names, nameIndex + 1);
        }

        private bool RemoveChildProperties(string[] names, int nameIndex, bool removeAll)
        {
            if (nameIndex == names.Length - 1)
            {
                if (removeAll) return childProperties.RemoveAll(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase)) > 0;
                else
                {
                    int index = childProperties.FindIndex(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase));
                    if (index >= 0)
                    {
                        childProperties.RemoveAt(index);
                        return true;
                    }
                    return false;
                }
            }
            // A missing intermediate set makes First throw. Only the final segment tolerates no
            // match.
            return childSets.Where(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase) || x.NamespacedName.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase)).First().RemoveChildProperties(names, nameIndex + 1, removeAll);
        }
        private bool RemoveChildSets(string[] names, int nameIndex, bool removeAll)
        {
            if (nameIndex == names.Length - 1)
            {
                if (removeAll) return childSets.RemoveAll(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase)) > 0;
                else
                {
                    int index = childSets.FindIndex(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase));
                    if (index >= 0)
                    {
                        childSets.RemoveAt(index);
                        return true;
                    }
                    return false;
                }
            }
            return childSets.Where(x => x.Name.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase) || x.NamespacedName.Equals(names[nameIndex], System.StringComparison.OrdinalIgnoreCase)).First().RemoveChildSets(names, nameIndex + 1, removeAll);
        }

        internal void WriteXML(NamespaceDef parentNamespace, XmlTextWriter xw)
        {
            string prefix = "";

            // The namespace prefix is omitted only when the parent's namespace resolves this set's
            // id. That keeps names unambiguous when namespaces are mixed.
            if ((parentNamespace == null) || (parentNamespace.GetSymbolDef(def.Id) == null))
                prefix = def.namespaceDef.Name + ".";

            xw.WriteStartElement(prefix + def.Name);

            // write attributes
            foreach (var child in childProperties.Where(x => x.Attribute))
            {
                child.WriteXML(def.namespaceDef, xw);
            }
            // write non-attributes
            foreach (var child in childProperties.Where(x => x.Attribute == false))
            {
                child.WriteXML(def.namespaceDef, xw);
            }
            foreach (var child in childSets)
            {
                child.WriteXML(def.namespaceDef, xw);
            }

            xw.WriteEndElement();
        }


        internal void ReadXML(Symbols symbols, XmlTextReader xr)
        {
            var namespaceDef = def.namespaceDef;

            // The starting depth is recorded so that reading stops at this element's own end tag,
            // not at the end tag of a nested element.
            int depth = xr.Depth;

            while (xr.MoveToNextAttribute())
            {
                var nameParts = xr.LocalName.Split('.');
                string name;
                var nameNamespaceDef = namespaceDef;

                if (nameParts.Length > 1)
                {
                    // A prefix names the namespace of this name alone. Unprefixed names resolve in
                    // the set's own namespace, as WriteXML writes them.
                    nameNamespaceDef = symbols.GetNamespaceDef(nameParts[0]);
                    name = nameParts[1];
                }
                else
                    name = nameParts[0];

                SymbolDef symDef;
                symDef = nameNamespaceDef.GetSymbolDef(name);

                // this should always be a prop
                if (symDef.Type.Type != FlightToolkit.SimProp.Type.PropertySet)
                {
                    var propXMLAttribute = new Property((PropertyDef)symDef);
                    propXMLAttribute.ReadXML(xr);
                    childProperties.Add(propXMLAttribute);
                }
                else
                    throw new System.IO.InvalidDataException("Invlide symbol type");
            }

            // Should be on element if element empty (<something />), then do not read another node.
            xr.MoveToElement();
            if (!xr.IsEmptyElement)
            {
                while (xr.Read())
                {
                    switch (xr.NodeType)
                    {
                        case XmlNodeType.Element:
                            var nameParts = xr.LocalName.Split('.');
                            string name;
                            var nameNamespaceDef = namespaceDef;

                            if (nameParts.Length > 1)
                            {
                                nameNamespaceDef = symbols.GetNamespaceDef(nameParts[0]);
                                name = nameParts[1];
                            }
                            else
                                name = nameParts[0];

                            var symDef = nameNamespaceDef.GetSymbolDef(name);

                            if (symDef.Type.Type == FlightToolkit.SimProp.Type.PropertySet)
                            {
                                var childSet = new PropertySet((PropertySetDef)symDef);
                                childSet.ReadXML(symbols, xr);
                                childSets.Add(childSet);
                            }
                            else
                            {
                                var newProp = new Property((PropertyDef)symDef);
                                newProp.ReadXML(xr);
                                childProperties.Add(newProp);
                            }

                            break;
                        case XmlNodeType.EndElement:
                            // Only the end tag at the recorded depth finishes this set. Child sets
                            // consume their own end tags during their recursive reads.
                            if (depth == xr.Depth) return;
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Every symbol id used in the tree is recorded once, in first-seen order. That order gives
        /// the integer indices the binary writer emits.
        /// </summary>
        internal void BuildGuidTable(OrderedDictionary<System.Guid, int> idToObjectSizeTable)
        {
            if (!idToObjectSizeTable.ContainsKey(def.Id))
                idToObjectSizeTable.Add(def.Id, -1);
            foreach (var prop in childProperties) prop.BuildGuidTable(idToObjectSizeTable);
            foreach (var ps in childSets) ps.BuildGuidTable(idToObjectSizeTable);
        }

        internal void WriteBinaryData(OrderedDictionary<System.Guid, int> idToObjectSizeTable, Format format, BinaryWriter bw)
        {
            // The object is referenced by its index in the id table, not by its Guid.
            bw.Write(idToObjectSizeTable.IndexOfKey(def.Id));
            if (format == Format.FlightBinary)
                bw.Write(0);

            // Children are buffered first so their total byte length can be written ahead of them.
            var ms = new MemoryStream();
            BinaryWriter bw2 = new BinaryWriter(ms);

            foreach (var prop in childProperties) prop.WriteBinaryData(idToObjectSizeTable, format, bw2);
            foreach (var ps in childSets) ps.WriteBinaryData(idToObjectSizeTable, format, bw2);

            // A zero index marks the end of the set, and FlightBinary adds one more zero word
            // after it. The reader relies on this to find the end.
            bw2.Write(0);
            if (format == Format.FlightBinary)
                bw2.Write(0);

            // The size written here counts the end marker too, so a reader can skip or bound the
            // whole body.
            bw.Write((Int32)ms.Length);
            bw.Write(ms.GetBuffer(), 0, (Int32)ms.Length);
        }

        internal void ReadBinaryData(Symbols symbols, OrderedDictionary<System.Guid, int> idToObjectSizeTable, Format format, BinaryReader br)
        {
            if (def.Type.Type == FlightToolkit.SimProp.Type.PropertySet)
            {
                if (format == Format.FlightBinary)
                    br.ReadInt32();

                int size = br.ReadInt32();
                long startPosition = br.BaseStream.Position;
                // The loop is bounded by the size prefix. Children are read until the body's byte
                // count is used up.
                while (br.BaseStream.Position < startPosition + size)
                {
                    int objectId = br.ReadInt32();
                    // The index is resolved back to a Guid through the file's own id table, and
                    // then to a definition in the symbols.
                    var symDef = symbols.GetSymbolDef(idToObjectSizeTable.GetKeyByIndex(objectId));
                    if (symDef == null)
                        throw new System.IO.InvalidDataException("The format of the SimProp file does not appear to match the schema.  Make sure you are not trying to convert an old file.  A symbol with ID '" + idToObjectSizeTable.GetKeyByIndex(objectId).ToString() + "' was not found.");

                    // Check for end of set
                    if (symDef.Type.Type == Type.None)
                    {
                        // In FlightBinary one trailing zero word remains after the marker, four
                        // bytes before the end, and it is consumed here.
                        if (format == Format.FlightBinary && br.BaseStream.Position == startPosition + size - 4)
                            br.ReadInt32();
                        else if (format == Format.FSXBinary && br.BaseStream.Position == startPosition + size)
                            continue;
                        else
                            throw new System.IO.InvalidDataException("Error reading binary format.");
                        break;
                    }

                    if (symDef.Type.Type == Type.PropertySet)
                    {
                        var childSet = new PropertySet((PropertySetDef)symDef);
                        childSet.ReadBinaryData(symbols, idToObjectSizeTable, format, br);
                        childSets.Add(childSet);
                    }
                    else
                    {
                        var newProp = new Property((PropertyDef)symDef);
                        newProp.ReadBinaryData(idToObjectSizeTable, format, br);
                        childProperties.Add(newProp);
                    }

                }
            }
            else
                throw new System.IO.InvalidDataException("UNEXPECTED TYPE FOR PROPERTY SET");
        }

    }
}
