/*
 * Checks the screens around the level and what PlayerPrefs keeps between them: each test starts a
 * fresh game with Game.Start, waits out the 2.2 s loading screen and taps through buttons,
 * checking the active scene through Engine.scene, the shown widgets and the saved keys CoinTotal,
 * LevelUnlock, CharacterUnlock and CharacterCurrent. Game.Run returns the commands' messages,
 * which the tests use to tell a refused tap from one that worked. ProgressSurvivesARestart passes
 * one prefs file to two Start calls, so saved values outlive the reset of the game's static state.
 */
using UnityEngine;
using Xunit;

/// <summary>The loading, home, level select and shop screens, and saved progress.</summary>
public class ScreenTests
{
    [Fact]
    public void LoadingCountsToHundredThenOpensHome()
    {
        Game.Start();
        Game.Run("wait 1");
        float progress = Game.Value("Progress Bar");
        // After one second the bar is expected near 50 of 100, so the timed loading fills at about
        // 50 per second; the text shows the same number with a percent sign.
        Assert.InRange(progress, 45, 55);
        Assert.Equal(progress + "%", Game.Text("Loading Text"));
        Assert.True(Game.Until(() => Game.Value("Progress Bar") == 100, 1.1f));
        Assert.Equal("100%", Game.Text("Loading Text"));
        // Home opens within 0.1 s of reaching 100, which is why the other tests wait 2.2 s before
        // their first tap.
        Game.Run("wait 0.1");
        Assert.Equal((int)Scenes.Home, Engine.scene);
    }

    [Fact]
    public void RealLoadingShowsItsProgressAndWaitsForTheButton()
    {
        Game.Start();
        SceneController loader = Game.Find("Scene Controller").GetComponent<SceneController>();
        loader.loadSceneMode = LoadSceneMode.LoadSceneReal;
        loader.changeSceneButton = true;
        Game.Run("wait 0.2");
        // In real mode the bar is expected partway after 0.2 s; at 100 the scene stays on Loading
        // with Continue shown, and only its tap opens Home.
        Assert.InRange(Game.Value("Progress Bar"), 30, 70);
        Assert.False(Game.Shown("Continue"));
        Game.Run("wait 2");
        Assert.Equal(100, Game.Value("Progress Bar"));
        Assert.Equal((int)Scenes.Loading, Engine.scene);
        Game.Run("tap Continue", "wait 0.1");
        Assert.Equal((int)Scenes.Home, Engine.scene);
    }

    [Fact]
    public void HomeSettingsSetTheVolumesAndQuitEndsTheGame()
    {
        Game.Start();
        Game.Run("wait 2.2", "tap Settings");
        Assert.Equal(1, Game.Value("Music"));
        Game.Run("drag Music 0.3", "drag Sound 0.6", "tap Close");
        // Dragging sets each slider; closing keeps music at 0.3, and the click sound plays at the
        // sound volume of 0.6 along with its particle effect.
        Assert.Equal(0.3f, AudioManager.musicVolumeReceive());
        Assert.Equal("click at volume 0.6", Engine.lastSound);
        Assert.True(Game.Find("Click Effect").GetComponent<ParticleSystem>().isPlaying);
        Assert.False(Game.Shown("Settings Dialog"));

        Game.Run("tap Shop", "wait 0.1", "tap Home", "wait 0.1", "tap Settings");
        // After leaving Home for the Shop and coming back, the sliders reopen at 0.3 and 0.6, so
        // the volumes outlive a scene change.
        Assert.Equal(0.3f, Game.Value("Music"));
        Assert.Equal(0.6f, Game.Value("Sound"));

        // Quit asks first: No closes the dialog without quitting, while Yes quits.
        Game.Run("tap Close", "tap Quit", "tap No");
        Assert.False(Game.Shown("Quit Dialog"));
        Assert.False(Engine.quitCalled);
        Game.Run("tap Quit", "tap Yes");
        Assert.True(Engine.quitCalled);
    }

    [Fact]
    public void ButtonsOpenTheirScenes()
    {
        Game.Start();
        Game.Run("wait 2.2", "tap Shop", "wait 0.1");
        Assert.Equal((int)Scenes.Shop, Engine.scene);
        Game.Run("tap Home", "wait 0.1", "tap Play", "wait 0.1");
        Assert.Equal((int)Scenes.LevelSelect, Engine.scene);
        Game.Run("tap Home", "wait 0.1");
        Assert.Equal((int)Scenes.Home, Engine.scene);
    }

