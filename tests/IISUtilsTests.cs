/*
 * Checks IISUtils on a machine without an IIS metabase: both site lists are empty and GetSiteID
 * answers "1".
 */
using ViewerCentral;
using Xunit;

namespace ProjectViewer.Tests
{
  public class IISUtilsTests
  {
    [Fact]
    public void WithoutAnIisMetabaseTheSiteListsAreEmptyAndTheSiteIdFallsBackToOne()
    {
      var iis = new IISUtils();
      Assert.Equal("", iis.GetStringSites());
      Assert.Empty(iis.GetSortedListSites());
      Assert.Equal("1", iis.GetSiteID("Default Web Site"));
    }
  }
}
