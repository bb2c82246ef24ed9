/*
 * Holds a Yes/No value built either from a bool or from text; the text constructor reports
 * unreadable input through the inherited correct flag. It prints "Yes" or "No" and converts
 * implicitly to bool.
 */
using System;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A Yes/No field (milestone, summary, flags ...).
    /// </summary>
    public class MPPBool : MPPField
    {
        private bool m_bool;
        private MPPFile m_file;

        public MPPBool(MPPFile _file, bool _bool)
        {
            m_file = _file;
            m_bool = _bool;
        }

        /// <summary>
        /// Reads "True"/"False", "Yes"/"No" or "1"/"0" in any case; other text gives No with
        /// correct false.
        /// </summary>
        public MPPBool(MPPFile _file, string _bool)
        {
            m_file = _file;
            string text = (_bool ?? "").Trim();
            // TryParse accepts "true"/"false" in any case and sets m_bool to false when it fails,
            // so the branches below only need to set true or mark the text incorrect. For example,
            // "YES" fails here and then matches "yes".
            if (bool.TryParse(text, out m_bool))
                return;
            if (text.Equals("yes", StringComparison.OrdinalIgnoreCase) || text == "1")
                m_bool = true;
            else if (!text.Equals("no", StringComparison.OrdinalIgnoreCase) && text != "0")
                correct = false;
        }

        public bool Bool
        {
            get { return m_bool; }
            set { m_bool = value; }
        }

        public bool GetValueOrDefault()
        {
            return m_bool;
        }

        public static implicit operator bool(MPPBool b)
        {
            // A null field converts to false instead of throwing.
            return b != null && b.m_bool;
        }

        public override string ToString()
        {
            return m_bool ? "Yes" : "No";
        }
    }
}
