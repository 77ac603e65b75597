/*
 * Serves a routed, authorized Blazor page that builds, entirely in code, a paged and filterable
 * grid of institute positions. The grid pulls rows and totals through two delegates: each wraps
 * the grid's arguments into a QueryObject and hands it to the position service. Toolbar and row
 * buttons either open the shared position dialog (empty for create, pre-filled for edit) or
 * confirm and delete an entry. Each action then reloads through the captured grid reference. The
 * create, edit and delete buttons are emitted only when the position UI settings allow that
 * operation, and when RenderInCurrentScope is false the page emits no grid and navigates to the
 * index instead.
 */
using System.Linq.Expressions;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.UI;
using Velranex.Core.Shared.UI;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Components.DataGrid;
using Velranex.Core.Views.Layouts;
using Velranex.Core.Views.ViewLogic;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.Languages;
using Velranex.Institute.Models.UI;
using Velranex.Institute.Views.Components.Dialogs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;

namespace Velranex.Institute.Views.Pages;

/// <summary>
///     Represents a Data grid view for institute positions
/// </summary>
[Route("/institute/bases/instituteposition")]
[Authorize]
[Layout(typeof(AuthorizedLayout))]
public class InstitutePosition : UiElement
{
    /// <summary>
    /// These services are supplied by Blazor's dependency injection before the component renders;
    /// the null! initializers only quiet nullable warnings and are replaced by injection.
    /// </summary>
    [Inject] private IInstitutePositionService institutePositionService { get; set; } = null!;
    [Inject] private PopupService popupService { get; set; } = null!;
    [Inject] private ILocalizationService localization { get; set; } = null!;
    [Inject] private NavigationManager navigationManager { get; set; } = null!;

    /// <summary>
    /// DataGrid for institute positions.
    /// </summary>
    IDataGrid<Models.InstitutePosition> dataGrid = null!;

