using Microsoft.Win32;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// Install folders that the simulators and their SDKs record in the registry; null where
    /// nothing is recorded.
    /// </summary>
    public static class FSRegistry
    {
        private const string Microsoft = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Microsoft Games\\";
        private const string LockheedMartin = "HKEY_LOCAL_MACHINE\\SOFTWARE\\LockheedMartin\\";

        public static string FS2004Path { get { return Read(Microsoft + "Flight Simulator\\9.0", "EXE Path"); } }
        public static string FSXPath { get { return Read(Microsoft + "Flight Simulator\\10.0", "SetupPath"); } }
        public static string FSXSEPath { get { return Read(Microsoft + "Flight Simulator - Steam Edition\\10.0", "AppPath"); } }
        public static string P3DPath { get { return Read(LockheedMartin + "Prepar3D", "SetupPath"); } }
        public static string P3Dv2Path { get { return Read(LockheedMartin + "Prepar3D v2", "SetupPath"); } }
        public static string P3Dv3Path { get { return Read(LockheedMartin + "Prepar3D v3", "SetupPath"); } }
        public static string P3Dv4Path { get { return Read(LockheedMartin + "Prepar3D v4", "SetupPath"); } }
        public static string P3Dv5Path { get { return Read(LockheedMartin + "Prepar3D v5", "SetupPath"); } }
        public static string FSXSDKPath { get { return Read(Microsoft + "Flight Simulator X SDK", "SetupPath"); } }
        public static string P3Dv2SDKPath { get { return Read(LockheedMartin + "Prepar3D v2 SDK", "SetupPath"); } }
        public static string P3Dv4SDKPath { get { return Read(LockheedMartin + "Prepar3D v4 SDK", "SetupPath"); } }
        public static string P3Dv5SDKPath { get { return Read(LockheedMartin + "Prepar3D v5 SDK", "SetupPath"); } }

        private static string Read(string key, string value)
        {
            return Registry.GetValue(key, value, null) as string;
        }
    }
}
