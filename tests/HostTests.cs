/*
 * Drives a stub host of the animal manager with typed command lines such as race, pawn, area,
 * open, draw, click, type, tick, save and load, then checks the text frame that draw returns. Most
 * frame lines hold a widget kind, a comma-separated x,y,width,height rect and then text. The
 * helpers find widgets by kind, text or species row, compute their centres and click them, so no
 * test depends on fixed coordinates. The pawns command prints one pawn a line, and the tests read
 * areas and designations from it after ticks.
 */
using System;
using System.IO;
using System.Linq;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

// Drives the host's commands on this repo's folder, as typed lines do.
public class HostTests
{
    /// <summary>
    /// Found by climbing from the test binary folder until a directory holds About/About.xml;
    /// TrimEnd drops a trailing slash so GetDirectoryName moves up a level instead of returning the
    /// same folder.
    /// </summary>
    private static readonly string Root = FindRoot(AppContext.BaseDirectory);
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts on a fresh host; the save
    /// test replaces it to stand for reopening the game.
    /// </summary>
    private Host host = new(Root);

    private static string FindRoot(string dir) =>
        File.Exists(Path.Combine(dir, "About", "About.xml")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

    /// <summary>
    /// Runs the lines in order and joins their outputs, so when the last line is draw, the string
    /// ends with that frame.
    /// </summary>
    private string Run(params string[] lines) => string.Concat(lines.Select(host.Run));

    // The lines of a frame with the given kind whose text starts with the given text.
    private static string[] Lines(string frame, string kind, string text = "") =>
        frame.Split('\n').Where(l => l.StartsWith(kind + " ") && l.Split(' ', 3)[2].StartsWith(text)).ToArray();

    /// <summary>
    /// Parses the second space-separated field, e.g. 779,122,116,30 gives x 779, y 122, width 116,
    /// height 30.
    /// </summary>
    private static float[] RectOf(string line) => line.Split(' ')[1].Split(',').Select(float.Parse).ToArray();

    /// <summary>
    /// For that rect the centre is 837 137, ready to follow a click or type command.
    /// </summary>
    private static string Center(string line)
    {
        float[] r = RectOf(line);
        return $"{r[0] + r[2] / 2} {r[1] + r[3] / 2}";
    }

    // Clicks the centre of a printed widget and draws the next frame.
    private string ClickLine(string line) => Run("click " + Center(line), "draw");

    private string Click(string frame, string kind, string text) => ClickLine(Lines(frame, kind, text)[0]);

    // The lines drawn on the row of a species in the table.
    private static string[] Row(string frame, string species)
    {
        // The row's top is the y of the last label starting with the species name, and every line
        // with a rect whose top lies from there to under 30 below it belongs to the row.
        float y = RectOf(Lines(frame, "label", species).Last())[1];
        return frame.Split('\n').Where(l => l.Contains(' ') && l.Split(' ')[1].Contains(',') && RectOf(l)[1] - y is >= 0 and < 30).ToArray();
    }

    /// <summary>
    /// The index counts widgets of one kind in frame order within the row, e.g. checkbox 0, 1 and
    /// 2.
    /// </summary>
    private string ClickInRow(string frame, string species, string kind, int index = 0) =>
        ClickLine(Row(frame, species).Where(l => l.StartsWith(kind + " ")).ElementAt(index));

    private string ManageTab(params string[] setup)
    {
        string frame = Run(setup.Append("open").Append("draw").ToArray());
        return Click(frame, "tab", "Manage animals");
    }

    [Fact]
    public void AnimalsTabShowsGameListThenSpeciesTable()
    {
        // Human is declared humanlike and never appears, while Muffalo is listed with its count of
        // one.
        string frame = Run("race Muffalo muffalo", "race Human human humanlike", "pawn Muffalo colony 5000",
            "pawn Human colony 90000", "open", "draw");
        Assert.Contains("AnimalManager.MainTabWindow_AnimalManager", Lines(frame, "window")[0]);
        Assert.Single(Lines(frame, "tab", "All animals (selected)"));
        Assert.Single(Lines(frame, "tab", "Manage animals"));
        Assert.Single(Lines(frame, "label", "Muffalo 1"));
        Assert.Empty(Lines(frame, "label", "Human"));

        frame = Click(frame, "tab", "Manage animals");
        foreach (string header in new[] { "Default area", "Apply", "Target count", "Tame", "Slaughter" })
        {
            Assert.Single(Lines(frame, "label", header));
        }
        Assert.Single(Lines(frame, "label", "Muffalo"));
        // Underscores may appear only in the window line, which prints the window's class name.
        Assert.DoesNotContain(frame.Split('\n'), l => l.Contains('_') && !l.StartsWith("window"));
        // An undeclared race, a non-numeric tick and an unknown command each get a reply that
        // starts with error.
        Assert.StartsWith("error", host.Run("pawn Cow colony 1"));
        Assert.StartsWith("error", host.Run("tick x"));
        Assert.StartsWith("error", host.Run("bogus"));
    }

    [Fact]
    public void SectionSwitchAndCollapse()
    {
        string frame = ManageTab("race Muffalo muffalo", "race Cow cow", "pawn Muffalo colony 5", "pawn Cow wild 5");
        Assert.Equal(["Cow", "Muffalo"], Lines(frame, "label").Select(l => l.Split(' ')[2]).Where(t => t is "Cow" or "Muffalo"));
        // The first checkbox hides Cow, whose one pawn is wild; the scroll content shrinks to
        // height 90 and grows by 30 when Reveal brings the Cow row back.
        frame = ClickLine(Lines(frame, "checkbox")[0]);
        Assert.EndsWith("content 730x90", Lines(frame, "scroll")[0]);
        Assert.Single(Lines(frame, "label", "Muffalo"));
        Assert.Empty(Lines(frame, "label", "Cow"));
        frame = Click(frame, "button", "Reveal");
        Assert.EndsWith("content 730x120", Lines(frame, "scroll")[0]);
        Assert.Single(Lines(frame, "label", "Cow"));
        frame = Click(frame, "button", "Collapse");
        Assert.EndsWith("content 730x90", Lines(frame, "scroll")[0]);
        Assert.Empty(Lines(frame, "label", "Muffalo"));
    }

    [Fact]
    public void AreaCellAndApplyButton()
    {
        string frame = ManageTab("race Muffalo muffalo", "race Cow cow", "area Pen", "pawn Muffalo colony 5",
            "pawn Muffalo wild 5", "pawn Cow colony 5");
        Assert.Equal(3, Row(frame, "Muffalo").Count(l => l.StartsWith("texture ")));
        // The third texture in the row is Pen, and after the click the selection box is drawn over
        // exactly its rect.
        frame = ClickInRow(frame, "Muffalo", "texture", 2);
        string[] row = Row(frame, "Muffalo");
        Assert.Equal(RectOf(row.Single(l => l.StartsWith("texture") && l.EndsWith("Pen"))), RectOf(row.Single(l => l.StartsWith("box"))));
        // Apply moves only the colony Muffalo to Pen; the wild Muffalo and the Cow keep
        // Unrestricted.
        ClickInRow(frame, "Muffalo", "button");
        Assert.Equal("1 Muffalo colony 5 Pen -\n2 Muffalo wild 5 Unrestricted -\n3 Cow colony 5 Unrestricted -\n", Run("pawns"));
    }

    [Fact]
    public void CountBoxFieldAndSwitches()
    {
        string frame = ManageTab("race Muffalo muffalo", "pawn Muffalo colony 5", "pawn Muffalo colony 6", "pawn Muffalo wild 5");
        frame = ClickInRow(frame, "Muffalo", "checkbox", 1);
        Assert.EndsWith("off disabled", Row(frame, "Muffalo").Last(l => l.StartsWith("checkbox")));
        frame = ClickInRow(frame, "Muffalo", "checkbox", 0);
        // Switching the count on fills the field with 2, the number of colony Muffalo.
        Assert.EndsWith("\"2\"", Lines(frame, "field")[0]);
        frame = ClickInRow(frame, "Muffalo", "checkbox", 1);
        Assert.Equal(["on", "on", "off"], Row(frame, "Muffalo").Where(l => l.StartsWith("checkbox")).Select(l => l.Split(' ')[2]));
        // Typing text that is not a number leaves the field at 0.
        frame = Run("type " + Center(Lines(frame, "field")[0]) + " many", "draw");
        Assert.EndsWith("\"0\"", Lines(frame, "field")[0]);
        frame = ClickInRow(frame, "Muffalo", "checkbox", 0);
        Assert.Empty(Lines(frame, "field"));
        Assert.Equal(2, Row(frame, "Muffalo").Count(l => l.EndsWith("off disabled")));
    }

    // The designations column of `pawns`, one entry a pawn.
    private string Marks() => string.Join(" ", Run("pawns").Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(' ')[5]));

