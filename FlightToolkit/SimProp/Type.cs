using System;

namespace FlightToolkit.SimProp
{
    /// <summary>
    /// Types of parameters that can be stored as new sims props.
    /// </summary>
    /// <remarks>
    /// Data types with specific strides should not be used for parameters. All parameter
    /// child members should be uniquely named. Data types used by parameter child members
    /// are constrained to those found in this enumeration.
    /// </remarks>
    public enum Type
    {
        /// <summary>
        /// None is zero, so it is what default(Type) and any unset field hold. Values are numbered
        /// explicitly, so renumbering a member changes which type any stored or compared number
        /// maps to.
        /// </summary>
        None = 0,
        Enum = 1,
        Bool = 2,
        Long = 3,
        Long2 = 4,
        Long3 = 5,
        Long4 = 6,
        ULong = 7,
        Float = 8,
        Float2 = 9,
        Float3 = 10,
        Float4 = 11,
        Matrix = 12,
        Double = 13,
        Byte4 = 14,
        Guid = 15,
        String = 16,
        LLA = 17,
        PBH = 18,
        Filetime = 19,
        PropertySet = 20,
    }
}
