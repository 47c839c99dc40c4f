/*
 * Writes two symbol definition files, a base and a Test file that includes it, into a per-instance
 * folder and loads them once; every PropertySet here is built or parsed against these symbols.
 * Sets are compared through ToString, their XML text. The checks run after round trips through the
 * binary formats and the convert tool, and after child edits and merges. The assembly attribute
 * turns off parallel running for every test in this assembly.
 */
using System;
using System.IO;
using System.Linq;
using FlightToolkit.SimProp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SimPropTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "simprop-" + Guid.NewGuid().ToString("N"));
    readonly Symbols symbols;

    /// <summary>
    /// Document is unrestricted, so a document may hold any symbol; Named is inclusive and allows
    /// only Title.
    /// </summary>
    const string Base = @"<SymbolDef name='SimBase'>
  <PropertyDef id='{00000000-0000-0000-0000-000000000000}' name='Undefined' />
  <SetDef id='{A3F1C2D4-5B6E-4F70-8192-A3B4C5D6E7F8}' name='Document' policy='unrestricted' />
  <PropertyDef id='{A3F1C2D4-5B6E-4F70-8192-A3B4C5D6E7F9}' name='Title' type='String' />
  <SetDef id='{A3F1C2D4-5B6E-4F70-8192-A3B4C5D6E7FA}' name='Named' policy='inclusive'><property name='Title' /></SetDef>
</SymbolDef>";

    /// <summary>
    /// The include pulls in SimBase.xml by its id. Tag is multiple, while properties without a
    /// cardinality attribute hold once, as the Name tests show. id has xml_io='attribute', so
    /// Sample writes it as id='A'. NamedEntry builds on Named from the included file.
    /// </summary>
    const string Test = @"<SymbolDef name='Test'>
  <SymbolInclude filename='SimBase.xml' id='{A3F1C2D4-5B6E-4F70-8192-A3B4C5D6E7F8}' />
  <PropertyDef id='{11111111-0000-0000-0000-000000000001}' name='id' type='String' xml_io='attribute' />
  <PropertyDef id='{11111111-0000-0000-0000-000000000002}' name='Name' type='String' />
  <PropertyDef id='{11111111-0000-0000-0000-000000000003}' name='Height' type='Float3' />
  <PropertyDef id='{11111111-0000-0000-0000-000000000004}' name='Visible' type='Bool' />
  <PropertyDef id='{11111111-0000-0000-0000-000000000005}' name='Kind' type='Enum'>
    <EnumDef symbolPrefix='KIND'><EnumVal name='House' /><EnumVal name='Tree' /></EnumDef>
  </PropertyDef>
  <PropertyDef id='{11111111-0000-0000-0000-000000000006}' name='Texture' type='Guid' />
  <PropertyDef id='{11111111-0000-0000-0000-000000000008}' name='Orientation' type='PBH' />
  <PropertyDef id='{11111111-0000-0000-0000-000000000009}' name='Tag' type='String' cardinality='multiple' />
  <SetDef id='{22222222-0000-0000-0000-000000000001}' name='Entry' policy='inclusive'>
    <property name='id' /><property name='Name' /><property name='Height' /><property name='Visible' />
    <property name='Kind' /><property name='Texture' /><property name='Orientation' />
    <property name='Tag' />
  </SetDef>
  <SetDef id='{22222222-0000-0000-0000-000000000002}' name='Entries' policy='inclusive'><property name='Entry' /></SetDef>
  <SetDef id='{22222222-0000-0000-0000-000000000003}' name='Settings' cardinality='single' />
  <SetDef id='{22222222-0000-0000-0000-000000000004}' name='NamedEntry' basedOn='Named'><property name='Name' /></SetDef>
</SymbolDef>";

    /// <summary>
    /// Entry A sets every property and Tag twice; entry B has only a Name. Unprefixed names inside
    /// Test.Entries resolve in the Test namespace.
    /// </summary>
    const string Sample = @"<?xml version='1.0' encoding='utf-8'?>
<SimBase.Document>
  <Test.Entries>
    <Entry id='A'>
      <Name>Houses</Name>
      <Height>1.5,2,-3.25</Height>
      <Visible>True</Visible>
      <Kind>Tree</Kind>
      <Texture>{0F1E2D3C-4B5A-6978-8796-A5B4C3D2E1F0}</Texture>
      <Orientation>0,90,-90</Orientation>
      <Tag>one</Tag>
      <Tag>two</Tag>
    </Entry>
    <Entry id='B'>
      <Name>Trees</Name>
    </Entry>
  </Test.Entries>
