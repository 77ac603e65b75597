using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Models.Language;

namespace Velranex.Institute.Models;

public class InstituteType : BaseModel
{
    public LocalizedString Name { get; set; } = new();

    public LocalizedString Description { get; set; } = new();

    /// <summary>The attributes that institutes of this type have.</summary>
    public List<AttributeWithoutRelated>? Attributes { get; set; }

    /// <summary>The positions that institutes of this type have.</summary>
    public List<PositionWithoutRelated>? Positions { get; set; }
}
