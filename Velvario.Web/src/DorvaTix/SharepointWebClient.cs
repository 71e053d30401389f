/*
 * WebClient that puts one NetworkCredential on each HTTP request. The credential is built once
 * from a username that may hold a domain before a backslash.
 */
using System;
using System.Net;

namespace DorvaTix
{
    public class SharepointWebClient : WebClient
    {
        private readonly ICredentials credentials;

        public SharepointWebClient(Uri host, string username, string password)
        {
            credentials = BuildCredentials(username, password);
        }

        /// <summary>
        /// A null username throws at Contains.
        /// </summary>
        private ICredentials BuildCredentials(string username, string password)
        {
            NetworkCredential creds;
            // Splits at the first backslash, so "corp\svc" gives domain "corp" and user "svc". A
            // name without a backslash gives a credential with no domain.
            if (username.Contains(@"\"))
            {
                // Domain user
                string domain = username.Substring(0, username.IndexOf(@"\"));
                username = username.Substring(username.IndexOf(@"\") + 1);
                creds = new NetworkCredential(username, password, domain);
            }
            else
            {
                // Not a domain user - probably forms authentication
                creds = new NetworkCredential(username, password);
            }

            return creds;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // Non-HTTP request types get no credentials.
            if (request is HttpWebRequest)
            {
                ((HttpWebRequest)request).Credentials = credentials;
            }

            return request;
        }
    }
}
