// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using Microsoft.AspNetCore.Components;
using Velranex.Core.Models.UI;
using Velranex.Core.Shared.UI;

namespace Velranex.Core.Views.Components.Base;

/// <summary>
/// A page or dialog that renders by the UI settings: <see cref="UiSettingsSelector"/> picks its own settings
/// from the dictionary of UI settings; without them it is out of scope.
/// </summary>
public abstract class UiElement : ComponentBase
{
    [Inject] private IReadOnlyDictionary<string, UiSettingsModel> UiSettings { get; set; } = null!;

    public abstract Func<IReadOnlyDictionary<string, UiSettingsModel>, object?> UiSettingsSelector { get; }

    protected bool RenderInCurrentScope => UiSettingsSelector(UiSettings) is not null;

    /// <summary>A selector that finds the module's settings model of type T and picks the page's settings from it.</summary>
    public static Func<IReadOnlyDictionary<string, UiSettingsModel>, object?> CreateUiSettingsSelector<T>(Func<T?, object?> selector)
        where T : UiSettingsModel =>
        settings => selector(settings.Values.OfType<T>().FirstOrDefault());

    protected bool IsOperationAvailable<T>(Func<T, IEnumerable<UiOperation>?> operations, UiOperation operation)
        where T : UiSettingsModel =>
        GetUiParameter<T, IEnumerable<UiOperation>>(operations)?.Contains(operation) ?? false;

    protected TResult? GetUiParameter<T, TResult>(Func<T, TResult?> parameter) where T : UiSettingsModel =>
        UiSettings.Values.OfType<T>().FirstOrDefault() is { } settings ? parameter(settings) : default;
}
