// Part of the stand-in for the Velranex platform core (the real core cannot be had).
using MudBlazor;
using Velranex.Core.Models.Technical.HttpRequest;

namespace Velranex.Core.Views.ViewLogic;

/// <summary>Tells the user how a change went: a success snackbar, or an error one with the response's message.</summary>
public static class DefaultErrorProvider
{
    public static Task ShowDefaultCreateSuccessMessage(ApiResponse response, PopupService popupService) =>
        Show(response, popupService, "The entry was created.");

    public static Task ShowDefaultEditSuccessMessage(ApiResponse response, PopupService popupService) =>
        Show(response, popupService, "The entry was saved.");

    public static Task ShowDefaultDeleteSuccessMessage(ApiResponse response, PopupService popupService) =>
        Show(response, popupService, "The entry was deleted.");

    private static Task Show(ApiResponse response, PopupService popupService, string success)
    {
        if (response.Success)
            popupService.ShowMessage(success, Severity.Success);
        else
            popupService.ShowMessage(response.Message ?? "The request failed.", Severity.Error);
        return Task.CompletedTask;
    }
}
