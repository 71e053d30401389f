/*
 * Lists projects found through an ODBC source for an open dialog. It has a list of projects and
 * the dialog's label text, plus a small row type with one project's ID, name, owner and
 * last-update text.
 */
using System.Web;
using Velvario.MPPPCL.Support.Collections;


namespace Velvario.Web.AJAX
{
    public class OdbcProjectsPackage : Packet
    {
        public ArrayList Projects;
        public string Title;
        public string Open;
        public string Cancel;
        public string ProjectName;
        public string Owner;
        public string LastUpdate;
        public string DataSource;
        public string OpenFrom;

        /// <summary>
        /// Only Projects is created here, as an empty list; the label strings stay null until a
        /// caller sets them.
        /// </summary>
        public OdbcProjectsPackage() : base()
        {
            Error = false;
            ErrorMessage = "";
            Projects = new ArrayList();
        }
    }

    /// <summary>
    /// One project row. Each of its four text fields starts as an empty string, so none is sent as
    /// null.
    /// </summary>
    public class OdbcEntryItem
    {
        public string ID = string.Empty;
        public string ProjectName = string.Empty;
        public string Owner = string.Empty;
        public string LastUpdated = string.Empty;
    }
}
