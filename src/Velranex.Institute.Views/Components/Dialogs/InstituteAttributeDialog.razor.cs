/*
 * A MudBlazor dialog that creates a new institute attribute or edits an existing one, with its
 * render tree written out by hand instead of in markup. OnInitialized picks the mode from whether
 * Model was supplied, and fills the working object `data` with ObjectHelper.Clone(Model) when
 * editing; every form field binds two-way to `data`, not to Model. Save goes through Confirm to
 * Create or Edit, which call the attribute service, show a success popup and close the dialog only
 * when the call reports success. Cancel closes the dialog without any service call. The language
 * selector instance is captured during rendering and cascaded to both localized text inputs.
 */
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Shared.Helpers;
using Velranex.Core.Views.ViewLogic;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.Languages;
using Velranex.Core.Models.Language;
using Velranex.Institute.Shared;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Velranex.Core.Models.General;
using Velranex.Core.Views.Components.Language;
using System.Globalization;
using Velranex.Core.Shared.General;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.Components.General.EnumSelect;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Velranex.Institute.Views.Components.Dialogs;

public class InstituteAttributeDialog : ComponentBase
{
    /// <summary>
    /// Stays null until the selector has rendered once, because Blazor fills component references
    /// only after a render finishes. The cascading values further down therefore pass null on the
    /// first render and the real selector on later renders.
    /// </summary>
    private LanguageSelector? languageSelector = default;
    /// <summary>
    /// Set only in OnInitialized; Confirm reads it to choose between Create and Edit.
    /// </summary>
    private bool isCreating = false;
    /// <summary>
    /// Drives the PageLoad component. Create and Edit set it before awaiting the service, and the
    /// EventCallback that runs them re-renders after its first await, so the loading state is
    /// visible while the call runs.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// Supplied as a cascading value when the dialog is opened through MudBlazor's dialog service;
    /// SetOptions, Cancel and Close all go through it.
    /// </summary>
    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
    /// <summary>
    /// Null means create mode. When set, it is cloned into `data` for editing and passed to Update
    /// as the original next to the edited copy.
    /// </summary>
    [Parameter]
    public InstituteAttribute? Model { get; set; }
    /// <summary>
    /// Bound to Disabled on the value-type select, so the caller can lock the type while other
    /// fields stay editable.
    /// </summary>
    [Parameter]
    public bool AttributeValueTypeIsReadOnly { get; set; }
    /// <summary>
    /// Not a parameter: OnInitialized overwrites it with every available language, and the
    /// selector's change callback replaces the whole set.
    /// </summary>
    public HashSet<LanguageData> SelectedLanguages { get; set; } = new HashSet<LanguageData>();
    [Inject]
    private IInstituteAttributeService instituteAttributeService { get; set; }
    [Inject]
    private PopupService popupService { get; set; }
    [Inject]
    private ILocalizationService localization { get; set; }
    /// <summary>
    /// The object the form edits and the service receives. It starts empty for create mode and is
    /// replaced by the clone in edit mode.
    /// </summary>
    private InstituteAttribute data = new InstituteAttribute();

