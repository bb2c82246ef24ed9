using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The table of user-interface texts of one language, read from a language file:
    /// <code>
    /// &lt;Root&gt;
    ///   &lt;Info&gt;&lt;LangName&gt;English&lt;/LangName&gt;&lt;SLangName&gt;En&lt;/SLangName&gt;&lt;CultureName&gt;en-US&lt;/CultureName&gt;&lt;/Info&gt;
    ///   &lt;Keys&gt;&lt;Key Name="kView_Gantt_Chart"&gt;Gantt Chart&lt;/Key&gt; ...&lt;/Keys&gt;
    /// &lt;/Root&gt;
    /// </code>
    /// </summary>
    /// <summary>
    /// The key-to-text table of a language. A key the language does not have reads as itself.
    /// </summary>
    public class BaseVelvarioEnumTranslator : ValdeTra.Support.Collections.SortedList<object, object>
    {
        public override object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : key; }
            set { base[key] = value; }
        }
    }

    public class Lang
    {
        /// <summary>The language files that ship with the program.</summary>
        private static readonly string[] LanguageFiles =
        {
            "English", "French", "German", "Italian", "Japanese", "Spanish",
            "Romanian", "Russian", "Chinese", "Czech", "Dutch", "Swedish"
        };

        /// <summary>Each language file's display name (its LangName), by file name.</summary>
        internal static readonly Dictionary<string, string> DisplayNames = new Dictionary<string, string>();

        /// <summary>Key to text.</summary>
        public BaseVelvarioEnumTranslator HPVDictionary { get; } = new BaseVelvarioEnumTranslator();

        /// <summary>The language's name, as "English".</summary>
        public string Language { get; private set; } = "";

        /// <summary>The language's short name, as "En".</summary>
        public string ShortLanguage { get; private set; } = "";

        /// <summary>
        /// Reads a language file; its keys are added to (or replace those of) the table.
        /// </summary>
        public void LoadLangFile(Stream stream)
        {
            var doc = new XmlDocument();
            doc.Load(stream);
            Language = doc.SelectSingleNode("/Root/Info/LangName")?.InnerText ?? "";
            ShortLanguage = doc.SelectSingleNode("/Root/Info/SLangName")?.InnerText ?? "";
            foreach (XmlElement key in doc.SelectNodes("/Root/Keys/Key"))
                HPVDictionary[key.GetAttribute("Name")] = key.InnerText;
        }

        /// <summary>
        /// The text of a key; the key itself when the language has no such key.
        /// </summary>
        public string ValueForKey(string key)
        {
            object value;
            return HPVDictionary.TryGetValue(key, out value) ? value.ToString() : key;
        }

        /// <summary>
        /// As ValueForKey, with the "\n" written in the text turned into line breaks.
        /// </summary>
        public string ValueForKeyNewLine(string key)
        {
            return ValueForKey(key).Replace("\\n", Environment.NewLine);
        }

        /// <summary>
        /// Reads the display name of every shipped language file, opened through open with the
        /// path pathFormat gives for the file name. Files that cannot be opened or read are left
        /// out.
        /// </summary>
        public static void PrefetchDisplayNames(string pathFormat, Func<string, Stream> open)
        {
            foreach (string file in LanguageFiles)
            {
                try
                {
                    using (Stream stream = open(string.Format(pathFormat, file)))
                    {
                        var doc = new XmlDocument();
                        doc.Load(stream);
                        lock (DisplayNames)
                            DisplayNames[file] = doc.SelectSingleNode("/Root/Info/LangName")?.InnerText ?? file;
                    }
                }
                catch (Exception e) when (e is IOException || e is XmlException)
                {
                }
            }
        }
    }
}
