// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.Popup;

namespace Velranex.Core.Views.ViewLogic;

/// <summary>Opens dialogs and messages through MudBlazor's dialog service and snackbar.</summary>
public class PopupService(IDialogService dialogService, ISnackbar snackbar, ILocalizationService localization)
{
    public async Task<PopupDialogResult> ShowDialog<TDialog>(string? title = null,
        Dictionary<string, object?>? parameters = null) where TDialog : IComponent =>
        (await ShowDialog<TDialog, object>(title, parameters)).Item1;

    /// <summary>A form dialog: Ok with the value it closed with, or Cancel.</summary>
    public async Task<(PopupDialogResult, TResult?)> ShowDialog<TDialog, TResult>(string? title = null,
        Dictionary<string, object?>? parameters = null) where TDialog : IComponent
    {
        var dialogParameters = new DialogParameters();
        foreach (var (name, value) in parameters ?? new())
            dialogParameters.Add(name, value);

        var reference = await dialogService.ShowAsync<TDialog>(title, dialogParameters);
        var result = await reference.Result;
        return result is null || result.Canceled
            ? (PopupDialogResult.Cancel, default)
            : (PopupDialogResult.Ok, result.Data is TResult data ? data : default);
    }

    /// <summary>A message with Yes/No buttons (Question, YesNo) or Ok/Cancel buttons (Confirm).</summary>
    public async Task<PopupDialogResult> ShowMessageDialog<TModel>(DialogType type, Expression<Func<TModel, string>> message)
        where TModel : new()
    {
        var parameters = new DialogParameters
        {
            { nameof(MessageDialog.Message), localization.GetString(message) },
            { nameof(MessageDialog.Type), type }
        };
        var result = await (await dialogService.ShowAsync<MessageDialog>(null, parameters)).Result;
        var refused = type == DialogType.Confirm ? PopupDialogResult.Cancel : PopupDialogResult.No;
        return result?.Data is PopupDialogResult answer && !result.Canceled ? answer : refused;
    }

    public void ShowMessage(string message, Severity severity) => snackbar.Add(message, severity);
}
