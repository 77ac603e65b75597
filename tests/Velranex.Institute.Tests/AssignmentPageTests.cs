/*
 * Drives the assignment pages through bUnit. The first test builds an assignment in the create
 * dialog from three autocompletes and two date pickers, lists it, and deletes it through the
 * Yes/No question. The second checks that the own-institutes page lists only the signed-in user's
 * rows. The last two check the institute base pages against their UI settings. These tests change
 * the Settings object from PageTest in place, and it is the same instance the pages read through
 * the UI settings dictionary, so a change takes effect on the next render.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Velranex.Core.Models.User;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Views.Components;
using Velranex.Institute.Views.Pages;
using Xunit;

namespace Velranex.Institute.Tests;

/// <summary>Who holds which position at which institute: all assignments, and the signed-in user's own.</summary>
public class AssignmentPageTests : PageTest
{
    [Fact]
    public async Task Assigns_a_user_to_a_position_at_an_institute_with_dates_lists_and_deletes_it()
    {
        var type = await SeedType();
        await SeedInstitute("Clinic", type);
        var page = RenderPage<InstituteUser>();
        // Toolbar button 1 opens the create dialog, while button 0 reloads the grid, as
        // InstitutePageTests uses it.
        page.FindAll(".mud-toolbar button")[1].Click();
        // Choose types the text and clicks the first match, so "Bob" has to find the user whose
        // row later shows "Bob Baker".
        Choose<UserBaseData>(0, "Bob");
        Choose<Models.InstitutePosition>(0, "Dir");
        Choose<Models.Institute>(0, "Cli");
        // Typing empty text into the position and institute autocompletes clears both choices, and
        // the two Choose calls after it pick them again, so the saved assignment comes from the
        // second picks.
        Dialogs.FindComponent<MudAutocomplete<Models.InstitutePosition>>().Find("input").Input("");
        Dialogs.FindComponent<MudAutocomplete<Models.Institute>>().Find("input").Input("");
        Choose<Models.InstitutePosition>(0, "Dir");
        Choose<Models.Institute>(0, "Cli");
        // Under the invariant culture set in PageTest the pickers read the month first: 01/02/2026
        // is 2 January 2026 and 12/31/2027 is 31 December 2027.
        Dialogs.FindComponents<MudDatePicker>()[0].Find("input").Change("01/02/2026");
        Dialogs.FindComponents<MudDatePicker>()[1].Find("input").Change("12/31/2027");
        Button(Dialogs, "Save").Click();

        page.WaitForAssertion(() => Assert.Single(Rows(page)));
        var cells = Rows(page).Single().Children.Select(c => c.TextContent.Trim()).ToList();
        Assert.Contains("Bob Baker", cells[0]);
        // Cells 1 to 4 are position, institute, from and to; the dates come out in the invariant
        // long date pattern, and both days fall on a Friday.
        Assert.Equal(["Director", "Clinic", "Friday, 02 January 2026", "Friday, 31 December 2027"], cells.Skip(1).Take(4));

        // The row's first button starts the delete.
        Rows(page).Single().QuerySelector("button")!.Click();
        // Button throws while no Yes button exists, so WaitForAssertion keeps retrying until the
        // question dialog has rendered.
        Dialogs.WaitForAssertion(() => Button(Dialogs, "Yes").Click());
        page.WaitForAssertion(() => Assert.Empty(Rows(page)));
        // Reading the count from the service as well as the grid shows that the stored entry
        // itself was removed.
        Assert.Equal(0, await Service<IInstitutePositionUserService>().GetCount());
    }

    [Fact]
    public async Task Own_institutes_are_only_the_signed_in_users_assignments_each_expandable_into_its_details()
    {
        var type = await SeedType();
        var clinic = await SeedInstitute("Clinic", type);
        var school = await SeedInstitute("School", type);
        var assignments = Service<IInstitutePositionUserService>();
        var positionId = type.Positions![0].EntryId;
        // PageTest signs in as alice, and ServiceRuleTests expects UserId 1 to carry that user
        // name, so only the clinic assignment belongs to the signed-in user and user 2's school
        // assignment must not appear.
        await assignments.Create(new InstitutePositionUser { UserId = 1, PositionId = positionId, InstituteId = clinic.EntryId });
        await assignments.Create(new InstitutePositionUser { UserId = 2, PositionId = positionId, InstituteId = school.EntryId });

        var page = RenderPage<OwnInstitute>();
        page.WaitForAssertion(() => Assert.Contains("Clinic", Rows(page).Single().TextContent));
        // This assignment was created without From or To, and the fourth and fifth cells show no
        // text.
        Assert.Equal(["", ""], Rows(page).Single().Children.Skip(3).Take(2).Select(c => c.TextContent.Trim()));
        // The row's button expands it into an InstituteDetailsCard, whose markup holds the
        // description that SeedInstitute wrote.
        Rows(page).Single().QuerySelector("button")!.Click();
        page.WaitForAssertion(() => Assert.Contains("Clinic description", page.FindComponent<InstituteDetailsCard>().Markup));
    }

    [Fact]
    public void Pages_out_of_their_settings_scope_go_to_the_index()
    {
        // Settings is the instance registered in the UI settings dictionary, so nulling these four
        // parts leaves each of the four pages without settings of its own.
        Settings.Institute = Settings.InstituteType = Settings.InstituteAttribute = Settings.InstitutePosition = null;
        var navigation = Service<NavigationManager>();
        foreach (var page in new[] { typeof(Views.Pages.Institute), typeof(Views.Pages.InstituteType),
                     typeof(Views.Pages.InstituteAttribute), typeof(Views.Pages.InstitutePosition) })
        {
            // Going back to / before each render makes the check prove that this page navigated;
            // after the first pass the Uri would otherwise already be /index.
            navigation.NavigateTo("/");
            // The page type is only known at run time, so it is opened by Type inside a render
            // fragment.
            Render(builder => { builder.OpenComponent(0, page); builder.CloseComponent(); });
            Assert.Equal("http://localhost/index", navigation.Uri);
        }
    }

    [Fact]
    public async Task Only_the_allowed_operations_get_a_button()
    {
        // With only Create allowed, a row gets no buttons and the toolbar keeps two, the refresh
        // and the create button.
        Settings.InstitutePosition!.Operations = [Core.Shared.UI.UiOperation.Create];
        await Service<IInstitutePositionService>().Create(new Models.InstitutePosition { Name = Text("Director") });
        var page = RenderPage<Views.Pages.InstitutePosition>();
        page.WaitForAssertion(() => Assert.Empty(Rows(page).Single().QuerySelectorAll("button")));
        Assert.Equal(2, page.FindAll(".mud-table-toolbar button").Count);

        Settings.InstitutePosition.Operations = [Core.Shared.UI.UiOperation.Delete];
        // The changed operations show only after page.Render re-renders the page: one row button
        // for delete, and the refresh button alone in the toolbar.
        page.Render();
        page.WaitForAssertion(() => Assert.Single(Rows(page).Single().QuerySelectorAll("button")));
        Assert.Single(page.FindAll(".mud-table-toolbar button"));
    }
}
