namespace FlightToolkit.SimProp
{
    /// <summary>
    /// Format of data within a region.
    /// </summary>
    public enum Format
    {
        /// <summary>
        /// XML
        /// </summary>
        XML = 0,

        /// <summary>
        /// FSX binary
        /// </summary>
        FSXBinary = 1,

        /// <summary>
        /// Flight binary
        /// </summary>
        FlightBinary = 2,
    }
}
