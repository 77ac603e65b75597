// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Shared.General;

public enum VelranexSelectionMode
{
    Single
}
