/*
 * Streams the current project, or an image kept in session, to the browser as a file download. The
 * requested fileType picks both the extension added to the name and the export path. The whole
 * output is buffered in memory first, so Content-Length can be sent before the body.
 */
using System;
using Velvario.MPPPCL.Mpp;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.IO;

namespace Velvario.Web.Handlers
{
    public class FileDownloadHandler : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();
            MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            string fileType = context.Request["fileType"];
            // Any fileType beginning with "data" is served as a PNG download whose bytes come from
            // session state, not from the query value.
            if (fileType.StartsWith("data"))
            {
                string text = fileType.Substring(22);
                string decode = HttpUtility.HtmlDecode(text);
                fileType = "PNG";
            }
            string fileName;

            // The project name is preferred; the header's ProjectTab is used when that name is
            // null or empty.
            fileName = mpp.Project != null && mpp.Project != string.Empty ? mpp.Project : mpp.ProjectHeader.ProjectTab;
            // The extension is added only when it is missing, and a trailing "mpp" is replaced, so
            // "Plan.mpp" requested as "XML" becomes "Plan.xml".
            if (!fileName.ToLower().EndsWith(fileType.ToLower()))
            {
                if (fileName.ToLower().EndsWith("mpp"))
                {
                    fileName = fileName.Substring(0, fileName.LastIndexOf("."));
                    fileName = fileName + "." + fileType.ToLower();
                }
                else
                {
                    fileName = fileName + "." + fileType.ToLower();
                }
            }

            context.Response.ClearContent();
            context.Response.Clear();
            context.Response.ContentType = "application/octet-stream";
            context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\";");

            MemoryStream ms = new MemoryStream();

            // Only the MPP test ignores letter case; XML, CSV, PPT and PNG must arrive in upper
            // case, and any other value sends an empty body.
            if (fileType.ToUpper() == "MPP")
            {
                mpp.Export(ms, "MPP");
            }
            else if (fileType == "XML")
            {
                mpp.Export(ms, "XML");
            }
            else if (fileType == "CSV")
            {
                Utils.SaveExcelToStream(ms, mpp);
            }
            else if (fileType == "PPT")
            {
                // Drops the last four characters of the file name, so "Plan.ppt" passes "Plan".
                Utils.SavePPTToStream(ms, mpp, fileName.Substring(0, fileName.Length - 4));
            }
            else if (fileType == "PNG")
            {
                byte[] data = (byte[])HttpContext.Current.Session["image"];
                ms = new MemoryStream(data);
                // The session slot is cleared after reading, so each stored image is served once.
                HttpContext.Current.Session["image"] = "";
            }

            context.Response.AddHeader("Content-Length", ms.Length.ToString());

            ms.WriteTo(context.Response.OutputStream);
            context.Response.Flush();
            context.Response.Close();
        }

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
    }
}
