/*
 * Renders a modal dialog for creating or editing an institute position, with a multi-select
 * language picker and localized name and description inputs. OnInitialized runs first and decides
 * the mode: a null Model means create and gets a fresh position, otherwise the given Model is
 * edited. The inputs write straight into Model. On Save, Confirm clones Model into data and hands
 * it to the position service's Create or Update, with isLoading driving the PageLoad indicator
 * around the call. The dialog closes only when the service reports success or when Cancel is
 * pressed.
 */
#region Using Directives

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.Language;
using Velranex.Core.Shared.General;
using Velranex.Core.Shared.Helpers;
using Velranex.Core.Views.Components.General;
using Velranex.Core.Views.Components.Language;
using Velranex.Core.Views.ViewLogic;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Models.Languages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

#endregion

namespace Velranex.Institute.Views.Components.Dialogs;

public class InstitutePositionDialog : ComponentBase
{
      #region Public Properties

      /// <summary>
      /// Supplied by the enclosing MudBlazor dialog host; all closing, cancelling and option
      /// changes in this component go through it.
      /// </summary>
      [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
      [Inject] private IInstitutePositionService institutePositionService { get; set; }
      [Inject] private PopupService popupService { get; set; }
      [Inject] private ILocalizationService localization { get; set; }
      [Parameter] public InstitutePosition Model { get; set; }
      /// <summary>
      /// Bound two-way to the LanguageSelector; OnInitialized fills it with every available
      /// language, so all languages start selected.
      /// </summary>
      public HashSet<LanguageData> SelectedLanguages { get; set; } = new HashSet<LanguageData>();
      /// <summary>
      /// Snapshot of Model taken at confirmation; it is what Create sends and what Edit takes the
      /// entry id from.
      /// </summary>
      private InstitutePosition data = new InstitutePosition();

      #endregion


      #region Instance Fields

      /// <summary>
      /// Reference to the rendered LanguageSelector, cascaded to both LocalizedStringInput fields
      /// so they can see which languages are chosen.
      /// </summary>
      private LanguageSelector languages;
      /// <summary>
      /// Set once in OnInitialized from whether a Model was passed in, then read by Confirm to
      /// choose between Create and Edit.
      /// </summary>
      private bool isCreating;
      /// <summary>
      /// Shown through PageLoad; Create and Edit set it around the awaited service call, and
      /// PageLoad can also change it through IsLoadingChanged.
      /// </summary>
      private bool isLoading;

      #endregion

      #region Rendering

      /// <summary>
      /// Hand-written render tree for one MudDialog with three slots: a localized title, the
      /// loading indicator plus a grid of inputs, and the Save and Cancel buttons. The integer
      /// passed to each builder call is a sequence number that Blazor uses to diff renders, so
      /// these numbers should stay fixed when the layout is edited.
      /// </summary>
      protected override void BuildRenderTree(RenderTreeBuilder builder)
      {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(titleBuilder =>
            {
                  titleBuilder.OpenComponent<ContentHeader>(2);
                  titleBuilder.AddAttribute(3, "HeaderText",
                        localization.GetString<InstituteLanguageModel>(x => x.Dialogs.PositionDialogTitle));
                  titleBuilder.CloseComponent();
            }));
            builder.AddAttribute(4, "DialogContent", (RenderFragment)(contentBuilder =>
            {
                  contentBuilder.OpenComponent<PageLoad>(5);
                  contentBuilder.AddAttribute(6, "IsLoading", isLoading);
                  // Lets PageLoad write the flag back; creating the callback with this as receiver
                  // re-renders the dialog after the change.
                  contentBuilder.AddAttribute(7, "IsLoadingChanged",
                        EventCallback.Factory.Create<bool>(this, value => isLoading = value));
                  contentBuilder.CloseComponent();

                  contentBuilder.OpenComponent<MudGrid>(9);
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
                              itemBuilder.AddAttribute(19, "Label",
                                    localization.GetString<CoreLanguageModel>(x => x.LanguageSelector.LanguageTitle));
                              itemBuilder.AddAttribute(20, "SelectedLanguages", SelectedLanguages);
                              // Two-way binding: the selector's changes replace the whole
                              // SelectedLanguages set rather than changing it in place.
                              itemBuilder.AddAttribute(21, "SelectedLanguagesChanged",
                                    EventCallback.Factory.Create<HashSet<LanguageData>>(this, value => SelectedLanguages = value));
                              // Blazor assigns component references only after a render completes,
                              // so the cascades below get this selector from the previous render.
                              itemBuilder.AddComponentReferenceCapture(22, value => languages = (LanguageSelector)value);
                              itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();

                        gridBuilder.OpenComponent<MudItem>(24);
                        gridBuilder.AddAttribute(25, "xs", 12);
                        gridBuilder.AddAttribute(26, "sm", 6);
                        gridBuilder.AddAttribute(27, "Class", "pa-0");
                        gridBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                              itemBuilder.OpenComponent<MudHidden>(29);
                              itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();

                        gridBuilder.OpenComponent<MudItem>(31);
                        gridBuilder.AddAttribute(32, "xs", 12);
                        gridBuilder.AddAttribute(33, "sm", 6);
                        gridBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                              // Cascades the captured selector to the LocalizedStringInput inside,
                              // so the name field can see which languages are selected.
                              itemBuilder.OpenComponent<CascadingValue<LanguageSelector>>(35);
                              itemBuilder.AddAttribute(36, "Value", languages);
                              itemBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(inputBuilder =>
                              {
                                    inputBuilder.OpenComponent<LocalizedStringInput>(38);
                                    inputBuilder.AddAttribute(39, "Label",
                                          localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Name));
                                    inputBuilder.AddAttribute(40, "Margin", Margin.Dense);
                                    inputBuilder.AddAttribute(41, "Variant", Variant.Outlined);
                                    // The field edits Model.Name directly, so changes reach the
                                    // passed-in Model object even if the dialog is later
                                    // cancelled.
                                    inputBuilder.AddAttribute(42, "Value", Model.Name);
                                    inputBuilder.AddAttribute(43, "ValueChanged",
                                          EventCallback.Factory.Create<LocalizedString>(this, value => Model.Name = value));
                                    inputBuilder.CloseComponent();
                              }));
                              itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();

                        gridBuilder.OpenComponent<MudItem>(45);
                        gridBuilder.AddAttribute(46, "xs", 12);
                        gridBuilder.AddAttribute(47, "sm", 6);
                        gridBuilder.AddAttribute(48, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                              itemBuilder.OpenComponent<CascadingValue<LanguageSelector>>(49);
                              itemBuilder.AddAttribute(50, "Value", languages);
                              itemBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(inputBuilder =>
                              {
                                    inputBuilder.OpenComponent<LocalizedStringInput>(52);
                                    inputBuilder.AddAttribute(53, "Label",
                                          localization.GetString<InstituteLanguageModel>(x => x.Dialogs.Description));
                                    inputBuilder.AddAttribute(54, "Margin", Margin.Dense);
                                    inputBuilder.AddAttribute(55, "Variant", Variant.Outlined);
                                    inputBuilder.AddAttribute(56, "Value", Model.Description);
                                    inputBuilder.AddAttribute(57, "ValueChanged",
                                          EventCallback.Factory.Create<LocalizedString>(this, value => Model.Description = value));
                                    inputBuilder.CloseComponent();
                              }));
                              itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                  }));
                  contentBuilder.CloseComponent();
            }));
            builder.AddAttribute(58, "DialogActions", (RenderFragment)(actionsBuilder =>
            {
                  actionsBuilder.OpenComponent<MudButton>(59);
                  actionsBuilder.AddAttribute(60, "DisableElevation", true);
                  actionsBuilder.AddAttribute(61, "Variant", Variant.Filled);
                  actionsBuilder.AddAttribute(62, "Color", Color.Primary);
                  // Save runs Confirm; because the callback targets this component, Blazor
                  // re-renders it when the returned task yields and again when it finishes, so the
                  // isLoading changes appear on screen.
                  actionsBuilder.AddAttribute(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                  actionsBuilder.AddAttribute(64, "ChildContent", (RenderFragment)(buttonBuilder =>
                        buttonBuilder.AddContent(65, localization.GetString<CoreLanguageModel>(x => x.General.Save))));
                  actionsBuilder.CloseComponent();

                  actionsBuilder.OpenComponent<MudButton>(67);
                  actionsBuilder.AddAttribute(68, "DisableElevation", true);
                  actionsBuilder.AddAttribute(69, "Variant", Variant.Filled);
                  actionsBuilder.AddAttribute(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                  actionsBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(buttonBuilder =>
                        buttonBuilder.AddContent(72, localization.GetString<CoreLanguageModel>(x => x.General.Cancel))));
                  actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
      }

      #endregion

      #region Methods

      /// <summary>
      /// Runs once, before the first render, so BuildRenderTree can always read Model.Name and
      /// Model.Description without a null check.
      /// </summary>
      protected override void OnInitialized()
      {
            if (Model == null)
            {
                  isCreating = true;
                  Model = new InstitutePosition();
            }
            else
            {
                  isCreating = false;
            }

            // Builds one LanguageData per available culture, together with its flag image path;
            // ToHashSet leaves the selection with as many entries as there are distinct items.
            SelectedLanguages = localization.AvailableLanguages.Select(x => new LanguageData
            {
                  CultureInfo = x, LanguageFlagImagePath = localization.GetLanguageFlagImagePath(x)
            }).ToHashSet();

            // Turns off the Escape key, backdrop click and close button, so the only ways out are
            // the Save and Cancel buttons.
            var options = new DialogOptions
            {
                  CloseOnEscapeKey = false,
                  BackdropClick = false,
                  Position = DialogPosition.TopCenter,
                  CloseButton = false
            };

            MudDialog.SetOptions(options);
      }

      #endregion

      #region EventHandling

      /// <summary>
      /// Dismisses the dialog as cancelled; nothing is sent to the service, but edits already bound
      /// into Model are not undone.
      /// </summary>
      private void Cancel()
      {
            MudDialog.Cancel();
      }

      /// <summary>
      /// Takes a snapshot of the current Model and sends it to the service: Create when the dialog
      /// started without a Model, Edit otherwise.
      /// </summary>
      private async Task Confirm()
      {
            // Cloning means the service gets an object separate from the one the inputs are still
            // bound to.
            data = ObjectHelper.Clone(Model);
            if (isCreating)
                  await Create();
            else
                  await Edit();
      }

      /// <summary>
      /// Sends the snapshot to the service together with a callback that shows the default
      /// create-success popup. A null result keeps the dialog open with its inputs intact so the
      /// user can try again; any other result closes it.
      /// </summary>
      private async Task Create()
      {
            // Set before the await so the render triggered when the handler first yields shows
            // PageLoad as loading.
            isLoading = true;
            var result = await institutePositionService.Create(data,
                  response => DefaultErrorProvider.ShowDefaultCreateSuccessMessage(response, popupService));
            isLoading = false;

            if (result != null)
                  MudDialog.Close();
      }

      private async Task Edit()
      {
            isLoading = true;
            // Passes the entry id and both the live Model and its snapshot, plus two null
            // arguments and a callback that shows the default edit-success popup. The dialog
            // closes only when Update returns true.
            var result = await institutePositionService.Update(data.EntryId, Model, data, null, null,
                  response => DefaultErrorProvider.ShowDefaultEditSuccessMessage(response, popupService));
            isLoading = false;

            if (result)
                  MudDialog.Close();
      }

      #endregion
}
