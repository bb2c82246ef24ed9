using System;
using System.Collections.Generic;
using System.Text;

namespace ValdeTra.Mpp
{
    public partial class MPPFile
    {
        /// <summary>
        /// The plain text of an RTF document (as GetNotesRTF makes): paragraphs become line
        /// breaks, escaped characters are read, font and colour tables and other hidden groups
        /// are left out. Text that is not RTF is returned as it is.
        /// </summary>
        public static string RtfToText(string rtf)
        {
            // A null input becomes "", and any other text not starting with {\rtf is returned
            // unchanged.
            if (rtf == null || !rtf.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal))
                return rtf ?? "";
            var text = new StringBuilder();
            var skip = new Stack<bool>();
            bool skipping = false;
            int i = 0;
            while (i < rtf.Length)
            {
                char c = rtf[i];
                // Saves the outer group's hidden state so the matching closing brace can restore
                // it.
                if (c == '{') { skip.Push(skipping); i++; continue; }
                // An unmatched closing brace finds an empty stack and ends hiding.
                if (c == '}') { skipping = skip.Count > 0 && skip.Pop(); i++; continue; }
                if (c == '\\' && i + 1 < rtf.Length)
                {
                    char n = rtf[i + 1];
                    if (n == '\\' || n == '{' || n == '}') { if (!skipping) text.Append(n); i += 2; continue; }
                    // \* marks an ignorable group, which stays hidden until its closing brace.
                    if (n == '*') { skipping = true; i += 2; continue; }
                    if (n == '\'' && i + 3 < rtf.Length)
                    {
                        if (!skipping) text.Append((char)Convert.ToInt32(rtf.Substring(i + 2, 2), 16));
                        i += 4;
                        continue;
                    }
                    int start = ++i;
                    while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                    string word = rtf.Substring(start, i - start);
                    int numStart = i;
                    if (i < rtf.Length && rtf[i] == '-') i++;
                    while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                    string number = rtf.Substring(numStart, i - numStart);
                    // A single space after a control word only ends the word and is not text.
                    if (i < rtf.Length && rtf[i] == ' ') i++;
                    switch (word)
                    {
                        case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict":
                            skipping = true;
                            break;
                        case "par": case "line":
                            if (!skipping) text.Append('\n');
                            break;
                        case "tab":
                            if (!skipping) text.Append('\t');
                            break;
                        case "u":
                            if (!skipping) text.Append((char)(short)int.Parse(number));
                            if (i < rtf.Length && rtf[i] == '?') i++;
                            break;
                    }
                    continue;
                }
                // Raw line breaks in the RTF source are not text; only \par and \line produce
                // breaks.
                if (c != '\r' && c != '\n' && !skipping) text.Append(c);
                i++;
            }
            return text.ToString().TrimEnd('\n');
        }

        /// <summary>
        /// Plain text as the RTF that notes are kept in: one paragraph per line, with RTF's
        /// special characters escaped and other non-ASCII characters as \u escapes.
        /// </summary>
        public string GetNotesRTF(string text)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
            // CRLF is first reduced to LF, so each line break becomes exactly one \par.
            foreach (var c in (text ?? "").Replace("\r\n", "\n"))
            {
                if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                else if (c == '\n') rtf.Append(@"\par ");
                else if (c > 127) rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else rtf.Append(c);
            }
            return rtf.Append('}').ToString();
        }
    }
}
