using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EvviRex.AutogenConfigurationMerger
{
    /// <summary>
    /// Merges the autogen\default.xml of scenery folders into the simulator's Autogen\default.xml:
    /// elements with an id that the simulator's file lacks are added, elements without an id are
    /// matched by name and merged in turn.
    /// </summary>
    public class XMLMerger
    {
        XDocument globalDocument;
        string origGlobalDocument;

        public bool Changes
        {
            get { return globalDocument != null && globalDocument.ToString() != origGlobalDocument; }
        }

        public XMLMerger(string fsPath)
        {
            globalDocument = LoadDefaultXml(fsPath + @"\Autogen");
            if (globalDocument != null)
            {
                origGlobalDocument = globalDocument.ToString();
            }
        }

        XDocument LoadDefaultXml(string folder)
        {
            string xmlPath = folder + @"\default.xml";
            if (File.Exists(xmlPath))
            {
                Logger.Instance.AddEntry(">> Found config: " + xmlPath);
                return XDocument.Load(xmlPath);
            }
            return null;
        }

        public void ProcessSceneryFolder(string folder)
        {
            XDocument sceneryDocument = LoadDefaultXml(folder + @"\autogen");
            if (sceneryDocument == null)
            {
                return;
            }
            if (globalDocument == null)
            {
                globalDocument = sceneryDocument;
            }
            else
            {
                MergeElements(globalDocument.Root, sceneryDocument.Root);
            }
        }

        void MergeElements(XElement globalElement, XElement mergeElement)
        {
            foreach (XElement element in mergeElement.Elements())
            {
                XAttribute id = element.Attribute("id");
                XElement match = globalElement.Elements(element.Name).FirstOrDefault(x => id == null || (string)x.Attribute("id") == id.Value);
                if (match == null)
                {
                    globalElement.Add(new XElement(element));
                }
                else if (id == null)
                {
                    MergeElements(match, element);
                }
            }
        }

        public void SaveGlobalConfiguration(string fsPath)
        {
            string xmlPath = fsPath + @"\Autogen\default.xml";
            Logger.Instance.AddEntry("Saving config: " + xmlPath);
            globalDocument.Save(xmlPath);
        }
    }
}
