using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace EltaVo
{
    /// <summary>
    /// Office 365 claims sign-in for SharePoint Online and Project Online, with plain HTTP:
    /// 1. a WS-Trust (February 2005) Issue request with the user name and password is posted to
    ///    the security token service, which answers with a BinarySecurityToken;
    /// 2. that token is posted to the site's "/_forms/default.aspx?wa=wsignin1.0", which answers
    ///    with the FedAuth and rtFa cookies.
    /// Every later request carries those cookies (CookieContainer, or the handler for the client
    /// context's ExecutingWebRequest). The token service is taken on the host of the site URL
    /// ("/extSTS.srf"), so the helper only ever talks to the URL it is given. Signing in happens
    /// on first use of FedAuth, rtFA or CookieContainer; a failed sign-in throws WebException.
    /// </summary>
    [Serializable]
    public class MsOnlineClaimsHelper
    {
        public const string StsPath = "/extSTS.srf";
        public const string SignInPath = "/_forms/default.aspx?wa=wsignin1.0";

        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Addressing = "http://www.w3.org/2005/08/addressing";
        private static readonly XNamespace Security = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace Trust = "http://schemas.xmlsoap.org/ws/2005/02/trust";
        private static readonly XNamespace Policy = "http://schemas.xmlsoap.org/ws/2004/09/policy";

        private readonly Uri host;
        private readonly string username;
        private readonly string password;
        private readonly object gate = new object();
        private CookieContainer cookies;
        private string fedAuth;
        private string rtFa;

        public MsOnlineClaimsHelper(string url, string username, string password)
            : this(new Uri(url), username, password)
        {
        }

        public MsOnlineClaimsHelper(Uri host, string username, string password)
        {
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }
            this.host = host;
            this.username = username ?? "";
            this.password = password ?? "";
        }

        /// <summary>The FedAuth cookie's value.</summary>
        public string FedAuth
        {
            get { SignIn(); return fedAuth; }
        }

        /// <summary>The rtFa cookie's value (empty when the service sent none).</summary>
        public string rtFA
        {
            get { SignIn(); return rtFa; }
        }

        /// <summary>The cookies of the signed-in session, for HttpWebRequest.CookieContainer.</summary>
        public CookieContainer CookieContainer
        {
            get { SignIn(); return cookies; }
        }

        /// <summary>
        /// Handler for the client context's ExecutingWebRequest: puts the signed-in cookies on
        /// the request the context is about to send.
        /// </summary>
        public void clientContext_ExecutingWebRequest(object sender, Microsoft.SharePoint.Client.WebRequestEventArgs e)
        {
            e.WebRequestExecutor.WebRequest.CookieContainer = CookieContainer;
        }

        private void SignIn()
        {
            lock (gate)
            {
                if (cookies != null)
                {
                    return;
                }
                string token = RequestToken();
                CookieContainer jar = new CookieContainer();
                Uri signIn = new Uri(host, SignInPath);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(signIn);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.CookieContainer = jar;
                request.AllowAutoRedirect = false;
                byte[] body = Encoding.UTF8.GetBytes(token);
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (request.GetResponse())
                {
                }
                CookieCollection got = jar.GetCookies(signIn);
                Cookie fed = got["FedAuth"];
                if (fed == null || fed.Value.Length == 0)
                {
                    throw new WebException("The sign-in at " + signIn + " gave no FedAuth cookie.");
                }
                Cookie rt = got["rtFa"];
                fedAuth = fed.Value;
                rtFa = rt != null ? rt.Value : "";
                cookies = jar;
            }
        }

        /// <summary>
        /// Posts the Issue request to the token service and returns the BinarySecurityToken's
        /// text. A SOAP fault becomes a WebException with the fault's reason.
        /// </summary>
        private string RequestToken()
        {
            Uri sts = new Uri(host, StsPath);
            string siteAddress = host.GetLeftPart(UriPartial.Authority) + "/";
            XElement envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(XNamespace.Xmlns + "a", Addressing),
                new XElement(Soap + "Header",
                    new XElement(Addressing + "Action", new XAttribute(Soap + "mustUnderstand", "1"), Trust.NamespaceName + "/RST/Issue"),
                    new XElement(Addressing + "ReplyTo",
                        new XElement(Addressing + "Address", "http://www.w3.org/2005/08/addressing/anonymous")),
                    new XElement(Addressing + "To", new XAttribute(Soap + "mustUnderstand", "1"), sts.ToString()),
                    new XElement(Security + "Security", new XAttribute(Soap + "mustUnderstand", "1"),
                        new XElement(Security + "UsernameToken",
                            new XElement(Security + "Username", username),
                            new XElement(Security + "Password", password)))),
                new XElement(Soap + "Body",
                    new XElement(Trust + "RequestSecurityToken",
                        new XElement(Policy + "AppliesTo",
                            new XElement(Addressing + "EndpointReference",
                                new XElement(Addressing + "Address", siteAddress))),
                        new XElement(Trust + "KeyType", "http://schemas.xmlsoap.org/ws/2005/05/identity/NoProofKey"),
                        new XElement(Trust + "RequestType", Trust.NamespaceName + "/Issue"),
                        new XElement(Trust + "TokenType", "urn:oasis:names:tc:SAML:1.0:assertion"))));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sts);
            request.Method = "POST";
            request.ContentType = "application/soap+xml; charset=utf-8";
            byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            XDocument reply;
            try
            {
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    reply = XDocument.Load(stream);
                }
            }
            catch (WebException ex)
            {
                // A fault usually comes with status 500 and a SOAP body that names the reason.
                if (ex.Response == null)
                {
                    throw;
                }
                using (Stream stream = ex.Response.GetResponseStream())
                {
                    try
                    {
                        reply = XDocument.Load(stream);
                    }
                    catch (Exception)
                    {
                        throw ex;
                    }
                }
            }

            XElement token = reply.Descendants(Security + "BinarySecurityToken").FirstOrDefault();
            if (token != null && token.Value.Length > 0)
            {
                return token.Value;
            }
            XElement reason = reply.Descendants().FirstOrDefault(e => e.Name.LocalName == "Text" || e.Name.LocalName == "faultstring");
            throw new WebException("The sign-in at " + sts + " failed: " + (reason != null ? reason.Value : "no security token in the answer."));
        }
    }
}
