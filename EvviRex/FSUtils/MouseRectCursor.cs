namespace EvviRex.FSUtils
{
    /// <summary>
    /// Cursor of a mouse rect, numbered as in the binary record and named as in modeldef.xml.
    /// </summary>
    public enum MouseRectCursor
    {
        Normal = 0,
        UpArrow = 1,
        DownArrow = 2,
        LeftArrow = 3,
        RightArrow = 4,
        Hand = 5,
        Crosshair = 6,
        Grab = 7,
    }
}
