/*
 * Drives the menu scenes, the option menu, its cheats and the start screen through button clicks
 * and pressed inputs, and checks scenes, time scale, saves and options. Scene loading is stepped
 * by hand with RunFrame and RunFrames, so each check sees the scenes as they stand after a fixed
 * number of frames. Opening the option menu pauses the game, which is why time scale checks follow
 * every Press("Option"). The static helpers look up UI objects by name each time they are called,
 * so they always see the objects currently loaded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Game
{
    /// <summary>
    /// Lists scene names in SceneManager's order, so equality checks also check the order in which
    /// scenes were loaded.
    /// </summary>
    static string[] LoadedScenes() => Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();

    static string StartText => Node("StartText").GetComponent<Text>().text;

    static OptionMenu Options => Object.FindObjectOfType<OptionMenu>();

    /// <summary>
    /// Returns the Selectable's own result. The tests read false as a click that did nothing, such
    /// as a locked cheat or a button that is already used up.
    /// </summary>
    static bool Click(string name) => GameObject.Find(name).GetComponent<Selectable>().Click();

    [Fact]
    public void LoadLevelPressedTwiceLoadsOnceAndReloadGameGoesBackToTheMenu()
    {
        SceneManager.LoadScene("Main_Menu");
        Application.RunFrame();
        LoadingManager.Instance.LoadLevel(Scenes.Level);
        // A second request for the same level must not load it twice. The list of four scenes and
        // the single bird below check this.
        LoadingManager.Instance.LoadLevel(Scenes.Level);
        Application.RunFrames(10);

        Assert.Equal(new[] { "Main_Menu", Scenes.Level, "Main_Logic_Scene", "UI_Scene" }, LoadedScenes());
        Assert.Single(Object.FindObjectsOfType<Bird>());
        Assert.Equal(1f, Node("Canvas").GetComponent<CanvasGroup>().alpha);

        Press("Option");
        Assert.Equal(0f, Time.timeScale);
        // Reload leaves only the menu scene, resets the time scale from the paused 0 back to 1,
        // and destroys the game manager's instance.
        Options.ReloadGame();
        Application.RunFrame();
        Assert.Equal(new[] { "Main_Menu" }, LoadedScenes());
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GameManager.Instance == null);

        LoadingManager.Instance.LoadLevel(Scenes.Level);
        Application.RunFrames(10);
        // Loading again after a reload gives the same four scenes and a working option menu.
        Assert.Equal(4, LoadedScenes().Length);
        Assert.NotNull(Player);
        Press("Option");
        Assert.True(Options.IsOpen);
        Run(1f);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheFirstMissionDoneShowsContinueAndDeleteUntilTheDeleteButtonClearsTheSave()
    {
        SceneManager.LoadScene("Main_Menu");
        Application.RunFrame();
        Assert.False(Node("ContinueButton").activeSelf);
        Assert.False(Node("DeleteSaveButton").activeSelf);
        // With no save, neither continue nor delete is shown and the start text offers a new game.
        Assert.Equal("Start game", StartText);

        Assert.True(Click("StartButton"));
        Application.RunFrames(10);
        Manager.MissionSystem.StartMission("Get out of the nest");
        Options.SucceedCurrentMission();
        Assert.Equal(Mission.Status.SUCCEEDED, Manager.MissionSystem.CurrentMission.CurrentStatus);
        // Succeeding the first mission pays its 10 and saves it, which changes the menu after the
        // reload.
        Assert.Equal(10, Player.CurrentMoney);
        Options.ReloadGame();
        Application.RunFrame();

        Assert.True(Node("ContinueButton").activeSelf);
        Button deleteButton = Node("DeleteSaveButton").GetComponent<Button>();
        Assert.Equal("Continue", StartText);

        Assert.True(deleteButton.Click());
        Assert.False(PlayerPrefs.HasKey("Get out of the nest"));
        // After the save is cleared, a second delete click does nothing and the start text goes
        // back to offering a new game.
        Assert.False(deleteButton.Click());
        Assert.Equal("Start game", StartText);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheOptionButtonOpensTheOptionMenuWhereACheatStaysLockedUntilTheCreditsButtonIsClicked()
    {
        Start();
        Text[] names = (Text[])Options.Get("m_optionsName");
        Assert.Equal(Manager.Options.Select(o => o.Name), names.Select(n => n.text));
        Assert.False(Options.IsOpen);
        Assert.False(Object.FindObjectOfType<AccessoryMenu>().IsOpen);
        Assert.False(GameObject.Find("RadioStations").transform.GetChild(0).gameObject.activeSelf);
        // Every cheat shows the locked text until the credits have been read.
        Assert.All((Text[])Options.Get("m_cheatsText"), t => Assert.Equal("Read the credits to unlock me!", t.text));

        Press("Option");
        Assert.True(Options.IsOpen);
        Assert.Equal(0f, Time.timeScale);
        // While locked, the give-money cheat refuses the click and the money stays at 0.
        Assert.False(Click("GiveMoneyButton"));
        Assert.Equal(0, Player.CurrentMoney);
        Press("Option");
        Assert.False(Options.IsOpen);
        Assert.Equal(1f, Time.timeScale);

        // Replaces how the logic scene is built so that option 2 starts switched on. The toggles
        // read after the next load must then mirror Manager.Options, not their default states.
        SceneManager.RegisterScene("Main_Logic_Scene", () => Scenes.BuildMainLogic().Options[2].State = true);
        Press("Option");
        Assert.True(Click("ReloadButton"));
        Application.RunFrame();
        // Clicking credits on the menu unlocks the cheats, and the unlock outlasts starting a new
        // game.
        Assert.True(Click("CreditsButton"));
        Assert.True(Click("StartButton"));
        Application.RunFrames(10);
        Toggle[] toggles = (Toggle[])Options.Get("m_optionsToggle");
        Assert.Equal(Manager.Options.Select(o => o.State), toggles.Select(t => t.isOn));
        Assert.Equal("Give money", ((Text[])Options.Get("m_cheatsText"))[0].text);
        Press("Option");
        Assert.True(Click("GiveMoneyButton"));
        // Once unlocked, the cheat gives exactly 100.
        Assert.Equal(100, Player.CurrentMoney);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheInvertedControlsToggleFlipsTheStick()
    {
        Start();
        Input.SetAxis("Vertical", 1);
        Press("Option");
        // By default, a stick pushed to 1 reads as -1 once the menu closes.
        Assert.Equal(-1f, Manager.InputManager.LeftStickVerticalAxis);
        Assert.True(Click("InvertedControlsToggle"));
        Press("Option");
        // The toggle flips the sign, so the same input now reads 1.
        Assert.Equal(1f, Manager.InputManager.LeftStickVerticalAxis);
    }

    [Fact]
    public void TheAccessoryMenuOpensFromItsButtonEquipsAnUnlockedHatAndItsLastButtonClosesIt()
    {
        Start();
        UnibusEvent.Unibus.Dispatch<Accessory>("AccessoryUnlock", Assets.HatAccessory);
        var menu = Object.FindObjectOfType<AccessoryMenu>();
        Press("Option");
        Assert.True(Click("AccessoriesButton"));
        Assert.True(menu.IsOpen);
        // Opening the accessory menu closes the option menu, so only one menu is open at a time.
        Assert.False(Options.IsOpen);
        Assert.True(Click("HatButton"));
        Assert.Equal(1, Player.AccessorySlot.transform.childCount);
        Assert.True(Click("CloseButton"));
        Assert.False(menu.IsOpen);
        // Closing the accessory menu also unpauses the game.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheOptionsAndCheatsChangeTheGame()
    {
        Start();
        Options.ToggleDebugText(true);
        Options.ToggleUnlimitedPoo(true);
        Options.ToggleDisplaySpeed(true);
        Assert.True(new[] { "debug text", "infinite poo", "display speed" }.All(Manager.GetOption));

        Options.ToggleFlyingCars(true);
        Application.RunFrame();
        Vehicle[] cars = Object.FindObjectsOfType<Vehicle>();
        Assert.Equal(2, cars.Length);
        // Flying cars lifts both vehicles to y = 50, and turning it off puts them back at 0. The
        // frame in between lets the change take effect.
        Assert.All(cars, c => Assert.Equal(50f, c.transform.position.y, 2));
        Assert.True(Manager.GetOption("Flying cars"));
        Options.ToggleFlyingCars(false);
        Application.RunFrame();
        Assert.All(cars, c => Assert.Equal(0f, c.transform.position.y, 2));

        Assert.False(Manager.GetOption("Nope"));
        Manager.SetOption("nope", true);
        // Both the get and the set of an unknown option report an error naming "Nope", even though
        // the set was passed lower case, and no option is added.
        Assert.Equal(new[] { "The option: Nope is not in the option list", "The option: Nope is not in the option list" }, Errors);
        Assert.Equal(5, Manager.Options.Count);
        // Clears the expected errors so the final empty check covers only the steps after this
        // one.
        Errors.Clear();

        Options.UnlockAllAccessories();
        Assert.True(Assets.HatAccessory.IsUnlocked);

        // The first abandon runs with no mission started and has nothing to fail.
        Options.AbandonCurrentMission();
        Manager.MissionSystem.StartMission("Get out of the nest");
        Options.AbandonCurrentMission();
        Assert.Equal(Mission.Status.FAILED, Manager.MissionSystem.CurrentMission.CurrentStatus);
        // An abandoned mission ends as FAILED and is not saved as finished.
        Assert.False(PlayerPrefs.HasKey("Get out of the nest"));

        var calls = new List<string>();
        Application.quitting += () => calls.Add("quit");
        Application.logMessageReceived += (text, stack, type) => calls.Add(text);
        Options.Quit();
        LoadingManager.Instance.Quit();
        LoadingManager.Instance.OpenWebPage("https://example.com");
        // Quitting from the option menu and from the loading manager each raise the quitting event
        // once. Opening a web page is checked through the log line it writes, the URL prefixed by
        // Application.OpenURL.
        Assert.Equal(2, calls.Count(c => c == "quit"));
        Assert.Contains("Application.OpenURL https://example.com", calls);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheFirstKeyFadesTheTitleAndStartsTheIntroThenInputComesBackAndTheHeartsShow()
    {
        Start(false);
        var screen = Object.FindObjectOfType<StartScreen>();
        var canvases = (CanvasGroup[])screen.Get("m_canvasGroup");
        var music = (AudioSource)screen.Get("m_backgroundAudioSource");
        var blink = canvases[2].GetComponent<CanvasAlphaBlink>();
        float alpha = canvases[2].alpha;
        Run(0.2f);
        // The title's blinking changes the alpha of canvas 2 within 0.2 s.
        Assert.NotEqual(alpha, canvases[2].alpha);
        var cutScenes = new List<string>();
        UnibusEvent.Unibus.Subscribe<string>("CutScene", n => cutScenes.Add(n));

        Press("Submit");
        Assert.False(blink.enabled);
        Assert.False(Manager.InputManager.PlayerInputEnable);
        // Turns the bird sideways before the intro so the later angle check shows that the intro
        // sets the heading itself.
        Player.transform.rotation = Quaternion.Euler(0, 90, 0);
        Run(2.1f);
        Assert.Equal(new[] { 0f, 0f, 0f }, canvases.Take(3).Select(c => c.alpha));
        Assert.Equal(0f, ((AudioSource)screen.Get("m_ambiantNoiseAudioSource")).volume);
        // After about 2 s the title canvases have faded to 0 and the ambient noise is silent,
        // while the music is still fading in, somewhere between 0 and 0.25.
        Assert.True(music.volume > 0f && music.volume < 0.25f);
        Assert.Empty(cutScenes);

        Run(1f);
        Assert.True(Manager.InputManager.PlayerInputEnable);
        // Player input comes back only when the intro cut scene is dispatched, one second later.
        Assert.Equal(new[] { "Intro" }, cutScenes);
        Assert.True(Vector3.Angle(Player.transform.forward, -GameObject.Find("BirdAI").transform.forward) < 1f);
        Run(9.5f);
        Assert.Equal(new[] { 1f, 1f }, ((SpriteRenderer[])screen.Get("m_hearts")).Select(h => h.color.a));
        Assert.Equal(1f, canvases[6].alpha);
        // By the end the hearts and canvas 6 are fully opaque and the music has reached 0.25.
        Assert.Equal(0.25f, music.volume, 3);

        Press("Submit");
        Assert.True(Manager.InputManager.PlayerInputEnable);
        Manager.CutSceneManager.StartNextCutScene();
        Manager.CutSceneManager.StartCutScene(5);
        // A second Submit, the next cut scene and cut scene 5 all leave player input on. Only
        // starting "Intro" by name turns it off again.
        Assert.True(Manager.InputManager.PlayerInputEnable);
        Manager.CutSceneManager.StartCutScene("Intro");
        Assert.False(Manager.InputManager.PlayerInputEnable);
        Assert.Empty(Errors);
    }
}
