// Part of the Project Server stand-in: how plan (MSPDI) values become server columns and properties.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ProjectServerStandIn
{
    /// <summary>
    /// One column: "NAME=Element:kind", where Element may start with "Baseline." (baseline 0). Kinds:
    /// s text, i int, b bool, d date, dur duration in tenths of a minute, t10 a value already in tenths of a minute,
    /// w work in thousandths of a minute, c cost (MSPDI keeps cents), n number, pct fraction as percent, span TimeSpan,
    /// t10span tenths of a minute as a TimeSpan, peakh a fraction as that many hundred hours (CSOM's PeakWork, read as percent).
    /// </summary>
    internal sealed class Field
    {
        public string Name;
        public string Source;
        public string Kind;

        public static List<Field> Parse(string spec)
        {
            List<Field> fields = new List<Field>();
            foreach (string part in spec.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                int colon = part.LastIndexOf(':');
                fields.Add(new Field { Name = part.Substring(0, eq), Source = part.Substring(eq + 1, colon - eq - 1), Kind = part.Substring(colon + 1) });
            }
            return fields;
        }

        /// <summary>The typed value, or null when the plan has none and the kind has no zero value (dates, texts).</summary>
        public object Value(Item item)
        {
            string source = Source;
            if (source.StartsWith("Baseline."))
            {
                item = item.Baseline(0);
                source = source.Substring(9);
            }
            switch (Kind)
            {
                case "s": return item.Has(source) ? item.Text(source) : null;
                case "i": return item.Int(source);
                case "b": return item.Bool(source);
                case "d": return item.Has(source) ? (object)item.Date(source) : null;
                case "dur": return (int)Math.Round(item.Span(source).TotalMinutes * 10);
                case "t10": return item.Int(source);
                case "w": return Math.Round(item.Span(source).TotalMinutes * 1000);
                case "c": return item.Number(source) / 100.0;
                case "n": return item.Number(source);
                case "pct": return item.Number(source) * 100.0;
                case "span": return item.Span(source);
                case "t10span": return TimeSpan.FromMinutes(item.Int(source) / 10.0);
                case "peakh": return TimeSpan.FromHours(item.Number(source) * 100.0);
            }
            throw new InvalidOperationException("Unknown field kind " + Kind);
        }

        public static string Format(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is bool) return (bool)value ? "true" : "false";
            if (value is double) return ((double)value).ToString("0.###############", CultureInfo.InvariantCulture);
            if (value is TimeSpan) return System.Xml.XmlConvert.ToString((TimeSpan)value);
            if (value is Guid) return ((Guid)value).ToString("D");
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
