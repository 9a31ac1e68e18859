/*
 * Covers the snake game (menu index 3) and the frog game (index 7). Snake tests place food in the
 * cell the head enters next, register it in the grid, and wait for the one-second automatic step.
 * Frog tests use FrozenFrogAt to stop the crocodile rows. It then shifts each row one cell at a
 * time until column 4 is clear, or is blocked in row 2 only. Private counters are set by name to
 * jump straight to the level thresholds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SnakeFrogTests : SceneTest
{
    static SnakeManager Snake { get { return Singleton<SnakeManager>.Instance; } }
    static FrogManager Frog { get { return Singleton<FrogManager>.Instance; } }

    [Fact]
    public void SnakeMovesByItselfAndTurnsButNeverStraightBack()
    {
        Play(3);
        Transform head = All<SnakePlayerController>().Single().transform;
        Assert.Equal(new Vector3(4, 0, 0), head.position);
        Seconds(1.1f);
        // The head starts at (4, 0) moving right and takes one step per second.
        Assert.Equal(new Vector3(5, 0, 0), head.position);
        Press(KeyCode.LeftArrow);
        // Left would reverse the snake, so it is ignored. Up turns at once and steps immediately
        // to (5, 1).
        Assert.Equal(new Vector3(5, 0, 0), head.position);
        Press(KeyCode.UpArrow);
        Assert.Equal(new Vector3(5, 1, 0), head.position);
        Seconds(1);
        Assert.Equal(new Vector3(5, 2, 0), head.position);
    }

    [Fact]
    public void SnakeEatsFoodGrowsScoresAndNewFoodComes()
    {
        Play(3);
        GameObject food = Field<GameObject>(Snake, "food");
        food.transform.position = new Vector3(5, 0, 0);
        // Registers the food at its new cell so the grid matches the moved transform.
        Snake.UpdateGrid(food.transform);
        Seconds(1.1f);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal("1/22", Gui.statusGameValue.text);
        Assert.Equal(100, SaveManager.highScoreSnake);
        // The snake starts with two parts, so one food makes three.
        Assert.Equal(3, Field<List<GameObject>>(Snake, "listPartSnakePlayer").Count);
        GameObject newFood = Field<GameObject>(Snake, "food");
        Assert.NotSame(food, newFood);
        // The grid lookup at the new food's position returns a block whose parent is the new food,
        // so it was registered.
        Assert.Same(newFood.transform, ((Transform)Call(Snake, "GetTransformAtGridPosition", (Vector2)newFood.transform.position)).parent);
        // Round a square: the head steps into the cell that the tail leaves in the same move.
        foreach (KeyCode turn in new[] { KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.DownArrow })
        {
            Press(turn);
            Seconds(1);
        }
        // From (5, 0), with three parts: Up to (5, 1), Left to (4, 1), Down to (4, 0), which is
        // the cell the tail has just left.
        Assert.Equal(new Vector3(4, 0, 0), All<SnakePlayerController>().Single().transform.position);
    }

    [Fact]
    public void SnakeHittingTheWallCostsALife()
    {
        Play(3);
        // Holding Right drives the head into the wall, and the life count drops to 3 once the loss
        // is shown.
        Hold(KeyCode.RightArrow, 1);
        Seconds(1.3f);
        Assert.Equal(3, Lives());
    }

    [Theory]
    [InlineData(1, 2, 1)]
    [InlineData(10, 1, 2)]
    public void TwentyTwoFoodsRaiseTheLevel(int level, int newLevel, int newSpeed)
    {
        SaveManager.level = level;
        Play(3);
        // With 21 already eaten, the food placed next is the 22nd.
        SetPrivate(Snake, "ateFoodNumber", 21);
        GameObject food = Field<GameObject>(Snake, "food");
        Transform head = All<SnakePlayerController>().Single().transform;
        // From level 9 up, the test expects the head to start moving down, so the food goes below
        // it; otherwise it goes to the right.
        Vector3 ahead = head.position + (level >= 9 ? new Vector3(0, -1, 0) : new Vector3(1, 0, 0));
        food.transform.position = ahead;
        Snake.UpdateGrid(food.transform);
        Seconds(1.1f);
        Assert.Equal(newLevel, SaveManager.level);
        // Level 1 moves to level 2 at the same speed, while level 10 goes back to level 1 with
        // speed 2.
        Assert.Equal(newSpeed, SaveManager.speed);
    }

    // Stops the crocodiles with the frog's column free, or blocked in the first row.
    GameObject FrozenFrogAt(bool blocked)
    {
        Play(7);
        // The one-second wait lets any step already under way finish before the rows are moved by
        // hand.
        Frog.moveCrocodile = false;
        Seconds(1);
        foreach (Crocodile row in All<Crocodile>())
        {
            bool wanted = blocked && row.transform.position.y == 2;
            // Each pass moves every cell of the row one column right, wrapping 9 to 0, and
            // registers it again. Passes stop once the row's cover of column 4 matches wanted.
            while (row.transform.Cast<Transform>().Any(c => c.position.x == 4) != wanted)
            {
                foreach (Transform cell in row.transform)
                {
                    cell.position = new Vector3((cell.position.x + 1) % 10, cell.position.y, 0);
                    Frog.UpdateGrid(cell);
                }
            }
        }
        return All<FrogPlayer>().Single().gameObject;
    }

    [Fact]
    public void CrocodilesSlideAndWrap()
    {
        Play(7);
        Crocodile row = All<Crocodile>()[0];
        float[] before = row.transform.Cast<Transform>().Select(c => c.position.x).ToArray();
        Seconds(3);
        float[] after = row.transform.Cast<Transform>().Select(c => c.position.x).ToArray();
        Assert.NotEqual(before, after);
        // Cells wrap around instead of leaving the 0 to 9 columns.
        Assert.All(after, x => Assert.InRange(x, 0, 9));
    }

    [Fact]
    public void FrogAcrossStaysScoresAndANewFrogStarts()
    {
        GameObject frog = FrozenFrogAt(false);
        for (int i = 0; i < 5; i++) Press(KeyCode.UpArrow);
        Assert.Equal(10, frog.transform.position.y);
        // The frog that crossed stays at row 10 with its script disabled, and a second frog
        // appears for the next crossing.
        Assert.False(frog.GetComponent<FrogPlayer>().enabled);
        Assert.Equal("50", Gui.currentScore.text);
        Assert.Equal("1/10", Gui.statusGameValue.text);
        Assert.Equal(2, All<FrogPlayer>().Length);
    }

    [Fact]
    public void FrogOnACrocodileCostsALife()
    {
        FrozenFrogAt(true);
        // One step up lands on the crocodile in row 2, column 4.
        Press(KeyCode.UpArrow);
        Assert.Empty(All<FrogPlayer>());
        Seconds(1.3f);
        Assert.Equal(3, Lives());
    }

    [Fact]
    public void TenFrogsAcrossRaiseTheLevel()
    {
        GameObject frog = FrozenFrogAt(false);
        List<GameObject> across = Field<List<GameObject>>(Frog, "listFrogPlayer");
        // Nine empty objects plus the real crossing make ten entries, which is the level-up count.
        for (int i = 0; i < 9; i++) across.Add(new GameObject());
        for (int i = 0; i < 5; i++) Press(KeyCode.UpArrow);
        Assert.Equal(2, SaveManager.level);
    }
}
