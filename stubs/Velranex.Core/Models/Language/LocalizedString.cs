// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.Language;

/// <summary>A text in several languages: culture name → text.</summary>
public class LocalizedString : Dictionary<string, string>
{
}
