/*
 * Runs an online presentation end to end on the shared site. One client opens a plan and starts
 * presenting, other clients join through the returned URL, and view changes are relayed over the
 * site's echo endpoint. The test then checks what each session sees after leaving. Echo sends a
 * GET, or a form POST when data is given, to echo/<operation>. Connect negotiates a connection id
 * and registers it under a presentation id, and Poll reads the messages queued for that id. Echo
 * payloads take the form "<presentation id>~<message>", and the follower receives only the part
 * after the tilde.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Script.Serialization;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>Online presentations from the site's start: a presenter, a second session that follows over echo (the SignalR stand-in).</summary>
  [Collection("site")]
  public class PresentationJobsTests
  {
    private readonly SiteFixture _site;
    private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
    public PresentationJobsTests(SiteFixture site) { _site = site; }

    /// <summary>
    /// Casts a deserialized JSON value to the dictionary the serializer produces for objects;
    /// anything else throws InvalidCastException.
    /// </summary>
    private static Dictionary<string, object> D(object o) { return (Dictionary<string, object>)o; }

    /// <summary>
    /// The connectionId query is added only when an id is passed, since negotiate is called without
    /// one. The request is a GET unless data is given, in which case a single "data" form field is
    /// posted. Every call blocks on .Result, so the test runs synchronously.
    /// </summary>
    private string Echo(SiteClient c, string operation, string id = null, string data = null)
    {
      string url = _site.BaseUrl + "echo/" + operation + (id == null ? "" : "?connectionId=" + id);
      var answer = data == null ? c.Http.GetAsync(url).Result
        : c.Http.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { { "data", data } })).Result;
      return answer.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// Negotiate returns a fresh connection id, and the REGISTER message ties it to the
    /// presentation. The follower's first poll returns the reply to that registration, as the main
    /// test asserts before any view change is sent.
    /// </summary>
    private string Connect(SiteClient c, string presentation)
    {
      string id = (string)D(Json.DeserializeObject(Echo(c, "negotiate")))["ConnectionId"];
      Echo(c, "send", id, presentation + "~REGISTER");
      return id;
    }

    /// <summary>
    /// Returns the Messages array of the poll answer, which the asserts compare element by element
    /// with the expected payloads.
    /// </summary>
    private object[] Poll(SiteClient c, string id) { return (object[])D(Json.DeserializeObject(Echo(c, "poll", id)))["Messages"]; }

    [Fact]
    public void PresenterStartsAPresentationThatASecondSessionJoinsFollowsAndLeaves()
    {
      using (var presenter = new SiteClient(_site))
      using (var viewer = new SiteClient(_site))
      using (var late = new SiteClient(_site))
      {
        presenter.Open(Path.Combine(SiteFixture.Root, "tests", "data", "Sample.xml"));
        var dialog = presenter.Packet("StartPresentation");
        Assert.Equal("Start Online Presentation", dialog["titleLabel"]);
        Assert.Equal("", dialog["onlinePresentationURLResponse"]);
        string url = (string)presenter.Call("tViews.aspx", "StartOnlinePresentation");
        // The presentation id must be three upper-case letters followed by four digits. The
        // Substring after the first '=' extracts it, which works because the URL carries only that
        // one query parameter.
        Assert.Matches("^" + _site.BaseUrl + "tViews\\.aspx\\?Presentation=[A-Z]{3}\\d{4}$", url);
        string id = url.Substring(url.IndexOf('=') + 1);
        Assert.Equal(url, presenter.Packet("StartPresentation")["onlinePresentationURLResponse"]); // already presenting

        // Requesting the presentation URL relative to BaseUrl is what puts the viewer's session
        // into the presentation.
        viewer.Get(url.Substring(_site.BaseUrl.Length));
        var init = viewer.Packet("Initialize");
        Assert.True((bool)init["isPacketFromPresentation"]);
        Assert.False((bool)init["isPresenter"]);
        Assert.Equal(id, init["presentationId"]);
        // The suggested name counts attendees: User1 while nobody has joined, and User2 for the
        // presenter once Ann is added.
        Assert.Equal("User1", init["suggestedUsername"]);
        var view = viewer.Packet("SwitchUpperView", new { viewName = "Gantt Chart" });
        Assert.Equal("NeedsId", view["CustomInfo"]); // the presenter's plan, and a name is asked for
        Assert.Equal(7, ((object[])view["rows"]).Length);
        // Once the user is added and the alias set, the same view request no longer carries the
        // NeedsId marker.
        Assert.False((bool)viewer.Packet("AddUserToPresentation", new { i_userName = "Ann" })["Error"]);
        viewer.Packet("SetUserPresentationAlias", new { i_userName = "Ann" });
        view = viewer.Packet("SwitchUpperView", new { viewName = "Gantt Chart" });
        Assert.True((bool)view["IsPacketFromPresentation"]);
        Assert.Null(view["CustomInfo"]);
        init = presenter.Packet("Initialize");
        Assert.True((bool)init["isPresenter"]);
        Assert.Equal("User2", init["suggestedUsername"]); // Ann attends

        // Both sides connect before the view change is sent, so the follower's queue already
        // exists when the message arrives.
        string sender = Connect(presenter, id), follower = Connect(viewer, id);
        Assert.Equal(new object[] { "Action SUCCESFULL" }, Poll(viewer, follower));
        Echo(presenter, "send", sender, id + "~SwitchView|Task Sheet");
        Assert.Equal(new object[] { "SwitchView|Task Sheet" }, Poll(viewer, follower));

        // Leaving as a non-presenter ends the viewer's session, so its next packet reports
        // SessionExpired.
        Assert.False((bool)viewer.Packet("LeavePresentation", new { presenter = false })["Error"]);
        Assert.True((bool)viewer.Packet("ProjectInformation")["SessionExpired"]);
        Assert.False((bool)presenter.Packet("LeavePresentation", new { presenter = true })["Error"]);
        // LEAVE is relayed like any other payload, so the follower sees it without the id prefix.
        Echo(presenter, "send", sender, id + "~LEAVE");
        Assert.Equal(new object[] { "LEAVE" }, Poll(viewer, follower));
        Assert.Equal("", presenter.Packet("StartPresentation")["onlinePresentationURLResponse"]);
        Assert.Equal("01/08/2024", presenter.Packet("ProjectInformation")["StartDate"]); // the presenter keeps the plan

        late.Get(url.Substring(_site.BaseUrl.Length)); // a stopped presentation is gone
        Assert.False((bool)late.Packet("Initialize")["isPacketFromPresentation"]);
        Assert.True((bool)late.Packet("ProjectInformation")["SessionExpired"]);
      }
    }

    [Fact]
    public void JoiningCanBeAbortedAndTheEchoNeedsAConnection()
    {
      using (var presenter = new SiteClient(_site))
      using (var joiner = new SiteClient(_site))
      {
        presenter.Open(Path.Combine(SiteFixture.Root, "tests", "data", "Sample2.xml"));
        string url = (string)presenter.Call("tViews.aspx", "StartOnlinePresentation");
        joiner.Get(url.Substring(_site.BaseUrl.Length));
        Assert.True((bool)joiner.Packet("Initialize")["isPacketFromPresentation"]);
        // Aborting the join drops the joiner out of the presentation, and its session then reports
        // as expired.
        Assert.False((bool)joiner.Packet("AbortJoining")["Error"]);
        Assert.False((bool)joiner.Packet("Initialize")["isPacketFromPresentation"]);
        Assert.True((bool)joiner.Packet("ProjectInformation")["SessionExpired"]);
        // A send on an id that negotiate never issued returns an error text instead of queuing the
        // message.
        Assert.Contains("unknown operation or connection", Echo(joiner, "send", "no-such-connection", "x~hello"));
        // The presenter leaves so the presentation is stopped before other tests run on the shared
        // site.
        presenter.Packet("LeavePresentation", new { presenter = true });
      }
    }
  }
}
