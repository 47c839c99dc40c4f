using System;
using System.IO;

namespace EvviRex.AutogenConfigurationMerger
{
    /// <summary>
    /// Appends time-stamped lines to AutogenConfigurationMerger.log in the program's data folder.
    /// Every line is flushed at once, since the installer may end the process with Environment.Exit.
    /// </summary>
    public class Logger
    {
        private static readonly Logger instance = new Logger();
        private StreamWriter writer;

        public static Logger Instance
        {
            get { return instance; }
        }

        public void AddEntry(string text)
        {
            if (writer == null)
            {
                writer = new StreamWriter(AppDataFolder.GetAppDataFolder() + "\\AutogenConfigurationMerger.log", true);
                writer.AutoFlush = true;
            }
            writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, text);
        }

        public void Close()
        {
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }
    }
}
