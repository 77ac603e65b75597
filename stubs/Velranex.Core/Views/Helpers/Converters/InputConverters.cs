// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using MudBlazor;

namespace Velranex.Core.Views.Helpers.Converters;

public static class InputConverters
{
    /// <summary>Empty text is null, and null is empty text.</summary>
    public static Converter<string?> StringToStingNullableConverter => new()
    {
        SetFunc = value => value ?? "",
        GetFunc = text => string.IsNullOrEmpty(text) ? null : text
    };
}
