/*
 * The proxy server the requests to the sync server go through. It is kept with the add-in settings
 * and saved with them; the proxy dialog edits the instance in place and HttpManager reads it.
 */
using System;
using IXREFEN.ALRAVIA.Shared;

namespace IXREFEN.ALRAVIA
{
	/// <summary>
	/// Proxy settings.
	/// </summary>
	[Serializable]
	public class ProxySettings
	{
		#region Fields

		private bool m_enabled = false;
		private string m_address = "";
		private string m_port = "";
		private bool m_authorizationRequired = false;
		private string m_proxyUserName = "";
		private Password m_proxyPassword = new Password("");

		#endregion

		#region Constructor

		public ProxySettings()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// True, if the requests go through the proxy
		/// </summary>
		public bool Enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		/// <summary>
		/// Proxy host name or address
		/// </summary>
		public string Address
		{
			get { return m_address; }
			set { m_address = value; }
		}

		/// <summary>
		/// Proxy port as entered by the user
		/// </summary>
		public string Port
		{
			get { return m_port; }
			set { m_port = value; }
		}

		/// <summary>
		/// True, if the proxy needs user name and password
		/// </summary>
		public bool AuthorizationRequired
		{
			get { return m_authorizationRequired; }
			set { m_authorizationRequired = value; }
		}

		public string ProxyUserName
		{
			get { return m_proxyUserName; }
			set { m_proxyUserName = value; }
		}

		public Password ProxyPassword
		{
			get { return m_proxyPassword; }
			set { m_proxyPassword = value; }
		}

		#endregion
	}
}
