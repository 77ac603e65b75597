// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.General.Popup;

public enum PopupDialogResult
{
    Yes,
    No,
    Ok,
    Cancel
}
