// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Collections.Concurrent;

namespace Velranex.Core.Services;

/// <summary>
/// Stands in for the platform's server: the entries of every model type, in memory for the run,
/// shared by all circuits (registered once per application).
/// </summary>
public sealed class InMemoryBackend
{
    private readonly ConcurrentDictionary<Type, Dictionary<int, object>> tables = new();
    private int lastId;

    internal Dictionary<int, object> Table(Type type) => tables.GetOrAdd(type, _ => new Dictionary<int, object>());

    internal int NextId() => Interlocked.Increment(ref lastId);
}
