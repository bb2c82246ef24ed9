using System.Collections;
using System.Collections.Generic;

namespace ValdeTra.Support.Collections
{
    /// <summary>
    /// Untyped list of the project model (tasks, resources, styles ...). It is
    /// System.Collections.ArrayList that also enumerates as IEnumerable&lt;object&gt;, so LINQ
    /// works on it directly.
    /// </summary>
    public class ArrayList : System.Collections.ArrayList, IEnumerable<object>
    {
        public ArrayList()
        {
        }

        public ArrayList(int capacity) : base(capacity)
        {
        }

        public ArrayList(IEnumerable items)
        {
            foreach (object item in items)
                Add(item);
        }

        /// <summary>
        /// A shallow copy that is again a ValdeTra ArrayList.
        /// </summary>
        public override object Clone()
        {
            return new ArrayList(this);
        }

        /// <summary>
        /// The model's code casts this enumerator to IEnumerator&lt;object&gt;.
        /// </summary>
        public new IEnumerator<object> GetEnumerator()
        {
            var e = base.GetEnumerator();
            while (e.MoveNext())
                yield return e.Current;
        }

        IEnumerator<object> IEnumerable<object>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>A copy as a list of objects.</summary>
        public static explicit operator List<object>(ArrayList list)
        {
            return new List<object>(list);
        }
    }
}
