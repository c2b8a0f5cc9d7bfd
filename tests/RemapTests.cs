/*
 * Tests key remapping from the Controls rows of the title's settings. A remap starts with a
 * "Remap" message sent to a row, and the next key pressed is the one captured. Bound reads a row's
 * displayed label, while Bindings reads MappedInput's actual bindings, so a test can check the
 * screen and the data apart. Both join key names with spaces. MenuEnabled reports whether the
 * menu's navigation has been handed back after listening ends.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Key remapping in the title screen's settings: the "Controls" panel, one row per action.</summary>
public class RemapTests
{
    /// <summary>A fresh game in the title screen with the settings open.</summary>
    static Game Settings(string a_Dir = null)
    {
        var game = new Game(a_Dir);
        game.Press(KeyCode.Return, 2);
        game.Send("SettingsButton", "OnClick");
        return game;
    }

    static string Bound(string a_Row)
    {
        // RecurseFind searches the row's children for the label named "Bound".
        return Utility.RecurseFind("Bound", GameObject.Find(a_Row).transform).GetComponent<UILabel>().text;
    }

    static string Bindings(string a_Action)
    {
        // First throws if no action has this name, which fails the test.
        return string.Join(" ", MappedInput.Instance().Actions.First(a => a.Name == a_Action).Bindings.Select(b => b.Name));
    }

    static bool MenuEnabled()
    {
        GameObject back = GameObject.Find("Back"), rows = GameObject.Find("Rows");
        // The menu counts as enabled only when the button and the mapping component are on for
        // both Back and Rows.
        return back.GetComponent<UIButton>().enabled && back.GetComponent<InControlNGUIMapping>().enabled
            && rows.GetComponent<UIButton>().enabled && rows.GetComponent<InControlNGUIMapping>().enabled;
    }

    [Fact]
    public void RemapUndoUseItInALevelAndKeepItAfterARestart()
    {
        var game = Settings();
        Assert.Equal("Undo", Utility.RecurseFind("Name", GameObject.Find("Undo").transform).GetComponent<UILabel>().text);
        Assert.Equal("Z Backspace", Bound("Undo"));
        game.Send("Undo", "Remap");
        game.Press(KeyCode.U);
        // The new key is added after the existing ones.
        Assert.Equal("Z Backspace U", Bound("Undo"));

        game.Load("Tutorial");
        var grid = Game.Find<GridLogic>();
        // In the level, a move takes the step to 1, and the remapped U undoes it back to 0.
        game.Press(KeyCode.RightArrow);
        Assert.Equal(1, grid.CurrentStep);
        game.Press(KeyCode.U);
        Assert.Equal(0, grid.CurrentStep);
        Assert.Empty(game.Errors);

        // Reusing the folder means the bindings come back from the saved mappings file.
        var again = Settings(game.Dir);
        Assert.Equal("Z Backspace U", Bound("Undo"));
        again.Load("Tutorial");
        grid = Game.Find<GridLogic>();
        again.Press(KeyCode.RightArrow);
        again.Press(KeyCode.U);
        Assert.Equal(0, grid.CurrentStep);
        Assert.Empty(again.Errors);
    }

    [Fact]
    public void EscapeCancelsListeningAndBindsNothing()
    {
        var game = Settings();
        game.Send("Undo", "Remap");
        // While it listens, the row shows "..." and the menu is disabled, so the key being
        // captured does not also navigate.
        Assert.Equal("...", Bound("Undo"));
        Assert.False(MenuEnabled());
        game.Press(KeyCode.Escape);
        Assert.Equal("Z Backspace", Bindings("Undo"));
        Assert.Equal("Z Backspace", Bound("Undo"));
        Assert.True(MenuEnabled());
        // Cancelling still writes the mappings file.
        Assert.True(File.Exists(Path.Combine(game.Dir, "SavesDir", "Mappings.dat")));
        Assert.Equal("T1_TitleScreen", Application.loadedLevelName);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void DuplicateOnTheActionIsRejectedAndRemovedButAnotherActionsKeyIsTaken()
    {
        var game = Settings();
        game.Send("Undo", "Remap");
        game.Press(KeyCode.Backspace);
        // The handler removes the rejected key from the action and stops listening.
        Assert.Equal("Z", Bindings("Undo"));
        Assert.Equal("Z", Bound("Undo"));
        Assert.True(MenuEnabled());
        // Listening has stopped, so Q binds nothing.
        game.Press(KeyCode.Q);
        Assert.Equal("Z", Bindings("Undo"));

        // Duplicates across the set are allowed: R stays on Reset Level too.
        game.Send("Undo", "Remap");
        game.Press(KeyCode.R);
        Assert.Equal("Z R", Bound("Undo"));
        Assert.Equal("R", Bindings("Reset Level"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void FourthBindingIsRefusedAndListeningStops()
    {
        var game = Settings();
        game.Send("Undo", "Remap");
        game.Press(KeyCode.Q);
        // Three keys is the limit. A fourth, Y, is refused and listening stops, so the later X is
        // not bound either.
        Assert.Equal("Z Backspace Q", Bound("Undo"));
        game.Send("Undo", "Remap");
        game.Press(KeyCode.Y);
        Assert.Equal("Z Backspace Q", Bindings("Undo"));
        Assert.Equal("Z Backspace Q", Bound("Undo"));
        Assert.True(MenuEnabled());
        game.Press(KeyCode.X);
        Assert.Equal("Z Backspace Q", Bindings("Undo"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void LoadDefaultsPutsTheDefaultKeysBack()
    {
        var game = Settings();
        game.Send("Undo", "Remap");
        game.Press(KeyCode.Q);
        game.Send("Undo", "Remap");
        // Pressing Z on an action that already has Z removes it, which leaves "Backspace Q".
        game.Press(KeyCode.Z);
        Assert.Equal("Backspace Q", Bindings("Undo"));
        // LoadDefaults restores every action, including ones never touched here, such as Accept.
        MappedInput.Instance().LoadDefaults();
        Assert.Equal("Z Backspace", Bindings("Undo"));
        Assert.Equal("Return Space", Bindings("Accept"));

        Assert.Empty(game.Errors);
    }

    [Fact]
    public void UnreadableMappingsFileKeepsTheDefaults()
    {
        string dir = Path.Combine(Path.GetTempPath(), "gametest_" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "SavesDir"));
        // The file holds text that cannot be read as mappings, and the test expects the defaults
        // and no logged errors.
        File.WriteAllText(Path.Combine(dir, "SavesDir", "Mappings.dat"), "hello");
        var game = Settings(dir);
        Assert.Equal("Z Backspace", Bound("Undo"));
        Assert.Equal("LeftArrow A", Bindings("Left"));
        Assert.Equal("Return Space", Bindings("Accept"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void MappedActionsDriveTheMenuOnlyWhileEnabled()
    {
        var game = Settings();
        // Down from Undo reaches Switch Bird, and two Ups from there reach Zoom Out.
        UICamera.selectedObject = GameObject.Find("Undo");
        game.Press(KeyCode.DownArrow);
        Assert.Equal("Switch Bird", UICamera.selectedObject.name);
        game.Press(KeyCode.UpArrow);
        game.Press(KeyCode.UpArrow);
        Assert.Equal("Zoom Out", UICamera.selectedObject.name);
        // Return clicks the selected row, which starts listening.
        game.Press(KeyCode.Return);
        Assert.Equal("...", Bound("Zoom Out"));
        // The key that ends the remap is bound and does not click the row again.
        game.Press(KeyCode.Return);
        Assert.Equal("PageDown Minus Return", Bound("Zoom Out"));
        Assert.True(MenuEnabled());

        // With the Rows mapping disabled, neither Down nor Space moves the selection or starts a
        // remap.
        GameObject.Find("Rows").GetComponent<InControlNGUIMapping>().enabled = false;
        game.Press(KeyCode.DownArrow);
        game.Press(KeyCode.Space);
        Assert.Equal("Zoom Out", UICamera.selectedObject.name);
        Assert.Equal("PageDown Minus Return", Bound("Zoom Out"));
        Assert.Empty(game.Errors);
    }
}
