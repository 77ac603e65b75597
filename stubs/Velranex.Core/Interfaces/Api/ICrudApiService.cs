// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Linq.Expressions;
using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Models.Technical.HttpRequest;
using Velranex.Core.Models.Technical.Query;

namespace Velranex.Core.Interfaces.Api;

/// <summary>The platform's model API for one model type.</summary>
public interface ICrudApiService<T> where T : BaseModel
{
    Task<IEnumerable<T>> Get(QueryObject? query = null);

    Task<int> GetCount(QueryObject? query = null);

    Task<T?> GetById(int id);

    Task<T?> Create(T model, Func<ApiResponse, Task>? responseHandler = null);

    /// <summary>Stores <paramref name="modified"/> whole; false for an unknown id.</summary>
    Task<bool> Update(int id, T? original, T modified, List<Expression<Func<T, object?>>>? properties = null,
        object? options = null, Func<ApiResponse, Task>? responseHandler = null);

    Task<bool> Delete(int id, Func<ApiResponse, Task>? responseHandler = null);
}
