/*
 * Runs the institute page through bUnit: the grid's paging, sorting, refresh and row expansion,
 * then the create, edit and delete dialogs and the validation that keeps the create dialog from
 * saving. The tests use the row buttons by index: 0 expands a row, 1 edits it and 2 deletes it.
 * Institutes and their type come from PageTest's seeding helpers. Each test also reads the stored
 * entries back from IInstituteService to check what the dialog saved.
 */
using Bunit;
using Velranex.Core.Views.Components.General.DynamicInput;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Views.Components;
using Xunit;

namespace Velranex.Institute.Tests;

public class InstitutePageTests : PageTest
{
    [Fact]
    public async Task Lists_sorts_pages_refreshes_and_expands_institutes()
    {
        var type = await SeedType();
        // Twelve institutes are created, from Inst 12 down to Inst 01.
        for (var i = 12; i >= 1; i--)
            await SeedInstitute($"Inst {i:00}", type);
        var page = RenderPage<Views.Pages.Institute>();
        // The grid shows ten rows per page, which leaves two of the twelve for page two.
        page.WaitForAssertion(() => Assert.Equal(10, Rows(page).Count));
        Assert.Contains("Inst 01", Rows(page)[0].TextContent);

        // The first click on the Name sort label sorts ascending and keeps Inst 01 on top; the
        // second click sorts descending.
        page.FindAll(".mud-table-sort-label").First(l => l.TextContent.Contains("Name")).Click();
        page.WaitForAssertion(() => Assert.Contains("Inst 01", Rows(page)[0].TextContent));
        page.FindAll(".mud-table-sort-label").First(l => l.TextContent.Contains("Name")).Click();
        page.WaitForAssertion(() => Assert.Contains("Inst 12", Rows(page)[0].TextContent));
        // Pagination action 2 goes to the next page: in descending order, entries 11 and 12 are
        // Inst 02 and Inst 01, and Children[1] is the name cell.
        page.FindAll(".mud-table-pagination-actions button")[2].Click();
        page.WaitForAssertion(() => Assert.Equal(["Inst 02", "Inst 01"], Rows(page).Select(r => r.Children[1].TextContent.Trim())));

        // Inst 00 is added through the service with no type (TypeId 0), and the grid shows it only
        // after toolbar button 0 reloads the data, giving three rows on page two.
        await SeedInstitute("Inst 00");
        page.FindAll(".mud-toolbar button")[0].Click();
        page.WaitForAssertion(() => Assert.Equal(3, Rows(page).Count));

        // The first row of page two is Inst 02, and its details card names its Hospital type.
        Rows(page)[0].QuerySelector("button")!.Click();
        page.WaitForAssertion(() => Assert.Contains("Hospital", page.FindComponent<InstituteDetailsCard>().Markup));
    }

    [Fact]
    public async Task Creates_an_institute_with_names_parent_type_attribute_values_contact_and_remark()
    {
        var type = await SeedType();
        // University is the parent, chosen below by typing "Univ".
        var parent = await SeedInstitute("University");
        var page = RenderPage<Views.Pages.Institute>();
        page.FindAll(".mud-toolbar button")[1].Click();
        Dialogs.WaitForAssertion(() => Field(Dialogs, "Name (English)").Change("Clinic"));
        Field(Dialogs, "Name (Deutsch)").Change("Klinik");
        Field(Dialogs, "Description (English)").Change("A clinic");
        Field(Dialogs, "Description (Deutsch)").Change("Eine Klinik");
        Choose<Models.Institute>(0, "Univ");
        // Choosing the Hospital type adds a DynamicInput for its Beds attribute, so the test waits
        // for that input before typing 120.
        Choose<Models.InstituteType>(0, "Hosp");
        Dialogs.WaitForAssertion(() => Dialogs.FindComponent<DynamicInput>().Find("input").Change("120"));
        Field(Dialogs, "Street").Change("Main street 1");
        Field(Dialogs, "Remark").Change("Opens soon");
        Button(Dialogs, "Save").Click();

        page.WaitForAssertion(() => Assert.Equal(2, Rows(page).Count));
        // The new institute is the one that is not the seeded parent.
        var clinic = (await Service<IInstituteService>().Get()).Single(i => i.EntryId != parent.EntryId);
        Assert.Equal(("Clinic", "Klinik", "Eine Klinik"), (clinic.Name["en"], clinic.Name["de"], clinic.Description["de"]));
        Assert.Equal((parent.EntryId, type.EntryId), (clinic.ParentId, clinic.TypeId));
        // Attribute values are stored as text keyed by the attribute's EntryId, so the typed 120
        // comes back as "120".
        Assert.Equal("120", clinic.AttributeValues[type.Attributes![0].EntryId]);
        Assert.Equal(("Main street 1", "Opens soon"), (clinic.Contacts.Street, clinic.Remark));
    }

