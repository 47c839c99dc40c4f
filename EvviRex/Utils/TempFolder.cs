/*
 * Builds a scratch directory path under the user's temp directory from the product name and
 * current process id, so separate processes get separate folders, and creates or recursively
 * deletes that folder or a named subfolder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace EvviRex.Utils
{
  public static class TempFolder
  {
    public static string TempFolderPath(string subFolder = "")
    {
      // An empty subFolder yields the process folder itself; subFolder "logs" appends \logs
      // beneath it.
      if (subFolder.Length == 0)
        return String.Format("{0}SampleVendor.example\\{1}_{2}", Path.GetTempPath(), Application.ProductName, Process.GetCurrentProcess().Id);
      else
        return String.Format("{0}SampleVendor.example\\{1}_{2}\\{3}", Path.GetTempPath(), Application.ProductName, Process.GetCurrentProcess().Id, subFolder);
    }
    public static void Remove(string subFolder = "")
    {
      if (Directory.Exists(TempFolderPath(subFolder)))
        Directory.Delete(TempFolderPath(subFolder), true);
    }

    public static void EnsureExists(string subFolder = "")
    {
      if (!Directory.Exists(TempFolderPath(subFolder)))
      {
        Directory.CreateDirectory(TempFolderPath(subFolder));
      }
    }
  }
}
