namespace EvviRex.FSUtils
{
    /// <summary>
    /// Holds information about a specific RIFF section: wether it has children (and as such you would need to call ReadChildren()) or not, and what the data type is.  
    /// </summary>
    public class RIFFSectionInfo
    {
        /// <summary>
        /// A section with HasChild set is read as a container. DataLength is the count of header
        /// bytes read into Data before its children, and it is ignored for leaves, whose Data is
        /// their whole declared length.
        /// </summary>
        public bool HasChild { get; set; }
        public int DataLength { get; set; }

        public RIFFSectionInfo(bool hasChild, int dataLength)
        {
            this.HasChild = hasChild;
            this.DataLength = dataLength;
        }
    }
}
