// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Shared.UI;

public enum UiOperation
{
    Create,
    Update,
    Delete
}
