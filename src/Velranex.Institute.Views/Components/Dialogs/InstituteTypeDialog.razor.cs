/*
 * Runs a MudBlazor dialog that creates a new institute type or edits an existing one, with a
 * localized name and description plus lists of linked attributes and positions. On initialization
 * it picks create or edit mode from whether Model is set, seeds the language selection, locks the
 * dialog options and loads the attribute and position choices from their services. The user picks
 * an entry in a dropdown and presses the add button to link it, or closes a chip to unlink it, and
 * these changes touch only the working copy in data. Save routes to Create or Edit; in edit mode
 * the links are then sent as per-id add and delete calls computed by comparing id lists. The
 * dialog closes with the saved object when the main service call succeeds and otherwise stays
 * open.
 */
using Velranex.Core.Shared.General;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.Languages;
using MudBlazor;
using System.Linq;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.Technical.Query;
using Velranex.Core.Shared.Helpers;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.Components.Language;
using Velranex.Core.Views.ViewLogic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velranex.Core.Interfaces.Services;

namespace Velranex.Institute.Views.Components.Dialogs
{
    /// <summary>
    /// Rendered through a hand-written BuildRenderTree rather than markup, so all layout and
    /// bindings live in the methods below.
    /// </summary>
    public class InstituteTypeDialog : ComponentBase
    {
        /// <summary>
        /// Holds the LanguageSelector instance captured during rendering, which is cascaded to the
        /// Name and Description inputs. The capture is assigned after the selector renders, so
        /// renders before that cascade the initial default value.
        /// </summary>
        private LanguageSelector languages = default!;

        /// <summary>
        /// Supplied by the hosting dialog as a cascading value; the initializer gives a non-null
        /// value when none cascades. It is used to set options, close with a result or cancel.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();

        /// <summary>
        ///     Languages selected with the language selector
        /// </summary>
        public HashSet<LanguageData> SelectedLanguages { get; set; } = new HashSet<LanguageData>();

        /// <summary>
        /// Used only inside the service callbacks, to show the default success messages.
        /// </summary>
        [Inject] private PopupService popupService { get; set; } = null!;
        [Inject] private IInstituteTypeService instituteTypeService { get; set; } = null!;
        [Inject] private IInstitutePositionService institutePositionService { get; set; } = null!;
        [Inject] private IInstituteAttributeService instituteAttributeService { get; set; } = null!;
        /// <summary>
        /// Provides the available languages, flag paths and every localized label and value shown
        /// in the dialog.
        /// </summary>
        [Inject] private ILocalizationService localization { get; set; }= null!;

        /// <summary>
        /// Entity to edit; null means the dialog creates a new institute type. It is read in
        /// OnInitializedAsync and again in Edit as the prior state.
        /// </summary>
        [Parameter] public InstituteType? Model { get; set; }

        /// <summary>
        /// Working copy bound to the form and changed by every add, remove and input change; in
        /// edit mode it is replaced by ObjectHelper.Clone(Model).
        /// </summary>
        private InstituteType data = new InstituteType();
        /// <summary>
        /// Option lists for the two dropdowns, empty until the services return in
        /// OnInitializedAsync.
        /// </summary>
        private IEnumerable<InstituteAttribute> attributes = new List<InstituteAttribute>();
        private IEnumerable<InstitutePosition> positions = new List<InstitutePosition>();
        /// <summary>
        /// Current dropdown choices; they are kept after an add, so pressing add again with the
        /// same choice hits the duplicate check and does nothing.
        /// </summary>
        private InstituteAttribute? selectedAttribute;
        private InstitutePosition? selectedPosition;
        /// <summary>
        /// Decides whether Confirm calls Create or Edit.
        /// </summary>
        private bool isCreating;
        /// <summary>
        /// Passed to PageLoad while the choices load or a save runs.
        /// </summary>
        private bool isLoading;

