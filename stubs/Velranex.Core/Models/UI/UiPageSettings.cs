// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using Velranex.Core.Shared.UI;

namespace Velranex.Core.Models.UI;

/// <summary>Settings of one page: a page without settings is out of scope.</summary>
public class UiPageSettings
{
    public List<UiOperation>? Operations { get; set; }
}
