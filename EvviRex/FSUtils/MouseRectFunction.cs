namespace EvviRex.FSUtils
{
    /// <summary>
    /// What a mouse rect does beyond its event: run callback code, drag a value, or step it.
    /// </summary>
    public enum MouseRectFunction
    {
        Undefined = 0,
        Language = 1,
        Drag = 2,
        DragSteps = 3,
    }
}
