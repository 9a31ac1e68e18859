/*
 * Plays the tank game (menu index 1). StartQuiet pushes enemy fire far off, so every bullet in a
 * test is one the test placed. Shoot creates a bullet one cell behind the target and moves it
 * once, so it enters the target cell immediately; it uses whichever bullet controller the prefab
 * has. Waits in seconds let enemies arrive and let destroyed objects leave the scene before counts
 * are checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TankTests : SceneTest
{
    static TankManager Tank { get { return Singleton<TankManager>.Instance; } }


    static GameObject PlayerBullet() { return All<TankPlayerController>().Single().bulletTankPlayerPrefab; }

    // Fires a bullet that steps onto the cell at once.
    static void Shoot(GameObject prefab, Vector3 cell, Vector3 direction)
    {
        // Spawning at cell minus direction puts the bullet one step away. For example, target (4,
        // 9) heading (0, −1) spawns at (4, 10) and steps into (4, 9).
        GameObject bullet = UnityEngine.Object.Instantiate(prefab, cell - direction, Quaternion.identity);
        if (bullet.GetComponent<BulletTankPlayerController>())
        {
            bullet.GetComponent<BulletTankPlayerController>().Move(direction);
        }
        else
        {
            bullet.GetComponent<BulletTankEnemyController>().Move(direction);
        }
    }

    static GameObject EnemyBullet { get { return Tank.tankEnemyPrefab.GetComponent<TankEnemyController>().bulletTankEnemyPrefab; } }

    void StartQuiet()
    {
        Play(1);
        // Both bounds are set, so no random draw between them can bring an enemy shot within a
        // test's wait.
        Tank.minBulletSpawnTimer = Tank.maxBulletSpawnTimer = 1000;
    }

    [Fact]
    public void EnemiesArriveAndATurnKeyFirstTurnsTheTank()
    {
        StartQuiet();
        Transform player = All<TankPlayerController>().Single().transform;
        Assert.Equal(new Vector3(4, 9, 0), player.position);
        Assert.Empty(All<TankEnemyController>());
        Seconds(4.5f);
        Assert.Equal(4, All<TankEnemyController>().Length);
        Press(KeyCode.LeftArrow);
        // The first Left only turns the tank to 90 degrees; the second one moves it to column 3.
        Assert.Equal(90, player.eulerAngles.z);
        Assert.Equal(4, player.position.x);
        Press(KeyCode.LeftArrow);
        Assert.Equal(3, player.position.x);
    }

    [Fact]
    public void HitEnemyScoresCountsAndIsReplaced()
    {
        StartQuiet();
        Seconds(4.5f);
        TankEnemyController enemy = All<TankEnemyController>()[0];
        Shoot(PlayerBullet(), enemy.transform.position, new Vector3(0, 1, 0));
        Frames(1);
        // Unity's bool conversion of a destroyed object is false, which shows the hit enemy is
        // gone.
        Assert.False(enemy);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal("1/50", Gui.statusGameValue.text);
        Assert.Equal(100, SaveManager.highScoreTank);
        Seconds(2.1f);
        // A replacement brings the enemy count back to four.
        Assert.Equal(4, All<TankEnemyController>().Length);
    }

    [Fact]
    public void BulletsThatMeetBothGo()
    {
        StartQuiet();
        Shoot(EnemyBullet, new Vector3(8, 4, 0), new Vector3(-1, 0, 0));
        // Both bullets travel left along row 4, with the player's bullet one cell behind. Within
        // 0.2 s both are gone.
        Shoot(PlayerBullet(), new Vector3(9, 4, 0), new Vector3(-1, 0, 0));
        Seconds(0.2f);
        Assert.Empty(All<BulletTankEnemyController>());
        Assert.Empty(All<BulletTankPlayerController>());
    }

    [Fact]
    public void EnemyBulletCostsALifeAndTheRoundRestarts()
    {
        StartQuiet();
        // Enters the player's start cell from above. The tank disappears, a life goes, and the
        // tank returns afterwards.
        Shoot(EnemyBullet, new Vector3(4, 9, 0), new Vector3(0, -1, 0));
        Frames(1);
        Assert.Empty(All<TankPlayerController>());
        Seconds(1.3f);
        Assert.Equal(3, Lives());
        Seconds(1.5f);
        Assert.Single(All<TankPlayerController>());
    }

    [Fact]
    public void FiftiethEnemyStartsTheBossFightAndItsBarrelTakesHits()
    {
        SaveManager.speed = 2;
        StartQuiet();
        Seconds(1.5f);
        // With 49 already defeated, this hit is the 50th and starts the boss fight at once.
        SetPrivate(Tank, "numberEnemiesIsDefeat", 49);
        Shoot(PlayerBullet(), All<TankEnemyController>()[0].transform.position, new Vector3(0, 1, 0));
        Assert.True(Tank.isFightWithBoss);
        Assert.Equal("3", Gui.statusGameValue.text);
        Frames(2);
        Transform boss = All<TankEnemyBossController>().Single().transform;
        GameObject bullet = All<TankPlayerHorizontalController>().Single().bulletTankPlayerPrefab;
        // The player tank is now TankPlayerHorizontalController. A shot into the cell three below
        // the boss position lowers the counter from 3 to 2, while a shot at offset (1, −1) leaves
        // it at 2.
        Shoot(bullet, boss.position + new Vector3(0, -3, 0), new Vector3(0, 1, 0));
        Assert.Equal("2", Gui.statusGameValue.text);
        Shoot(bullet, boss.position + new Vector3(1, -1, 0), new Vector3(0, 1, 0));
        Assert.Equal("2", Gui.statusGameValue.text);
    }

    [Fact]
    public void LastLifeLostEndsTheGame()
    {
        StartQuiet();
        // With one life left, a single hit ends the game and opens the finish menu.
        SetPrivate(Tank, "tankPlayerHealth", 1);
        Shoot(EnemyBullet, new Vector3(4, 9, 0), new Vector3(0, -1, 0));
        Seconds(3);
        Assert.Equal(PlayGameStatus.None, Game.playGameStatus);
        Assert.True(Gui.finishMenu.activeSelf);
    }
}
