/*
 * Relays presentation messages over a SignalR persistent connection. Clients send text shaped
 * group~message; the sender is added to that group, then the message part goes to every client in
 * it. Groups live in a static dictionary shared by all connection instances and handed to
 * PresentationManager as Routers, and the accesses here lock that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using SignalR;

using Velvario.Web.Presentations;

namespace Velvario.Web 
{

	public class PresentationConnection : PersistentConnection
	{
        public PresentationConnection()
            :base()
        {
            // The first instance links the manager to the shared group dictionary; later ones skip
            // this.
            if (m_manager == null)
            {
				m_manager = PresentationManager.Instance;
                m_manager.Routers = CurrentGroups;
            }
        }
		private const string kSuccesfulConnection = "SUCCESFULL";
		private static Dictionary<string, PresentationGroup> CurrentGroups = new Dictionary<string,PresentationGroup>();

		private const string kRegister = "REGISTER";
 
		private static PresentationManager m_manager = null; 

		/// <summary>
		/// Método principal que recibe el mensaje y lo reenvía a los participantes correspondientes.
		/// </summary>
		/// <param name="data">Datos en el formato grupo~mensaje</param>
		protected override Task OnReceivedAsync(IRequest request, string connectionId, string data)
		{
			Task task = Task.FromResult(0);
			if(!data.Contains('~'))
				return task;

			// The text before the first '~' names the group; "~hi" registers a group with an empty
			// name and then stops here without sending.
			string groupName = this.GetRegistredGroup(data, connectionId);
			if (groupName == "")
				return task;

			// A REGISTER message, or one with more than one '~', only registers the sender and is
			// answered to it alone.
			if (groupName == kSuccesfulConnection)
			{
				this.Connection.Send(connectionId, "Action SUCCESFULL");
				return task;
			}
			
			lock (CurrentGroups)
			{
				PresentationGroup group;
				if (CurrentGroups.TryGetValue(groupName, out group))
					group.Send(data.Split(new char[] { '~' })[1]);
			}
			// Data containing LEAVE anywhere, group name included, removes the whole group after
			// the message is relayed.
			if (data.Contains("LEAVE"))
			{
                this.RemoveGroup(groupName);
            }

			return task;
		}

        protected void RemoveGroup(string groupName)
        {
            lock (CurrentGroups)
            {
                PresentationGroup pg;
                if (!CurrentGroups.TryGetValue(groupName, out pg))
                    return;
                pg.RemoveClients();
                CurrentGroups.Remove(groupName);
            }
        }

		/// <summary>
		/// Identifica el grupo al que hay que enviar el mensaje, en caso de que el cliente
		/// no esté registrado, lo registra
		/// </summary>
		protected string GetRegistredGroup(string i_data, string clientId) 
		{
			string[] splitted = i_data.Split(new char[]{'~'});
			string groupKey = splitted.First();
			
			lock (CurrentGroups)
			{
				if(!CurrentGroups.ContainsKey(groupKey)){
					CurrentGroups.Add(groupKey, new PresentationGroup(this.Connection,groupKey));
				}

				if (!CurrentGroups[groupKey].Clients.ContainsKey(clientId))
				{
					CurrentGroups[groupKey].Clients.Add(clientId, new Client(this.Connection, clientId));					
				}
			}

			// "g~REGISTER" or "g~a~b" returns the acknowledgement marker; "g~hello" returns "g".
			if (splitted.Length != 2 || splitted[1] == kRegister)
				return kSuccesfulConnection;

			return groupKey;

		}

        /// <summary>
        /// Throws when the text has no '~'; otherwise returns only the part between the first and
        /// second '~'.
        /// </summary>
        protected string TrimmedData(string i_data)
        {
			string result = i_data.Split(new char[] { '~' })[1];
			return result;
        }

	}

}
