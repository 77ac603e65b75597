/*
 * Shows the signed-in user's own institute position assignments in a paged, sortable data grid
 * that is built by hand in the render tree. The grid asks for rows and totals through two
 * callbacks. Both callbacks pass through ComplexQueryBuilder, which loads the current user once
 * and adds a UserId equality filter. The refresh button and the create, update and delete helpers
 * reload the grid through the component reference captured while rendering. The create and update
 * helpers open InstitutePositionUserDialog and call the service only when the result is Ok and the
 * returned model is not null.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Views.ViewLogic;
using Velranex.Institute.Models;
using Velranex.Institute.Views.Components.Dialogs;
using static Velranex.Institute.Models.StaticData;
using Velranex.Institute.Models.Languages;
using Velranex.Core.Views.Components.DataGrid;
using Velranex.Core.Views.Components.Base;
using MudBlazor;
using Velranex.Core.Models.UI;
using Velranex.Institute.Models.UI;
using Velranex.Institute.Interfaces.Services;
using Velranex.Core.Views.Layouts;
using Velranex.Institute.Views.Components;
using User = Velranex.Core.Models.User.User;

namespace Velranex.Institute.Views.Pages;

[Authorize, Route("/own-institute"), Layout(typeof(AuthorizedLayout))]
public class OwnInstitute : UiElement {

    [Inject] NavigationManager navigationManager { get; set; }

    [Inject] IInstitutePositionUserService institutePositionUserService { get; set; }
    [Inject] PopupService popupService { get; set; }
    [Inject] IUserService userService { get; set; }
    [Inject] ILocalizationService localization { get; set; }

    /// <summary>
    /// Caches the result of userService.GetOwnUser and is filled on the first query. While that
    /// call returns null the field stays null, so the lookup runs again on every later query.
    /// </summary>
    User ownUser;

    /// <summary>
    /// Picks the OwnInstitute entry from InstituteUiSettingsModel. The null-conditional gives null
    /// when no such settings model is present.
    /// </summary>
    public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object> UiSettingsSelector =>
        CreateUiSettingsSelector<InstituteUiSettingsModel>(x => x?.OwnInstitute);

    /// <summary>
    /// Assigned by the component reference capture at sequence 13, so it is null until the grid has
    /// rendered once.
    /// </summary>
    IDataGrid<InstitutePositionUser> dataGrid;

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenComponent<DataGrid<InstitutePositionUser, InstitutePositionUser>>(0);
        builder.AddAttribute(1, "Header", localization.GetString<InstituteLanguageModel>(x => x.Menu.OwnInstitute));
        // The grid supplies filters, sorting, offset and limit for each page request. These are
        // packed into a QueryObject and narrowed to the current user before the service reads
        // rows.
        builder.AddAttribute(2, "DataSource",
            new Func<Dictionary<string, IEnumerable<(string, string)>>, (string, string), int, int, Task<IEnumerable<InstitutePositionUser>>>(
                (filters, sorting, offset, limit) => ReadFilteredEntries(QueryObject.FromBasicParts(filters, sorting, offset, limit))));
        // Passes null sorting, offset and limit so that the total covers every filtered row rather
        // than just one page, which the grid uses for paging.
        builder.AddAttribute(3, "FilteredItemsCount",
            new Func<Dictionary<string, IEnumerable<(string, string)>>, Task<int>>(
                filters => CountEntities(QueryObject.FromBasicParts(filters, null, null, null))));
        builder.AddAttribute(4, "PageSizeOptions", new[] { 10, 50, 70, 100 });
        builder.AddAttribute(5, "MultiSelection", false);

        // The default order is CreatedAt descending, so the newest assignments appear first.
        Expression<Func<InstitutePositionUser, object>> defaultSortProperty = u => u.CreatedAt;
        builder.AddAttribute(6, "DefaultSorting",
            ((Expression<Func<InstitutePositionUser, object>>, SortDirection)?)(defaultSortProperty, SortDirection.Descending));

        builder.AddAttribute(7, "Class", "mt-3");
        builder.AddAttribute(8, "UserPreferenceStorageKey", "OwnInstituteDataGrid");
        builder.AddAttribute(9, "Striped", true);

        builder.AddAttribute(10, "DataGridToolBarContent", (RenderFragment)(toolbar => {
            toolbar.OpenComponent<MudIconButton>(0);
            toolbar.AddAttribute(1, "Color", Color.Primary);
            toolbar.AddAttribute(2, "Variant", Variant.Filled);
            toolbar.AddAttribute(3, "DisableElevation", true);
            toolbar.AddAttribute(4, "Icon", Icons.Material.Filled.Refresh);
            toolbar.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshData));
            toolbar.CloseComponent();
        }));

        // Columns start at sequences 0, 10, 20, 30 and 40 because AddColumn uses its sequence plus
        // offsets 1 to 5, and the gaps of 10 keep frames from overlapping. Institute and Position
        // can be sorted and filtered, while the three date columns can only be sorted.
        builder.AddAttribute(11, "DataGridColumns", (RenderFragment)(columns => {
            AddColumn(columns, 0, d => d.Institute,
                localization.GetString<InstituteLanguageModel>(x => x.DataGrid.InstituteColumn), true, true,
                context => content => content.AddContent(0, localization.GetStringOrDefault(context.Institute.Name, "")));

            AddColumn(columns, 10, d => d.Position,
                localization.GetString<InstituteLanguageModel>(x => x.DataGrid.PositionColumn), true, true,
                context => content => content.AddContent(0, localization.GetStringOrDefault(context.Position.Name, "")));

            // A null From or To value renders an empty cell instead of a formatted date.
            AddColumn(columns, 20, d => d.From,
                localization.GetString<InstituteLanguageModel>(x => x.DataGrid.FromColumn), true, false,
                context => content => content.AddContent(0, context.From is null ? "" : localization.GetDateTimeAsString(context.From.Value, DateTimeType.DateTime)));

            AddColumn(columns, 30, d => d.To,
                localization.GetString<InstituteLanguageModel>(x => x.DataGrid.ToColumn), true, false,
                context => content => content.AddContent(0, context.To is null ? "" : localization.GetDateTimeAsString(context.To.Value, DateTimeType.DateTime)));

            AddColumn(columns, 40, d => d.CreatedAt,
                localization.GetString<InstituteLanguageModel>(x => x.DataGrid.CreatedAtColumn), true, false,
                context => content => content.AddContent(0, localization.GetDateTimeAsString(context.CreatedAt, DateTimeType.DateTime)));
        }));

        // An expanded row shows an institute card that receives only the row's InstituteId.
        builder.AddAttribute(12, "RowDetailsTemplate", (RenderFragment<InstitutePositionUser>)(context => details => {
            details.OpenComponent<InstituteDetailsCard>(0);
            details.AddAttribute(1, "InstituteId", context.InstituteId);
            details.CloseComponent();
        }));

        builder.AddComponentReferenceCapture(13, value => dataGrid = (DataGrid<InstitutePositionUser, InstitutePositionUser>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one DataGridColumn using six consecutive sequence numbers that start at sequence. For
    /// example, sequence 20 uses 20 through 25, so callers must leave at least six numbers between
    /// columns.
    /// </summary>
    static void AddColumn(RenderTreeBuilder builder, int sequence, Expression<Func<InstitutePositionUser, object>> property,
        string title, bool sortable, bool filterable, RenderFragment<InstitutePositionUser> cellTemplate) {
        builder.OpenComponent<DataGridColumn<InstitutePositionUser>>(sequence);
        builder.AddAttribute(sequence + 1, "Property", property);
        builder.AddAttribute(sequence + 2, "Title", title);
        builder.AddAttribute(sequence + 3, "Sortable", sortable);
        builder.AddAttribute(sequence + 4, "Filterable", filterable);
        builder.AddAttribute(sequence + 5, "CellTemplate", cellTemplate);
        builder.CloseComponent();
    }


    async Task<IEnumerable<InstitutePositionUser>> ReadFilteredEntries(QueryObject query) {
        return await institutePositionUserService.GetInstitutePositionUserWithDetails(
            query:  await ComplexQueryBuilder(query));
    }
    async Task<int> CountEntities(QueryObject query) {
        return await institutePositionUserService.GetCount(
            query: await ComplexQueryBuilder(query));
    }

    /// <summary>
    /// Mutates the QueryObject it is given and returns that same object. If the own user cannot be
    /// loaded, no UserId filter is added and the query carries only the grid's filters.
    /// </summary>
    async Task<QueryObject> ComplexQueryBuilder(QueryObject query) {

        ownUser ??= await userService.GetOwnUser();

        if (ownUser is not null) {
            query.AddFilter("UserId", ownUser.EntryId, FilterType.Equal);
        }

        return query;
    }

    async Task CreateInstitutePositionUser(InstitutePositionUser entry) {

        var parameters =
            new Dictionary<string, object> {
                { "Model", entry },
            };

        // Opens the dialog seeded with the given entry. A cancelled or null result returns early
        // and leaves the data untouched.
        var (dialogResult, positionUser) = await popupService.ShowDialog<InstitutePositionUserDialog, InstitutePositionUser>(parameters: parameters);

        if (dialogResult != PopupDialogResult.Ok || positionUser == null) {
            return;
        }

        // The callback shows the standard create message built from the response, and the grid
        // reloads once the call has returned.
        await institutePositionUserService.Create(positionUser, response => DefaultErrorProvider.ShowDefaultCreateSuccessMessage(response, popupService));
        await RefreshData();
    }

    async Task DeleteInstitutePositionUser(InstitutePositionUser entry) {
        // Any dialog outcome other than Ok, including dismissal, stops the delete before the
        // service is called.
        if (await popupService.ShowMessageDialog<InstituteLanguageModel>(DialogType.Confirm, x => x.Messages.ConfirmDeleteMessage) != PopupDialogResult.Ok) {
            return;
        }

        await institutePositionUserService.Delete(entry.EntryId, response => DefaultErrorProvider.ShowDefaultDeleteSuccessMessage(response, popupService));
        await RefreshData();
    }

    async Task UpdateInstitutePositionUser(InstitutePositionUser entry) {

        var parameters =
            new Dictionary<string, object> {
                { "Model", entry },
            };

        var (dialogResult, positionUser) = await popupService.ShowDialog<InstitutePositionUserDialog, InstitutePositionUser>(parameters: parameters);

        if (dialogResult != PopupDialogResult.Ok || positionUser == null) {
            return;
        }

        // The Institute, Position and User properties are handed to the service as updateBy,
        // together with the original entry and the edited copy returned by the dialog.
        var updateBy = new List<System.Linq.Expressions.Expression<Func<InstitutePositionUser, object>>>(){
        i => i.Institute,
        i => i.Position,
        i => i.User
    };

        // The entry is identified by the original EntryId. The callback shows the standard edit
        // message, and the grid is reloaded afterwards.
        await institutePositionUserService.Update(entry.EntryId, entry, positionUser, updateBy, null, response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));
        await RefreshData();
    }

    /// <summary>
    /// Must be called only after the first render, because dataGrid is assigned then. The grid
    /// re-runs its DataSource and count callbacks, so the user filter is applied again.
    /// </summary>
    public async Task RefreshData() {
        await dataGrid.RefreshData();
    }
}
