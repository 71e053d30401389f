/*
 * Stores uploaded .mpp project bytes under a fresh random key ending in ".mpp" and returns that
 * key to the caller. The HTTP handler copies the raw request body into a memory stream kept in the
 * ASP.NET cache with sliding expiry. The web service method first checks a configured password. It
 * then keeps the bytes either in application state or as a file under ~/Files/Mpp/, depending on
 * the UploaderCache setting.
 */
using System;
using System.Web;
using System.IO;
using System.Configuration;
using Velvario.MPPPCL.Mpp;
using System.Collections.Generic;
using System.Web.Services;

namespace Velvario.Web.Files
{
    public class Uploader1 : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ClearHeaders();
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "POST, OPTIONS");
            // An empty body, such as a CORS preflight, gets only the headers above and an empty
            // reply, with nothing stored.
            if (context.Request.ContentLength == 0)
            {
                context.Response.Write("");
                return;
            }

            // A GUID string has 36 characters; removing its four hyphens leaves 32 hex digits, so
            // the key is 36 characters with ".mpp".
            string uid = Guid.NewGuid().ToString().Replace("-", "") + ".mpp";

            MemoryStream file = new MemoryStream();
            context.Request.InputStream.CopyTo(file);
            // CopyTo leaves the position at the end, so the stream is rewound for whoever reads it
            // from the cache.
            file.Seek(0, SeekOrigin.Begin);
            // Kept until 20 minutes after its last use (the site's default session timeout), or dropped sooner when memory runs low.
            context.Cache.Insert(uid, file, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromMinutes(20));
            context.Response.Write(uid);

        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }


    [WebService(Namespace = "http://uploader.example/webservices/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Uploader : System.Web.Services.WebService
    {
        [WebMethod]
        public string UploadFile(byte[] f,string password)
        {
            try
            {
                bool useApplication = true;
                // With no password configured, every call is refused, so uploads stay off until
                // the setting is present.
                if (string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["UploaderPassword"]))
                {
                    return "Please set the password first!";
                }
                else
                {
                    if (password != (System.Configuration.ConfigurationManager.AppSettings["UploaderPassword"]))
                    {
                        return "Incorrect password!";
                    }
                }
                // Only "YES", in any letter case, moves storage to disk.
                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["UploaderCache"])
                    && System.Configuration.ConfigurationManager.AppSettings["UploaderCache"].ToUpper() == "YES")
                {
                    useApplication = false;
                }
                string uid = Guid.NewGuid().ToString().Replace("-", "") + ".mpp";

                MemoryStream file = new MemoryStream(f);
                if (useApplication)
                {
                    Application.Add(uid, file);
                }
                else
                {
                    // FileMode.Create overwrites any file with that name.
                    FileStream fileOnDisk = new FileStream(System.Web.Hosting.HostingEnvironment.MapPath("~/Files/Mpp/") + uid, FileMode.Create);
                    file.WriteTo(fileOnDisk);
                    file.Close();
                    fileOnDisk.Close();
                    fileOnDisk.Dispose();

                }

                return uid;
            }
            catch (Exception ex)
            {
                // Errors come back through the same string as a key, so callers must tell the two
                // apart by their content.
                return ex.Message.ToString();
            }
        }
}
}
