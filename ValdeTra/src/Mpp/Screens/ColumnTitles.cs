using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The titles of the task and resource fields in the file's language, by field id. A task
    /// field's key in the language file is "kTaskFieldColumn_" and the field's name (as "Name",
    /// "PercentComplete"); a field the language does not name is titled by its name in words.
    /// </summary>
    public class ColumnTitles
    {
        public const int FieldCount = 65536;

        /// <summary>Language keys of the task fields by id; null where there is no field.</summary>
        public static readonly string[] TASK_COLUMNS_KEYS = new string[FieldCount];
        public static readonly string[] RESOURCE_COLUMNS_KEYS = new string[FieldCount];
        static readonly string[] TaskNames = new string[FieldCount];
        static readonly string[] ResourceNames = new string[FieldCount];

        public readonly List<string> TASK_COLUMNS = new List<string>(new string[FieldCount]);
        public readonly List<string> RESOURCE_COLUMNS = new List<string>(new string[FieldCount]);

        static ColumnTitles()
        {
            foreach (FieldInfo field in typeof(FieldConstants).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (!field.IsLiteral || field.FieldType != typeof(int))
                    continue;
                int id = (int)field.GetValue(null);
                if (id < 0 || id >= FieldCount)
                    continue;
                if (field.Name.StartsWith("TASK_", StringComparison.Ordinal) && TASK_COLUMNS_KEYS[id] == null)
                {
                    TaskNames[id] = Words(field.Name.Substring(5));
                    TASK_COLUMNS_KEYS[id] = "kTaskFieldColumn_" + TaskNames[id].Replace(" ", "");
                }
                else if (field.Name.StartsWith("RESOURCE_", StringComparison.Ordinal) && RESOURCE_COLUMNS_KEYS[id] == null)
                {
                    ResourceNames[id] = Words(field.Name.Substring(9));
                    RESOURCE_COLUMNS_KEYS[id] = "kResourceFieldColumn_" + ResourceNames[id].Replace(" ", "");
                }
            }
        }

        /// <summary>"PERCENT_COMPLETE" gives "Percent Complete".</summary>
        static string Words(string name)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string part in name.Split('_'))
            {
                if (part.Length == 0)
                    continue;
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(part[0]).Append(part.Substring(1).ToLowerInvariant());
            }
            return sb.ToString();
        }

        public ColumnTitles(Lang lang)
        {
            for (int i = 0; i < FieldCount; i++)
            {
                if (TASK_COLUMNS_KEYS[i] != null)
                    TASK_COLUMNS[i] = Title(lang, TASK_COLUMNS_KEYS[i], TaskNames[i]);
                if (RESOURCE_COLUMNS_KEYS[i] != null)
                    RESOURCE_COLUMNS[i] = Title(lang, RESOURCE_COLUMNS_KEYS[i], ResourceNames[i]);
            }
        }

        static string Title(Lang lang, string key, string name)
        {
            if (lang == null)
                return name;
            string text = lang.ValueForKey(key);
            return text == key ? name : text;
        }
    }

    public partial class MPPFile
    {
        ColumnTitles m_ColumnTitles;

        /// <summary>The field titles in the file's language.</summary>
        public ColumnTitles Column_Titles
        {
            get { return m_ColumnTitles ?? (m_ColumnTitles = new ColumnTitles(Lang)); }
        }
    }
}
