using Velranex.Core.Models.General.BaseClasses;

namespace Velranex.Institute.Models;

/// <summary>An announcement of an institute.</summary>
public class Announcement : BaseModel
{
}
