using System.Windows.Forms;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// The underlying type is uint because RightSingle is bit 31, which does not fit in int. Every
    /// other named flag below is a single bit, so flags combine with |.
    /// </summary>
    public enum MouseRectMouseFlags : uint
    {
        RightSingle = 2147483648,
        MiddleSingle = 1073741824,
        LeftSingle = 536870912,
        RightDouble = 268435456,
        MiddleDouble = 134217728,
        LeftDouble = 67108864,
        RightDrag = 33554432,
        MiddleDrag = 16777216,
        LeftDrag = 8388608,
        Move = 4194304,
        /// <summary>
        /// Same as MouseRepeat, but wouldn't have any flags turned on/off when mouse moves.
        ///mouse up is translated DownRepeat straight to Up
        ///Drag states are not translated into XXDrag | MouseRepeat
        /// </summary>
        DownRepeat = 2097152,
        RightRelease = 524288,
        MiddleRelease = 262144,
        LeftRelease = 131072,
        WheelFlip = 65536,
        WheelSkip = 32768,
        WheelUp = 16384,
        WheelDown = 8192,
        /// <summary>
        /// will be translated for Down-states (and Drag).
        /// </summary>
        MoveRepeat = 4096,
        Leave = 2048,
        /// <summary>
        /// Can't be used with another flags.
        /// </summary>
        GetAll = 1024,

        /// <summary>
        /// LeftAll is LeftSingle | LeftDrag | LeftRelease (536870912 + 8388608 + 131072). It leaves
        /// out LeftDouble, and the Right and Middle masks follow the same pattern.
        /// </summary>
        LeftAll = 545390592,
        RightAll = 2181562368,
        MiddleAll = 1090781184,

        /// <summary>
        /// Wheel is WheelUp | WheelDown (16384 + 8192). It excludes WheelFlip and WheelSkip.
        /// </summary>
        Wheel = 24576,
    }
}
