#pragma warning disable
namespace Velvario.MPPPCL.Mpp
{
    public class Lang {
        public Lang() { }
        public System.Globalization.CultureInfo ApplicationCulture { get; set; }
        public System.Globalization.CultureInfo CurrentCulture { get; set; }
        public global::Velvario.MPPPCL.Support.Collections.SortedList HPVDictionary { get; set; }
        public string Language { get; set; }
        public void LoadLangFile(System.IO.Stream p0) { }
        public string ShortLanguage { get; set; }
        public string ValueForKey(string p0) { throw null; }
        public string ValueForKeyJS(string p0) { throw null; }
    }
}
