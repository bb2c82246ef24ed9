namespace ValdeTra.support
{
    /// <summary>
    /// Filling grid cells with the values of the selected source cells.
    /// </summary>
    public class Fill
    {
        /// <summary>The direction the values are copied in.</summary>
        public enum FillType
        {
            Down,
            Up
        }
    }
}
