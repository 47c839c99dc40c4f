/*
 * Reads a mouse-rectangle record from a binary stream into public properties and compares such
 * records by value. Read takes a fixed run of 32-bit header fields. Depending on MouseFunction,
 * and on EventID when p3dv2 is set, it then walks tagged sub-blocks. These fill tooltip text,
 * params, drag-step or drag settings, or a callback event ID. Equality compares every property,
 * with strings whitespace-normalised and doubles compared within 0.01, and GetHashCode hashes only
 * values that equality treats the same way.
 */
using System;
using System.IO;
using EvviRex.FSUtils;

namespace EvviRex.FSUtils
{
    public class MouseRect
    {
        /// <summary>
        /// Read stores the reader here so ReadSubBlocks and ReadStringBlock continue from the same
        /// stream position; those helpers need Read to have run first.
        /// </summary>
        private BinaryReader rectReader = null;

        public int TooltipID { get; set; }
        public int TooltipIDMetric { get; set; }
        public int TooltipIDEnglish { get; set; }
        public MouseRectCursor Cursor { get; set; }
        public int HelpID { get; set; }
        public uint MouseFlags { get; set; }
        public int EventID { get; set; }
        public MouseRectFunction MouseFunction { get; set; }
        public int ApiData { get; set; }
        public string Params { get; set; }
        public string TooltipText { get; set; }
        public int DeltaX { get; set; }
        public int DeltaY { get; set; }
        public int IncEventID { get; set; }
        public int IncEventValue { get; set; }
        public int DecEventID { get; set; }
        public int DecEventValue { get; set; }
        public int CallbackEventID { get; set; }
        public string CallbackParams { get; set; }
        public double VarScale { get; set; }
        public double VarBias { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        /// <summary>
        /// ScaleX and ScaleY stay 1 unless a Drag block overwrites them; Read always replaces
        /// MouseFlags.
        /// </summary>
        public MouseRect()
        {
            ScaleX = 1;
            ScaleY = 1;
            MouseFlags = (uint)MouseRectMouseFlags.LeftSingle;
        }

        /// <summary>
        /// The header is eleven 4-byte values (44 bytes); the first and third are read only to
        /// advance the stream.
        /// </summary>
        public void Read(BinaryReader reader, bool p3dv2)
        {
            rectReader = reader;

            rectReader.ReadInt32();
            TooltipID = rectReader.ReadInt32();
            rectReader.ReadInt32();
            TooltipIDMetric = rectReader.ReadInt32();
            TooltipIDEnglish = rectReader.ReadInt32();
            Cursor = (MouseRectCursor)rectReader.ReadInt32();
            HelpID = rectReader.ReadInt32();
            MouseFlags = rectReader.ReadUInt32();
            EventID = rectReader.ReadInt32();
            MouseFunction = (MouseRectFunction)rectReader.ReadInt32();
            ApiData = rectReader.ReadInt32();

            // The enum is compared by its underlying value. With p3dv2 set, a non-zero EventID
            // also triggers sub-block reading when MouseFunction is not positive.
            if ((MouseFunction > 0) || (p3dv2 && EventID != 0))
            {
                ReadSubBlocks(MouseFunction);
            }
        }

        /// <summary>
        /// Each sub-block starts with two Int32s, block type and user type, and the loop runs while
        /// the block type is 4. Reading a header with any other block type ends the loop with those
        /// 8 bytes already consumed.
        /// </summary>
        private void ReadSubBlocks(MouseRectFunction mouseFunction)
        {
            int blockType = rectReader.ReadInt32();
            int userType = rectReader.ReadInt32();

            // Only the first Drag user-type-2 block carries the numeric settings; later ones in
            // the same call are string blocks.
            bool first = true;
            while (blockType == 4)
            {
                if (userType == 1)
                {
                    // Concatenating onto a null property yields the block text, so the first block
                    // sets it and later blocks append.
                    TooltipText += ReadStringBlock();
                }
                else if (userType == 2 && mouseFunction == MouseRectFunction.Language)
                {
                    Params += ReadStringBlock();
                }
                else if (userType == 2 && mouseFunction == MouseRectFunction.DragSteps)
                {
                    // DragSteps payload is six Int32s, 24 bytes.
                    DeltaX = rectReader.ReadInt32();
                    DeltaY = rectReader.ReadInt32();
                    IncEventID = rectReader.ReadInt32();
                    IncEventValue = rectReader.ReadInt32();
                    DecEventID = rectReader.ReadInt32();
                    DecEventValue = rectReader.ReadInt32();
                }
                else if (userType == 2 && mouseFunction == MouseRectFunction.Drag)
                {
                    //Drag
                    if (first)
                    {
                        // Four singles and five Int32s make 36 bytes; the singles are widened into
                        // the double properties.
                        VarScale = rectReader.ReadSingle();
                        VarBias = rectReader.ReadSingle();
                        ScaleX = rectReader.ReadSingle();
                        ScaleY = rectReader.ReadSingle();
                        MinValue = rectReader.ReadInt32();
                        MaxValue = rectReader.ReadInt32();
                        CallbackEventID = rectReader.ReadInt32();
                        rectReader.ReadInt32();
                        rectReader.ReadInt32();
                        first = false;
                    }
                    else
                    {
                        CallbackParams += ReadStringBlock();
                    }
                }
                else if (userType == 3)
                {
                    // The name is always read so the stream stays aligned, but it is passed to
                    // ModelDef.ParseID only when no callback ID was set and the function is not
                    // Undefined.
                    string eventName = ReadStringBlock();
                    if (CallbackEventID == 0 && mouseFunction != MouseRectFunction.Undefined)
                        CallbackEventID = ModelDef.ParseID(eventName);
                }
                else
                {
                    // This is also reached for user type 2 when MouseFunction is not Language,
                    // DragSteps or Drag.
                    throw new Exception("unknown usertype " + userType);
                }

                // Position and Length need a seekable stream. At exactly the end, the -1 values
                // end the loop instead of reading past it.
                if (rectReader.BaseStream.Position != rectReader.BaseStream.Length)
                {
                    blockType = rectReader.ReadInt32();
                    userType = rectReader.ReadInt32();
                }
                else
                {
                    blockType = -1;
                    userType = -1;
                }
            }
        }

        private string ReadStringBlock()
        {
            // Reads 36 characters in the reader's encoding, then strips NULs from both ends, so
            // "abc" padded with 33 NULs gives "abc"; NULs between other characters remain.
            string blockText = new string(rectReader.ReadChars(36));
            blockText = blockText.Trim(new Char[] { '\0' });
            return blockText;
        }

        

        /// <summary>
        /// Two null strings are equal and one null is unequal; otherwise "a\tb" and " a b " compare
        /// equal after collapsing.
        /// </summary>
        private static bool StringCompare(string lhs, string rhs)
        {
            if (lhs == null && rhs == null)
                return true;

            if (lhs == null || rhs == null)
                return false;

            // A null value never equals an empty string.
            string left = CollapseWhitespace(lhs);
            string right = CollapseWhitespace(rhs);

            return left == right;
        }

        /// <summary>
        /// Whitespace runs collapse to one space and the ends are trimmed, so "a  b\n" and " a b"
        /// both give "a b". Equality and the hash code both go through this.
        /// </summary>
        private static string CollapseWhitespace(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, @"\s+", " ").Trim();
        }

