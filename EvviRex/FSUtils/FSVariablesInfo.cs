/*
 * Loads a tab-separated table of simulator variables from an embedded resource once, into a single
 * shared instance. It answers lookups between a variable's offset, GUID, FS2004 name and FSX name,
 * and also returns the variable's type range, default value, time and angle limits. The table is
 * held as parallel lists filled row by row in FillLists, so the same index in every list describes
 * one row. Each lookup finds an index in one key list with IndexOf and reads another list at that
 * index, so only the first matching row counts. Misses return null, Guid.Empty or fixed fallback
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

// ---- FSVariablesInfo -----------------------------------------------------
// This class allows to find the XML file name for a given variable dependening
// on the FS version used and reverse
// It reads its information from an embedded text resource

namespace EvviRex.FSUtils
{
    public class FSVariablesInfo
    {
        /// <summary>
        /// Set by the static field initializer, so the resource is parsed once, when the type is
        /// first used; the runtime runs type initialization only once even with several threads.
        /// </summary>
        private static readonly FSVariablesInfo instance = new FSVariablesInfo();
        /// <summary>
        /// All ten lists are parallel: row i of the resource sits at index i in each of them, so
        /// they must always be appended together.
        /// </summary>
        private List<String> offsetList; 
        private List<Guid> guidList;
        private List<String> nameListFS2004;
        private List<String> nameListFSX;
        private List<String> typeList;
        private List<int> defaultValueList;
        private List<double> timeList;
        private List<double> startAngleList;
        private List<double> endAngleList;
        private List<string> descriptionList;

        public static FSVariablesInfo Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to reach the table.
        /// </summary>
        private FSVariablesInfo()
        {
            FillLists();
        }

        private void FillLists()
        {
            offsetList = new List<string>();
            guidList = new List<Guid>();
            nameListFS2004 = new List<string>();
            nameListFSX = new List<string>();
            typeList = new List<string>();
            defaultValueList = new List<int>();
            timeList = new List<double>();
            startAngleList = new List<double>();
            endAngleList = new List<double>();
            descriptionList = new List<string>();

            // The resource bytes are decoded as UTF-8 and split into lines on Environment.NewLine.
            string[] lines = Regex.Split(Encoding.UTF8.GetString(FSUtilsResource.VariableInfo), Environment.NewLine);
            foreach (string line in lines)
            {
                // Lines starting with # are comments, and empty lines are skipped. Every other
                // line must hold at least nine tab-separated fields, because fields[0] to
                // fields[8] are read without a length check and a shorter line throws.
                if (!line.StartsWith("#") && line.Length > 0)
                {
                    string[] fields = line.Split(new char[] { '\t' });
                    // Offsets are stored in trimmed form so that lookups, which trim their
                    // argument the same way, match regardless of leading zeros or letter case.
                    offsetList.Add(TrimOffset(fields[0]));

                    // A GUID column of "0" means the row has no GUID, and Guid.Empty is stored so
                    // the lists stay aligned; any other value must be a format the Guid
                    // constructor accepts, or loading throws.
                    if (fields[1] != "0")
                    {
                        guidList.Add(new Guid(fields[1]));
                    }
                    else
                    {
                        guidList.Add(Guid.Empty);
                    }

                    nameListFS2004.Add(fields[2]);
                    nameListFSX.Add(fields[3]);
                    typeList.Add(fields[4]);
                    // Numeric columns are converted with Convert, which throws on text that does
                    // not parse as a number.
                    defaultValueList.Add(Convert.ToInt32(fields[5]));
                    timeList.Add(Convert.ToDouble(fields[6]));
                    startAngleList.Add(Convert.ToDouble(fields[7]));
                    endAngleList.Add(Convert.ToDouble(fields[8]));

                    // The description is the only optional column; rows without it get an empty
                    // string so descriptionList stays the same length as the others.
                    if (fields.Length > 9)
                    {
                        descriptionList.Add(fields[9]);
                    }
                    else
                    {
                        descriptionList.Add("");
                    }
                }
            }
        }

        /// <summary>
        /// When several rows share a GUID, including Guid.Empty, the first such row wins.
        /// </summary>
        public string GetFS2004NameFromGuid(Guid guid)
        {
            if (guidList.Contains(guid))
                return nameListFS2004[guidList.IndexOf(guid)];

            return null;
        }

        public string GetFSXNameFromGuid(Guid guid)
        {
            if (guidList.Contains(guid))
                return nameListFSX[guidList.IndexOf(guid)];

            return null;
        }

        /// <summary>
        /// FSX names are searched before FS2004 names, so a name present in both lists resolves
        /// through its FSX row. A row without a GUID returns Guid.Empty, the same value a miss
        /// returns.
        /// </summary>
        public Guid GetGUIDFromName(string name)
        {
            if(nameListFSX.Contains(name))
                return guidList[nameListFSX.IndexOf(name)];

            if (nameListFS2004.Contains(name))
                return guidList[nameListFS2004.IndexOf(name)];

            return Guid.Empty;
        }

        /// <summary>
        /// The argument is trimmed like the stored offsets: for example "00A4" becomes "a4" and
        /// matches a row stored as "0a4".
        /// </summary>
        public string GetFS2004NameFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if(offsetList.Contains(offset))
                return nameListFS2004[offsetList.IndexOf(offset)];

            return null;
        }

        public string GetFSXNameFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if(offsetList.Contains(offset))
                return nameListFSX[offsetList.IndexOf(offset)];

            return null;
        }

        public string GetOffsetFromName(string name)
        {
            if(nameListFSX.Contains(name))
                return offsetList[nameListFSX.IndexOf(name)];

            if (nameListFS2004.Contains(name))
                return offsetList[nameListFS2004.IndexOf(name)];

            return null;
        }

        /// <summary>
        /// A row without a description column returns an empty string, which differs from the null
        /// returned for an unknown name.
        /// </summary>
        public string GetDescriptionFromName(string name)
        {
            if (nameListFSX.Contains(name))
                return descriptionList[nameListFSX.IndexOf(name)];

            if (nameListFS2004.Contains(name))
                return descriptionList[nameListFS2004.IndexOf(name)];

            return null;
        }

        /// <summary>
        /// An unknown name returns 0, which cannot be told apart from a row whose default is 0.
        /// </summary>
        public int GetDefaultValueFromName(string name)
        {
            if (nameListFSX.Contains(name))
                return defaultValueList[nameListFSX.IndexOf(name)];

            if (nameListFS2004.Contains(name))
                return defaultValueList[nameListFS2004.IndexOf(name)];

            return 0;
        }

        /// <summary>
        /// Unlike the other name lookups, this one checks only FS2004 names, so a name found only
        /// in the FSX column falls through to the signed 16-bit default of -32768. Unsigned and
        /// flag types start at 0.
        /// </summary>
        public long GetMinValueFromName(string name)
        {
            int index = nameListFS2004.IndexOf(name);
            if (index != -1)
            {
                string type = typeList[index];
                switch (type)
                {
                    case "UINT16":
                    case "FLAGS16":
                        return 0;
                    case "UINT32":
                    case "FLAGS32":
                        return 0;
                }
            }
                                
            return short.MinValue;
        }

        /// <summary>
        /// Returns long so that uint.MaxValue, 4294967295, fits; UINT16 and FLAGS16 give 65535, and
        /// any other type or an unknown name gives 32767.
        /// </summary>
        public long GetMaxValueFromName(string name)
        {
            int index = nameListFS2004.IndexOf(name);
            if (index != -1)
            {
                string type = typeList[index];
                switch (type)
                {
                    case "UINT16":
                    case "FLAGS16":
                        return ushort.MaxValue;
                    case "UINT32":
                    case "FLAGS32":
                        return uint.MaxValue;
                }
            }

            return short.MaxValue;
        }

        /// <summary>
        /// A miss falls back to 100.0 for the time, 0.0 for the start angle and 360.0 for the end
        /// angle, the same fallbacks the by-name versions use.
        /// </summary>
        public double GetTimeFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if (offsetList.Contains(offset))
                return timeList[offsetList.IndexOf(offset)];

            return 100.0;
        }

        public double GetStartAngleFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if (offsetList.Contains(offset))
                return startAngleList[offsetList.IndexOf(offset)];

            return 0.0;
        }

        public double GetEndAngleFromOffset(string offset)
        {
            offset = TrimOffset(offset);
            if (offsetList.Contains(offset))
                return endAngleList[offsetList.IndexOf(offset)];

            return 360.0;
        }

        public double GetTimeFromName(string name)
        {
            if (nameListFSX.Contains(name))
                return timeList[nameListFSX.IndexOf(name)];

            if (nameListFS2004.Contains(name))
                return timeList[nameListFS2004.IndexOf(name)];

            return 100.0; //undefined - set a minimum
        }

        public double GetStartAngleFromName(string name)
        {
            if (nameListFSX.Contains(name))
                return startAngleList[nameListFSX.IndexOf(name)];

            if (nameListFS2004.Contains(name))
                return startAngleList[nameListFS2004.IndexOf(name)];

            return 0.0;
        }

        public double GetEndAngleFromName(string name)
        {
            if (nameListFSX.Contains(name))
                return endAngleList[nameListFSX.IndexOf(name)];

            if (nameListFS2004.Contains(name))
                return endAngleList[nameListFS2004.IndexOf(name)];

            return 360.0;
        }

        /// <summary>
        /// Strips every leading '0' and lowercases the rest, so "00FF" becomes "ff"; a null offset
        /// throws.
        /// </summary>
        private static string TrimOffset(string offset)
        {
            return offset.TrimStart(new char[] { '0' }).ToLower();            
        }
    }
}
