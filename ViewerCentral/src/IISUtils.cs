using System;
using System.Collections;
using System.DirectoryServices;
using System.Runtime.InteropServices;


namespace ViewerCentral
{
  // You can use this attribute to specify a GUID value for the interface.
  [GuidAttribute("B464E841-D49A-4f5b-8701-0C40544CF110")]
  public interface I_IISUtils
  {

    string GetStringSites();
    SortedList GetSortedListSites();
    string GetSiteID(object _Site);
    string GetSitePlatform(object _Site);
    void InstallFilterByName(object _Site, object _FilterName,
      object _FilterDesc, object _FilterPath, object _Install);
  }

  // You can use this attribute to specify a GUID value for the class. 
  [GuidAttribute("4E0697CB-209A-40c5-939D-709924CC9AFB")]

  // You can use this attribute to specify the type of class interface that 
  // COM will generate for the class in the Assembly.
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class IISUtils : I_IISUtils
  {

    /* IISUtils */
    public IISUtils()
    {
    }

    /* GetStringSites */
    public string GetStringSites()
    {
      string _Path = "IIS://LocalHost/W3SVC";
      System.Text.StringBuilder _SB = new System.Text.StringBuilder();
      string _SiteComment = "";
      System.DirectoryServices.DirectoryEntry _DE = null;
      try
      {
        _DE = new System.DirectoryServices.DirectoryEntry(_Path);
        // RefreshCache loads the node from the metabase; if the path cannot be bound it throws,
        // and the empty catch makes the method return "".
        _DE.RefreshCache();
        foreach (System.DirectoryServices.DirectoryEntry _Child in _DE.Children)
        {
          if (_Child.SchemaClassName == "IIsWebServer")
          {
            // Each site adds name, comma, comment, comma, e.g. "1,Default Web Site,2,Intranet,",
            // so the result ends with a comma, and a comma inside a comment shifts every later
            // pair.
            _SB.Append(_Child.Name);
            _SB.Append(",");
            // A site with no ServerComment gives a null Value, so ToString throws and the catch
            // ends the loop, keeping only the sites already appended.
            _SiteComment =
              _Child.Properties["ServerComment"].Value.ToString();
            _SB.Append(_SiteComment);
            _SB.Append(",");
          }
        }
      }
      catch
      {
      }
      finally
      {
        if (_DE != null)
        {
          _DE.Dispose();
          _DE = null;
        }
      }
      return _SB.ToString();
    }

    public SortedList GetSortedListSites()
    {
      string _Path = "IIS://LocalHost/W3SVC";
      SortedList _SL = new SortedList();
      string _SiteComment = "";
      System.DirectoryServices.DirectoryEntry _DE = null;
      try
      {
        _DE = new System.DirectoryServices.DirectoryEntry(_Path);
        _DE.RefreshCache();
        foreach (System.DirectoryServices.DirectoryEntry _Child in _DE.Children)
        {
          if (_Child.SchemaClassName == "IIsWebServer")
          {
            _SiteComment =
              _Child.Properties["ServerComment"].Value.ToString();
            // Keys are site names compared as strings, so "10" sorts before "2".
            _SL.Add(_Child.Name, _SiteComment);
          }//end if
        }
      }//end try
      catch
      {
      }
      finally
      {
        if (_DE != null)
        {
          _DE.Dispose();
          _DE = null;
        }
      }
      return _SL;
    }

    public string GetSiteID(object _Site)
    {
      string _Path = "";
      string _SiteComment = "";
      System.DirectoryServices.DirectoryEntry _DE = null;
      // "1" is returned when no ServerComment matches exactly (case-sensitive) or the lookup
      // fails, so an unknown name resolves to site 1. The first match wins.
      string _ReturnValue = "1";
      string _Site0 = _Site.ToString();
      _Path = "IIS://LocalHost/W3SVC";
      try
      {
        _DE = new System.DirectoryServices.DirectoryEntry(_Path);
        _DE.RefreshCache();
        foreach (System.DirectoryServices.DirectoryEntry _Child in _DE.Children)
        {
          if (_Child.SchemaClassName == "IIsWebServer")
          {
            _SiteComment =
              _Child.Properties["ServerComment"].Value.ToString();
            if (_SiteComment == _Site0)
            {
              _ReturnValue = _Child.Name;
              break;
            }
          }
        }
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (_DE != null)
        {
          _DE.Dispose();
          _DE = null;
        }
      }
      return _ReturnValue;
    }

    public void InstallFilterByName(object _Site, object _FilterName,
      object _FilterDesc, object _FilterPath, object _Install)
    {
      string _SiteComment = _Site.ToString();
      string _FilterName0 = _FilterName.ToString();
      string _FilterDesc0 = _FilterDesc.ToString();
      string _FilterPath0 = _FilterPath.ToString();
      bool _Install0 = Convert.ToBoolean(_Install);
      string _Path = "";
      string _FL = "";
      System.DirectoryServices.DirectoryEntry _DE = null;
      // An empty site name selects the W3SVC-level Filters node through ID "0". Any other name is
      // resolved by ServerComment and falls back to site "1" if it is not found.
      string _ID = (_SiteComment == "") ? "0" : GetSiteID(_Site);
      string _FTN = "IIsFilter";
      if (_ID == "0")
      {
        _Path = "IIS://LocalHost/W3SVC/Filters";
      }
      else
      {
        _Path = "IIS://LocalHost/W3SVC/" + _ID + "/Filters";
      }
      try
      {
        _DE = new System.DirectoryServices.DirectoryEntry(_Path);
        _DE.RefreshCache();
        /* Read _FL */
        // A site with no filters yet has no load order: it is taken as empty.
        _FL = Convert.ToString(_DE.Properties["FilterLoadOrder"].Value);
        /* Modify _FL in _FLs Scope */
        if (_Install0)
        {
          // The recursive call with 0 removes the name from the stored order and deletes any
          // existing filter node, so the Create below does not collide. The outer _FL was read
          // before that call, so the name may still be in it and is stripped here.
          if (_FL != "")
          {
            /* Install/Uninstall fake to force correct ordering sequence */
            InstallFilterByName(_Site, _FilterName, _FilterDesc, _FilterPath, 0);
            // IndexOf is a substring test, so "x" also matches "xy". This only decides whether
            // RemoveFilterName is called.
            if (_FL.IndexOf(_FilterName0) >= 0)
            {
              // Only entries equal to the name are removed, so no stray comma or space is
              // left, e.g. "a, x, b" minus "x" gives "a, b". Longer names are kept.
              _FL = RemoveFilterName(_FL, _FilterName0);
            }
            // Prepending makes the new filter load first: installing "x" into "a, b" gives "x, a,
            // b".
            _FL = _FilterName0 + ", " + _FL;
          }
          else
          {
            _FL = _FilterName0;
          }
        }
        else
        {
          // The name is dropped wherever it stands. If it was the only entry the order becomes "".
          _FL = RemoveFilterName(_FL, _FilterName0);
        }
        /* Write _FL */
        try
        {
          // The order is committed before the filter node is created or deleted. A failed commit
          // is ignored and the node step still runs.
          _DE.Properties["FilterLoadOrder"].Value = _FL;
          _DE.CommitChanges();
        }
        catch (System.Exception)
        {
        }
        /* Install/Uninstall */
        if (Convert.ToBoolean(_Install))
        {
          try
          {
            // Create adds an IIsFilter child named after the filter under the Filters node, then
            // FilterPath and FilterDescription are set and committed on that new node.
            System.DirectoryServices.DirectoryEntry _DEF =
              (System.DirectoryServices.DirectoryEntry)
                _DE.Invoke("Create", new object[] { _FTN, _FilterName0 });
            _DEF.Properties["FilterPath"].Value = _FilterPath0;
            _DEF.Properties["FilterDescription"].Value = _FilterDesc0;
            _DEF.CommitChanges();
          }
          catch (System.Exception)
          {
          }
        }
        else
        {

          // Delete throws when no such filter node exists; that is ignored, so uninstalling an
          // unknown name only rewrites the load order.
          try
          {
            /* note: item must exist in _FLs .. avoid exceptions only */
            _DE.Invoke("Delete", new object[] { _FTN, _FilterName0.ToString() });
          }
          catch (System.Exception)
          {
          }
        }
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (_DE != null)
        {
          _DE.Dispose();
          _DE = null;
        }
      }
    }

    /// <summary>
    /// Splits on commas, compares each trimmed entry to the name exactly and keeps entries
    /// untrimmed, so the original spacing survives the rejoin. The final Trim clears the leading
    /// space left when the first entry goes: "x, a" gives " a", which becomes "a". An empty list
    /// stays "".
    /// </summary>
    private static string RemoveFilterName(string _List, string _Name)
    {
      System.Collections.Generic.List<string> _Kept = new System.Collections.Generic.List<string>();
      foreach (string _Item in _List.Split(','))
      {
        if (_Item.Trim() != _Name)
        {
          _Kept.Add(_Item);
        }
      }
      return string.Join(",", _Kept.ToArray()).Trim();
    }

    /// <summary>
    /// Unlike GetSiteID, this matches the site's numeric name rather than its ServerComment and
    /// returns its AppPoolId. "DefaultAppPool" is returned when nothing matches or the read throws.
    /// </summary>
    public string GetSitePoolID(object _Site)
    {
      string _Path = "";
      System.DirectoryServices.DirectoryEntry _DE = null;
      string _ReturnValue = "DefaultAppPool";
      string _Site0 = _Site.ToString();
      _Path = "IIS://LocalHost/W3SVC";
      try
      {
        _DE = new System.DirectoryServices.DirectoryEntry(_Path);
        _DE.RefreshCache();
        foreach (System.DirectoryServices.DirectoryEntry _Child in _DE.Children)
        {
          if (_Child.SchemaClassName == "IIsWebServer" &&
            _Child.Name == _Site0)
          {
            _ReturnValue =
              _Child.Properties["AppPoolId"].Value.ToString();
            break;
          }
        }
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (_DE != null)
        {
          _DE.Dispose();
          _DE = null;
        }
      }
      return _ReturnValue;
    }

    public string GetSitePlatform(object _Site)
    {
      // On a 32-bit OS the answer is "True" at once, without reading IIS. Results are the strings
      // "True" and "False", not booleans.
      if (!System.Environment.Is64BitOperatingSystem)
      {
        return "True";
      }
      string _ReturnValue = "False";
      // GetSitePoolID matches by site name, so _Site must be the numeric ID here, not the
      // ServerComment.
      string _PoolID = GetSitePoolID(_Site);

      /* Bootstrap AppPool Platform */
      string _Path = "IIS://LocalHost/W3SVC";
      System.DirectoryServices.DirectoryEntry _DE = null;
      try
      {
        _DE = new System.DirectoryServices.DirectoryEntry(_Path);
        _DE.RefreshCache();
        foreach (System.DirectoryServices.DirectoryEntry _Child in _DE.Children)
        {
          // If no pool under IIsApplicationPools matches _PoolID, _DEP stays the parent node, so
          // the parent's Enable32BitAppOnWin64 value is read instead. Any value other than "true"
          // or "false" leaves _ReturnValue unchanged.
          if (_Child.SchemaClassName == "IIsApplicationPools")
          {
            /* Get Direct Root ApplicationPools */
            System.DirectoryServices.DirectoryEntry _DEP = _Child;
            /* Walk Second Level against the desired AppPool */
            foreach (System.DirectoryServices.DirectoryEntry _DEPC in
              _Child.Children)
            {
              if (_DEPC.Name == _PoolID)
              {
                _DEP = _DEPC;
                break;
              }
            }
            string _32on64 = _DEP.Properties["Enable32BitAppOnWin64"].Value.ToString().ToLower();
            if (_32on64 == "true") { _ReturnValue = "True"; }
            if (_32on64 == "false") { _ReturnValue = "False"; }
          }
        }
      }
      catch
      {
      }
      // "False" is also returned when the read throws, e.g. when the property is unset and Value
      // is null.
      return _ReturnValue;
    }
  }
}
