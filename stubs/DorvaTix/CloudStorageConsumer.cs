// Stands in for the cloud storage library the site imports as DorvaTix_PCL (CloudStorageConsumer, CloudItem,
// CloudFileData), which can't be had here. A consumer signs in with the OAuth 2 code flow and opens, lists and saves
// files; every provider's sign-in and file calls go to the cloud stand-in (stubs/CloudStorage) at the address of the
// appSetting "CloudStorageServer": a provider address keeps its path and query on that server, file calls use /storage/.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace DorvaTix
{
    /// <summary>A file or folder in cloud storage; a folder's Id ends with "/", the root is "/".</summary>
    public class CloudItem
    {
        public string Id;
        public string Name;
        public string FullPath;
        public string UniqueId;
        public string fileVersion;
    }

    /// <summary>A downloaded file and its metadata.</summary>
    public class CloudFileData
    {
        public CloudItem cloudItem;
        public Stream fileStream;
    }

    /// <summary>The signed-in user.</summary>
    public class CloudUser
    {
        public string Name;
    }

    /// <summary>The application's keys and the provider's OAuth 2 addresses.</summary>
    public class CloudStorageConfig
    {
        public string appKey;
        public string appSecret;
        public string authorizeUri;
        public string tokenUri;
        public string scope;
    }

    public class CloudStorageToken
    {
        public string access_token;
    }

    public abstract class CloudStorageConsumer
    {
        public CloudStorageConfig config = new CloudStorageConfig();
        public CloudStorageToken token = new CloudStorageToken();

        /// <summary>The provider's name as the site's FileLocationType spells it (and the share link's prefix).</summary>
        public readonly string name;

        protected CloudStorageConsumer(string name)
        {
            this.name = name;
        }

        /// <summary>True when there is a token and the server still takes it.</summary>
        public bool TokenIsOk()
        {
            if (string.IsNullOrEmpty(token.access_token))
            {
                return false;
            }
            try
            {
                GetUser();
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>Trades the code the authorize page sent back to redirectUri for an access token.</summary>
        public void RedeemCodeForAccessToken(string code, string redirectUri)
        {
            RedeemCode(code, redirectUri, null);
        }

        protected void RedeemCode(string code, string redirectUri, string resource)
        {
            string form = "grant_type=authorization_code&code=" + Escape(code) + "&redirect_uri=" + Escape(redirectUri)
                + "&client_id=" + Escape(config.appKey) + "&client_secret=" + Escape(config.appSecret)
                + (resource != null ? "&resource=" + Escape(resource) : "");
            token.access_token = null;
            token.access_token = (string)Call("POST", new Uri(config.tokenUri).PathAndQuery,
                "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(form))["access_token"];
        }

        public string getRootFolderId()
        {
            return "/";
        }

        /// <summary>The folders and the files with one of the extensions (all files when null) in a folder.</summary>
        public List<CloudItem> ListFilesInFolder(string folderId, string[] extensions)
        {
            byte[] answer = Send("GET", "/storage/list?folder=" + Escape(folderId), null, null);
            List<CloudItem> items = new List<CloudItem>();
            foreach (Dictionary<string, object> entry in new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(Encoding.UTF8.GetString(answer)))
            {
                CloudItem item = Item(entry);
                bool wanted = extensions == null || item.Id.EndsWith("/");
                for (int i = 0; !wanted && i < extensions.Length; i++)
                {
                    wanted = item.Name.EndsWith(extensions[i], StringComparison.OrdinalIgnoreCase);
                }
                if (wanted)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        public CloudItem GetFileMetadata(string id)
        {
            return Item(Call("GET", "/storage/metadata?id=" + Escape(id), null, null));
        }

        public virtual CloudFileData GetDocument(CloudItem item)
        {
            CloudItem metadata = GetFileMetadata(item.Id);
            return new CloudFileData { cloudItem = metadata, fileStream = new MemoryStream(Send("GET", "/storage/content?id=" + Escape(metadata.Id), null, null)) };
        }

        public bool HasPermissionToEditFile(string id)
        {
            return (bool)Call("GET", "/storage/permission?id=" + Escape(id), null, null)["edit"];
        }

        /// <summary>Writes the stream's whole contents over the file; answers the file's new metadata.</summary>
        public CloudItem SaveOverwriteDocument(MemoryStream stream, string fileId, string contentType)
        {
            return Item(Call("PUT", "/storage/content?id=" + Escape(fileId), contentType ?? "application/octet-stream", stream.ToArray()));
        }

        /// <summary>The value of a share link's mppFile parameter: "name://id".</summary>
        public virtual string GenerateShareUrlParam(CloudItem item)
        {
            return name + "://" + Escape(item.Id);
        }

        public string GetUniqueIdFromUrlParam(string param)
        {
            return GetCloudItemFromParam(param).UniqueId;
        }

        /// <summary>The file a share link's parameter (made by GenerateShareUrlParam) names.</summary>
        public virtual CloudItem GetCloudItemFromParam(string param)
        {
            int at = param.IndexOf("://", StringComparison.Ordinal);
            return FileItem(Uri.UnescapeDataString(at < 0 ? param : param.Substring(at + 3)));
        }

        /// <summary>Forgets the token; answers the address where the browser signs out of the provider.</summary>
        public string GetLogOutEndpoint()
        {
            token.access_token = null;
            return StandIn("/logout").ToString();
        }

        public CloudUser GetUser()
        {
            return new CloudUser { Name = (string)Call("GET", "/storage/user", null, null)["name"] };
        }

        /// <summary>A request to the stand-in carrying the token; providers add what they send besides.</summary>
        protected virtual HttpWebRequest CreateRequest(string method, Uri address)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
            request.Method = method;
            if (!string.IsNullOrEmpty(token.access_token))
            {
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token.access_token;
            }
            return request;
        }

        protected static CloudItem FileItem(string id)
        {
            return new CloudItem { Id = id, FullPath = id, UniqueId = id, Name = id.Substring(id.TrimEnd('/').LastIndexOf('/') + 1).TrimEnd('/') };
        }

        protected static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        private static CloudItem Item(Dictionary<string, object> entry)
        {
            CloudItem item = FileItem((string)entry["id"]);
            item.fileVersion = entry["version"] as string;
            return item;
        }

        private Dictionary<string, object> Call(string method, string pathAndQuery, string contentType, byte[] body)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(Send(method, pathAndQuery, contentType, body)));
        }

        private byte[] Send(string method, string pathAndQuery, string contentType, byte[] body)
        {
            HttpWebRequest request = CreateRequest(method, StandIn(pathAndQuery));
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                MemoryStream data = new MemoryStream();
                stream.CopyTo(data);
                return data.ToArray();
            }
        }

        private static Uri StandIn(string pathAndQuery)
        {
            string server = ConfigurationManager.AppSettings["CloudStorageServer"];
            if (string.IsNullOrEmpty(server))
            {
                throw new InvalidOperationException("The appSetting CloudStorageServer (the cloud storage server's address) is not set.");
            }
            return new Uri(new Uri(server), pathAndQuery);
        }
    }
}
