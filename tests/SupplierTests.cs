/*
 * Drives the supplier as the host starts it, against the catalog stand-in's service hosted in
 * this process on a free loopback port.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using CCO;
using DXP;
using PartCatalogService;
using SCH;
using SDKSupplier;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test. Each test therefore loads its own catalog, hosts its
/// own service and aborts it in Dispose. The environment variables are process-wide, though, and
/// each constructor sets them again.
/// </summary>
public class SupplierTests : IDisposable
{
	/// <summary>
	/// These GUIDs must match the part sources in catalog.xml, because results are checked against
	/// them as ProviderGUID.
	/// </summary>
	const string NorthwindGuid = "6f1c2a4e-7b7d-4c1e-9a55-0d3f1e2a0001";
	const string HarborGuid = "9b2d4f60-1c3e-4a7b-8d21-5e6f7a8b0002";
	const string SharedMpn = "RC0603FR-0710KL";

	/// <summary>
	/// Records every report so tests can check what the handler reported as well as what it
	/// returned. Completed counts the SearchCompleted calls.
	/// </summary>
	class Recorder : ISearchListener
	{
		public readonly List<SupplierSourceRelationship> Results = new List<SupplierSourceRelationship>();
		public readonly List<string> Errors = new List<string>();
		public int Completed;
		public SupplierSearchStatistics Statistics;
		public bool EndOfKeywordSearch;

		public void SearchResult(ISupplierSourceRelationship relationship, uint handle) { Results.Add((SupplierSourceRelationship)relationship); }
		public void SearchError(string message, uint handle) { Errors.Add(message); }
		public void SearchCompleted(uint handle, bool completed) { Completed++; }
		public void SearchStatistics(SupplierSearchStatistics statistics, uint startTicks, uint handle) { Statistics = statistics; }
		public void EndSearchByKeyWord(uint handle) { EndOfKeywordSearch = true; }
	}

	/// <summary>
	/// The hosted service is given this same Catalog object. Tests that edit it change what the
	/// running service answers.
	/// </summary>
	readonly Catalog catalog = Catalog.Load("catalog.xml");
	readonly Recorder reports = new Recorder();
	readonly ServiceHost host;

	public SupplierTests()
	{
		var url = FreeUrl();
		Environment.SetEnvironmentVariable("VAULT_CATALOG_URL", url);
		Environment.SetEnvironmentVariable("VAULT_SESSION_HANDLE", "test-session");
		host = CatalogService.Open(catalog, "test-session", url);
	}

	public void Dispose()
	{
		host.Abort();
	}

	/// <summary>
	/// Port 0 lets the operating system pick a free loopback port. The listener is stopped at once
	/// so the service can bind that port; nothing holds it in between.
	/// </summary>
	static string FreeUrl()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return "http://localhost:" + port + "/PartCatalog";
	}

	static Supplier CreateSupplier()
	{
		return (Supplier)new SupplierEntry().CreateSupplier(new Client());
	}

	/// <summary>
	/// The optional supplier lets a test keep the supplier and call SetState_Options on it later.
	/// Every handler reports to the shared recorder.
	/// </summary>
	SupplierSearchHandler Handler(Supplier supplier = null)
	{
		var handler = (supplier ?? CreateSupplier()).GetSupplierSearchHandler();
		handler.Listener = reports;
		return handler;
	}

	static IEnumerable<SupplierSourceRelationship> Items(ISupplierSearchResults results)
	{
		// Walks the results through GetCount and GetItem, casting each item to the concrete
		// relationship class.
		return Enumerable.Range(0, (int)results.GetCount()).Select(i => (SupplierSourceRelationship)results.GetItem((uint)i));
	}

	[Fact]
	public void CreatedSupplierIsNamedOdbcAndSearchesWithTheVaultSettings()
	{
		var supplier = CreateSupplier();
		Assert.Equal("ODBC", supplier.SourceName());
		Assert.Equal(1u, Handler(supplier).SearchByManufacturerPartNumber("LM358DR", 1).GetCount());
		Assert.Empty(reports.Errors);
	}

	[Fact]
	public void SupplierPartNumberSearchReportsAndReturnsThePartOfTheNamedSource()
	{
		// The SKU is given in lower case but matches case-insensitively. The result carries the
		// catalog's upper-case SKU.
		var relationship = (SupplierSourceRelationship)Handler().SearchBySupplierPartNumber(HarborGuid + "|hb-10k-rl", null, 1);
		Assert.Equal("HB-10K-RL", relationship.SupplierPartNumber);
		Assert.Equal(HarborGuid, relationship.ProviderGUID);
		Assert.Same(relationship, Assert.Single(reports.Results));
		Assert.Equal(1, reports.Completed);
	}

	[Fact]
	public void ManufacturerPartNumberSearchGivesEverySupplierPartOfEveryType2Source()
	{
		// A lower-cased part number still matches. One relationship comes back per supplier part,
		// so one Northwind part and two Harbor parts give three items.
		var results = Handler().SearchByManufacturerPartNumber(SharedMpn.ToLowerInvariant(), 1);
		Assert.Equal(new[] { NorthwindGuid, HarborGuid, HarborGuid }, Items(results).Select(r => r.ProviderGUID));
		Assert.Equal(new[] { "NW-RC0603-10K", "HB-10K-CT", "HB-10K-RL" }, reports.Results.Select(r => r.SupplierPartNumber));
		Assert.Equal(1, reports.Completed);
	}

	[Fact]
	public void KeywordSearchReturnsThePageAndReportsStatisticsWithTheSummedTotal()
	{
		// Record count 1 and start 1 are applied to each source separately, so each source gives
		// at most one part and two come back in all. The record count of 4 is the sources' totals
		// added together. Keyword searches signal EndSearchByKeyWord and statistics rather than
		// completion.
		var results = Handler().SearchByKeyword("0603", 1, 1, null, null, null, 1);
		Assert.Equal(new[] { "GRM188R71H104KA93D", "CRCW060310K0FKEA" }, Items(results).Select(r => r.ManufacturerPartNumber));
		Assert.Equal(2, reports.Statistics.GetState_SearchResultCount());
		Assert.Equal(4, reports.Statistics.GetState_RecordCount());
		Assert.True(reports.EndOfKeywordSearch);
		Assert.Equal(0, reports.Completed);
	}

	[Fact]
	public void SettingTheOptionsStateReloadsTheVaultSettings()
	{
		var supplier = CreateSupplier();
		var handler = Handler(supplier);
		Assert.NotNull(handler.SearchByManufacturerPartNumber("LM358DR", 1));
		// Changing the variable alone does not affect this supplier, which keeps the session it
		// read earlier. Only SetState_Options reloads it. The next search then fails with null and
		// one error report whose text has two lines.
		Environment.SetEnvironmentVariable("VAULT_SESSION_HANDLE", "changed-session");
		Assert.NotNull(handler.SearchByManufacturerPartNumber("LM358DR", 2));
		Assert.Empty(reports.Errors);
		supplier.SetState_Options(string.Empty);
		Assert.Null(handler.SearchByManufacturerPartNumber("LM358DR", 3));
		Assert.Equal(2, reports.Errors.Single().Split('\n').Length);
	}

	[Fact]
	public void ResultCarriesInvariantPricesStockAndLastUpdated()
	{
		var culture = CultureInfo.CurrentCulture;
		// German culture writes decimals with a comma, so "0.1" shows that prices are formatted
		// invariantly. QuantityOnHand 15 is the sum of the stock, 10 at Dallas plus 5 at Leeds.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			var relationship = (SupplierSourceRelationship)Handler().SearchBySupplierPartNumber(NorthwindGuid + "|NW-RC0603-10K", null, 1);
			Assert.Equal(new[] { "1:0.1", "100:0.0123", "1000:0.0085" }, relationship.Pricing.Select(p => p.Key + ":" + p.Value));
			Assert.Equal(new[] { "Dallas:10", "Leeds:5" }, relationship.Availability.Select(a => a.Key + ":" + a.Value));
			Assert.Equal(15, relationship.QuantityOnHand);
			Assert.True(relationship.SupportsService("SupplierSourceRelationship2"));
			Assert.Equal("2026-11-30T08:15:00Z", ((ISupplierSourceRelationship2)relationship).GetState_LastUpdated());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void SupplierPartNumberInputMustSplitIntoTwoPiecesWithEscapedBarsKept()
	{
		// The first input splits into "NW" and "LM358-CUT", and "NW" names no source. The second
		// splits into three pieces. Both give null but still report completion.
		catalog.Sources[0].Parts[2].SupplierParts[0].Sku = "NW|LM358-CUT";
		var handler = Handler();
		Assert.Null(handler.SearchBySupplierPartNumber("NW|LM358-CUT", null, 1));
		Assert.Null(handler.SearchBySupplierPartNumber(NorthwindGuid + "|NW-GRM188-100N|extra", null, 2));
		Assert.Empty(reports.Results);
		Assert.Equal(2, reports.Completed);
		// The verbatim string keeps the backslash, so the escaped bar stays inside the SKU and the
		// input splits into exactly two pieces.
		var relationship = handler.SearchBySupplierPartNumber(NorthwindGuid + @"|NW\|LM358-CUT", null, 3);
		Assert.Equal("LM358DR", ((SupplierSourceRelationship)relationship).ManufacturerPartNumber);
	}

	[Fact]
	public void SearchesWithoutMatchesGiveNoResults()
	{
		var handler = Handler();
		// No match is not an error: the searches give null or an empty list and report no errors.
		// Completion is counted three times because the keyword search does not report it, and the
		// record count is 0.
		Assert.Null(handler.SearchBySupplierPartNumber(NorthwindGuid + "|NO-SUCH-SKU", null, 1));
		Assert.Null(handler.SearchBySupplierPartNumber("00000000-0000-0000-0000-000000000000|NW-LM358DR", null, 2));
		Assert.Equal(0u, handler.SearchByManufacturerPartNumber("NO-SUCH-MPN", 3).GetCount());
		Assert.Equal(0u, handler.SearchByKeyword("0603 amplifier", 10, 0, null, null, null, 4).GetCount());
		Assert.Empty(reports.Results);
		Assert.Empty(reports.Errors);
		Assert.Equal(3, reports.Completed);
		Assert.Equal(0, reports.Statistics.GetState_RecordCount());
	}

	[Fact]
	public void WrongSessionHandleIsReportedByEverySearch()
	{
		// Each search reports exactly one error. The part number searches return null, while the
		// keyword search returns an empty list and signals its end instead of completing.
		Environment.SetEnvironmentVariable("VAULT_SESSION_HANDLE", "wrong-session");
		var handler = Handler();
		Assert.Null(handler.SearchBySupplierPartNumber(NorthwindGuid + "|NW-LM358DR", null, 1));
		Assert.Null(handler.SearchByManufacturerPartNumber("LM358DR", 2));
		Assert.Equal(0u, handler.SearchByKeyword("LM358DR", 10, 0, null, null, null, 3).GetCount());
		Assert.Equal(3, reports.Errors.Count);
		Assert.All(reports.Errors, e => Assert.Contains("Session handle is not valid", e));
		Assert.Equal(2, reports.Completed);
		Assert.True(reports.EndOfKeywordSearch);
	}

	[Fact]
	public void OfflineType2SourceAbortsManufacturerSearchButNotKeywordSearch()
	{
		// With the second source offline, the manufacturer part number search returns null. The
		// keyword search still returns the online source's match, and both searches report the
		// offline message.
		catalog.Sources[1].Offline = true;
		var handler = Handler();
		Assert.Null(handler.SearchByManufacturerPartNumber(SharedMpn, 1));
		Assert.Equal(1, reports.Completed);
		var results = handler.SearchByKeyword(SharedMpn, 10, 0, null, null, null, 2);
		Assert.Equal(NorthwindGuid, Items(results).Single().ProviderGUID);
		Assert.Single(reports.Results);
		Assert.Equal(2, reports.Errors.Count(e => e == "Part source Harbor Electronics is offline."));
		Assert.Equal(1, reports.Statistics.GetState_RecordCount());
	}

	[Fact]
	public void UnreachableCatalogIsReportedWithCompletion()
	{
		// Nothing listens at a fresh free port. All three searches, the keyword search included,
		// return null, report an error and completion, and send no statistics.
		Environment.SetEnvironmentVariable("VAULT_CATALOG_URL", FreeUrl());
		var handler = Handler();
		Assert.Null(handler.SearchBySupplierPartNumber(NorthwindGuid + "|NW-LM358DR", null, 1));
		Assert.Null(handler.SearchByManufacturerPartNumber("LM358DR", 2));
		Assert.Null(handler.SearchByKeyword("LM358DR", 10, 0, null, null, null, 3));
		Assert.Equal(3, reports.Errors.Count);
		Assert.Equal(3, reports.Completed);
		Assert.Null(reports.Statistics);
	}
}
