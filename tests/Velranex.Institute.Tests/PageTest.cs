/*
 * Gives each page test a bUnit context set up the way the host sets up the module: UI settings
 * bound from appsettings.json, MudBlazor and Velranex core services, the institute services, and a
 * signed-in user. RenderPage must be called before a test opens a dialog or an autocomplete,
 * because it renders the dialog and popover providers that Dialogs and Popovers point to. The
 * other helpers find elements by label or button text and create seed data through the registered
 * services.
 */
using System.Globalization;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.UI;
using Velranex.Core.Services;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.UI;
using Velranex.Institute.Services;
using Velranex.Institute.Shared;
using Xunit;

namespace Velranex.Institute.Tests;

/// <summary>Renders the module's pages with the services registered as the host registers them.</summary>
public abstract class PageTest : BunitContext, IAsyncLifetime
{
    /// <summary>
    /// Settings is bound from the UiSettings section and registered in the UI settings dictionary
    /// as this same instance, so tests can change it in place and the pages see the change.
    /// </summary>
    protected readonly InstituteUiSettingsModel Settings;
    /// <summary>
    /// Set by RenderPage; dialogs that a page opens render inside this provider, not inside the
    /// page.
    /// </summary>
    protected IRenderedComponent<MudDialogProvider> Dialogs = null!;
    /// <summary>
    /// Also set by RenderPage; open autocomplete lists render here.
    /// </summary>
    protected IRenderedComponent<MudPopoverProvider> Popovers = null!;

    protected PageTest()
    {
        var configuration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
        Settings = configuration.GetSection("UiSettings:" + StaticData.UiSettingsKey).Get<InstituteUiSettingsModel>()!;
        // The invariant culture makes date input read month/day/year and the long date pattern
        // "dddd, dd MMMM yyyy", and the assignment test's strings depend on both.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        // In loose mode, JavaScript calls that no test has set up return default results instead
        // of failing the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        // The dictionary holds the Settings instance under the module's key, the same key its
        // section was read from.
        Services.AddVelranexCore(configuration, new Dictionary<string, UiSettingsModel> { [StaticData.UiSettingsKey] = Settings });
        Services.AddInstituteServices();
        // The signed-in user name is alice, which the own-institutes test relies on.
        AddAuthorization().SetAuthorized("alice");
    }

    protected T Service<T>() where T : notnull => Services.GetRequiredService<T>();

    protected IRenderedComponent<TPage> RenderPage<TPage>() where TPage : IComponent
    {
        // The providers are rendered before the page so that they exist when the page opens a
        // dialog or popover; each call replaces the previous providers.
        Popovers = Render<MudPopoverProvider>();
        Dialogs = Render<MudDialogProvider>();
        return Render<TPage>();
    }

    /// <summary>Types into the n-th autocomplete of that type in the dialog and picks the first match.</summary>
    protected void Choose<T>(int index, string text)
    {
        // Both steps retry, because the dialog or its autocomplete may not have rendered yet, and
        // the list appears only after the typed text has been searched.
        Dialogs.WaitForAssertion(() => Dialogs.FindComponents<MudAutocomplete<T>>()[index].Find("input").Input(text));
        Popovers.WaitForAssertion(() => Popovers.Find(".mud-popover-open .mud-list-item").Click());
    }

    /// <summary>
    /// Only the English entry is set.
    /// </summary>
    protected static LocalizedString Text(string english) => new() { ["en"] = english };

    /// <summary>A type "Hospital" with a required number attribute "Beds" and a position "Director".</summary>
    protected async Task<InstituteType> SeedType()
    {
        var beds = await Service<IInstituteAttributeService>().Create(new InstituteAttribute
            { Name = Text("Beds"), ValueType = InstituteAttributeValueType.Number, Required = true });
        var director = await Service<IInstitutePositionService>().Create(new InstitutePosition { Name = Text("Director") });
        return (await Service<IInstituteTypeService>().Create(new InstituteType
            { Name = Text("Hospital"), Description = Text("A hospital"), Attributes = [beds!], Positions = [director!] }))!;
    }

    /// <summary>
    /// Without a type, TypeId is 0, and ParentId stays null unless one is given; the description is
    /// the name plus " description", which the expansion checks look for.
    /// </summary>
    protected async Task<Models.Institute> SeedInstitute(string name, InstituteType? type = null, int? parentId = null) =>
        (await Service<IInstituteService>().Create(new Models.Institute
            { Name = Text(name), Description = Text(name + " description"), TypeId = type?.EntryId ?? 0, ParentId = parentId }))!;

    /// <summary>
    /// The button's trimmed text is matched ignoring case and the first match is taken; First
    /// throws when none matches, which lets WaitForAssertion retry.
    /// </summary>
    protected static IElement Button<T>(IRenderedComponent<T> fragment, string text) where T : IComponent =>
        fragment.FindAll("button").First(b => b.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase));

    /// <summary>The input of the field with this label.</summary>
    protected static IElement Field<T>(IRenderedComponent<T> fragment, string label) where T : IComponent =>
        fragment.Find("#" + fragment.FindAll("label").First(l => l.TextContent.Trim().TrimEnd('*') == label).GetAttribute("for"));

    /// <summary>
    /// MudTable renders its data rows as tr.mud-table-row inside tbody, so header rows are left
    /// out.
    /// </summary>
    protected static IReadOnlyList<IElement> Rows<T>(IRenderedComponent<T> page) where T : IComponent => page.FindAll("tbody tr.mud-table-row");

    public Task InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// xUnit calls this after each test, and it disposes the bUnit context together with the
    /// services that context built.
    /// </summary>
    async Task IAsyncLifetime.DisposeAsync() => await base.DisposeAsync();
}
