// Stands in for the provider consumers of the cloud storage library the site imports as DorvaTix_PCL (Dropbox, Box,
// Google Drive, OneDrive personal and business, SharePoint, Basecamp), which can't be had here. They all talk to the
// cloud stand-in (see CloudStorageConsumer); each keeps what its callers read or set besides.
using System;
using System.Net;

namespace DorvaTix
{
    public class DropboxConsumer : CloudStorageConsumer
    {
        /// <summary>The id of the file GetDocument last opened.</summary>
        public string actualFileId;

        public DropboxConsumer() : base("Dropbox") { }

        public override CloudFileData GetDocument(CloudItem item)
        {
            CloudFileData data = base.GetDocument(item);
            actualFileId = data.cloudItem.Id;
            return data;
        }
    }

    public class BoxConsumer : CloudStorageConsumer
    {
        public BoxConsumer() : base("Box") { }
    }

    public class GoogleDriveConsumer : CloudStorageConsumer
    {
        public GoogleDriveConsumer() : base("GoogleDrive") { }
    }

    public class OneDriveConsumer : CloudStorageConsumer
    {
        public OneDriveConsumer() : base("OneDrive") { }
    }

    public class OneDriveBusinessForWebConsumer : CloudStorageConsumer
    {
        public OneDriveBusinessForWebConsumer() : base("OneDrive(business)") { }
    }

    /// <summary>
    /// A SharePoint site's documents. config.authorizeUri holds the site's address; a share link's parameter is
    /// "SharePoint://site://path" (the path without its leading "/"). The claims cookies, when set, go with every call.
    /// </summary>
    public class SharepointConsumer : CloudStorageConsumer
    {
        public string FedAuth;
        public string rtFa;

        public SharepointConsumer() : base("SharePoint") { }

        /// <summary>Trades the code for a token to the site spUrl, which becomes the consumer's site.</summary>
        public void RedeemCodeForAccessToken(string code, string redirectUri, string spUrl)
        {
            config.authorizeUri = spUrl;
            RedeemCode(code, redirectUri, spUrl);
        }

        public override string GenerateShareUrlParam(CloudItem item)
        {
            return name + "://" + config.authorizeUri + "://" + Escape(item.Id.TrimStart('/'));
        }

        public override CloudItem GetCloudItemFromParam(string param)
        {
            string siteAndPath = param.Substring(param.IndexOf("://", StringComparison.Ordinal) + 3);
            int at = siteAndPath.LastIndexOf("://", StringComparison.Ordinal);
            config.authorizeUri = siteAndPath.Substring(0, at);
            return FileItem("/" + Uri.UnescapeDataString(siteAndPath.Substring(at + 3)));
        }

        protected override HttpWebRequest CreateRequest(string method, Uri address)
        {
            HttpWebRequest request = base.CreateRequest(method, address);
            if (!string.IsNullOrEmpty(FedAuth))
            {
                request.Headers[HttpRequestHeader.Cookie] = "FedAuth=" + FedAuth + "; rtFa=" + rtFa;
            }
            return request;
        }
    }

    public class BasecampConsumer : CloudStorageConsumer
    {
        /// <summary>The application's name, which Basecamp wants in every request's User-Agent.</summary>
        public string appName;

        public BasecampConsumer() : base("Basecamp") { }

        protected override HttpWebRequest CreateRequest(string method, Uri address)
        {
            HttpWebRequest request = base.CreateRequest(method, address);
            request.UserAgent = appName;
            return request;
        }
    }
}
