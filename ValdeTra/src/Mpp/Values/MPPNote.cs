/*
 * Keeps a note in two forms at once. The constructor looks at how the text starts to decide
 * whether it was given RTF or plain text, stores that form as given, and derives the other one:
 * ToPlainText for RTF input, or an inline escaper for plain input. Both properties are set only
 * there, so a note does not change after construction. For example, "a\nb" becomes "{\rtf1\ansi
 * a\par b}", and ToPlainText reads that back as "a\nb".
 */
using System.Text;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// Notes of a task or resource, kept both as RTF (as Microsoft Project stores them) and as
    /// plain text. Given RTF it takes the text out of it; given plain text it wraps it in RTF.
    /// </summary>
    public class MPPNote
    {
        public string RTFText { get; private set; }
        public string PlainText { get; private set; }

        public MPPNote(string _text)
        {
            // A null note counts as empty plain text, which wraps to "{\rtf1\ansi }".
            _text = _text ?? "";
            // Whitespace may come before the RTF header; any other text is treated as plain, even
            // if it holds RTF control words.
            if (_text.TrimStart().StartsWith("{\\rtf"))
            {
                RTFText = _text;
                PlainText = ToPlainText(_text);
            }
            else
            {
                PlainText = _text;
                var rtf = new StringBuilder("{\\rtf1\\ansi ");
                // CRLF is folded first so each line break gives exactly one \par; a lone '\r' is
                // copied as it is.
                foreach (char c in _text.Replace("\r\n", "\n"))
                {
                    if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                    else if (c == '\n') rtf.Append("\\par ");
                    else if (c > 127) rtf.Append("\\u").Append((int)(short)c).Append('?');
                    else rtf.Append(c);
                }
                RTFText = rtf.Append('}').ToString();
            }
        }

        /// <summary>
        /// The text of an RTF document: groups of fonts, colours, styles and pictures are skipped,
        /// \par and \line become new lines, \tab a tab, and \'hh and \uN characters are decoded.
        /// </summary>
        internal static string ToPlainText(string rtf)
        {
            var text = new StringBuilder();
            // Each '{' saves the current skip state and each '}' restores it, so skipping started
            // by a destination word ends with its group.
            var skipDepth = new System.Collections.Generic.Stack<bool>();
            bool skip = false;
            int i = 0;
            while (i < rtf.Length)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    skipDepth.Push(skip);
                    i++;
                    // A group that opens with \* is an ignorable destination and is skipped whole.
                    if (i + 1 < rtf.Length && rtf[i] == '\\' && rtf[i + 1] == '*') skip = true;
                }
                else if (c == '}')
                {
                    // An unmatched '}' clears the skip state rather than failing.
                    skip = skipDepth.Count > 0 && skipDepth.Pop();
                    i++;
                }
                else if (c == '\\' && i + 1 < rtf.Length)
                {
                    char n = rtf[i + 1];
                    if (n == '\\' || n == '{' || n == '}')
                    {
                        if (!skip) text.Append(n);
                        i += 2;
                    }
                    else if (n == '\'' && i + 3 < rtf.Length)
                    {
                        // The two hex digits of \'hh are taken directly as the character code,
                        // with no code page.
                        if (!skip) text.Append((char)System.Convert.ToInt32(rtf.Substring(i + 2, 2), 16));
                        i += 4;
                    }
                    else
                    {
                        int start = ++i;
                        while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                        string word = rtf.Substring(start, i - start);
                        int numStart = i;
                        if (i < rtf.Length && rtf[i] == '-') i++;
                        while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                        string number = rtf.Substring(numStart, i - numStart);
                        // One space after a control word is its delimiter, not text.
                        if (i < rtf.Length && rtf[i] == ' ') i++;
                        switch (word)
                        {
                            case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict": case "header": case "footer":
                                skip = true;
                                break;
                            case "par": case "line":
                                if (!skip) text.Append('\n');
                                break;
                            case "tab":
                                if (!skip) text.Append('\t');
                                break;
                            case "u":
                                if (!skip && number.Length > 0) text.Append((char)(short)int.Parse(number));
                                if (i < rtf.Length && rtf[i] == '?') i++;
                                break;
                        }
                    }
                }
                else
                {
                    // Raw line breaks in RTF source are not text; only \par and \line produce new
                    // lines.
                    if (!skip && c != '\r' && c != '\n') text.Append(c);
                    i++;
                }
            }
            // Trailing new lines, such as the one from a final \par, are trimmed.
            return text.ToString().TrimEnd('\n');
        }
    }
}
