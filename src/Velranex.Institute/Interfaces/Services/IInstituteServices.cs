using Velranex.Core.Interfaces.Api;
using Velranex.Core.Models.Technical.HttpRequest;
using Velranex.Core.Models.Technical.Query;
using Velranex.Institute.Models;

namespace Velranex.Institute.Interfaces.Services;

public interface IInstituteService : ICrudApiService<Models.Institute>
{
    /// <summary>The institute with its type, its type's attributes with its values, and its children.</summary>
    Task<Models.Institute?> GetInstituteWithDetails(int id);
}

public interface IInstituteTypeService : ICrudApiService<InstituteType>
{
    /// <summary>The type with the current state of its attributes and positions.</summary>
    Task<InstituteType?> GetTypeWithDetails(int id);

    Task<bool> AddTypeAttribute(int typeId, int attributeId, Func<ApiResponse, Task>? responseHandler = null);

    Task<bool> DeleteTypeAttribute(int typeId, int attributeId, Func<ApiResponse, Task>? responseHandler = null);

    Task<bool> AddTypePosition(int typeId, int positionId, Func<ApiResponse, Task>? responseHandler = null);

    Task<bool> DeleteTypePosition(int typeId, int positionId, Func<ApiResponse, Task>? responseHandler = null);
}

public interface IInstituteAttributeService : ICrudApiService<InstituteAttribute>
{
}

public interface IInstitutePositionService : ICrudApiService<InstitutePosition>
{
}

public interface IInstitutePositionUserService : ICrudApiService<InstitutePositionUser>
{
    /// <summary>The entries that match the query, with their current user, position and institute.</summary>
    Task<IEnumerable<InstitutePositionUser>> GetInstitutePositionUserWithDetails(QueryObject query);
}
