// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.UI;
using Velranex.Core.Views.ViewLogic;

namespace Velranex.Core.Services;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// The core services: the in-memory backend, localization, users, popups and the UI settings
    /// (module key → the module's settings model).
    /// </summary>
    public static IServiceCollection AddVelranexCore(this IServiceCollection services, IConfiguration configuration,
        IReadOnlyDictionary<string, UiSettingsModel> uiSettings) => services
        .AddSingleton(configuration)
        .AddSingleton<InMemoryBackend>()
        .AddSingleton<ILocalizationService, LocalizationService>()
        .AddScoped<IUserService, UserService>()
        .AddScoped<PopupService>()
        .AddSingleton(uiSettings);

    /// <summary>The sign-in stand-in as the default authentication scheme.</summary>
    public static IServiceCollection AddVelranexSignIn(this IServiceCollection services)
    {
        services.AddAuthentication(StandInSignInHandler.SchemeName)
            .AddScheme<Microsoft.AspNetCore.Authentication.AuthenticationSchemeOptions, StandInSignInHandler>(StandInSignInHandler.SchemeName, null);
        return services.AddAuthorization().AddCascadingAuthenticationState();
    }
}
