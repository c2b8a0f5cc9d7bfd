/*
 * Drives the menus, settings, credits and scene transitions through the Game harness and checks
 * the results. Each test starts a fresh game in its own folder, acts by key presses, SendMessage
 * calls to named objects and toggle flips, and then asserts on the loaded scene name,
 * SaveStateManager's value map, MasterAudio's muted lists and the state of UI components. Tests
 * that restart reuse the first game's folder, so the second session reads what the first one
 * saved. Tests run one at a time, so static screen and quality settings carry over from one test
 * to the next. The tests that change them put them back in finally blocks.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>Menus, settings, credits and screen transitions.</summary>
public class MenuTests
{
    /// <summary>
    /// This is evaluated on every access, so each read goes through SaveStateManager.Instance() at
    /// that moment and never holds on to an instance from an earlier session.
    /// </summary>
    static SaveStateManager Save => SaveStateManager.Instance();
    static string Scene => Application.loadedLevelName;

    /// <summary>
    /// GetComponent is called on whatever Find returns. A name that is not found therefore fails at
    /// this call rather than handing back a null component.
    /// </summary>
    static T On<T>(string a_Name) where T : Component => GameObject.Find(a_Name).GetComponent<T>();

    /// <summary>Flips the toggle on the named active object, as a click does.</summary>
    static void Flip(string a_Name)
    {
        // XOR with true inverts the value whatever it was. For example, true becomes false. The
        // frame after the flip lets the game react before the caller asserts.
        On<UIToggle>(a_Name).value ^= true;
        Engine.Frame();
    }

    /// <summary>
    /// A refresh rate of 60 is what produces the "60hz" in the settings label checked later, for
    /// example "1280 x 720 60hz".
    /// </summary>
    static Resolution Size(int a_W, int a_H) => new Resolution { width = a_W, height = a_H, refreshRate = 60 };

    [Fact]
    public void SplashToTitleMusicOffSavedAndPlayIntoTutorial()
    {
        var game = new Game();
        // Return skips the splash, and the 2 seconds of play let the title's transition open.
        game.Press(KeyCode.Return, 2);
        // Comparing a tuple checks the scene and the saved tile set in one assert.
        Assert.Equal(("T1_TitleScreen", "T1"), (Scene, Save.LastTileSetLoaded));
        game.Send("SettingsButton", "OnClick");
        Flip("Music");
        Assert.Contains("PlaylistController", MasterAudio.MutedPlaylists);
        game.Send("Close", "OnClick");
        // Quitting ends the session, so the next Game below has to reopen the same folder to see
        // the saved setting.
        game.Send("QuitButton", "OnClick");
        Assert.True(Application.HasQuit);

        // The next session's splash applies the saved setting.
        var next = new Game(game.Dir);
        // A single frame is enough for the splash to read the save and apply the mute before the
        // title is reached.
        Engine.Frame();
        Assert.Equal("False", Save.m_ValMap["Music"]);
        // After the restart, both playlists are expected to be muted while the SFX bus stays
        // audible.
        Assert.Equal(2, MasterAudio.MutedPlaylists.Count);
        Assert.Empty(MasterAudio.MutedBuses);
        next.Press(KeyCode.Return, 2);
        next.Send("PlayButton", "OnClick");
        Assert.Equal("Tutorial", Scene);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void SplashesLeaveForTheSavedTileSetsTitle()
    {
        var game = new Game();
        // The splash is still showing at 2.9 s and has left by 3.1 s, so its timeout falls between
        // the two.
        Engine.Run(2.9f);
        Assert.Equal("Splash", Scene);
        Engine.Run(0.2f);
        Assert.Equal("T1_TitleScreen", Scene);

        // Registers a placeholder T2 title with an empty body, so that choosing tile set T2 has a
        // scene to load.
        Application.RegisterScene("T2_TitleScreen", -1, () => { });
        game.Load("Splash", 0.1f);
        // The tile set is set after the splash has loaded, and the key press then picks the title
        // from it.
        Save.LastTileSetLoaded = "T2";
        game.Press(KeyCode.Space, 0.1f);
        Assert.Equal("T2_TitleScreen", Scene);
        game.Load("Splash", 0.1f);
        // "T9" has no title scene, and the test expects the splash to fall back to T1's title.
        Save.LastTileSetLoaded = "T9";
        game.Press(KeyCode.Space, 0.1f);
        Assert.Equal("T1_TitleScreen", Scene);

        // AnyKeyToScene fades out on a key release; SplashToWorldmap loads scene 1 on a touch.
        game.Load("SplashAnyKey", 1);
        Save.LastTileSetLoaded = "T2";
        // Half a second after the key, the fade is still running and the scene has not changed
        // yet.
        game.Press(KeyCode.Space, 0.5f);
        Assert.Equal("SplashAnyKey", Scene);
        Engine.Run(1);
        Assert.Equal("T2_TitleScreen", Scene);
        game.Load("SplashToWorldmap", 0.1f);
        // The touch is present for one frame and then cleared, so the following frame sees no
        // touches.
        Input.SetTouches(new Touch { phase = TouchPhase.Began });
        Engine.Frame();
        Input.SetTouches();
        Engine.Frame();
        Assert.Equal("T1_TitleScreen", Scene);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void PlayOpensTheLastLevelOnceElseTheMap()
    {
        var game = new Game();
        // JustCompleted on the tutorial, together with a saved last level, makes Play open that
        // level.
        Save.SetState("Tutorial", LevelState.JustCompleted);
        Save.LastLevelLoaded = "Start_02";
        game.Load("T1_TitleScreen");
        Game.Find<GUICallbacks>().Play();
        // Play is called a second time with a different last level, but Start_02 still loads, so
        // only the first Play's choice counts.
        Save.LastLevelLoaded = "Start_03";
        Game.Find<GUICallbacks>().Play();
        Engine.Run(1.5f);
        Assert.Equal("Start_02", Scene);

        // With the tutorial Completed and a last level named "Gone", the test expects Play to open
        // the LevelSelector map.
        Save.SetState("Tutorial", LevelState.Completed);
        Save.LastLevelLoaded = "Gone";
        game.Load("T1_TitleScreen");
        Game.Find<GUICallbacks>().Play();
        Engine.Run(1.5f);
        Assert.Equal("LevelSelector", Scene);

        Assert.Empty(game.Errors);
    }

    [Fact]
    public void ResolutionListAndApplySkipsTheCurrentSize()
    {
        // The four sizes are set before the Game is created, so the settings screen builds its
        // list from them.
        Screen.resolutions = new[] { Size(512, 384), Size(800, 600), Size(1280, 720), Size(1920, 1080) };
        try
        {
            var game = new Game();
            // Setting HQ to "True" in the save makes the title apply an anti-aliasing level of 4
            // when it loads.
            Save.m_ValMap["HQ"] = "True";
            game.Load("T1_TitleScreen");
            Assert.Equal(4, QualitySettings.antiAliasing);
            game.Send("SettingsButton", "OnClick");
            Assert.True(On<UIToggle>("ToggleAA").value);
            Assert.False(On<UIToggle>("ToggleFullscreen").value);
            // The label shows the current screen size, which is 1280 x 720 as restored by this
            // test's finally block.
            Assert.Equal("1280 x 720 60hz", On<UILabel>("DropDownList_Label").text);
            UIPopupList popup = On<UIPopupList>("ResolutionPopup");
            // The popup holds three of the four sizes and leaves out 512x384, the smallest. Its
            // value is the current size.
            Assert.Equal(new[] { "800x600", "1280x720", "1920x1080" }, popup.items);
            Assert.Equal("1280x720", popup.value);
            // Applying with nothing changed is expected to leave the game windowed.
            game.Send("ApplyButton", "OnClick");
            Assert.False(Screen.fullScreen);
            // Setting the popup value takes a frame to reach the listeners, and only then does
            // Apply read it.
            popup.value = "800x600";
            Engine.Frame();
            game.Send("ApplyButton", "OnClick");
            Assert.Equal((800, 600, true), (Screen.width, Screen.height, Screen.fullScreen));
            // The logo follows the 4:3 view: 13.33 wide, 0.9 of it over the 16 wide logo.
            Transform logo = GameObject.Find("Logo").transform;
            Assert.Equal(0.75f, logo.localScale.x, 3);
            Assert.Equal(1.5f, logo.position.y, 3);

            // One list item a size, linked in a ring; the tabs select the first size and the current quality.
            Transform list = GameObject.Find("ScreenList").transform;
            // The list has one row per size, four in all. Its ends are linked: Up from the first
            // row goes to the last, and Down from the last goes to the first.
            Assert.Equal(4, list.childCount);
            Assert.Equal(list.GetChild(3).gameObject, list.GetChild(0).GetComponent<UIKeyNavigation>().onUp);
            Assert.Equal(list.GetChild(0).gameObject, list.GetChild(3).GetComponent<UIKeyNavigation>().onDown);
            game.Send("ScreenTab", "OnClick");
            // ScreenTab selects the first row, so a single Up wraps round to child 3.
            game.Press(KeyCode.UpArrow);
            Assert.Equal(list.GetChild(3).gameObject, UICamera.selectedObject);
            // The quality tab selects the row for the current level, and at level 2 that row's
            // label is expected to read "Simple".
            QualitySettings.SetQualityLevel(2);
            game.Send("QualityTab", "OnClick");
            Assert.Equal("Simple", UICamera.selectedObject.GetComponentInChildren<UILabel>().text);

            game.Load("T1_TitleScreen");
            game.Send("SettingsButton", "OnClick");
            // Once the title is reloaded after the apply, the fullscreen toggle shows the screen's
            // actual full-screen state.
            Assert.True(On<UIToggle>("ToggleFullscreen").value);
            Assert.Empty(game.Errors);
        }
        finally
        {
            // These lines restore the static screen and quality state, so the next test starts at
            // 1280 x 720, windowed, with anti-aliasing at 0.
            Screen.resolutions = null;
            Screen.SetResolution(1280, 720, false);
            QualitySettings.SetQualityLevel(5);
            QualitySettings.antiAliasing = 0;
        }
    }

    [Fact]
    public void AntiAliasingIsAppliedAndSavedAndFullscreenApplied()
    {
        try
        {
            var game = new Game();
            game.Press(KeyCode.Return, 2);
            game.Send("SettingsButton", "OnClick");
            // Each flip takes effect at once, with no Apply needed, as the assert on the next line
            // shows.
            Flip("ToggleAA");
            Flip("ToggleFullscreen");
            Assert.Equal((4, true), (QualitySettings.antiAliasing, Screen.fullScreen));
            Application.Quit();

            // The next session's title applies the saved anti-aliasing.
            QualitySettings.antiAliasing = 0;
            // Anti-aliasing was set to 0 just before this, so a value of 4 after the title loads
            // can only come from the saved setting.
            new Game(game.Dir).Press(KeyCode.Return, 2);
            Assert.Equal(4, QualitySettings.antiAliasing);
            Assert.Empty(game.Errors);
        }
        finally
        {
            Screen.fullScreen = false;
            QualitySettings.antiAliasing = 0;
        }
    }

    [Fact]
    public void TheTitleIsPlayedByKeys()
    {
        var game = new Game();
        game.Press(KeyCode.Return, 2);
        // The ?. turns a missing selection into a failed assert instead of a
        // NullReferenceException.
        Assert.Equal("PlayButton", UICamera.selectedObject?.name);
        // Up from the first row wraps to the last, QuitButton. Two Downs then wrap past Play to
        // the row after it, which opens the credits.
        game.Press(KeyCode.UpArrow);
        Assert.Equal("QuitButton", UICamera.selectedObject.name);
        game.Press(KeyCode.DownArrow);
        game.Press(KeyCode.DownArrow);
        game.Press(KeyCode.Return);
        Assert.Equal("CreditsFromMenu", Scene);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void MusicAndSfxMuteStateFollowTheToggles()
    {
        var game = new Game();
        // One frame lets the splash create the save with both audio settings defaulting to "True".
        Engine.Frame();
        Assert.True(bool.Parse(Save.m_ValMap["Music"]) && bool.Parse(Save.m_ValMap["SFX"]));
        game.Press(KeyCode.Return, 2);
        game.Send("SettingsButton", "OnClick");
        // The Sound toggle mutes the SFX bus only. The Music toggle mutes both playlists.
        Flip("Sound");
        Assert.Equal(new[] { "SFX" }, MasterAudio.MutedBuses);
        Assert.Empty(MasterAudio.MutedPlaylists);
        Flip("Music");
        Assert.Equal(2, MasterAudio.MutedPlaylists.Count);
        Flip("Sound");
        Assert.Empty(MasterAudio.MutedBuses);
        Assert.Equal(("False", "True"), (Save.m_ValMap["Music"], Save.m_ValMap["SFX"]));

        // Without a MasterAudio object a toggle changes nothing.
        Object.DestroyImmediate(GameObject.Find("MasterAudio"));
        // The saved Music value stays "False" as well, so neither the mute lists nor the save
        // follow the toggle.
        Flip("Music");
        Assert.Equal(2, MasterAudio.MutedPlaylists.Count);
        Assert.Equal("False", Save.m_ValMap["Music"]);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void GridToggleShowsAndRemovesTheOverlayInALevel()
    {
        var game = new Game();
        game.Load("Tutorial");
        // The grid overlay starts absent because the saved Grid setting is not on.
        Assert.Null(GameObject.Find("Grid"));
        game.Send("SettingsButton", "OnClick");
        Flip("ToggleGrid");
        GameObject grid = GameObject.Find("Grid");
        Mesh mesh = grid.GetComponent<MeshFilter>().sharedMesh;
        // 12 x 6 cells: 7 row lines and 13 column lines, one quad each.
        Assert.Equal(20 * 4, mesh.vertices.Length);
        // Each quad is two triangles of three indices, so 20 quads need 120 indices.
        Assert.Equal(20 * 6, mesh.triangles.Length);
        // For 12 x 6 cells, (12 − 1) / 2 = 5.5 and (6 − 1) / 2 = 2.5, which is the offset from
        // GridLogic's position.
        Assert.Equal(GameObject.Find("GridLogic").transform.position + new Vector3(5.5f, 2.5f, 0f), grid.transform.position);
        Assert.Equal("True", Save.m_ValMap["Grid"]);
        Flip("ToggleGrid");
        Assert.Null(GameObject.Find("Grid"));
        Assert.Equal("False", Save.m_ValMap["Grid"]);

        // Saved on, the level starts with one overlay.
        Save.m_ValMap["Grid"] = "True";
        game.Load("Tutorial");
        // Reloading with the setting saved on must give exactly one overlay, not one from loading
        // plus one from the toggle.
        Assert.Single(Object.FindObjectsOfType<MeshFilter>(), m => m.name == "Grid");
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void CreditsReturnToTitleOnInputAndOnTime()
    {
        var game = new Game();
        game.Load("CreditsFromMenu", 0.5f);
        Transform entry = GameObject.Find("Entries").transform.GetChild(0);
        // At 0.5 s the first entry has not been shown yet.
        Assert.False(entry.gameObject.activeSelf);
        Engine.Run(1);
        // By 1.5 s it is active and its animation is running.
        Assert.True(entry.GetComponent<Animation>().isPlaying);
        TextMesh text = entry.Find("Text").GetComponent<TextMesh>();
        Assert.Equal("Thanks for playing", text.text);
        // The shadow sits at the text position plus shadowOffset, within 1e-4.
        Assert.True((text.transform.position + entry.GetComponent<CreditsTextMeshEntry>().shadowOffset - entry.Find("Shadow").position).magnitude < 1e-4f);
        float y = entry.position.y;
        Engine.Run(1);
        // Over one second the entry rises by more than one unit.
        Assert.True(entry.position.y > y + 1f);
        // There are no rocket trails at 2.5 s, but by 5.5 s they have appeared.
        Assert.Empty(Object.FindObjectsOfType<LevelDoneRocketTrailMovement>());
        Engine.Run(3);
        Assert.NotEmpty(Object.FindObjectsOfType<LevelDoneRocketTrailMovement>());
        GameObject.Find("CreditsFX").SendMessage("StartFX");
        Assert.NotNull(GameObject.Find("Sparkles"));
        // Any key, here Z, leaves the credits and returns to the title within 1.5 s.
        game.Press(KeyCode.Z, 1.5f);
        Assert.Equal("T1_TitleScreen", Scene);

        // The credits are still showing at 29 s and have left by 31 s, with no input.
        game.Load("CreditsFromMenu", 29);
        Assert.Equal("CreditsFromMenu", Scene);
        Engine.Run(2);
        Assert.Equal("T1_TitleScreen", Scene);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TransitionLoadsOnlyAfterTheCloudsMeet()
    {
        var game = new Game();
        // At 0.1 s into the title, the opening clouds are still at the camera's centre.
        game.Load("T1_TitleScreen", 0.1f);
        Vector3 centre = GameObject.Find("GameCamera").transform.position;
        // This returns the distance from the centre in x and y only, ignoring z, or -1 when no
        // cloud exists.
        float Apart() { GameObject c = GameObject.Find("CloudUL(Clone)"); return c == null ? -1f : ((Vector2)(c.transform.position - centre)).magnitude; }
        Assert.Equal(0f, Apart(), 3);
        // By 0.9 s the clouds have moved more than one unit apart, and by 1.9 s they are gone.
        Engine.Run(0.8f);
        Assert.True(Apart() > 1f);
        Engine.Run(1);
        Assert.Equal(-1f, Apart());
        Assert.Equal(new[] { "CloudTransition_In" }, MasterAudio.PlayedSounds);

        // With a 0.5 s delay, no closing cloud exists yet at 0.45 s.
        Game.Find<ScreenTransitionHandler>().FadeOut("LevelSelector", 0.5f);
        Engine.Run(0.45f);
        Assert.Equal(-1f, Apart());
        float first = -1f, last = -1f;
        // The loop steps one frame at a time, for at most 120 frames, until the scene changes. It
        // records the first and the last distance seen while still on the title.
        for (int i = 0; i < 120 && Scene == "T1_TitleScreen"; ++i)
        {
            last = Apart();
            // The first distance is set only once, on the first pass, because -1 marks it as
            // unset.
            first = first < 0f ? last : first;
            Engine.Frame();
        }
        Assert.Equal("LevelSelector", Scene);
        // The clouds must start more than 5 units out and be within 0.1 of the centre on the last
        // frame before the load.
        Assert.True(first > 5f && last < 0.1f, first + " " + last);
        Assert.Contains("CloudTransition_Out", MasterAudio.PlayedSounds);

        // Hurry cuts a long delay short.
        Engine.Run(2);
        ScreenTransitionHandler sth = Game.Find<ScreenTransitionHandler>();
        // Without the Hurry call, a 3 s delay would not have loaded the scene within the one
        // second run below.
        sth.FadeOut("T1_TitleScreen", 3f);
        sth.Hurry();
        Engine.Run(1);
        Assert.Equal("T1_TitleScreen", Scene);
        Assert.Empty(game.Errors);
    }
}
