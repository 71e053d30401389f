using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using EltaVo;
using Velvario.MPPPCL.Mpp;
using Xunit;

namespace ProjectViewer.Tests
{
  /// <summary>
  /// Starts the Project Server stand-in (stubs/ProjectServer, already built) with mono on a free 127.0.0.1 port,
  /// serving a copy of tests/data/*.xml, with a settings file of its own (one user for the servers, one for Project Online).
  /// </summary>
  public sealed class ProjectServerFixture : IDisposable
  {
    /// <summary>
    /// These accounts and the shared password are written into the server's settings file and
    /// reused by the tests to log on.
    /// </summary>
    public const string User = "pmadmin";
    public const string OnlineUser = "pmadmin@contoso.onmicrosoft.com";
    public const string Password = "Velvario1";

    /// <summary>
    /// Root URL with no trailing slash; tests append paths such as /pwa.
    /// </summary>
    public readonly string BaseUrl;
    /// <summary>
    /// Expected values are read from this copied folder, so they match exactly what the server
    /// serves.
    /// </summary>
    public readonly string PlansFolder;
    private readonly string _folder;
    private readonly Process _server;

    public ProjectServerFixture()
    {
      string root = SiteFixture.Root;
      string exe = FindServer(root);
      // Throwing here fails the fixture, and with it every test in the collection, when no build
      // output exists.
      if (exe == null) throw new InvalidOperationException("stubs/ProjectServer is not built");

      // A GUID-named temporary folder keeps separate runs from sharing plans or settings.
      _folder = Path.Combine(Path.GetTempPath(), "ProjectServerTests-" + Guid.NewGuid().ToString("N"));
      PlansFolder = Path.Combine(_folder, "plans");
      Directory.CreateDirectory(PlansFolder);
      foreach (string plan in Directory.GetFiles(Path.Combine(root, "tests", "data"), "*.xml"))
      {
        File.Copy(plan, Path.Combine(PlansFolder, Path.GetFileName(plan)));
      }
      string settings = Path.Combine(_folder, "ProjectServer.settings");
      // Each "user=" line holds name:password; the odbc entry is left empty.
      File.WriteAllLines(settings, new[] { "user=" + User + ":" + Password, "user=" + OnlineUser + ":" + Password, "odbc=" });

      int port = FreePort();
      BaseUrl = "http://127.0.0.1:" + port;
      // The server takes the port and the plans folder as arguments, and both paths are quoted so
      // spaces survive.
      var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + PlansFolder + "\"")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };
      // The settings path is passed through an environment variable rather than as an argument.
      psi.EnvironmentVariables["PROJECTSERVER_SETTINGS"] = settings;
      _server = Process.Start(psi);
      // Empty handlers with asynchronous reads keep draining stdout and stderr, so the child never
      // stalls on a full pipe.
      _server.OutputDataReceived += (s, e) => { };
      _server.ErrorDataReceived += (s, e) => { };
      _server.BeginOutputReadLine();
      _server.BeginErrorReadLine();
      // Tries up to 60 times with 500 ms pauses; each failed attempt can also spend up to 2 s on
      // the request timeout.
      for (int i = 0; i < 60; i++)
      {
        try
        {
          var request = (HttpWebRequest)WebRequest.Create(BaseUrl + "/");
          request.Timeout = 2000;
          request.GetResponse().Close();
          return;
        }
        catch (WebException ex) when (ex.Response != null)
        {
          ex.Response.Close();
          return; // it answers (404 for /)
        }
        catch (WebException)
        {
        }
        Thread.Sleep(500);
      }
      // The constructor is about to throw, so no caller receives an instance to dispose; the
      // process and folder are cleaned up here instead.
      Dispose();
      throw new InvalidOperationException("the Project Server stand-in did not start on " + BaseUrl);
    }

    private static string FindServer(string root)
    {
      string bin = Path.Combine(root, "stubs", "ProjectServer", "bin");
      if (!Directory.Exists(bin)) return null;
      // Takes the newest ProjectServer.exe under any bin subfolder, such as Debug or Release, by
      // last write time; returns null when none exists.
      return Directory.GetFiles(bin, "ProjectServer.exe", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
    }

    /// <summary>
    /// Binding to port 0 lets the OS pick a free loopback port, and stopping the listener releases
    /// it for the server to bind.
    /// </summary>
    private static int FreePort()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    public void Dispose()
    {
      try
      {
        // Kills the process only if it is still running and then waits up to 10 s. Both
        // InvalidOperationException here and an IOException from the delete are swallowed, so
        // cleanup never fails the run.
        if (!_server.HasExited) _server.Kill();
        _server.WaitForExit(10000);
      }
      catch (InvalidOperationException) { }
      try { Directory.Delete(_folder, true); } catch (IOException) { }
    }
  }

  /// <summary>
  /// Ties the collection name to the fixture, so one server process serves every test class marked
  /// with that collection.
  /// </summary>
  [CollectionDefinition("projectserver")]
  public class ProjectServerCollection : ICollectionFixture<ProjectServerFixture> { }

  /// <summary>MPPCentral against the stand-in: Project Server 2007/2010 (/pwa), Project Online (/sites/pwa), Project Server 2003 (/projectserver).</summary>
  [Collection("projectserver")]
  public class ProjectServerTests
  {
    /// <summary>
    /// Project XML elements live in this namespace; lookups without it would return null.
    /// </summary>
    private static readonly XNamespace Ns = "http://schemas.microsoft.com/project";
    private readonly ProjectServerFixture _server;

    public ProjectServerTests(ProjectServerFixture server) { _server = server; }

    private string Url2007 { get { return _server.BaseUrl + "/pwa"; } }
    private string UrlOnline { get { return _server.BaseUrl + "/sites/pwa"; } }
    private string Url2003 { get { return _server.BaseUrl + "/projectserver"; } }

    /// <summary>
    /// Expected names are the copied file names without .xml, sorted so they can be compared with
    /// the sorted server listing.
    /// </summary>
    private IEnumerable<string> PlanNames
    {
      get { return Directory.GetFiles(_server.PlansFolder, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n); }
    }

    /// <summary>
    /// TestConnection must succeed before LogonToPS. The logon's error text serves as the assertion
    /// message, and a non-empty cookie shows a session was established.
    /// </summary>
    private MPPCentral LogOn(string url, string user, bool windows = false)
    {
      var central = new MPPCentral();
      string error;
      Assert.Equal(MPPCentral.PS_VALID, central.TestConnection(url, true));
      Assert.True(central.LogonToPS(url, windows, user, ProjectServerFixture.Password, out error), error);
      Assert.NotEqual("", central.mCookie);
      return central;
    }

    private static List<MPPCentral.Project> Projects(MPPCentral central)
    {
      // GetProjects returns a dictionary, and only its values are used.
      return central.GetProjects().Values.Cast<MPPCentral.Project>().ToList();
    }

    [Fact]
    public void TestConnectionTellsTheServerKinds()
    {
      var central = new MPPCentral();
      Assert.Equal(MPPCentral.PS_VALID, central.TestConnection(Url2007, true));
      // Version reflects the last TestConnection call, so each assert must follow its own call;
      // the Online URL also reports Project2007.
      Assert.Equal(MPPCentral.ServerVersion.Project2007, central.Version);
      Assert.Equal(MPPCentral.PS_VALID, central.TestConnection(UrlOnline, false));
      Assert.Equal(MPPCentral.ServerVersion.Project2007, central.Version);
      Assert.Equal(MPPCentral.PS_VALID, central.TestConnection(Url2003, true));
      Assert.Equal(MPPCentral.ServerVersion.Project2003, central.Version);
      // The full 2003 test also checks the project database, which the stand-in does not have.
      Assert.Equal(MPPCentral.PS_DATABASE_ERROR, central.TestConnection(Url2003, false));
    }

    [Fact]
    public void WrongPasswordIsRefusedByEveryServerKind()
    {
      // Each pair holds a URL and a user. A wrong password must fail and leave mCookie empty for
      // every server kind.
      foreach (string[] c in new[] {
        new[] { Url2007, ProjectServerFixture.User }, new[] { UrlOnline, ProjectServerFixture.OnlineUser }, new[] { Url2003, ProjectServerFixture.User } })
      {
        var central = new MPPCentral();
        string error;
        central.TestConnection(c[0], true);
        Assert.False(central.LogonToPS(c[0], false, c[1], "not-the-password", out error), c[0]);
        Assert.Equal("", central.mCookie);
      }
      var windows = new MPPCentral();
      string message;
      windows.TestConnection(Url2007, true);
      // A Windows logon uses a domain-qualified name, and its refusal must come with a non-empty
      // message.
      Assert.False(windows.LogonToPS(Url2007, true, "CONTOSO\\" + ProjectServerFixture.User, "not-the-password", out message));
      Assert.NotEqual("", message);
    }

    [Fact]
    public void Server2007ListsAndLoadsThePlans()
    {
      var central = LogOn(Url2007, ProjectServerFixture.User);
      var projects = Projects(central);
      Assert.Equal(PlanNames, projects.Select(p => p.Name).OrderBy(n => n));
      foreach (var project in projects)
      {
        AssertLoadsPlan(central, project, true);
      }
    }

    [Fact]
    public void Server2007AcceptsWindowsLogon()
    {
      var central = LogOn(Url2007, "CONTOSO\\" + ProjectServerFixture.User, true);
      var project = Projects(central).First();
      AssertLoadsPlan(central, project, true);
    }

    [Fact]
    public void ProjectOnlineListsAndLoadsThePlans()
    {
      var central = LogOn(UrlOnline, ProjectServerFixture.OnlineUser);
      // Logging on under /sites/pwa marks the client as online, and these plans are then checked
      // without the project summary task.
      Assert.True(central.IsOnline);
      var projects = Projects(central);
      Assert.Equal(PlanNames, projects.Select(p => p.Name).OrderBy(n => n));
      foreach (var project in projects)
      {
        AssertLoadsPlan(central, project, false);
      }
    }

    [Fact]
    public void Server2003LogsOnAndListsThePlans()
    {
      var central = LogOn(Url2003, ProjectServerFixture.User);
      Assert.Equal(MPPCentral.ServerVersion.Project2003, central.Version);
      var projects = Projects(central);
      Assert.Equal(PlanNames, projects.Select(p => p.Name).OrderBy(n => n));
      // The 2003 listing is checked only for names and a plausible last-modified year; no plan is
      // loaded.
      Assert.All(projects, p => Assert.True(p.LastModified.Year > 2000));
    }

    /// <summary>The loaded file has the plan's tasks (Project Online leaves out the project summary task), resources, links and assignments.</summary>
    private void AssertLoadsPlan(MPPCentral central, MPPCentral.Project project, bool withSummaryTask)
    {
      // Expected values are built from the served XML. Task UID 0 is the project summary task, and
      // it is dropped when withSummaryTask is false.
      XElement plan = XElement.Load(Path.Combine(_server.PlansFolder, project.Name + ".xml"));
      var tasks = plan.Element(Ns + "Tasks").Elements(Ns + "Task")
        .Where(t => withSummaryTask || (int)t.Element(Ns + "UID") != 0).ToList();
      // ToDictionary throws on a duplicate UID. A predecessor link to a filtered-out task would
      // throw KeyNotFoundException in the lookup below.
      var taskNames = tasks.ToDictionary(t => (int)t.Element(Ns + "UID"), t => (string)t.Element(Ns + "Name"));
      // Resources with UID 0 are skipped, and names are sorted because load order is not compared.
      var resourceNames = plan.Element(Ns + "Resources").Elements(Ns + "Resource")
        .Where(r => (int)r.Element(Ns + "UID") > 0).Select(r => (string)r.Element(Ns + "Name")).OrderBy(n => n).ToList();
      // Each link becomes a string such as "A -1-> B", built from the predecessor name, the link
      // type and the successor name. Sorting both lists makes the comparison independent of order.
      var links = tasks.SelectMany(t => t.Elements(Ns + "PredecessorLink").Select(l =>
        taskNames[(int)l.Element(Ns + "PredecessorUID")] + " -" + (int)l.Element(Ns + "Type") + "-> " + (string)t.Element(Ns + "Name")))
        .OrderBy(n => n).ToList();
      int assignments = plan.Element(Ns + "Assignments").Elements(Ns + "Assignment").Count();

      // The MPPFile starts empty under a name built from the project ID, and LoadMSPCentral fills
      // it from the server.
      var file = new MPPFile("MSPCID=(" + project.ID + ")", 0, null);
      central.LoadMSPCentral(file, project.ID);

      var loadedTasks = file.AllTasks.Cast<Task>().ToList();
      // Task names are compared in order, so the loaded file must keep the XML's task order.
      Assert.Equal(tasks.Select(t => (string)t.Element(Ns + "Name")), loadedTasks.Select(t => t.Name));
      Assert.Equal(resourceNames, file.AllResources.Cast<Resource>().Select(r => r.Name).OrderBy(n => n));
      var loadedLinks = new List<string>();
      foreach (Task t in loadedTasks)
      {
        foreach (MPPRelation r in t.Predecessors) loadedLinks.Add(r.RelTask.Name + " -" + (int)r.Type + "-> " + t.Name);
      }
      Assert.Equal(links, loadedLinks.OrderBy(n => n));
      // The total of assignments across all loaded tasks must equal the number of Assignment
      // elements in the XML.
      Assert.Equal(assignments, loadedTasks.Sum(t => t.ResourceAssignments.Count));
    }
  }
}
