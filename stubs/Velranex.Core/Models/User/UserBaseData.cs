// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.User;

public class UserBaseData
{
    public int EntryId { get; set; }

    public string UserName { get; set; } = "";

    public string PersonName { get; set; } = "";

    public string Email { get; set; } = "";
}
