/*
 * Checks brick breaker (Play(6)), ping pong (Play(15)) and match three (Play(8)) through
 * SceneTest's helpers: Play opens a game, Press and Hold feed keys, Seconds advances time, and
 * All, Lit, Lives and Field read the scene. Throw and ThrowPong put the ball on a known cell and
 * heading so each later position, direction, score, saved high score, level or life count follows
 * from a few steps of play. A test starts at 4 lives, so 4 at the end means nothing was lost and 3
 * means one miss.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BallGameTests : SceneTest
{
    static BrickBreakerManager Breaker { get { return Singleton<BrickBreakerManager>.Instance; } }
    static PingPongManager Pong { get { return Singleton<PingPongManager>.Instance; } }
    static MatchThreeManager Match { get { return Singleton<MatchThreeManager>.Instance; } }

    // Puts the launched ball on a cell, heading one way, and lets it step.
    static BallController Throw(Vector3 cell, BallDirection direction)
    {
        // Single fails the test unless exactly one BallController exists, so call this only after
        // Launch has released the ball.
        BallController ball = All<BallController>().Single();
        // Stopping the ball's coroutines first means nothing already running on it acts on the
        // position and direction set next.
        ball.StopAllCoroutines();
        ball.transform.position = cell;
        ball.direction = direction;
        ball.Move();
        return ball;
    }

    static void ThrowPong(Vector3 cell, PongDirection direction)
    {
        // Unlike Throw, this launches the pong itself with Space, so callers use Play rather than
        // Launch.
        Press(KeyCode.Space);
        PongController pong = All<PongController>().Single();
        pong.StopAllCoroutines();
        pong.transform.position = cell;
        pong.direction = direction;
        pong.Move();
    }

    // Holds Left, then Right: the bat stops at each wall with the ball riding it, and no move logs an exception.
    static void CarryToBothWalls(Transform ball)
    {
        // One second of holding is enough to reach the wall: the ball rides row 1 and ends at x=1
        // on the left and x=7 on the right.
        Hold(KeyCode.LeftArrow, 1);
        Assert.Equal(new Vector3(1, 1, 0), ball.position);
        Hold(KeyCode.RightArrow, 1);
        Assert.Equal(new Vector3(7, 1, 0), ball.position);
        AssertNoException();
    }

    void Launch(int game)
    {
        Play(game);
        Press(KeyCode.Space);
    }

    [Fact]
    public void BallRidesTheRacketUntilSpaceLaunchesIt()
    {
        Play(6);
        Transform ball = All<BallController>().Single().transform;
        Press(KeyCode.RightArrow);
        Assert.Equal(new Vector3(6, 1, 0), ball.position);
        Assert.Equal(6, All<RacketPlayer>().Single().transform.position.x);
        CarryToBothWalls(ball);
        Press(KeyCode.Space);
        // From (7,1) at the right wall the launch goes up and right, two diagonal steps in 0.3 s:
        // (8,2), then (9,3).
        Seconds(0.3f);
        Assert.Equal(new Vector3(9, 3, 0), ball.position);
    }

    [Fact]
    public void BallBreaksTheBrickItTouches()
    {
        Launch(6);
        int bricks = Lit();
        // From (3,17) heading TopRight the ball reaches the brick row at y=19. The hit adds 100 to
        // the score and the high score, removes one brick, and flips only the vertical part of the
        // heading, so TopRight becomes BottomRight.
        Throw(new Vector3(3, 17, 0), BallDirection.TopRight);
        Seconds(0.4f);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal(100, SaveManager.highScoreBrickBreaker);
        Assert.Equal(bricks - 1, Lit());
        Assert.Equal(BallDirection.BottomRight, All<BallController>().Single().direction);
    }

    [Fact]
    public void BallBouncesOffTheTopWallWhereNoBrickIs()
    {
        Launch(6);
        // Clearing columns 2 to 5 of row 19 leaves the path from (2,18) empty, so the top wall
        // turns the ball with no score. ToList takes the list before any object is destroyed.
        foreach (Transform brick in All<SpriteRenderer>().Select(r => r.transform).Where(t => t.position.y == 19 && t.position.x >= 2 && t.position.x <= 5).ToList())
        {
            UnityEngine.Object.DestroyImmediate(brick.gameObject);
        }
        BallController ball = Throw(new Vector3(2, 18, 0), BallDirection.TopRight);
        Seconds(0.7f);
        Assert.Equal(BallDirection.BottomRight, ball.direction);
        Assert.True(ball.transform.position.y < 19);
        Assert.Equal("0", Gui.currentScore.text);
    }

    /// <summary>
    /// The ball starts on row 2 just above the racket. It comes back TopLeft at x=2 and TopRight at
    /// x=9, whatever its heading, while at x=4 it keeps its horizontal part. In each case lives
    /// stay at 4.
    /// </summary>
    [Theory]
    [InlineData(2, BallDirection.BottomRight, BallDirection.TopLeft)]
    [InlineData(4, BallDirection.BottomRight, BallDirection.TopRight)]
    [InlineData(9, BallDirection.BottomLeft, BallDirection.TopRight)]
    public void RacketEndTurnsTheBallBack(int fromX, BallDirection heading, BallDirection turned)
    {
        Launch(6);
        BallController ball = Throw(new Vector3(fromX, 2, 0), heading);
        Seconds(0.35f);
        Assert.Equal(turned, ball.direction);
        Assert.Equal(4, Lives());
    }

    [Fact]
    public void MissedBallCostsALife()
    {
        Launch(6);
        // From (1,2) heading BottomLeft the ball falls past the racket, and 1.8 s covers the fall
        // and the lost life.
        Throw(new Vector3(1, 2, 0), BallDirection.BottomLeft);
        Seconds(1.8f);
        Assert.Equal(3, Lives());
    }

    [Fact]
    public void LastBrickRaisesTheLevel()
    {
        Launch(6);
        // Only the brick at x=4 is left in row 19. It is the one the throw from (3,17) breaks, and
        // that break raises the level from 1 to 2.
        foreach (Transform brick in All<SpriteRenderer>().Select(r => r.transform).Where(t => t.position.y == 19 && t.position.x != 4).ToList())
        {
            UnityEngine.Object.DestroyImmediate(brick.gameObject);
        }
        Throw(new Vector3(3, 17, 0), BallDirection.TopRight);
        Seconds(0.4f);
        Assert.Equal(2, SaveManager.level);
    }

    [Fact]
    public void PingPongPastTheTopScoresAndTheEnemyPaddleSlides()
    {
        Play(15);
        // The enemy paddle moves within half a second with no key pressed.
        Transform enemy = All<PaddleEnemy>().Single().transform;
        float before = enemy.position.x;
        Seconds(0.5f);
        Assert.NotEqual(before, enemy.position.x);
        // From (8,19) heading TopRight the pong leaves past the top. That scores 100 and moves the
        // counter to 1 of 10.
        ThrowPong(new Vector3(8, 19, 0), PongDirection.TopRight);
        Seconds(0.5f);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal("1/10", Gui.statusGameValue.text);
        Assert.Equal(100, SaveManager.highScorePingPong);
    }

    [Fact]
    public void PaddleCarriesThePongBetweenTheWalls()
    {
        Play(15);
        Transform pong = All<PongController>().Single().transform;
        CarryToBothWalls(pong);
    }

    [Fact]
    public void PingPongMissCostsALife()
    {
        Play(15);
        ThrowPong(new Vector3(1, 2, 0), PongDirection.BottomLeft);
        Seconds(1.8f);
        Assert.Equal(3, Lives());
    }

    /// <summary>
    /// Reads one of the match three manager's private int fields by name. The mino indices take the
    /// values 0 to 3 and the arrow keys step through them.
    /// </summary>
    static int Index(string field) { return Field<int>(Match, field); }

    // Cycles the player's minos with the keys until they match the enemy's, or all but the left one.
    static void MatchMinos(bool all)
    {
        while (Index("leftMinoPlayerIndex") != (Index("leftMinoEnemyIndex") + (all ? 0 : 1)) % 4) Press(KeyCode.LeftArrow);
        while (Index("centerMinoPlayerIndex") != Index("centerMinoEnemyIndex")) Press(KeyCode.UpArrow);
        while (Index("rightMinoPlayerIndex") != Index("rightMinoEnemyIndex")) Press(KeyCode.RightArrow);
    }

    [Fact]
    public void MatchThreeMatchingMinosScore()
    {
        Play(8);
        // With all set to true every player mino equals its enemy mino, so Space scores 25 and
        // moves the counter to 1 of 25.
        MatchMinos(true);
        Press(KeyCode.Space);
        Seconds(0.5f);
        Assert.Equal("25", Gui.currentScore.text);
        Assert.Equal("1/25", Gui.statusGameValue.text);
        Assert.Equal(25, SaveManager.highScoreMatchThree);
    }

    [Fact]
    public void MatchThreeMismatchCostsALife()
    {
        Play(8);
        // With all set to false the left target is (enemy + 1) % 4. An enemy index of 3 gives a
        // player index of 0, so the left mino never matches. After 15 s with no Space press a life
        // is lost and nothing is scored.
        MatchMinos(false);
        Seconds(15);
        Assert.Equal(3, Lives());
        Assert.Equal("0", Gui.currentScore.text);
    }
}
