#pragma warning disable
namespace Velvario.MPPPCL.Support.Collections
{
    public class ArrayList : System.Collections.Generic.List<object> {
        public void Sort(System.Collections.IComparer comparer) { }
        public void AddRange(System.Collections.ICollection c) { }
        public object Clone() { throw null; }
        public ArrayList() { }
        public ArrayList(int p0) { }
    }
    public class Hashtable : System.Collections.Hashtable {
        public Hashtable() { }
    }
    public class SortedList : System.Collections.SortedList {
        public SortedList() { }
        public SortedList(object p0) { }
    }
}
namespace Velvario.MPPPCL.util
{
    public class StringBuilder2 {
        public static global::Velvario.MPPPCL.util.StringBuilder2 operator +(global::Velvario.MPPPCL.util.StringBuilder2 a, string b) { throw null; }
        public static explicit operator string(global::Velvario.MPPPCL.util.StringBuilder2 a) { throw null; }
        public StringBuilder2() { }
        public StringBuilder2(string p0) { }
    }
}
