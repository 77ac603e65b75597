namespace Velranex.Institute.Shared;

/// <summary>The kind of value an institute attribute holds.</summary>
public enum InstituteAttributeValueType
{
    Number,
    Float,
    String,
    Date
}
