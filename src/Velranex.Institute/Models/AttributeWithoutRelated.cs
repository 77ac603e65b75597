/*
 * Holds an attribute's localized name and description, the kind of value it takes and whether it
 * is required; AttributeWithValue extends it with one institute's value.
 */
using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Models.Language;
using Velranex.Institute.Shared;

namespace Velranex.Institute.Models;

/// <summary>An attribute as a type lists it.</summary>
public class AttributeWithoutRelated : BaseModel
{
    public LocalizedString Name { get; set; } = new();

    public LocalizedString Description { get; set; } = new();

    public InstituteAttributeValueType ValueType { get; set; }

    public bool Required { get; set; }
}
