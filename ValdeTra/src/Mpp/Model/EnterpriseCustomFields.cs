using System.Collections.Generic;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// The enterprise custom fields of a project: the field definitions by field id, and the
    /// values, each for one task or resource unique ID.
    /// </summary>
    public class EnterpriseCustomFields
    {
        public class ValueItem
        {
            public int uid;
            public int fieldid;
            public object value;
        }

        public Dictionary<int, CustomField> Task_Fields = new Dictionary<int, CustomField>();
        public Dictionary<int, CustomField> Resource_Fields = new Dictionary<int, CustomField>();
        public List<ValueItem> Task_Values = new List<ValueItem>();
        public List<ValueItem> Resource_Values = new List<ValueItem>();
    }
}
