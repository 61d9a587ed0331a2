/*
 * Example host: plays the CAD host's part and no more. It creates the plug-in's entry point,
 * asks it late-bound for the supplier, runs one search and prints every report the search makes.
 */
using System;
using System.Linq;
using System.Reflection;
using CCO;
using SCH;

namespace Example
{
	/// <summary>
	/// Writes every report the search handler makes to the console. The handle arguments are not
	/// used, so reports from different searches look the same.
	/// </summary>
	public class PrintingListener : ISearchListener
	{
		public void SearchResult(ISupplierSourceRelationship relationship, uint handle)
		{
			// The cast relies on the supplier reporting SupplierSourceRelationship objects. Any
			// other ISupplierSourceRelationship would throw InvalidCastException here.
			var r = (SupplierSourceRelationship)relationship;
			Console.WriteLine("result: source {0}, {1} {2} ({3})", r.ProviderGUID, r.ManufacturerName, r.ManufacturerPartNumber, r.Description);
			Console.WriteLine("  supplier {0}, sku {1}, currency {2}", r.SupplierName, r.SupplierPartNumber, r.Currency);
			Console.WriteLine("  prices: {0}", string.Join(", ", r.Pricing.Select(p => p.Key + " @ " + p.Value)));
			Console.WriteLine("  stock: {0}; on hand {1}", string.Join(", ", r.Availability.Select(a => a.Key + " " + a.Value)), r.QuantityOnHand);
			Console.WriteLine("  documents: {0}", string.Join(", ", r.SupportingDocuments));
			Console.WriteLine("  parameters: {0}", string.Join(", ", r.Parameters.Select(p => p.Key + "=" + p.Value)));
			// ISupplierSourceRelationship2 is cast only after SupportsService accepts the name.
			// The base SupplierSourceRelationship accepts only "SupplierSourceRelationship", so a
			// plain result skips this line.
			if (r.SupportsService("SupplierSourceRelationship2"))
			{
				Console.WriteLine("  last updated: {0}", ((ISupplierSourceRelationship2)r).GetState_LastUpdated());
			}
		}

		public void SearchError(string message, uint handle)
		{
			Console.WriteLine("error: {0}", message);
		}

		public void SearchCompleted(uint handle, bool completed)
		{
			Console.WriteLine("completed");
		}

		public void SearchStatistics(SupplierSearchStatistics statistics, uint startTicks, uint handle)
		{
			Console.WriteLine("statistics: {0} results, {1} records", statistics.GetState_SearchResultCount(), statistics.GetState_RecordCount());
		}

		public void EndSearchByKeyWord(uint handle)
		{
			Console.WriteLine("end of keyword search");
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			var entry = new SDKSupplier.SupplierEntry();
			// CreateSupplier is found by name and invoked through reflection, the way the host
			// reaches it late-bound. It gets a DXP.Client, and its result must be a Supplier or
			// the cast throws.
			var supplier = (Supplier)entry.GetType().InvokeMember("CreateSupplier", BindingFlags.InvokeMethod, null, entry, new object[] { new DXP.Client() });
			// A leading "options" shows the options page type and sets the options state to an
			// empty string before searching. The arguments are then shifted, so the search mode is
			// again at args[0].
			if (args.Length > 0 && args[0] == "options")
			{
				Console.WriteLine("options page: {0}", supplier.GetOptionsPage().GetType().FullName);
				supplier.SetState_Options(string.Empty);
				args = args.Skip(1).ToArray();
			}
			var handler = supplier.GetSupplierSearchHandler();
			handler.Listener = new PrintingListener();
			ISupplierSearchResults results;
			// A mode needs a value after it, so fewer than two arguments fall to the usage text.
			// For example, "keyword 0603" has length 2 and runs a keyword search.
			switch (args.Length > 1 ? args[0] : string.Empty)
			{
				case "spn":
					// The value has the form "<guid>|<sku>". This search returns a single
					// relationship or null rather than a result list, so Main returns right after
					// it.
					var relationship = handler.SearchBySupplierPartNumber(args[1], null, 1);
					Console.WriteLine(relationship == null ? "no result" : "1 result");
					return 0;
				case "mpn":
					results = handler.SearchByManufacturerPartNumber(args[1], 2);
					break;
				case "keyword":
					// The optional count defaults to 10 and the start record to 0. A non-numeric
					// count or start makes int.Parse throw FormatException.
					results = handler.SearchByKeyword(args[1], args.Length > 2 ? int.Parse(args[2]) : 10, args.Length > 3 ? int.Parse(args[3]) : 0, null, null, null, 3);
					break;
				default:
					Console.WriteLine("usage: Example.exe [options] spn <guid>|<sku> | mpn <part number> | keyword <words> [count] [start]");
					return 1;
			}
			// A search can return null instead of a list, for example when the catalog cannot be
			// reached, so null is printed as "no results".
			Console.WriteLine(results == null ? "no results" : results.GetCount() + " results");
			return 0;
		}
	}
}
