/*
 * Checks the institute services directly, with no page rendered: grid filters and multi filters,
 * sorting with offset and limit, institute details, type link changes, and the answers given for
 * unknown ids. Most filter and sort checks start from SeedAssignments, which places three users at
 * two institutes with different From dates, so each result can be told apart by user name. The
 * callbacks passed to the services collect each ApiResponse, which shows that the boolean result
 * and the callback agree.
 */
using Bunit;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.Technical.HttpRequest;
using Velranex.Core.Models.Technical.Query;
using Velranex.Institute.Interfaces.Services;
using Velranex.Institute.Models;
using Velranex.Institute.Views.Pages;
using Xunit;

namespace Velranex.Institute.Tests;

/// <summary>The rules the jobs rest on: queries, details, type links and the backend's answers.</summary>
public class ServiceRuleTests : PageTest
{
    /// <summary>
    /// Builds a grid filter for one column whose only entry holds the text in both items.
    /// </summary>
    private static Dictionary<string, IEnumerable<(string, string)>> GridFilter(string column, string text) =>
        new() { [column] = [(text, text)] };

    /// <summary>
    /// Users 1 and 3 are assigned to Clinic, which also gets the German name Klinik, with From
    /// dates of 1 March and 1 January 2026; user 2 is assigned to School with no From date.
    /// </summary>
    private async Task<IInstitutePositionUserService> SeedAssignments()
    {
        var type = await SeedType();
        var clinic = await SeedInstitute("Clinic", type);
        clinic.Name["de"] = "Klinik";
        await Service<IInstituteService>().Update(clinic.EntryId, null, clinic);
        var school = await SeedInstitute("School", type);
        var assignments = Service<IInstitutePositionUserService>();
        var position = type.Positions![0].EntryId;
        await assignments.Create(new InstitutePositionUser { UserId = 1, PositionId = position, InstituteId = clinic.EntryId, From = new DateTime(2026, 3, 1) });
        await assignments.Create(new InstitutePositionUser { UserId = 2, PositionId = position, InstituteId = school.EntryId });
        await assignments.Create(new InstitutePositionUser { UserId = 3, PositionId = position, InstituteId = clinic.EntryId, From = new DateTime(2026, 1, 1) });
        return assignments;
    }

    [Fact]
    public async Task Grid_filters_match_nested_objects_and_any_language_and_count_the_same_entries()
    {
        var assignments = await SeedAssignments();
        // Results are compared by user name, so the assignments have to come back with their User
        // filled in.
        async Task<string[]> Users(QueryObject query) =>
            (await assignments.GetInstitutePositionUserWithDetails(query)).Select(a => a.User!.UserName).ToArray();

        // The User filter matches the person name Bob Baker regardless of case and returns only
        // bob.
        Assert.Equal(["bob"], await Users(QueryObject.FromBasicParts(GridFilter("User", "BAKER"))));
        // Klinik is only the German name, so the Institute filter searches every language; alice
        // and carol are users 1 and 3 at Clinic.
        Assert.Equal(["alice", "carol"], await Users(QueryObject.FromBasicParts(GridFilter("Institute", "klinik"))));
        // The count takes the same filter and agrees with the two entries listed.
        Assert.Equal(2, await assignments.GetCount(QueryObject.FromBasicParts(GridFilter("Institute", "klinik"))));
        Assert.Equal(["carol"], await Users(new QueryObject().AddFilter("UserId", 3, FilterType.Equal)));
        // No position named nurse exists, so the result is empty rather than unfiltered.
        Assert.Empty(await Users(QueryObject.FromBasicParts(GridFilter("Position", "nurse"))));
    }

    [Fact]
    public async Task Queries_sort_with_empty_values_first_then_skip_the_offset_and_take_the_limit()
    {
        var assignments = await SeedAssignments();
        // FromBasicParts takes the grid's filter dictionary, a (column, direction) pair, an offset
        // and a limit.
        async Task<string[]> Users((string, string) sorting, int offset, int limit) =>
            (await assignments.GetInstitutePositionUserWithDetails(QueryObject.FromBasicParts(new(), sorting, offset, limit)))
            .Select(a => a.User!.UserName).ToArray();

        // Sorted ascending, bob's empty From comes first, then carol on 1 January and alice on 1
        // March.
        Assert.Equal(["bob", "carol", "alice"], await Users(("From", "Ascending"), 0, 10));
        // Descending is the exact reverse, alice, carol, bob, so the empty value ends up last;
        // skipping one and taking two leaves carol and bob.
        Assert.Equal(["carol", "bob"], await Users(("From", "Descending"), 1, 2));
        // Sorting by Institute puts both Clinic assignments before School, and the limit of two
        // stops before bob.
        Assert.Equal(["alice", "carol"], await Users(("Institute", "Ascending"), 0, 2));
    }

