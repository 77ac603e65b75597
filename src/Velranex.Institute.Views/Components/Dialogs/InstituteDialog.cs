/*
 * Renders a modal MudBlazor dialog for creating or editing an institute: localized name and
 * description, parent institute, type, contact data, remark and values for the attributes of the
 * chosen type. OnInitializedAsync picks the mode from Model. Without a Model it starts a fresh
 * Institute; otherwise it works on the result of ObjectHelper.Clone(Model). It then loads the
 * types and the parent institute. Every input writes into the shared data instance through
 * EventCallbacks, and choosing a type rebuilds data.AttributesWithValues, which drives the
 * attribute rows. Save runs Confirm, which validates, gathers attribute values and calls Create or
 * Edit, closing the dialog only when the service reports success.
 */
namespace Velranex.Institute.Views.Components.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using MudBlazor;
    using Velranex.Core.Interfaces.Services;
    using Velranex.Core.Models.Language;
    using Velranex.Core.Models.Technical.Query;
    using Velranex.Core.Shared.General;
    using Velranex.Core.Shared.Helpers;
    using Velranex.Core.Views.Components.General;
    using Velranex.Core.Views.Components.General.DynamicInput;
    using Velranex.Core.Views.Components.Language;
    using Velranex.Core.Views.Helpers.Converters;
    using Velranex.Core.Views.ViewLogic;
    using Velranex.Institute.Interfaces.Services;
    using Velranex.Institute.Models;
    using Velranex.Institute.Models.Languages;
    using Velranex.Institute.Shared;

    /// <summary>
    /// The render tree is built by hand in C#, so the sequence numbers passed to the builder
    /// identify source positions for Blazor's diffing. Each nested RenderFragment restarts its own
    /// numbering at 0, and a number must not be reused for a different element within the same
    /// fragment.
    /// </summary>
    public class InstituteDialog : ComponentBase
    {
        /// <summary>
        /// Language selector for the localized string inputs.
        /// </summary>
        private LanguageSelector languages;

        /// <summary>
        /// Card with the contact data.
        /// </summary>
        private ContactCard contactCard;

        /// <summary>
        /// Form of the dialog.
        /// </summary>
        private MudForm form;

        /// <summary>
        /// Indicates whether data is loading.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Selected parent institute.
        /// </summary>
        private Institute? parentInstitute;

        /// <summary>
        /// Indicates whether a new institute is created.
        /// </summary>
        private bool isCreating;

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Fills the three MudDialog slots with the fragments below. They are properties, so a
            // new delegate is created on each render, and each one reads the current field values
            // when it runs.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, nameof(MudBlazor.MudDialog.TitleContent), RenderTitle);
            builder.AddAttribute(2, nameof(MudBlazor.MudDialog.DialogContent), RenderContent);
            builder.AddAttribute(3, nameof(MudBlazor.MudDialog.DialogActions), RenderActions);
            builder.CloseComponent();
        }

        private RenderFragment RenderTitle => builder =>
        {
            builder.OpenComponent<ContentHeader>(0);
            builder.AddAttribute(1, nameof(ContentHeader.HeaderText), localization.GetString<InstituteLanguageModel>(x => x.Dialogs.InstituteDialogTitle));
            builder.CloseComponent();
        };

        private RenderFragment RenderContent => builder =>
        {
            builder.OpenComponent<PageLoad>(0);
            builder.AddAttribute(1, nameof(PageLoad.IsLoading), isLoading);
            // Two-way binding: PageLoad shows the isLoading flag and can write a new value back
            // through this callback.
            builder.AddAttribute(2, nameof(PageLoad.IsLoadingChanged), EventCallback.Factory.Create<bool>(this, value => isLoading = value));
            builder.CloseComponent();

            builder.AddMarkupContent(3, @"

        ");

            builder.OpenComponent<MudForm>(4);
            // All inputs are placed inside this MudForm so that form.Validate in Confirm covers
            // their Required rules. ContactCard is the exception; Confirm validates it separately
            // through its own reference.
            builder.AddAttribute(5, nameof(MudForm.ChildContent), (RenderFragment) (child =>
            {
                child.OpenComponent<MudGrid>(0);

                child.AddAttribute(1, nameof(MudGrid.ChildContent), (RenderFragment) (grid =>
                {
                    grid.OpenComponent<MudItem>(0);
                    grid.AddAttribute(1, nameof(MudItem.xs), 12);
                    grid.AddAttribute(2, nameof(MudItem.sm), 6);
                    grid.AddAttribute(3, nameof(MudItem.ChildContent),  (RenderFragment) ((RenderTreeBuilder treeBuilder) =>
                    {
                        treeBuilder.OpenComponent<LanguageSelector>(0);
                        treeBuilder.AddAttribute(1, nameof(LanguageSelector.MultiSelection), true);
                        treeBuilder.AddAttribute(2, nameof(LanguageSelector.Class), "flex-fill d-flex mb-2");
                        treeBuilder.AddAttribute(3, nameof(LanguageSelector.Margin), Margin.Dense);
                        treeBuilder.AddAttribute(4, nameof(LanguageSelector.Label), localization.GetString<CoreLanguageModel>(x => x.LanguageSelector.LanguageTitle));
                        // SelectedLanguages is bound two ways. On init it holds either all
                        // available languages, when creating, or the cultures already present in
                        // Model.Name, when editing.
                        treeBuilder.AddAttribute(5, nameof(LanguageSelector.SelectedLanguages), SelectedLanguages);
                        treeBuilder.AddAttribute(6, nameof(LanguageSelector.SelectedLanguagesChanged), EventCallback.Factory.Create<HashSet<LanguageData>>(this, value => SelectedLanguages = value));
                        // The reference capture stores the rendered selector in languages, which
                        // the localized inputs below receive as a cascading value. The capture
                        // only happens when the selector renders, so the first render passes the
                        // field's value from before the capture.
                        treeBuilder.AddComponentReferenceCapture(7, o => languages = (LanguageSelector)o);
                        treeBuilder.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.AddMarkupContent(4, @"
                ");

                    grid.OpenComponent<MudItem>(5);
                    grid.AddAttribute(6, nameof(MudItem.xs), 12);
                    grid.AddAttribute(7, nameof(MudItem.sm), 6);
                    grid.AddAttribute(8, nameof(MudItem.Class), "pa-0");
                    grid.AddAttribute(9, nameof(MudItem.ChildContent), (RenderFragment) (item =>
                    {
                        // An empty half-width cell beside the language selector. At sm width and
                        // up, 6 + 6 columns fill the row, so the Name and Description inputs start
                        // together on the next row.
                        item.OpenComponent<MudHidden>(0);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.AddMarkupContent(10, @"

                ");

                    grid.OpenComponent<MudItem>(11);
                    grid.AddAttribute(12, nameof(MudItem.xs), 12);
                    grid.AddAttribute(13, nameof(MudItem.sm), 6);
                    grid.AddAttribute(14, nameof(MudItem.ChildContent),  (RenderFragment) ((RenderTreeBuilder treeBuilder) =>
                    {
                        treeBuilder.OpenComponent<CascadingValue<LanguageSelector>>(0);
                        // Cascades the captured LanguageSelector to LocalizedStringInput. That
                        // lets the input follow the languages chosen above without a direct
                        // parameter.
                        treeBuilder.AddAttribute(1, nameof(CascadingValue<LanguageSelector>.Value), languages);
                        treeBuilder.AddAttribute(2, nameof(CascadingValue<LanguageSelector>.ChildContent), (RenderFragment) (input =>
                        {
                            input.OpenComponent<LocalizedStringInput>(0);
                            input.AddAttribute(1, nameof(LocalizedStringInput.Label), localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Name));
                            input.AddAttribute(2, nameof(LocalizedStringInput.Margin), Margin.Dense);
                            input.AddAttribute(3, nameof(LocalizedStringInput.Variant), Variant.Outlined);
                            input.AddAttribute(4, nameof(LocalizedStringInput.Required), true);
                            // Value and ValueChanged together bind data.Name. Edits go into the
                            // working copy, never directly into Model.
                            input.AddAttribute(5, nameof(LocalizedStringInput.Value), data.Name);
                            input.AddAttribute(6, nameof(LocalizedStringInput.ValueChanged), EventCallback.Factory.Create<LocalizedString>(this, value => data.Name = value));
                            input.CloseComponent();
                        }));
                        treeBuilder.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.AddMarkupContent(15, @"
                ");

                    grid.OpenComponent<MudItem>(16);
                    grid.AddAttribute(17, nameof(MudItem.xs), 12);
                    grid.AddAttribute(18, nameof(MudItem.sm), 6);
                    grid.AddAttribute(19, nameof(MudItem.ChildContent),  (RenderFragment) ((RenderTreeBuilder treeBuilder) =>
                    {
                        treeBuilder.OpenComponent<CascadingValue<LanguageSelector>>(0);
                        treeBuilder.AddAttribute(1, nameof(CascadingValue<LanguageSelector>.Value), languages);
                        treeBuilder.AddAttribute(2, nameof(CascadingValue<LanguageSelector>.ChildContent), (RenderFragment) (input =>
                        {
                            input.OpenComponent<LocalizedStringInput>(0);
                            input.AddAttribute(1, nameof(LocalizedStringInput.Label), localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Description));
                            input.AddAttribute(2, nameof(LocalizedStringInput.Margin), Margin.Dense);
                            input.AddAttribute(3, nameof(LocalizedStringInput.Variant), Variant.Outlined);
                            input.AddAttribute(4, nameof(LocalizedStringInput.Required), true);
                            input.AddAttribute(5, nameof(LocalizedStringInput.Value), data.Description);
                            input.AddAttribute(6, nameof(LocalizedStringInput.ValueChanged), EventCallback.Factory.Create<LocalizedString>(this, value => data.Description = value));
                            input.CloseComponent();
                        }));
                        treeBuilder.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));

                child.CloseComponent();

                child.AddMarkupContent(22, @"

            ");

                // The parent institute picker queries the server on each search through
                // SearchInstitutes instead of holding a fixed Items list. Its selection is routed
                // through ParentInstituteChanged so that data.ParentId stays in step.
                child.OpenComponent<Autocomplete<Institute, Institute>>(23);
                child.AddAttribute(24, nameof(Autocomplete<Institute, Institute>.Variant), Variant.Outlined);
                child.AddAttribute(25, nameof(Autocomplete<Institute, Institute>.Margin), Margin.Dense);
                child.AddAttribute(26, nameof(Autocomplete<Institute, Institute>.Clearable), true);
                child.AddAttribute(27, nameof(Autocomplete<Institute, Institute>.SearchFunc), new Func<string?, Task<IEnumerable<Institute>>>(SearchInstitutes));
                child.AddAttribute(28, nameof(Autocomplete<Institute, Institute>.SelectedValue), parentInstitute);
                child.AddAttribute(29, nameof(Autocomplete<Institute, Institute>.SelectedValueChanged), EventCallback.Factory.Create<Institute?>(this, ParentInstituteChanged));
                child.AddAttribute(30, nameof(Autocomplete<Institute, Institute>.SelectionMode), VelranexSelectionMode.Single);
                child.AddAttribute(31, nameof(Autocomplete<Institute, Institute>.Label), localization.GetString<InstituteLanguageModel>(x => x.Dialogs.ParentInstitute));
                child.AddAttribute(32, nameof(Autocomplete<Institute, Institute>.Placeholder), localization.GetString<CoreLanguageModel>(x => x.General.PleaseSelect));
                // Displays an institute as "localized name - localized description", for example
                // "Physics - Research unit"; a cleared selection shows nothing.
                child.AddAttribute(33, nameof(Autocomplete<Institute, Institute>.ToStringFunc), new Func<Institute?, string?>(e => e == null ? null : localization.GetString(e.Name) +" - "+ localization.GetString(e.Description)));
                child.CloseComponent();

                child.AddMarkupContent(34, @"

            ");

                child.OpenComponent<Autocomplete<InstituteType, InstituteType>>(35);
                child.AddAttribute(36, nameof(Autocomplete<InstituteType, InstituteType>.Variant), Variant.Outlined);
                child.AddAttribute(37, nameof(Autocomplete<InstituteType, InstituteType>.Margin), Margin.Dense);
                // Items come from types, which GetTypes fills in OnInitializedAsync before the
                // first search of this picker can matter.
                child.AddAttribute(38, nameof(Autocomplete<InstituteType, InstituteType>.Items), types);
                child.AddAttribute(39, nameof(Autocomplete<InstituteType, InstituteType>.SelectedValue), SelectedType);
                // Picking a type does more than set a value: GetTypesWithDetails fetches that
                // type's attributes and replaces data.AttributesWithValues, discarding any values
                // already typed for the previous type.
                child.AddAttribute(40, nameof(Autocomplete<InstituteType, InstituteType>.SelectedValueChanged), EventCallback.Factory.Create<InstituteType?>(this, GetTypesWithDetails));
                child.AddAttribute(41, nameof(Autocomplete<InstituteType, InstituteType>.SelectionMode), VelranexSelectionMode.Single);
                child.AddAttribute(42, nameof(Autocomplete<InstituteType, InstituteType>.Required), true);
                child.AddAttribute(43, nameof(Autocomplete<InstituteType, InstituteType>.Label), localization.GetString<InstituteLanguageModel>(x => x.Dialogs.TypeDialogTitle));
                child.AddAttribute(44, nameof(Autocomplete<InstituteType, InstituteType>.ErrorText), localization.GetString<CoreLanguageModel>(x => x.General.MustBeFilled));
                child.AddAttribute(45, nameof(Autocomplete<InstituteType, InstituteType>.Placeholder), localization.GetString<CoreLanguageModel>(x => x.General.PleaseSelect));
                child.AddAttribute(46, nameof(Autocomplete<InstituteType, InstituteType>.ToStringFunc), new Func<InstituteType?, string?>(e => e == null ? null : localization.GetString(e.Name) +" - "+ localization.GetString(e.Description)));
                child.CloseComponent();

                child.AddMarkupContent(47, @"

            ");

                child.OpenComponent<ContactCard>(48);
                // ContactCard edits data.Contacts in place. When creating, OnInitializedAsync sets
                // it to a new Contact first.
                child.AddAttribute(49, nameof(ContactCard.Contact), data.Contacts);
                // The reference is needed because Confirm calls contactCard.Validate; until the
                // card has rendered, Confirm returns without doing anything.
                child.AddComponentReferenceCapture(50, o => contactCard = (ContactCard) o);
                child.CloseComponent();

                child.AddMarkupContent(51, @"

            ");

                child.OpenComponent<MudTextField<string?>>(52);
                child.AddAttribute(53, nameof(MudTextField<string?>.Class), "my-4");
                child.AddAttribute(54, nameof(MudTextField<string?>.Variant), Variant.Outlined);
                child.AddAttribute(55, nameof(MudTextField<string?>.Lines), 4);
                child.AddAttribute(56, nameof(MudTextField<string?>.Label), localization.GetString<InstituteLanguageModel>(x => x.DataGrid.Remark));
                // Converter for a nullable string field, so the remark is stored through a string?
                // conversion rather than MudTextField's default handling.
                child.AddAttribute(57, nameof(MudTextField<string?>.Converter), InputConverters.StringToStingNullableConverter);
                child.AddAttribute(58, nameof(MudTextField<string?>.Placeholder), localization.GetString<InstituteLanguageModel>(x => x.DataGrid.Remark));
                child.AddAttribute(59, nameof(MudTextField<string?>.Margin), Margin.Dense);
                child.AddAttribute(60, nameof(MudTextField<string?>.Value), data.Remark);
                child.AddAttribute(61, nameof(MudTextField<string?>.ValueChanged), EventCallback.Factory.Create<string?>(this, value => data.Remark = value));
                child.CloseComponent();

                // The attribute rows appear only once a type is known: after a pick in the type
                // autocomplete, or when OnInitializedAsync matched the edited institute's type.
                if (SelectedType != null)
                {
                    child.OpenComponent<MudGrid>(62);
                    child.AddAttribute(63, nameof(MudGrid.Class), "d-flex py-4");
                    child.AddAttribute(64, nameof(MudGrid.ChildContent), (RenderFragment) (grid =>
                    {
                        if (data.AttributesWithValues != null)
                        {
                            // Each attribute becomes one grid row of three cells: name (4
                            // columns), value type (3) and input (5), adding up to the full 12 at
                            // sm width. On xs each cell takes a full row.
                            foreach (var attribute in data.AttributesWithValues)
                            {
                                grid.OpenComponent<MudItem>(0);
                                grid.AddAttribute(1, nameof(MudItem.Class), "align-content-center");
                                grid.AddAttribute(2, nameof(MudItem.xs), 12);
                                grid.AddAttribute(3, nameof(MudItem.sm), 4);
                                grid.AddAttribute(4, nameof(MudItem.ChildContent), (RenderFragment) (item =>
                                {
                                    item.OpenComponent<MudText>(0);
                                    item.AddAttribute(1, nameof(MudText.ChildContent), (RenderFragment) (text =>
                                    {
                                        text.AddContent(0, localization.GetString(attribute.Name));
                                    }));
                                    item.CloseComponent();
                                }));
                                grid.CloseComponent();

                                grid.OpenComponent<MudItem>(5);
                                grid.AddAttribute(6, nameof(MudItem.Class), "align-content-center");
                                grid.AddAttribute(7, nameof(MudItem.xs), 12);
                                grid.AddAttribute(8, nameof(MudItem.sm), 3);
                                grid.AddAttribute(9, nameof(MudItem.ChildContent), (RenderFragment) (item =>
                                {
                                    item.OpenComponent<MudText>(0);
                                    item.AddAttribute(1, nameof(MudText.ChildContent), (RenderFragment) (text =>
                                    {
                                        // Shows the attribute's value type as localized enum text
                                        // taken from InstituteLanguageModel.
                                        text.AddContent(0, localization.GetEnumAsString<InstituteLanguageModel>(typeof(InstituteAttributeValueType), attribute.ValueType));
                                    }));
                                    item.CloseComponent();
                                }));
                                grid.CloseComponent();

                                grid.OpenComponent<MudItem>(10);
                                grid.AddAttribute(11, nameof(MudItem.Class), "align-content-center");
                                grid.AddAttribute(12, nameof(MudItem.xs), 12);
                                grid.AddAttribute(13, nameof(MudItem.sm), 5);
                                grid.AddAttribute(14, nameof(MudItem.ChildContent), (RenderFragment)(item =>
                                {
                                    item.OpenComponent<DynamicInput>(0);
                                    item.AddAttribute(1, nameof(DynamicInput.Required), attribute.Required);
                                    item.AddAttribute(2, nameof(DynamicInput.RequiredErrorText), localization.GetString<CoreLanguageModel>(x => x.General.MustBeFilled));
                                    item.AddAttribute(3, nameof(DynamicInput.Variant), Variant.Outlined);
                                    // Chooses the input kind from the static attributeTypes map. A
                                    // ValueType outside its four keys makes the dictionary indexer
                                    // throw KeyNotFoundException during rendering.
                                    item.AddAttribute(4, nameof(DynamicInput.InputType), attributeTypes[attribute.ValueType]);
                                    item.AddAttribute(5, nameof(DynamicInput.ErrorText), localization.GetString<CoreLanguageModel>(x => x.General.MustBeFilled));
                                    // The lambda captures this iteration's attribute; C# gives
                                    // each foreach iteration its own variable, so every input
                                    // writes back to its own AttributeWithValue.
                                    item.AddAttribute(6, nameof(DynamicInput.ValueChanged), EventCallback.Factory.Create<object?>(this, v => AttributeValueChanged(v, attribute)));
                                    // The string value is cast to object? to match DynamicInput's
                                    // untyped Value parameter.
                                    item.AddAttribute(7, nameof(DynamicInput.Value), (object?) attribute.Value);
                                    item.CloseComponent();
                                }));
                                grid.CloseComponent();
                            }
                        }

                    }));
                    child.CloseComponent();
                }
            }));
            // Reference captures must follow all attributes of the component in Blazor's builder,
            // so form is captured after ChildContent. It is used by Confirm for Validate and
            // IsValid.
            builder.AddComponentReferenceCapture(6, o => form = (MudForm) o);
            builder.CloseComponent();
        };

        private RenderFragment RenderActions => builder =>
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, nameof(MudButton.DropShadow), false);
            builder.AddAttribute(2, nameof(MudButton.Variant), Variant.Filled);
            builder.AddAttribute(3, nameof(MudButton.Color), Color.Primary);
            // Save triggers Confirm, which may leave the dialog open when validation fails or the
            // service call does not succeed.
            builder.AddAttribute(4, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            builder.AddAttribute(5, nameof(MudButton.ChildContent), (RenderFragment) (child =>
            {
                child.AddContent(0, localization.GetString<CoreLanguageModel>(x => x.General.Save));
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(6, @"
        ");

            builder.OpenComponent<MudButton>(7);
            builder.AddAttribute(8, nameof(MudButton.DropShadow), false);
            builder.AddAttribute(9, nameof(MudButton.Variant), Variant.Filled);
            // Cancel closes the dialog through MudDialogInstance.Cancel without touching Model;
            // edits only ever went into data.
            builder.AddAttribute(10, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(11, nameof(MudButton.ChildContent), (RenderFragment) (child =>
            {
                child.AddContent(0, localization.GetString<CoreLanguageModel>(x => x.General.Cancel));
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Cascading delegate to close and cancel the dialog.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }  = new MudDialogInstance();

        /// <summary>
        /// Selected type 
        /// </summary>
        private InstituteType SelectedType { get; set; }

        /// <summary>
        /// List of attribute for the institute type
        /// </summary>
        public List<AttributeWithoutRelated>? Attributes { get; set; }

        /// <summary>
        /// Available types.
        /// </summary>
        private IEnumerable<InstituteType> types = new List<InstituteType>();

        /// <summary>
        /// Selected languages for the localized string inputs.
        /// </summary>
        public HashSet<LanguageData> SelectedLanguages { get; set; } = new();

        /// <summary>
        /// Popup service.
        /// </summary>
        [Inject]
        private PopupService popupService { get; set; }

        /// <summary>
        /// Service to provide CRUD actions for institutes.
        /// </summary>
        [Inject]
        private IInstituteService instituteService { get; set; } 

        /// <summary>
        /// Service to provide actions for institute types.
        /// </summary>
        [Inject] 
        private IInstituteTypeService instituteTypeService { get; set; }

        /// <summary>
        /// Localization service.
        /// </summary>
        [Inject]
        private ILocalizationService localization { get; set; }

        /// <summary>
        /// Institute to edit or create.
        /// </summary>
        [Parameter]
        public Institute? Model { get; set; }

        /// <summary>
        /// Data of dialog.
        /// </summary>
        private Institute data = new Institute();

        /// <summary>
        /// Builds the same "Name - Description" text as the type picker's ToStringFunc, localizing
        /// both parts, for example "Lab - Teaching lab".
        /// </summary>
        private string SelectedItemToString(InstituteType type)
        {
            return localization.GetString(type.Name) + " - " + localization.GetString(type.Description);
        }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // A null Model means create mode. The working Institute gets an empty Contact and
            // announcement list, and every language the localization service offers is
            // preselected.
            if (Model == null)
            {
                data.Contacts = new Contact();
                data.Announcements = new List<Announcement>();
                isCreating = true;
                SelectedLanguages = localization.AvailableLanguages.Select(x => new LanguageData()
                {
                    CultureInfo = x,
                    LanguageFlagImagePath = localization.GetLanguageFlagImagePath(x)
                }).ToHashSet();
            }
            else
            {
                isCreating = false;
                // Edit mode works on ObjectHelper.Clone(Model), while Model itself is later passed
                // to Update next to the edited data.
                data = ObjectHelper.Clone(Model);
                // The keys of Model.Name are used as culture names to rebuild the language
                // selection. A key that is not a valid culture name makes new CultureInfo throw
                // CultureNotFoundException.
                SelectedLanguages = Model.Name.Keys.Select(x => new LanguageData()
                {
                    CultureInfo = new CultureInfo(x),
                    LanguageFlagImagePath = localization.GetLanguageFlagImagePath(new CultureInfo(x))
                }).ToHashSet();
            }

            // The dialog cannot be closed by Escape, a backdrop click or a close button, so the
            // only ways out are the Save and Cancel actions.
            var options = new DialogOptions 
            { 
                CloseOnEscapeKey = false, 
                BackdropClick = false, 
                Position = DialogPosition.TopCenter,
                CloseButton = false
            };

            MudDialog.SetOptions(options);

            // Types must be loaded before SelectedType can be matched against them on the next
            // line.
            await GetTypes();
            // Takes the loaded type whose EntryId equals the edited institute's Type.EntryId.
            // Without a match, FirstOrDefault yields null despite the ! operator, and the
            // attribute grid stays hidden.
            SelectedType = types.Where(x => x.EntryId == data.Type?.EntryId).FirstOrDefault()!;


            if (data.ParentId != null)
            {
                // ParentId is nullable and was just checked for null, so the cast to int is only
                // reached with a value. The loaded institute becomes the autocomplete's initial
                // selection.
                parentInstitute = await instituteService.GetById((int)data.ParentId);
            }
        }

        /// <summary>
        /// Closes the dialog and cancels all changes.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// Closes the dialog and saves all changes
        /// </summary>
        private async Task Confirm()
        {
            // Confirm relies on the captured ContactCard; before that capture exists, a click does
            // nothing.
            if (contactCard == null)
                return;

            // The contact card result is stored now but only checked together with the form's
            // result at the end, after the attribute values have been collected.
            bool valid = await contactCard.Validate();

            // Nothing is saved while data.AttributesWithValues is null. GetTypesWithDetails fills
            // this list when a type with attributes is picked.
            if(data.AttributesWithValues == null)
                return;

            var attributeValues = new Dictionary<int, string>();
            // Builds the EntryId to value map the service receives. Attributes without a value are
            // skipped, but an empty string counts as a value: AttributeValueChanged turns null
            // into "". A repeated EntryId in the list makes Dictionary.Add throw
            // ArgumentException.
            foreach (var attributeWithValue in data.AttributesWithValues)
            {
                if(attributeWithValue.Value == null)
                    continue;

                attributeValues.Add(attributeWithValue.EntryId, attributeWithValue.Value);
            }
            data.AttributeValues = attributeValues;

            // Validates every input inside the MudForm, including the required type and localized
            // strings and each DynamicInput marked Required; IsValid is read afterwards.
            await form.Validate();

            if (valid && form.IsValid)
            {
                // The mode decided in OnInitializedAsync chooses between the two service calls;
                // either one closes the dialog only on success.
                if (isCreating)
                    await Create();
                else
                    await Edit();
            }
        }

        /// <summary>
        /// Creates the institute.
        /// </summary>
        private async Task Create()
        {
            isLoading = true;
            // The service receives the working Institute and a callback that shows the default
            // create success message through popupService. A null response means the create did
            // not succeed, and the dialog stays open so the user can retry or cancel.
            var response =
                await instituteService.Create(data,
                    r => DefaultErrorProvider.ShowDefaultCreateSuccessMessage(r, popupService));
            isLoading = false;

            if(response != null)
                MudDialog.Close();
        }

        /// <summary>
        /// Saves the changed data.
        /// </summary>
        private async Task Edit()
        {
            isLoading = true;
            // Update gets the id, the original Model, the edited data and a list of five member
            // expressions covering the attribute collections, children and type fields. The final
            // callback shows the default edit success message. The boolean result decides whether
            // the dialog closes.
            var response = await instituteService.Update(
                data.EntryId,
                Model, 
                data, 
                new List<Expression<Func<Institute, object>>>()
                {
                    i => i.AttributesWithValues,
                    i => i.Children,
                    i => i.Type,
                    i => i.TypeId,
                    i => i.AttributeValues
                },
                null,
                r => DefaultErrorProvider.ShowDefaultEditSuccessMessage(r, popupService));
            isLoading = false;

            if(response)
                MudDialog.Close();
        }

        /// <summary>
        /// Gets all available types
        /// </summary>
        private async Task GetTypes()
        {
            isLoading = true;
            // Loads all institute types once, for the type autocomplete's Items and for matching
            // the edited institute's type.
            types = await instituteTypeService.Get();
            isLoading = false;
        }

        /// <summary>
        /// Gets all attributes for chosen type.
        /// </summary>
        private async Task GetTypesWithDetails(InstituteType type)
        {
            isLoading = true;
            // The detail call can yield null; then Attributes becomes null and the existing
            // AttributesWithValues list is left as it was.
            var typeWithDetails = await instituteTypeService.GetTypeWithDetails(type.EntryId);
            Attributes = typeWithDetails?.Attributes;

            if (Attributes is not null)
            {
                 // Starts a new list, so switching types drops all values entered for the previous
                 // type. Each attribute is copied field by field into an AttributeWithValue whose
                 // Value starts as null.
                 data.AttributesWithValues = new List<AttributeWithValue>();
                foreach (var attribute in Attributes)
                {
                    var newAttribute = new AttributeWithValue();
                    newAttribute.EntryId = attribute.EntryId;
                    newAttribute.Required = attribute.Required;
                    newAttribute.Name = attribute.Name;
                    newAttribute.Description = attribute.Description;
                    newAttribute.ValueType = attribute.ValueType;
                    data.AttributesWithValues.Add(newAttribute);
                }
            }

            // SelectedType and data.TypeId are set only after the attribute list is ready, so the
            // next render shows the type together with its matching rows.
            SelectedType = type;
            data.TypeId = SelectedType.EntryId;
            isLoading = false;
        }

        /// <summary>
        /// Sets the parent institute.
        /// </summary>
        private void ParentInstituteChanged(Institute? institute)
        {
            parentInstitute = institute;
            // Keeps the foreign key in step with the picker: clearing the selection sets ParentId
            // to null.
            data.ParentId = parentInstitute?.EntryId;

        }

        /// <summary>
        /// Searches for institutes.
        /// </summary>
        /// 
        /// <param name="value">Value to search for.</param>
        /// 
        /// <returns>List of matching institutes.</returns>
        private async Task<IEnumerable<Institute>> SearchInstitutes(string? value)
        {
            // At most 10 institutes per search. With null or empty text no filter is added, so the
            // first 10 results of the unfiltered query are returned.
            var query = new QueryObject().AddLimit(10);
            if (!string.IsNullOrEmpty(value))
            {
                // One search text is applied as a Contains filter to both Name and Description, so
                // typing "bio" can match either field.
                query.AddMultiFilter(new Dictionary<string, FilterType>()
                {
                    { nameof(Institute.Name), FilterType.Contains },
                    { nameof(Institute.Description), FilterType.Contains }
                }, value);
            }
            return (await instituteService.Get(query))!;
        }

        private void AttributeValueChanged(object? value, AttributeWithValue attributeWithValue)
        {
            // Stores every input value as text in invariant culture, so a decimal 3.5 becomes
            // "3.5" whatever the UI culture is. A null value becomes "", which Confirm still sends
            // because it only skips null.
            attributeWithValue.Value = string.Format(CultureInfo.InvariantCulture, "{0}", value);
        }

        /// <summary>
        /// Maps each attribute value type to the DynamicInput kind used to edit it. Only these four
        /// types are covered, and the attribute rows look up the type with the indexer, which
        /// throws on a missing key.
        /// </summary>
        private static Dictionary<InstituteAttributeValueType, InputVariableType> attributeTypes = new()
        {
            { InstituteAttributeValueType.Number, InputVariableType.Number },
            { InstituteAttributeValueType.Float, InputVariableType.Float },
            { InstituteAttributeValueType.String, InputVariableType.Text },
            { InstituteAttributeValueType.Date, InputVariableType.Date },
        };
    }
}
