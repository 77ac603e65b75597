namespace Velranex.Institute.Models;

/// <summary>An attribute that institute types can have.</summary>
public class InstituteAttribute : AttributeWithoutRelated
{
}
