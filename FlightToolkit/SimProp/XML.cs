using System.IO;
using System.Xml;

namespace FlightToolkit.SimProp
{
    /// <summary>
    /// The XML property set file: the root element names the set with its namespace.
    /// </summary>
    internal static class XML
    {
        internal static PropertySet Read(Symbols symbols, Stream stream)
        {
            var xr = new XmlTextReader(stream);
            xr.MoveToContent();
            var set = new PropertySet(symbols, xr.LocalName);
            set.ReadXML(symbols, xr);
            return set;
        }

        internal static void Write(PropertySet set, Stream stream)
        {
            var xw = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
            xw.Formatting = Formatting.Indented;
            xw.WriteStartDocument();
            set.WriteXML(null, xw);
            xw.WriteEndDocument();
            xw.Flush();
        }
    }
}
