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
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private IInstituteTypeService instituteTypeService { get; set; }
        [Inject] private PopupService popupService { get; set; }
        [Inject] private ILocalizationService localization { get; set; }

        private IDataGrid<Models.InstituteType> dataGrid = null!;

        /// <summary>
        /// Global ui settings selector for all needed ui settings for this page
        /// </summary>
        public override Func<IReadOnlyDictionary<string, UiSettingsModel>, object> UiSettingsSelector => CreateUiSettingsSelector<InstituteUiSettingsModel>(x => x?.InstituteType);

        /// <summary>
        /// Builds the render tree of the page
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (RenderInCurrentScope)
            {
                __builder.OpenComponent<DataGrid<Models.InstituteType, Models.InstituteType>>(0);
                __builder.AddAttribute(1, "Header", localization.GetString((InstituteLanguageModel x) => x.Menu.SubMenuBaseDatas.Type));
                __builder.AddAttribute(2, "DataSource", new Func<Dictionary<string, IEnumerable<(string Value, string Display)>>, ( string SortColumn, string SortDirection), int, int, Task<IEnumerable<Models.InstituteType>>>((f, s, o, l) => ReadFilteredEntries(QueryObject.FromBasicParts(f, s, o, l))));
                __builder.AddAttribute(3, "FilteredItemsCount", new Func<Dictionary<string, IEnumerable<(string Value, string Display)>>, Task<int>>(f => CountEntities(QueryObject.FromBasicParts(f))));
                __builder.AddAttribute(4, "PageSizeOptions", new int[] { 10, 50, 70, 100 });
                __builder.AddAttribute(5, "MultiSelection", false);
                __builder.AddAttribute(6, "DefaultSorting", (( Expression<Func<Models.InstituteType, object>> Field,  SortDirection Direction)?)( u => u.CreatedAt, SortDirection.Descending));
                __builder.AddAttribute(7, "Class", "mt-3");
                __builder.AddAttribute(8, "UserPreferenceStorageKey", "InstituteTypeDataGrid");
                __builder.AddAttribute(9, "Striped", true);
                __builder.AddAttribute(10, "DataGridToolBarContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<MudIconButton>(11);
                    __builder2.AddAttribute(12, "Color", Color.Primary);
                    __builder2.AddAttribute(13, "Variant", Variant.Filled);
                    __builder2.AddAttribute(14, "DisableElevation", true);
                    __builder2.AddAttribute(15, "Icon", Icons.Material.Filled.Refresh);
                    __builder2.AddAttribute(16, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RefreshData));
                    __builder2.CloseComponent();
                    if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteType?.Operations, UiOperation.Create))
                    {
                        __builder2.OpenComponent<MudIconButton>(17);
                        __builder2.AddAttribute(18, "Variant", Variant.Filled);
                        __builder2.AddAttribute(19, "Color", Color.Tertiary);
                        __builder2.AddAttribute(20, "DisableElevation", true);
                        __builder2.AddAttribute(21, "Class", "ml-2");
                        __builder2.AddAttribute(22, "Icon", Icons.Material.Filled.Add);
                        __builder2.AddAttribute(23, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CreateInstituteType));
                        __builder2.CloseComponent();
                    }
                }));
                __builder.AddAttribute(24, "DataGridColumns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                {
                    __Blazor.Velranex.Institute.Views.Pages.InstituteType.TypeInference.CreateDataGridColumn_0<Velranex.Institute.Models.InstituteType>(__builder2, 25, 26, true, 27, true, 28, t => t.Name, 29, localization.GetString((InstituteLanguageModel x) => x.DataGrid.NameColumn), 30, (Models.InstituteType context) => (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(31, localization.GetStringOrDefault(context.Name, ""));
                    }                    ));
                    __builder2.AddMarkupContent(32, "\r\n\r\n            ");
                    __Blazor.Velranex.Institute.Views.Pages.InstituteType.TypeInference.CreateDataGridColumn_1<Velranex.Institute.Models.InstituteType>(__builder2, 33, 34, true, 35, true, 36, t => t.Description, 37, localization.GetString((InstituteLanguageModel x) => x.DataGrid.DescriptionColumn), 38, (Models.InstituteType context) => (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(39, localization.GetStringOrDefault(context.Description, ""));
                    }                    ));
                    __builder2.AddMarkupContent(40, "\r\n\r\n            ");
                    __Blazor.Velranex.Institute.Views.Pages.InstituteType.TypeInference.CreateDataGridColumn_2<Velranex.Institute.Models.InstituteType>(__builder2, 41, 42, d => d.CreatedAt, 43, localization.GetString((InstituteLanguageModel x) => x.DataGrid.CreatedAtColumn), 44, true, 45, false, 46, (Models.InstituteType context) => (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(47, localization.GetDateTimeAsString(context.CreatedAt, Core.Models.General.DateTimeType.DateTimeShort));
                    }                    ));
                }));
                __builder.AddAttribute(48, "DataGridRowActions", (Microsoft.AspNetCore.Components.RenderFragment<Velranex.Institute.Models.InstituteType>)((context) => (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<MudStack>(49);
                    __builder2.AddAttribute(50, "Class", "my-1");
                    __builder2.AddAttribute(51, "Spacing", 1);
                    __builder2.AddAttribute(52, "Row", true);
                    __builder2.AddAttribute(53, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                    {
                        if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteType?.Operations, UiOperation.Update))
                        {
                            __builder3.OpenComponent<MudIconButton>(54);
                            __builder3.AddAttribute(55, "Icon", Icons.Material.Filled.Edit);
                            __builder3.AddAttribute(56, "Variant", Variant.Outlined);
                            __builder3.AddAttribute(57, "Size", Size.Small);
                            __builder3.AddAttribute(58, "Color", Color.Info);
                            __builder3.AddAttribute(59, "Title", localization.GetString((CoreLanguageModel x) => x.General.Edit));
                            __builder3.AddAttribute(60, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => UpdateInstituteType(context)));
                            __builder3.CloseComponent();
                        }
                        if (IsOperationAvailable<InstituteUiSettingsModel>(x => x.InstituteType?.Operations, UiOperation.Delete))
                        {
                            __builder3.OpenComponent<MudIconButton>(61);
                            __builder3.AddAttribute(62, "Icon", Icons.Material.Filled.Delete);
                            __builder3.AddAttribute(63, "Variant", Variant.Outlined);
                            __builder3.AddAttribute(64, "Size", Size.Small);
                            __builder3.AddAttribute(65, "Color", Color.Error);
                            __builder3.AddAttribute(66, "Title", localization.GetString((CoreLanguageModel x) => x.General.Delete));
                            __builder3.AddAttribute(67, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => DeleteInstituteType(context)));
                            __builder3.CloseComponent();
                        }
                    }));
                    __builder2.CloseComponent();
                }
                )));
                __builder.AddComponentReferenceCapture(68, (__value) => {
                    dataGrid = (Velranex.Core.Views.Components.DataGrid.DataGrid<Velranex.Institute.Models.InstituteType, Velranex.Institute.Models.InstituteType>)__value;
                }
                );
                __builder.CloseComponent();
            }
            else
            {
                navigationManager.NavigateTo("./index", replace: false, forceLoad: false);
            }
        }

        private async Task<IEnumerable<Models.InstituteType>> ReadFilteredEntries(QueryObject query)
            => await instituteTypeService.Get(query);

        private async Task<int> CountEntities(QueryObject query)
            => await instituteTypeService.GetCount(query);

        private async Task CreateInstituteType()
        {
            await popupService.ShowDialog<InstituteTypeDialog>();
            await RefreshData();
        }

        private async Task DeleteInstituteType(Models.InstituteType entry)
        {
            var choice = await popupService.ShowMessageDialog(Core.Models.General.Popup.DialogType.Question, (InstituteLanguageModel x) => x.Messages.ConfirmDeleteMessage);

            if (choice != Core.Models.General.Popup.PopupDialogResult.Yes)
                return;

            await instituteTypeService.Delete(entry.EntryId, response => DefaultErrorProvider.ShowDefaultDeleteSuccessMessage(response, popupService));
            await RefreshData();
        }


        private async Task UpdateInstituteType(Models.InstituteType entry)
        {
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

                var (dialogResult, updatedValue) = await popupService.ShowDialog<InstituteTypeDialog, Models.InstituteType>(parameters: dialogParameters);

                if (dialogResult != Core.Models.General.Popup.PopupDialogResult.Ok || updatedValue is null)
                    return;
            }

            await RefreshData();
        }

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
