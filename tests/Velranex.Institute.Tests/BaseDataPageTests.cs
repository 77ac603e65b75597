/*
 * Runs the create, edit and delete flows of the attribute, position and type pages through their
 * dialogs. Each result is checked both in the grid rows and in the entries read back from the
 * services. Every flow opens the create dialog with toolbar button 1, edits with the row's first
 * button and deletes with its second, answering the question dialog. The checks cover a value type
 * that is locked once an attribute exists, a cancelled edit, a language that an edit leaves alone,
 * and type links added and removed through selects and chips.
 */
using Bunit;
using MudBlazor;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Shared;
using Velranex.Institute.Views.Pages;
using Xunit;

namespace Velranex.Institute.Tests;

/// <summary>The pages of the base data: attributes, positions, types.</summary>
public class BaseDataPageTests : PageTest
{
    [Fact]
    public async Task Attributes_are_created_edited_with_the_value_type_read_only_and_deleted()
    {
        var page = RenderPage<Views.Pages.InstituteAttribute>();
        page.FindAll(".mud-toolbar button")[1].Click();
        // Only the first field is waited for, because the dialog renders after the click; later
        // fields of the same dialog are already there.
        Dialogs.WaitForAssertion(() => Field(Dialogs, "Name (English)").Change("Founded"));
        Field(Dialogs, "Description (English)").Change("Year of foundation");
        // SelectOption is called on the MudSelect instance inside InvokeAsync so it runs on the
        // renderer's dispatcher, instead of opening the select and clicking an item.
        await Dialogs.InvokeAsync(() => Dialogs.FindComponent<MudSelect<InstituteAttributeValueType>>().Instance.SelectOption(InstituteAttributeValueType.Date));
        // Checking the first checkbox in the dialog sets Required, which the stored tuple below
        // expects to be true.
        Dialogs.Find(".mud-checkbox input").Change(true);
        Button(Dialogs, "Save").Click();

        page.WaitForAssertion(() => Assert.Contains("Founded", Rows(page).Single().TextContent));
        var stored = (await Service<IInstituteAttributeService>().Get()).Single();
        // Description is keyed by language code, and "en" holds what was typed into the English
        // field.
        Assert.Equal(("Year of foundation", InstituteAttributeValueType.Date, true), (stored.Description["en"], stored.ValueType, stored.Required));

        Rows(page).Single().QuerySelectorAll("button")[0].Click();
        // When an existing attribute is edited, the value type select comes up disabled.
        Dialogs.WaitForAssertion(() => Assert.True(Dialogs.FindComponent<MudSelect<InstituteAttributeValueType>>().Find("input").HasAttribute("disabled")));
        Field(Dialogs, "Name (English)").Change("Foundation");
        Button(Dialogs, "Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Foundation", Rows(page).Single().TextContent));

