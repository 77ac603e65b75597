namespace Velranex.Institute.Models;

/// <summary>A position that users can hold at an institute.</summary>
public class InstitutePosition : PositionWithoutRelated
{
}
