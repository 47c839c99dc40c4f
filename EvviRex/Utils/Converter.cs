using System.Globalization;

namespace EvviRex.Utils
{
    public static class Converter
    {
        /// <summary>
        /// Reads a number as modeldef.xml writes it, with a point, whatever the machine's culture.
        /// </summary>
        public static double ToDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
