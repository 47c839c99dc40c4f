/*
 * Converts GUIDs between the dashed 36-character form and a 32-character compact form by moving
 * fixed substrings, and ParseGuid accepts either form. The two conversions undo each other on
 * valid input and return null on a wrong length.
 */
using System;
using System.Linq;

// ---- GuidConverter .cs-----------------------------------------------------
// converts between the dashed GUID notation and the compact GUID notation
// used in FS configuration files (FS2004 event XML etc ..), which is sometimes
// a pain to read

namespace EvviRex.FSUtils
{
    public class GUIDConverter
    {
        public static Guid ParseGuid(string value)
        {
            if (value.Contains("-"))
            {
                return new Guid(value);
            }
            else
            {
                // A compact value that is not 32 characters long makes FS2004toFSX return null,
                // and the Guid constructor then throws.
                return new Guid(FS2004toFSX(value));
            }
        }

        public static string FSXtoFS2004(Guid guid)
        {
            return FSXtoFS2004(guid.ToString());
        }

        public static string FSXtoFS2004(string guid)
        {
            guid = guid.Trim(new char[] { '{', '}' });
            if (guid.Length != 36 || guid[8] != '-' || guid[13] != '-' || guid[18] != '-' || guid[23] != '-')
                return null;

            // Example: 11111111-2222-3333-4455-66778899aabb becomes
            // 111111113333222277665544bbaa9988; the second and third groups swap, and the last
            // eight bytes are reversed in two four-byte runs.
            return guid.Substring(0, 8) + guid.Substring(14, 4) + guid.Substring(9, 4) + guid.Substring(26, 2) + 
                   guid.Substring(24, 2) + guid.Substring(21, 2) + guid.Substring(19, 2) + guid.Substring(34, 2) + 
                   guid.Substring(32, 2) + guid.Substring(30, 2) + guid.Substring(28, 2);            
        }

        public static string FS2004toFSX(string guid)
        {
            if (guid.Length != 32)
                return null;

            return guid.Substring(0, 8) + "-" + guid.Substring(12, 4) + "-" + guid.Substring(8, 4) + "-" +
                   guid.Substring(22, 2) + guid.Substring(20, 2) + "-" + guid.Substring(18, 2) + guid.Substring(16, 2) +
                   guid.Substring(30, 2) + guid.Substring(28, 2) + guid.Substring(26, 2) + guid.Substring(24, 2);
        }
    }
}
