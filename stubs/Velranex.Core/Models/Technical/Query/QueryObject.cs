// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Collections;
using System.Globalization;
using Velranex.Core.Models.Language;

namespace Velranex.Core.Models.Technical.Query;

/// <summary>
/// A query of the model API: filters (all must match; a multi-filter matches when any of its properties does),
/// a sorting, an offset and a limit. The in-memory backend evaluates it over its entries.
/// </summary>
public class QueryObject
{
    private readonly List<(Dictionary<string, FilterType> Properties, object? Value)> filters = new();
    private string? sortColumn;
    private bool sortDescending;
    private int? offset;
    private int? limit;

    public QueryObject AddLimit(int limit)
    {
        this.limit = limit;
        return this;
    }

    public QueryObject AddFilter(string property, object? value, FilterType filterType = FilterType.Equal) =>
        AddMultiFilter(new Dictionary<string, FilterType> { { property, filterType } }, value);

    public QueryObject AddMultiFilter(Dictionary<string, FilterType> properties, object? value)
    {
        filters.Add((properties, value));
        return this;
    }

    /// <summary>The query of a data grid: each column filter is Contains on its column's property.</summary>
    public static QueryObject FromBasicParts(Dictionary<string, IEnumerable<(string, string)>>? filters,
        (string, string)? sorting = null, int? offset = null, int? limit = null)
    {
        var query = new QueryObject { offset = offset, limit = limit };
        foreach (var (property, values) in filters ?? new())
        foreach (var (value, _) in values.Where(v => !string.IsNullOrEmpty(v.Item1)))
            query.AddFilter(property, value, FilterType.Contains);

        if (sorting is var (column, direction) && !string.IsNullOrEmpty(column))
        {
            query.sortColumn = column;
            query.sortDescending = direction == "Descending";
        }
        return query;
    }

    /// <summary>The entries that pass every filter.</summary>
    public IEnumerable<T> Filter<T>(IEnumerable<T> source) =>
        source.Where(item => filters.All(f => f.Properties.Any(p => Matches(Read(item, p.Key), p.Value, f.Value))));

    /// <summary>Filters, sorts, skips the offset and takes the limit.</summary>
    public IEnumerable<T> Apply<T>(IEnumerable<T> source)
    {
        var result = Filter(source);
        if (sortColumn is not null)
            result = sortDescending
                ? result.OrderByDescending(x => SortKey(Read(x, sortColumn)), Comparer<object?>.Default)
                : result.OrderBy(x => SortKey(Read(x, sortColumn)), Comparer<object?>.Default);
        result = result.Skip(offset ?? 0);
        return limit is null ? result : result.Take(limit.Value);
    }

    private static object? Read(object? item, string property) =>
        item?.GetType().GetProperty(property)?.GetValue(item);

    private static bool Matches(object? actual, FilterType type, object? expected)
    {
        if (type == FilterType.Equal)
            return Equals(Invariant(actual), Invariant(expected));

        var wanted = Invariant(expected) ?? "";
        return Texts(actual, true).Any(text => type == FilterType.StartsWith
            ? text.StartsWith(wanted, StringComparison.OrdinalIgnoreCase)
            : text.Contains(wanted, StringComparison.OrdinalIgnoreCase));
    }

    private static string? Invariant(object? value) => Convert.ToString(value, CultureInfo.InvariantCulture);

    /// <summary>The texts of a value: a text, every text of a LocalizedString, the texts of a nested object.</summary>
    private static IEnumerable<string> Texts(object? value, bool nested) => value switch
    {
        null => [],
        string text => [text],
        LocalizedString localized => localized.Values,
        _ when !nested => [],
        IEnumerable => [],
        _ when value.GetType().IsClass => value.GetType().GetProperties()
            .SelectMany(p => Texts(p.GetValue(value), false)),
        _ => [Invariant(value)!]
    };

    /// <summary>Texts sort by their first text, anything else comparable by itself.</summary>
    private static object? SortKey(object? value) => value is null or (IComparable and not string)
        ? value
        : Texts(value, true).FirstOrDefault() ?? "";
}
