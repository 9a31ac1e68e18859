/*
 * Boots the scene from chosen save states and checks the start and menu. A test sets SaveManager
 * fields and calls SaveFile before Boot so the boot loads them from playerInfo.dat under dataPath.
 * Then Choose, Press, Frames and Seconds drive the logo, the feedback menu, game selection, level
 * and speed, starting a game and the exit menu.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void FirstStartMakesTheSaveFileAndPlaysTheLogo()
    {
        Boot();
        Assert.True(File.Exists(Path.Combine(dataPath, "playerInfo.dat")));
        Assert.Equal(MenuStatus.ShowingLogo, Gui.menuStatus);
        Transform grid = Singleton<IntroductionMenu>.Instance.gridMino;
        // After 100 frames grid cell 50 is lit and cell 150 is not yet. Eight seconds later cell
        // 50 is dark again and the number object is shown.
        Frames(100);
        Assert.True(grid.GetChild(50).gameObject.activeSelf);
        Assert.False(grid.GetChild(150).gameObject.activeSelf);
        Seconds(8);
        Assert.False(grid.GetChild(50).gameObject.activeSelf);
        Assert.True(Singleton<IntroductionMenu>.Instance.number.activeSelf);
    }

    [Fact]
    public void SavedSkinIsAppliedAtStart()
    {
        // Skin 6 gives the red casing with white title text.
        SaveManager.skin = 6;
        SaveManager.SaveFile();
        Boot();
        Assert.Equal("Casing_Red", Gui.casingImage.sprite.name);
        Assert.Equal(Color.white, Gui.titleGame.color);
    }

    [Theory]
    [InlineData(4, true)]
    [InlineData(9, true)]
    [InlineData(5, false)]
    public void FeedbackMenuShowsOnTheFifthAndTenthStart(int earlierStarts, bool shown)
    {
        // Boot counts its own start, so 4 and 9 earlier starts make the fifth and tenth starts,
        // which show the feedback menu; 5 makes the sixth, which does not. While the feedback menu
        // shows, menuStatus is None and not ShowingLogo.
        SaveManager.playCounts = earlierStarts;
        SaveManager.SaveFile();
        Boot();
        Assert.Equal(shown, Gui.feedbackMenu.activeSelf);
        Assert.Equal(shown ? MenuStatus.None : MenuStatus.ShowingLogo, Gui.menuStatus);
    }

    [Fact]
    public void ArrowsStepThroughTheGamesWithTheirHighScores()
    {
        SaveManager.highScoreTank = 500;
        SaveManager.SaveFile();
        Choose(0);
        Assert.Equal(SelectGameStatus.SelectTetris, Gui.selectGameStatus);
        Assert.Equal("0", Gui.highScore.text);
        // Right steps from Tetris to Tank and shows the high score saved for Tank. Two Left
        // presses go Tank, Tetris, PingPong, so the list wraps from its first entry to its last,
        // and Right from PingPong wraps back to Tetris.
        Press(KeyCode.RightArrow);
        Assert.Equal(SelectGameStatus.SelectTank, Gui.selectGameStatus);
        Assert.Equal("500", Gui.highScore.text);
        Assert.Contains("Game: Tank", PlayerLoop.Draw());
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);
        Assert.Equal(SelectGameStatus.SelectPingPong, Gui.selectGameStatus);
        Press(KeyCode.RightArrow);
        Assert.Equal(SelectGameStatus.SelectTetris, Gui.selectGameStatus);
    }

    [Fact]
    public void UpAndDownStepLevelAndSpeedAndWrapAtTen()
    {
        Choose(0);
        // Level starts at 1; nine Up presses reach 10 and a tenth wraps to 1. Down raises speed to
        // 2, which sets minoMoveDownTimer to 0.75.
        for (int i = 0; i < 9; i++) Press(KeyCode.UpArrow);
        Assert.Equal("10", Gui.level.text);
        Press(KeyCode.UpArrow);
        Assert.Equal("1", Gui.level.text);
        Press(KeyCode.DownArrow);
        Assert.Equal("2", Gui.speed.text);
        Assert.Equal(0.75f, SaveManager.minoMoveDownTimer);
    }

    [Theory]
    [InlineData(KeyCode.Space)]
    [InlineData(KeyCode.S)]
    public void SpaceOrStartPlaysTheChosenGame(KeyCode key)
    {
        // Starting a game relabels the exit button from EXIT GAME to EXIT MENU.
        Choose(9);
        Press(key);
        Assert.Equal(PlayGameStatus.PlayTetrisTwo, Game.playGameStatus);
        Assert.Equal("EXIT\nMENU", Gui.exitBtnLabel.text);
    }

    [Fact]
    public void ExitMenuSavesAndQuits()
    {
        Choose(0);
        Press(KeyCode.X);
        Assert.True(Gui.exitMenu.activeSelf);
        // Setting the score after the exit menu opens shows that its first button saves at that
        // moment. Zeroing the field and calling LoadFile then brings back 77 from disk.
        SaveManager.highScoreFrog = 77;
        Press(KeyCode.Alpha1);
        Assert.False(PlayerLoop.running);
        SaveManager.highScoreFrog = 0;
        SaveManager.LoadFile();
        Assert.Equal(77, SaveManager.highScoreFrog);
    }

    [Theory]
    [InlineData(KeyCode.Alpha2)]
    [InlineData(KeyCode.Escape)]
    public void ExitMenuClosesWithItsOtherButtonOrBack(KeyCode key)
    {
        Choose(0);
        Press(KeyCode.X);
        // While the exit menu is open, arrows leave the selection alone; once it closes, Right
        // steps to Tank again.
        Press(KeyCode.RightArrow);
        Assert.Equal(SelectGameStatus.SelectTetris, Gui.selectGameStatus);
        Press(key);
        Assert.False(Gui.exitMenu.activeSelf);
        Assert.True(PlayerLoop.running);
        Press(KeyCode.RightArrow);
        Assert.Equal(SelectGameStatus.SelectTank, Gui.selectGameStatus);
    }
}
