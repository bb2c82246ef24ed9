using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A failure to read, write or change a project file. The message is a language key
    /// (for example "kException_SAVE_OPEN") that the app translates.
    /// </summary>
    public class MPXException : Exception
    {
        public MPXException(string message) : base(message)
        {
        }

        public MPXException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
