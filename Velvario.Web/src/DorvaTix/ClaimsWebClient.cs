/*
 * Downloads through WebClient with the cookie container of an MsOnlineClaimsHelper, built from the
 * given host, username and password, attached to each HTTP request.
 */
using System;
using System.Net;
using EltaVo;

namespace DorvaTix
{
    public class ClaimsWebClient : WebClient
    {
        private readonly MsOnlineClaimsHelper claimsHelper;

        public ClaimsWebClient(Uri host, string username, string password)
        {
            claimsHelper = new MsOnlineClaimsHelper(host, username, password);
        }

        /// <summary>
        /// Only HttpWebRequest has a CookieContainer, so other request types pass through
        /// unchanged.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request is HttpWebRequest)
            {
                ((HttpWebRequest)request).CookieContainer = claimsHelper.CookieContainer;
            }

            return request;
        }
    }
}
