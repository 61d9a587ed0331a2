/*
 * Stand-in for the part catalog service: self-hosts IPartCatalogService over basic HTTP at the
 * vault's catalog address and answers searches from a catalog data file (XML) of part sources.
 * Usage: PartCatalogService.exe <catalog.xml>
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using Altium.SDK;
using EDP;
using PartCatalog.Contracts;
using PartCatalog.Contracts.Data;

namespace PartCatalogService
{
	public class PartSource
	{
		public string Guid { get; set; }
		public string Name { get; set; }
		public int Type { get; set; }
		public bool Offline { get; set; }
		public List<ManufacturerPart> Parts { get; set; }
	}

	public class Catalog
	{
		public List<PartSource> Sources { get; set; }

		public static Catalog Load(string path)
		{
			using (var reader = File.OpenRead(path))
			{
				return (Catalog)new XmlSerializer(typeof(Catalog)).Deserialize(reader);
			}
		}
	}

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class CatalogService : IPartCatalogService
	{
		private readonly Catalog catalog;
		private readonly string sessionHandle;

		public CatalogService(Catalog catalog, string sessionHandle)
		{
			this.catalog = catalog;
			this.sessionHandle = sessionHandle;
		}

		public static ServiceHost Open(Catalog catalog, string sessionHandle, string url)
		{
			var host = new ServiceHost(new CatalogService(catalog, sessionHandle));
			host.AddServiceEndpoint(typeof(IPartCatalogService), BaseClientService<IPartCatalogService>.CreateBasicHttpBinding(url), url);
			host.Open();
			return host;
		}

		public List<PartSearchResponse> SearchPartBySupplierPartNumber(string sessionId, PartSearchRequest request)
		{
			return Search(sessionId, request, parts => parts
				.Where(p => p.SupplierParts != null && p.SupplierParts.Any(s => Same(s.Sku, request.SearchValue)))
				.Select(p => new ManufacturerPart
				{
					PartId = p.PartId,
					ManufacturerName = p.ManufacturerName,
					Mpn = p.Mpn,
					Description = p.Description,
					ProductPhotoUrl = p.ProductPhotoUrl,
					SupportingDocuments = p.SupportingDocuments,
					Parameters = p.Parameters,
					SupplierParts = p.SupplierParts.Where(s => Same(s.Sku, request.SearchValue)).ToList()
				}));
		}

		public List<PartSearchResponse> SearchPartByManufacturerPartNumber(string sessionId, PartSearchRequest request)
		{
			return Search(sessionId, request, parts => parts.Where(p => Same(p.Mpn, request.SearchValue)));
		}

		public List<PartSearchResponse> SearchPartByKeyWord(string sessionId, PartSearchRequest request)
		{
			var words = request.SearchValue.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			return Search(sessionId, request, parts => parts.Where(p => words.All(w =>
				new[] { p.Mpn, p.ManufacturerName, p.Description }
					.Concat((p.Parameters ?? new List<PartParameter>()).Select(v => v.Value))
					.Any(text => text != null && text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))), true);
		}

		private List<PartSearchResponse> Search(string sessionId, PartSearchRequest request, Func<List<ManufacturerPart>, IEnumerable<ManufacturerPart>> match, bool paged = false)
		{
			var guid = Option(request.Options, "PartSourceGuid=");
			var type = Option(request.Options, "PartSourceType=");
			var responses = new List<PartSearchResponse>();
			foreach (var source in catalog.Sources.Where(s => (guid == null || Same(s.Guid, guid)) && (type == null || s.Type.ToString() == type)))
			{
				var response = new PartSearchResponse { PartSourceGuid = source.Guid, ManufacturerParts = new List<ManufacturerPart>() };
				if (sessionId != sessionHandle)
				{
					response.ErrorMessage = "Session handle is not valid for part source " + source.Name + ".";
				}
				else if (source.Offline)
				{
					response.ErrorMessage = "Part source " + source.Name + " is offline.";
				}
				else
				{
					var matches = match(source.Parts).ToList();
					response.IsSuccess = true;
					response.TotalNumber = matches.Count;
					response.ManufacturerParts = paged ? matches.Skip(request.Offset).Take(request.PageSize).ToList() : matches;
				}
				responses.Add(response);
			}
			return responses;
		}

		private static string Option(List<string> options, string prefix)
		{
			var option = options.FirstOrDefault(o => o.StartsWith(prefix, StringComparison.Ordinal));
			return option == null ? null : option.Substring(prefix.Length);
		}

		private static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			var vault = IEDMS_DXPServerManagerHelper.GetEnterpriseVault(Utils.GetDXPServerManager());
			var url = vault.GetCatalogURL();
			CatalogService.Open(Catalog.Load(args[0]), vault.GetSessionHandle(), url);
			Console.WriteLine("Part catalog stand-in listening at {0}; Ctrl+C stops it.", url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