</SimBase.Document>";

    public SimPropTests()
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "SimBase.xml"), Base);
        File.WriteAllText(Path.Combine(folder, "Test.xml"), Test);
        symbols = Symbols.Load(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    PropertySet Load(string xml)
    {
        // UTF-8 bytes match the encoding the XML declaration names.
        using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
            return PropertySet.Load(symbols, stream);
    }

    [Fact]
    public void XmlSetSavedAsSpbLoadsBackTheSame()
    {
        var set = Load(Sample);
        var spb = Path.Combine(folder, "sample.spb");
        // XML to spb, spb back to XML, then that XML is loaded again; its text must equal the
        // original set's.
        set.Save(spb, Format.FSXBinary);
        var xml = Path.Combine(folder, "sample.xml");
        PropertySet.Load(symbols, spb).Save(xml, Format.XML);

        var reloaded = PropertySet.Load(symbols, xml);
        Assert.Equal(set.ToString(), reloaded.ToString());
        Assert.Contains("<Kind>Tree</Kind>", reloaded.ToString());
        var entry = reloaded.GetChildSet("Test.Entries\\Entry");
        // Float3 text "1.5,2,-3.25" parses to three floats; the PBH angles parse the same way.
        Assert.Equal(new[] { 1.5f, 2f, -3.25f }, entry.GetChildProperty("Height").Float);
        Assert.Equal(new[] { 0f, 90f, -90f }, entry.GetChildProperty("Orientation").Float);
        Assert.Equal(2, entry.GetChildProperties("Tag").Count());

        // An angle of 180 degrees or more is written as its turn the other way.
        entry.GetChildProperty("Orientation").Float[1] = 270f;
        // Worked: the 270 set above is saved and loads back as 270 − 360 = −90.
        reloaded.Save(spb, Format.FSXBinary);
        Assert.Equal(-90f, PropertySet.Load(symbols, spb).GetChildProperty("Test.Entries\\Entry\\Orientation").Float[1]);

        // A prefixed name does not change the namespace of the unprefixed names after it.
        var prefixed = Load(Sample.Replace("<Name>Houses</Name>", "<SimBase.Title>T</SimBase.Title> <Name>Houses</Name>"));
        // Name still resolves in the Test namespace after a SimBase-prefixed sibling.
        Assert.Equal("Houses", prefixed.GetChildProperty("Test.Entries\\Entry\\Name").String);
        // Elements with no whitespace between them are all read.
        Assert.Equal(2f, Load("<SimBase.Document><Test.Entries><Entry><Name>A</Name><Height>1,2,3</Height></Entry></Test.Entries></SimBase.Document>").GetChildProperty("Test.Entries\\Entry\\Height").Float[1]);

        // An enum name that is not listed is saved as an empty value.
        Assert.Contains("<Kind />", Load(Sample.Replace("<Kind>Tree</Kind>", "<Kind>Bush</Kind>")).ToString());
    }

    [Fact]
    public void ExampleConvertsBothWays()
    {
        string xml = Path.Combine(folder, "sample.xml"), spb = Path.Combine(folder, "sample.spb"), back = Path.Combine(folder, "back.xml");
        File.WriteAllText(xml, Sample);
        // Arguments are the symbol folder, the input and the output; the second call turns the spb
        // back into XML.
        SimPropConvert.Main(new[] { folder, xml, spb });
        SimPropConvert.Main(new[] { folder, spb, back });
        Assert.Equal(Load(Sample).ToString(), PropertySet.Load(symbols, back).ToString());
    }

    [Fact]
    public void FlightBinaryKeepsTheSet()
    {
        var set = Load(Sample);
        using (var stream = new MemoryStream())
        {
            // FlightBinary written to a stream loads back to the same text with no file involved.
            set.Save(stream, Format.FlightBinary);
            stream.Position = 0;
            Assert.Equal(set.ToString(), PropertySet.Load(symbols, stream).ToString());
        }
    }

    [Fact]
    public void ChildrenFollowPolicyAndCardinality()
    {
        var document = PropertySet.CreateDocument(symbols);
        // The path creates Test.Entries as well as the Entry in it; the later "Entries" lookup
        // finds that same set by its unprefixed name and adds a second Entry.
        var entry = document.CreateChildSet("Test.Entries\\Entry");
        entry.CreateChildProperty("Name").String = "Houses";
        entry.CreateChildProperty("Tag").String = "one";
        entry.CreateChildProperty("Tag").String = "two";
        document.GetChildSet("Entries").CreateChildSet("Entry");

        // Single cardinality, undeclared names in an inclusive set, unknown and non-set symbols.
        Assert.Throws<InvalidOperationException>(() => entry.CreateChildProperty("Name"));
        // Undefined exists, but Entry's inclusive list does not name it.
        Assert.Throws<InvalidOperationException>(() => entry.CreateChildProperty("Undefined"));
        Assert.Throws<InvalidOperationException>(() => document.CreateChildSet("Missing"));
        // Test.Name is a property, not a set.
        Assert.Throws<InvalidOperationException>(() => document.CreateChildSet("Test.Name"));
        document.CreateChildSet("Test.Settings");
        Assert.Throws<InvalidOperationException>(() => document.CreateChildSet("Test.Settings"));
        // Entries accepts only Entry, so a Settings set cannot be added.
        Assert.Throws<InvalidOperationException>(() => document.GetChildSet("Entries").AddChildSet(PropertySet.Create(symbols, "Test.Settings")));
        // The unrestricted document takes a property, but only one Test.Name.
        document.CreateChildProperty("Test.Name");
        Assert.Throws<InvalidOperationException>(() => document.CreateChildProperty("Test.Name"));

        Assert.Equal(2, document.GetChildSets("Entries\\Entry").Count());
        Assert.Equal("Houses", document.GetChildProperty("Entries\\Entry\\Name").String);
        // Reading Float from a String property throws InvalidDataException.
        Assert.Throws<InvalidDataException>(() => entry.GetChildProperty("Name").Float);
        Assert.True(document.RemoveChildSet("Settings"));

        // A set based on one of an included file takes the base's children and its own.
        var named = PropertySet.Create(symbols, "Test.NamedEntry");
        // Name comes back without its prefix; Title is allowed through the base set.
        Assert.Equal("Name", named.CreateChildProperty("Name").Name);
        Assert.Equal("Title", named.CreateChildProperty("Title").Name);
        Assert.Throws<InvalidOperationException>(() => entry.AddChildProperty(named.GetChildProperty("Name")));
        // A missing step in the path gives null instead of throwing.
        Assert.Null(document.GetChildSet("Missing\\Entry"));
        // Removes both Tag properties and returns true.
        Assert.True(entry.RemoveChildProperties("Tag"));
        Assert.Null(entry.GetChildProperty("Tag"));
    }

    static string Ids(PropertySet list)
    {
        // Example: id A with Name 1 gives "A1".
        return string.Join(",", list.ChildSets.Select(x => x.GetChildProperty("id").String + x.GetChildProperty("Name").String));
    }

    PropertySet List(params string[] entries)
    {
        // The first character is the id and the rest the Name, so "B2" is id B named 2.
        var list = PropertySet.Create(symbols, "Test.Entries");
        foreach (var entry in entries)
        {
            var set = list.CreateChildSet("Entry");
            set.CreateChildProperty("id").String = entry.Substring(0, 1);
            set.CreateChildProperty("Name").String = entry.Substring(1);
        }
        return list;
    }

    [Fact]
    public void MergeInsertsReplacesAndMovesById()
    {
        var list = List("A1", "B1");
        // A stays, C from the incoming list goes in after A, and B1 is replaced by B2.
        list.Merge(List("A1", "C1", "B2"));
        Assert.Equal("A1,C1,B2", Ids(list));

        list = List("A1", "B1");
        // C, first in the incoming list, lands between A and B; B1 stays.
        list.Merge(List("C1", "B1"));
        Assert.Equal("A1,C1,B1", Ids(list));

        // A changed first entry whose predecessor here has no id goes to the end.
        list = PropertySet.Create(symbols, "Test.Entries");
        // An Entry with no id, placed before A1.
        list.CreateChildSet("Entry");
        list.AddChildSet(List("A1").ChildSets.Single());
        list.Merge(List("A2"));
        Assert.Equal("2", list.ChildSets.Last().GetChildProperty("Name").String);
    }
}
