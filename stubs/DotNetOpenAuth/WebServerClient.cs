// Stand-in for DotNetOpenAuth (namespaces DotNetOpenAuth.OAuth2 and DotNetOpenAuth.Messaging), which no registry
// serves; only the members the site calls: the OAuth 2 web-server client (authorization code flow) of the Google
// Drive "open with" pages. It sends the browser to the authorization endpoint it is given and trades the code that
// comes back for an access token by a POST to the token endpoint, reading access_token from the JSON answer. No run
// calls an outside host: the token endpoint's path and query go to the cloud stand-in (appSetting CloudStorageServer).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using DotNetOpenAuth.Messaging;

namespace DotNetOpenAuth.OAuth2
{
    public enum ProtocolVersion
    {
        V20
    }

    public class AuthorizationServerDescription
    {
        public Uri AuthorizationEndpoint { get; set; }
        public Uri TokenEndpoint { get; set; }
        public ProtocolVersion ProtocolVersion { get; set; }
    }

    public interface IAuthorizationState
    {
        /// <summary>Null when the user refused the authorization.</summary>
        string AccessToken { get; }
    }

    /// <summary>How the client proves itself to the token endpoint.</summary>
    public class ClientCredentialApplicator
    {
        internal string Secret;

        /// <summary>The secret goes as the client_secret parameter of the POST.</summary>
        public static ClientCredentialApplicator PostParameter(string secret)
        {
            return new ClientCredentialApplicator { Secret = secret };
        }
    }

    public class WebServerClient
    {
        private readonly AuthorizationServerDescription server;
        private readonly string clientId;

        public WebServerClient(AuthorizationServerDescription server, string clientIdentifier, string clientSecret)
        {
            this.server = server;
            this.clientId = clientIdentifier;
            ClientCredentialApplicator = ClientCredentialApplicator.PostParameter(clientSecret);
        }

        public ClientCredentialApplicator ClientCredentialApplicator { get; set; }

        /// <summary>The redirect that sends the browser to the authorization endpoint, to come back to returnTo.</summary>
        public OutgoingWebResponse PrepareRequestUserAuthorization(IEnumerable<string> scopes, Uri returnTo)
        {
            var query = new List<string> { "response_type=code", "client_id=" + Uri.EscapeDataString(clientId),
                "redirect_uri=" + Uri.EscapeDataString(returnTo.AbsoluteUri) };
            if (scopes != null)
                query.Add("scope=" + Uri.EscapeDataString(string.Join(" ", scopes)));
            var url = new UriBuilder(server.AuthorizationEndpoint);
            url.Query = string.Join("&", new[] { url.Query.TrimStart('?') }.Concat(query).Where(arg => arg.Length > 0));
            return new OutgoingWebResponse(url.Uri);
        }

        /// <summary>
        /// On the return from the authorization endpoint, trades its code for the token; null when this request
        /// is no such return.
        /// </summary>
        public IAuthorizationState ProcessUserAuthorization()
        {
            HttpRequest request = HttpContext.Current.Request;
            if (request.QueryString["error"] != null)
                return new AuthorizationState(null);
            string code = request.QueryString["code"];
            if (code == null)
                return null;
            Uri returnedTo = MessagingUtilities.StripQueryArguments(request.Url, name => name == "code" || name == "state");
            var form = new NameValueCollection
            {
                { "grant_type", "authorization_code" },
                { "code", code },
                { "redirect_uri", returnedTo.AbsoluteUri },
                { "client_id", clientId },
                { "client_secret", ClientCredentialApplicator.Secret },
            };
            using (var web = new WebClient())
            {
                string json = Encoding.UTF8.GetString(web.UploadValues(new Uri(new Uri(ConfigurationManager.AppSettings["CloudStorageServer"]), server.TokenEndpoint.PathAndQuery), form));
                var answer = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
                object token;
                answer.TryGetValue("access_token", out token);
                return new AuthorizationState(token as string);
            }
        }

        private class AuthorizationState : IAuthorizationState
        {
            public AuthorizationState(string accessToken)
            {
                AccessToken = accessToken;
            }

            public string AccessToken { get; private set; }
        }
    }
}

namespace DotNetOpenAuth.Messaging
{
    /// <summary>A redirect of the browser.</summary>
    public class OutgoingWebResponse
    {
        private readonly Uri location;

        internal OutgoingWebResponse(Uri location)
        {
            this.location = location;
        }

        /// <summary>Redirects the current response and ends it.</summary>
        public void Send()
        {
            HttpContext.Current.Response.Redirect(location.AbsoluteUri);
        }
    }

    public static class MessagingUtilities
    {
        public static Uri GetRequestUrlFromContext()
        {
            return HttpContext.Current.Request.Url;
        }

        public static Uri StripQueryArgumentsWithPrefix(this Uri uri, string prefix)
        {
            return StripQueryArguments(uri, name => name.StartsWith(prefix, StringComparison.Ordinal));
        }

        internal static Uri StripQueryArguments(Uri uri, Func<string, bool> strip)
        {
            var builder = new UriBuilder(uri);
            builder.Query = string.Join("&", builder.Query.TrimStart('?').Split('&')
                .Where(arg => arg.Length > 0 && !strip(Uri.UnescapeDataString(arg.Split('=')[0]))));
            return builder.Uri;
        }
    }
}
