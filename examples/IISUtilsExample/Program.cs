using System;
using System.Collections;
using ViewerCentral;

// Lists the IIS sites, asks one site's id, pool and platform, and installs an ISAPI filter on it,
// as an installer does. Without an IIS metabase every call answers its fallback.
class Program
{
  static void Main()
  {
    var iis = new IISUtils();
    Console.WriteLine("GetStringSites: \"" + iis.GetStringSites() + "\"");
    SortedList sites = iis.GetSortedListSites();
    Console.WriteLine("GetSortedListSites: " + sites.Count + " site(s)");
    foreach (DictionaryEntry s in sites)
      Console.WriteLine("  " + s.Key + " = " + s.Value);

    string id = iis.GetSiteID("Default Web Site");
    Console.WriteLine("GetSiteID(\"Default Web Site\"): " + id);
    Console.WriteLine("GetSitePoolID(" + id + "): " + iis.GetSitePoolID(id));
    Console.WriteLine("GetSitePlatform(" + id + "): " + iis.GetSitePlatform(id) + " (True: the pool runs 32-bit)");

    iis.InstallFilterByName("Default Web Site", "ExampleFilter", "Example ISAPI filter", @"C:\inetpub\ExampleFilter.dll", true);
    Console.WriteLine("InstallFilterByName(\"Default Web Site\", \"ExampleFilter\", ...): returned");
  }
}
