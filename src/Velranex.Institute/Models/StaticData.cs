namespace Velranex.Institute.Models;

/// <summary>Constants of the institute module.</summary>
public static class StaticData
{
    /// <summary>Key of the module's settings in the dictionary of UI settings.</summary>
    public const string UiSettingsKey = "Institute";
}
