/*
 * Stand-in for the host's SDK: the client, options page, server manager and enterprise vault
 * that the supplier plug-in asks for. The vault reads its session handle and part catalog address
 * from two environment settings at each call.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DXP
{
	public interface IClient
	{
	}

	public class Client : IClient
	{
	}

	public interface ITransportSet
	{
	}

	public interface IOptionsPage
	{
	}

	public class OptionsForm : IOptionsPage
	{
	}
}

namespace EDP
{
	public static class Utils
	{
		public static object GetDXPServerManager()
		{
			return new object();
		}

		public static IEnumerable<string> DeEscapingStrings(string escaped)
		{
			var piece = new StringBuilder();
			for (int i = 0; i < escaped.Length; i++)
			{
				if (escaped[i] == '\\' && i + 1 < escaped.Length)
				{
					piece.Append(escaped[++i]);
				}
				else if (escaped[i] == '|')
				{
					yield return piece.ToString();
					piece.Clear();
				}
				else
				{
					piece.Append(escaped[i]);
				}
			}
			yield return piece.ToString();
		}
	}

	public static class IEDMS_DXPServerManagerHelper
	{
		public static EnterpriseVault GetEnterpriseVault(object manager)
		{
			return new EnterpriseVault();
		}
	}

	public class EnterpriseVault
	{
		public string GetSessionHandle()
		{
			return Environment.GetEnvironmentVariable("VAULT_SESSION_HANDLE") ?? "local-session";
		}

		public string GetCatalogURL()
		{
			return Environment.GetEnvironmentVariable("VAULT_CATALOG_URL") ?? "http://localhost:8733/PartCatalog";
		}
	}
}

namespace SupplierPreferences
{
	public abstract class SupplierPreferences
	{
		protected SupplierPreferences(DXP.IClient client, string serverName, string oldSettingsPath)
		{
		}

		public abstract string GetSupplierName();

		public abstract void Load(string path = default(string));

		public abstract void LoadFromString(string data);

		public abstract void Save();
	}
}
