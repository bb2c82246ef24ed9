namespace ValdeTra.Mpp
{
    /// <summary>
    /// ARGB colour of the project model (bar, text and cell colours).
    /// </summary>
    public struct MPPColor
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public static MPPColor FromArgb(int a, int r, int g, int b)
        {
            return new MPPColor { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b };
        }

        /// <summary>From a packed 0xAARRGGBB value.</summary>
        public static MPPColor FromArgb(int argb)
        {
            return FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
        }

        public static MPPColor Black { get { return FromArgb(255, 0, 0, 0); } }
    }
}
