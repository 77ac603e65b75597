namespace Velranex.Institute.Models;

/// <summary>An attribute of an institute's type with the institute's value (invariant text).</summary>
public class AttributeWithValue : AttributeWithoutRelated
{
    public string? Value { get; set; }
}