        protected override async Task OnInitializedAsync()
        {
            // Create new model
            if (Model == null)
            {
                isCreating = true;
            }
            // Edit current model
            else
            {
                isCreating = false;
                // Form edits go to data, which is set from ObjectHelper.Clone(Model), while Model
                // itself is handed to Update in Edit as the prior state.
                data = ObjectHelper.Clone(Model);
            }

            // Starts with every available language selected, each wrapped with its culture and
            // flag image path; the set is replaced whenever the selector reports a change.
            SelectedLanguages = localization.AvailableLanguages.Select(x => new LanguageData
            {
                CultureInfo = x,
                LanguageFlagImagePath = localization.GetLanguageFlagImagePath(x)
            }).ToHashSet();

            // Escape, backdrop click and the close button are all turned off, so within this
            // component the dialog ends through Cancel or a successful save.
            DialogOptions options = new DialogOptions
            {
                CloseOnEscapeKey = false,
                BackdropClick = false,
                Position = DialogPosition.TopCenter,
                CloseButton = false
            };
            MudDialog.SetOptions(options);

            // Loads attributes and then positions one after the other; isLoading stays true across
            // both awaits, so PageLoad covers the whole load.
            isLoading = true;
            await GetAttributes();
            await GetPositions();
            isLoading = false;
        }

        private async Task GetAttributes()
        {
            // Replaces the whole option list with the service result.
            attributes = await instituteAttributeService.Get();
        }

        private async Task GetPositions()
        {
            positions = await institutePositionService.Get();
        }

        private void SelectAttribute(InstituteAttribute attribute)
        {
            // Only records the choice; nothing is added until AddAttribute runs from the add
            // button.
            selectedAttribute = attribute;
        }

        private void SelectPosition(InstitutePosition position)
        {
            selectedPosition = position;
        }

        private void AddAttribute()
        {
            // With no dropdown choice yet, the add button does nothing.
            if (selectedAttribute == null)
            {
                return;
            }

            // Creates the list on demand so a type with no attributes can receive its first one.
            if (data.Attributes == null)
            {
                data.Attributes = new List<AttributeWithoutRelated>();
            }

            // Duplicates are rejected by EntryId rather than by reference, so the same attribute
            // picked twice stays listed once.
            if (data.Attributes.Any(x => x.EntryId == selectedAttribute.EntryId))
            {
                return;
            }

            // The chosen InstituteAttribute is stored in the AttributeWithoutRelated list, and
            // StateHasChanged redraws the chip row.
            data.Attributes.Add(selectedAttribute);
            StateHasChanged();
        }

        /// <summary>
        /// Mirrors AddAttribute for positions: it ignores a missing choice, creates the list if
        /// null, rejects an EntryId already present, then adds and redraws.
        /// </summary>
        private void AddPosition()
        {
            if (selectedPosition == null)
            {
                return;
            }

            if (data.Positions == null)
            {
                data.Positions = new List<PositionWithoutRelated>();
            }

            if (data.Positions.Any(x => x.EntryId == selectedPosition.EntryId))
            {
                return;
            }

            data.Positions.Add(selectedPosition);
            StateHasChanged();
        }

        private void RemoveAttribute(AttributeWithoutRelated item)
        {
            if (data.Attributes == null) return;

            // The guard matches by EntryId, while List.Remove then uses the list's own equality
            // for item; the item passed in comes from the chip built over this same list.
            if (!data.Attributes.Any(x => x.EntryId == item.EntryId)) return;

            data.Attributes.Remove(item);
            StateHasChanged();
        }

        private void RemovePosition(PositionWithoutRelated item)
        {
            // Same steps as RemoveAttribute, applied to the position list.
            if (data.Positions == null) return;

            if (!data.Positions.Any(x => x.EntryId == item.EntryId)) return;

            data.Positions.Remove(item);
            StateHasChanged();
        }

        private void Cancel()
        {
            // Closes the dialog without a result; the changes in data are dropped and nothing is
            // sent to a service.
            MudDialog.Cancel();
        }

        private async Task Confirm()
        {
            // Null relation lists become empty before saving, so both the save and the id diff in
            // Edit treat a missing list as no links.
            data.Attributes ??= new List<AttributeWithoutRelated>();
            data.Positions ??= new List<PositionWithoutRelated>();

            if (isCreating)
            {
                await Create();
            }
            else
            {
                await Edit();
            }
        }

