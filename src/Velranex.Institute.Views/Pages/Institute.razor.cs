/*
 * Lists institute entries in a data grid and lets the user create, edit and delete them through
 * dialogs. The grid pulls its rows and total count from the institute service using the query it
 * supplies. Every change path ends with RefreshData, which reloads the grid so it shows the
 * service's current state.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.UI;
using Velranex.Core.Shared.UI;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Components.DataGrid;
using Velranex.Core.Views.Layouts;
using Velranex.Core.Views.ViewLogic;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models.Languages;
using Velranex.Institute.Models.UI;
using Velranex.Institute.Views.Components;
using Velranex.Institute.Views.Components.Dialogs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Velranex.Institute.Views.Pages;

public partial class Institute : UiElement
{
    /// <summary>
    /// Null until assigned; RefreshData uses the null-forgiving operator on it, so calling
    /// RefreshData before it is set throws a NullReferenceException.
    /// </summary>
    private Velranex.Core.Views.Components.DataGrid.IDataGrid<Models.Institute>? dataGrid;

    #region SERVICES

    [Inject] private NavigationManager navigationManager { get; set; } = null!;
        
    [Inject] private IInstituteService instituteService { get; set; } = null!;

    [Inject] private PopupService popupService { get; set; } = null!;

    [Inject] private ILocalizationService localization { get; set; } = null!;

    #endregion

    /// <summary>
    /// Selects the Institute section of InstituteUiSettingsModel; the null-conditional access
    /// yields null when that model is absent.
    /// </summary>
    public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object?> UiSettingsSelector =>
        UiElement.CreateUiSettingsSelector((InstituteUiSettingsModel x) => x?.Institute);

    #region DATA GRID FUNCTIONS

    private async Task<IEnumerable<Models.Institute>> ReadFilteredEntries(QueryObject query)
    {
        return await instituteService.Get(query);
    }

    private async Task<int> CountEntities(QueryObject query)
    {
        return await instituteService.GetCount(query);
    }

    #endregion

    #region INSTITUTE FUNCTIONS

    private async Task CreateInstitute()
    {
        // The grid reloads after the dialog closes, whatever the dialog's outcome.
        await popupService.ShowDialog<InstituteDialog>();
        await RefreshData();
    }

    private async Task DeleteInstitute(Models.Institute entry)
    {
        // Only a Yes answer continues to the delete; every other result leaves the entry untouched
        // and skips the refresh.
        if (await popupService.ShowMessageDialog(DialogType.Question, (InstituteLanguageModel x) => x.Messages.ConfirmDeleteMessage) !=
            PopupDialogResult.Yes)
        {
            return;
        }

        await instituteService.Delete(entry.EntryId,
            response => DefaultErrorProvider.ShowDefaultDeleteSuccessMessage(response, popupService));
        await RefreshData();
    }

    private async Task UpdateInstitute(Velranex.Institute.Models.Institute entry)
    {
        // Loads the full details rather than reusing the grid row, so the dialog edits the
        // complete model.
        var instituteWithDetails = await instituteService.GetInstituteWithDetails(entry.EntryId);
            
        if (instituteWithDetails == null)
        {
            // No details found means no dialog opens and the grid is not refreshed.
            return;
        }
        
        var parameters = new Dictionary<string, object?>
        {
            {"Model", instituteWithDetails}
        };
        await popupService.ShowDialog<InstituteDialog>(null, parameters);
        await RefreshData();
    }

    public async Task RefreshData()
    {
        await dataGrid!.RefreshData();
    }

    #endregion
}
