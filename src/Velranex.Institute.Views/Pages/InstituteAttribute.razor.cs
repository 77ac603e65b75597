/*
 * Renders a Blazor page, built entirely by hand through the render tree, that shows institute
 * attributes in a paged, sortable, filterable grid with refresh, create, edit and delete buttons.
 * The grid fetches rows and counts through two delegates. These wrap the grid's filter, sort and
 * paging values into a QueryObject and pass it to the attribute service. Create, edit and delete
 * buttons are added only when the UI settings allow the matching operation. Each one opens a
 * dialog or a confirmation and then reloads the grid through the component reference captured
 * while rendering. RefreshData therefore depends on that capture having happened.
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
using Velranex.Core.Views.ViewLogic;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.Languages;
using Velranex.Institute.Models.UI;
using Velranex.Institute.Shared;
using Velranex.Institute.Views.Components.Dialogs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Layout = Velranex.Core.Views.Layouts.AuthorizedLayout;

namespace Velranex.Institute.Views.Pages;

/// <summary>
/// The institute UI
/// </summary>
[Microsoft.AspNetCore.Components.Route("/institute/bases/instituteattribute")]
[Authorize]
[Layout(typeof(Layout))]
public class InstituteAttribute : UiElement
{
    /// <summary>
    /// The navigation manager
    /// </summary>
    [Inject] private NavigationManager navigationManager { get; set; }

    /// <summary>
    /// The reference to entry service
    /// </summary>
    [Inject] private IInstituteAttributeService instituteAttributeService { get; set; }

    /// <summary>
    /// The popup service
    /// </summary>
    [Inject] private PopupService popupService { get; set; }

    /// <summary>
    /// The localization service
    /// </summary>
    [Inject] private ILocalizationService localization { get; set; }

    /// <inheritdoc />
    public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object> UiSettingsSelector =>
        CreateUiSettingsSelector<InstituteUiSettingsModel>(x => x?.InstituteAttribute);


    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree, so it stays null until the
    /// grid component has rendered; RefreshData calls through it.
    /// </summary>
    private IDataGrid<Models.InstituteAttribute> dataGrid;

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // When the base class reports that the page must not render in the current scope, the user
        // is redirected to the index page and the early return leaves the render tree empty.
        if (!RenderInCurrentScope)
        {
            navigationManager.NavigateTo("./index");
            return;
        }

        (Expression<Func<Models.InstituteAttribute, object>>, SortDirection)? defaultSorting =
            ((Expression<Func<Models.InstituteAttribute, object>>)(u => u.CreatedAt), SortDirection.Descending);

        // Sequence numbers 0 to 80 are fixed literals because Blazor's diffing matches frames by
        // these numbers; any new frame needs its own unused number rather than a reused or
        // computed one. The default sorting above orders rows by CreatedAt, newest first.
        builder.OpenComponent<DataGrid<Models.InstituteAttribute, Models.InstituteAttribute>>(0);
        builder.AddAttribute(1, "Header",
            localization.GetString<InstituteLanguageModel>(x => x.Menu.SubMenuBaseDatas.Attribute));
        // The grid calls this with a filter dictionary keyed by string, a sort pair and two ints;
        // all four are passed unchanged to QueryObject.FromBasicParts, and the resulting query
        // goes to the service.
        builder.AddAttribute(2, "DataSource",
            new Func<Dictionary<string, IEnumerable<(string, string)>>, (string, string), int, int, Task<IEnumerable<Models.InstituteAttribute>>>(
                (f, s, o, l) => ReadFilteredEntries(QueryObject.FromBasicParts(f, s, o, l))));
        // The count query keeps the same filters but passes null for sort and both ints, so the
        // total covers every matching row rather than one page, which the grid needs for its
        // pager.
        builder.AddAttribute(3, "FilteredItemsCount",
            new Func<Dictionary<string, IEnumerable<(string, string)>>, Task<int>>(
                f => CountEntities(QueryObject.FromBasicParts(f, null, null, null))));
        // Page sizes offered to the user, for example 50 rows per request with the count query
        // still returning the full total.
        builder.AddAttribute(4, "PageSizeOptions", new[] { 10, 50, 70, 100 });
        builder.AddAttribute(5, "MultiSelection", false);
        builder.AddAttribute(6, "DefaultSorting", defaultSorting);
        builder.AddAttribute(7, "Class", "mt-3");
        builder.AddAttribute(8, "UserPreferenceStorageKey", "InstituteAttributeDataGrid");
        builder.AddAttribute(9, "Striped", true);
        builder.AddAttribute(10, "DataGridToolBarContent", (RenderFragment)(toolbarBuilder =>
        {
            toolbarBuilder.OpenComponent<MudIconButton>(11);
            toolbarBuilder.AddAttribute(12, "Color", Color.Primary);
            toolbarBuilder.AddAttribute(13, "Variant", Variant.Filled);
            toolbarBuilder.AddAttribute(14, "DisableElevation", true);
            toolbarBuilder.AddAttribute(15, "Icon", Icons.Material.Filled.Refresh);
            // The refresh button is always present and reloads the grid directly through
            // RefreshData.
            toolbarBuilder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshData));
            toolbarBuilder.CloseComponent();

            // The create button is added only when the InstituteAttribute settings list Create;
            // the null-conditional turns a missing InstituteAttribute section into null
            // operations, and IsOperationAvailable decides from that.
            if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteAttribute?.Operations, UiOperation.Create))
            {
                toolbarBuilder.OpenComponent<MudIconButton>(17);
                toolbarBuilder.AddAttribute(18, "Variant", Variant.Filled);
                toolbarBuilder.AddAttribute(19, "Color", Color.Tertiary);
                toolbarBuilder.AddAttribute(20, "DisableElevation", true);
                toolbarBuilder.AddAttribute(21, "Class", "ml-2");
                toolbarBuilder.AddAttribute(22, "Icon", Icons.Material.Filled.Add);
                toolbarBuilder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateInstituteAttribute));
                toolbarBuilder.CloseComponent();
            }
        }));
        // Four columns follow: value type, name, description and creation time; the type and date
        // columns are sortable but not filterable, while name and description are both.
        builder.AddAttribute(24, "DataGridColumns", (RenderFragment)(columnBuilder =>
        {
            columnBuilder.OpenComponent<DataGridColumn<Models.InstituteAttribute>>(25);
            columnBuilder.AddAttribute(26, "Sortable", true);
            columnBuilder.AddAttribute(27, "Filterable", false);
            // The column sorts on the raw ValueType property, while the cell below shows a
            // localized label for it.
            columnBuilder.AddAttribute(28, "Property", (Expression<Func<Models.InstituteAttribute, object>>)(d => d.ValueType));
            columnBuilder.AddAttribute(29, "Title", localization.GetString<InstituteLanguageModel>(x => x.DataGrid.TypeColumn));
            columnBuilder.AddAttribute(30, "CellTemplate", (RenderFragment<Models.InstituteAttribute>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudChip<string>>(31);
                cellBuilder.AddAttribute(32, "Class", "d-flex");
                cellBuilder.AddAttribute(33, "Label", true);
                // The chip text is the localized name of the InstituteAttributeValueType enum
                // member, so the raw enum value is never shown.
                cellBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(chipBuilder =>
                    chipBuilder.AddContent(35,
                        localization.GetEnumAsString<InstituteLanguageModel>(typeof(InstituteAttributeValueType), context.ValueType))));
                cellBuilder.CloseComponent();
            }));
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<DataGridColumn<Models.InstituteAttribute>>(37);
            columnBuilder.AddAttribute(38, "Sortable", true);
            columnBuilder.AddAttribute(39, "Filterable", true);
            columnBuilder.AddAttribute(40, "Property", (Expression<Func<Models.InstituteAttribute, object>>)(t => t.Name));
            columnBuilder.AddAttribute(41, "Title", localization.GetString<InstituteLanguageModel>(x => x.DataGrid.NameColumn));
            // The stored Name is looked up through GetStringOrDefault with "" as the default
            // argument instead of being printed directly.
            columnBuilder.AddAttribute(42, "CellTemplate", (RenderFragment<Models.InstituteAttribute>)(context => cellBuilder =>
                cellBuilder.AddContent(43, localization.GetStringOrDefault(context.Name, ""))));
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<DataGridColumn<Models.InstituteAttribute>>(45);
            columnBuilder.AddAttribute(46, "Sortable", true);
            columnBuilder.AddAttribute(47, "Filterable", true);
            columnBuilder.AddAttribute(48, "Property", (Expression<Func<Models.InstituteAttribute, object>>)(t => t.Description));
            columnBuilder.AddAttribute(49, "Title", localization.GetString<InstituteLanguageModel>(x => x.DataGrid.DescriptionColumn));
            // Description is resolved the same way as Name, through GetStringOrDefault with "" as
            // the default argument.
            columnBuilder.AddAttribute(50, "CellTemplate", (RenderFragment<Models.InstituteAttribute>)(context => cellBuilder =>
                cellBuilder.AddContent(51, localization.GetStringOrDefault(context.Description, ""))));
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<DataGridColumn<Models.InstituteAttribute>>(53);
            columnBuilder.AddAttribute(54, "Property", (Expression<Func<Models.InstituteAttribute, object>>)(d => d.CreatedAt));
            columnBuilder.AddAttribute(55, "Title", localization.GetString<InstituteLanguageModel>(x => x.DataGrid.CreatedAtColumn));
            columnBuilder.AddAttribute(56, "Sortable", true);
            columnBuilder.AddAttribute(57, "Filterable", false);
            // CreatedAt is formatted by the localization service as a combined date and time.
            columnBuilder.AddAttribute(58, "CellTemplate", (RenderFragment<Models.InstituteAttribute>)(context => cellBuilder =>
                cellBuilder.AddContent(59, localization.GetDateTimeAsString(context.CreatedAt, DateTimeType.DateTime))));
            columnBuilder.CloseComponent();
        }));
        // The row template runs once per row; context is that row's entity, and each button's
        // closure captures it, so edit and delete act on the clicked row.
        builder.AddAttribute(60, "DataGridRowActions", (RenderFragment<Models.InstituteAttribute>)(context => actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudStack>(61);
            actionsBuilder.AddAttribute(62, "Class", "my-1");
            actionsBuilder.AddAttribute(63, "Spacing", 1);
            actionsBuilder.AddAttribute(64, "Row", true);
            actionsBuilder.AddAttribute(65, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                // The edit button appears only when the settings allow Update; its tooltip uses
                // the shared core language model, not the institute one.
                if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteAttribute?.Operations, UiOperation.Update))
                {
                    stackBuilder.OpenComponent<MudIconButton>(66);
                    stackBuilder.AddAttribute(67, "Icon", Icons.Material.Filled.Edit);
                    stackBuilder.AddAttribute(68, "Variant", Variant.Outlined);
                    stackBuilder.AddAttribute(69, "Size", Size.Small);
                    stackBuilder.AddAttribute(70, "Color", Color.Info);
                    stackBuilder.AddAttribute(71, "Title", localization.GetString<CoreLanguageModel>(x => x.General.Edit));
                    stackBuilder.AddAttribute(72, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateInstituteAttribute(context)));
                    stackBuilder.CloseComponent();
                }

                // The delete button is guarded separately by the Delete operation, so a row can
                // show edit, delete, both or neither.
                if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteAttribute?.Operations, UiOperation.Delete))
                {
                    stackBuilder.OpenComponent<MudIconButton>(73);
                    stackBuilder.AddAttribute(74, "Icon", Icons.Material.Filled.Delete);
                    stackBuilder.AddAttribute(75, "Variant", Variant.Outlined);
                    stackBuilder.AddAttribute(76, "Size", Size.Small);
                    stackBuilder.AddAttribute(77, "Color", Color.Error);
                    stackBuilder.AddAttribute(78, "Title", localization.GetString<CoreLanguageModel>(x => x.General.Delete));
                    stackBuilder.AddAttribute(79, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteInstituteAttribute(context)));
                    stackBuilder.CloseComponent();
                }
            }));
            actionsBuilder.CloseComponent();
        }));
        // Blazor accepts attributes only directly after the component frame, so this capture has
        // to come after every AddAttribute call. The instance is cast to the concrete grid type
        // and stored in the IDataGrid field that RefreshData uses.
        builder.AddComponentReferenceCapture(80,
            value => dataGrid = (DataGrid<Models.InstituteAttribute, Models.InstituteAttribute>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// This function is called when data is filtered for the data grid
    /// It invokes the service for reading filtered data
    /// </summary>
    /// <param name="query">The query.</param>
    /// <returns></returns>
    private async Task<IEnumerable<Models.InstituteAttribute>> ReadFilteredEntries(
        Core.Models.Technical.Query.QueryObject query)
        => await instituteAttributeService.Get(query);

    /// <summary>
    /// Counts the entities.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <returns></returns>
    private async Task<int> CountEntities(Core.Models.Technical.Query.QueryObject query)
        => await instituteAttributeService.GetCount(query);

    /// <summary>
    /// Creates a new entity
    /// </summary>
    private async Task CreateInstituteAttribute()
    {
        // The dialog's result is not examined, so the grid reloads after every close, whether or
        // not an entry was saved.
        await popupService.ShowDialog<InstituteAttributeDialog>();
        await RefreshData();
    }

    /// <summary>
    /// Deletes the entity
    /// </summary>
    /// <param name="entry"></param>
    private async Task DeleteInstituteAttribute(Models.InstituteAttribute entry)
    {
        // Asks a yes/no question using the institute's localized confirm-delete message before
        // anything is removed.
        var result =
            await popupService.ShowMessageDialog<InstituteLanguageModel>(Core.Models.General.Popup.DialogType.Question, x => x.Messages.ConfirmDeleteMessage);

        // Any result other than Yes, such as No or a dismissed dialog, returns without calling the
        // service or refreshing.
        if (result != Core.Models.General.Popup.PopupDialogResult.Yes)
            return;

        // Delete receives the entry's EntryId and a callback that gets the service response and
        // shows the default delete success message; the awaited return value is discarded.
        _ = await instituteAttributeService.Delete(entry.EntryId,
            response => Core.Views.ViewLogic.DefaultErrorProvider.ShowDefaultDeleteSuccessMessage(response, popupService));
        // The grid reloads after the delete call completes, so the removed row disappears without
        // a manual refresh.
        await RefreshData();
    }

    /// <summary>
    /// Updates the entity
    /// </summary>
    /// <param name="entry"></param>
    private async Task UpdateInstituteAttribute(Models.InstituteAttribute entry)
    {
        // The dialog gets the clicked row as its Model and a flag that makes the attribute value
        // type read-only, so editing can change other fields but not the value type.
        var parameters = new Dictionary<string, object>()
        {
            { nameof(InstituteAttributeDialog.Model), entry },
            { nameof(InstituteAttributeDialog.AttributeValueTypeIsReadOnly), true }
        };

        // The same dialog type serves create and update; here the parameters switch it to editing
        // the given entry, and the grid reloads once it closes.
        await popupService.ShowDialog<InstituteAttributeDialog>(parameters: parameters);
        await RefreshData();
    }

    /// <summary>
    /// Gets the entities count entities.
    /// </summary>
    /// <returns></returns>
    private async Task GetInstituteAttributeCount()
    {
        await instituteAttributeService.GetCount();
        await RefreshData();
    }

    /// <summary>
    /// Refreshes the data.
    /// </summary>
    /// <returns></returns>
    public async Task RefreshData() =>
        await dataGrid.RefreshData();
}
