// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Text.Json;

namespace Velranex.Core.Shared.Helpers;

public static class ObjectHelper
{
    /// <summary>A deep copy, through JSON.</summary>
    public static T Clone<T>(this T value) =>
        JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value))!;
}
