namespace EvviRex.FSUtils
{
    /// <summary>
    /// Tooltip, help and event ids of mouse rects, numbered as in the binary record and named as in
    /// modeldef.xml.
    /// </summary>
    public enum MouseRectID
    {
        KEY_TOGGLE_NAV_LIGHTS = 0x10111,
        KEY_GEAR_TOGGLE = 0x10140,
        TOOLTIPTEXT_LIGHT_NAV = 0x20001,
        TOOLTIPTEXT_GEAR_HANDLE = 0x20002,
    }
}
