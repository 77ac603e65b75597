using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Models.Language;

namespace Velranex.Institute.Models;

/// <summary>A position as a type lists it.</summary>
public class PositionWithoutRelated : BaseModel
{
    public LocalizedString Name { get; set; } = new();

    public LocalizedString Description { get; set; } = new();
}
