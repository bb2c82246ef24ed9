using System;
using System.Globalization;
using ValdeTra.Mpp;

namespace ValdeTra.support.Validators
{
    /// <summary>
    /// Reads a percent complete such as "50" or "50%": a number from 0 to 100.
    /// </summary>
    public class CompleteValidator
    {
        private readonly Lang m_lang;

        public CompleteValidator(Lang lang)
        {
            m_lang = lang;
        }

        /// <summary>
        /// The number as text, or "" when nothing was typed. Throws FormatException, with a
        /// message in the user's language, for anything else that is not 0 to 100.
        /// </summary>
        public string GetValidatedUserInput(string userInput)
        {
            string text = (userInput ?? "").Trim();
            if (text.EndsWith("%"))
                text = text.Substring(0, text.Length - 1).TrimEnd();
            if (text.Length == 0)
                return "";
            float value;
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                && !float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                || value < 0 || value > 100)
                throw new FormatException(m_lang != null ? m_lang.ValueForKey("kWorkingTimes_InvalidValue") : "kWorkingTimes_InvalidValue");
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
