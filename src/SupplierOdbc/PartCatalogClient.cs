/*
 * WCF client for the part catalog service, using a basic HTTP binding built from the given
 * address.
 */
using Altium.SDK;
using PartCatalog.Contracts;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SupplierOdbc
{
	internal class PartCatalogClient : BaseClientService<IPartCatalogService>
	{
		public PartCatalogClient(string urlAddress) :
			base(urlAddress, CreateBasicHttpBinding(urlAddress))
		{
		}
	}
}
