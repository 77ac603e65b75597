// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.General.Popup;

/// <summary>Kind of a message dialog: Question and YesNo answer Yes/No, Confirm answers Ok/Cancel.</summary>
public enum DialogType
{
    Question,
    YesNo,
    Confirm
}