        // The second row button deletes, once Yes is answered in the question dialog.
        Rows(page).Single().QuerySelectorAll("button")[1].Click();
        Dialogs.WaitForAssertion(() => Button(Dialogs, "Yes").Click());
        page.WaitForAssertion(() => Assert.Empty(Rows(page)));
    }

    [Fact]
    public async Task Positions_are_created_edited_and_deleted_and_a_cancelled_edit_changes_nothing()
    {
        var page = RenderPage<Views.Pages.InstitutePosition>();
        page.FindAll(".mud-toolbar button")[1].Click();
        Dialogs.WaitForAssertion(() => Field(Dialogs, "Name (English)").Change("Director"));
        Field(Dialogs, "Name (Deutsch)").Change("Direktor");
        Button(Dialogs, "Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Director", Rows(page).Single().TextContent));

        Rows(page).Single().QuerySelectorAll("button")[0].Click();
        Dialogs.WaitForAssertion(() => Field(Dialogs, "Name (English)").Change("Typo"));
        // Cancel closes the dialog without saving; the row still reading Director shows that the
        // typed "Typo" was discarded.
        Button(Dialogs, "Cancel").Click();
        page.WaitForAssertion(() => Assert.Contains("Director", Rows(page).Single().TextContent));

        Rows(page).Single().QuerySelectorAll("button")[0].Click();
        Dialogs.WaitForAssertion(() => Field(Dialogs, "Name (English)").Change("Head"));
        Button(Dialogs, "Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Head", Rows(page).Single().TextContent));
        // Only the English name was edited, so the German name typed at creation must survive the
        // save.
        Assert.Equal("Direktor", (await Service<IInstitutePositionService>().Get()).Single().Name["de"]);

        Rows(page).Single().QuerySelectorAll("button")[1].Click();
        // Answering No keeps the row, and the same delete button is then clicked again to answer
        // Yes.
        Dialogs.WaitForAssertion(() => Button(Dialogs, "No").Click());
        Rows(page).Single().QuerySelectorAll("button")[1].Click();
        Dialogs.WaitForAssertion(() => Button(Dialogs, "Yes").Click());
        page.WaitForAssertion(() => Assert.Empty(Rows(page)));
    }

    [Fact]
    public async Task Types_are_created_with_attributes_and_positions_edited_to_add_and_remove_them_and_deleted()
    {
        var attributes = Service<IInstituteAttributeService>();
        // The attributes and the position are created through the services so that the type
        // dialog's selects have entries to pick; Create returns the stored entry, null-forgiven
        // when used below.
        var beds = await attributes.Create(new Models.InstituteAttribute { Name = Text("Beds") });
        var founded = await attributes.Create(new Models.InstituteAttribute { Name = Text("Founded") });
        var director = await Service<IInstitutePositionService>().Create(new Models.InstitutePosition { Name = Text("Director") });
        var page = RenderPage<Views.Pages.InstituteType>();

        page.FindAll(".mud-toolbar button")[1].Click();
        Dialogs.WaitForAssertion(() => Field(Dialogs, "Name (English)").Change("Hospital"));
        // Add button 0 is the one beside the attribute select and add button 1 the one beside the
        // position select, in the order Pick's selector finds them.
        await Pick(beds!, 0);
        await Pick(director!, 1);
        Button(Dialogs, "Save").Click();
        page.WaitForAssertion(() => Assert.Contains("Hospital", Rows(page).Single().TextContent));
        // The id is read from the service so that the edited type can be loaded with its details
        // once the dialog has closed.
        var typeId = (await Service<IInstituteTypeService>().Get()).Single().EntryId;

        Rows(page).Single().QuerySelectorAll("button")[0].Click();
        // The edit dialog shows each link as a chip, with attributes before positions.
        Dialogs.WaitForAssertion(() => Assert.Equal(["Beds", "Director"], Dialogs.FindAll(".mud-chip").Select(c => c.TextContent.Trim())));
        // Closing the Beds chip unlinks it, and Founded is added in its place; the Director
        // position is left as it was.
        Dialogs.FindAll(".mud-chip")[0].QuerySelector(".mud-chip-close-button")!.Click();
        await Pick(founded!, 0);
        Button(Dialogs, "Save").Click();
        // Waiting for the dialog to close makes sure the save has finished before the details are
        // read from the service.
        Dialogs.WaitForAssertion(() => Assert.Empty(Dialogs.FindAll(".mud-dialog")));
        var type = await Service<IInstituteTypeService>().GetTypeWithDetails(typeId);
        Assert.Equal(["Founded"], type!.Attributes!.Select(a => a.Name["en"]));
        Assert.Equal(["Director"], type.Positions!.Select(p => p.Name["en"]));

        Rows(page).Single().QuerySelectorAll("button")[1].Click();
        Dialogs.WaitForAssertion(() => Button(Dialogs, "Yes").Click());
        page.WaitForAssertion(() => Assert.Empty(Rows(page)));
    }

    /// <summary>Chooses an entry in the dialog's select of its type and adds it with the button beside.</summary>
    private async Task Pick<T>(T entry, int addButton)
    {
        // The select is found by its item type T, so the dialog must hold only one select for each
        // type; the choice runs through InvokeAsync on the dispatcher.
        await Dialogs.InvokeAsync(() => Dialogs.FindComponent<MudSelect<T>>().Instance.SelectOption(entry));
        // The add buttons are the buttons placed directly in the dialog's flex rows, and addButton
        // is their index in document order.
        Dialogs.FindAll(".mud-dialog .d-flex.align-center > button")[addButton].Click();
    }
}
