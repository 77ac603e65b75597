// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Shared.User;

/// <summary>Names of the properties of UserBaseData that can be shown or searched.</summary>
public enum UserDisplayProperty
{
    UserName,
    PersonName,
    Email
}
