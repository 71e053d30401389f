// Part of the stand-in for the maker's library (Velvario.MPPPCL): its collection and string builder classes.
using System.Collections;
using System.Collections.Generic;

namespace Velvario.MPPPCL.Support.Collections
{
    /// <summary>A list of objects (List&lt;object&gt;, as TViews.9 casts it) with the non-generic Sort, AddRange and Clone.</summary>
    [System.Serializable] // MSPCentralProjects keeps one in its view state
    public class ArrayList : List<object>
    {
        public ArrayList()
        {
        }

        public ArrayList(int capacity)
            : base(capacity)
        {
        }

        public void Sort(IComparer comparer)
        {
            Sort(new ComparerAdapter(comparer));
        }

        public void AddRange(ICollection c)
        {
            foreach (object item in c)
            {
                Add(item);
            }
        }

        /// <summary>A shallow copy.</summary>
        public object Clone()
        {
            ArrayList copy = new ArrayList(Count);
            copy.AddRange((IEnumerable<object>)this);
            return copy;
        }

        sealed class ComparerAdapter : IComparer<object>
        {
            readonly IComparer comparer;

            internal ComparerAdapter(IComparer comparer)
            {
                this.comparer = comparer ?? Comparer.Default;
            }

            public int Compare(object x, object y)
            {
                return comparer.Compare(x, y);
            }
        }
    }

    /// <summary>A key/value table; foreach gives DictionaryEntry items.</summary>
    public class Hashtable : System.Collections.Hashtable
    {
        public Hashtable()
        {
        }
    }

    /// <summary>A list of key/value pairs sorted by key; foreach gives KeyValuePair&lt;object, object&gt; items.</summary>
    public class SortedList : System.Collections.SortedList
    {
        public SortedList()
        {
        }

        public SortedList(IComparer comparer)
            : base(comparer)
        {
        }

        /// <summary>The pairs in key order, as KeyValuePair&lt;object, object&gt; (the callers' foreach type).</summary>
        public new IEnumerator<KeyValuePair<object, object>> GetEnumerator()
        {
            IDictionaryEnumerator e = base.GetEnumerator();
            while (e.MoveNext())
            {
                yield return new KeyValuePair<object, object>(e.Key, e.Value);
            }
        }
    }
}

namespace Velvario.MPPPCL.util
{
    /// <summary>A growing string: "sb += text" appends, "(string)sb" gives the text.</summary>
    public class StringBuilder2
    {
        readonly System.Text.StringBuilder text;

        public StringBuilder2()
        {
            text = new System.Text.StringBuilder();
        }

        public StringBuilder2(string value)
        {
            text = new System.Text.StringBuilder(value);
        }

        public static StringBuilder2 operator +(StringBuilder2 a, string b)
        {
            StringBuilder2 sb = a ?? new StringBuilder2();
            sb.text.Append(b);
            return sb;
        }

        public static explicit operator string(StringBuilder2 a)
        {
            return a == null ? null : a.text.ToString();
        }

        public override string ToString()
        {
            return text.ToString();
        }
    }
}
