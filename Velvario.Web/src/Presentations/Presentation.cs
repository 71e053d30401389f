/*
 * Holds one shared presentation: the presenter's file, URL and key, plus the joined users, each
 * keyed by GuId with a display name. The presenter is entered at construction under the name
 * "Presenter"; joins go through AddUser, leaves through UserLeave, and after StopPresentation
 * every join fails with a localized error.
 */
using Velvario.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
namespace Velvario.Web.Presentations
{
	/// <summary>
	/// Presentaciones
	/// </summary>
    public class Presentation
    {
		protected readonly string m_presentationUrl;
		protected readonly MPPFile m_file;
		protected readonly string m_presentationKey;
		protected readonly string m_password;
		/// <summary>
		/// Usuarios suscritos en la presentación, el Id es igual al identificador de la conexion
		/// </summary>
		protected Dictionary<string, User> m_users;
		protected Dictionary<string, string> m_userNames;
		protected User m_presenter;
		protected bool m_isStoped;

		public Presentation(User i_user)
		{
			m_file = i_user.CurrentFile;
			m_presentationKey = i_user.GuId;
			m_presentationUrl = i_user.PresentationProposedUrl;
			m_password = "";
			m_presenter = i_user;
			m_users = new Dictionary<string, User>();
			m_userNames = new Dictionary<string, string>();
			m_userNames.Add(i_user.GuId, "Presenter");
			m_users.Add(i_user.GuId,m_presenter);
		}

		/// <summary>
		/// Set by PresentationManager.StartPresentation after construction; error messages are
		/// looked up in it.
		/// </summary>
		public Lang Language { get;set; }

		public string Id
		{
			get
			{
				return m_presentationKey;
			}
		}

		/// <summary>
		/// An empty packet means success. A name already held by another GuId is refused; a GuId
		/// already present keeps its entry and only its name changes, so joining twice with a new
		/// name renames the user.
		/// </summary>
		public Packet AddUser(string i_userName, User i_user)
		{
			Packet packet = new Packet();
			if (m_isStoped)
			{
				packet.Error = true;
				packet.ErrorMessage = Utils.LangValue(this.Language,"kShare_closedPresentationMessage");
				return packet;
			}

			// Both this and UserLeave lock m_users before m_userNames, keeping one order for the
			// two locks.
			lock (m_users)
			{
				lock (m_userNames)
				{
					if (m_userNames.Any(item => item.Value == i_userName && item.Key != i_user.GuId))
					{
						packet.Error = true;
						packet.ErrorMessage = Utils.LangValue(this.Language,"kShare_userNameIsUsedMessage");
						return packet;
					}
					else if (m_users.Keys.Contains<string>(i_user.GuId))
					{
						m_userNames[i_user.GuId] = i_userName;
						return packet;
					}
					this.m_userNames.Add(i_user.GuId, i_userName);
					this.m_users.Add(i_user.GuId, i_user);
				}
				return packet;
			}
		}

		public bool IsPresenter(string id)
		{
			return m_presenter.GuId == id;
		}


		/// <summary>
		/// Dirección donde se puede consultar esta presentación.
		/// </summary>
		public string PresentationUrl
		{
			get { return this.m_presentationUrl; }
		}

		public MPPFile MppFile
		{
			get { return this.m_file; }
		}

		public List<string> UserList
		{
			get
			{
				// Names containing "presenter" in any letter case are left out, which drops the
				// presenter's own entry and any user who chose such a name.
				return this.m_userNames.Values.Where(item => !item.ToLower().Contains("presenter")).ToList<string>();
			}
		}

		#region Instance Methods

		#region Users

		#region User Leave

		public void UserLeave(string user_id)
		{
			lock (m_users)
			{
				lock (m_userNames)
				{
					this.m_userNames.Remove(user_id);
					this.m_users.Remove(user_id);
				}
			}
		}

		#endregion // User Leave
		#endregion // Users

		#region Stop

		public void StopPresentation()
		{
			this.m_isStoped = true;
		}
		#endregion // Stop

		#endregion // Instance Methods

	}
}
