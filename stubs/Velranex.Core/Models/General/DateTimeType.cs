// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.General;

/// <summary>How a date is written: Date "d", DateTimeShort "g", DateTime "G", FullDate "D".</summary>
public enum DateTimeType
{
    Date,
    DateTimeShort,
    DateTime,
    FullDate
}
