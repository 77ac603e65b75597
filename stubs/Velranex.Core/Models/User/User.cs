// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.User;

/// <summary>A user of the platform, as configured under Velranex:Users.</summary>
public class User : UserBaseData
{
}
