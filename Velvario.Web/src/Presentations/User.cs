/*
 * Represents one participant, known by an id and an optional seed; the seed, unless empty or the
 * default marker, replaces the id when the proposed presentation URL is built. The project file is
 * read from the ASP.NET session, and CanStartNewPresentation reports an error when that file has
 * no tasks. StartNewPresentation asks the PresentationManager singleton to start a presentation
 * for this user and keeps the result. LeavePresentation needs a presentation kept by an earlier
 * successful start.
 */
using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using System;
using System.Collections.Generic;
using System.Web;

namespace Velvario.Web.Presentations
{
    /// <summary>
    /// This Object Represents a User
    /// </summary>
    public class User
    {
        /// <summary>
        /// Same value as the constructor's default seed, so PresentationProposedUrl treats a seed
        /// equal to it as not given.
        /// </summary>
        string k_const = "NotPassed";
        string m_userName;
        string m_id;
        bool m_isPresenter;
        bool m_isInPresentation;
        string m_seed;
        Presentation m_presentation;

        public User(string i_id, string i_seed = "NotPassed")
        {
            m_id = i_id;
            m_seed = i_seed;
            m_presentation = null;
            m_isPresenter = false;
            m_userName = "";
        }

        public string GuId
        {
            get
            {
                return m_id;
            }
        }
        /// <summary>
        /// Error stays false unless the session file's task list is empty, in which case the
        /// message is looked up in the loaded language under the share empty-file key.
        /// </summary>
        public Packet CanStartNewPresentation
        {
            get 
            {
                MPPPCL.Mpp.Lang l = Utils.LoadLanguage();

                Packet packet = new Packet();
                packet.Error = false;

                if (CurrentFile.AllTasks.Count == 0)
                {
                    packet.Error = true;
                    packet.ErrorMessage = Utils.LangValue(l  , "kShare_EmptyFile_ErrorMessage");
                }

                return packet;
            }
        }
        public string Seed
        {
            set { m_seed = value; }
            get { return m_seed; }
        }
        public MPPFile CurrentFile
        {
            get { return HttpContext.Current.Session["mppFile"] as MPPFile; }
        }

        /// <summary>
        /// Query and fragment are dropped by GetLeftPart(UriPartial.Path), so only scheme, host and
        /// path remain.
        /// </summary>
        string CurrentUrl
        {
            get
            {
                string url = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);

                //If we are on the StartOnlinePresentation page, we need to remove it
                int index = url.IndexOf("/StartOnlinePresentation");
                // Only the first occurrence is cut, and any path after it is kept; for example, a
                // path of /app/StartOnlinePresentation becomes /app.
                url = index < 0 ? url : url.Remove(index, "/StartOnlinePresentation".Length);

                return url;
            }
        }
        public string PresentationProposedUrl
        {
            get
            {
                // For example, a seed of "abc" builds the URL from "abc"; a seed of "" or
                // "NotPassed" falls through to the user id.
                if (!string.IsNullOrEmpty(m_seed) && m_seed != k_const)
                {
                    return PresentationUrlFactory.GetUrlFromUrl(CurrentUrl, m_seed);
                }

                return PresentationUrlFactory.GetUrlFromUrl(CurrentUrl, GuId);
            }
        }
        public bool IsInAPresentation
        {
            set { m_isInPresentation = value; }
            get { return m_isInPresentation; }
        }

        public Presentation CurrentPresentation
        {
            get { return m_presentation; }
        }
        public Presentation StartNewPresentation()
        {
            // Set before the manager call and left true even when the start returns null.
            m_isPresenter = true;
            Presentation pres = PresentationManager.Instance.StartPresentation(this);

            // On failure the kept presentation and the in-presentation flag are left as they were.
            if (pres == null)
            {
                return null;
            }

            m_presentation = pres;
            m_isInPresentation = true;

            return pres;
        }
        public void LeavePresentation()
        {
            IsInAPresentation = false;
            m_presentation.UserLeave(m_id);
            m_presentation = null;
        }
    }
}
