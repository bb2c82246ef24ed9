using System.Collections.Generic;

namespace ValdeTra.Support.Collections
{
    /// <summary>
    /// Object-keyed table that enumerates as KeyValuePair&lt;object, object&gt;. Like
    /// System.Collections.Hashtable, reading a missing key gives null and setting a key adds or
    /// replaces it.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return key != null && TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public bool Contains(object key)
        {
            return key != null && ContainsKey(key);
        }
    }
}
