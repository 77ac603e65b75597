// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.Technical.Query;

public enum FilterType
{
    Equal,
    Contains,
    StartsWith
}
