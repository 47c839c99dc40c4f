// Example of FlightToolkit.SimProp: converts a property set file between XML and SPB.
// Usage: SimPropConvert.exe <propdefs folder> <input .xml or .spb> <output .spb or .xml>
using System;
using System.IO;
using System.Linq;
using FlightToolkit.SimProp;

public static class SimPropConvert
{
    public static void Main(string[] args)
    {
        Symbols symbols = Symbols.Load(args[0]);
        PropertySet set = PropertySet.Load(symbols, args[1]);
        bool toXml = Path.GetExtension(args[2]).Equals(".xml", StringComparison.OrdinalIgnoreCase);
        set.Save(args[2], toXml ? Format.XML : Format.FSXBinary);
        Console.WriteLine("{0} -> {1} ({2})", args[1], args[2], set.ChildSets.Count() + " child sets");
    }
}
