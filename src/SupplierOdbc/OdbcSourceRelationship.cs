/*
 * Copies one catalog manufacturer part and one of its supplier parts into the host's supplier
 * relationship object, tagged with the source guid it came from. Documents and parameters come
 * from the manufacturer part; supplier name, part number, currency, price breaks and stock come
 * from the supplier part, and lists that are missing are skipped. It also advertises the extended
 * relationship service that exposes the last-updated value.
 */
using System.Runtime.InteropServices;
using CCO;
using PartCatalog.Contracts.Data;
using SCH;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SupplierOdbc
{
	public class OdbcSourceRelationship : SupplierSourceRelationship, ISupplierSourceRelationship2
	{
		public string LastUpdated { get; set; }

		public OdbcSourceRelationship(ManufacturerPart manufacturerPart, SupplierPart supplierPart, string providerGuid)
		{
			ProviderName = OdbcSupplier.SupplierName;
			ProviderGUID = providerGuid;

			PartId = manufacturerPart.PartId;
			ManufacturerName = manufacturerPart.ManufacturerName;
			ManufacturerPartNumber = manufacturerPart.Mpn;
			Description = manufacturerPart.Description;
			ProductPhotoURL = manufacturerPart.ProductPhotoUrl;
			LastUpdated = supplierPart.LastUpdated;

			if (manufacturerPart.SupportingDocuments != null)
			{
				SupportingDocuments.AddRange(manufacturerPart.SupportingDocuments);
			}

			if (manufacturerPart.Parameters != null)
			{
				Parameters.AddRange(manufacturerPart.Parameters.Select(p => new KeyValuePair<string, string>(p.Name, p.Value)));
			}

			if (supplierPart != null)
			{
				SupplierName = supplierPart.SupplierName;
				SupplierPartNumber = supplierPart.Sku;

				if (supplierPart.PriceItems != null)
				{
					Currency = supplierPart.Currency;
					// Each price is formatted with the invariant culture to at most four decimals,
					// dropping trailing zeros, so 1.2500 becomes "1.25" and 0.123456 becomes
					// "0.1235".
					Pricing.AddRange(supplierPart.PriceItems.Select(p =>
						new KeyValuePair<int, string>(p.BreakQuantity, p.Price.ToString("0.####", CultureInfo.InvariantCulture))
					));
				}

				if (supplierPart.StockItems != null)
				{
					Availability.AddRange(supplierPart.StockItems.Select(i => new KeyValuePair<string, int>(i.LocationName, Convert.ToInt32(i.Quantity))));
					// Stock on hand is the sum over all locations, e.g. 10 and 5 give 15.
					QuantityOnHand = Availability.Select(a => a.Value).Sum();
				}
			}
		}

		public override string SupplierSource
		{
			get { return SupplierName; }
		}

		[DispId(514748)]
		public string GetState_LastUpdated()
		{
			return LastUpdated;
		}

		protected override bool SupportsServiceImpl(string argServiceName)
		{
			return base.SupportsServiceImpl(argServiceName) || argServiceName == "SupplierSourceRelationship2";
		}
	}
}