    [Fact]
    public async Task A_multi_filter_matches_when_any_of_its_properties_starts_with_the_text()
    {
        await SeedInstitute("Clinic");
        await SeedInstitute("School");
        // A multi filter ties one text to several properties, each with its own filter type, and
        // an entry matches when any one of them matches.
        var query = new QueryObject().AddLimit(10).AddMultiFilter(new Dictionary<string, FilterType>
            { ["Name"] = FilterType.StartsWith, ["Description"] = FilterType.StartsWith }, "sch");

        // "sch" matches the start of School's name regardless of case, while "Clinic description"
        // does not start with it.
        Assert.Equal(["School"], (await Service<IInstituteService>().Get(query)).Select(i => i.Name["en"]));
        // "hool" occurs inside School but not at its start, so StartsWith finds nothing.
        Assert.Empty(await Service<IInstituteService>().Get(new QueryObject().AddFilter("Name", "hool", FilterType.StartsWith)));
    }

    [Fact]
    public async Task Details_hold_the_types_current_attributes_with_the_stored_values_and_the_children()
    {
        var type = await SeedType();
        var attributes = Service<IInstituteAttributeService>();
        var beds = type.Attributes![0];
        var floors = await attributes.Create(new Models.InstituteAttribute { Name = Text("Floors") });
        // Floors is linked after the type was created and never gets a stored value.
        await Service<IInstituteTypeService>().AddTypeAttribute(type.EntryId, floors!.EntryId);
        var parent = await SeedInstitute("Clinic", type);
        // Key 999 belongs to no attribute.
        parent.AttributeValues = new() { [beds.EntryId] = "80", [999] = "stale" };
        await Service<IInstituteService>().Update(parent.EntryId, null, parent);
        await SeedInstitute("Ward", type, parent.EntryId);
        // Renaming Beds after its value was stored shows that the details use the attribute's
        // current name.
        var renamed = (await attributes.GetById(beds.EntryId))!;
        renamed.Name = Text("Beds total");
        await attributes.Update(beds.EntryId, null, renamed);

        var details = await Service<IInstituteService>().GetInstituteWithDetails(parent.EntryId);

        Assert.Equal("Hospital", details!.Type!.Name["en"]);
        // Only the type's attributes appear, Beds then Floors, each with its stored value or null;
        // the value under 999 is dropped.
        Assert.Equal([("Beds total", "80"), ("Floors", null)], details.AttributesWithValues!.Select(a => (a.Name["en"], a.Value)));
        // The children are the institutes whose ParentId is this institute.
        Assert.Equal(["Ward"], details.Children!.Select(c => c.Name["en"]));
        // An unknown id gives null rather than an error.
        Assert.Null(await Service<IInstituteService>().GetInstituteWithDetails(999));
    }

    [Fact]
    public async Task Type_links_are_added_once_removed_and_refused_for_unknown_entries()
    {
        var type = await SeedType();
        var types = Service<IInstituteTypeService>();
        var beds = type.Attributes![0].EntryId;
        var director = type.Positions![0].EntryId;
        var answers = new List<bool>();
        // Collects the Success flag of every response the service reports, so the list also shows
        // that the callback runs on success.
        Task Answer(ApiResponse response)
        {
            answers.Add(response.Success);
            return Task.CompletedTask;
        }

        // Beds is already linked to the type; adding it again still reports success, and the
        // details below list it only once.
        Assert.True(await types.AddTypeAttribute(type.EntryId, beds, Answer));
        Assert.True(await types.DeleteTypePosition(type.EntryId, director, Answer));
        // Unknown entries, position 999 here and type 999 in the next call, make the call return
        // false.
        Assert.False(await types.AddTypePosition(type.EntryId, 999, Answer));
        Assert.False(await types.DeleteTypeAttribute(999, beds, Answer));

        var details = await types.GetTypeWithDetails(type.EntryId);
        Assert.Equal([beds], details!.Attributes!.Select(a => a.EntryId));
        Assert.Empty(details.Positions!);
        // Each call reported once, in call order, and each report matches its return value.
        Assert.Equal([true, true, false, false], answers);
    }

    [Fact]
    public async Task The_backend_hands_out_copies_and_refuses_changes_to_unknown_entries()
    {
        var institutes = Service<IInstituteService>();
        // SeedInstitute returns what Create handed back, and changing that object without Update
        // must not reach the stored entry.
        var clinic = await SeedInstitute("Clinic");
        clinic.Name["en"] = "Changed without saving";
        var failures = new List<string?>();
        Task Fail(ApiResponse response)
        {
            failures.Add(response.Success ? null : response.Message);
            return Task.CompletedTask;
        }

        Assert.Equal("Clinic", (await institutes.GetById(clinic.EntryId))!.Name["en"]);
        // Update and Delete on id 999 both fail and report a non-null message through the
        // callback.
        Assert.False(await institutes.Update(999, null, clinic, null, null, Fail));
        Assert.False(await institutes.Delete(999, Fail));
        Assert.Equal(2, failures.Count(f => f is not null));
        // The update sends a new Institute with only a name; the stored entry takes the new name
        // while CreatedAt keeps its value from creation.
        Assert.True(await institutes.Update(clinic.EntryId, null, new Models.Institute { Name = Text("Renamed") }));
        var stored = await institutes.GetById(clinic.EntryId);
        Assert.Equal(("Renamed", clinic.CreatedAt), (stored!.Name["en"], stored.CreatedAt));
    }
}
