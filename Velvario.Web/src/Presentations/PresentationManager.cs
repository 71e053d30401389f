/*
 * Tracks presentations and users for the whole application through one shared instance.
 * StartPresentation creates a Presentation and files it under the last segment of its URL, the
 * form PresentationUrlFactory builds as a Presentation query value. Lookups, removal and user
 * queries lock the collection they touch. NewSeedValue produces codes of three letters and four
 * digits from a shared seed.
 */
using Velvario.Web;
using Velvario.MPPPCL.Mpp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
namespace Velvario.Web.Presentations
{
	public class PresentationManager
	{
		private static int m_activePresentations = 0;
		private static int m_connectedUsers = 0;
		private static PresentationManager m_this = null;
		private SortedList<string,Presentation> m_presentations;
		private SortedList<string,User> m_presenters;
		private Dictionary<string, User> m_users;
		private static string m_presentationSeed = "AAA0000";
		private static readonly object m_seedLock = new object();
		private PresentationManager()
		{
			m_presentations = new SortedList<string,Presentation>();
			m_presenters = new SortedList<string, User>();
			m_users = new Dictionary<string,User>();
		}

		/// <summary>
		/// Created on first access and returned on every later one.
		/// </summary>
		public static PresentationManager Instance
		{
			get
			{
				if (m_this != null)
				{
					return m_this;
				}
				m_this = new PresentationManager();
				return m_this;
			}
		}

        #region SignalR Propertys
        
        public Dictionary<string, PresentationGroup> Routers { get; set; }

        #endregion

        public Presentation StartPresentation(User i_user) 
		{
			// A user already in a presentation gets that one back and nothing new is filed.
			if (i_user.IsInAPresentation)
				return i_user.CurrentPresentation;

			Presentation result = new Presentation(i_user);
			lock (m_presentations)
			{
				// The key is the text after the last '=', or the whole URL when it has none;
				// SortedList.Add throws if the key already exists.
				m_presentations.Add(
					result.PresentationUrl.Substring(result.PresentationUrl.LastIndexOf('=') + 1),
					result
				);
			}
			// Needs a current HTTP request with session state; Language stays null when the
			// session holds no language.
			Lang lang = System.Web.HttpContext.Current.Session["language"] as Lang;
			result.Language = lang;
			return result;
		}

		public bool HasPresentation(string i_name)
		{
			lock (m_presentations)
				return m_presentations.Keys.Contains<string>(i_name); 
		}

		public Presentation GetPresentation(string i_name)
		{
			lock (m_presentations)
			{
				// Calling HasPresentation while holding this lock is allowed because the same
				// thread may re-enter a lock.
				if (HasPresentation(i_name))
					return m_presentations[i_name];
				return null;
			}
		}

		public void RemovePresentation(string i_name)
		{
			lock (m_presentations)
			{
				if(HasPresentation(i_name))
					m_presentations.Remove(i_name);
			}
		}

		public string NewSeedValue
		{
			get 
			{
                string result = "";
				Random random;
				int prefix;
				int sufix;
				lock (m_seedLock)
				{
					random = new Random();
					// Random.Next excludes its upper bound, so prefix is 1 or 2 and the suffix
					// runs from 1234 to 7890. From "AAA0000", prefix 1 gives "BAA" and suffix 4000
					// gives "BAA4000"; a following call with prefix 2 gives "BBA" plus a new
					// suffix.
					prefix = random.Next(1, 3);
					sufix = random.Next(1234,7891);
					m_presentationSeed = GetPrefix(m_presentationSeed,prefix) + sufix.ToString();
					result = m_presentationSeed;
				}
				return result;
			}
		}
		#region Users

		public bool HasUser(string i_id)
		{
			lock (m_users)
				return m_users.Keys.Contains<string>(i_id);
		}

		public void AddUser(User i_user)
		{
			// Dictionary.Add throws when the GuId is already registered.
			lock (m_users)
				m_users.Add(i_user.GuId, i_user );
		}

		public User GetUser(string i_id)
		{
			lock (m_users)
			{
				if (HasUser(i_id))
					return m_users[i_id];

				return null;
			}
		}
		#endregion

		/// <summary>
		/// For prefix 1 or 2, advances the character at position prefix - 1 and returns only the
		/// first three characters; a character below code 90 is incremented and any other becomes
		/// 65, so 'Z' wraps to 'A'.
		/// </summary>
		private string GetPrefix(string original, int prefix) 
		{
            string result = "";
			char a;
			switch (prefix)
			{
				case 1:
					a = original[0];
					if (a < (char)90)
						a++;
					else
						a = (char)65;
					result = a.ToString() + original.Substring(1, 2);
					break;
				case 2:
					a = original[1];
					if (a < (char)90)
						a++;
					else
						a = (char)65;
					result = original[0].ToString() + a.ToString() + original[2].ToString();
					break;
				case 3:
					a = original[2];
					if (a < (char)90)
						a++;
					else
						a = (char)65;
					result = original.Substring(0, 1) + a.ToString();
					break;
			}
			return result;
		}
	}


	public class PresentationUrlFactory 
	{

        /// <summary>
        /// The text after '=' is a new GUID, the part StartPresentation keys the presentation on.
        /// </summary>
        public static string GetUrlFromUrl(string i_url)
        {
            
			string str2 = i_url + "?Presentation=" + NewPresentationGUID;
            return str2;
        }

        public static string GetUrlFromUrl(string i_url, string i_uid)
        {
            string str2 = i_url + "?Presentation=" + i_uid;
            return str2;
        }

        public static String NewPresentationGUID
        {
            get
            {
                return System.Guid.NewGuid().ToString();
            }
        }
    }
}
