/*
 * Plays the two shooting games, at menu indexes 4 and 5. Each test seeds the grid directly with
 * GenerateRow or Put, then moves, fires and waits in frames. MoveTo turns a target column into
 * arrow presses, and Fire shoots and allows half a second for the bullet to travel. The assertions
 * read the managers' grid lookups, the score and status texts, saved high scores and the life
 * display.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShootingTests : SceneTest
{
    static SupplementShootingManager Supplement { get { return Singleton<SupplementShootingManager>.Instance; } }
    static ShootingPlayersManager Shooting { get { return Singleton<ShootingPlayersManager>.Instance; } }

    static void MoveTo(Transform player, int column)
    {
        // Whole-number positions make the exact comparison work. If the player cannot reach the
        // column, this loop never ends.
        while (player.position.x != column)
        {
            Press(player.position.x < column ? KeyCode.RightArrow : KeyCode.LeftArrow);
        }
    }

    static void Fire()
    {
        Press(KeyCode.Space);
        Seconds(0.5f);
    }

    [Fact]
    public void SupplementShotCompletesARowThatClearsAndScores()
    {
        Play(4);
        Call(Supplement, "GenerateRow", 9, 19);
        // Single fails unless GenerateRow(9, 19) left exactly one empty cell in row 19.
        int gap = Enumerable.Range(0, 10).Single(x => Supplement.GetTransformAtGridPosition(new Vector2(x, 19)) == null);
        MoveTo(All<SupplementShootingPlayer>().Single().transform, gap);
        Fire();
        Assert.All(Enumerable.Range(0, 10), x => Assert.True(Supplement.GetTransformAtGridPosition(new Vector2(x, 19)) == null));
        Assert.Equal("100", Gui.currentScore.text);
        // The status text counts cleared rows out of 20.
        Assert.Equal("1/20", Gui.statusGameValue.text);
        Assert.Equal(100, SaveManager.highScoreSupplementShooting);
    }

    [Fact]
    public void SupplementShotSticksUnderABlockAndRowsComeDown()
    {
        Play(4);
        Call(Supplement, "GenerateRow", 3, 19);
        int column = Enumerable.Range(0, 10).First(x => Supplement.GetTransformAtGridPosition(new Vector2(x, 19)) != null);
        MoveTo(All<SupplementShootingPlayer>().Single().transform, column);
        Fire();
        // A shot into a column that holds a block stops in the cell below it (row 18) and becomes
        // part of the grid.
        Transform stuck = Supplement.GetTransformAtGridPosition(new Vector2(column, 18));
        Assert.NotNull(stuck.GetComponent<BulletSupplementShooting>());
        Seconds(3.5f);
        Assert.Same(stuck, Supplement.GetTransformAtGridPosition(new Vector2(column, 17)));
        // When the rows come down, the old row moves to 18 and the stuck shot to 17. Row 19 then
        // holds a new row, whose size the test only bounds between 3 and 6.
        Assert.InRange(Enumerable.Range(0, 10).Count(x => Supplement.GetTransformAtGridPosition(new Vector2(x, 19)) != null), 3, 6);
    }

    [Fact]
    public void SupplementBlocksReachingThePlayerCostALife()
    {
        Play(4);
        // Blocks starting at row 2 reach the player when the rows come down. The player disappears
        // first, and the life count falls from 4 to 3 later.
        Call(Supplement, "GenerateRow", 5, 2);
        Seconds(3.6f);
        Assert.Empty(All<SupplementShootingPlayer>());
        Seconds(1.3f);
        Assert.Equal(3, Lives());
    }

    static void Put(int x, int y)
    {
        // Creates a block at (x, y) and registers it in the grid.
        Supplement.UpdateGrid(Object.Instantiate(Supplement.minoPrefab, new Vector3(x, y, 0), Quaternion.identity).transform);
    }

    [Fact]
    public void LifeLostWhileARowClearsLeavesTheNextClearWhole()
    {
        Play(4);
        // Row 18 is full except column 4, and the block at (4, 19) gives the shot something to
        // stick under, in row 18.
        for (int x = 0; x < 10; x++) Put(x, x == 4 ? 19 : 18);
        // This block makes the next fall-down reach the player, so a life is lost in the same
        // frame as the shot completes row 18.
        Put(0, 2);
        // The shot takes 17 frames to fill row 18, arriving in the frame in which the rows come down.
        Frames((int)(SaveManager.timeFallDownSupplementShooting * 60) - 17);
        Press(KeyCode.Space);
        Seconds(3);
        // The row finished during the life loss did not score, and exactly one life went.
        Assert.Equal("0", Gui.currentScore.text);
        Assert.Equal(3, Lives());
        for (int x = 0; x < 10; x++) if (x != 4) Put(x, 19);
        Press(KeyCode.Space);
        while (Supplement.GetTransformAtGridPosition(new Vector2(4, 19)) == null) Frames(1);
        Frames(2);
        // At least one cell of row 19 is hidden two frames later, so the clear has started. The
        // 100 after half a second shows that it finished and scored.
        Assert.Contains(Enumerable.Range(0, 10), x => !Supplement.GetTransformAtGridPosition(new Vector2(x, 19)).gameObject.activeSelf);
        Seconds(0.5f);
        Assert.Equal("100", Gui.currentScore.text);
    }

    [Fact]
    public void ShootingPlayersShotKnocksOutABlock()
    {
        Play(5);
        Call(Shooting, "GenerateRow", 7, 19);
        int column = Enumerable.Range(0, 10).First(x => Shooting.GetTransformAtGridPosition(new Vector2(x, 19)) != null);
        MoveTo(All<ShootingPlayer>().Single().transform, column);
        Fire();
        Assert.True(Shooting.GetTransformAtGridPosition(new Vector2(column, 19)) == null);
        // One block knocked out scores 10 and counts 1 toward 300.
        Assert.Equal("10", Gui.currentScore.text);
        Assert.Equal("1/300", Gui.statusGameValue.text);
        Assert.Equal(10, SaveManager.highScoreShootingPlayers);
    }

    [Fact]
    public void ShootingPlayersThreeHundredBlocksRaiseTheSpeed()
    {
        Play(5);
        SetPrivate(Shooting, "currentMinos", 299);
        // From 299, UpdateScore reaches the 300th block. That raises the speed to 2 and resets the
        // shown counter to 0/300.
        Shooting.UpdateScore();
        Assert.Equal(2, SaveManager.speed);
        Assert.Equal("0/300", Gui.statusGameValue.text);
    }

    [Fact]
    public void EnemyBulletAndAShotThatMeetBothGo()
    {
        Play(5);
        GameObject enemyBullet = Field<GameObject>(Shooting, "bulletEnemy");
        // Puts the enemy bullet in column 4, the player's column, so the shot meets it on the way
        // up.
        enemyBullet.transform.position = new Vector3(4, 10, 0);
        Fire();
        Assert.Empty(Shooting.listBulletClone);
        // Neither bullet is left: the player's list is empty, the enemy bullet is parked at (5,
        // −1) outside the rows in use, and no life is lost.
        Assert.Equal(new Vector3(5, -1, 0), enemyBullet.transform.position);
        Assert.Equal(4, Lives());
    }

    [Fact]
    public void EnemyBulletHittingThePlayerCostsALife()
    {
        Play(5);
        // An enemy bullet four rows above the player's column reaches the player within the wait.
        Field<GameObject>(Shooting, "bulletEnemy").transform.position = new Vector3(4, 4, 0);
        Seconds(5.5f);
        Assert.Equal(3, Lives());
    }
}
