/*
 * Implements the institute module's services, each a CRUD service for one model over the core's
 * in-memory backend, and registers them as scoped. The detail methods fill in navigation
 * properties by fetching related entries from other services. An institute gets its type from the
 * type service, which in turn resolves the type's attribute and position links against the
 * attribute and position services. Position-user entries are joined to users, positions and
 * institutes in memory. Changing a type's links loads the stored type, edits its lists and writes
 * the whole type back through Update.
 */
using Microsoft.Extensions.DependencyInjection;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Models.Technical.HttpRequest;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Services;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;

namespace Velranex.Institute.Services;

public class InstituteService(InMemoryBackend backend, IInstituteTypeService typeService)
    : InMemoryApiService<Models.Institute>(backend), IInstituteService
{
    public async Task<Models.Institute?> GetInstituteWithDetails(int id)
    {
        // An unknown id returns null, and none of the details are loaded.
        var institute = await GetById(id);
        if (institute is null)
            return null;

        institute.Type = await typeService.GetTypeWithDetails(institute.TypeId);
        // Each attribute of the type is copied into an AttributeWithValue, with the value looked
        // up by the attribute's EntryId. For example, with AttributeValues {7: "42"}, attribute 7
        // gets "42" and attribute 8 gets null. An unknown type gives an empty list.
        institute.AttributesWithValues = (institute.Type?.Attributes ?? []).Select(attribute => new AttributeWithValue
        {
            EntryId = attribute.EntryId,
            Name = attribute.Name,
            Description = attribute.Description,
            ValueType = attribute.ValueType,
            Required = attribute.Required,
            Value = institute.AttributeValues.GetValueOrDefault(attribute.EntryId)
        }).ToList();
        // Only direct children are loaded, one level deep; they have no details of their own.
        institute.Children = (await Get(new QueryObject().AddFilter(nameof(Models.Institute.ParentId), id))).ToList();
        return institute;
    }
}

public class InstituteTypeService(InMemoryBackend backend, IInstituteAttributeService attributeService,
    IInstitutePositionService positionService) : InMemoryApiService<InstituteType>(backend), IInstituteTypeService
{
    public async Task<InstituteType?> GetTypeWithDetails(int id)
    {
        var type = await GetById(id);
        if (type is null)
            return null;

        // The stored lists serve only as sets of ids; these lazy projections are read in full by
        // ToList before the lists are replaced. The replacements are the current entries from the
        // services, in the services' order, so a link to an entry that no longer exists drops out.
        var attributeIds = type.Attributes?.Select(a => a.EntryId) ?? [];
        var positionIds = type.Positions?.Select(p => p.EntryId) ?? [];
        type.Attributes = (await attributeService.Get()).Where(a => attributeIds.Contains(a.EntryId)).ToList<AttributeWithoutRelated>();
        type.Positions = (await positionService.Get()).Where(p => positionIds.Contains(p.EntryId)).ToList<PositionWithoutRelated>();
        return type;
    }

    public async Task<bool> AddTypeAttribute(int typeId, int attributeId, Func<ApiResponse, Task>? responseHandler = null)
    {
        var attribute = await attributeService.GetById(attributeId);
        // The attribute is fetched first. If it is unknown, the change returns false, and
        // ChangeLinks reports failure without updating. If the type has no list yet, ??= creates
        // one.
        return await ChangeLinks(typeId, responseHandler, type => attribute is not null && Link(type.Attributes ??= [], attribute));
    }

    public Task<bool> DeleteTypeAttribute(int typeId, int attributeId, Func<ApiResponse, Task>? responseHandler = null) =>
        ChangeLinks(typeId, responseHandler, type =>
        {
            // Always returns true, so removing a link that is not there still writes the type back
            // and reports success.
            type.Attributes?.RemoveAll(a => a.EntryId == attributeId);
            return true;
        });

    public async Task<bool> AddTypePosition(int typeId, int positionId, Func<ApiResponse, Task>? responseHandler = null)
    {
        var position = await positionService.GetById(positionId);
        return await ChangeLinks(typeId, responseHandler, type => position is not null && Link(type.Positions ??= [], position));
    }

    public Task<bool> DeleteTypePosition(int typeId, int positionId, Func<ApiResponse, Task>? responseHandler = null) =>
        ChangeLinks(typeId, responseHandler, type =>
        {
            type.Positions?.RemoveAll(p => p.EntryId == positionId);
            return true;
        });

    private static bool Link<TLink>(List<TLink> links, TLink item) where TLink : BaseModel
    {
        // An item is added only when no entry with its EntryId is present, so adding the same link
        // twice keeps one copy; the repeat still counts as success.
        if (links.All(link => link.EntryId != item.EntryId))
            links.Add(item);
        return true;
    }

    /// <summary>Changes the links of a stored type; fails when the type or the linked entry is unknown.</summary>
    private async Task<bool> ChangeLinks(int typeId, Func<ApiResponse, Task>? responseHandler, Func<InstituteType, bool> change)
    {
        var type = await GetById(typeId);
        // The change edits the fetched instance, and Update then writes that instance back under
        // the same id.
        if (type is not null && change(type))
            return await Update(typeId, null, type, null, null, responseHandler);

        // The failure message goes to the response handler, if one is given.
        await Respond(responseHandler, false, $"No type {typeId} or no such entry to link.");
        return false;
    }
}

public class InstituteAttributeService(InMemoryBackend backend)
    : InMemoryApiService<InstituteAttribute>(backend), IInstituteAttributeService;

public class InstitutePositionService(InMemoryBackend backend)
    : InMemoryApiService<InstitutePosition>(backend), IInstitutePositionService;

public class InstitutePositionUserService(InMemoryBackend backend, IUserService userService,
    IInstitutePositionService positionService, IInstituteService instituteService)
    : InMemoryApiService<InstitutePositionUser>(backend), IInstitutePositionUserService
{
    public async Task<IEnumerable<InstitutePositionUser>> GetInstitutePositionUserWithDetails(QueryObject query) =>
        query.Apply(await WithDetails()).ToList();

    /// <summary>Counts over the entries with their details, so that a filter on the user, position or institute counts right.</summary>
    public override async Task<int> GetCount(QueryObject? query = null) =>
        (query ?? new QueryObject()).Filter(await WithDetails()).Count();

    private async Task<List<InstitutePositionUser>> WithDetails()
    {
        // Users, positions and institutes are each loaded once, in full, and then matched to every
        // entry by id. An id with no match leaves that property null.
        var users = await userService.GetUserBaseData(new QueryObject());
        var positions = await positionService.Get();
        var institutes = await instituteService.Get();
        var entries = All();
        foreach (var entry in entries)
        {
            entry.User = users.FirstOrDefault(u => u.EntryId == entry.UserId);
            entry.Position = positions.FirstOrDefault(p => p.EntryId == entry.PositionId);
            entry.Institute = institutes.FirstOrDefault(i => i.EntryId == entry.InstituteId);
        }
        return entries;
    }
}

public static class InstituteServiceCollectionExtensions
{
    /// <summary>The module's services over the core's in-memory backend.</summary>
    public static IServiceCollection AddInstituteServices(this IServiceCollection services) => services
        .AddScoped<IInstituteService, InstituteService>()
        .AddScoped<IInstituteTypeService, InstituteTypeService>()
        .AddScoped<IInstituteAttributeService, InstituteAttributeService>()
        .AddScoped<IInstitutePositionService, InstitutePositionService>()
        .AddScoped<IInstitutePositionUserService, InstitutePositionUserService>();
}
