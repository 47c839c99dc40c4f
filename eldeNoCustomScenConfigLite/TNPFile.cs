using System.IO;
using System.Xml.Linq;

namespace _eldeNo_CustomScenConfigLite
{
    /// <summary>
    /// One file of an option, its path relative to the scenery folder. It is active under its own
    /// name and switched off by renaming it to that name with ".off" added.
    /// </summary>
    class TNPFile
    {
        string path, disabledPath;

        public TNPFile(XElement file)
        {
            path = file.Attribute("path").Value;
            disabledPath = path + ".off";
        }

        public bool Exists()
        {
            return File.Exists(path);
        }

        public void activateFile()
        {
            if (!Exists()) File.Move(disabledPath, path);
        }

        public void deactivateFile()
        {
            if (Exists()) File.Move(path, disabledPath);
        }
    }
}
