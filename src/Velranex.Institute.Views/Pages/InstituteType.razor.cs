/*
 * Renders a routed, authorized page that lists institute types in a shared data grid and lets the
 * user refresh, create, edit and delete them. The grid fetches each page of rows and the filtered
 * total through two delegates. These delegates turn the grid's filter, sort and paging arguments
 * into a QueryObject and pass it to the institute type service. The create, edit and delete
 * buttons appear only when the page's UI settings list that operation. A completed create, a
 * confirmed delete and an accepted edit each end by calling RefreshData. RefreshData relies on the
 * grid reference captured while rendering, so those handlers depend on the grid having rendered at
 * least once.
 */
using Velranex.Core.Shared.UI;
using Velranex.Core.Views.Components.DataGrid;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.Languages;
using Velranex.Institute.Models.UI;
using Velranex.Institute.Views.Components.Dialogs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Velranex.Core.Models.General.BaseClasses;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Models.UI;
using Velranex.Core.Shared.Helpers;
using Velranex.Core.Views.Components.Base;
using Velranex.Core.Views.Layouts;
using Velranex.Core.Views.ViewLogic;
using Velranex.Core.Models.Technical.HttpRequest;
using System.Linq.Expressions;

namespace Velranex.Institute.Views.Pages
{
    /// <summary>
    /// InstituteType
    /// </summary>
    [Route("/institute/bases/institutetype")]
    [Authorize]
    [Layout(typeof(AuthorizedLayout))]
    public class InstituteType : UiElement
    {
        /// <summary>
        /// Filled by dependency injection before rendering; navigationManager is used only for the
        /// redirect taken when the page must not render in the current scope.
        /// </summary>
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private IInstituteTypeService instituteTypeService { get; set; }
        [Inject] private PopupService popupService { get; set; }
        [Inject] private ILocalizationService localization { get; set; }

        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree and null until then, so
        /// RefreshData must not run before the grid has been rendered.
        /// </summary>
        private IDataGrid<Models.InstituteType> dataGrid = null!;

        /// <summary>
        /// Global ui settings selector for all needed ui settings for this page
        /// </summary>
        public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object> UiSettingsSelector => CreateUiSettingsSelector<InstituteUiSettingsModel>(x => x?.InstituteType);

