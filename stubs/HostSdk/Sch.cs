/*
 * Stand-in for the host's SDK: the supplier, search handler and result classes through which the
 * host drives a supplier plug-in. A search handler hands each report on to the listener that the
 * host gives it.
 */
using System.Collections.Generic;
using CCO;
using DXP;

namespace CCO
{
	public interface ISupplierSourceRelationship
	{
	}

	public interface ISupplierSourceRelationship2 : ISupplierSourceRelationship
	{
		string GetState_LastUpdated();
	}

	public interface ISupplierSearchResults
	{
		void Add(ISupplierSourceRelationship relationship);

		uint GetCount();

		ISupplierSourceRelationship GetItem(uint index);
	}
}

namespace SCH
{
	public abstract class Supplier
	{
		private readonly string sourceName;

		protected Supplier(string sourceName)
		{
			this.sourceName = sourceName;
		}

		public string SourceName()
		{
			return sourceName;
		}

		public SupplierSearchHandler GetSupplierSearchHandler()
		{
			return CreateSupplierSearchHandler();
		}

		public string GetSearchUrl(string partNumber)
		{
			return DoGetSearchUrl(partNumber);
		}

		public IOptionsPage GetOptionsPage()
		{
			return GetOptionsPageImpl();
		}

		public void SetState_Options(string argValue)
		{
			SetState_OptionsImpl(argValue);
		}

		protected abstract SupplierSearchHandler CreateSupplierSearchHandler();

		protected abstract string DoGetSearchUrl(string partNumber);

		protected abstract IOptionsPage GetOptionsPageImpl();

		protected abstract void SetState_OptionsImpl(string argValue);
	}

	public interface ISearchListener
	{
		void SearchResult(ISupplierSourceRelationship relationship, uint handle);

		void SearchError(string message, uint handle);

		void SearchCompleted(uint handle, bool completed);

		void SearchStatistics(SupplierSearchStatistics statistics, uint startTicks, uint handle);

		void EndSearchByKeyWord(uint handle);
	}

	public abstract class SupplierSearchHandler
	{
		protected SupplierSearchHandler(string supplierName)
		{
			SupplierName = supplierName;
		}

		public string SupplierName { get; private set; }

		public ISearchListener Listener { get; set; }

		public abstract ISupplierSourceRelationship SearchBySupplierPartNumber(string argSupplierPartNumber, ITransportSet argSkipOptions, uint argHandle);

		public abstract ISupplierSearchResults SearchByManufacturerPartNumber(string argManufacturerPartNumber, uint argHandle);

		public abstract ISupplierSearchResults SearchByKeyword(string argKeywords, int argRecordCount, int argStartRecord, ITransportSet argSearchFilters, object argCategory, object argParametricFilters, uint argHandle);

		protected void ReportSearchResult(ISupplierSourceRelationship relationship, uint handle)
		{
			Listener?.SearchResult(relationship, handle);
		}

		protected void ReportSearchError(string message, uint handle)
		{
			Listener?.SearchError(message, handle);
		}

		protected void ReportSearchCompleted(uint handle, bool completed)
		{
			Listener?.SearchCompleted(handle, completed);
		}

		protected void ReportSearchStatistics(SupplierSearchStatistics statistics, uint startTicks, uint handle)
		{
			Listener?.SearchStatistics(statistics, startTicks, handle);
		}

		protected void ReportEndSearchByKeyWord(uint handle)
		{
			Listener?.EndSearchByKeyWord(handle);
		}
	}

	public class SupplierSourceRelationship : ISupplierSourceRelationship
	{
		public string ProviderName { get; set; }
		public string ProviderGUID { get; set; }
		public string PartId { get; set; }
		public string ManufacturerName { get; set; }
		public string ManufacturerPartNumber { get; set; }
		public string Description { get; set; }
		public string ProductPhotoURL { get; set; }
		public string SupplierName { get; set; }
		public string SupplierPartNumber { get; set; }
		public string Currency { get; set; }
		public int QuantityOnHand { get; set; }
		public List<string> SupportingDocuments { get; } = new List<string>();
		public List<KeyValuePair<string, string>> Parameters { get; } = new List<KeyValuePair<string, string>>();
		public List<KeyValuePair<int, string>> Pricing { get; } = new List<KeyValuePair<int, string>>();
		public List<KeyValuePair<string, int>> Availability { get; } = new List<KeyValuePair<string, int>>();

		public virtual string SupplierSource
		{
			get { return ProviderName; }
		}

		public bool SupportsService(string argServiceName)
		{
			return SupportsServiceImpl(argServiceName);
		}

		protected virtual bool SupportsServiceImpl(string argServiceName)
		{
			return argServiceName == "SupplierSourceRelationship";
		}
	}

	public class SupplierSearchResults : ISupplierSearchResults
	{
		private readonly List<ISupplierSourceRelationship> items = new List<ISupplierSourceRelationship>();

		public void Add(ISupplierSourceRelationship relationship)
		{
			items.Add(relationship);
		}

		public uint GetCount()
		{
			return (uint)items.Count;
		}

		public ISupplierSourceRelationship GetItem(uint index)
		{
			return items[(int)index];
		}
	}

	public class SupplierSearchStatistics
	{
		private int searchResultCount;
		private int recordCount;

		public SupplierSearchStatistics(string supplierName)
		{
		}

		public void SetState_SearchResultCount(int value)
		{
			searchResultCount = value;
		}

		public int GetState_SearchResultCount()
		{
			return searchResultCount;
		}

		public void SetState_RecordCount(int value)
		{
			recordCount = value;
		}

		public int GetState_RecordCount()
		{
			return recordCount;
		}
	}
}