    [Fact]
    public void NewColonyAnimalGetsDefaultAreaAtNextUpdate()
    {
        string frame = ManageTab("race Muffalo muffalo", "area Pen", "pawn Muffalo colony 5");
        ClickInRow(frame, "Muffalo", "texture", 2);
        // The default area was chosen but not applied, so pawn 2 stays Unrestricted until an
        // update runs.
        Run("tick 1", "pawn Muffalo colony 5", "pawn Muffalo wild 5");
        Assert.Contains("2 Muffalo colony 5 Unrestricted", Run("pawns"));
        Run("tick 201");
        // After 201 more ticks only the new colony pawn takes Pen; pawn 1, which already existed,
        // and wild pawn 3 keep Unrestricted.
        Assert.Equal("1 Muffalo colony 5 Unrestricted -\n2 Muffalo colony 5 Pen -\n3 Muffalo wild 5 Unrestricted -\n", Run("pawns"));
    }

    [Fact]
    public void SlaughterAndTamingTowardTheCount()
    {
        string frame = ManageTab("race Muffalo muffalo", "pawn Muffalo colony 100", "pawn Muffalo colony 200",
            "pawn Muffalo colony 300", "pawn Muffalo wild 50", "pawn Muffalo wild 60");
        frame = ClickInRow(frame, "Muffalo", "checkbox", 0);
        // The field keeps its rect across these clicks, so one typed prefix is reused for every
        // new count.
        string field = "type " + Center(Lines(frame, "field")[0]) + " ";
        Run(field + "1", "tick 1");
        Assert.Equal("- - - - -", Marks());
        ClickInRow(frame, "Muffalo", "checkbox", 2);
        Run("tick 201");
        // With slaughter on and target 1, pawns 2 and 3 (ages 200 and 300) are marked and the pawn
        // aged 100 is kept.
        Assert.Equal("- Slaughter Slaughter - -", Marks());
        ClickInRow(frame, "Muffalo", "checkbox", 1);
        // Target 4 is more than the three colony animals, so the slaughter marks are cleared and
        // wild pawn 4, aged 50, is marked to tame.
        Run(field + "4", "tick 201");
        Assert.Equal("- - - Tame -", Marks());
        Run(field + "2", "tick 201");
        Assert.Equal("- - Slaughter - -", Marks());
    }

