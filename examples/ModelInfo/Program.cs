// Example of EvviRex.FSUtils: lists the sections of a model (RIFF) file and looks a variable up.
// Usage: ModelInfo.exe <model file> <variable name>
using System;
using EvviRex.FSUtils;

public static class ModelInfo
{
    public static void Main(string[] args)
    {
        var model = new RIFFObject();
        model.Read(args[0], RIFFFormatInfo.GetFSXFormatInfo());
        foreach (string section in new[] { "MDLH", "MDLD", "TEXT", "MATE", "VISL" })
            Console.WriteLine("{0}: {1}", section, model.FindChild(section) != null ? "found" : "not found");

        var variables = FSVariablesInfo.Instance;
        Console.WriteLine("{0}: FS2004 {1}, offset {2}, guid {3}", args[1], variables.GetFS2004NameFromGuid(variables.GetGUIDFromName(args[1])), variables.GetOffsetFromName(args[1]), variables.GetGUIDFromName(args[1]));
    }
}
