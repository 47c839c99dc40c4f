using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// The central class for reading a RIFF file. Once you have read the RIFF file you have a hierarchical tree structure of RIFF nodes you can examine at will, or change and write back to a file.
    /// </summary>
    public class RIFFObject : RIFFSection
    {
        private Dictionary<string, RIFFSectionInfo> riffFormatInfo;
        private BinaryReader riffReader;

        /// <summary>
        /// Reads the structure of a RIFF file into a RIFFObject.
        /// </summary>
        /// <param name="filename">File name of the RIFF file.</param>
        /// <param name="formatInfo">A Dictionary of RIFF section names with their data and type information.</param>
        public void Read(string filename, Dictionary<string, RIFFSectionInfo> formatInfo)
        {
            riffFormatInfo = formatInfo;
            // The stream is closed in the finally block, so it is released even when the read
            // fails partway.
            riffReader = new BinaryReader(new FileStream(filename, FileMode.Open));

            try
            {
                var riffId = new string(riffReader.ReadChars(4));
                var riffLength = riffReader.ReadInt32();
                var riffType = riffReader.ReadBytes(4);

                // The 4-byte form type is kept as the root's Data. Writing then puts it back after
                // the length field and counts it in that length.
                Name = riffId;
                Data = riffType;

                ReadChildren(this, riffLength);
            }
            finally
            {
                riffReader.Close();
            }
        }

        /// <summary>
        /// An explicit stack of (section, end offset) pairs replaces recursion, so deep nesting
        /// does not grow the call stack.
        /// </summary>
        private void ReadChildren(RIFFSection riff, int parlen)
        {
            long streamLength = riffReader.BaseStream.Length;
            var open = new Stack<KeyValuePair<RIFFSection, long>>();
            // Each end offset is clamped to the file length, so a declared length that is too
            // large cannot carry reading past the end of the file.
            open.Push(new KeyValuePair<RIFFSection, long>(riff, Math.Min(riffReader.BaseStream.Position + parlen, streamLength)));

            while (open.Count > 0)
            {
                RIFFSection parent = open.Peek().Key;
                long endPosition = open.Peek().Value;

                // A section closes once 4 or fewer bytes remain before its end. Reading then
                // resumes in the parent at the current stream position.
                if (riffReader.BaseStream.Position >= endPosition - 4)
                {
                    open.Pop();
                    continue;
                }

                var sectionId = new string(riffReader.ReadChars(4));
                var length = riffReader.ReadInt32();

                RIFFSectionInfo sectionInfo;
                // An id missing from the format table aborts the whole read.
                if (!riffFormatInfo.TryGetValue(sectionId, out sectionInfo))
                    throw new InvalidDataException("Unknown RIFF section '" + sectionId + "'.");

                if (length < 0)
                    throw new InvalidDataException("RIFF section '" + sectionId + "' has an invalid length.");

                var childSection = new RIFFSection();
                childSection.Name = sectionId;
                parent.AddChild(childSection);

                if (sectionInfo.HasChild)
                {
                    // Header bytes are taken first. The length counts them, as WriteToStream
                    // writes it, so the child's end offset is computed from before them.
                    if (sectionInfo.DataLength > 0)
                    {
                        childSection.Data = riffReader.ReadBytes(sectionInfo.DataLength);
                    }

                    open.Push(new KeyValuePair<RIFFSection, long>(childSection, Math.Min(riffReader.BaseStream.Position - sectionInfo.DataLength + length, streamLength)));
                }
                else
                {
                    // The comparison is done in long, and it stops ReadBytes from silently
                    // returning fewer bytes than the length declares.
                    if (length > streamLength - riffReader.BaseStream.Position)
                        throw new InvalidDataException("RIFF section '" + sectionId + "' extends beyond the end of the file.");

                    childSection.Data = riffReader.ReadBytes(length);
                }
            }
        }

        /// <summary>
        /// Takes the contents of the RIFFObject and writes them to the specified file.
        /// </summary>
        /// <param name="filename">Name of file to write.</param>
        public void Write(string filename)
        {
            // FileMode.Create overwrites any existing file.
            using (var bw = new BinaryWriter(new FileStream(filename, FileMode.Create)))
            {
                WriteToStream(bw);
                bw.Close();
            }
        }
    }
}
