/*
 * Registers the catalog-backed supplier with the host: it loads preferences on construction,
 * passes them to every search handler it creates, and reloads them whenever options are set.
 */
using System.Net;
using CCO;
using DXP;
using SCH;
using System.Net.Security;

namespace SupplierOdbc
{
	public class OdbcSupplier : Supplier
	{
		public new const string SupplierName = "ODBC";

		public OdbcSupplier(string sourceName, IClient client)
			: base(sourceName)
		{
			preferences = new OdbcPreferences(client);
			preferences.Load();

            // Sets a process-wide HTTPS validation callback that accepts a server certificate only
            // when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback =
            new RemoteCertificateValidationCallback
            (
               (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
            );
		}

		protected override SupplierSearchHandler CreateSupplierSearchHandler()
		{
			return new OdbcSupplierSearchHandler(SourceName(), preferences);
		}

		protected override string DoGetSearchUrl(string partNumber)
		{
			return string.Empty;
		}

		protected override IOptionsPage GetOptionsPageImpl()
		{
			return new OptionsForm();
		}

		protected override void SetState_OptionsImpl(string argValue)
		{
			preferences.Load();
		}

		private readonly OdbcPreferences preferences;
	}
}
