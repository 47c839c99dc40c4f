namespace FlightToolkit.SimProp
{
    /// <summary>
    /// Indicates the cardinality of the member field.
    /// </summary>
    internal enum Cardinality
    {
        /// <summary>
        /// Unspecified cardinality, equivalent to Single.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Single.
        /// </summary>
        Single = 1,

        /// <summary>
        /// Multiple.
        /// </summary>
        Multiple = 2,
    }
}
