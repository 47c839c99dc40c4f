/*
 * Reads a scenery configuration file into a list of SceneryItem entries, one per "[Area" section,
 * and enumerates them in file order. Each line is trimmed, lowercased and split on '=', and known
 * keys fill the current item's fields. A relative "local" value is resolved against the FS path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.AutogenConfigurationMerger
{
    public class SceneryConfiguration: IEnumerable
    {
        List<SceneryItem> sceneryItems;
        SceneryItem currentItem;
        string fsPath;
        public SceneryConfiguration(string cfgPath, string inFSPath)
        {
            fsPath = inFSPath;
            sceneryItems = new List<SceneryItem>();
            ParseCFGFile(cfgPath);
        }

        void ParseCFGFile(string cfgPath)
        {
            
            using (var reader = new StreamReader(cfgPath))
            {
                // Lines before the first "[Area" header go into this item, which is never added to
                // the list.
                currentItem = new SceneryItem();

                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine().Trim();
                    ParseLine(line);
                }
            }
        }

        /// <summary>
        /// A value containing ':' is taken as an absolute path. A trailing "scenery" folder is
        /// dropped: "scenery\world\scenery" becomes fsPath\scenery\world.
        /// </summary>
        void SetPath()
        {
            if(currentItem.Local.Contains(":"))
            {
                currentItem.Path = currentItem.Local;
            }
            else
            {
                currentItem.Path = Path.Combine(fsPath, currentItem.Local);
            }

            if (Path.GetFileName(currentItem.Path).ToLower() == "scenery")
            {
                currentItem.Path = Path.GetDirectoryName(currentItem.Path);
            }
        }

        void ParseLine(string line)
        {
            if (line.StartsWith("[Area"))
            {
                currentItem = new SceneryItem();
                sceneryItems.Add(currentItem);
            }
            else if (line.Length > 0)
            {
                // Because the whole line is lowercased, titles and paths are stored in lowercase
                // too.
                var parts = line.ToLower().Split(new Char[] { '=' });

                if (parts[0] == "title")
                {
                    currentItem.Title = parts[1];
                }
                else if (parts[0] == "local")
                {
                    currentItem.Local = parts[1];
                    SetPath();
                }
                else if (parts[0] == "layer")
                {
                    currentItem.Layer = Convert.ToInt32(parts[1]);
                }
                else if (parts[0] == "active")
                {
                    currentItem.Active = Convert.ToBoolean(parts[1]);
                }
                else if (parts[0] == "required")
                {
                    currentItem.Required = Convert.ToBoolean(parts[1]);
                }
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (SceneryItem sceneryItem in sceneryItems)
            {
                yield return sceneryItem;
            }
        }
    }
}
