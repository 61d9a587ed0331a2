/*
 * Stand-in for the part catalog service's contracts: the search operations and the data they
 * carry, one response per selected part source.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using PartCatalog.Contracts.Data;

namespace PartCatalog.Contracts
{
	[ServiceContract]
	public interface IPartCatalogService
	{
		[OperationContract]
		List<PartSearchResponse> SearchPartBySupplierPartNumber(string sessionId, PartSearchRequest request);

		[OperationContract]
		List<PartSearchResponse> SearchPartByManufacturerPartNumber(string sessionId, PartSearchRequest request);

		[OperationContract]
		List<PartSearchResponse> SearchPartByKeyWord(string sessionId, PartSearchRequest request);
	}
}

namespace PartCatalog.Contracts.Data
{
	[DataContract]
	public class PartSearchRequest
	{
		[DataMember] public string SearchValue { get; set; }
		[DataMember] public FilterPartItem FilterPartItem { get; set; }
		[DataMember] public List<string> Options { get; set; }
		[DataMember] public int PageSize { get; set; }
		[DataMember] public int Offset { get; set; }
	}

	[DataContract]
	public class FilterPartItem
	{
	}

	[DataContract]
	public class PartSearchResponse
	{
		[DataMember] public bool IsSuccess { get; set; }
		[DataMember] public string ErrorMessage { get; set; }
		[DataMember] public string PartSourceGuid { get; set; }
		[DataMember] public List<ManufacturerPart> ManufacturerParts { get; set; }
		[DataMember] public long TotalNumber { get; set; }
	}

	[DataContract]
	public class ManufacturerPart
	{
		[DataMember] public string PartId { get; set; }
		[DataMember] public string ManufacturerName { get; set; }
		[DataMember] public string Mpn { get; set; }
		[DataMember] public string Description { get; set; }
		[DataMember] public string ProductPhotoUrl { get; set; }
		[DataMember] public List<string> SupportingDocuments { get; set; }
		[DataMember] public List<PartParameter> Parameters { get; set; }
		[DataMember] public List<SupplierPart> SupplierParts { get; set; }
	}

	[DataContract]
	public class PartParameter
	{
		[DataMember] public string Name { get; set; }
		[DataMember] public string Value { get; set; }
	}

	[DataContract]
	public class SupplierPart
	{
		[DataMember] public string SupplierName { get; set; }
		[DataMember] public string Sku { get; set; }
		[DataMember] public string LastUpdated { get; set; }
		[DataMember] public string Currency { get; set; }
		[DataMember] public List<PriceItem> PriceItems { get; set; }
		[DataMember] public List<StockItem> StockItems { get; set; }
	}

	[DataContract]
	public class PriceItem
	{
		[DataMember] public int BreakQuantity { get; set; }
		[DataMember] public decimal Price { get; set; }
	}

	[DataContract]
	public class StockItem
	{
		[DataMember] public string LocationName { get; set; }
		[DataMember] public long Quantity { get; set; }
	}
}
