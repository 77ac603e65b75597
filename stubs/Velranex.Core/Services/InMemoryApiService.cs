// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Linq.Expressions;
using Velranex.Core.Interfaces.Api;
using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Models.Technical.HttpRequest;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Shared.Helpers;

namespace Velranex.Core.Services;

/// <summary>
/// The model API of one model type over the in-memory backend. Entries are stored and handed out as copies,
/// so a change only counts once it is created or updated.
/// </summary>
public abstract class InMemoryApiService<T>(InMemoryBackend backend) : ICrudApiService<T> where T : BaseModel
{
    private readonly Dictionary<int, object> table = backend.Table(typeof(T));

    /// <summary>Copies of all entries, in the order of their ids.</summary>
    protected List<T> All()
    {
        lock (table)
            return table.OrderBy(e => e.Key).Select(e => ((T)e.Value).Clone()).ToList();
    }

    public Task<IEnumerable<T>> Get(QueryObject? query = null) =>
        Task.FromResult<IEnumerable<T>>((query ?? new QueryObject()).Apply(All()).ToList());

    public virtual Task<int> GetCount(QueryObject? query = null) =>
        Task.FromResult((query ?? new QueryObject()).Filter(All()).Count());

    public Task<T?> GetById(int id)
    {
        lock (table)
            return Task.FromResult(table.TryGetValue(id, out var entry) ? ((T)entry).Clone() : null);
    }

    public async Task<T?> Create(T model, Func<ApiResponse, Task>? responseHandler = null)
    {
        var entry = model.Clone();
        entry.EntryId = backend.NextId();
        entry.CreatedAt = DateTime.Now;
        lock (table)
            table[entry.EntryId] = entry;
        await Respond(responseHandler, true, null);
        return entry.Clone();
    }

    public async Task<bool> Update(int id, T? original, T modified, List<Expression<Func<T, object?>>>? properties = null,
        object? options = null, Func<ApiResponse, Task>? responseHandler = null)
    {
        var entry = modified.Clone();
        bool found;
        lock (table)
        {
            found = table.TryGetValue(id, out var stored);
            if (found)
            {
                entry.EntryId = id;
                entry.CreatedAt = ((T)stored!).CreatedAt;
                table[id] = entry;
            }
        }
        await Respond(responseHandler, found, $"No entry {id} to update.");
        return found;
    }

    public async Task<bool> Delete(int id, Func<ApiResponse, Task>? responseHandler = null)
    {
        bool removed;
        lock (table)
            removed = table.Remove(id);
        await Respond(responseHandler, removed, $"No entry {id} to delete.");
        return removed;
    }

    protected static async Task Respond(Func<ApiResponse, Task>? responseHandler, bool success, string? failure)
    {
        if (responseHandler is not null)
            await responseHandler(new ApiResponse { Success = success, Message = success ? null : failure });
    }
}