    /// <summary>
    /// Sequence numbers are constants tied to each source position so the renderer can diff them
    /// correctly; when adding elements, keep the numbers unique and increasing instead of computing
    /// them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<ContentHeader>(2);
            titleBuilder.AddAttribute(3, "HeaderText", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.AttributeDialogTitle));
            titleBuilder.CloseComponent();
        }));
        builder.AddAttribute(4, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            // Two-way binding: PageLoad can also change isLoading through the callback.
            contentBuilder.OpenComponent<PageLoad>(5);
            contentBuilder.AddAttribute(6, "IsLoading", isLoading);
            contentBuilder.AddAttribute(7, "IsLoadingChanged", EventCallback.Factory.Create<bool>(this, value => isLoading = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudGrid>(8);
            contentBuilder.AddAttribute(9, "Class", "mt-3");
            contentBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudItem>(11);
                gridBuilder.AddAttribute(12, "xs", 12);
                gridBuilder.AddAttribute(13, "sm", 6);
                gridBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<LanguageSelector>(15);
                    itemBuilder.AddAttribute(16, "MultiSelection", true);
                    itemBuilder.AddAttribute(17, "Class", "flex-fill d-flex mb-2");
                    itemBuilder.AddAttribute(18, "Margin", Margin.Dense);
                    itemBuilder.AddAttribute(19, "Label", localization.GetString<CoreLanguageModel>(x => x.LanguageSelector.LanguageTitle));
                    itemBuilder.AddAttribute(20, "SelectedLanguages", SelectedLanguages);
                    itemBuilder.AddAttribute(21, "SelectedLanguagesChanged", EventCallback.Factory.Create<HashSet<LanguageData>>(this, value => SelectedLanguages = value));
                    // Stores the rendered selector so it can be cascaded to the localized inputs
                    // below.
                    itemBuilder.AddComponentReferenceCapture(22, reference => languageSelector = (LanguageSelector)reference);
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();

                // With xs 12 and sm 6 on a 12-column grid, this empty cell fills the second half
                // of the selector's row on small screens and wider. Name and Description therefore
                // start on a new row, and pa-0 removes the cell's padding.
                gridBuilder.OpenComponent<MudItem>(23);
                gridBuilder.AddAttribute(24, "xs", 12);
                gridBuilder.AddAttribute(25, "sm", 6);
                gridBuilder.AddAttribute(26, "Class", "pa-0");
                gridBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudHidden>(28);
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<MudItem>(29);
                gridBuilder.AddAttribute(30, "xs", 12);
                gridBuilder.AddAttribute(31, "sm", 6);
                gridBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    // Both localized inputs receive the same selector instance as a cascading
                    // value of type LanguageSelector?, which is null until the reference capture
                    // has run.
                    itemBuilder.OpenComponent<CascadingValue<LanguageSelector?>>(33);
                    itemBuilder.AddAttribute(34, "Value", languageSelector);
                    itemBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(inputBuilder =>
                    {
                        inputBuilder.OpenComponent<LocalizedStringInput>(36);
                        inputBuilder.AddAttribute(37, "Label", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Name));
                        inputBuilder.AddAttribute(38, "Margin", Margin.Dense);
                        inputBuilder.AddAttribute(39, "Variant", Variant.Outlined);
                        inputBuilder.AddAttribute(40, "Value", data.Name);
                        // Edits go into `data` only; Model stays untouched until Edit hands both
                        // objects to the service.
                        inputBuilder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<LocalizedString>(this, value => data.Name = value));
                        inputBuilder.CloseComponent();
                    }));
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<MudItem>(42);
                gridBuilder.AddAttribute(43, "xs", 12);
                gridBuilder.AddAttribute(44, "sm", 6);
                gridBuilder.AddAttribute(45, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<CascadingValue<LanguageSelector?>>(46);
                    itemBuilder.AddAttribute(47, "Value", languageSelector);
                    itemBuilder.AddAttribute(48, "ChildContent", (RenderFragment)(inputBuilder =>
                    {
                        inputBuilder.OpenComponent<LocalizedStringInput>(49);
                        inputBuilder.AddAttribute(50, "Label", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Description));
                        inputBuilder.AddAttribute(51, "Margin", Margin.Dense);
                        inputBuilder.AddAttribute(52, "Variant", Variant.Outlined);
                        inputBuilder.AddAttribute(53, "Value", data.Description);
                        inputBuilder.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<LocalizedString>(this, value => data.Description = value));
                        inputBuilder.CloseComponent();
                    }));
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<MudItem>(55);
                gridBuilder.AddAttribute(56, "xs", 12);
                gridBuilder.AddAttribute(57, "sm", 6);
                gridBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<EnumSelect<InstituteAttributeValueType, InstituteLanguageModel>>(59);
                    // When true, the type shows the value already in `data` and cannot be changed.
                    itemBuilder.AddAttribute(60, "Disabled", AttributeValueTypeIsReadOnly);
                    itemBuilder.AddAttribute(61, "Label", localization.GetString<InstituteLanguageModel>(x => x.Dialogs.TypeOfAttribute));
                    itemBuilder.AddAttribute(62, "Variant", Variant.Outlined);
                    itemBuilder.AddAttribute(63, "SelectedValue", data.ValueType);
                    itemBuilder.AddAttribute(64, "SelectedValueChanged", EventCallback.Factory.Create<InstituteAttributeValueType>(this, value => data.ValueType = value));
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<MudItem>(65);
                gridBuilder.AddAttribute(66, "xs", 12);
                gridBuilder.AddAttribute(67, "sm", 6);
                gridBuilder.AddAttribute(68, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudCheckBox<bool>>(69);
                    itemBuilder.AddAttribute(70, "Label", localization.GetString<CoreLanguageModel>(x => x.General.MustBeFilled));
                    itemBuilder.AddAttribute(71, "Value", data.Required);
                    itemBuilder.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => data.Required = value));
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            contentBuilder.CloseComponent();
        }));
        builder.AddAttribute(73, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(74);
            actionsBuilder.AddAttribute(75, "DisableElevation", true);
            actionsBuilder.AddAttribute(76, "Variant", Variant.Filled);
            actionsBuilder.AddAttribute(77, "Color", Color.Primary);
            // Save does not validate anything itself; Confirm sends `data` straight to the
            // service.
            actionsBuilder.AddAttribute(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actionsBuilder.AddAttribute(79, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(80, localization.GetString<CoreLanguageModel>(x => x.General.Save));
            }));
            actionsBuilder.CloseComponent();

            actionsBuilder.OpenComponent<MudButton>(81);
            actionsBuilder.AddAttribute(82, "DisableElevation", true);
            actionsBuilder.AddAttribute(83, "Variant", Variant.Filled);
            actionsBuilder.AddAttribute(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actionsBuilder.AddAttribute(85, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(86, localization.GetString<CoreLanguageModel>(x => x.General.Cancel));
            }));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once before the first render, so `data`, the selected languages and the dialog options
    /// are ready before any field binds to them.
    /// </summary>
    protected override void OnInitialized()
    {
        if (Model is null)
        {
            isCreating = true;
        }
        else
        {
            isCreating = false;
            data = ObjectHelper.Clone(Model);
        }

        // All available languages start selected. For example, with three languages configured,
        // the selector opens with all three checked, each with its flag image path.
        SelectedLanguages = localization.AvailableLanguages.Select(x => new LanguageData()
        {
            CultureInfo = x,
            LanguageFlagImagePath = localization.GetLanguageFlagImagePath(x)
        }).ToHashSet();

        // Escape, backdrop clicks and the title close button are all turned off, so the dialog
        // closes only after a successful save or through the Cancel button.
        DialogOptions options = new DialogOptions()
        {
            CloseOnEscapeKey = false,
            BackdropClick = false,
            Position = DialogPosition.TopCenter,
            CloseButton = false
        };
        MudDialog.SetOptions(options);
    }

    /// <summary>
    /// Closes as cancelled without calling the service, and any edits in `data` are discarded with
    /// the component.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();

    /// <summary>
    /// The mode was fixed in OnInitialized, so a dialog opened without Model always creates, even
    /// when Save is pressed again after a failure.
    /// </summary>
    private async Task Confirm()
    {
        if (isCreating)
        {
            await Create();
        }
        else
        {
            await Edit();
        }
    }

    /// <summary>
    /// The service receives a callback that turns the response into the default create-success
    /// popup. A null result leaves the dialog open with the entered values so the user can retry.
    /// </summary>
    private async Task Create()
    {
        isLoading = true;

        InstituteAttribute? result = await instituteAttributeService.Create(data, (response) =>
        {
            return DefaultErrorProvider.ShowDefaultCreateSuccessMessage(response, popupService);
        });

        // Reset before closing so the loading indicator is cleared even when the dialog stays open
        // after a failed create.
        isLoading = false;

        if (result is not null)
        {
            MudDialog.Close();
        }
    }

    private async Task Edit()
    {
        isLoading = true;

        // The entry id comes from the edited copy, and the untouched Model is passed as the
        // original. The two null arguments are passed through as they are, and the callback shows
        // the default edit-success popup.
        bool result = await instituteAttributeService.Update(data.EntryId, Model, data, null, null, (response) =>
        {
            return DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService);
        });

        isLoading = false;

        // Only a true result closes the dialog; false keeps it open with the edited values.
        if (result)
        {
            MudDialog.Close();
        }
    }
}
