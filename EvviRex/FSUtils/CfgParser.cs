/*
 * Turns a .cfg text file into CfgGroup objects holding CfgLine key/value pairs, and answers value
 * lookups from them. The constructor reads the file once, top to bottom. Each bracketed header
 * opens a new group, and later key=value lines attach to the most recent group. Lookups match
 * group names by lower case and keys without regard to case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// A .cfg file of [group] sections holding key=value lines. Group names are kept in lower
    /// case; keys are matched without regard to case.
    /// </summary>
    public class CfgParser
    {
        public List<CfgGroup> Groups { get; private set; }

        public CfgParser(string filename)
        {
            Groups = new List<CfgGroup>();
            CfgGroup group = null;
            foreach (string rawLine in File.ReadAllLines(filename))
            {
                string line = rawLine.Trim();
                // A header such as "[ Area.001 ]" becomes the group "area.001".
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    group = new CfgGroup(line.Substring(1, line.Length - 2).Trim().ToLower());
                    Groups.Add(group);
                }
                else if (group != null && line.Contains("=") && !line.StartsWith(";") && !line.StartsWith("//"))
                {
                    // Only the first "=" splits the line, so "a=b=c" gives key "a" and value
                    // "b=c".
                    int split = line.IndexOf('=');
                    group.Lines.Add(new CfgLine(line.Substring(0, split).Trim(), line.Substring(split + 1).Trim()));
                }
            }
        }

        /// <summary>
        /// The value of item in the first group of that name, or an empty string.
        /// </summary>
        public string GetItemFromGroupAsString(string group, string item)
        {
            // Groups sharing a name are searched in file order, and the first one holding the key
            // wins.
            CfgLine line = Groups.Where(x => x.Name == group.ToLower()).Select(x => x.FindLine(item)).FirstOrDefault(x => x != null);
            return line != null ? line.Content : string.Empty;
        }
    }

    public class CfgGroup
    {
        public string Name { get; private set; }
        public List<CfgLine> Lines { get; private set; }

        public CfgGroup(string name)
        {
            Name = name;
            Lines = new List<CfgLine>();
        }

        public CfgLine FindLine(string key)
        {
            // Returns null when no key matches. With duplicate keys, the first line wins.
            return Lines.FirstOrDefault(x => x.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class CfgLine
    {
        public string Key { get; private set; }
        public string Content { get; private set; }

        public CfgLine(string key, string content)
        {
            Key = key;
            Content = content;
        }
    }
}
