// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.User;

namespace Velranex.Core.Interfaces.Services;

public interface IUserService
{
    /// <summary>The signed-in user, or null.</summary>
    Task<User?> GetOwnUser();

    Task<IEnumerable<UserBaseData>> GetUserBaseData(QueryObject query);
}
