using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Models.User;

namespace Velranex.Institute.Models;

/// <summary>A user holding a position at an institute, from a date to a date.</summary>
public class InstitutePositionUser : BaseModel
{
    public int UserId { get; set; }

    public UserBaseData? User { get; set; }

    public int PositionId { get; set; }

    public InstitutePosition? Position { get; set; }

    public int InstituteId { get; set; }

    public Institute? Institute { get; set; }

    public DateTime? From { get; set; }

    public DateTime? To { get; set; }
}
