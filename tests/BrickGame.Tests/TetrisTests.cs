/*
 * Tests the falling-block games: Tetris at menu index 0 and its variants at indexes 9 to 13,
 * several of them started at level 2. Drop holds Down until the falling piece's script disables
 * itself on landing, then waits half a second for clearing. BlocksInRows counts sprites by
 * position inside the 10-column field, leaving out anything at x 10 or beyond, such as the preview
 * at x 14. Tests seed full rows with GenerateRow and read the private grid array to see where
 * blocks settled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TetrisTests : SceneTest
{
    static TetrisManager Tetris { get { return Singleton<TetrisManager>.Instance; } }

    static Transform[,] Grid(object manager) { return Field<Transform[,]>(manager, "grid"); }

    static int BlocksInRows(int from, int to)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(SpriteRenderer)).Cast<Component>()
            .Count(b => b.transform.position.x < 10 && b.transform.position.y >= from && b.transform.position.y <= to);
    }

    // Holds Down until the falling piece lands.
    static GameObject Drop(object manager)
    {
        GameObject piece = Field<GameObject>(manager, "nextTetrisMino");
        PlayerLoop.Hold(KeyCode.DownArrow);
        // The first MonoBehaviour on the piece stays enabled while it falls. If the piece never
        // lands, this loop never ends.
        while (piece.GetComponent<MonoBehaviour>().enabled)
        {
            Frames(1);
        }
        PlayerLoop.Release(KeyCode.DownArrow);
        Seconds(0.5f);
        return piece;
    }

    [Fact]
    public void PieceFallsAndAFullRowScoresAndGoes()
    {
        Play(0);
        GameObject falling = Field<GameObject>(Tetris, "nextTetrisMino");
        GameObject preview = Field<GameObject>(Tetris, "previewTetrisMino");
        Assert.Equal(new Vector3(14, 11, 0), preview.transform.position);
        Seconds(1.5f);
        Assert.Equal(19, falling.transform.position.y);
        Call(Tetris, "GenerateRow", 10, 0);
        Drop(Tetris);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal("100", Gui.highScore.text);
        Assert.Equal(100, SaveManager.highScoreTetris);
        Assert.Equal("1/20", Gui.statusGameValue.text);
        // The piece's first block ends up in row 0, so the full row under it was removed.
        // Precision 0 compares after rounding.
        Assert.Equal(0, falling.transform.GetChild(0).position.y, 0);
        // The grid entry at that cell belongs to the landed piece, so the grid was updated as well
        // as the transforms.
        Assert.Same(falling.transform, Grid(Tetris)[(int)falling.transform.GetChild(0).position.x, 0].parent);
    }

    [Fact]
    public void LevelStartsWithRandomRows()
    {
        SaveManager.level = 3;
        Play(0);
        // Level 3 starts with two partly filled rows, 8 to 12 blocks in total, and nothing above
        // them.
        Assert.InRange(BlocksInRows(0, 1), 8, 12);
        Assert.Equal(0, BlocksInRows(2, 17));
    }

    [Fact]
    public void StackAtTheTopEndsTheGameInTheFinishMenu()
    {
        Play(0);
        // Thirty seconds of Down stacks pieces up to the top. The game then ends, shows the finish
        // menu and shows one interstitial.
        Hold(KeyCode.DownArrow, 30);
        Assert.Equal(PlayGameStatus.None, Game.playGameStatus);
        Seconds(1);
        Assert.False(Singleton<IntroductionMenu>.Instance.gridMino.gameObject.activeSelf);
        Assert.True(Gui.finishMenu.activeSelf);
        Assert.Equal(1, GoogleMobileAds.Api.InterstitialAd.shownCount);
    }

    [Fact]
    public void TetrisTwoShiftsSettledBlocksRightAndWraps()
    {
        SaveManager.level = 2;
        Play(9);
        Transform[,] grid = Grid(Tetris);
        // Records each block in row 0 with its column before the landing. Afterwards each one
        // should have moved one column right, with column 9 wrapping to 0.
        var row = Enumerable.Range(0, 10).Where(x => grid[x, 0] != null).Select(x => (block: grid[x, 0], x)).ToList();
        Drop(Tetris);
        Assert.All(row, b => Assert.Equal((b.x + 1) % 10, b.block.position.x));
    }

    [Fact]
    public void TetrisThreeHidesSettledBlocksWhileAPieceFalls()
    {
        SaveManager.level = 2;
        Play(10);
        Drop(Tetris);
        Seconds(0.3f);
        Assert.Equal(0, BlocksInRows(0, 4));
        // After a landing, rows 0 to 4 show no sprites, yet the grid still holds blocks, so they
        // are hidden rather than removed.
        Assert.NotEqual(0, Grid(Tetris).Cast<Transform>().Count(t => t != null));
    }

    [Fact]
    public void TetrisFourRaisesTheStackAfterSevenLandingsWithAWarning()
    {
        SaveManager.level = 2;
        Play(11);
        int row = BlocksInRows(0, 0);
        // Each CheckFullRow counts as one landing. After five the warning sound plays, the sixth
        // leaves row 0 alone, and the seventh lifts the old row 0 to row 1 and adds a new bottom
        // row of 4 to 6 blocks.
        for (int i = 0; i < 5; i++)
        {
            Tetris.CheckFullRow();
            Seconds(0.2f);
        }
        Assert.Contains("warningClip", AudioSource.played);
        Tetris.CheckFullRow();
        Seconds(0.2f);
        Assert.Equal(row, BlocksInRows(0, 0));
        Tetris.CheckFullRow();
        Seconds(0.2f);
        Assert.Equal(row, BlocksInRows(1, 1));
        Assert.InRange(BlocksInRows(0, 0), 4, 6);
    }

    [Fact]
    public void TetrisFiveScoresAFullRowWithItsOwnPiece()
    {
        Play(12);
        TetrisFiveManager manager = Singleton<TetrisFiveManager>.Instance;
        Assert.NotNull(Field<GameObject>(manager, "nextTetrisMino").GetComponent<TetrisFiveMino>());
        Call(manager, "GenerateRow", 10, 0);
        Drop(manager);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal(100, SaveManager.highScoreTetrisFive);
    }

    [Fact]
    public void TetrisSixRisesFromTheBottomAndClearsAtTheTop()
    {
        Play(13);
        GameObject falling = Field<GameObject>(Tetris, "nextTetrisMino");
        Seconds(1.5f);
        // Pieces enter at the bottom here, so after 1.5 s the piece is at row 0, and the full row
        // to clear is seeded at row 19.
        Assert.Equal(0, falling.transform.position.y);
        Call(Tetris, "GenerateRow", 10, 19);
        Drop(Tetris);
        Assert.Equal("100", Gui.currentScore.text);
        Assert.Equal(100, SaveManager.highScoreTetrisSix);
        Hold(KeyCode.DownArrow, 30);
        Assert.Equal(PlayGameStatus.None, Game.playGameStatus);
    }
}
