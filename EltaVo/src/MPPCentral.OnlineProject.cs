/*
 * Builds this program's Project record from a published Project Server project and declares codes
 * for project types and server versions. The constructor copies the project's identity, name,
 * type, version and checkout state, then sets access, reply and session fields to defaults.
 */
using Microsoft.ProjectServer.Client;
using System;
using System.Windows.Forms;

using System.Security.Principal;
using System.Windows;
namespace EltaVo
{
    public partial class MPPCentral
    {
        #region Interfaces

        public partial class Project
        {
            /// <summary>
            /// Any exception is swallowed, so fields assigned before it keep their values and later
            /// ones stay at their defaults.
            /// </summary>
            internal Project(PublishedProject dProject, int pID)
            {
                try
                {
                    this.ID = pID;
                    this.UID = dProject.Id;
                    this.Name = dProject.Name;
                    this.Type = (int)dProject.ProjectType;
                    this.Prefix = dProject.Name;
                    // Keeps only the integer part, so 14.2 becomes "14".
                    this.Version = Math.Truncate(dProject.WinprojVersion).ToString();
                    this.Checkedout = dProject.IsCheckedOut;
                    // The checkout user is read only when the project is checked out; otherwise it
                    // stays unset.
                    if (Checkedout)
                    {
                        this.CheckedoutUser = dProject.CheckedOutBy.Title;
                    }
                    this.LastModified = dProject.LastSavedDate;
                    this.Access = 0;
                    this.UserWrite = 0;
                    this.AdminProject = false;
                    this.ReplyStatus = 0;
                    this.SessionDescr = "";
                }
                catch
                {
                }
            }
        }
        #endregion
        #region ProjectEnums

        /// <summary>
        /// Some names share a value, such as Project and MinRequestValue at 0. The New and Inactive
        /// entries add 100 or 1000 to a base type, so NewGlobal is 100 + Global = 102.
        /// </summary>
        enum ProjectType
        {
            Void = -1,
            Project = 0,
            MinRequestValue = 0,
            Template = 1,
            Global = 2,
            ResGlobal = 3,
            LightWeightProject = 4,
            InsertedProject = 5,
            MasterProject = 6,
            NewProject = 100,
            NewOffset = 100,
            MaxRequestValue = 101,
            NewTemplate = 101,
            NewGlobal = 102,
            NewResGlobal = 103,
            InactiveProject = 1000,
            InactiveOffset = 1000,
            InactiveTemplate = 1001,
            InactiveGlobal = 1002
        };
        #endregion
        #region Write Access
        public enum ServerVersion
        {
            NONE = 1,
            Project2003 = 11,
            Project2007 = 12
        };
        #endregion
    }
}
