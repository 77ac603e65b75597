/*
 * Runs a dialog that creates a new institute position user assignment or edits an existing one.
 * OnInitializedAsync chooses create or edit mode from whether Model is null, loads the position
 * list and resolves the current user and position. The search methods and the SelectedXChanged
 * handlers fill the shared working object, data, from the pickers, keeping each navigation
 * property and its id in step. Confirm validates the form, then calls Create or Edit, and the
 * dialog closes only when the service reports success.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.UI;
using Velranex.Core.Models.User;
using Velranex.Core.Shared.General;
using Velranex.Core.Shared.Helpers;
using Velranex.Core.Shared.User;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.Components.User;
using Velranex.Core.Views.ViewLogic;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.UI;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Velranex.Core.Models.Language;
using VelranexLanguageModel = Velranex.Core.Models.Language.CoreLanguageModel;
using Velranex.Institute.Models.Languages;

namespace Velranex.Institute.Views.Components.Dialogs;

using Institute = Velranex.Institute.Models.Institute;

public partial class InstitutePositionUserDialog
{
    private const string PERSON_NAME_PROPERTY = "PersonName";

    [Inject]
    private IInstituteService instituteService { get; set; }
    [Inject]
    private IInstitutePositionUserService institutePositionUserService { get; set; }
    [Inject]
    private IInstitutePositionService institutePositionService { get; set; }
    [Inject]
    private PopupService popupService { get; set; }
    [Inject]
    private IUserService userService { get; set; }
    [Inject]
    private ILocalizationService localization { get; set; }

    /// <summary>
    /// The dialog instance comes from the hosting dialog service and is used to set options, cancel
    /// and close.
    /// </summary>
    [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

    [Parameter]
    public InstitutePositionUser Model { get; set; }

    private MudForm form;
    private bool isCreating;
    private bool isLoading;

    /// <summary>
    /// Working copy that the pickers write to. In edit mode Model is passed to Update alongside it.
    /// </summary>
    private InstitutePositionUser data = new InstitutePositionUser();
    private UserBaseData selectedUser;
    private List<UserDisplayProperty> userSearchDisplayProperties;

    private IEnumerable<InstitutePosition> positions = new List<InstitutePosition>();
    private InstitutePosition selectedPosition = null;
    private IEnumerable<Institute> institutes = new List<Institute>();
    private Institute selectedInstitute = null;

    /// <summary>
    /// Reads the InstituteUser section of the institute UI settings, and yields null when that
    /// section is absent.
    /// </summary>
    public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object> UiSettingsSelector => CreateUiSettingsSelector<InstituteUiSettingsModel>
    (x => x?.InstituteUser);

    protected override async Task OnInitializedAsync()
    {
        if (Model is null)
        {
            isCreating = true;
        }
        else
        {
            isCreating = false;
            // Edits go to data, while Model keeps the values it arrived with.
            data = ObjectHelper.Clone(Model);
        }

        userSearchDisplayProperties = GetUiParameter<InstituteUiSettingsModel, List<UserDisplayProperty>>(x => x.InstituteUser?.AddUserSearchProperties);

        // With escape, backdrop click and the close button all disabled, only the Cancel and
        // Confirm commands end the dialog.
        var options = new DialogOptions { CloseOnEscapeKey = false, BackdropClick = false, Position = DialogPosition.TopCenter, CloseButton = false };
        MudDialog.SetOptions(options);

        isLoading = true;
        await GetPositions();
        selectedUser = await GetUserData();
        // Matches on EntryId. When data has no Position, no entry matches and selectedPosition
        // stays null.
        selectedPosition = positions.Where(x => x.EntryId == data.Position?.EntryId).FirstOrDefault();
        isLoading = false;
    }
    private async Task<IEnumerable<UserBaseData>> Search(string value)
    {
        // Caps user suggestions at 10. An empty search text returns up to 10 users with no name
        // filter.
        QueryObject query = new QueryObject().AddLimit(10);
        if (!string.IsNullOrEmpty(value))
        {
            query = query.AddFilter(PERSON_NAME_PROPERTY, value);
        }
        return await userService.GetUserBaseData(query);
    }
    private async Task<UserBaseData> GetUserData()
    {
        if (data.User is null)
        {
            return null;
        }
        QueryObject query = new();
        // Reloads the assigned user by id so the picker shows full base data. It returns null if
        // the query finds none.
        query = query.AddFilter("EntryId", data.User.EntryId);
        return (await userService.GetUserBaseData(query)).FirstOrDefault();
    }
    private async Task GetPositions()
    {
        positions = await institutePositionService.Get(null);
    }
    private async Task<IEnumerable<Institute>>SearchInstitutes(string value)
    {
        QueryObject query = new QueryObject().AddLimit(10);
        if (!string.IsNullOrEmpty(value))
        {
            // Name and Description are both filtered with StartsWith against the typed text.
            query.AddMultiFilter(new Dictionary<string, FilterType>
            {
                { "Name", FilterType.StartsWith },
                { "Description", FilterType.StartsWith }
            }, value);
        }
        return await instituteService.Get(query);
    }
    private void SelectedUserChanged(UserBaseData user)
    {
        selectedUser = user;
        // Only a non-null selection is copied into data.
        if (user != null)
        {
            data.User = user;
            data.UserId = user.EntryId;
        }
    }
    private void SelectedPositionChanged(InstitutePosition position)
    {
        selectedPosition = position;
        data.Position = selectedPosition;
        // Clearing the position sets PositionId to 0.
        data.PositionId = selectedPosition?.EntryId ?? 0;
    }

    private void SelectedInstituteChanged(Institute institute)
    {
        selectedInstitute = institute;
        data.Institute = selectedInstitute;
        // Clearing the institute sets InstituteId to 0.
        data.InstituteId = selectedInstitute?.EntryId ?? 0;
    }
    #region Commands

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    private async Task Confirm()
    {
        // The form reference exists only after the form has rendered, so an earlier Confirm does
        // nothing.
        if(form is null)
        {
            return;
        }
        // Validation runs before IsValid is read. An invalid form leaves the dialog open with
        // nothing saved.
        await form.Validate();
        if (form.IsValid)
        {
            if(isCreating)
            {
                await Create();
            }
            else
            {
                await Edit();
            }
        }   
    }

    #endregion

    private async Task Create()
    {
        isLoading = true;
        // The callback shows the default create success popup. A null result keeps the dialog
        // open.
        InstitutePositionUser result = await institutePositionUserService.Create(data, response => DefaultErrorProvider.ShowDefaultCreateSuccessMessage(response, popupService));
        isLoading = false;
        if (result is not null)
        {
            MudDialog.Close();
        }
    }
    private async Task Edit()
    {
        isLoading = true;
        // Names the Institute, Position and User navigation properties that are passed to Update
        // with the edit.
        var includes = new List<System.Linq.Expressions.Expression<Func<InstitutePositionUser, dynamic>>>
        {
            i => i.Institute,
            i => i.Position,
            i => i.User
        };

        var result = await institutePositionUserService.Update(data.EntryId, Model, data, includes, null, response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));
        isLoading = false;
        // Update returns a bool, and the dialog stays open when it is false.
        if (result)
        {
            MudDialog.Close();
        }
    }
}