    [Fact]
    public async Task Edits_an_institute_in_a_dialog_filled_from_its_details()
    {
        var type = await SeedType();
        var institute = await SeedInstitute("Clinic", type);
        var bedsId = type.Attributes![0].EntryId;
        // The value is stored through the service before the page renders, so the edit dialog has
        // to load it from the institute's details.
        institute.AttributeValues[bedsId] = "80";
        await Service<IInstituteService>().Update(institute.EntryId, null, institute);
        var page = RenderPage<Views.Pages.Institute>();

        // The click sits inside WaitForAssertion because the row appears only after the grid's
        // first load; button 1 is edit.
        page.WaitForAssertion(() => Rows(page).Single().QuerySelectorAll("button")[1].Click());
        Dialogs.WaitForAssertion(() => Assert.Equal("80", Dialogs.FindComponent<DynamicInput>().Find("input").GetAttribute("value")));
        Assert.Equal("Clinic", Field(Dialogs, "Name (English)").GetAttribute("value"));
        Field(Dialogs, "Name (English)").Change("Big clinic");
        Dialogs.FindComponent<DynamicInput>().Find("input").Change("95");
        Button(Dialogs, "Save").Click();

        page.WaitForAssertion(() => Assert.Contains("Big clinic", Rows(page).Single().TextContent));
        var stored = await Service<IInstituteService>().GetById(institute.EntryId);
        // TypeId is checked as well, since the edit must keep the type that the dialog was filled
        // with.
        Assert.Equal(("Big clinic", "95", type.EntryId), (stored!.Name["en"], stored.AttributeValues[bedsId], stored.TypeId));
    }

    [Fact]
    public async Task Deletes_an_institute_only_after_the_question_is_answered_yes()
    {
        await SeedInstitute("Clinic");
        var page = RenderPage<Views.Pages.Institute>();
        // Button 2 of the row opens the delete question.
        page.WaitForAssertion(() => Rows(page).Single().QuerySelectorAll("button")[2].Click());
        // No must leave both the row and the stored count unchanged.
        Dialogs.WaitForAssertion(() => Button(Dialogs, "No").Click());
        page.WaitForAssertion(() => Assert.Single(Rows(page)));
        Assert.Equal(1, await Service<IInstituteService>().GetCount());

        Rows(page).Single().QuerySelectorAll("button")[2].Click();
        Dialogs.WaitForAssertion(() => Button(Dialogs, "Yes").Click());
        page.WaitForAssertion(() => Assert.Empty(Rows(page)));
        Assert.Equal(0, await Service<IInstituteService>().GetCount());
    }

    [Fact]
    public async Task An_empty_required_name_an_invalid_email_or_a_missing_required_value_stops_the_save()
    {
        await SeedType();
        var page = RenderPage<Views.Pages.Institute>();
        page.FindAll(".mud-toolbar button")[1].Click();
        // The type is chosen first so that the required Beds input exists and can be the last
        // missing value.
        Choose<Models.InstituteType>(0, "Hosp");
        // A refused save leaves nothing to wait for, so the helper sleeps a fixed 200 ms and then
        // checks that the dialog is still open and that nothing was stored.
        async Task SaveIsRefused()
        {
            Button(Dialogs, "Save").Click();
            await Task.Delay(200);
            Assert.Single(Dialogs.FindAll(".mud-dialog"));
            Assert.Equal(0, await Service<IInstituteService>().GetCount());
        }

        // With every field empty, the save is refused.
        await SaveIsRefused();
        foreach (var label in new[] { "Name (English)", "Name (Deutsch)", "Description (English)", "Description (Deutsch)" })
            Field(Dialogs, label).Change("Clinic");
        // Names and descriptions are now filled, so the invalid e-mail is what refuses this save;
        // the valid one after it still fails because Beds, which SeedType marks as required, is
        // empty.
        Field(Dialogs, "E-mail").Change("not an address");
        Dialogs.WaitForAssertion(() => Assert.NotEmpty(Dialogs.FindComponents<DynamicInput>()));
        await SaveIsRefused();
        Field(Dialogs, "E-mail").Change("info@clinic.example");
        await SaveIsRefused();

        // Beds was the last missing value, so the save now goes through and the grid shows the new
        // row.
        Dialogs.FindComponent<DynamicInput>().Find("input").Change("12");
        Button(Dialogs, "Save").Click();
        page.WaitForAssertion(() => Assert.Single(Rows(page)));
    }
}
