// Part of the Project Server stand-in: Project Server 2003 under /projectserver (ISAPI/pjdbcomm.dll connection test,
// LgnIntAu.asp / LgnPsAu.asp logon, PDS.wsdl SoapXMLRequest with GetLoginInformation, ProjectsStatus, ProjectsAccess,
// ProjectsAccessCompleted and GetInitializationData).
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Globalization;
using System.Net;
using System.Xml.Linq;

namespace ProjectServerStandIn
{
    internal static class Server2003
    {
        public const string Base = "/projectserver";
        private const string PdsNs = "http://tempuri.org/PDS/message/";
        private const uint DatabaseError = 0x8C040003;
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        public static bool Handle(HttpListenerContext context, string path)
        {
            if (path == "/isapi/pjdbcomm.dll")
            {
                // 4 bytes {6,0,0,0} test the server, {5,0,0,0} also its database. The answer is the result code and
                // the internal code, 10 characters each ("0x" and 8 hex digits).
                byte[] request = new byte[4];
                int read = context.Request.InputStream.Read(request, 0, 4);
                uint code = read > 0 && request[0] == 5 && !DatabaseReachable() ? DatabaseError : 0;
                Http.Text(context, 200, "text/plain", "0x" + code.ToString("X8") + "0x" + code.ToString("X8"));
                return true;
            }
            if (path == "/lgnintau.asp")
            {
                string[] basic = Http.BasicCredentials(context);
                if (basic == null || !Program.Settings.Check(basic[0], basic[1]))
                {
                    Http.Challenge(context);
                    return true;
                }
                Logon(context, basic[0]);
                return true;
            }
            if (path == "/lgnpsau.asp")
            {
                string user = context.Request.QueryString["un"];
                if (Program.Settings.Check(user, context.Request.QueryString["pwd"]) && !user.Contains("@")) Logon(context, user);
                // A refused logon: its status, then the error code (the admin page's connection test looks for //Reply/HRESULT).
                else Http.Xml(context, 200, new XElement("Reply", new XElement("LogonStatus", 1), new XElement("HRESULT", "0x8C04000B")));
                return true;
            }
            if (path == "/pds.wsdl")
            {
                XElement op = Http.SoapOperation(context);
                string reply = Pds(Http.Arg(op, "sCookie"), Http.Arg(op, "sXML"));
                XNamespace ns = PdsNs;
                Http.SoapReply(context, new XElement(ns + "SoapXMLRequestResponse", new XElement(ns + "SoapXMLRequestResult", reply)));
                return true;
            }
            return false;
        }

        private static void Logon(HttpListenerContext context, string user)
        {
            string cookie = "svc={" + Http.NewToken() + "}&session={" + Http.NewToken() + "}";
            lock (sessions) sessions[cookie] = user;
            Http.Xml(context, 200, new XElement("Reply", new XElement("LogonStatus", 0), new XElement("Cookie", cookie)));
        }

        /// <summary>Answers one PDS request (the XML of &lt;Request&gt;) with its &lt;Reply&gt;.</summary>
        private static string Pds(string cookie, string xml)
        {
            bool known;
            lock (sessions) known = sessions.ContainsKey(cookie);
            XElement reply = new XElement("Reply");
            if (!known)
            {
                reply.Add(new XElement("HRESULT", "0x8C04000B"), new XElement("STATUS", 1));
                return reply.ToString(SaveOptions.DisableFormatting);
            }
            XElement request = XElement.Parse(xml);
            reply.Add(new XElement("HRESULT", "0x00000000"), new XElement("STATUS", 0));
            foreach (XElement method in request.Elements())
            {
                // Only GetLoginInformation and ProjectsStatus get content in this stub. Every
                // other method, ProjectsAccess and GetInitializationData among them, gets just an
                // empty element of its name, whereas Project Server returns data for them.
                if (method.Name.LocalName == "GetLoginInformation") reply.Add(LoginInformation());
                else if (method.Name.LocalName == "ProjectsStatus") reply.Add(ProjectsStatus(method));
                else reply.Add(new XElement(method.Name.LocalName));
            }
            return reply.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The SQL login of the project database, from the odbc setting (Server=..;Database=..;Uid=..;Pwd=..).</summary>
        private static XElement LoginInformation()
        {
            OdbcConnectionStringBuilder odbc = new OdbcConnectionStringBuilder(Program.Settings.Odbc);
            return new XElement("GetLoginInformation",
                new XElement("SVR", Value(odbc, "Server")), new XElement("DB", Value(odbc, "Database")),
                new XElement("UserName", Value(odbc, "Uid")), new XElement("Password", Value(odbc, "Pwd")));
        }

        private static string Value(OdbcConnectionStringBuilder odbc, string key)
        {
            object value;
            return odbc.TryGetValue(key, out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : "";
        }

        private static bool DatabaseReachable()
        {
            if (Program.Settings.Odbc.Length == 0) return false;
            try
            {
                using (OdbcConnection connection = new OdbcConnection("Driver={SQL Server};" + Program.Settings.Odbc))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static XElement ProjectsStatus(XElement method)
        {
            XElement type = method.Element("ProjectType");
            XElement name = method.Element("ProjectName");
            XElement status = new XElement("ProjectsStatus");
            foreach (Plan plan in Program.Plans.All())
            {
                if (type != null && type.Value != "0") continue;
                if (name != null && !string.Equals(name.Value, plan.Name, StringComparison.OrdinalIgnoreCase)) continue;
                status.Add(new XElement("Project",
                    new XElement("ProjectID", plan.Id), new XElement("ProjectName", plan.Name), new XElement("ProjectType", 0),
                    new XElement("ProjectPrefix", "<>\\" + plan.Name), new XElement("ProjectVersion", "Published"),
                    new XElement("ProjectCheckedout", 0),
                    new XElement("LastModified", plan.LastSaved.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)),
                    new XElement("Access", 1), new XElement("ProjectUserWrite", 1), new XElement("AdminProject", 0)));
            }
            return status;
        }
    }
}
