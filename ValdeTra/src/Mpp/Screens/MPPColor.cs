/*
 * Holds a colour as four bytes; the FromArgb overloads build one from separate components or from
 * a packed int, and the named properties return fixed opaque colours.
 */
namespace ValdeTra.Mpp
{
    /// <summary>
    /// ARGB colour of the project model (bar, text and cell colours).
    /// </summary>
    public struct MPPColor
    {
        /// <summary>
        /// The channels are public fields, so a default MPPColor is all zero: black with alpha 0,
        /// fully transparent.
        /// </summary>
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public static MPPColor FromArgb(int a, int r, int g, int b)
        {
            // Each cast keeps only the low 8 bits and nothing checks the range, so in an unchecked
            // context 256 becomes 0 and -1 becomes 255.
            return new MPPColor { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b };
        }

        /// <summary>From a packed 0xAARRGGBB value.</summary>
        public static MPPColor FromArgb(int argb)
        {
            // The & 0xFF after >> 24 drops the sign extension of a negative int: 0xFF336699 gives
            // A 255, R 51, G 102, B 153.
            return FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
        }

        public static MPPColor Black { get { return FromArgb(255, 0, 0, 0); } }

        // The bar colours of the twelve Gantt chart style buttons: each style's link colour
        // lightened halfway to white.
        public static MPPColor SStyleButton1 { get { return FromArgb(255, 146, 189, 233); } }
        public static MPPColor SStyleButton2 { get { return FromArgb(255, 156, 138, 193); } }
        public static MPPColor SStyleButton3 { get { return FromArgb(255, 140, 136, 164); } }
        public static MPPColor SStyleButton4 { get { return FromArgb(255, 137, 159, 196); } }
        public static MPPColor SStyleButton5 { get { return FromArgb(255, 165, 165, 165); } }
        public static MPPColor SStyleButton6 { get { return FromArgb(255, 127, 171, 202); } }
        public static MPPColor SStyleButton7 { get { return FromArgb(255, 140, 205, 220); } }
        public static MPPColor SStyleButton8 { get { return FromArgb(255, 127, 161, 210); } }
        public static MPPColor SStyleButton9 { get { return FromArgb(255, 127, 159, 199); } }
        public static MPPColor SStyleButton10 { get { return FromArgb(255, 127, 158, 212); } }
        public static MPPColor SStyleButton11 { get { return FromArgb(255, 231, 178, 127); } }
        public static MPPColor SStyleButton12 { get { return FromArgb(255, 127, 171, 190); } }
    }
}
