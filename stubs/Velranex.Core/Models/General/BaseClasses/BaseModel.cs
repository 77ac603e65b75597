// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.General.BaseClasses;

/// <summary>Base of every model that the platform's model API stores.</summary>
public abstract class BaseModel
{
    public int EntryId { get; set; }

    public DateTime CreatedAt { get; set; }
}