        private async Task Create()
        {
            isLoading = true;
            // The callback shows the default create success message through popupService from the
            // service response.
            var result = await instituteTypeService.Create(data, response => DefaultErrorProvider.ShowDefaultCreateSuccessMessage(response, popupService));
            isLoading = false;

            // A null result leaves the dialog open with isLoading already reset, so the user can
            // retry or cancel; otherwise the created object is returned to the caller.
            if (result != null)
            {
                MudDialog.Close(DialogResult.Ok(result));
            }
        }

        private async Task Edit()
        {
            isLoading = true;
            // Snapshot of the entity as it stood before this save, used to get its EntryId and the
            // old attribute and position ids.
            var original = Model == null ? null : ObjectHelper.Clone(Model);
            // Sends the update with both the prior Model and the edited data, plus selectors
            // naming Attributes and Positions; the link changes themselves follow as separate
            // per-id calls below.
            var result = await instituteTypeService.Update(data.EntryId,
                Model,
                data,
                new List<System.Linq.Expressions.Expression<Func<InstituteType, object?>>>
                {
                    x => x.Attributes,
                    x => x.Positions
                },
                null,
                response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));

            // These id lists feed the diff; a null list or a null original becomes an empty list,
            // so every modified id then counts as added.
            var originalAttributesEntryIds = original?.Attributes?.Select(x => x.EntryId).ToList() ?? new List<int>();
            var modifiedAttributesEntryIds = data.Attributes?.Select(x => x.EntryId).ToList() ?? new List<int>();

            var originalPositionsEntryIds = original?.Positions?.Select(x => x.EntryId).ToList() ?? new List<int>();
            var modifiedPositionsEntryIds = data.Positions?.Select(x => x.EntryId).ToList() ?? new List<int>();

            // Link calls run only when there was a prior entity and the main update reported
            // success.
            if (original != null && result)
            {
                // Example: original ids [1, 2, 3] and modified [2, 4] give add [4] and delete [1,
                // 3].
                var (attributesToAdd, attributesToDelete) = Differences(originalAttributesEntryIds, modifiedAttributesEntryIds);

                // Each link call is awaited in turn, so they reach the service in this order:
                // attribute adds, attribute deletes, position adds, position deletes.
                foreach (var item in attributesToAdd)
                {
                    // Each call passes the same edit success callback as the main update.
                    await instituteTypeService.AddTypeAttribute(original.EntryId, item, response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));
                }

                foreach (var item in attributesToDelete)
                {
                    await instituteTypeService.DeleteTypeAttribute(original.EntryId, item, response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));
                }

                (var positionsToAdd, var positionsToDelete) = Differences(originalPositionsEntryIds, modifiedPositionsEntryIds);

