/*
 * Keeps a named set of clients keyed by connection id and sends a message to each through the
 * connection that client was created with.
 */
using System.Collections.Generic;

using SignalR;

namespace Velvario.Web 
{
	public class PresentationGroup
	{
		private IConnection m_connection;
		
		#region Construction
        public PresentationGroup(IConnection i_connection, string i_name)
		{
			this.m_connection = i_connection;
			this.Name = i_name;
			this.Clients = new Dictionary<string, Client>();			
		}
		#endregion

		#region Routers

        public string Name { get; private set; }

        public Dictionary<string, Client> Clients { get; private set; }

		public void Send(string message)
		{
			foreach (var client in this.Clients.Keys)
			{
				this.Clients[client].Send(message);
			}
		}

        /// <summary>
        /// Afterwards Clients is null, so Send or a Clients lookup on this group throws;
        /// PresentationConnection removes the group from its dictionary right after this call.
        /// </summary>
        public void RemoveClients()
        {
            this.Clients = null;
        }
		#endregion

		
	}

	public class Client
	{
		#region Construction 

		private IConnection m_connection;		
		public Client(IConnection i_connection, string id)
		{
			this.m_connection = i_connection;
			this.Id = id;
		}

		public string Id { get; private set; }

		#endregion

		#region Operations

		public void Send(string message)
		{
			m_connection.Send(this.Id, message);
		}

		#endregion
	}

}
