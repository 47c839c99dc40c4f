/*
 * Holds one typed value of a property definition and moves it between memory, XML text and a
 * binary stream. The constructor sizes a backing array from the definition's type, and each typed
 * accessor checks that type before touching the data. Getters hand out the array itself, so the
 * read methods can fill elements in place. BuildGuidTable must run over the properties first so
 * that WriteBinaryData can write table positions for the definition id and the localization id.
 * ReadXML and ReadBinaryData convert each stored form back, undoing the scaling used on the write
 * side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Globalization;

namespace FlightToolkit.SimProp
{
    public class Property
    {
        /// <summary>
        /// Definition this value belongs to. It supplies the type, name, namespace, enum names and
        /// localization setting that every accessor and serializer consults.
        /// </summary>
        internal PropertyDef def;
        /// <summary>
        /// Backing store: a one-element array for Guid, Filetime and scalar numbers so they can
        /// change in place, a fixed-length array for vector types, or a string for String. It stays
        /// null for String until set, and for any type the constructor does not size.
        /// </summary>
        private object data;
        /// <summary>
        /// Localization id. It stays Guid.Empty until the String setter makes one, an _id attribute
        /// is read, or a binary table index supplies one. WriteXML emits it only when it is not
        /// empty.
        /// </summary>
        private Guid locid;

        public Type Type { get { return def.Type.Type; } }
        public string Name { get { return def.Name; } }
        public string NamespacedName { get { return String.Format("{0}.{1}", def.namespaceDef.Name, def.Name); } }
        public bool Attribute { get { return def.SerializeAsXmlAttribute; } }
        public Guid LocalizationID { get { return locid; } }

        public string String
        {
            get
            {
                if (def.Type.Type != Type.String) throw new InvalidDataException("Property is not of type String");

                return (string)data;
            }

            set
            {
                if (def.Type.Type != Type.String) throw new InvalidDataException("Property is not of type String");

                data = value;

                // Each assignment through this setter on a localized definition gets a fresh id,
                // so the text and its id change together. ReadXML writes data directly so that it
                // keeps the id it has just read.
                if (def.Localize == Localize.Yes)
                    locid = Guid.NewGuid();
            }
        }
        public Guid Guid
        {
            get
            {
                if (def.Type.Type != Type.Guid) throw new InvalidDataException("Property is not of type Guid");

                // The Guid sits in element 0 of a one-element array, so the setter writes in place
                // without replacing data.
                return ((Guid[])data)[0];
            }

            set
            {
                if (def.Type.Type != Type.Guid) throw new InvalidDataException("Property is not of type Guid");

                ((Guid[])data)[0] = value;
            }
        }
        public DateTime Filetime
        {
            get
            {
                if (def.Type.Type != Type.Filetime) throw new InvalidDataException("Property is not of type Filetime");

                return ((DateTime[])data)[0];
            }

            set
            {
                if (def.Type.Type != Type.Filetime) throw new InvalidDataException("Property is not of type Filetime");

                ((DateTime[])data)[0] = value;
            }
        }
        public byte[] Byte
        {
            get
            {
                if (def.Type.Type != Type.Byte4) throw new InvalidDataException("Property is not of type Byte[]");

                return (byte[])data;
            }

            // Used by ReadXML. A parsed list such as "1,2,3" fails here with ArgumentException
            // instead of leaving a short array.
            private set
            {
                if (def.Type.Type != Type.Byte4) throw new InvalidDataException("Property is not of type Byte[]");
                
                if (value.Length != 4) throw new ArgumentException("Must be an array of 4", "value");
                
                data = value;
            }
        }
        public int[] Int
        {
            get
            {
                if (def.Type.Type != Type.Long && def.Type.Type != Type.Long2 &&
                    def.Type.Type != Type.Long3 && def.Type.Type != Type.Long4 &&
                    def.Type.Type != Type.Bool && def.Type.Type != Type.ULong && def.Type.Type != Type.Enum)
                    throw new InvalidDataException("Property is not of type Bool, Enum, ULong, Long or Long[]");

                // Returns the backing array itself, so Int[0] = x in ReadXML updates the value
                // without passing through the setter's length check.
                return (int[])data;
            }

            private set
            {
                if (def.Type.Type != Type.Long && def.Type.Type != Type.Long2 &&
                    def.Type.Type != Type.Long3 && def.Type.Type != Type.Long4 &&
                    def.Type.Type != Type.Bool && def.Type.Type != Type.ULong && def.Type.Type != Type.Enum)
                    throw new InvalidDataException("Property is not of type Bool, Enum, ULong, Long or Long[]");

                // Lengths must match what the constructor allocates, e.g. Long3 needs exactly 3
                // elements, and Bool, Enum, Long and ULong need 1.
                if ((def.Type.Type == Type.Long4 && value.Length != 4) ||
                    (def.Type.Type == Type.Long3 && value.Length != 3) ||
                    (def.Type.Type == Type.Long2 && value.Length != 2) ||
                    (def.Type.Type == Type.Long && value.Length != 1) ||
                    (def.Type.Type == Type.ULong && value.Length != 1) ||
                    (def.Type.Type == Type.Bool && value.Length != 1) ||
                    (def.Type.Type == Type.Enum && value.Length != 1)
                    )
                    throw new ArgumentException("Array is incorrect length", "value");

                data = value;
            }
        }
        public float[] Float
        {
            get
            {
                if (def.Type.Type != Type.Float && def.Type.Type != Type.Float2 &&
                    def.Type.Type != Type.Float3 && def.Type.Type != Type.Float4 &&
                    def.Type.Type != Type.Matrix && def.Type.Type != Type.PBH)
                    throw new InvalidDataException("Property is not of type PBH, Matrix, Float or Float[]");

                return (float[])data;
            }

            private set
            {
                if (def.Type.Type != Type.Float && def.Type.Type != Type.Float2 &&
                    def.Type.Type != Type.Float3 && def.Type.Type != Type.Float4 &&
                    def.Type.Type != Type.Matrix && def.Type.Type != Type.PBH)
                    throw new InvalidDataException("Property is not of type PBH, Matrix, Float or Float[]");

                // Matrix needs 16 floats and PBH needs 3, matching the constructor's arrays.
                if ((def.Type.Type == Type.Matrix && value.Length != 16) ||
                    (def.Type.Type == Type.Float4 && value.Length != 4) ||
                    (def.Type.Type == Type.Float3 && value.Length != 3) ||
                    (def.Type.Type == Type.PBH && value.Length != 3) ||
                    (def.Type.Type == Type.Float2 && value.Length != 2) ||
                    (def.Type.Type == Type.Float && value.Length != 1)
                    )
                    throw new ArgumentException("Array is incorrect length", "value");

                data = value;
            }
        }
        public double[] Double
        {
            get
            {
                if (def.Type.Type != Type.Double && def.Type.Type != Type.LLA) throw new InvalidDataException("Property is not of type Double, or LLA");

                return (double[])data;
            }

            private set
            {
                if (def.Type.Type != Type.Double && def.Type.Type != Type.LLA) throw new InvalidDataException("Property is not of type Double, or LLA");

                // LLA holds three doubles and Double holds one, so a comma list with a different
                // count fails here.
                if ((def.Type.Type == Type.LLA && value.Length != 3) || (def.Type.Type == Type.Double && value.Length != 1))
                    throw new ArgumentException("Array is incorrect length", "value");

                data = value;
            }
        }

        /// <summary>
        /// Allocates data at the size each type needs, so the getters and in-place reads have an
        /// array ready. String and any unlisted type leave data null.
        /// </summary>
        internal Property(PropertyDef def)
        {
            this.def = def;

            switch (this.def.Type.Type)
            {
                case Type.Guid:
                    data = new Guid[1];
                    break;
                case Type.Filetime:
                    data = new DateTime[1];
                    break;
                case Type.Byte4:
                    data = new byte[4];
                    break;
                case Type.Enum:
                case Type.Bool:
                case Type.Long:
                case Type.ULong:
                    data = new int[1];
                    break;
                case Type.Long2:
                    data = new int[2];
                    break;
                case Type.Long3:
                    data = new int[3];
                    break;
                case Type.Long4:
                    data = new int[4];
                    break;
                case Type.Float:
                    data = new float[1];
                    break;
                case Type.Float2:
                    data = new float[2];
                    break;
                case Type.Float3:
                case Type.PBH:
                    data = new float[3];
                    break;
                case Type.Float4:
                    data = new float[4];
                    break;
                case Type.Matrix:
                    data = new float[16];
                    break;
                case Type.Double:
                    data = new double[1];
                    break;
                case Type.LLA:
                    data = new double[3];
                    break;
            }
        }

        /// <summary>
        /// Writes one property, either as an element with text content or as an attribute on the
        /// element the caller has open. The attribute form has to come before that element receives
        /// any content.
        /// </summary>
        internal void WriteXML(NamespaceDef currentNamespace, XmlTextWriter xw)
        {
            string prefix = "";

            // When the current namespace does not define this symbol's id, the name is qualified,
            // e.g. "Ns.Name" instead of "Name".
            if (currentNamespace.GetSymbolDef(def.Id) == null)
            {
                prefix = def.namespaceDef.Name + ".";
                currentNamespace = def.namespaceDef;
            }

            if (!def.SerializeAsXmlAttribute)
            {
                xw.WriteStartElement(prefix + def.Name);

                // Only the element form carries the localization id, written as an _id attribute
                // holding the braced Guid in upper case.
                if (locid != Guid.Empty)
                    xw.WriteAttributeString("_id", "{" + locid.ToString().ToUpper() + "}");
            }

            string str;

            switch (def.Type.Type)
            {
                case Type.Byte4:
                    byte[] by = (byte[])data;
                    // Multi-value types become comma-separated lists, e.g. bytes 1, 2, 3, 4 give
                    // "1,2,3,4". ReadXML splits on the same comma.
                    str = string.Join(",", by.Select(n => n.ToString()).ToArray());
                    break;
                case Type.String:
                    str = (string)data;
                    break;
                case Type.Guid:
                    Guid g = ((Guid[])data)[0];
                    str = "{" + g.ToString().ToUpper() + "}";
                    break;
                case Type.Bool:
                    // Any nonzero int is written as "True", and ReadXML stores 1 for it.
                    str = (((int[])data)[0] == 0) ? "False" : "True";
                    break;
                case Type.Enum:
                    int value = ((int[])data)[0];
                    // The stored int is an index into EnumValues. ReadXML stores FindIndex, which
                    // gives -1 for an unknown name, and that is written as an empty value.
                    str = def.EnumDef.EnumValues.ElementAtOrDefault(value) ?? string.Empty;
                    break;
                case Type.Long:
                case Type.Long2:
                case Type.Long3:
                case Type.Long4:
                case Type.ULong:
                    int[] integers = (int[])data;
                    str = string.Join(",", integers.Select(n => n.ToString()).ToArray());
                    break;
                case Type.Filetime:
                    DateTime date = ((DateTime[])data)[0];
                    // Year-month-day, a comma and a space, then
                    // hours:minutes:seconds:milliseconds, in the invariant culture. ReadXML parses
                    // with the identical pattern, so the two must change together.
                    str = date.ToString(@"yyyy'-'MM'-'dd', 'HH':'mm':'ss':'fff", CultureInfo.InvariantCulture);
                    break;
                case Type.Float:
                case Type.Float2:
                case Type.Float3:
                case Type.Float4:
                case Type.Matrix:
                case Type.PBH:
                    float[] floats = (float[])data;
                    // The invariant culture keeps a period as the decimal mark, so it cannot clash
                    // with the comma separator, e.g. 1.5 and 2 give "1.5,2".
                    str = string.Join(",", floats.Select(n => n.ToString(CultureInfo.InvariantCulture)).ToArray());
                    break;
                case Type.Double:
                    double real = ((double[])data)[0];
                    str = real.ToString(CultureInfo.InvariantCulture);
                    break;
                case Type.LLA:
                    double[] pos = (double[])data;
                    // The third component is divided by 0.3048 here and multiplied back in
                    // ReadXML, so the text and in-memory values use different scales for it and
                    // still round-trip.
                    str = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", pos[0], pos[1], pos[2] / 0.3048);
                    break;
                default:
                    throw new InvalidDataException("Unknown data type");
            }

            // The attribute form is written once the text is known. The element form adds the text
            // and closes the element opened above.
            if (def.SerializeAsXmlAttribute)
            {
                xw.WriteAttributeString(prefix + def.Name, str);
            }
            else
            {
                xw.WriteString(str);
                xw.WriteEndElement();
            }
        }
        /// <summary>
        /// Expects the reader to be positioned on the property's element or, for the attribute
        /// form, on the attribute itself.
        /// </summary>
        internal void ReadXML(XmlTextReader xr)
        {
            // Scans the element's attributes for _id, then returns to the element so that its text
            // can be read next.
            if (xr.NodeType != XmlNodeType.Attribute && xr.HasAttributes)
            {
                while (xr.MoveToNextAttribute())
                {
                    if (xr.Name == "_id")
                        locid = new Guid(xr.Value);
                }
                xr.MoveToElement();
            }

            // An attribute-form property already has its text in Value. Element form reads the
            // text and stops on the end tag, so the set's next Read finds the next sibling even
            // when no whitespace comes between them.
            string str = xr.HasValue ? xr.Value : xr.ReadString();

            switch (def.Type.Type)
            {
                case Type.Byte4:
                    // Convert.ToByte rejects values above 255, and the Byte setter then requires
                    // exactly four entries.
                    Byte = str.Split(',').Select(n => Convert.ToByte(n)).ToArray();
                    break;
                case Type.Enum:
                    // Stores the name's position in EnumValues, matched ignoring case. An
                    // unmatched name stores -1.
                    Int[0] = def.EnumDef.EnumValues.FindIndex(x => x.Equals(str, StringComparison.OrdinalIgnoreCase));
                    break;
                case Type.Bool:
                    // Anything other than "True" in some letter case, including "1", reads as
                    // false.
                    Int[0] = str.Equals("True", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                    break;
                case Type.Filetime:
                    // Parses with the same pattern WriteXML formats with, so any other layout
                    // throws FormatException.
                    Filetime = DateTime.ParseExact(str, @"yyyy'-'MM'-'dd', 'HH':'mm':'ss':'fff", CultureInfo.InvariantCulture);
                    break;
                case Type.Long:
                case Type.Long2:
                case Type.Long3:
                case Type.Long4:
                case Type.ULong:
                    // Int's setter checks the count against the type, e.g. "4,5" passes for Long2
                    // but "4" throws.
                    Int = str.Split(',').Select(n => Convert.ToInt32(n)).ToArray();
                    break;
                case Type.Float:
                case Type.Float2:
                case Type.Float3:
                case Type.Float4:
                case Type.Matrix:
                case Type.PBH:
                    Float = str.Split(',').Select(n => Convert.ToSingle(n, CultureInfo.InvariantCulture)).ToArray();
                    break;
                case Type.Double:
                    // Double's setter requires exactly one element, so a comma list throws here.
                    Double = str.Split(',').Select(n => Convert.ToDouble(n, CultureInfo.InvariantCulture)).ToArray();
                    break;
                case Type.Guid:
                    Guid = new Guid(str);
                    break;
                case Type.String:
                    // Assigned straight to data instead of through String, so the _id already read
                    // is not replaced with a new Guid.
                    data = str;
                    break;
                case Type.LLA:
                    double[] f = str.Split(',').Select(n => Convert.ToDouble(n, CultureInfo.InvariantCulture)).ToArray();
                    // Undoes the 0.3048 division that WriteXML applies to the third component.
                    f[2] *= 0.3048;
                    Double = f;
                    break;
                default:
                    throw new InvalidDataException("UNEXPECTED TYPE FOR PROPERTY");
            }
        }

        /// <summary>
        /// Registers ids in the shared ordered table whose positions WriteBinaryData writes. Ids
        /// already present are skipped, so each Guid keeps the first position and size it was
        /// given.
        /// </summary>
        internal void BuildGuidTable(OrderedDictionary<Guid, int> idToObjectSizeTable)
        {
            if (!idToObjectSizeTable.ContainsKey(def.Id))
                idToObjectSizeTable.Add(def.Id, def.Type.GetTypeSize());

            // The localization id is entered with size 0. An empty locid is also added, as
            // Guid.Empty.
            if (!idToObjectSizeTable.ContainsKey(locid))
                idToObjectSizeTable.Add(locid, 0);
        }
        internal void WriteBinaryData(OrderedDictionary<Guid, int> idToObjectSizeTable, Format format, BinaryWriter bw)
        {
            // Writes the table position of the definition id rather than the Guid itself, so the
            // table is needed to resolve it.
            bw.Write(idToObjectSizeTable.IndexOfKey(def.Id));

            // Only the FlightBinary format carries a localization slot, and an empty locid writes
            // 0 into it.
            if (format == Format.FlightBinary)
            {
                if (locid != Guid.Empty)
                    bw.Write(idToObjectSizeTable.IndexOfKey(locid));
                else
                    bw.Write(0);
            }

            switch (def.Type.Type)
            {
                case Type.Byte4:
                    byte[] by = Byte;
                    bw.Write(by[0]);
                    bw.Write(by[1]);
                    bw.Write(by[2]);
                    bw.Write(by[3]);
                    break;
                case Type.Enum:
                case Type.Bool:
                case Type.Long:
                case Type.Long2:
                case Type.Long3:
                case Type.Long4:
                case Type.ULong:
                    // Each element becomes a little-endian 32-bit int, so a Long3 takes 12 bytes.
                    foreach (int n in Int)
                        bw.Write(n);
                    break;
                case Type.Filetime:
                    // The FILETIME value is split into its low 32 bits followed by its high 32
                    // bits.
                    long time = Filetime.ToFileTimeUtc();
                    bw.Write((UInt32)(time & 0xFFFFFFFF));
                    bw.Write((int)(time >> 32));
                    break;
                // PBH is left out of this case because its angles are written as ints further
                // down.
                case Type.Float:
                case Type.Float2:
                case Type.Float3:
                case Type.Float4:
                case Type.Matrix:
                    foreach (float r in Float)
                        bw.Write(r);
                    break;
                case Type.Double:
                    bw.Write(Double[0]);
                    break;
                case Type.Guid:
                    bw.Write(Guid.ToByteArray());
                    break;
                case Type.String:
                    // The length prefix counts the trailing zero byte, e.g. "abc" writes 4, then
                    // the three bytes, then 0.
                    byte[] str = System.Text.Encoding.UTF8.GetBytes(String);
                    bw.Write(str.Length + 1);
                    bw.Write(str);
                    bw.Write((byte)0);
                    break;
                case Type.LLA:
                    double[] pos = Double;
                    // Each coordinate becomes a 64-bit fixed-point value with its low 16 bits
                    // cleared. ReadBinaryData applies the same mask and scale factors in reverse.
                    bw.Write((long)(pos[0] / (8.998425275576774e-06 / Math.Pow(2, 32))) & unchecked((long)0xFFFFFFFFFFFF0000));
                    bw.Write((long)(pos[1] / (8.381903171539307e-08 / Math.Pow(2, 32))) & unchecked((long)0xFFFFFFFFFFFF0000));
                    // The third component gets 32 fraction bits, e.g. 1.5 becomes 1.5 * 2^32 =
                    // 0x180000000, whose low 16 bits are already zero.
                    bw.Write((long)(pos[2] * Math.Pow(2, 32)) & unchecked((long)0xFFFFFFFFFFFF0000));
                    break;
                case Type.PBH:
                    float[] f = Float;
                    // Angles become signed 32-bit fractions of a full turn, 360/2^32 degrees per
                    // unit. For example, 90 degrees is written as 2^30, and 270 wraps to -2^30
                    // through the long. A fourth zero int pads the record to 16 bytes.
                    bw.Write((int)(long)(f[0] / (360.0f / 0x100000000)));
                    bw.Write((int)(long)(f[1] / (360.0f / 0x100000000)));
                    bw.Write((int)(long)(f[2] / (360.0f / 0x100000000)));
                    bw.Write(0);
                    break;
                default:
                    throw new InvalidDataException("UNEXPECTED TYPE FOR PROPERTY");
            }
        }
        /// <summary>
        /// Fills data in place, using the layout WriteBinaryData produces from the localization
        /// slot onward. The definition index that WriteBinaryData writes first is not read here.
        /// </summary>
        internal void ReadBinaryData(OrderedDictionary<Guid, int> idToObjectSizeTable, Format format, BinaryReader br)
        {
            if (format == Format.FlightBinary)
            {
                Int32 index = br.ReadInt32();
                // Turns the stored index back into the Guid at that position in the table.
                locid = idToObjectSizeTable.GetKeyByIndex(index);
            }

            switch (def.Type.Type)
            {
                case Type.Byte4:
                    byte[] b = (byte[])data;
                    for (int i = 0; i < b.Length; i++)
                        b[i] = br.ReadByte();
                    break;
                case Type.Enum:
                case Type.Bool:
                case Type.Long:
                case Type.Long2:
                case Type.Long3:
                case Type.Long4:
                case Type.ULong:
                    int[] integers = (int[])data;

                    for (int i = 0; i < integers.Length; i++)
                        integers[i] = br.ReadInt32();
                    break;
                case Type.Filetime:
                    // Casting the low word to uint stops sign extension. A low word 0xFFFFFFFF
                    // read as -1 becomes 4294967295, so the OR leaves the high word intact.
                    long time = (uint)br.ReadInt32();
                    time |= ((long)br.ReadInt32()) << 32;
                    Filetime = DateTime.FromFileTimeUtc(time);
                    break;
                case Type.Float:
                case Type.Float2:
                case Type.Float3:
                case Type.Float4:
                case Type.Matrix:
                    float[] floats = (float[])data;
                    for (int i = 0; i < floats.Length; i++)
                        floats[i] = br.ReadSingle();
                    break;
                case Type.Double:
                    double[] doubles = (double[])data;
                    for (int i = 0; i < doubles.Length; i++)
                        doubles[i] = br.ReadDouble();
                    break;
                case Type.Guid:
                    Guid = new Guid(br.ReadBytes(16));
                    break;
                case Type.String:
                    {
                        int length = br.ReadInt32();
                        // A zero length leaves data unchanged, which is null on a fresh property.
                        // Otherwise length - 1 bytes are the text and the next char must be the
                        // zero terminator.
                        if (length > 0)
                        {
                            data = System.Text.Encoding.UTF8.GetString(br.ReadBytes(length - 1));
                            if (br.ReadChar() != 0)
                                throw new InvalidDataException("EXPECTED STRING TERMINATOR");
                        }
                    }
                    break;
                case Type.LLA:
                    {
                        long[] realraw = new long[3];
                        for (int i = 0; i < 3; i++)
                            realraw[i] = br.ReadInt64();
                        double[] pos = (double[])data;
                        // Masks the same low 16 bits that WriteBinaryData clears, then divides the
                        // scaling back out.
                        pos[0] = (realraw[0] & unchecked((long)0xFFFFFFFFFFFF0000)) * 8.998425275576774e-06 / Math.Pow(2, 32);
                        pos[1] = (realraw[1] & unchecked((long)0xFFFFFFFFFFFF0000)) * 8.381903171539307e-08 / Math.Pow(2, 32);
                        pos[2] = ((realraw[2] & unchecked((long)0xFFFFFFFFFFFF0000)) / Math.Pow(2, 32));
                    }
                    break;
                case Type.PBH:
                    {
                        float[] f = (float[])data;
                        // Reverses the write-side conversion to fractions of a turn, e.g. 2^30
                        // reads as 90 degrees and -2^30 as -90.
                        f[0] = br.ReadInt32() * 360.0f / 0x100000000;
                        f[1] = br.ReadInt32() * 360.0f / 0x100000000;
                        f[2] = br.ReadInt32() * 360.0f / 0x100000000;
                        // Consumes the padding int so that the stream stays aligned with the next
                        // record.
                        br.ReadInt32();
                    }
                    break;
                default:
                    throw new InvalidDataException("UNEXPECTED TYPE FOR PROPERTY");
            }
        }
    }
}
