/*
 * Builds and runs a Blazor Server host. It reads the institute module's UI settings from
 * configuration and registers MudBlazor, the core services with sign-in, and the institute
 * services. It then maps the interactive Razor components, including the pages from the assembly
 * that holds OwnInstitute.
 */
using MudBlazor.Services;
using Velranex.Core.Models.UI;
using Velranex.Core.Services;
using Velranex.Institute.Host.Components;
using Velranex.Institute.Models;
using Velranex.Institute.Models.UI;
using Velranex.Institute.Services;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

// The settings are read from UiSettings:<key> and stored under that same key in the dictionary
// handed to AddVelranexCore.
var uiSettings = new Dictionary<string, UiSettingsModel>
{
    [StaticData.UiSettingsKey] = builder.Configuration.GetSection("UiSettings:" + StaticData.UiSettingsKey).Get<InstituteUiSettingsModel>()!
};
builder.Services.AddMudServices();
builder.Services.AddVelranexCore(builder.Configuration, uiSettings).AddVelranexSignIn();
builder.Services.AddInstituteServices();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
app.UseStaticFiles();
// Authentication has to come before authorization, so the user is known when access is checked.
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(Velranex.Institute.Views.Pages.OwnInstitute).Assembly);
app.Run();
