/*
 * Converts a property set between a stream and the SPB binary layout: a four-byte signature, the
 * format as an int, then a count and that many id entries of 16 GUID bytes plus an int size.
 * Entries stay in file order because later data names ids by index. Read and Write walk this
 * layout in the same order and pass the shared id table and format to PropertySet for the set's
 * own data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace FlightToolkit.SimProp
{
    /// <summary>
    /// The binary property set file: a header with the format and the id table, then the root set
    /// as PropertySet.WriteBinaryData writes it. Index 0 of the id table is the empty id that ends
    /// each set.
    /// </summary>
    internal static class SPB
    {
        private static readonly byte[] Signature = Encoding.ASCII.GetBytes("SPB\u001A");

        /// <summary>
        /// Probes the signature and rewinds the stream.
        /// </summary>
        internal static bool IsSPBFormat(Stream stream)
        {
            // Saves the position so the probe leaves the stream where the caller had it, match or
            // not.
            long position = stream.Position;
            var header = new byte[Signature.Length];
            int read = stream.Read(header, 0, header.Length);
            stream.Position = position;
            // A stream shorter than the signature reads fewer bytes and returns false.
            return read == header.Length && header.SequenceEqual(Signature);
        }

        internal static PropertySet Read(Symbols symbols, Stream stream)
        {
            var br = new BinaryReader(stream, Encoding.UTF8);
            br.ReadBytes(Signature.Length);
            var format = (Format)br.ReadInt32();

            var idToObjectSizeTable = new OrderedDictionary<Guid, int>();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
                idToObjectSizeTable.Add(new Guid(br.ReadBytes(16)), br.ReadInt32());

            // The root is stored as an index into the table; for example, 1 picks the second entry
            // read.
            Guid rootId = idToObjectSizeTable.GetKeyByIndex(br.ReadInt32());
            var def = symbols.GetSymbolDef(rootId) as PropertySetDef;
            if (def == null)
                throw new InvalidDataException("The root set '" + rootId + "' of the SimProp file is not defined in the symbols.");

            var set = new PropertySet(def);
            set.ReadBinaryData(symbols, idToObjectSizeTable, format, br);
            return set;
        }

        internal static void Write(PropertySet set, Stream stream, Format format)
        {
            var idToObjectSizeTable = new OrderedDictionary<Guid, int>();
            // Adding the empty id first keeps it at index 0, ahead of the ids BuildGuidTable adds.
            idToObjectSizeTable.Add(Guid.Empty, 0);
            set.BuildGuidTable(idToObjectSizeTable);

            var bw = new BinaryWriter(stream, Encoding.UTF8);
            bw.Write(Signature);
            bw.Write((int)format);
            bw.Write(idToObjectSizeTable.Count);
            foreach (var entry in idToObjectSizeTable)
            {
                bw.Write(entry.Key.ToByteArray());
                bw.Write(entry.Value);
            }
            set.WriteBinaryData(idToObjectSizeTable, format, bw);
            // Flushes without disposing the writer, so the stream stays open for the caller.
            bw.Flush();
        }
    }
}