        /// <summary>
        /// The object casts keep the null checks from calling this operator recursively.
        /// </summary>
        public static bool operator ==(MouseRect lhs, MouseRect rhs)
        {
            // Check for null
            if ((object)rhs == null)
            {
                // return true/false depending on whether
                // lhs is also null
                return (object)lhs == null;
            }

            if ((object)lhs == null)
                return false;

            // All 25 public properties take part. Doubles are equal within 0.01, so ScaleX 1.0 and
            // 1.005 match but 1.0 and 1.02 do not, and a NaN never matches.
            if (lhs.TooltipID == rhs.TooltipID &&
                lhs.TooltipIDMetric == rhs.TooltipIDMetric &&
                lhs.TooltipIDEnglish == rhs.TooltipIDEnglish &&
                lhs.Cursor == rhs.Cursor &&
                lhs.HelpID == rhs.HelpID &&
                lhs.MouseFlags == rhs.MouseFlags &&
                lhs.EventID == rhs.EventID &&
                lhs.MouseFunction == rhs.MouseFunction &&
                lhs.ApiData == rhs.ApiData &&
                StringCompare(lhs.Params, rhs.Params) &&
                StringCompare(lhs.TooltipText, rhs.TooltipText) &&
                lhs.DeltaX == rhs.DeltaX &&
                lhs.DeltaY == rhs.DeltaY &&
                lhs.IncEventID == rhs.IncEventID &&
                lhs.IncEventValue == rhs.IncEventValue &&
                lhs.DecEventID == rhs.DecEventID &&
                lhs.DecEventValue == rhs.DecEventValue &&
                lhs.CallbackEventID == rhs.CallbackEventID &&
                StringCompare(lhs.CallbackParams, rhs.CallbackParams) &&
                Math.Abs(lhs.VarScale - rhs.VarScale) < 0.01 &&
                Math.Abs(lhs.VarBias - rhs.VarBias) < 0.01 &&
                Math.Abs(lhs.ScaleX - rhs.ScaleX) < 0.01 &&
                Math.Abs(lhs.ScaleY - rhs.ScaleY) < 0.01 &&
                lhs.MinValue == rhs.MinValue &&
                lhs.MaxValue == rhs.MaxValue)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Defined by negating == so both operators always agree.
        /// </summary>
        public static bool operator !=(MouseRect lhs, MouseRect rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            // The is test is false for null, so Equals(null) returns false.
            if (!(obj is MouseRect)) return false;

            return (this == (MouseRect)obj);
        }

        /// <summary>
        /// The doubles and the remaining fields are left out, because values within 0.01 compare
        /// equal but could hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;

            // These three fields are compared exactly by ==. The strings are hashed as
            // StringCompare compares them.
            hash += this.MouseFlags.GetHashCode() + this.TooltipID.GetHashCode() + this.MouseFunction.GetHashCode(); // these are the comparations that will most likely return false
            // A null string adds nothing to the sum; unequal objects may share a hash, so null and
            // non-null sharing one does no harm.
            if (this.Params != null)
            {
                hash += CollapseWhitespace(this.Params).GetHashCode();
            }

            if (this.CallbackParams != null)
            {
                hash += CollapseWhitespace(this.CallbackParams).GetHashCode();
            }

            return hash;
        }
    }
}
