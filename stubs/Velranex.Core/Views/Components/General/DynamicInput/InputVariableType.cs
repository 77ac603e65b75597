// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Views.Components.General.DynamicInput;

public enum InputVariableType
{
    Number,
    Float,
    Text,
    Date
}
