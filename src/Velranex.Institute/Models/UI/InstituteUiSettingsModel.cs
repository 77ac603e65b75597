using Velranex.Core.Models.UI;
using Velranex.Core.Shared.User;

namespace Velranex.Institute.Models.UI;

/// <summary>The institute module's UI settings: a page without settings is out of scope.</summary>
public class InstituteUiSettingsModel : UiSettingsModel
{
    public UiPageSettings? Institute { get; set; }

    public UiPageSettings? InstituteType { get; set; }

    public UiPageSettings? InstituteAttribute { get; set; }

    public UiPageSettings? InstitutePosition { get; set; }

    public InstituteUserUiSettings? InstituteUser { get; set; }

    public UiPageSettings? OwnInstitute { get; set; }
}

public class InstituteUserUiSettings : UiPageSettings
{
    /// <summary>What the list shows of each user.</summary>
    public List<UserDisplayProperty>? UserProperties { get; set; }

    /// <summary>What the user search of the assignment dialog searches and shows.</summary>
    public List<UserDisplayProperty>? AddUserSearchProperties { get; set; }
}
