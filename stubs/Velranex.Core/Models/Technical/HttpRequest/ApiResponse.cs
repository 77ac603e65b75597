// Part of the stand-in for the Velranex platform core (the real core cannot be had).
namespace Velranex.Core.Models.Technical.HttpRequest;

/// <summary>What the model API answers to a change: success, or failure with a message.</summary>
public class ApiResponse
{
    public bool Success { get; init; }

    public string? Message { get; init; }
}
