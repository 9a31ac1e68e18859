/*
 * Checks play inside a game: pausing with S and its blinking sign, the settings menu and a
 * backgrounded app pausing, the exit key, game over with its ad and finish menu, skins, sound and
 * kept high scores. Restart followed by Boot stands for a fresh start, so any value checked after
 * it must have been written to disk, by OnApplicationPause or OnApplicationQuit sent through
 * PlayerLoop.SendToAll, or by the exit menu's first button.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : SceneTest
{
    [Fact]
    public void StartKeyPausesAndResumesWithABlinkingSign()
    {
        Play(0);
        // S sets timeScale to 0 and enables TextOnOff, which blinks the pause text. Within 0.6 s
        // the text is already hidden. A second S restores timeScale 1, disables the blink and
        // leaves the text enabled.
        Press(KeyCode.S);
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("PauseSign: on", PlayerLoop.Draw());
        TextOnOff blink = Gui.pauseNotification.GetComponent<TextOnOff>();
        Assert.True(blink.enabled);
        Seconds(0.6f);
        Assert.False(Gui.pauseNotification.enabled);
        Press(KeyCode.S);
        Assert.Equal(1, Time.timeScale);
        Assert.False(blink.enabled);
        Assert.True(Gui.pauseNotification.enabled);
        Assert.DoesNotContain("PauseSign: on", PlayerLoop.Draw());
    }

    [Fact]
    public void SettingsInAGamePause()
    {
        Play(0);
        Press(KeyCode.O);
        Assert.True(Gui.settingMenu.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void BackgroundPausesTheGameAndSaves()
    {
        Play(0);
        SaveManager.highScoreTetris = 900;
        // Backgrounding both pauses the game and saves, so the 900 set just before survives
        // Restart and Boot.
        PlayerLoop.SendToAll("OnApplicationPause", true);
        Assert.Equal(0, Time.timeScale);
        Restart();
        Boot();
        Assert.Equal(900, SaveManager.highScoreTetris);
    }

    [Fact]
    public void ExitKeyEndsTheGameAndReturnsToTheMenuOnTheSameGame()
    {
        // Level 3 is set before the game starts. After X, one frame is enough to clear the board,
        // score and counter text and to return to the menu on the game just played, Tank for
        // Play(1).
        SaveManager.level = 3;
        Play(1);
        Seconds(2);
        Press(KeyCode.X);
        Frames(1);
        Assert.Equal(PlayGameStatus.None, Game.playGameStatus);
        Assert.Equal(0, Lit());
        Assert.Equal("0", Gui.currentScore.text);
        Assert.Equal("", Gui.statusGameValue.text);
        Assert.Equal(MenuStatus.SelectingGame, Gui.menuStatus);
        Assert.Equal(SelectGameStatus.SelectTank, Gui.selectGameStatus);
        Assert.Equal("EXIT\nGAME", Gui.exitBtnLabel.text);
    }

    static void LoseTetris()
    {
        // Thirty seconds of soft drop stacks pieces until the game is lost.
        Hold(KeyCode.DownArrow, 30);
        Seconds(1);
    }

    [Fact]
    public void GameOverShowsTheAdEveryOtherTimeThenTheFinishMenu()
    {
        SaveManager.highScoreTetris = 300;
        SaveManager.SaveFile();
        Play(0);
        LoseTetris();
        // The first game over shows one interstitial. After the replay with Alpha1 the second game
        // over leaves the count at 1, so the ad shows on every other game over. The finish menu
        // still appears each time, and Alpha2 returns to selection on Tetris.
        Assert.Equal(1, InterstitialAd.shownCount);
        Assert.True(Gui.finishMenu.activeSelf);
        Assert.Equal("0", Gui.currentScoreFinishMenu.text);
        Assert.Equal("300", Gui.highScoreFinishMenu.text);
        Assert.True(Field<BannerView>(Singleton<AdvertisingManager>.Instance, "bannerView").shown);
        Assert.True(Singleton<AudioManager>.Instance.musicPlayer.isPlaying);
        Press(KeyCode.Alpha1);
        Assert.Equal(PlayGameStatus.PlayTetris, Game.playGameStatus);
        LoseTetris();
        Assert.Equal(1, InterstitialAd.shownCount);
        Assert.True(Gui.finishMenu.activeSelf);
        Press(KeyCode.Alpha2);
        Assert.False(Gui.finishMenu.activeSelf);
        Assert.Equal(MenuStatus.SelectingGame, Gui.menuStatus);
        Assert.Equal(SelectGameStatus.SelectTetris, Gui.selectGameStatus);
    }

    /// <summary>
    /// A key in the settings menu picks the skin. The red channel of the button text is 0 (dark
    /// text) for yellow and 1 for black and green2. The pressed sprite changes with the casing, and
    /// OnApplicationQuit saves the choice so it outlasts the restart.
    /// </summary>
    [Theory]
    [InlineData(KeyCode.Alpha1, "Casing_Yellow", "ControlBtnPressedBlue_Yellow", 0f)]
    [InlineData(KeyCode.Alpha3, "Casing_Black", "ControlBtnPressedYellow_Black", 1f)]
    [InlineData(KeyCode.Alpha0, "Casing_Green2", "ControlBtnPressedYellow_Green2", 1f)]
    public void SkinRecoloursTheHandheldAndIsKept(KeyCode key, string casing, string pressed, float textColour)
    {
        Choose(0);
        Press(KeyCode.O);
        Press(key);
        Assert.Equal(casing, Gui.casingImage.sprite.name);
        Assert.Equal(textColour, Gui.listTextButton[0].color.r);
        Assert.Equal(pressed, Gui.listPressedButtonControl[0].spriteState.pressedSprite.name);
        PlayerLoop.SendToAll("OnApplicationQuit");
        Restart();
        Boot();
        Assert.Equal(casing, Gui.casingImage.sprite.name);
    }

    [Fact]
    public void SoundButtonTogglesSoundAndIsKept()
    {
        Choose(0);
        AudioManager audio = Singleton<AudioManager>.Instance;
        Assert.True(audio.musicPlayer.isPlaying);
        Assert.Contains("SoundSign: on", PlayerLoop.Draw());
        // M sets audioEnabled to 0 and stops the music, and the arrow press after it plays no
        // clip. Sent through OnApplicationQuit, the setting is still off after the restart, and M
        // turns it back on with a buttonClick sound.
        Press(KeyCode.M);
        Assert.Equal(0, SaveManager.audioEnabled);
        Assert.DoesNotContain("SoundSign: on", PlayerLoop.Draw());
        Assert.False(audio.musicPlayer.isPlaying);
        AudioSource.played.Clear();
        Press(KeyCode.RightArrow);
        Assert.Empty(AudioSource.played);
        PlayerLoop.SendToAll("OnApplicationQuit");
        Restart();
        Boot();
        Assert.False(Singleton<AudioManager>.Instance.musicPlayer.isPlaying);
        Press(KeyCode.M);
        Assert.Equal(1, SaveManager.audioEnabled);
        Assert.Contains("SoundSign: on", PlayerLoop.Draw());
        Assert.Contains("buttonClick", AudioSource.played);
    }

    [Fact]
    public void NewHighScoreIsKeptForItsGameAfterARestart()
    {
        Play(0);
        // GenerateRow is called on TetrisManager through reflection, and the drop that follows
        // scores 100. X leaves the game, the second X opens the exit menu, and Alpha1 saves and
        // quits. After the restart Tank shows 0 and Tetris shows 100.
        Call(Singleton<TetrisManager>.Instance, "GenerateRow", 10, 0);
        Hold(KeyCode.DownArrow, 1.2f);
        Seconds(0.5f);
        Assert.Equal("100", Gui.highScore.text);
        Press(KeyCode.X);
        Press(KeyCode.X);
        Press(KeyCode.Alpha1);
        Restart();
        Choose(1);
        Assert.Equal("0", Gui.highScore.text);
        Press(KeyCode.LeftArrow);
        Assert.Equal("100", Gui.highScore.text);
    }
}