                foreach (var item in positionsToAdd)
                {
                    await instituteTypeService.AddTypePosition(original.EntryId, item, response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));
                }

                foreach (var item in positionsToDelete)
                {
                    await instituteTypeService.DeleteTypePosition(original.EntryId, item, response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));
                }
            }

            // isLoading is reset only after all link calls finish, so the loader covers them too.
            isLoading = false;

            // The outcome of the link calls is not checked; closing depends only on the main
            // update, and data is returned to the caller.
            if (result)
            {
                MudDialog.Close(DialogResult.Ok(data));
            }
        }

        private (List<int>, List<int>) Differences(List<int> original, List<int> modified)
        {
            // Except gives the ids in modified but not in original, then the ids in original but
            // not in modified; Except also drops duplicate ids from its output.
            return (modified.Except(original).ToList(), original.Except(modified).ToList());
        }

        /// <summary>
        /// Builds the dialog in code: a title header, a PageLoad overlay and an EditForm holding
        /// the grid, then the Save and Cancel buttons. The sequence numbers are fixed literals so
        /// the Blazor diff can match frames between renders; keep them constant rather than
        /// computed when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<ContentHeader>(2);
                title.AddAttribute(3, "HeaderText", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.TypeDialogTitle));
                title.CloseComponent();
            }));
            builder.AddAttribute(4, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<PageLoad>(5);
                content.AddAttribute(6, "IsLoading", isLoading);
                // Lets PageLoad write its loading state back into isLoading.
                content.AddAttribute(7, "IsLoadingChanged", EventCallback.Factory.Create<bool>(this, value => isLoading = value));
                content.CloseComponent();

                content.OpenComponent<EditForm>(9);
                // The form model is the working copy in data, not Model.
                content.AddAttribute(10, "Model", data);
                // The EditContext argument is not used; the grid content comes from
                // BuildGridContent.
                content.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<MudGrid>(12);
                    form.AddAttribute(13, "ChildContent", (RenderFragment)BuildGridContent);
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(143, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(144);
                actions.AddAttribute(145, "DisableElevation", true);
                actions.AddAttribute(146, "Variant", Variant.Filled);
                actions.AddAttribute(147, "Color", Color.Primary);
                // Save runs Confirm, which picks Create or Edit by isCreating.
                actions.AddAttribute(148, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                actions.AddAttribute(149, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(150, localization.GetString<CoreLanguageModel>(x => x.General.Save));
                }));
                actions.CloseComponent();

                actions.OpenComponent<MudButton>(152);
                actions.AddAttribute(153, "DisableElevation", true);
                actions.AddAttribute(154, "Variant", Variant.Filled);
                actions.AddAttribute(155, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(156, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(157, localization.GetString<CoreLanguageModel>(x => x.General.Cancel));
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the form cells: the language selector, a spacer, the Name and Description
        /// inputs, then for attributes and for positions a dropdown with an add button followed by
        /// a row of removable chips.
        /// </summary>
        private void BuildGridContent(RenderTreeBuilder grid)
        {
            // Language selection
            grid.OpenComponent<MudItem>(14);
            grid.AddAttribute(15, "xs", 12);
            grid.AddAttribute(16, "sm", 6);
            grid.AddAttribute(17, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<LanguageSelector>(18);
                cell.AddAttribute(19, "MultiSelection", true);
                cell.AddAttribute(20, "Class", "flex-fill d-flex mb-2");
                cell.AddAttribute(21, "Margin", Margin.Dense);
                cell.AddAttribute(22, "Label", localization.GetString<CoreLanguageModel>(x => x.LanguageSelector.LanguageTitle));
                cell.AddAttribute(23, "SelectedLanguages", SelectedLanguages);
                // Binds the multi-selection set both ways; the reference capture below stores the
                // selector instance in languages for the cascades further down.
                cell.AddAttribute(24, "SelectedLanguagesChanged", EventCallback.Factory.Create<HashSet<LanguageData>>(this, value => SelectedLanguages = value));
                cell.AddComponentReferenceCapture(25, value => languages = (LanguageSelector)value);
                cell.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(27);
            grid.AddAttribute(28, "xs", 12);
            grid.AddAttribute(29, "sm", 6);
            grid.AddAttribute(30, "Class", "pa-0");
            // An empty cell without padding that fills the other half of the row at the sm
            // breakpoint and up, so Name and Description start on a new row.
            grid.AddAttribute(31, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudHidden>(32);
                cell.CloseComponent();
            }));
            grid.CloseComponent();

            // Name
            grid.OpenComponent<MudItem>(34);
            grid.AddAttribute(35, "xs", 12);
            grid.AddAttribute(36, "sm", 6);
            grid.AddAttribute(37, "ChildContent", (RenderFragment)(cell =>
            {
                // Cascades the captured selector to the name input; ValueChanged writes the edited
                // LocalizedString back into data.Name.
                cell.OpenComponent<CascadingValue<LanguageSelector>>(38);
                cell.AddAttribute(39, "Value", languages);
                cell.AddAttribute(40, "ChildContent", (RenderFragment)(cascade =>
                {
                    cascade.OpenComponent<LocalizedStringInput>(41);
                    cascade.AddAttribute(42, "Label", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Name));
                    cascade.AddAttribute(43, "Margin", Margin.Dense);
                    cascade.AddAttribute(44, "Variant", Variant.Outlined);
                    cascade.AddAttribute(45, "Value", data.Name);
                    cascade.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<LocalizedString>(this, value => data.Name = value));
                    cascade.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            grid.CloseComponent();

            // Description
            grid.OpenComponent<MudItem>(48);
            grid.AddAttribute(49, "xs", 12);
            grid.AddAttribute(50, "sm", 6);
            grid.AddAttribute(51, "ChildContent", (RenderFragment)(cell =>
            {
                // Same cascade for the description input, writing back into data.Description.
                cell.OpenComponent<CascadingValue<LanguageSelector>>(52);
                cell.AddAttribute(53, "Value", languages);
                cell.AddAttribute(54, "ChildContent", (RenderFragment)(cascade =>
                {
                    cascade.OpenComponent<LocalizedStringInput>(55);
                    cascade.AddAttribute(56, "Label", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Description));
                    cascade.AddAttribute(57, "Margin", Margin.Dense);
                    cascade.AddAttribute(58, "Variant", Variant.Outlined);
                    cascade.AddAttribute(59, "Value", data.Description);
                    cascade.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<LocalizedString>(this, value => data.Description = value));
                    cascade.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            grid.CloseComponent();

            // Attribute selection
            grid.OpenComponent<MudItem>(62);
            grid.AddAttribute(63, "xs", 12);
            grid.AddAttribute(64, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(65, "div");
                cell.AddAttribute(66, "class", "d-flex flex-grow-1 align-center");

                cell.OpenComponent<MudSelect<InstituteAttribute>>(67);
                cell.AddAttribute(68, "Margin", Margin.Dense);
                cell.AddAttribute(69, "Variant", Variant.Outlined);
                cell.AddAttribute(70, "Value", selectedAttribute);
                // Choosing an option only sets selectedAttribute through SelectAttribute; the add
                // button beside it copies the choice into data.
                cell.AddAttribute(71, "ValueChanged", EventCallback.Factory.Create<InstituteAttribute>(this, SelectAttribute));
                cell.AddAttribute(72, "Placeholder", localization.GetString<CoreLanguageModel>(x => x.General.PleaseSelect));
                cell.AddAttribute(73, "AdornmentIcon", Icons.Material.Filled.ArrowDropDown);
                cell.AddAttribute(74, "AdornmentColor", Color.Primary);
                cell.AddAttribute(75, "HelperText", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Attributes));
                cell.AddAttribute(76, "ChildContent", (RenderFragment)(options =>
                {
                    // One option per loaded attribute, labeled as the localized name, a dash, then
                    // the localized description.
                    foreach (var attribute in attributes)
                    {
                        options.OpenComponent<MudSelectItem<InstituteAttribute>>(77);
                        options.AddAttribute(78, "Value", attribute);
                        options.AddAttribute(79, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(80, localization.GetString(attribute.Name));
                            text.AddMarkupContent(81, " - ");
                            text.AddContent(82, localization.GetString(attribute.Description));
                        }));
                        options.CloseComponent();
                    }
                }));
                cell.CloseComponent();

                cell.OpenComponent<MudIconButton>(84);
                cell.AddAttribute(85, "Class", "align-self-start mt-1 ml-2");
                cell.AddAttribute(86, "Variant", Variant.Filled);
                cell.AddAttribute(87, "DisableElevation", true);
                cell.AddAttribute(88, "Color", Color.Success);
                cell.AddAttribute(89, "Icon", Icons.Material.Filled.Add);
                cell.AddAttribute(90, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAttribute));
                cell.CloseComponent();

                cell.CloseElement();
            }));
            grid.CloseComponent();

            // Selected attributes
            grid.OpenComponent<MudItem>(92);
            grid.AddAttribute(93, "xs", 12);
            grid.AddAttribute(94, "ChildContent", (RenderFragment)(cell =>
            {
                // A null list renders no chips. Each chip's close lambda captures its own loop
                // item, so closing a chip removes that entry.
                foreach (var item in data.Attributes ?? new List<AttributeWithoutRelated>())
                {
                    cell.OpenComponent<MudChip<AttributeWithoutRelated>>(95);
                    cell.AddAttribute(96, "Label", true);
                    cell.AddAttribute(97, "OnClose", EventCallback.Factory.Create<MudChip<AttributeWithoutRelated>>(this, () => RemoveAttribute(item)));
                    cell.AddAttribute(98, "Value", item);
                    cell.AddAttribute(99, "Color", Color.Info);
                    cell.AddAttribute(100, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(101, localization.GetString(item.Name));
                    }));
                    cell.CloseComponent();
                }
            }));
            grid.CloseComponent();

            // Position selection
            grid.OpenComponent<MudItem>(103);
            grid.AddAttribute(104, "xs", 12);
            grid.AddAttribute(105, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(106, "div");
                cell.AddAttribute(107, "class", "d-flex flex-grow-1 align-center");

                // Same dropdown and add-button pattern as for attributes, backed by positions,
                // selectedPosition and AddPosition.
                cell.OpenComponent<MudSelect<InstitutePosition>>(108);
                cell.AddAttribute(109, "Margin", Margin.Dense);
                cell.AddAttribute(110, "Variant", Variant.Outlined);
                cell.AddAttribute(111, "Value", selectedPosition);
                cell.AddAttribute(112, "ValueChanged", EventCallback.Factory.Create<InstitutePosition>(this, SelectPosition));
                cell.AddAttribute(113, "Placeholder", localization.GetString<CoreLanguageModel>(x => x.General.PleaseSelect));
                cell.AddAttribute(114, "AdornmentIcon", Icons.Material.Filled.ArrowDropDown);
                cell.AddAttribute(115, "AdornmentColor", Color.Primary);
                cell.AddAttribute(116, "HelperText", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Positions));
                cell.AddAttribute(117, "ChildContent", (RenderFragment)(options =>
                {
                    foreach (var position in positions)
                    {
                        options.OpenComponent<MudSelectItem<InstitutePosition>>(118);
                        options.AddAttribute(119, "Value", position);
                        options.AddAttribute(120, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(121, localization.GetString(position.Name));
                            text.AddMarkupContent(122, " - ");
                            text.AddContent(123, localization.GetString(position.Description));
                        }));
                        options.CloseComponent();
                    }
                }));
                cell.CloseComponent();

                cell.OpenComponent<MudIconButton>(125);
                cell.AddAttribute(126, "Class", "align-self-start mt-1 ml-2");
                cell.AddAttribute(127, "Variant", Variant.Filled);
                cell.AddAttribute(128, "Icon", Icons.Material.Filled.Add);
                cell.AddAttribute(129, "Color", Color.Success);
                cell.AddAttribute(130, "DisableElevation", true);
                cell.AddAttribute(131, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPosition));
                cell.CloseComponent();

                cell.CloseElement();
            }));
            grid.CloseComponent();

            // Selected positions
            grid.OpenComponent<MudItem>(133);
            grid.AddAttribute(134, "xs", 12);
            grid.AddAttribute(135, "ChildContent", (RenderFragment)(cell =>
            {
                // Position chips mirror the attribute chips and call RemovePosition for their own
                // item.
                foreach (var item in data.Positions ?? new List<PositionWithoutRelated>())
                {
                    cell.OpenComponent<MudChip<PositionWithoutRelated>>(136);
                    cell.AddAttribute(137, "Label", true);
                    cell.AddAttribute(138, "OnClose", EventCallback.Factory.Create<MudChip<PositionWithoutRelated>>(this, () => RemovePosition(item)));
                    cell.AddAttribute(139, "Value", item);
                    cell.AddAttribute(140, "Color", Color.Info);
                    cell.AddAttribute(141, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(142, localization.GetString(item.Name));
                    }));
                    cell.CloseComponent();
                }
            }));
            grid.CloseComponent();
        }
    }
}
