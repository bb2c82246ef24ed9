namespace ValdeTra.Support.Collections
{
    /// <summary>
    /// An object that can make a copy of itself.
    /// </summary>
    public interface ICloneable
    {
        object Clone();
    }
}
