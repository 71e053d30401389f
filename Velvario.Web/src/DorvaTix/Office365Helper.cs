/*
 * Checks whether a URL belongs to the domain named in app settings and, if it does, downloads its
 * bytes with a WebClient picked by a settings flag. SharepointWebClient sends network credentials
 * and ClaimsWebClient sends cookies. Both get https plus the configured domain as host, along with
 * the configured login and password. If the domain, login or password is missing, or the URL does
 * not match, the result is null.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Configuration;

namespace DorvaTix
{
    public class Office365Helper
    {
        public static bool IsKnownOffice365Site(string url)
        {
            string office365Domain = ConfigurationManager.AppSettings["Office365Domain"];
            if (!string.IsNullOrEmpty(office365Domain))
            {
                string patternPath = string.Format(@"^(http)(s)?(://)({0})\w*(?=[/?#]|:\d+(?:[/?#]|$)|$)", Regex.Escape(office365Domain));
                return url != null && Regex.IsMatch(url, patternPath);
            }
            return false;
        }

        public static byte[] GetOffice365Document(string url)
        {
            byte[] value = null;

            // Get credentials from web.config
            string office365Domain = ConfigurationManager.AppSettings["Office365Domain"];
            string login = ConfigurationManager.AppSettings["Office365User"];
            string password = ConfigurationManager.AppSettings["Office365Password"];
            // Boolean.Parse throws if the setting is missing or not "true" or "false", before any
            // URL check runs.
            bool isClassic = Boolean.Parse(ConfigurationManager.AppSettings["Office365IsClassicSharepoint"]);

            if (!string.IsNullOrEmpty(office365Domain) && !string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password) && IsKnownOffice365Site(url))
            {
                WebClient webClient;
                if (isClassic)
                {
                    webClient = new SharepointWebClient(new Uri(string.Format("https://{0}", office365Domain)), login, password);
                }
                else
                {
                    webClient = new ClaimsWebClient(new Uri(string.Format("https://{0}", office365Domain)), login, password);
                }

                // DownloadData throws on a failed request rather than returning null.
                value = webClient.DownloadData(url);
            }

            return value;
        }
    }
}
