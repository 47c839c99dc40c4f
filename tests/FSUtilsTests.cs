/*
 * Checks the model utilities on small inputs built inside each test: ModelDef parts from XML text,
 * MouseRect records from bytes, RIFF files written to a per-instance temp folder, GUID
 * conversions, cfg files, and settings detected from a redirected registry. ModelDef.Instance and
 * FSVariablesInfo.Instance are shared objects, so the ModelDef test first loads its own XML into
 * the instance. Dispose deletes the folder with everything the tests wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvviRex.FSUtils;
using EvviRex.Utils;
using Microsoft.Win32;
using Xunit;

public class FSUtilsTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "fsutils-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// One part of each kind: l_gear animates a sim variable with units, scale 0.5 and lag 5;
    /// vis_nav shows by a code; mrec_gear is a mouse rect given by cursor, tooltip and event names.
    /// </summary>
    const string ModelDefXml = @"<ModelInfo>
  <Animation name='l_gear' guid='{11111111-2222-3333-4444-555555555555}' length='100' type='Sim' typeParam='AutoPlay' />
  <PartInfo>
    <Name>l_gear</Name>
    <AnimLength>100</AnimLength>
    <Animation><Parameter><Sim><Variable>GEAR ANIMATION POSITION:1</Variable><Units>percent</Units><Scale>0.5</Scale></Sim><Lag>5</Lag></Parameter></Animation>
  </PartInfo>
  <PartInfo>
    <Name>vis_nav</Name>
    <Visibility><Parameter><Code>(A:LIGHT NAV,bool)</Code></Parameter></Visibility>
  </PartInfo>
  <PartInfo>
    <Name>mrec_gear</Name>
    <MouseRect>
      <Cursor>hand</Cursor>
      <TooltipID>TOOLTIPTEXT_GEAR_HANDLE</TooltipID>
      <EventID>KEY_GEAR_TOGGLE</EventID>
    </MouseRect>
  </PartInfo>
</ModelInfo>";

    public FSUtilsTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Same cursor, tooltip and event as mrec_gear but as enum values, so FindMouseRect has to
    /// match the XML names against them.
    /// </summary>
    static MouseRect GearRect()
    {
        return new MouseRect { Cursor = MouseRectCursor.Hand, TooltipID = (int)MouseRectID.TOOLTIPTEXT_GEAR_HANDLE, EventID = (int)MouseRectID.KEY_GEAR_TOGGLE };
    }

    [Fact]
    public void ModelDefListsFindsAddsUpdatesAndSaves()
    {
        ModelDef.Instance.FromString(ModelDefXml);
        var modelDef = ModelDef.Instance;
        Assert.Equal(new[] { "l_gear" }, modelDef.GetAnimationNames());
        Assert.Equal(new[] { "vis_nav" }, modelDef.GetVisibilityNames());
        Assert.Equal(new[] { "mrec_gear" }, modelDef.GetMouseRectNames());
        // The key joins variable, units and scale with '#'; a different scale, or two extra fields
        // the part does not match, gives null.
        Assert.Equal("l_gear", modelDef.FindAnimationSim("GEAR ANIMATION POSITION:1#percent#0.5"));
        Assert.Null(modelDef.FindAnimationSim("GEAR ANIMATION POSITION:1#percent#2"));
        Assert.Null(modelDef.FindAnimationSim("GEAR ANIMATION POSITION:1#percent#0.5#0#3"));
        Assert.Equal("vis_nav", modelDef.FindVisibilityCode("(A:LIGHT NAV,bool)"));
        Assert.Equal("mrec_gear", modelDef.FindMouseRect(GearRect()));

        var door = Guid.NewGuid();
        // The name is built from the L: variable in the code, giving "custom_anim_Door_00" for
        // "(L:Door, bool)".
        string anim = modelDef.AddAnimationCode(door, 50, "Sim", "AutoPlay", "5#(L:Door, bool)");
        Assert.Equal("custom_anim_Door_00", anim);
        // The key has an extra leading field and two spaces inside the variable, and still finds
        // the animation.
        Assert.Equal(anim, modelDef.FindAnimationCode("x#5#(L:Door,  bool)"));
        // Found by guid: the code changes and the name stays.
        modelDef.UpdateAnimationCode(door, 60, "Sim", "AutoPlay", "(L:Hatch, bool)");
        Assert.Equal(anim, modelDef.FindAnimationCode("(L:Hatch, bool)"));

        string vis = modelDef.AddNewVisibilitySim("A:LIGHT STROBE#bool");
        Assert.Equal(vis, modelDef.FindVisibilitySim("A:LIGHT STROBE#bool"));
        // Makes a visibility that holds while l_gear's variable is between 2 and 5; after the
        // reload below its code is found as "... 2 > ... 5 < &".
        string gearDown = modelDef.GetVisibilityFromAnimation("l_gear", 2, 5, false);

        // A clone is edited apart from its original.
        modelDef.Clone().AddAnimationDef(Guid.NewGuid(), 10, "Sim", "AutoPlay", "clone_only");
        Assert.DoesNotContain("clone_only", modelDef.Text);

        var rect = new MouseRect { Cursor = MouseRectCursor.Grab, HelpID = 4242, MouseFunction = MouseRectFunction.Language, Params = "(L:Door, bool) !" };
        // Mouse rect names are counted apart from animation names, so Door's first rect is again
        // _00.
        Assert.Equal("custom_rec_Door_00", modelDef.AddNewMouseRect(rect));
        // Reloading from its own Text keeps the added parts findable.
        modelDef.FromString(modelDef.Text);
        Assert.Equal("custom_rec_Door_00", ModelDef.Instance.FindMouseRect(rect));
        Assert.Equal(gearDown, ModelDef.Instance.FindVisibilityCode("GEAR ANIMATION POSITION:1 2 > GEAR ANIMATION POSITION:1 5 < &"));

        string saved = Path.Combine(folder, "modeldef.xml");
        // Only listed names are written: anim appears, while vis_nav and l_gear are left out.
        ModelDef.Instance.Save(saved, new List<string> { anim });
        string text = File.ReadAllText(saved);
        Assert.Contains(anim, text);
        Assert.DoesNotContain("vis_nav", text);
        Assert.DoesNotContain("l_gear", text);
    }

    /// <summary>
    /// Writes the int 4, the block type, then the text as ASCII padded with NULs to 36 bytes; a
    /// longer text gives more bytes.
    /// </summary>
    static void WriteBlock(BinaryWriter writer, int userType, string text)
    {
        writer.Write(4);
        writer.Write(userType);
        writer.Write(Encoding.ASCII.GetBytes(text.PadRight(36, '\0')));
    }

    [Fact]
    public void MouseRectReadsARecordAndCompares()
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        // Eleven ints form the record before its text blocks; the expected values below take the
        // tooltip text from block type 1 and the params from type 2.
        foreach (int value in new[] { 0, (int)MouseRectID.TOOLTIPTEXT_GEAR_HANDLE, 0, 0, 0, (int)MouseRectCursor.Hand, 0, (int)MouseRectMouseFlags.LeftSingle, (int)MouseRectID.KEY_GEAR_TOGGLE, (int)MouseRectFunction.Language, 0 })
            writer.Write(value);
        WriteBlock(writer, 1, "Gear");
        WriteBlock(writer, 2, "(L:Gear, bool) !");
        stream.Position = 0;

        var read = new MouseRect();
        read.Read(new BinaryReader(stream), false);

        var expected = GearRect();
        expected.MouseFunction = MouseRectFunction.Language;
        expected.TooltipText = "Gear";
        // Params that differ only in spaces compare equal and hash the same; dropping " !" makes
        // them differ.
        expected.Params = "(L:Gear,   bool) !";
        Assert.True(read == expected);
        Assert.Equal(expected.GetHashCode(), read.GetHashCode());
        expected.Params = "(L:Gear, bool)";
        Assert.True(read != expected);

        // A block of a type that is not known stops the read.
        stream.SetLength(0);
        // SetLength(0) emptied the stream and moved its position to 0, so this record is written
        // from the start.
        foreach (int value in new[] { 0, 0, 0, 0, 0, 0, 0, (int)MouseRectMouseFlags.LeftSingle, 0, (int)MouseRectFunction.DragSteps, 0 })
            writer.Write(value);
        WriteBlock(writer, 5, "");
        stream.Position = 0;
        // Assert.Throws needs exactly System.Exception, not a subtype.
        Assert.Throws<Exception>(() => new MouseRect().Read(new BinaryReader(stream), false));
    }

    /// <summary>
    /// Example: Section("TEXT", {9, 8}) gives "TEXT", the length 2 as four bytes in the machine's
    /// byte order, then 9, 8, ten bytes in all.
    /// </summary>
    static byte[] Section(string name, params byte[][] data)
    {
        byte[] body = data.SelectMany(x => x).ToArray();
        return Encoding.ASCII.GetBytes(name).Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray();
    }

    byte[] RoundTrip(byte[] model, Dictionary<string, RIFFSectionInfo> formatInfo, string find)
    {
        string input = Path.Combine(folder, "model.mdl"), output = Path.Combine(folder, "copy.mdl");
        File.WriteAllBytes(input, model);
        var riff = new RIFFObject();
        riff.Read(input, formatInfo);
        riff.Write(output);
        // Writing must reproduce the input byte for byte; the returned Data is the body of the
        // child named find.
        Assert.Equal(model, File.ReadAllBytes(output));
        return riff.FindChild(find).Data;
    }

    [Fact]
    public void RiffReadsFindsAndWritesBack()
    {
        byte[] header = Encoding.ASCII.GetBytes("MDL9"), text = Section("TEXT", new byte[] { 9, 8 });
        // TEXT sits inside EXTE, so FindChild searches nested sections. In the next case ANIB's
        // body is its 8 header bytes plus XANH's 12, 20 in all, and TEXT follows ANIB at the RIFF
        // level.
        Assert.Equal(new byte[] { 9, 8 }, RoundTrip(Section("RIFF", header, Section("MDLH", new byte[4]), Section("EXTE", text)), RIFFFormatInfo.GetFS2004FormatInfo(), "TEXT"));
        // A container with header bytes (ANIB: 8) ends where its length says.
        Assert.Equal(new byte[] { 9, 8 }, RoundTrip(Section("RIFF", header, Section("ANIB", new byte[8], Section("XANH", new byte[4])), text), RIFFFormatInfo.GetFSXFormatInfo(), "TEXT"));

        File.WriteAllBytes(Path.Combine(folder, "model.mdl"), Section("RIFF", header, Section("XXXX", new byte[2])));
        // A section name the format info does not know throws InvalidDataException.
        Assert.Throws<InvalidDataException>(() => new RIFFObject().Read(Path.Combine(folder, "model.mdl"), RIFFFormatInfo.GetFS2004FormatInfo()));
    }

    [Fact]
    public void VariablesAreFoundByGuidNameAndOffset()
    {
        var info = FSVariablesInfo.Instance;
        Assert.Equal("lever_landing_gear", info.GetFSXNameFromGuid(new Guid("1f1a3d1a-4c8b-4e5f-9d5a-2c6c8e0b7a11")));
        Assert.Equal(new Guid("5c2b9e44-7a3f-4b61-8e0f-3b9d2a6c1e52"), info.GetGUIDFromName("light_nav"));
        Assert.Equal("gear_lever", info.GetFS2004NameFromOffset("00000BE8"));
        Assert.Equal(200.0, info.GetTimeFromName("lever_flaps"));
        Assert.Equal(4294967295, info.GetMaxValueFromName("gear_lever"));
        // A name missing from the table gives 32767.
        Assert.Equal(32767, info.GetMaxValueFromName("unknown"));
    }

    [Fact]
    public void GuidsConvertBothWays()
    {
        const string dashed = "01234567-89ab-cdef-0123-456789abcdef", compact = "01234567cdef89ab67452301efcdab89";
        // Trace: the first group stays, the second and third swap (cdef, 89ab), and the last 16
        // digits split into two 4-byte words, each reversed byte by byte: 01234567 becomes
        // 67452301 and 89abcdef becomes efcdab89. The braces are dropped.
        Assert.Equal(compact, GUIDConverter.FSXtoFS2004("{" + dashed + "}"));
        Assert.Equal(dashed, GUIDConverter.FS2004toFSX(compact));
        Assert.Equal(new Guid(dashed), GUIDConverter.ParseGuid(compact));
        // Too short for a GUID, so the result is null.
        Assert.Null(GUIDConverter.FSXtoFS2004("0123"));
    }

    [Fact]
    public void CfgFilesGiveModelsAndTextureNames()
    {
        string modelCfg = Path.Combine(folder, "model.cfg"), terrainCfg = Path.Combine(folder, "terrain.cfg");
        File.WriteAllText(modelCfg, "[models]\r\nnormal = Plane.MDL\r\ninterior=Plane_Interior\r\n");
        File.WriteAllText(terrainCfg, "[Texture.001]\r\nName=Grass\r\nGuid={ABC}\r\n[Texture.002]\r\nName=Water\r\n[Other]\r\nName=x\r\nGuid={DEF}\r\n");
        var model = new ModelCfg(modelCfg);
        // The model name loses its extension and its case; spaces around '=' are allowed.
        Assert.Equal("plane", model.GetNormalModel());
        Assert.Equal("plane_interior", model.GetInteriorModel());
        // Only Texture.001 has both Name and Guid; [Other] is left out although it has both, and
        // the guid key comes back lowercased.
        Assert.Equal(new Dictionary<string, string> { { "{abc}", "Grass" } }, new TerrainCfg(terrainCfg).GetGUIDNameDict());
    }

    [Fact]
    public void SettingsAreDetectedFromTheRegistryAndKept()
    {
        string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // Points the user config base and the registry into the test folder; only XDG_CONFIG_HOME
        // is restored in finally.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
        try
        {
            string p3d = Directory.CreateDirectory(Path.Combine(folder, "p3d")).FullName;
            string fsx = Directory.CreateDirectory(Path.Combine(folder, "fsx")).FullName;
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\LockheedMartin\\Prepar3D v4", "SetupPath", p3d);
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Microsoft Games\\Flight Simulator\\10.0", "SetupPath", "elsewhere");
            // Detection fills the v4 path from the registry; FSXPath, set here, is kept instead of
            // the registry's "elsewhere".
            new FSSetting { FSXPath = fsx, PreferredFSVersion = FSVersion.FSX }.AutoDetectSettings();

            // A new instance reads back what detection stored, and the v5 path stays null because
            // no key exists for it.
            var settings = new FSSetting();
            Assert.Equal(p3d, settings.P3Dv4Path);
            Assert.Equal(fsx, settings.FSXPath);
            Assert.Equal(FSVersion.FSX, settings.PreferredFSVersion);
            Assert.Null(settings.P3Dv5Path);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }
    }

    [Fact]
    public void TempFolderIsMadeAndRemoved()
    {
        TempFolder.EnsureExists("work");
        Assert.True(Directory.Exists(TempFolder.TempFolderPath("work")));
        // Remove deletes the whole root, not just "work".
        TempFolder.Remove();
        Assert.False(Directory.Exists(TempFolder.TempFolderPath()));
    }
}
