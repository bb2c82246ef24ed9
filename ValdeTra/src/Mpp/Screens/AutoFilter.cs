using System.Collections.Generic;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// What an auto filter list entry stands for besides a plain value.
    /// </summary>
    public static class AutoFilterListItemGenericTag
    {
        public enum GenericInformationTypes
        {
            NotSet,
            All,
            Blanks,
            NonBlanks
        }
    }

    /// <summary>
    /// The auto filter of one column: the values of its field that are shown (all when none are
    /// chosen).
    /// </summary>
    public class ColumnAutoFilter
    {
        readonly MPPFile m_File;
        public AutoFilterListItemGenericTag.GenericInformationTypes Generic;
        public int Field;
        public ClassType ItemsType;
        public ScreenTypes ScreenType;
        /// <summary>The field texts shown; empty shows every item.</summary>
        public HashSet<string> Values = new HashSet<string>();

        public ColumnAutoFilter(MPPFile file, AutoFilterListItemGenericTag.GenericInformationTypes generic, int field, ClassType itemsType, ScreenTypes screenType)
        {
            m_File = file;
            Generic = generic;
            Field = field;
            ItemsType = itemsType;
            ScreenType = screenType;
        }

        public bool Active
        {
            get { return Values.Count > 0 || Generic == AutoFilterListItemGenericTag.GenericInformationTypes.Blanks || Generic == AutoFilterListItemGenericTag.GenericInformationTypes.NonBlanks; }
        }

        public bool Passes(object item)
        {
            string text;
            if (item is Task && ItemsType == ClassType.Task)
                text = ((Task)item).GetTaskFieldText(Field, 0, m_File.Lang);
            else if (item is Resource && ItemsType == ClassType.Resource)
                text = ((Resource)item).GetResourceFieldText(Field, 0, m_File.Lang);
            else
                return true;
            switch (Generic)
            {
                case AutoFilterListItemGenericTag.GenericInformationTypes.Blanks:
                    return text.Length == 0;
                case AutoFilterListItemGenericTag.GenericInformationTypes.NonBlanks:
                    return text.Length > 0;
                default:
                    return Values.Count == 0 || Values.Contains(text);
            }
        }
    }

    /// <summary>
    /// A view's auto filter: the column filters by field; an item is shown when it passes all.
    /// </summary>
    public class AutoFilter
    {
        readonly Dictionary<int, ColumnAutoFilter> m_Columns = new Dictionary<int, ColumnAutoFilter>();

        public void AddColumn(int field, ColumnAutoFilter filter)
        {
            m_Columns[field] = filter;
        }

        public bool Active
        {
            get
            {
                foreach (ColumnAutoFilter filter in m_Columns.Values)
                    if (filter.Active)
                        return true;
                return false;
            }
        }

        public bool Passes(object item)
        {
            foreach (ColumnAutoFilter filter in m_Columns.Values)
                if (!filter.Passes(item))
                    return false;
            return true;
        }
    }
}
