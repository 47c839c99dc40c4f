namespace FlightToolkit.SimProp
{
    /// <summary>
    /// Localization of simvar.
    /// </summary>
    internal enum Localize
    {
        /// <summary>
        /// Unspecified localization, treated as not requiring localization.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Does not require localization.
        /// </summary>
        No = 1,

        /// <summary>
        /// Requires localization.
        /// </summary>
        Yes = 2,
    }
}
