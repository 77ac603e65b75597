// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.User;

namespace Velranex.Core.Services;

/// <summary>The platform's users, as configured under Velranex:Users.</summary>
public class UserService(IConfiguration configuration, AuthenticationStateProvider authentication) : IUserService
{
    private List<User> Users => configuration.GetSection("Velranex:Users").Get<List<User>>() ?? new();

    public async Task<User?> GetOwnUser()
    {
        var name = (await authentication.GetAuthenticationStateAsync()).User.Identity?.Name;
        return Users.FirstOrDefault(u => u.UserName == name);
    }

    public Task<IEnumerable<UserBaseData>> GetUserBaseData(QueryObject query) =>
        Task.FromResult<IEnumerable<UserBaseData>>(query.Apply(Users).ToList());
}
