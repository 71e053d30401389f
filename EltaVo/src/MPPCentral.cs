/*
 * Holds connection state for a project server client and routes an MPP file to a version-specific
 * processing handler. Authentication depends on a cookie string, and the server version plus the
 * online flag pick which handler runs.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Windows.Forms;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using Microsoft.ProjectServer.Client;
using Microsoft.SharePoint.Client;
using EltaVo.PDSProxy;
using EltaVo.PSIWinProj;
using EltaVo.PSILoginForms;
using EltaVo.PSILoginWindows;
using EltaVo.PSIProject;
using EltaVo.PSIResource;

namespace EltaVo
{
    public partial class MPPCentral
    {
        public const uint PS_VALID = 0U;
        public const uint PS_DATABASE_ERROR = 0x8C040003U;
        public const uint PS_CONNECTION_ERROR = 0xFFFFFFFFU;

        private const ushort TASKS = 2;
        private const ushort RESOURCES = 3;
        private const ushort PROPS_2 = 7;

        private ICredentials credentials;
        private SortedList Binary;

        public ServerVersion Version;
        /// <summary>
        /// Login counts as done once mCookie holds any non-empty value, so resetting it to an empty
        /// string marks the session as unauthenticated.
        /// </summary>
        public bool Authenticated
        {
            get { return (mCookie != string.Empty); }
        }

        public bool IsOnline;
        public string mCookie = "";
        CookieContainer cookies = new CookieContainer();
        private string mConnectionString = "";

        private PDS WSPDS;
        private PSIProject.Project WSProject;
        private LoginForms WSLoginForms;
        private LoginWindows WSLoginWindows;
        private PSIResource.Resource WSResource;
        private WinProj WSWinProj;
        ProjectContext CSOMProject;

        private SortedList Projects = new SortedList();

        /// <summary>
        /// Hands the file to the handler for the configured server version, then clears its path.
        /// </summary>
        internal void Process(MPPFile file, int _ProjectID)
        {
            if (Version == ServerVersion.Project2003) { Process2003(file, _ProjectID); }
            // For Project2007, IsOnline true calls ProcessOnline and false calls Process2007. Any
            // Version other than Project2003 or Project2007 matches neither branch, so no handler
            // runs.
            if (Version == ServerVersion.Project2007)
            {
                if (IsOnline) { ProcessOnline(file, _ProjectID); } else { Process2007(file, _ProjectID); }
            }
            // The path is cleared after every call, even when no handler matched.
            file.Path = "";
        }
    }
}
