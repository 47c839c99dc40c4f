using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FlightToolkit.SimProp
{
    /// <summary>
    /// The symbol definitions of a propdefs folder: one NamespaceDef per symbol file.
    /// </summary>
    public class Symbols
    {
        private Dictionary<string, NamespaceDef> namespaces = new Dictionary<string, NamespaceDef>(StringComparer.OrdinalIgnoreCase);

        private Symbols()
        {
        }

        /// <summary>
        /// Loads every symbol file of a folder; null loads the folder "propdefs" in the working
        /// folder. Included files are validated before the files that include them.
        /// </summary>
        public static Symbols Load(string folder)
        {
            var symbols = new Symbols();
            var files = new Dictionary<string, KeyValuePair<XElement, NamespaceDef>>(StringComparer.OrdinalIgnoreCase);
            var includes = new Dictionary<NamespaceDef, List<string>>();

            foreach (string file in Directory.GetFiles(folder ?? Path.Combine(Environment.CurrentDirectory, "propdefs"), "*.xml"))
            {
                XElement root = XDocument.Load(file).Root;
                if (root.Name.LocalName != "SymbolDef")
                    continue;

                List<string> includeFiles;
                var namespaceDef = new NamespaceDef(symbols, root, out includeFiles);
                symbols.namespaces.Add(namespaceDef.Name, namespaceDef);
                files.Add(Path.GetFileName(file), new KeyValuePair<XElement, NamespaceDef>(root, namespaceDef));
                includes.Add(namespaceDef, includeFiles);
            }

            var validated = new HashSet<NamespaceDef>();
            foreach (var file in files.Values)
                symbols.Validate(file, files, includes, validated);
            return symbols;
        }

        private void Validate(KeyValuePair<XElement, NamespaceDef> file, Dictionary<string, KeyValuePair<XElement, NamespaceDef>> files, Dictionary<NamespaceDef, List<string>> includes, HashSet<NamespaceDef> validated)
        {
            if (!validated.Add(file.Value))
                return;

            var includeNamespaceDefs = new List<NamespaceDef>();
            foreach (string includeFile in includes[file.Value])
            {
                KeyValuePair<XElement, NamespaceDef> included;
                if (!files.TryGetValue(Path.GetFileName(includeFile), out included))
                    throw new InvalidDataException("Symbol file '" + includeFile + "' included by '" + file.Value.Name + "' not found.");
                Validate(included, files, includes, validated);
                includeNamespaceDefs.Add(included.Value);
            }
            file.Value.Validate(file.Key, includeNamespaceDefs);
        }

        internal NamespaceDef GetNamespaceDef(string name)
        {
            NamespaceDef namespaceDef;
            namespaces.TryGetValue(name, out namespaceDef);
            return namespaceDef;
        }

        /// <summary>
        /// "SimBase.Document" gives the namespace SimBase and the name Document; a name without a
        /// namespace is found in the namespace that defines it.
        /// </summary>
        internal void GetNamespaceAndName(string qualifiedName, out NamespaceDef ns, out string name)
        {
            string[] parts = qualifiedName.Split('.');
            if (parts.Length == 2)
            {
                ns = GetNamespaceDef(parts[0]);
                name = parts[1];
            }
            else if (parts.Length == 1)
            {
                SymbolDef symbolDef = namespaces.Values.Select(x => x.GetSymbolDef(qualifiedName)).FirstOrDefault(x => x != null);
                ns = symbolDef != null ? symbolDef.namespaceDef : null;
                name = qualifiedName;
            }
            else
            {
                throw new ArgumentException("Invalid name", "qualifiedName");
            }
        }

        internal SymbolDef GetSymbolDef(Guid id)
        {
            return namespaces.Values.Select(x => x.GetLocalSymbolDef(id)).FirstOrDefault(x => x != null);
        }

        internal TypeDef LookupTypeDefByName(string name)
        {
            if (name.Equals("SET", StringComparison.OrdinalIgnoreCase))
                return new TypeDef(name, Type.PropertySet);
            if (name.Equals("UNDEFINED", StringComparison.OrdinalIgnoreCase))
                return new TypeDef(name, Type.None);

            Type type;
            if (Enum.TryParse(name, true, out type) && type != Type.None && type != Type.PropertySet)
                return new TypeDef(name, type);
            throw new InvalidDataException("Unknown SimProp type '" + name + "'");
        }
    }
}