    [Fact]
    public void OnlyUnlockedLevelsOpenEachWithItsCoinRange()
    {
        Game.Start();
        Game.Run("wait 2.2", "tap Play", "wait 0.1");
        // With no LevelUnlock saved only Level1 opens; Run returns the message for the refused
        // tap.
        Assert.Equal("Level2 can't be tapped now\n", Game.Run("tap Level2", "wait 0.1"));
        Assert.Equal((int)Scenes.LevelSelect, Engine.scene);

        Game.Run("tap Level1", "wait 0.1");
        Assert.Equal((int)Scenes.Level, Engine.scene);
        // Game.Field reads the manager's private coin range, 25 to 50 for level 1.
        Assert.Equal(25, Game.Field(GameManager.instance, "minCoin"));
        Assert.Equal(50, Game.Field(GameManager.instance, "maxCoin"));

        // An unlock of 3 opens Level1 to Level4 but not Level5, so an unlock of n opens n + 1
        // levels; level 4's range moves up to 50 to 75.
        PlayerPrefs.SetInt("LevelUnlock", 3);
        Game.Run("tap Pause", "tap Home", "wait 0.1", "tap Play", "wait 0.1");
        Assert.Contains("can't be tapped", Game.Run("tap Level5"));
        Game.Run("tap Level4", "wait 0.1");
        Assert.Equal("Lv: 4", Game.Text("Level Text"));
        Assert.Equal(50, Game.Field(GameManager.instance, "minCoin"));
        Assert.Equal(75, Game.Field(GameManager.instance, "maxCoin"));
    }

    [Fact]
    public void ShopBuysAndChoosesACharacterThatTheLevelShows()
    {
        Game.Start();
        PlayerPrefs.SetInt("CoinTotal", 3500);
        Game.Run("wait 2.2", "tap Shop", "wait 0.1");
        Assert.Equal("3500", Game.Text("Coin Text"));
        Game.Run("tap Choose1");
        Assert.False(Game.Shown("Chosen1"));

        Game.Run("tap Buy1");
        // 3500 less the 500 left gives character 1 a price of 3000; before the purchase, Choose1
        // did nothing.
        Assert.Equal("500", Game.Text("Coin Text"));
        Assert.Equal(500, PlayerPrefs.GetInt("CoinTotal"));
        Assert.Equal(1, PlayerPrefs.GetInt("CharacterUnlock"));
        // A bought character's Buy button is hidden, so a second tap is refused.
        Assert.Equal("Buy1 is hidden\n", Game.Run("tap Buy1"));

        Game.Run("tap Choose1");
        Assert.True(Game.Shown("Chosen1"));
        Assert.False(Game.Shown("Chosen0"));
        Assert.Equal(1, PlayerPrefs.GetInt("CharacterCurrent"));
        Game.Run("tap Home", "wait 0.1", "tap Play", "wait 0.1", "tap Level1", "wait 0.1");
        // The level's ribbon follows the saved CharacterCurrent.
        Assert.Equal("ribbon 1", Game.Find("Ribbon").GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void ShopRefusesTooFewCoins()
    {
        Game.Start();
        // 2999 is one coin short of the 3000 price, so nothing is bought, chosen or saved and Buy1
        // stays shown.
        PlayerPrefs.SetInt("CoinTotal", 2999);
        Game.Run("wait 2.2", "tap Shop", "wait 0.1", "tap Buy1", "tap Choose1");
        Assert.Equal("2999", Game.Text("Coin Text"));
        Assert.Equal(0, PlayerPrefs.GetInt("CharacterUnlock"));
        Assert.Equal(0, PlayerPrefs.GetInt("CharacterCurrent"));
        Assert.True(Game.Shown("Buy1"));
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-restart-" + System.Guid.NewGuid() + ".txt");
        Game.Start(prefs: prefs);
        PlayerPrefs.SetInt("CoinTotal", 3500);
        Game.Run("wait 2.2", "tap Shop", "wait 0.1", "tap Buy1", "tap Choose1");
        PlayerPrefs.SetInt("LevelUnlock", 1);

        // The second Start reuses the prefs file, so the coins, the bought and chosen character
        // and the unlock from the first run are read back; an empty result from tapping Level2
        // means the tap was accepted.
        Game.Start(prefs: prefs);
        Game.Run("wait 2.2", "tap Shop", "wait 0.1");
        Assert.Equal("500", Game.Text("Coin Text"));
        Assert.False(Game.Shown("Buy1"));
        Assert.True(Game.Shown("Chosen1"));
        Game.Run("tap Home", "wait 0.1", "tap Play", "wait 0.1");
        Assert.Equal("", Game.Run("tap Level2"));
    }
}
