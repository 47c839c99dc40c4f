/*
 * Builds lookup tables that map four-character RIFF section IDs to RIFFSectionInfo, which
 * RIFFObject.Read uses to parse a file. For each ID met while reading, HasChild decides whether
 * the section is parsed as a container of nested sections or read as a flat data block. DataLength
 * gives how many header bytes a container holds before its children. Any ID missing from the table
 * makes reading fail with InvalidDataException, so a table must list every section a file can
 * contain. Each call builds a new dictionary, so callers may extend it without affecting other
 * calls.
 */
using System.Collections.Generic;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// Holds constant information of the possible RIFF sections, their type and length.
    /// </summary>
    public static class RIFFFormatInfo
    {
        /// <summary>
        /// Returns a Dictionary of all FS2004 RIFF Sections and their data type and length.
        /// This dictionary can be passed to the reader constructor of the RIFFObject class.
        /// </summary>
        /// <returns>Dictionary of section name, section info.</returns>
        public static Dictionary<string, RIFFSectionInfo> GetFS2004FormatInfo()
        {
            // The collection initializer calls Add, so a repeated key would throw
            // ArgumentException here. The key "BGL " keeps its trailing space, because IDs are
            // matched exactly against the four characters read from the file.
            return new Dictionary<string, RIFFSectionInfo>() {
                { "RIFF", new RIFFSectionInfo(true, 0) },
                { "MDLH", new RIFFSectionInfo(false, 0) },
                { "ISFT", new RIFFSectionInfo(false, 0) },
                { "CRAS", new RIFFSectionInfo(false, 0) },
                { "BBOX", new RIFFSectionInfo(false, 0) },
                { "DICT", new RIFFSectionInfo(false, 0) },
                { "SHAD", new RIFFSectionInfo(false, 0) },
                { "EXTE", new RIFFSectionInfo(true, 0) },
                { "TEXT", new RIFFSectionInfo(false, 0) },
                { "MATE", new RIFFSectionInfo(false, 0) },
                { "VERT", new RIFFSectionInfo(false, 0) },
                { "BGL ", new RIFFSectionInfo(false, 0) },
                { "TRAN", new RIFFSectionInfo(false, 0) },
                { "ANIP", new RIFFSectionInfo(false, 0) },
                { "ANIC", new RIFFSectionInfo(false, 0) },
                { "SCEN", new RIFFSectionInfo(false, 0) },
                { "ATTA", new RIFFSectionInfo(false, 0) },
                { "ATTO", new RIFFSectionInfo(false, 0) },
                { "PLAT", new RIFFSectionInfo(false, 0) }
            };
        }


        /// <summary>
        /// mdlReader picks between two layouts for LODE, ANIB and SHAM. It also adds either the
        /// X-prefixed IDs or PART. Entries outside the if are shared by both layouts.
        /// </summary>
        public static Dictionary<string, RIFFSectionInfo> GetFSXFormatInfo(bool mdlReader = true)
        {
            Dictionary<string, RIFFSectionInfo> formatInfo = new Dictionary<string, RIFFSectionInfo>();
            // Read consumes the outermost header itself without a lookup, so this entry only
            // matters where a RIFF ID appears nested inside another section.
            formatInfo.Add("RIFF", new RIFFSectionInfo(true, 0));
            formatInfo.Add("MDLH", new RIFFSectionInfo(false, 0));

            formatInfo.Add("MDLG", new RIFFSectionInfo(false, 0));
            formatInfo.Add("MDLN", new RIFFSectionInfo(false, 0));
            formatInfo.Add("SMAP", new RIFFSectionInfo(false, 0));
            formatInfo.Add("PARA", new RIFFSectionInfo(false, 0));

            formatInfo.Add("CRAS", new RIFFSectionInfo(false, 0));
            formatInfo.Add("BBOX", new RIFFSectionInfo(false, 0));
            formatInfo.Add("RADI", new RIFFSectionInfo(false, 0));

            // Containers with DataLength 0 start their children directly after the 8-byte ID and
            // length header.
            formatInfo.Add("MDLD", new RIFFSectionInfo(true, 0));
            formatInfo.Add("TEXT", new RIFFSectionInfo(false, 0));
            formatInfo.Add("MATE", new RIFFSectionInfo(false, 0));
            formatInfo.Add("MAT3", new RIFFSectionInfo(false, 0));
            formatInfo.Add("PBRM", new RIFFSectionInfo(false, 0));
            formatInfo.Add("INDE", new RIFFSectionInfo(false, 0));
            formatInfo.Add("IND3", new RIFFSectionInfo(false, 0));
            formatInfo.Add("INDX", new RIFFSectionInfo(false, 0));
            formatInfo.Add("VERB", new RIFFSectionInfo(true, 0));
            formatInfo.Add("VERT", new RIFFSectionInfo(false, 0));
            formatInfo.Add("TANS", new RIFFSectionInfo(false, 0));
            formatInfo.Add("VTXC", new RIFFSectionInfo(false, 0));
            formatInfo.Add("BMAP", new RIFFSectionInfo(false, 0));
            formatInfo.Add("SKIN", new RIFFSectionInfo(false, 0));
            formatInfo.Add("TRAN", new RIFFSectionInfo(false, 0));
            formatInfo.Add("IKJC", new RIFFSectionInfo(false, 0));
            formatInfo.Add("IKCL", new RIFFSectionInfo(false, 0));
            formatInfo.Add("VISL", new RIFFSectionInfo(false, 0));

            formatInfo.Add("MREC", new RIFFSectionInfo(false, 0));
            formatInfo.Add("MRE2", new RIFFSectionInfo(false, 0));
            formatInfo.Add("MREI", new RIFFSectionInfo(false, 0));
            formatInfo.Add("MRI2", new RIFFSectionInfo(false, 0));

            formatInfo.Add("AMAP", new RIFFSectionInfo(false, 0));

            formatInfo.Add("SCEN", new RIFFSectionInfo(false, 0));
            formatInfo.Add("SGAL", new RIFFSectionInfo(false, 0));
            formatInfo.Add("SGVL", new RIFFSectionInfo(false, 0));
            formatInfo.Add("SGJC", new RIFFSectionInfo(false, 0));
            formatInfo.Add("SGBR", new RIFFSectionInfo(false, 0));
            formatInfo.Add("SGBN", new RIFFSectionInfo(false, 0));

            formatInfo.Add("LODT", new RIFFSectionInfo(true, 0));

            if (mdlReader)
            {
                formatInfo.Add("LODE", new RIFFSectionInfo(false, 0));
                // Here ANIB is a container whose first 8 bytes are kept as its Data. The parser
                // computes the child end from before those bytes, so the stored length counts
                // them.
                formatInfo.Add("ANIB", new RIFFSectionInfo(true, 8));
                formatInfo.Add("SHAM", new RIFFSectionInfo(false, 0));

                formatInfo.Add("XANH", new RIFFSectionInfo(false, 0));
                formatInfo.Add("XANL", new RIFFSectionInfo(true, 0));
                // A XANI header giving length 100 yields 45 bytes of Data, and its children are
                // then parsed in the remaining 55 bytes.
                formatInfo.Add("XANI", new RIFFSectionInfo(true, 45));
                formatInfo.Add("XAPS", new RIFFSectionInfo(false, 0));
                formatInfo.Add("XAPC", new RIFFSectionInfo(false, 0));
                formatInfo.Add("XANS", new RIFFSectionInfo(true, 12));
                formatInfo.Add("XANK", new RIFFSectionInfo(false, 0));
            }
            else
            {
                // In the other layout LODE becomes a container with a 4-byte header, while ANIB
                // and SHAM below swap roles with the mdlReader branch.
                formatInfo.Add("LODE", new RIFFSectionInfo(true, 4));
                formatInfo.Add("PART", new RIFFSectionInfo(false, 0));
                formatInfo.Add("ANIB", new RIFFSectionInfo(false, 0));
                formatInfo.Add("SHAM", new RIFFSectionInfo(true, 0));
            }

            // REFL here and PLAL below are containers in both layouts, with no header bytes.
            formatInfo.Add("REFL", new RIFFSectionInfo(true, 0));
            formatInfo.Add("REFP", new RIFFSectionInfo(false, 0));
            formatInfo.Add("ATTO", new RIFFSectionInfo(false, 0));

            formatInfo.Add("PLAL", new RIFFSectionInfo(true, 0));
            formatInfo.Add("PLAT", new RIFFSectionInfo(false, 0));
            formatInfo.Add("SCRP", new RIFFSectionInfo(false, 0));
            formatInfo.Add("UVST", new RIFFSectionInfo(false, 0));
            formatInfo.Add("EMT1", new RIFFSectionInfo(false, 0));

            return formatInfo;
        }
    }
}
