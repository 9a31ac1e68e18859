/*
 * Checks both racing games (Play(2) and Play(14)): moving between lanes or columns, scoring passed
 * cars while Space speeds the game, losing lives, ending the game and raising the speed after 50
 * passes. SetPrivate and Singleton reach the managers' private counters to set up the late cases.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RacingTests : SceneTest
{


    [Fact]
    public void RacingSwitchesLanesAndScoresPassedCarsFasterWhileHeld()
    {
        Play(2);
        Transform racer = All<RacerController>().Single().transform;
        // One Right press moves the racer to the lane at x=6.
        Press(KeyCode.RightArrow);
        Assert.Equal(6, racer.position.x);
        // Holding Space for 0.9 s passes one car: 100 points, counter 1 of 50, and no life lost.
        Hold(KeyCode.Space, 0.9f);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal("1/50", Gui.statusGameValue.text);
        Assert.Equal(100, SaveManager.highScoreRacing);
        Assert.Equal(4, Lives());
    }

    [Fact]
    public void RacingCrashCostsALifeAndRestartsThenEndsTheGame()
    {
        Play(2);
        // With no input the racer crashes within 4.5 s and is removed. The life is taken a second
        // later and the racer returns after one more. With health set to 1 the next crash ends the
        // game and opens the finish menu.
        Seconds(4.5f);
        Assert.Empty(All<RacerController>());
        Seconds(1);
        Assert.Equal(3, Lives());
        Seconds(1);
        Assert.Single(All<RacerController>());
        SetPrivate(Singleton<RacingManager>.Instance, "racerPlayerHealth", 1);
        Seconds(8);
        Assert.Equal(PlayGameStatus.None, Game.playGameStatus);
        Assert.True(Gui.finishMenu.activeSelf);
    }

    [Fact]
    public void RacingTwoMovesOneColumnAndScoresPassedObstacles()
    {
        Play(14);
        Transform racer = All<RacerTwoController>().Single().transform;
        Press(KeyCode.LeftArrow);
        // Each arrow press moves one column, so Left gives x=3.
        Assert.Equal(3, racer.position.x);
        Press(KeyCode.RightArrow);
        Hold(KeyCode.Space, 0.72f);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal("1/50", Gui.statusGameValue.text);
        Assert.Equal(100, SaveManager.highScoreRacingTwo);
    }

    [Fact]
    public void RacingTwoObstacleHitCostsALife()
    {
        Play(14);
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);
        Hold(KeyCode.Space, 2);
        Seconds(1.3f);
        Assert.Equal(3, Lives());
    }

    [Fact]
    public void RacingTwoFiftyPassedRaisesTheSpeed()
    {
        Play(14);
        // With 49 already passed, the next pass makes 50. That raises speed to 2 and resets the
        // counter to 0 of 50.
        SetPrivate(Singleton<RacingTwoManager>.Instance, "crossedEnemies", 49);
        Hold(KeyCode.Space, 0.9f);
        Assert.Equal(2, SaveManager.speed);
        Assert.Equal("0/50", Gui.statusGameValue.text);
    }
}
