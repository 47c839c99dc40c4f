using System;

namespace FlightToolkit.SimProp
{
    /// <summary>
    /// A data type as named in the symbol files: the Type names, "SET" for sets and "UNDEFINED"
    /// for the empty id that ends a set in the binary format.
    /// </summary>
    internal class TypeDef
    {
        internal TypeDef(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        internal string Name { get; private set; }
        internal Type Type { get; private set; }

        /// <summary>
        /// Bytes a value of this type takes in the binary format, as Property.WriteBinaryData
        /// writes it; -1 where the size varies (strings and sets).
        /// </summary>
        internal int GetTypeSize()
        {
            switch (Type)
            {
                case Type.Enum:
                case Type.Bool:
                case Type.Long:
                case Type.ULong:
                case Type.Float:
                case Type.Byte4:
                    return 4;
                case Type.Long2:
                case Type.Float2:
                case Type.Double:
                case Type.Filetime:
                    return 8;
                case Type.Long3:
                case Type.Float3:
                    return 12;
                case Type.Long4:
                case Type.Float4:
                case Type.Guid:
                case Type.PBH:
                    return 16;
                case Type.LLA:
                    return 24;
                case Type.Matrix:
                    return 64;
                case Type.None:
                    return 0;
                default:
                    return -1;
            }
        }
    }
}
