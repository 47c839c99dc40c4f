/*
 * Maps texture GUIDs to display names, using the groups of a configuration file that the base
 * class parses from the given filename.
 */
using System;
using System.Collections.Generic;

namespace EvviRex.FSUtils
{
    public class TerrainCfg : CfgParser
    {
        public TerrainCfg(string filename) : base(filename) {}

        public Dictionary<string, string> GetGUIDNameDict()
        {
            Dictionary<string, string> guidNameDict = new Dictionary<string, string>();

            foreach (CfgGroup group in this.Groups)
            {
                if ((group.Name.StartsWith("texture.")))
                {
                    CfgLine nameLine = group.FindLine("name");
                    CfgLine guidLine = group.FindLine("guid");

                    // Keys are lowercased, so GUIDs that differ only in case collide. The first
                    // group wins and later duplicates are skipped without throwing. Groups missing
                    // either line are ignored.
                    if (nameLine != null && guidLine != null && !guidNameDict.ContainsKey(guidLine.Content.ToLower()))
                        guidNameDict.Add(guidLine.Content.ToLower(), nameLine.Content);
                }
            }
            return guidNameDict;
        }
    }
}
