/*
 * Runs the three catalog searches the host asks for, by supplier part number, manufacturer part
 * number and keyword, against the part catalog service. Each call opens a fresh client at the
 * address from the shared preferences and sends the session handle with a request carrying the
 * base include options plus one source filter. Each supplier part that is turned into a source
 * relationship is reported to the host under the call's handle as it is built and is also
 * returned. Exceptions are caught, reported as a search error together with completion, and give
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PartCatalog.Contracts.Data;
using SCH;
using CCO;
using EDP;

namespace SupplierOdbc
{
    class OdbcSupplierSearchHandler : SupplierSearchHandler
    {
        public OdbcSupplierSearchHandler(string argSupplierName, OdbcPreferences preferences) : base(argSupplierName)
        {
            this.preferences = preferences;
        }

        /// <summary>
        /// Limits the search to the one source named in the input; only the first supplier part of
        /// the first manufacturer part in the matching response is reported and returned.
        /// </summary>
        public override ISupplierSourceRelationship SearchBySupplierPartNumber(string argSupplierPartNumber, DXP.ITransportSet argSkipOptions, uint argHandle)
        {
            try
            {
                string providerGuid;
                string supplierPartNumber;
                // Input that does not split into exactly two pieces ends the search with
                // completion reported and no result.
                if (!TryParseSupplierPartNumber(argSupplierPartNumber, out providerGuid, out supplierPartNumber))
                {
                    ReportSearchCompleted(argHandle, true);
                    return null;
                }
                using (var proxy = new PartCatalogClient(preferences.PartCatalogUrl))
                {
                    List<string> opts = new List<string>(options);
                    // Copying options first leaves the shared list unchanged between calls.
                    opts.Add("PartSourceGuid=" + providerGuid);

                    var request = new PartSearchRequest
                    {
                        SearchValue = supplierPartNumber,
                        FilterPartItem = default(FilterPartItem),
                        Options = opts
                    };
                    var responses = proxy.Channel.SearchPartBySupplierPartNumber(preferences.SessionId, request).ToList();
                    // Error messages from all failed responses are joined one per line; any
                    // failure aborts the whole search even when other responses succeeded.
                    var errorMessage = string.Join(Environment.NewLine,
                                                   responses.Where(r => !r.IsSuccess).Select(r => r.ErrorMessage));

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ReportSearchError(errorMessage, argHandle);
                        ReportSearchCompleted(argHandle, true);
                        return null;
                    }

                    // Responses are matched to the requested source by guid ignoring case, so "AB"
                    // matches "ab"; responses for other sources are ignored.
                    var selectedResponse = responses.FirstOrDefault(r => string.Equals(r.PartSourceGuid, providerGuid, StringComparison.OrdinalIgnoreCase));
                    if (selectedResponse != null)
                    {
                        var manufacturerPart = selectedResponse.ManufacturerParts.FirstOrDefault();
                        if (manufacturerPart != null && manufacturerPart.SupplierParts != null)
                        {
                            var supplierPart = manufacturerPart.SupplierParts.FirstOrDefault();
                            if (supplierPart != null)
                            {
                                var rel = new OdbcSourceRelationship(manufacturerPart, supplierPart, selectedResponse.PartSourceGuid);
                                ReportSearchResult(rel, argHandle);
                                ReportSearchCompleted(argHandle, true);
                                return rel;
                            }
                        }
                        // Missing manufacturer or supplier parts, like a missing matching response
                        // below, end with completion reported and null returned.
                        ReportSearchCompleted(argHandle, true);
                        return null;
                    }
                    ReportSearchCompleted(argHandle, true);
                    return null;
                }
            }
            catch (Exception ex)
            {
                ReportSearchError(ex.Message, argHandle);
                ReportSearchCompleted(argHandle, true);
                return null;
            }
        }

        public override ISupplierSearchResults SearchByManufacturerPartNumber(string argManufacturerPartNumber, uint argHandle)
        {
            try
            {
                using (var proxy = new PartCatalogClient(preferences.PartCatalogUrl))
                {
                    List<string> opts = new List<string>(options);
                    // Filters by a source type instead of one guid; each response then carries its
                    // own source guid, which is stored on the relationships built from it.
                    opts.Add("PartSourceType=2");

                    var request = new PartSearchRequest
                    {
                        Options = opts,
                        SearchValue = argManufacturerPartNumber
                    };

                    var responses = proxy.Channel.SearchPartByManufacturerPartNumber(preferences.SessionId, request).ToList();
                    var errorMessage = string.Join(Environment.NewLine,
                                                   responses.Where(r => !r.IsSuccess).Select(r => r.ErrorMessage));
                    // As in the supplier part search, any failed response stops the search with no
                    // results.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ReportSearchError(errorMessage, argHandle);
                        ReportSearchCompleted(argHandle, true);
                        return null;
                    }
                    ISupplierSearchResults results = new SupplierSearchResults();
                    // Every supplier part of every manufacturer part becomes its own relationship;
                    // manufacturer parts without supplier parts add nothing.
                    foreach (var response in responses)
                    {
                        foreach (var mfgPart in response.ManufacturerParts)
                        {
                            if (mfgPart.SupplierParts != null)
                            {
                                foreach (var part in mfgPart.SupplierParts)
                                {
                                    var rel = new OdbcSourceRelationship(mfgPart, part, response.PartSourceGuid);
                                    ReportSearchResult(rel, argHandle);
                                    results.Add(rel);
                                }
                            }
                        }
                    }
                    ReportSearchCompleted(argHandle, true);
                    return results;
                }
            }
            catch (Exception ex)
            {
                ReportSearchError(ex.Message, argHandle);
                ReportSearchCompleted(argHandle, true);
                return null;
            }
        }

        /// <summary>
        /// argRecordCount and argStartRecord become the request's page size and offset.
        /// </summary>
        public override ISupplierSearchResults SearchByKeyword(string argKeywords, int argRecordCount, int argStartRecord, DXP.ITransportSet argSearchFilters, object argCategory, object argParametricFilters, uint argHandle)
        {
            try
            {
                List<string> opts = new List<string>(options);
                opts.Add("PartSourceType=2");
                // Tick count taken before the request and later passed to the statistics report.
                int startTickCount = Environment.TickCount;
                using (var proxy = new PartCatalogClient(preferences.PartCatalogUrl))
                {
                    var request = new PartSearchRequest
                    {
                        SearchValue = argKeywords,
                        PageSize = argRecordCount,
                        FilterPartItem = default(FilterPartItem),
                        Offset = argStartRecord,
                        Options = opts
                    };

                    var responses = proxy.Channel.SearchPartByKeyWord(preferences.SessionId, request).ToList();
                    var errorMessage = string.Join(Environment.NewLine, responses.Where(r => !r.IsSuccess).Select(r => r.ErrorMessage));

                    // Unlike the other two searches, failures are reported but the successful
                    // responses are still used.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        ReportSearchError(errorMessage, argHandle);
                        responses = responses.Where(r => r.IsSuccess).ToList();
                    }

                    // totalNumber adds up each response's total match count, e.g. 40 and 12 give
                    // 52, while the result count covers only the parts returned for this page.
                    long totalNumber = 0;
                    ISupplierSearchResults results = new SupplierSearchResults();
                    foreach (var response in responses)
                    {
                        totalNumber += response.TotalNumber;
                        foreach (var mfgPart in response.ManufacturerParts)
                        {
                            if (mfgPart.SupplierParts != null)
                            {
                                foreach (var part in mfgPart.SupplierParts)
                                {
                                    var rel = new OdbcSourceRelationship(mfgPart, part, response.PartSourceGuid);
                                    ReportSearchResult(rel, argHandle);
                                    results.Add(rel);
                                }
                            }
                        }
                    }
                    var stats = new SupplierSearchStatistics(SupplierName);
                    stats.SetState_SearchResultCount(Convert.ToInt32(results.GetCount()));
                    stats.SetState_RecordCount(Convert.ToInt32(totalNumber));

                    // This search ends with statistics and an end-of-keyword-search report instead
                    // of a completion report.
                    ReportSearchStatistics(stats, (uint)startTickCount, argHandle);
                    ReportEndSearchByKeyWord(argHandle);
                    return results;
                }
            }
            catch (Exception ex)
            {
                ReportSearchError(ex.Message, argHandle);
                ReportSearchCompleted(argHandle, true);
                return null;
            }
        }

        private bool TryParseSupplierPartNumber(string sourceNumber, out string providerGuid, out string supplierPartNumber)
        {
            providerGuid = string.Empty;
            supplierPartNumber = string.Empty;
            // The input is split by the EDP de-escaping helper; the first of exactly two pieces is
            // taken as the part source guid and the second as the supplier part number.
            var list = EDP.Utils.DeEscapingStrings(sourceNumber).ToList();
            if (list.Count == 2)
            {
                providerGuid = list[0];
                supplierPartNumber = list[1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Base options sent with every request, asking for manufacturer parts, documents and
        /// parameters, and supplier parts with parameters, prices and stock.
        /// </summary>
        private readonly List<string> options = new List<string>()
            {
                "IncludeManufacturerParts",
                "IncludeManufactureDocuments",
                "IncludeManufactureParameters",
                "IncludeSupplierParts",
                "IncludeSupplierParameters",
                "IncludeSupplierPrices",
                "IncludeSupplierStocks"
            };

        private readonly OdbcPreferences preferences;
    }
}