    [Fact]
    public void SettingsSaveAndLoadWithTheMap()
    {
        string[] game = ["race Muffalo muffalo", "area Pen", "pawn Muffalo colony 100", "pawn Muffalo colony 200"];
        string frame = ManageTab(game);
        frame = ClickInRow(frame, "Muffalo", "texture", 2);
        frame = ClickInRow(frame, "Muffalo", "checkbox", 0);
        Run("type " + Center(Lines(frame, "field")[0]) + " 1");
        ClickInRow(frame, "Muffalo", "checkbox", 2);
        string file = Path.GetTempFileName();
        Run("save " + file);

        // The new host replays the same game lines before load, so the area, count and switches it
        // shows can only come from the saved file.
        host = new Host(Root);
        Run(game.Append("load " + file).ToArray());
        string[] row = Row(ManageTab(), "Muffalo");
        Assert.EndsWith("Pen", row.TakeWhile(l => !l.StartsWith("box")).Last(l => l.StartsWith("texture")));
        Assert.Contains("field 779,122,116,30 \"1\"", row);
        Assert.Equal(["on", "off", "on"], row.Where(l => l.StartsWith("checkbox")).Select(l => l.Split(' ')[2]));
        Run("tick 1");
        // One tick after loading is enough for the restored slaughter switch to mark pawn 2.
        Assert.Equal("- Slaughter", Marks());
        File.Delete(file);
    }

    [Fact]
    public void GenderDialogEditsTheSpeciesSettings()
    {
        string frame = ManageTab("race Muffalo muffalo", "pawn Muffalo colony 5");
        frame = Click(frame, "label", "Muffalo");
        Assert.Contains("AnimalManager.Dialog_GenderControl", Lines(frame, "window")[1]);
        frame = Click(frame, "checkbox", "on Gender control");
        float[] female = RectOf(Lines(frame, "slider")[0]), male = RectOf(Lines(frame, "slider")[1]);
        // Clicks one unit below each slider's top, a quarter along the female slider and three
        // quarters along the male one; the reopened dialog reads these back as 0.25 and 0.75.
        Run($"click {female[0] + female[2] / 4} {female[1] + 1}", $"click {male[0] + male[2] * 3 / 4} {male[1] + 1}");
        frame = Click(frame, "button", "Close");
        Assert.Single(Lines(frame, "window"));
        frame = Click(frame, "label", "Muffalo");
        Assert.Single(Lines(frame, "checkbox", "off Gender control"));
        Assert.Equal(["0.25", "0.75"], Lines(frame, "slider").Select(l => l.Split(' ')[2]));
        // Escape closes the reopened dialog, leaving no dialog window in the next frame.
        Assert.Empty(Lines(Run("esc", "draw"), "window", "AnimalManager.Dialog"));
    }
}
