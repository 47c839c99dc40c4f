namespace EvviRex.FSUtils
{
    /// <summary>
    /// The simulators the tools know; unknown (0) where none is chosen or detected.
    /// </summary>
    public enum FSVersion
    {
        unknown = 0,
        FS2004,
        FSX,
        FSX_SteamEdition,
        Prepar3D,
        Prepar3Dv2,
        Prepar3Dv3,
        Prepar3Dv4,
        Prepar3Dv5,
    }
}
