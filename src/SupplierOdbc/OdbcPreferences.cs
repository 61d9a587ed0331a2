/*
 * Supplies the session handle and part catalog address, both read from the server manager's
 * enterprise vault on first access. Load replaces the two lazy holders, so each Load drops any
 * cached values and the next read asks the vault again. Loading from a string and saving do
 * nothing.
 */
using System;
using System.Collections.Concurrent;
using DXP;
using EDP;
using SupplierPreferences;

namespace SupplierOdbc
{
	public class OdbcPreferences : SupplierPreferences.SupplierPreferences
	{
		public OdbcPreferences(IClient client, string serverName = null, string oldSettingsPath = null)
			: base(client, serverName, oldSettingsPath)
		{
		}

		public string SessionId
		{
			get { return sessionIdFactory.Value; }
		}

		public string PartCatalogUrl
		{
			get { return partCatalogUrlFactory.Value; }
		}

		public override string GetSupplierName()
		{
			return OdbcSupplier.SupplierName;
		}

		public override void Load(string path = default(string))
		{
			sessionIdFactory = new Lazy<string>(GetSessionId);
			partCatalogUrlFactory = new Lazy<string>(GetPartCatalogUrl);
		}

		public override void LoadFromString(string data)
		{
		}

		public override void Save()
		{
		}

		private string GetSessionId()
		{
			var manager = Utils.GetDXPServerManager();
			var vault = IEDMS_DXPServerManagerHelper.GetEnterpriseVault(manager);
			return vault.GetSessionHandle();
		}

		private string GetPartCatalogUrl()
		{
			var manager = Utils.GetDXPServerManager();
			var vault = IEDMS_DXPServerManagerHelper.GetEnterpriseVault(manager);
			return vault.GetCatalogURL();
		}

		/// <summary>
		/// Until Load runs, these defaults make SessionId and PartCatalogUrl return empty strings.
		/// </summary>
		private Lazy<string> sessionIdFactory = new Lazy<string>(() => string.Empty);
		private Lazy<string> partCatalogUrlFactory = new Lazy<string>(() => string.Empty);
	}
}