        /// <summary>
        /// Builds the render tree of the page
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // When RenderInCurrentScope is false no grid is built at all and the user is sent to
            // ./index instead.
            if (RenderInCurrentScope)
            {
                // Both type arguments are InstituteType. The sequence numbers passed to every Open
                // and Add call are fixed per call site so the renderer can diff one render against
                // the next.
                builder.OpenComponent<DataGrid<Models.InstituteType, Models.InstituteType>>(0);
                builder.AddAttribute(1, "Header", localization.GetString((InstituteLanguageModel x) => x.Menu.SubMenuBaseDatas.Type));
                // The grid calls this with its filter dictionary of column to value and display
                // pairs, the sort column and direction, and two ints. All of these are handed
                // unchanged to QueryObject.FromBasicParts, so the service receives exactly what
                // the grid asked for.
                builder.AddAttribute(2, "DataSource", new Func<Dictionary<string, IEnumerable<(string Value, string Display)>>, ( string SortColumn, string SortDirection), int, int, Task<IEnumerable<Models.InstituteType>>>((f, s, o, l) => ReadFilteredEntries(QueryObject.FromBasicParts(f, s, o, l))));
                // The count query is built from the filter alone, so the total reflects filtering
                // but ignores sorting and paging.
                builder.AddAttribute(3, "FilteredItemsCount", new Func<Dictionary<string, IEnumerable<(string Value, string Display)>>, Task<int>>(f => CountEntities(QueryObject.FromBasicParts(f))));
                builder.AddAttribute(4, "PageSizeOptions", new int[] { 10, 50, 70, 100 });
                builder.AddAttribute(5, "MultiSelection", false);
                // Passed as a nullable tuple of field selector and direction, so rows start newest
                // first by CreatedAt until the user picks another sort.
                builder.AddAttribute(6, "DefaultSorting", (( Expression<Func<Models.InstituteType, object>> Field,  SortDirection Direction)?)( u => u.CreatedAt, SortDirection.Descending));
                builder.AddAttribute(7, "Class", "mt-3");
                // String key the grid receives for storing this user's grid preferences; keep it
                // distinct from the keys other grids use.
                builder.AddAttribute(8, "UserPreferenceStorageKey", "InstituteTypeDataGrid");
                builder.AddAttribute(9, "Striped", true);
                // The refresh button is always present, while the add button depends on the Create
                // operation being enabled for this page.
                builder.AddAttribute(10, "DataGridToolBarContent", (Microsoft.AspNetCore.Components.RenderFragment)((toolbarBuilder) =>
                {
                    toolbarBuilder.OpenComponent<MudIconButton>(11);
                    toolbarBuilder.AddAttribute(12, "Color", Color.Primary);
                    toolbarBuilder.AddAttribute(13, "Variant", Variant.Filled);
                    toolbarBuilder.AddAttribute(14, "DisableElevation", true);
                    toolbarBuilder.AddAttribute(15, "Icon", Icons.Material.Filled.Refresh);
                    toolbarBuilder.AddAttribute(16, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RefreshData));
                    toolbarBuilder.CloseComponent();
                    // The null-conditional access means missing InstituteType settings reach
                    // IsOperationAvailable as a null operations list; how that is treated is
                    // decided there.
                    if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteType?.Operations, UiOperation.Create))
                    {
                        toolbarBuilder.OpenComponent<MudIconButton>(17);
                        toolbarBuilder.AddAttribute(18, "Variant", Variant.Filled);
                        toolbarBuilder.AddAttribute(19, "Color", Color.Tertiary);
                        toolbarBuilder.AddAttribute(20, "DisableElevation", true);
                        toolbarBuilder.AddAttribute(21, "Class", "ml-2");
                        toolbarBuilder.AddAttribute(22, "Icon", Icons.Material.Filled.Add);
                        toolbarBuilder.AddAttribute(23, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CreateInstituteType));
                        toolbarBuilder.CloseComponent();
                    }
                }));
                builder.AddAttribute(24, "DataGridColumns", (Microsoft.AspNetCore.Components.RenderFragment)((columnBuilder) =>
                {
                    // Name is sorted and filtered by the t => t.Name selector, but each cell shows
                    // it through GetStringOrDefault, so a stored name that matches a localization
                    // entry is shown translated.
                    __Blazor.Velranex.Institute.Views.Pages.InstituteType.TypeInference.CreateDataGridColumn_0<Velranex.Institute.Models.InstituteType>(columnBuilder, 25, 26, true, 27, true, 28, t => t.Name, 29, localization.GetString((InstituteLanguageModel x) => x.DataGrid.NameColumn), 30, (Models.InstituteType context) => (Microsoft.AspNetCore.Components.RenderFragment)((cellBuilder) => {
                        cellBuilder.AddContent(31, localization.GetStringOrDefault(context.Name, ""));
                    }                    ));
                    columnBuilder.AddMarkupContent(32, "\r\n\r\n            ");
                    // Description follows the same pattern as Name: the raw property drives
                    // sorting and filtering, and the cell shows its localized form.
                    __Blazor.Velranex.Institute.Views.Pages.InstituteType.TypeInference.CreateDataGridColumn_1<Velranex.Institute.Models.InstituteType>(columnBuilder, 33, 34, true, 35, true, 36, t => t.Description, 37, localization.GetString((InstituteLanguageModel x) => x.DataGrid.DescriptionColumn), 38, (Models.InstituteType context) => (Microsoft.AspNetCore.Components.RenderFragment)((cellBuilder) => {
                        cellBuilder.AddContent(39, localization.GetStringOrDefault(context.Description, ""));
                    }                    ));
                    columnBuilder.AddMarkupContent(40, "\r\n\r\n            ");
                    // The CreatedAt cell is formatted by the localization service with the short
                    // date-time pattern, which keeps it consistent with the user's culture.
                    __Blazor.Velranex.Institute.Views.Pages.InstituteType.TypeInference.CreateDataGridColumn_2<Velranex.Institute.Models.InstituteType>(columnBuilder, 41, 42, d => d.CreatedAt, 43, localization.GetString((InstituteLanguageModel x) => x.DataGrid.CreatedAtColumn), 44, true, 45, false, 46, (Models.InstituteType context) => (Microsoft.AspNetCore.Components.RenderFragment)((cellBuilder) => {
                        cellBuilder.AddContent(47, localization.GetDateTimeAsString(context.CreatedAt, Core.Models.General.DateTimeType.DateTimeShort));
                    }                    ));
                }));
                // The row actions fragment is invoked once per row with that row's InstituteType
                // as context. The buttons inside close over it, so each acts on its own entry.
                builder.AddAttribute(48, "DataGridRowActions", (Microsoft.AspNetCore.Components.RenderFragment<Velranex.Institute.Models.InstituteType>)((context) => (Microsoft.AspNetCore.Components.RenderFragment)((actionsBuilder) => {
                    actionsBuilder.OpenComponent<MudStack>(49);
                    actionsBuilder.AddAttribute(50, "Class", "my-1");
                    actionsBuilder.AddAttribute(51, "Spacing", 1);
                    actionsBuilder.AddAttribute(52, "Row", true);
                    actionsBuilder.AddAttribute(53, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((stackBuilder) =>
                    {
                        // Edit is shown only for the Update operation and Delete only for the
                        // Delete operation, each checked separately per row.
                        if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteType?.Operations, UiOperation.Update))
                        {
                            stackBuilder.OpenComponent<MudIconButton>(54);
                            stackBuilder.AddAttribute(55, "Icon", Icons.Material.Filled.Edit);
                            stackBuilder.AddAttribute(56, "Variant", Variant.Outlined);
                            stackBuilder.AddAttribute(57, "Size", Size.Small);
                            stackBuilder.AddAttribute(58, "Color", Color.Info);
                            stackBuilder.AddAttribute(59, "Title", localization.GetString((CoreLanguageModel x) => x.General.Edit));
                            // Edit and Delete each pass the captured row to their handler through
                            // a lambda, because the handlers take an entry while
                            // EventCallback.Factory.Create expects a parameterless or
                            // MouseEventArgs delegate.
                            stackBuilder.AddAttribute(60, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => UpdateInstituteType(context)));
                            stackBuilder.CloseComponent();
                        }
                        if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteType?.Operations, UiOperation.Delete))
                        {
                            stackBuilder.OpenComponent<MudIconButton>(61);
                            stackBuilder.AddAttribute(62, "Icon", Icons.Material.Filled.Delete);
                            stackBuilder.AddAttribute(63, "Variant", Variant.Outlined);
                            stackBuilder.AddAttribute(64, "Size", Size.Small);
                            stackBuilder.AddAttribute(65, "Color", Color.Error);
                            stackBuilder.AddAttribute(66, "Title", localization.GetString((CoreLanguageModel x) => x.General.Delete));
                            stackBuilder.AddAttribute(67, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => DeleteInstituteType(context)));
                            stackBuilder.CloseComponent();
                        }
                    }));
                    actionsBuilder.CloseComponent();
                }
                )));
                // Stores the rendered grid instance in dataGrid; this is the only place the field
                // is set.
                builder.AddComponentReferenceCapture(68, (value) => {
                    dataGrid = (Velranex.Core.Views.Components.DataGrid.DataGrid<Velranex.Institute.Models.InstituteType, Velranex.Institute.Models.InstituteType>)value;
                }
                );
                builder.CloseComponent();
            }
            else
            {
                // replace false keeps the current page in browser history, and forceLoad false
                // keeps the navigation inside the client app.
                navigationManager.NavigateTo("./index", replace: false, forceLoad: false);
            }
        }

        /// <summary>
        /// Returns the page of rows the service yields for the grid-built query, without further
        /// filtering.
        /// </summary>
        private async Task<IEnumerable<Models.InstituteType>> ReadFilteredEntries(QueryObject query)
            => await instituteTypeService.Get(query);

        private async Task<int> CountEntities(QueryObject query)
            => await instituteTypeService.GetCount(query);

        /// <summary>
        /// The dialog is shown without parameters and its result is not inspected, so the grid
        /// reloads whether the user saved or cancelled.
        /// </summary>
        private async Task CreateInstituteType()
        {
            await popupService.ShowDialog<InstituteTypeDialog>();
            await RefreshData();
        }

        private async Task DeleteInstituteType(Models.InstituteType entry)
        {
            // Asks for confirmation with a question dialog; anything other than Yes, including
            // closing the dialog, ends the method without deleting.
            var choice = await popupService.ShowMessageDialog(Core.Models.General.Popup.DialogType.Question, (InstituteLanguageModel x) => x.Messages.ConfirmDeleteMessage);

            if (choice != Core.Models.General.Popup.PopupDialogResult.Yes)
                return;

            // Deletes by EntryId and passes a callback through which DefaultErrorProvider shows
            // the delete success message based on the service response.
            await instituteTypeService.Delete(entry.EntryId, response => DefaultErrorProvider.ShowDefaultDeleteSuccessMessage(response, popupService));
            await RefreshData();
        }


        private async Task UpdateInstituteType(Models.InstituteType entry)
        {
            // Loads the entry with details by EntryId; that object, not the grid row, becomes the
            // dialog's Model.
            var typeWithDetails = await instituteTypeService.GetTypeWithDetails(entry.EntryId);

            if (typeWithDetails is not null)
            {
                typeWithDetails.Clone();
            }

            if (typeWithDetails is not null)
            {
                var dialogParameters = new Dictionary<string, object?>
                {
                    { nameof(InstituteTypeDialog.Model), typeWithDetails}
                };

                // The dialog returns both its result and the edited value. A result other than Ok,
                // or a null value, returns early and leaves the grid untouched.
                var (dialogResult, updatedValue) = await popupService.ShowDialog<InstituteTypeDialog, Models.InstituteType>(parameters: dialogParameters);

                if (dialogResult != Core.Models.General.Popup.PopupDialogResult.Ok || updatedValue is null)
                    return;
            }

            // Reached after an accepted edit, or when no detailed entry was found, in which case
            // the grid reloads without any dialog being shown.
            await RefreshData();
        }

        /// <summary>
        /// Calls the service's parameterless GetCount and then reloads the grid through
        /// RefreshData.
        /// </summary>
        private async Task GetInstituteTypeCount()
        {
            await instituteTypeService.GetCount();

            await RefreshData();
        }

        /// <summary>
        /// Refreshes the data displayed in the entry data grid asynchronously.
        /// This method is typically called to update the data after certain operations such as dialog confirmations,
        /// ensuring that the displayed data is current and accurate.
        /// </summary>
        /// <returns>
        /// A task representing the asynchronous operation of refreshing the data in the data grid.
        /// </returns>
        public async Task RefreshData()
            => await dataGrid.RefreshData();
    }
}
