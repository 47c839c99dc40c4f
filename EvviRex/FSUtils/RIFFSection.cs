using System.Collections.Generic;
using System.IO;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// Represents a RIFF section. Whether is has child sections or not depends on the format, but the class is agnostic to this.
    /// </summary>
    public class RIFFSection
    {
        /// <summary>
        /// Name of the RIFF section. 4 chars with padding.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Byte data of the RIFF section.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// RIFF section children. Optional.
        /// </summary>
        private List<RIFFSection> children;

        /// <summary>
        /// Creates a new RIFFSection.
        /// </summary>
        public RIFFSection()
        {
            children = new List<RIFFSection>();
        }

        /// <summary>
        /// Adds a child section to this section.
        /// </summary>
        /// <param name="riff">RIFFSection to add as a child.</param>
        public void AddChild(RIFFSection riff)
        {
            children.Add(riff);
        }

        /// <summary>
        /// Removes a child section to this section.
        /// </summary>
        /// <param name="riff">RIFFSection to remove.</param>
        public void RemoveChild(RIFFSection riff)
        {
            // Sections do not override Equals, so this removes the first entry with this exact
            // reference, and it does nothing if the section is absent.
            children.Remove(riff);
        }

        /// <summary>
        /// Retrieves the total length, names included, of this section and its children, to be written to a file.
        /// </summary>
        /// <returns>Length of this section (including children)</returns>
        public int GetLength()
        {
            // The 8 bytes are the 4-char name plus the 4-byte length. For example, Data of 10
            // bytes plus one child with 6 data bytes gives 8+10+(8+6)=32.
            int length = 8;

            if (Data != null)
                length += Data.Length;

            foreach (RIFFSection riff in children)
                length += riff.GetLength();

            return length;
        }

        /// <summary>
        /// Writes this section (including children) to a binary stream.
        /// </summary>
        /// <param name="writer">Binary Writer to stream to.</param>
        public void WriteToStream(BinaryWriter writer)
        {
            // The name must be 4 single-byte characters, or every later offset in the file shifts.
            writer.Write(Name.ToCharArray());
            // The length field excludes this section's own 8-byte header, so the example above
            // writes 24. GetLength walks the whole subtree again at each level.
            writer.Write(GetLength() - 8);

            if (Data != null)
                writer.Write(Data, 0, Data.Length);

            foreach (RIFFSection child in children)
                child.WriteToStream(writer);
        }

        /// <summary>
        /// Finds a child section of this section.
        /// </summary>
        /// <param name="name">Name of section to find.</param>
        /// <returns>The section if found, otherwise null.</returns>
        public RIFFSection FindChild(string name)
        {
            // The search is depth-first: a child is matched before its descendants, and the first
            // hit wins.
            foreach (RIFFSection child in children)
            {
                if (child.Name == name)
                    return child;

                RIFFSection grandchild = child.FindChild(name);

                if (grandchild != null)
                    return grandchild;
            }

            return null;
        }
    }
}
