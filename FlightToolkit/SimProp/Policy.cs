namespace FlightToolkit.SimProp
{
    /// <summary>
    /// Policy governing export of simvars.
    /// </summary>
    internal enum Policy
    {
        /// <summary>
        /// No restrictions on export.
        /// </summary>
        Unrestricted = 0,

        /// <summary>
        /// Exclude access from autogen code.
        /// </summary>
        Inclusive = 1,
    }
}
