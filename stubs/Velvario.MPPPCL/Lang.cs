// Part of the stand-in for the maker's library (Velvario.MPPPCL): the language file reader.
using System.Globalization;
using System.IO;
using System.Text;

namespace Velvario.MPPPCL.Mpp
{
    /// <summary>
    /// One language: the texts of a language file (Languages\*.lang), looked up by key.
    /// The file is UTF-8 text, one "key=value" a line; lines that are empty or start with '#'
    /// are skipped. The key is trimmed; the value is everything after the first '=' as it
    /// stands (trailing spaces are kept, no escapes). The header keys Language, ShortLanguage
    /// and Culture name the language.
    /// </summary>
    public class Lang
    {
        public Lang()
        {
            HPVDictionary = new global::Velvario.MPPPCL.Support.Collections.SortedList();
            Language = string.Empty;
            ShortLanguage = string.Empty;
            ApplicationCulture = CultureInfo.InvariantCulture;
            CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>The culture named by the file's Culture key (e.g. en-US).</summary>
        public CultureInfo ApplicationCulture { get; set; }

        /// <summary>The culture dates are shown in; set by the site (starts as ApplicationCulture).</summary>
        public CultureInfo CurrentCulture { get; set; }

        /// <summary>Every key of the file with its value (string to string).</summary>
        public global::Velvario.MPPPCL.Support.Collections.SortedList HPVDictionary { get; set; }

        /// <summary>Display name of the language (header key Language, e.g. English).</summary>
        public string Language { get; set; }

        /// <summary>Short code of the language (header key ShortLanguage, e.g. ENG).</summary>
        public string ShortLanguage { get; set; }

        /// <summary>Reads a language file, replacing what was loaded before, and closes the stream.</summary>
        public void LoadLangFile(Stream stream)
        {
            var texts = new global::Velvario.MPPPCL.Support.Collections.SortedList();
            using (var reader = new StreamReader(stream, Encoding.UTF8, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string trimmed = line.TrimStart();
                    if (trimmed.Length == 0 || trimmed[0] == '#')
                    {
                        continue;
                    }
                    int equals = line.IndexOf('=');
                    if (equals <= 0)
                    {
                        continue;
                    }
                    string key = line.Substring(0, equals).Trim();
                    if (key.Length == 0)
                    {
                        continue;
                    }
                    texts[key] = line.Substring(equals + 1);
                }
            }

            HPVDictionary = texts;
            Language = Header(texts, "Language");
            ShortLanguage = Header(texts, "ShortLanguage");
            ApplicationCulture = CultureFor(Header(texts, "Culture"));
            CurrentCulture = ApplicationCulture;
        }

        /// <summary>The text for a key; a key the file does not have gives the key itself.</summary>
        public string ValueForKey(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }
            object value = HPVDictionary[key];
            return value == null ? key : (string)value;
        }

        /// <summary>The text for a key, escaped to go inside a JavaScript string literal.</summary>
        public string ValueForKeyJS(string key)
        {
            string text = ValueForKey(key);
            var sb = new StringBuilder(text.Length + 8);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        static string Header(global::Velvario.MPPPCL.Support.Collections.SortedList texts, string key)
        {
            object value = texts[key];
            return value == null ? string.Empty : ((string)value).Trim();
        }

        static CultureInfo CultureFor(string name)
        {
            if (name.Length == 0)
            {
                return CultureInfo.InvariantCulture;
            }
            try
            {
                return CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
