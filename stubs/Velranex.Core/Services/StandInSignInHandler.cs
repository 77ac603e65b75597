// Stands in for the Velranex platform's sign-in service: signs in the user named under Velranex:SignedInUser
// on every request. Part of the stand-in for the Velranex platform core.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Velranex.Core.Services;

public class StandInSignInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
    UrlEncoder encoder, IConfiguration configuration) : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "VelranexStandIn";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var userName = configuration["Velranex:SignedInUser"];
        if (string.IsNullOrEmpty(userName))
            return Task.FromResult(AuthenticateResult.NoResult());

        var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, userName)], SchemeName);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
    }
}
