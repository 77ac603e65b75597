using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Models.Language;
using Velranex.Core.Shared.General;

namespace Velranex.Institute.Models;

public class Institute : BaseModel
{
    public LocalizedString Name { get; set; } = new();

    public LocalizedString Description { get; set; } = new();

    public Contact Contacts { get; set; } = new();

    public List<Announcement> Announcements { get; set; } = new();

    public int TypeId { get; set; }

    /// <summary>Filled by GetInstituteWithDetails.</summary>
    public InstituteType? Type { get; set; }

    public int? ParentId { get; set; }

    /// <summary>The institutes whose parent this is; filled by GetInstituteWithDetails.</summary>
    public List<Institute>? Children { get; set; }

    /// <summary>Value of each attribute of the type, by the attribute's id.</summary>
    public Dictionary<int, string> AttributeValues { get; set; } = new();

    /// <summary>The type's attributes with this institute's values; null until filled by GetInstituteWithDetails.</summary>
    public List<AttributeWithValue>? AttributesWithValues { get; set; }

    public string? Remark { get; set; }
}
