/*
 * Entry point: builds an AutogenConfigurationMerger from the arguments, then exits with code 0.
 */
using System;
using System.Windows.Forms;
using EvviRex.FSUtils;

namespace EvviRex.AutogenConfigurationMerger
{
    class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            new AutogenConfigurationMerger(args);
            System.Environment.Exit(0);
        }
    }
}
