// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.UI;

/// <summary>Base of a module's UI settings, kept in the UI settings dictionary under the module's key.</summary>
public abstract class UiSettingsModel
{
}
