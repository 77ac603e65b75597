// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Shared.General;

public class Contact
{
    public string? Street { get; set; }

    public string? Zip { get; set; }

    public string? City { get; set; }

    public string? Phone { get; set; }

    public string? Email { get; set; }
}
