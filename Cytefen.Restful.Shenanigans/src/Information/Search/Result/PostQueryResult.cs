/*
 * Parses the JSON answer of a search query into nested result objects. ParseJson finds the body
 * under any of three wrappers, then builds relevant results and refiners from it. Every array
 * passes through Results, so the verbose "results" wrapping is unwrapped wherever it appears.
 * Cells and properties become dictionaries of SpKeyValue keyed by their Key, and counts are read
 * through ToInt. An absent PrimaryQueryResult, RelevantResults or RefinementResults becomes an
 * empty result or a null member instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.Result;

/// <summary>
/// The answer of _api/search/postquery: the relevant rows and the refiners.
/// </summary>
[PublicAPI]
public class PostQueryResult
{
    /// <summary>
    /// Null when the reply has no PrimaryQueryResult object.
    /// </summary>
    [CanBeNull]
    public PrimaryQueryResultData? PrimaryQueryResult { get; internal set; }

    /// <summary>
    /// RelevantResults and RefinementResults are each null when the reply's primary result lacks
    /// that object.
    /// </summary>
    public class PrimaryQueryResultData
    {
        [CanBeNull]
        public RelevantResultData? RelevantResults { get; internal set; }

        [CanBeNull]
        public RefinementResultsData? RefinementResults { get; internal set; }
    }

    public class RefinementResultsData
    {
        /// <summary>
        /// Keyed by refiner (managed property) name.
        /// </summary>
        [NotNull]
        public IReadOnlyDictionary<string, RefinerEntry> Refiners { get; internal set; } = new Dictionary<string, RefinerEntry>();
    }

    /// <summary>
    /// Reads the reply as sent with "Accept: application/json;odata=nometadata" (the verbose form's
    /// "postquery" wrapper and "results" arrays are read as well).
    /// </summary>
    [NotNull]
    public static PostQueryResult ParseJson([NotNull] string json)
    {
        if (json == null) throw new ArgumentNullException(nameof(json));

        // Dates stay the ISO text SharePoint sent (018 reads refiner dates in that form).
        var root = JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        // Tries the verbose d.postquery wrapper first, then a bare postquery wrapper, then the
        // root itself as the nometadata body.
        var body = (root["d"]?["postquery"] ?? root["postquery"] ?? root) as JObject;
        var primary = body?["PrimaryQueryResult"] as JObject;
        // A reply without a primary result yields an empty result rather than an error.
        if (primary == null) return new PostQueryResult();

        var relevant = primary["RelevantResults"] as JObject;
        var refinement = primary["RefinementResults"] as JObject;

        // Each row's Cells become a dictionary keyed by cell Key. Refiners without a Name are
        // dropped, and when two share a name the first is kept. Counts go through ToInt, which
        // parses the token's text, so 25 and "25" both give 25, while a missing or non-integer
        // value such as "2.5" gives 0.
        return new PostQueryResult
        {
            PrimaryQueryResult = new PrimaryQueryResultData
            {
                RelevantResults = relevant == null ? null : new RelevantResultData
                {
                    ResultTitle = (string?) relevant["ResultTitle"],
                    ResultTitleUrl = (string?) relevant["ResultTitleUrl"],
                    RowCount = ToInt(relevant["RowCount"]),
                    TotalRows = ToInt(relevant["TotalRows"]),
                    TotalRowsIncludingDuplicates = ToInt(relevant["TotalRowsIncludingDuplicates"]),
                    Properties = ToKeyValues(relevant["Properties"]),
                    Rows = Results(relevant["Table"]?["Rows"]).Select(row => (IReadOnlyDictionary<string, SpKeyValue>) ToKeyValues(row["Cells"])).ToList()
                },
                RefinementResults = refinement == null ? null : new RefinementResultsData
                {
                    Refiners = Results(refinement["Refiners"])
                        .Select(r => new RefinerEntry
                        {
                            Name = (string?) r["Name"],
                            Entries = Results(r["Entries"]).Select(e => new RefinerValue
                            {
                                RefinementCount = ToInt(e["RefinementCount"]),
                                RefinementName = (string?) e["RefinementName"],
                                RefinementToken = (string?) e["RefinementToken"],
                                RefinementValue = (string?) e["RefinementValue"]
                            }).ToList()
                        })
                        .Where(r => r.Name != null)
                        .GroupBy(r => r.Name!)
                        .ToDictionary(g => g.Key, g => g.First())
                }
            }
        };
    }

    /// <summary>
    /// The items of an array, or of the "results" array that verbose JSON wraps it in.
    /// </summary>
    private static IEnumerable<JToken> Results([CanBeNull] JToken? token) =>
        ((token as JObject)?["results"] ?? token) as JArray ?? Enumerable.Empty<JToken>();

    /// <summary>
    /// Builds a fresh dictionary on each call; an absent or non-array token gives an empty one.
    /// </summary>
    private static Dictionary<string, SpKeyValue> ToKeyValues([CanBeNull] JToken? cells)
    {
        var result = new Dictionary<string, SpKeyValue>();
        foreach (var cell in Results(cells))
        {
            var key = (string?) cell["Key"];
            // Cells without a Key are skipped, and a repeated Key overwrites the earlier cell, so
            // the last one wins.
            if (key == null) continue;
            result[key] = new SpKeyValue { Key = key, Value = (string?) cell["Value"], ValueType = (string?) cell["ValueType"] };
        }

        return result;
    }

    /// <summary>
    /// Counts come as numbers, or as text in refiner entries.
    /// </summary>
    private static int ToInt([CanBeNull] JToken? token) =>
        int.TryParse((string?) token, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
}
