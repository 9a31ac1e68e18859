/*
 * Runs the falling-block board: a 10 by 20 grid of settled block transforms, piece spawning with a
 * one-ahead preview, full-row clearing, scoring and speed-up, plus mode-specific twists picked by
 * GameManager.playGameStatus. StartGame seeds filler rows and spawns the first piece, and other
 * code drives the board through UpdateGrid, CheckFullRow or CheckFullRowTetrisSix, and
 * CheckSpawnNextTetrisMino. A row check lowers the shared spawnNextTetrisMino flag for as long as
 * its coroutine runs, so the spawn coroutine waits until clearing, shifting and any grid twist are
 * done. In the PlayTetrisSix mode the board works the other way up: pieces spawn below row 0 and
 * rows close toward the top. FinishGame stops the coroutines, resets the counters and destroys the
 * tracked objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid is indexed [x, y], with x as the column 0..9 and y as the row 0..19. World positions
/// are one unit per cell, so a block at world (3, 7) is stored in grid[3, 7].
/// </summary>
public class TetrisManager : Singleton<TetrisManager>
{
    #region PUBLIC_SETTING

    private const int gridWidth = 10;
    private const int gridHeight = 20;

    /// <summary>
    /// Base points for clearing one to four rows at once. These are public, so the values used at
    /// runtime are whatever the scene sets; UpdateScore adds speed and level bonuses on top.
    /// </summary>
    public int scoreOneLine = 100;
    public int scoreTwoLine = 300;
    public int scoreThreeLine = 700;
    public int scoreFourLine = 1500;

    /// <summary>
    /// Piece prefabs chosen at random for spawning. Each must carry a TetrisMino component, because
    /// spawning reads and toggles it.
    /// </summary>
    public List<GameObject> listTetrisMinoPrefabs;
    /// <summary>
    /// Single-block prefab used for filler rows. GenerateRow stores its first child, not its root,
    /// in the grid.
    /// </summary>
    public GameObject minoPrefab;

    #endregion

    /// <summary>
    /// Holds the child block transforms of settled pieces, or null for empty cells. UpdateGrid
    /// writes it, and row clears and grid shifts rewrite it.
    /// </summary>
    private Transform[,] grid = new Transform[gridWidth, gridHeight];

    /// <summary>
    /// The preview piece sits here, at column 14, outside the ten grid columns. For that reason it
    /// must never be passed to UpdateGrid.
    /// </summary>
    private Vector2 previewTetrisMinoPos = new Vector2(14.0f, 11.0f);

    /// <summary>
    /// Every piece and filler block instantiated this game. Clears prune entries that have lost all
    /// their children, and ResetGrid destroys whatever remains.
    /// </summary>
    private List<GameObject> listTetrisMinoClone = new List<GameObject>();

    /// <summary>
    /// Handle for level
    /// </summary>
    private int currentScore = 0;
    /// <summary>
    /// Counts the full rows found by the current check. UpdateScore reads it as the combo size and
    /// then sets it back to zero.
    /// </summary>
    private int numberOfRowsIsCleard = 0;
    private GameObject previewTetrisMino;
    /// <summary>
    /// The piece currently under player control; the move and rotate methods send their commands to
    /// it.
    /// </summary>
    private GameObject nextTetrisMino;
    /// <summary>
    /// Starts at 1 and grows by the rows cleared in each scoring clear. While it stays below
    /// SaveManager.level, clears earn the level bonus.
    /// </summary>
    private int levelMultiScore = 1;
    /// <summary>
    /// Stays false until the first spawn and goes false again in FinishGame. It decides whether
    /// SpawnNextTetrisMino creates both pieces from scratch or promotes the preview.
    /// </summary>
    private bool isPlaying = false;
    private int currentLines = 0;

    /// <summary>
    /// Handle for tetrisTwo, etc.
    /// </summary>
    private List<GameObject> listMinoFullRow = new List<GameObject>();
    /// <summary>
    /// Holds one entry per cleared row: the row just past it in the direction the remaining rows
    /// will move. These rows are then shifted in reverse order.
    /// </summary>
    private List<int> listRowDownIndex = new List<int>();

    /// <summary>
    /// Handle for tetrisFour
    /// </summary>
    int tetrisMinoDown = 8;
    /// <summary>
    /// Set false while a row check is in progress. CheckSpawnNextTetrisMinoProcess polls it before
    /// spawning.
    /// </summary>
    bool spawnNextTetrisMino = true;

    /// <summary>
    /// The constructor is protected, so the instance comes only through
    /// Singleton&lt;TetrisManager&gt;.
    /// </summary>
    protected TetrisManager() { }

    #region GENERATE MINO

    /// <summary>
    /// Start game
    /// </summary>
    public void StartGame()
    {
        Singleton<GUIManager>.Instance.BoyAction();
        Singleton<AudioManager>.Instance.GameStart();

        // A speed of 10 is treated as endless and shows no line goal. Otherwise the line progress
        // toward SaveManager.goalTetris is shown.
        if (SaveManager.speed == 10)
        {
            Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
        }
        else
        {
            Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", currentLines.ToString() + "/" + SaveManager.goalTetris.ToString());
        }

        // Filler rows must exist before the first piece spawns.
        GenerateMapLevel(SaveManager.level);
        SpawnNextTetrisMino();
    }

    /// <summary>
    /// Generate the map bonus for player
    /// </summary>
    /// <param name="level"></param>
    private void GenerateMapLevel(int level)
    {
        // Adds level - 1 rows. For example, level 3 gives rows 0 and 1, or rows 19 and 18 in the
        // PlayTetrisSix mode; level 1 gives none. Each row gets 4 to 6 blocks, because
        // Random.Range excludes its upper bound for integers.
        for (int i = 0; i < level - 1; i++)
        {
            if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
            {
                GenerateRow(UnityEngine.Random.Range(4, 7), 19 - i);
            }
            else
            {
                GenerateRow(UnityEngine.Random.Range(4, 7), i);
            }
        }
    }

    /// <summary>
    /// Generate row with mino
    /// </summary>
    /// <param name="countRow"></param>
    /// <param name="height"></param>
    private void GenerateRow(int countRow, int height)
    {
        // Draws columns without replacement, so each chosen column is distinct. countRow must not
        // exceed gridWidth, or the draw would index an empty list.
        List<int> listGridIndex = new List<int>();

        for (int i = 0; i < gridWidth; i++)
        {
            listGridIndex.Add(i);
        }

        for (int i = 0; i < countRow; i++)
        {
            int indexGridValue = UnityEngine.Random.Range(0, listGridIndex.Count);
            int gridValue = listGridIndex[indexGridValue];
            listGridIndex.RemoveAt(indexGridValue);

            GameObject minoClone = Instantiate(minoPrefab, new Vector2(gridValue, height), Quaternion.identity);
            listTetrisMinoClone.Add(minoClone);
            // Child 0 is stored, so the grid holds the same kind of transform as for pieces, whose
            // children are the blocks. UpdateGrid matches blocks by their parent.
            grid[gridValue, height] = minoClone.transform.GetChild(0);
        }
    }

    /// <summary>
    /// Spawn new tetris mino at spawn area
    /// </summary>
    public void SpawnNextTetrisMino()
    {
        if (!isPlaying)
        {
            // First call of a game: creates both the controlled piece and the preview at the same
            // time.
            isPlaying = true;

            if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
            {
                // Spawn at row -1, just outside the grid on the row-0 side, for the PlayTetrisSix
                // mode. Other modes spawn at row 20, just above the top row.
                nextTetrisMino = Instantiate(listTetrisMinoPrefabs[UnityEngine.Random.Range(0, listTetrisMinoPrefabs.Count)], new Vector2(5.0f, -1.0f), Quaternion.identity);
            }
            else
            {
                nextTetrisMino = Instantiate(listTetrisMinoPrefabs[UnityEngine.Random.Range(0, listTetrisMinoPrefabs.Count)], new Vector2(5.0f, 20.0f), Quaternion.identity);
            }

            previewTetrisMino = Instantiate(listTetrisMinoPrefabs[UnityEngine.Random.Range(0, listTetrisMinoPrefabs.Count)], previewTetrisMinoPos, Quaternion.identity);

            listTetrisMinoClone.Add(nextTetrisMino);
            listTetrisMinoClone.Add(previewTetrisMino);


            // Disabling TetrisMino keeps the preview from reacting or moving while it waits beside
            // the board.
            previewTetrisMino.GetComponent<TetrisMino>().enabled = false;
        }
        else
        {
            if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
            {
                // Later calls promote the preview: it moves to the spawn point, and its component
                // is enabled so it becomes the controlled piece.
                previewTetrisMino.transform.localPosition = new Vector3(5.0f, -1.0f, 0.0f);
            }
            else
            {
                previewTetrisMino.transform.localPosition = new Vector3(5.0f, 20.0f, 0.0f);
            }

            nextTetrisMino = previewTetrisMino;
            nextTetrisMino.GetComponent<TetrisMino>().enabled = true;

            previewTetrisMino = Instantiate(listTetrisMinoPrefabs[UnityEngine.Random.Range(0, listTetrisMinoPrefabs.Count)], previewTetrisMinoPos, Quaternion.identity);
            listTetrisMinoClone.Add(previewTetrisMino);
            previewTetrisMino.GetComponent<TetrisMino>().enabled = false;


            // Only the new preview may get a random 90-degree turn, with a one-in-two chance. The
            // pieces created on the first call are never turned.
            if (previewTetrisMino.GetComponent<TetrisMino>().allowRotation)
            {
                int randomRotation = UnityEngine.Random.Range(0, 2);
                if (randomRotation == 1)
                {
                    previewTetrisMino.transform.Rotate(0.0f, 0.0f, 90);
                }
            }
        }
    }

    #endregion

    #region ALL FUNCTION CONTROL ABOUT GRID LIKE CHANGE SHAPE, ANGLE,VV..V

    public void UpdateGrid(Transform tetrisMinoTransform)
    {
        // Clears the cells owned by this piece first, so its old position does not leave stale
        // entries after a move or rotation.
        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                if (grid[j, i] != null)
                    if (grid[j, i].parent == tetrisMinoTransform)
                        grid[j, i] = null;
            }
        }

        foreach (Transform child in tetrisMinoTransform)
        {
            // Positions are rounded to whole cells before indexing. Blocks outside rows 0..19 are
            // left out of the grid.
            Vector2 vector = FunctionLibrary.Round(child.position);
            if (vector.y >= 0 && vector.y < gridHeight)
                grid[(int)vector.x, (int)vector.y] = child;
        }
    }

    public void CheckFullRow()
    {
        StartCoroutine(CheckFullRowProcess());
    }

    private IEnumerator CheckFullRowProcess()
    {
        // Lowers the spawn gate for the whole coroutine, including the blink delays and the mode
        // twists, and raises it again only at the end.
        spawnNextTetrisMino = false;

        if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisThree)
        {
            // In the PlayTetrisThree mode, settled blocks are made visible during the check and
            // hidden again after half a second further down.
            ChangeGridState(true);
        }

        // Scans from row 0 upward. For each full row it queues the row's blocks and records the
        // row above it as the start of the later downward shift.
        for (int i = 0; i < gridHeight; i++)
        {
            if (IsFullRowAt(i))
            {
                Singleton<AudioManager>.Instance.PlayLineClear();

                GetMinoInFullRow(i);

                listRowDownIndex.Add(i + 1);
                numberOfRowsIsCleard++;
            }
        }

        if (numberOfRowsIsCleard != 0)
        {
            // Blinking
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                // Blink: off, on, off, on, with 0.05 seconds after each step, so 0.2 seconds pass
                // before the blocks are destroyed.
                listMinoFullRow[i].SetActive(false);
            }
            yield return new WaitForSeconds(0.05f);

            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(true);
            }
            yield return new WaitForSeconds(0.05f);

            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(false);
            }
            yield return new WaitForSeconds(0.05f);

            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(true);
            }
            yield return new WaitForSeconds(0.05f);

            // Mino row disappear
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                // The grid cells of cleared rows are not reset here. They keep destroyed objects,
                // which Unity's overloaded == reports as null, so they read as empty afterward.
                DestroyImmediate(listMinoFullRow[i]);
            }
            listMinoFullRow.Clear();

            // Mino in parent disappear
            for (int i = 0; i < listTetrisMinoClone.Count; i++)
            {
                if (listTetrisMinoClone[i].transform.childCount == 0)
                {
                    // DestroyImmediate is used because Destroy is deferred to the end of the
                    // frame. With Destroy, the parents' childCount would still count the removed
                    // blocks, and emptied pieces would not be found here.
                    DestroyImmediate(listTetrisMinoClone[i]);
                }
            }
            // Destroyed objects compare equal to null in Unity, so this drops the pieces removed
            // just above.
            listTetrisMinoClone.RemoveAll(item => item == null);

            // Move mino down after destroy
            for (int i = listRowDownIndex.Count - 1; i >= 0; i--)
            {
                MoveAllRowsDown(listRowDownIndex[i]);
            }

            listRowDownIndex.Clear();

            // Scores only when at least one row was cleared.
            UpdateScore();
        }

        if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisTwo)
        {
            yield return new WaitForSeconds(0.075f);
            // In the PlayTetrisTwo mode, after each landing, the whole settled grid slides one
            // column right, and the last column wraps around to column 0.
            MoveGridRight();
        }

        if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisThree)
        {
            yield return new WaitForSeconds(0.5f);
            ChangeGridState(false);
        }

        if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisFour)
        {
            // In the PlayTetrisFour mode, counts landings. Landing 13 of the cycle plays a
            // warning, and landing 15 resets the counter and raises the grid one row.
            tetrisMinoDown++;

            if (tetrisMinoDown == 13)
            {
                Singleton<AudioManager>.Instance.PlayWarning();
            }

            if (tetrisMinoDown == 15)
            {
                Singleton<AudioManager>.Instance.PlayGridUp();
                tetrisMinoDown = 0;

                yield return new WaitForSeconds(0.075f);
                MoveGridUp();
            }
        }

        spawnNextTetrisMino = true;
    }

    public void CheckFullRowTetrisSix()
    {
        StartCoroutine(CheckFullRowTetrisSixProcess());
    }

    private IEnumerator CheckFullRowTetrisSixProcess()
    {
        spawnNextTetrisMino = false;

        // The mirror of the normal check for the PlayTetrisSix mode. It scans from the top row
        // down and records the row below each full row. The remaining rows then shift upward
        // toward row 19.
        for (int i = gridHeight - 1; i >= 0; i--)
        {
            if (IsFullRowAt(i))
            {
                Singleton<AudioManager>.Instance.PlayLineClear();

                GetMinoInFullRow(i);

                listRowDownIndex.Add(i - 1);
                numberOfRowsIsCleard++;
            }
        }

        if (numberOfRowsIsCleard != 0)
        {
            // Blinking
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(false);
            }
            yield return new WaitForSeconds(0.05f);

            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(true);
            }
            yield return new WaitForSeconds(0.05f);

            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(false);
            }
            yield return new WaitForSeconds(0.05f);

            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(true);
            }
            yield return new WaitForSeconds(0.05f);

            // Mino row disappear
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                DestroyImmediate(listMinoFullRow[i]);
            }
            listMinoFullRow.Clear();

            // Mino in parent disappear
            for (int i = 0; i < listTetrisMinoClone.Count; i++)
            {
                if (listTetrisMinoClone[i].transform.childCount == 0)
                {
                    DestroyImmediate(listTetrisMinoClone[i]);
                }
            }
            listTetrisMinoClone.RemoveAll(item => item == null);

            // Move mino up after destroy
            for (int i = listRowDownIndex.Count - 1; i >= 0; i--)
            {
                MoveAllRowsUp(listRowDownIndex[i]);
            }

            listRowDownIndex.Clear();

            UpdateScore();
        }

        spawnNextTetrisMino = true;
    }

    /// <summary>
    /// Toggles only the blocks currently held in the grid. Pieces still above the grid, and the
    /// preview, are not affected.
    /// </summary>
    private void ChangeGridState(bool state)
    {
        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                if (grid[j, i] != null)
                {
                    grid[j, i].gameObject.SetActive(state);
                }
            }
        }
    }

    private void MoveGridRight()
    {
        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                // Only world positions change in this pass, so ascending j never moves a block
                // twice. A block in column 9 goes back 9 units to column 0.
                if (grid[j, i] != null && j != gridWidth - 1)
                {
                    grid[j, i].transform.position += new Vector3(1.0f, 0.0f, 0.0f);
                }

                if (grid[j, i] != null && j == gridWidth - 1)
                {
                    grid[j, i].transform.position -= new Vector3(gridWidth - 1, 0.0f, 0.0f);
                }
            }
        }

        // The old grid entries no longer match the moved blocks, so the grid is emptied and
        // rebuilt from the piece positions.
        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                grid[j, i] = null;
            }
        }

        // Skips the last tracked entry. Right after a spawn, that entry is the preview, which sits
        // at column 14, and UpdateGrid does not bound x.
        for (int i = 0; i < listTetrisMinoClone.Count - 1; i++)
        {
            UpdateGrid(listTetrisMinoClone[i].transform);
        }
    }

    private void MoveGridUp()
    {
        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                if (grid[j, i] != null)
                {
                    // Blocks in row 19 move to row 20, and the rebuild below leaves them out of
                    // the grid because UpdateGrid ignores rows at or above gridHeight.
                    grid[j, i].transform.position += new Vector3(0.0f, 1.0f, 0.0f);
                }
            }
        }

        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                grid[j, i] = null;
            }
        }

        for (int i = 0; i < listTetrisMinoClone.Count - 1; i++)
        {
            UpdateGrid(listTetrisMinoClone[i].transform);
        }

        // Spawn level
        GenerateMapLevel(2);
    }

    /// <summary>
    /// Expects row y to be full, since it reads gameObject from every cell without a null check;
    /// IsFullRowAt guarantees this in the callers.
    /// </summary>
    private void GetMinoInFullRow(int y)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            listMinoFullRow.Add(grid[x, y].gameObject);
        }
    }

    public void CheckSpawnNextTetrisMino()
    {
        StartCoroutine(CheckSpawnNextTetrisMinoProcess());
    }

    private IEnumerator CheckSpawnNextTetrisMinoProcess()
    {
        // Polls every 0.1 seconds until the running row check raises the gate. If no check is
        // running, the piece spawns after the first test.
        while (spawnNextTetrisMino == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        SpawnNextTetrisMino();
    }

    public void CheckWarningAboveGrid()
    {
        for (int i = 0; i < gridWidth; i++)
        {
            // Watches row 5 in the PlayTetrisSix mode and row 15 otherwise, which is five rows
            // short of the spawn side. It fires BoyAction at most once per call.
            if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
            {
                if (grid[i, 5] != null)
                {
                    Singleton<GUIManager>.Instance.BoyAction();
                    break;
                }
            }
            else
            {
                if (grid[i, gridHeight - 5] != null)
                {
                    Singleton<GUIManager>.Instance.BoyAction();
                    break;
                }
            }
        }
    }

    private bool IsFullRowAt(int y)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] == null)
                return (false);
        }
        return (true);
    }

    /// <summary>
    /// Works upward from y, so each row moves into the row below after that lower row has already
    /// been emptied. Called with y = 20, for example after clearing row 19, it does nothing.
    /// </summary>
    private void MoveAllRowsDown(int y)
    {
        for (int i = y; i < gridHeight; i++)
        {
            MoveRowDown(i);
        }
    }

    private void MoveRowDown(int y)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] != null)
            {
                grid[x, y - 1] = grid[x, y];
                grid[x, y] = null;
                grid[x, y - 1].transform.position += new Vector3(0.0f, -1.0f, 0.0f);
            }
        }
    }

    private void MoveAllRowsUp(int y)
    {
        // Works downward from y, so rows nearer the top are moved before the rows under them move
        // into their place. Called with -1, after clearing row 0, it does nothing.
        for (int i = y; i >= 0; i--)
        {
            MoveRowUp(i);
        }
    }

    private void MoveRowUp(int y)
    {
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] != null)
            {
                grid[x, y + 1] = grid[x, y];
                grid[x, y] = null;
                grid[x, y + 1].transform.position += new Vector3(0.0f, 1.0f, 0.0f);
            }
        }
    }

    #endregion

    #region UPGRADE

    /// <summary>
    /// Update score, speed, line clear for player
    /// </summary>
    void UpdateScore()
    {
        if (numberOfRowsIsCleard > 0)
        {
            // Carries overflow into the next goal. For example, with a goal of 10, 9 lines plus a
            // double clear gives 11, which becomes 1 and raises the speed. Only one goal is taken
            // off per clear.
            currentLines += numberOfRowsIsCleard;
            if (currentLines >= SaveManager.goalTetris)
            {
                currentLines = currentLines - SaveManager.goalTetris;
                UpgradeSpeed();
            }

            if (SaveManager.speed == 10)
            {
                Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
            }
            else
            {
                Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", currentLines.ToString() + "/" +  SaveManager.goalTetris.ToString());
            }

            if (numberOfRowsIsCleard == 1)
            {
                // Example: a single clear at speed 3 and level 4, with levelMultiScore at 1, adds
                // 100 + 2 * 25 + 3 * 25 = 225 with the default values, and levelMultiScore rises
                // to 2. Once it reaches the level, only the speed bonus remains.
                if (levelMultiScore < SaveManager.level)
                {
                    currentScore += scoreOneLine + ((SaveManager.speed - 1) * 25) + ((SaveManager.level - 1) * 25);
                    levelMultiScore += numberOfRowsIsCleard;
                }
                else
                {
                    currentScore += scoreOneLine + ((SaveManager.speed - 1) * 25);
                }
            }

            if (numberOfRowsIsCleard == 2)
            {
                if (levelMultiScore < SaveManager.level)
                {
                    currentScore += scoreTwoLine + ((SaveManager.speed - 1) * 75) + ((SaveManager.level - 1) * 50);
                    levelMultiScore += numberOfRowsIsCleard;
                }
                else
                {
                    currentScore += scoreTwoLine + ((SaveManager.speed - 1) * 75);
                }
            }

            if (numberOfRowsIsCleard == 3)
            {
                Singleton<GUIManager>.Instance.BoyAction();

                if (levelMultiScore < SaveManager.level)
                {
                    currentScore += scoreThreeLine + ((SaveManager.speed - 1) * 175) + ((SaveManager.level - 1) * 75);
                    levelMultiScore += numberOfRowsIsCleard;
                }
                else
                {
                    currentScore += scoreThreeLine + ((SaveManager.speed - 1) * 175);
                }
            }

            if (numberOfRowsIsCleard == 4)
            {
                Singleton<GUIManager>.Instance.BoyAction();

                if (levelMultiScore < SaveManager.level)
                {
                    currentScore += scoreFourLine + ((SaveManager.speed - 1) * 375) + ((SaveManager.level - 1) * 100);
                    levelMultiScore += numberOfRowsIsCleard;
                }
                else
                {
                    currentScore += scoreFourLine + ((SaveManager.speed - 1) * 375);
                }
            }

            Singleton<GUIManager>.Instance.UpdateScore(currentScore);

            numberOfRowsIsCleard = 0;

            // Only the high score of the mode being played is updated, and only when the new score
            // beats it.
            if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetris && currentScore > SaveManager.highScoreTetris)
            {
                SaveManager.highScoreTetris = currentScore;
                Singleton<GUIManager>.Instance.UpdateGUI();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisTwo && currentScore > SaveManager.highScoreTetrisTwo)
            {
                SaveManager.highScoreTetrisTwo = currentScore;
                Singleton<GUIManager>.Instance.UpdateGUI();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisThree && currentScore > SaveManager.highScoreTetrisThree)
            {
                SaveManager.highScoreTetrisThree = currentScore;
                Singleton<GUIManager>.Instance.UpdateGUI();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisFour && currentScore > SaveManager.highScoreTetrisFour)
            {
                SaveManager.highScoreTetrisFour = currentScore;
                Singleton<GUIManager>.Instance.UpdateGUI();
            }
            else if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix && currentScore > SaveManager.highScoreTetrisSix)
            {
                SaveManager.highScoreTetrisSix = currentScore;
                Singleton<GUIManager>.Instance.UpdateGUI();
            }
        }
    }

    /// <summary>
    /// Upgrade speed
    /// </summary>
    private void UpgradeSpeed()
    {
        // gridWidth, which is 10, serves as the speed cap here. That matches the speed that
        // StartGame and UpdateScore display as endless.
        if (SaveManager.speed < gridWidth)
        {
            Singleton<GUIManager>.Instance.BoyAction();
            SaveManager.speed += 1;
            SaveManager.ChangeGamesSetting();
            Singleton<GUIManager>.Instance.UpdateGUI();
            Singleton<GUIManager>.Instance.UpgradeSpeedNotification();
            Singleton<AudioManager>.Instance.GameWin();
        }
    }

    /// <summary>
    /// Check if mino is above grid 
    /// </summary>
    /// <param name="tetrisMino"></param>
    /// <returns></returns>
    public bool CheckIsAboveGrid(TetrisMino tetrisMino)
    {

        // Returns true as soon as any block is outside the grid on the spawn side: below row 0 in
        // the PlayTetrisSix mode, above row 19 otherwise.
        if (Singleton<GameManager>.Instance.playGameStatus == PlayGameStatus.PlayTetrisSix)
        {
            foreach (Transform mino in tetrisMino.transform)
            {
                Vector2 pos = FunctionLibrary.Round(mino.position);

                if (pos.y < 0)
                {
                    return (true);
                }
            }
        }
        else
        {
            foreach (Transform mino in tetrisMino.transform)
            {
                Vector2 pos = FunctionLibrary.Round(mino.position);

                if (pos.y > gridHeight - 1)
                {
                    return (true);
                }
            }
        }
        return (false);
    }

    /// <summary>
    /// Finish game, destroy all mino in scene
    /// </summary>
    public void FinishGame()
    {
        // Stops any pending row check or spawn wait, so nothing spawns or scores after the reset.
        StopAllCoroutines();
        
        currentScore = 0;
        Singleton<GUIManager>.Instance.UpdateScore(0);
        currentLines = 0;
        levelMultiScore = 1;

        // Makes the next SpawnNextTetrisMino create both pieces from scratch.
        isPlaying = false;

        ResetGrid();
        Singleton<GUIManager>.Instance.UpdateStatusGame(string.Empty, string.Empty);
        Singleton<GameManager>.Instance.FinishGame();
    }

    private void ResetGrid()
    {
        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                grid[j, i] = null;
            }
        }

        for (int i = 0; i < listTetrisMinoClone.Count; i++)
        {
            if (listTetrisMinoClone[i] != null)
            {
                // Unlike the clearing code, this uses the deferred Destroy, since nothing here
                // reads childCount afterward. The null check skips entries that were destroyed
                // already.
                Destroy(listTetrisMinoClone[i]);
            }
        }
        listTetrisMinoClone.Clear();
    }

    #endregion

    #region MOVE WITH BUTTON

    /// <summary>
    /// Use transform get grid pos in next tetris mino
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public Transform GetTransformAtGridPosition(Vector2 pos)
    {
        // Any position outside the 10 by 20 grid returns null, the same as an empty cell. The int
        // casts truncate, so callers should pass rounded positions.
        if (pos.y > gridHeight - 1 || pos.y < 0 || pos.x < 0 || pos.x >= gridWidth)
        {
            return null;
        }
        else
        {
            return (grid[(int)pos.x, (int)pos.y]);
        }
    }

    public void StartMoveRight()
    {
        // Unity's bool conversion is false both for null and for a destroyed object, so commands
        // before the first spawn or after a reset are ignored. Each method only sets a status that
        // the piece's own TetrisMino reads.
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisMino>().tetrisMinoStatus = TetrisMinoStatus.MoveRight;
        }
    }

    public void StartMoveLeft()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisMino>().tetrisMinoStatus = TetrisMinoStatus.MoveLeft;
        }
    }

    public void EndMoveHorizontal()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisMino>().tetrisMinoStatus = TetrisMinoStatus.EndMoveHorizontal;
        }
    }

    public void StartMoveDown()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisMino>().tetrisMinoStatus = TetrisMinoStatus.MoveDown;
        }
    }

    public void EndMoveDown()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisMino>().tetrisMinoStatus = TetrisMinoStatus.EndMoveDown;
        }
    }

    public void Rotate()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisMino>().tetrisMinoStatus = TetrisMinoStatus.Rotate;
        }
    }

    #endregion
}
