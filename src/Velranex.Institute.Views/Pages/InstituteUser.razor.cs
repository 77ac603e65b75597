/*
 * Backs a page that lists institute position users in a data grid and lets the user create, edit
 * and delete them. The grid pulls rows and a total count through the position-user service using
 * the grid's query object. Create and edit open the same dialog, and delete first asks for
 * confirmation. Each change then ends by reloading the grid through RefreshData. Display
 * properties come from the institute UI settings when the page initializes.
 */
using System.Linq.Expressions;
using Velranex.Core.Interfaces.Api;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Shared.UI;
using Velranex.Core.Shared.User;
using Velranex.Core.Views.Components.DataGrid;
using Velranex.Core.Views.Components.DataGrid.Columns;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.ViewLogic;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.Languages;
using Velranex.Institute.Models.UI;
using Velranex.Institute.Views.Components.Dialogs;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Velranex.Institute.Views.Pages;

public partial class InstituteUser
{
    #region Member

    /// <summary>
    /// Must be assigned before RefreshData runs, since every create, update and delete ends by
    /// calling its RefreshData.
    /// </summary>
    private IDataGrid<InstitutePositionUser> dataGrid;

    private List<UserDisplayProperty> userDisplayProperties;
    
    #endregion

    #region Inject

    [Inject] private NavigationManager navigationManager { get; set; }

    [Inject] private IInstitutePositionUserService institutePositionUserService { get; set; }

    [Inject] private PopupService popupService { get; set; }

    [Inject] private ILocalizationService localization { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Picks the InstituteUser section from the institute UI settings; the ?. yields null instead
    /// of throwing when the model is null.
    /// </summary>
    public override Func<IReadOnlyDictionary<string, Core.Models.UI.UiSettingsModel>, object> UiSettingsSelector =>
        CreateUiSettingsSelector<InstituteUiSettingsModel>(x => x?.InstituteUser);

    #region MudBlazor Overrides

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The ?. keeps a missing InstituteUser section from throwing inside the selector.
        userDisplayProperties = GetUiParameter<InstituteUiSettingsModel, List<UserDisplayProperty>>(x => x.InstituteUser?.UserProperties);
    }

    #endregion

    private async Task<IEnumerable<InstitutePositionUser>> ReadFilteredEntries(QueryObject query)
    {
        return await institutePositionUserService.GetInstitutePositionUserWithDetails(query);
    }
    
    private async Task<int> CountEntities(QueryObject query)
    {
        return await institutePositionUserService.GetCount(query);
    }

    private async Task CreateInstitutePositionUser()
    {
        await popupService.ShowDialog<InstitutePositionUserDialog>();
        // Reloads after the awaited dialog call returns, whatever its outcome, so a cancelled
        // dialog still triggers a refresh.
        await RefreshData();
    }

    private async Task DeleteInstitutePositionUser(InstitutePositionUser entry)
    {
        // Any result other than Yes aborts before the service is called, so nothing is deleted.
        if (await popupService.ShowMessageDialog(Core.Models.General.Popup.DialogType.YesNo, 
                (InstituteLanguageModel x) => x.Messages.ConfirmDeleteMessage) != Core.Models.General.Popup.PopupDialogResult.Yes)
        {
            return;
        }
        
        // The callback receives the service response and passes it to the shared success-message
        // helper.
        await institutePositionUserService.Delete(entry.EntryId, response =>
            DefaultErrorProvider.ShowDefaultDeleteSuccessMessage(response, popupService));
        await RefreshData();
    }

    private async Task UpdateInstitutePositionUser(InstitutePositionUser entry)
    {
        // Passing the entry as "Model" opens the dialog for editing, whereas create passes no
        // parameters.
        var parameters = new Dictionary<string, object>()
        {
            {"Model", entry}
        };
        await popupService.ShowDialog<InstitutePositionUserDialog>(parameters: parameters);
        await RefreshData();
    }
    
    public async Task RefreshData()
    {
        await dataGrid.RefreshData();
    }

    #endregion
}
