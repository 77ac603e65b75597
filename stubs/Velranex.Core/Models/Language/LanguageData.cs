// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Globalization;

namespace Velranex.Core.Models.Language;

/// <summary>A language that can be chosen, with its flag; equal when culture and flag are.</summary>
public record LanguageData
{
    public CultureInfo CultureInfo { get; set; } = CultureInfo.InvariantCulture;

    public string LanguageFlagImagePath { get; set; } = "";
}