    /// <summary>
    /// Creates the view.
    /// </summary>
    /// <returns>The layout rendering tree.</returns>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Rendering depends on this flag; in the else branch no markup is produced and the user is
        // sent to ./index without forcing a full page load.
        if (RenderInCurrentScope)
        {
            #region GridInbox

            // The sequence numbers passed to Open, AddAttribute and AddContent are fixed literals
            // that rise through the method, 0 to 66. Blazor's diff matches render frames between
            // renders by these numbers, so they must stay hard-coded and each one must keep
            // pointing at the same piece of content.
            builder.OpenComponent<DataGrid<Models.InstitutePosition, Models.InstitutePosition>>(0);
            builder.AddAttribute(1, "Header",
                                   localization.GetString((InstituteLanguageModel x) => x.Menu.SubMenuBaseDatas.Position));
            // The grid invokes this delegate with its filters (a key mapped to string pairs), a
            // string pair for sorting and two integers. FromBasicParts packs all four into one
            // query that ReadFilteredEntries forwards to the service.
            builder.AddAttribute(2, "DataSource",
                                   new Func<Dictionary<string, IEnumerable<(string, string)>>, (string, string), int, int,
                                       Task<IEnumerable<Models.InstitutePosition>>>(
                                       (f, s, o, l) => ReadFilteredEntries(QueryObject.FromBasicParts(f, s, o, l))));
            // Counting passes only the filter dictionary to FromBasicParts, so the count query
            // carries no sort or integer parts, unlike the row query above.
            builder.AddAttribute(3, "FilteredItemsCount",
                                   new Func<Dictionary<string, IEnumerable<(string, string)>>, Task<int>>(
                                       (f) => CountEntities(QueryObject.FromBasicParts(f))));
            builder.AddAttribute(4, "PageSizeOptions", new[] { 10, 50, 70, 100 });
            builder.AddAttribute(5, "MultiSelection", false);
            // Rows start ordered by CreatedAt, newest first. The cast to Expression<Func<...,
            // object>> gives the grid an expression tree rather than a compiled delegate, with the
            // value boxed to object.
            builder.AddAttribute(6, "DefaultSorting",
                                   ((Expression<Func<Models.InstitutePosition, object>>)(u => u.CreatedAt),
                                    SortDirection.Descending));
            builder.AddAttribute(7, "Class", "mt-3");
            // Distinct string under which the grid keeps this page's user preferences; any other
            // grid given the same key would share them.
            builder.AddAttribute(8, "UserPreferenceStorageKey", "InstitutePositionDataGrid");
            builder.AddAttribute(9, "Striped", true);

            // The toolbar is a RenderFragment lambda, so its body, including the permission check
            // below, runs again each time the grid renders the toolbar.
            builder.AddAttribute(10, "DataGridToolBarContent", (RenderFragment)(toolBar =>
            {
                toolBar.OpenComponent<MudIconButton>(11);
                toolBar.AddAttribute(12, "Color", Color.Primary);
                toolBar.AddAttribute(13, "Variant", Variant.Filled);
                toolBar.AddAttribute(14, "DisableElevation", true);
                toolBar.AddAttribute(15, "Icon", Icons.Material.Filled.Refresh);
                // Creating the callback with this as receiver makes Blazor re-render this
                // component after RefreshData completes.
                toolBar.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshData));
                toolBar.CloseComponent();

                // The Create button is added only when the settings allow UiOperation.Create; the
                // ?. means a missing InstitutePosition section passes null operations to
                // IsOperationAvailable.
                if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstitutePosition?.Operations, UiOperation.Create))
                {
                    toolBar.OpenComponent<MudIconButton>(17);
                    toolBar.AddAttribute(18, "Variant", Variant.Filled);
                    toolBar.AddAttribute(19, "Class", "ml-2");
                    toolBar.AddAttribute(20, "Color", Color.Tertiary);
                    toolBar.AddAttribute(21, "DisableElevation", true);
                    toolBar.AddAttribute(22, "Icon", Icons.Material.Filled.Add);
                    toolBar.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateInstitutePosition));
                    toolBar.CloseComponent();
                }
            }));

            builder.AddAttribute(24, "DataGridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<DataGridColumn<Models.InstitutePosition>>(25);
                columns.AddAttribute(26, "Filterable", true);
                columns.AddAttribute(27, "Sortable", true);
                columns.AddAttribute(28, "Property", (Expression<Func<Models.InstitutePosition, object>>)(t => t.Name));
                columns.AddAttribute(29, "Title",
                                     localization.GetString((InstituteLanguageModel x) => x.DataGrid.NameColumn));
                // The row's Name is treated as a localization key and looked up with an
                // empty-string default, so the cell shows the localization service's text, not the
                // raw field.
                columns.AddAttribute(30, "CellTemplate",
                                     (RenderFragment<Models.InstitutePosition>)(context => cell =>
                                         cell.AddContent(31, localization.GetStringOrDefault(context.Name, ""))));
                columns.CloseComponent();

                columns.OpenComponent<DataGridColumn<Models.InstitutePosition>>(32);
                columns.AddAttribute(33, "Filterable", true);
                columns.AddAttribute(34, "Sortable", true);
                columns.AddAttribute(35, "Property", (Expression<Func<Models.InstitutePosition, object>>)(t => t.Description));
                columns.AddAttribute(36, "Title",
                                     localization.GetString((InstituteLanguageModel x) => x.DataGrid.DescriptionColumn));
                columns.AddAttribute(37, "CellTemplate",
                                     (RenderFragment<Models.InstitutePosition>)(context => cell =>
                                         cell.AddContent(38, localization.GetStringOrDefault(context.Description, ""))));
                columns.CloseComponent();

                columns.OpenComponent<DataGridColumn<Models.InstitutePosition>>(39);
                // Unlike the two columns above, this one is not marked filterable and has grouping
                // off; each cell formats CreatedAt through GetDateTimeAsString with
                // DateTimeType.Date.
                columns.AddAttribute(40, "Property", (Expression<Func<Models.InstitutePosition, object>>)(d => d.CreatedAt));
                columns.AddAttribute(41, "Title",
                                     localization.GetString((InstituteLanguageModel x) => x.DataGrid.CreatedAtColumn));
                columns.AddAttribute(42, "Sortable", true);
                columns.AddAttribute(43, "Groupable", false);
                columns.AddAttribute(44, "CellTemplate",
                                     (RenderFragment<Models.InstitutePosition>)(context => cell =>
                                         cell.AddContent(45, localization.GetDateTimeAsString(
                                                             context.CreatedAt,
                                                             DateTimeType.Date))));
                columns.CloseComponent();
            }));

            // Row actions is a RenderFragment<T>, so context is the row being rendered. Each
            // button lambda captures that row, which makes edit and delete act on the clicked
            // entry.
            builder.AddAttribute(46, "DataGridRowActions", (RenderFragment<Models.InstitutePosition>)(context => rowActions =>
            {
                rowActions.OpenComponent<MudStack>(47);
                rowActions.AddAttribute(48, "Class", "my-1");
                rowActions.AddAttribute(49, "Spacing", 1);
                rowActions.AddAttribute(50, "Row", true);
                rowActions.AddAttribute(51, "ChildContent", (RenderFragment)(stack =>
                {
                    // Both permission checks run once per rendered row, so a settings change shows
                    // up on the next render without rebuilding the columns.
                    if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstitutePosition?.Operations, UiOperation.Update))
                    {
                        stack.OpenComponent<MudIconButton>(52);
                        stack.AddAttribute(53, "Icon", Icons.Material.Filled.Edit);
                        stack.AddAttribute(54, "Variant", Variant.Outlined);
                        stack.AddAttribute(55, "Size", Size.Small);
                        stack.AddAttribute(56, "Color", Color.Info);
                        stack.AddAttribute(57, "Title", localization.GetString((CoreLanguageModel x) => x.General.Edit));
                        stack.AddAttribute(58, "OnClick",
                                           EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateInstitutePosition(context)));
                        stack.CloseComponent();
                    }

                    if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstitutePosition?.Operations, UiOperation.Delete))
                    {
                        stack.OpenComponent<MudIconButton>(59);
                        stack.AddAttribute(60, "Icon", Icons.Material.Filled.Delete);
                        stack.AddAttribute(61, "Variant", Variant.Outlined);
                        stack.AddAttribute(62, "Size", Size.Small);
                        stack.AddAttribute(63, "Color", Color.Error);
                        stack.AddAttribute(64, "Title", localization.GetString((CoreLanguageModel x) => x.General.Delete));
                        stack.AddAttribute(65, "OnClick",
                                           EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteInstitutePosition(context)));
                        stack.CloseComponent();
                    }
                }));
                rowActions.CloseComponent();
            }));

            // Reference capture stores the grid instance once it is created; RefreshData and every
            // action below reach the grid only through this field.
            builder.AddComponentReferenceCapture(66, value => dataGrid = (IDataGrid<Models.InstitutePosition>)value);
            builder.CloseComponent();

            #endregion
        }
        else
        {
            //Return user when page start to redirect 
            navigationManager.NavigateTo("./index", replace: false, forceLoad: false);
        }
    }

    /// <inheritdoc/>
    public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object> UiSettingsSelector =>
        UiElement.CreateUiSettingsSelector<InstituteUiSettingsModel>(x => x?.InstitutePosition);

    /// <summary>
    /// Executed to read institute positions.
    /// </summary>
    /// <param name="query">The query to read from.</param>
    private async Task<IEnumerable<Models.InstitutePosition>> ReadFilteredEntries(QueryObject query) =>
        await institutePositionService.Get(query);

    /// <summary>
    /// Executed to count institute positions.
    /// </summary>
    /// <param name="query">The query to count.</param>
    private async Task<int> CountEntities(QueryObject query) =>
        await institutePositionService.GetCount(query);

    /// <summary>
    /// Create Institute Position Form.
    /// </summary>
    private async Task CreateInstitutePosition()
    {
        // ShowDialog is awaited, so the refresh runs only after the dialog closes, and it runs
        // whatever the dialog's outcome was.
        await popupService.ShowDialog<InstitutePositionDialog>();

        await RefreshData();
    }

    /// <summary>
    /// Delete Institute Position Form.
    /// </summary>
    private async Task DeleteInstitutePosition(Models.InstitutePosition entry)
    {
        // A Yes/No confirmation guards the delete; any result other than Yes returns before the
        // service is called.
        var decision = await popupService.ShowMessageDialog<InstituteLanguageModel>(
            Core.Models.General.Popup.DialogType.YesNo,
            x => x.Messages.ConfirmDeleteMessage);

        if (decision != Core.Models.General.Popup.PopupDialogResult.Yes)
            return;

        // The service receives only EntryId, and its response is routed through
        // DefaultErrorProvider to show the standard delete-success popup. The grid reloads once
        // Delete returns.
        await institutePositionService.Delete(entry.EntryId,
                                                 response => DefaultErrorProvider.ShowDefaultDeleteSuccessMessage(response, popupService));
        await RefreshData();
    }

    /// <summary>
    /// Update Institute Position Form.
    /// </summary>
    private async Task UpdateInstitutePosition(Models.InstitutePosition entry)
    {
        // Passing the existing row as the dialog's Model parameter is the only difference from the
        // parameterless create call, and it is what puts the dialog in edit mode for that entry.
        var parameters = new Dictionary<string, object>() { ["Model"] = entry, };
        await popupService.ShowDialog<InstitutePositionDialog>(parameters: parameters);

        await RefreshData();
    }

    /// <summary>
    /// Count Institute Positions.
    /// </summary>
    private async Task GetInstitutePositionCount()
    {
        await institutePositionService.GetCount();
        // The count result above is not kept; afterwards the grid reloads through the same path as
        // the toolbar refresh button.
        await RefreshData();
    }

    /// <summary>
    /// Refreshes the data grid.
    /// </summary>
    public async Task RefreshData() =>
        await dataGrid.RefreshData();
}
