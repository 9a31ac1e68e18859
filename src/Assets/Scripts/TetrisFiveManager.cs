/*
 * Runs one round of a falling-block game on a 10 by 20 grid of block transforms. StartGame fills
 * bottom rows according to the level and spawns the first piece. Each piece reports its cells
 * through UpdateGrid and queries the same grid through GetTransformAtGridPosition; when it lands
 * it calls CheckFullRow and then CheckSpawnNextTetrisMino. The row-clearing coroutine holds
 * spawnNextTetrisMino false while it runs, and the spawn coroutine polls that flag, so the next
 * piece waits while rows flash and shift. FinishGame stops the coroutines, resets score and lines,
 * and destroys every object tracked in listTetrisMinoClone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class TetrisFiveManager : Singleton<TetrisFiveManager>
{
    /// <summary>
    /// Prefabs for the playable pieces; one is picked at random for each falling piece and each
    /// preview.
    /// </summary>
    public List<GameObject> listTetrisMinoPrefabs;
    /// <summary>
    /// Single-block prefab used for the prefilled rows; its first child is the cell stored in the
    /// grid.
    /// </summary>
    public GameObject minoPrefab;
    const int gridWidth = 10;
    const int gridHeight = 20;
    /// <summary>
    /// Occupancy map indexed [x, y], with y = 0 as the bottom row; each entry is a child block
    /// transform of some object, or null when the cell is empty.
    /// </summary>
    Transform[,] grid = new Transform[gridWidth, gridHeight];
    /// <summary>
    /// Every piece and prefilled block created this round, so emptied parents can be removed after
    /// clears and ResetGrid can destroy everything.
    /// </summary>
    List<GameObject> listTetrisMinoClone = new List<GameObject>();
    /// <summary>
    /// Where the preview piece sits, outside the 10-column playfield.
    /// </summary>
    Vector2 previewTetrisMinoPos = new Vector2(14, 11);
    /// <summary>
    /// Count of full rows found by the current clearing pass; UpdateScore consumes it and sets it
    /// back to zero.
    /// </summary>
    int numberOfRowsIsCleard;
    int currentScore;
    public int scoreOneLine = 100;
    public int scoreTwoLine = 300;
    public int scoreThreeLine = 700;
    public int scoreFourLine = 1500;
    /// <summary>
    /// The preview is the upcoming piece, shown at previewTetrisMinoPos with its script disabled;
    /// nextTetrisMino is the piece currently falling and receiving commands.
    /// </summary>
    GameObject previewTetrisMino;
    GameObject nextTetrisMino;
    /// <summary>
    /// False until the first spawn of a round; FinishGame clears it so the next round creates both
    /// pieces fresh.
    /// </summary>
    bool isPlaying;
    int currentLines;
    /// <summary>
    /// Starts at 1 and grows by the rows cleared while it is below SaveManager.level, and the level
    /// bonus is paid only in that state. Example: at level 3, clearing 1 row pays the bonus and
    /// makes it 2; clearing 2 more rows pays it and makes it 4, and after that no level bonus is
    /// added.
    /// </summary>
    int levelMultiScore = 1;
    /// <summary>
    /// Block objects of all full rows found in one pass; listRowDownIndex holds y + 1 for each
    /// cleared row y, the first row that must shift down.
    /// </summary>
    List<GameObject> listMinoFullRow = new List<GameObject>();
    List<int> listRowDownIndex = new List<int>();
    /// <summary>
    /// Gate read by CheckSpawnNextTetrisMinoProcess; it is false while a clearing pass runs.
    /// </summary>
    bool spawnNextTetrisMino = true;

    protected TetrisFiveManager()
    {

    }
 

    public void StartGame()
    {
        GUIManager.Instance.BoyAction();
        AudioManager.Instance.GameStart();
        // A speed equal to gridWidth (10) is shown as endless mode with no goal; otherwise the
        // status shows lines so far toward SaveManager.goalTetris.
        if(SaveManager.speed == gridWidth)
        {
            GUIManager.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
        }
        else
        {
            GUIManager.Instance.UpdateStatusGame("g o a l", currentLines + "/" + SaveManager.goalTetris);
        }       
        // The prefilled rows are placed before the first spawn so the grid already holds them.
        GenerateMapLevel(SaveManager.level);
        SpawnNextTetrisMino();
    }
    void GenerateMapLevel(int level)
    {
        // Level n fills rows 0 through n - 2, one row each; level 1 leaves the grid empty. Integer
        // Random.Range excludes its upper bound, so each row gets 4 to 6 blocks and can never
        // start full.
        for (int i = 0; i < level - 1; i++)
        {
            GenerateRow(UnityEngine.Random.Range(4, 7), i);
        }
    }

    void GenerateRow(int countRow, int height)
    {
        // Drawing a column from the list of free columns and removing it gives distinct columns
        // within the row.
        List<int> listIndex = new List<int>();
        for (int i = 0; i < gridWidth; i++)
        {
            listIndex.Add(i);
        }
        for (int i = 0; i < countRow; i++)
        {
            int index = UnityEngine.Random.Range(0, listIndex.Count);
            int indexHorizontal = listIndex[index];
            listIndex.RemoveAt(index);
            GameObject blockPrefab = Instantiate(minoPrefab, new Vector2(indexHorizontal, height), Quaternion.identity);
            listTetrisMinoClone.Add(blockPrefab);
            // The grid stores the child block, not the root object, matching how pieces register
            // their child cells and how empty parents are found after clears.
            grid[indexHorizontal, height] = blockPrefab.transform.GetChild(0);
        }
    }
    public void SpawnNextTetrisMino()
    {
        // The first spawn of a round creates both the falling piece at (5, 20), just above the top
        // row, and a disabled preview piece.
        if (!isPlaying)
        {
            isPlaying = true;
            nextTetrisMino = Instantiate(listTetrisMinoPrefabs[UnityEngine.Random.Range(0, listTetrisMinoPrefabs.Count)], new Vector2(5, 20), Quaternion.identity);
            previewTetrisMino = Instantiate(listTetrisMinoPrefabs[UnityEngine.Random.Range(0, listTetrisMinoPrefabs.Count)], previewTetrisMinoPos, Quaternion.identity);
            listTetrisMinoClone.Add(nextTetrisMino);
            listTetrisMinoClone.Add(previewTetrisMino);
            previewTetrisMino.GetComponent<TetrisFiveMino>().enabled = false;
        }
        else
        {
            // Later spawns promote the preview: move it to the spawn point, enable its script so
            // it falls and reads commands, then create a new disabled preview.
            previewTetrisMino.transform.localPosition = new Vector3(5, 20, 0);
            nextTetrisMino = previewTetrisMino;
            nextTetrisMino.GetComponent<TetrisFiveMino>().enabled = true;
            previewTetrisMino = Instantiate(listTetrisMinoPrefabs[UnityEngine.Random.Range(0, listTetrisMinoPrefabs.Count)], previewTetrisMinoPos, Quaternion.identity);
            listTetrisMinoClone.Add(previewTetrisMino);
            previewTetrisMino.GetComponent<TetrisFiveMino>().enabled = false;
        }
    }

    /// <summary>
    /// Clears every cell owned by this piece, then re-adds its children at their rounded positions,
    /// so calling it after each move keeps the grid in step. Cells with y of 20 or more are skipped
    /// because they lie above the stored rows; x is not range-checked here, so the position must
    /// already be validated.
    /// </summary>
    public void UpdateGrid(Transform tetrisMinoTransform)
    {
        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                if (grid[j, i] != null && grid[j, i].parent == tetrisMinoTransform)
                {
                    grid[j, i] = null;
                }
            }
        }
        foreach (Transform block in tetrisMinoTransform)
        {
            Vector2 pos = FunctionLibrary.Round(block.position);

            if (pos.y < gridHeight)
            {
                grid[(int)pos.x, (int)pos.y] = block;
            }
        }
    }

    public void CheckFullRow()
    {
        StartCoroutine(CheckFullRowProcess());
    }

    IEnumerator CheckFullRowProcess()
    {
        // The gate stays closed for the whole pass, so a waiting spawn holds until the rows are
        // gone.
        spawnNextTetrisMino = false;
        // Rows are scanned bottom to top, so listRowDownIndex ends up in ascending order.
        for (int i = 0; i < gridHeight; ++i)
        {
            if (IsFullRowAt(i))
            {
                AudioManager.Instance.PlayLineClear();
                GetMinoInFullRow(i);
                listRowDownIndex.Add(i + 1);
                numberOfRowsIsCleard++;
            }
        }
        // The full-row blocks blink off and on twice, 0.05 s per step, before they are destroyed.
        if (numberOfRowsIsCleard != 0)
        {
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(false);
            }
            yield return new WaitForSeconds(.05f);
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(true);
            }
            yield return new WaitForSeconds(.05f);
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(false);
            }
            yield return new WaitForSeconds(.05f);
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                listMinoFullRow[i].SetActive(true);
            }
            yield return new WaitForSeconds(.05f);
            for (int i = 0; i < listMinoFullRow.Count; i++)
            {
                // DestroyImmediate drops the parents' childCount in the same frame, which the
                // empty-parent check below relies on.
                DestroyImmediate(listMinoFullRow[i]);
            }
            listMinoFullRow.Clear();
            // Objects whose blocks have all been cleared are destroyed, and the null entries are
            // then pruned from the list.
            for (int i = 0; i < listTetrisMinoClone.Count; i++)
            {
                if (listTetrisMinoClone[i].transform.childCount == 0)
                {
                    DestroyImmediate(listTetrisMinoClone[i]);
                }
            }
            listTetrisMinoClone.RemoveAll(item => item == null);

            // Shifts run from the highest cleared row downward. Example: clearing rows 2 and 5
            // stores 3 and 6; shifting from 6 moves rows 6 to 19 onto 5 and up, then shifting from
            // 3 moves rows 3 to 19 onto 2 and up, so each surviving row falls by the number of
            // cleared rows beneath it.
            for (int i = listRowDownIndex.Count - 1; i >= 0; i--)
            {
                MoveAllRowsDown(listRowDownIndex[i]);
            }
            listRowDownIndex.Clear();
            UpdateScore();
        }
        spawnNextTetrisMino = true;
    }

    /// <summary>
    /// Called only for a full row, so every grid entry read here is occupied.
    /// </summary>
    void GetMinoInFullRow(int y)
    {
        for (int i = 0; i < gridWidth; i++)
        {
            listMinoFullRow.Add(grid[i, y].gameObject);
        }
    }

    public void CheckSpawnNextTetrisMino()
    {
        StartCoroutine(CheckSpawnNextTetrisMinoProcess());
    }
    /// <summary>
    /// Polls every 0.1 s until the clearing pass reopens the gate, then spawns.
    /// </summary>
    IEnumerator CheckSpawnNextTetrisMinoProcess()
    {
        while (!spawnNextTetrisMino)
        {
            yield return new WaitForSeconds(0.1f);
        }
        SpawnNextTetrisMino();
    }
    /// <summary>
    /// Triggers the character reaction when any cell of row 15, five rows below the top, is
    /// occupied.
    /// </summary>
    public void CheckWarningAboveGrid()
    {
        for (int i = 0; i < gridWidth; i++)
        {
            if (grid[i, gridHeight - 5] != null)
            {
                GUIManager.Instance.BoyAction();
                break;
            }
        }
    }

    bool IsFullRowAt(int y)
    {
        for (int i = 0; i < gridWidth; i++)
        {
            if (grid[i, y] == null)
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Moves every row from y to the top down by one, both in the grid and on screen; row y - 1 is
    /// overwritten only where the row above holds a block.
    /// </summary>
    void MoveAllRowsDown(int y)
    {
        for (int i = y; i < gridHeight; ++i)
        {
            MoveRowDown(i);
        }
    }

    void MoveRowDown(int y)
    {
        for (int i = 0; i < gridWidth; ++i)
        {
            if (grid[i, y] != null)
            {
                grid[i, y - 1] = grid[i, y];
                grid[i, y] = null;
                grid[i, y - 1].position += new Vector3(0, -1, 0);
            }
        }
    }

    /// <summary>
    /// Adds the cleared rows to the line count; once it reaches SaveManager.goalTetris the goal is
    /// subtracted, keeping the excess, and the speed is raised. Example: goal 10 with 9 lines, then
    /// clearing 2 rows gives 11 and then 1.
    /// </summary>
    void UpdateScore()
    {
        if (numberOfRowsIsCleard > 0)
        {
            currentLines += numberOfRowsIsCleard;
            if (currentLines >= SaveManager.goalTetris)
            {
                currentLines = currentLines - SaveManager.goalTetris;
                UpgradeSpeed();
            }
            if (SaveManager.speed == gridWidth)
            {
                GUIManager.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
            }
            else
            {
                GUIManager.Instance.UpdateStatusGame("g o a l", currentLines + "/" + SaveManager.goalTetris);
            }
            // Each clear scores a base value plus a speed term, plus a level term while
            // levelMultiScore is below the level. Example: 2 rows at speed 3 and level 4 with
            // levelMultiScore 1 gives 300 + 2 * 75 + 3 * 50 = 600. Counts other than 1 to 4 add
            // nothing.
            if (numberOfRowsIsCleard == 1)
            {
                if (levelMultiScore < SaveManager.level)
                {
                    currentScore += scoreOneLine + (SaveManager.speed - 1) * 25 + (SaveManager.level - 1) * 25;
                    levelMultiScore += numberOfRowsIsCleard;
                }
                else
                {
                    currentScore += scoreOneLine + (SaveManager.speed - 1) * 25;
                }

            }
           
            if (numberOfRowsIsCleard == 2)
            {
                if (levelMultiScore < SaveManager.level)
                {
                    currentScore += scoreTwoLine + (SaveManager.speed - 1) * 75 + (SaveManager.level - 1) * 50;
                    levelMultiScore += numberOfRowsIsCleard;
                }
                else
                {
                    currentScore += scoreTwoLine + (SaveManager.speed - 1) * 75;
                }

            }
           
            if (numberOfRowsIsCleard == 3)
            {
                GUIManager.Instance.BoyAction();
                if (levelMultiScore < SaveManager.level)
                {
                    currentScore += scoreThreeLine + (SaveManager.speed - 1) * 175 + (SaveManager.level - 1) * 75;
                    levelMultiScore += numberOfRowsIsCleard;
                }
                else
                {
                    currentScore += scoreThreeLine + (SaveManager.speed - 1) * 175;
                }

            }
           
            if (numberOfRowsIsCleard == 4)
            {
                GUIManager.Instance.BoyAction();
                if (levelMultiScore < SaveManager.level)
                {
                    currentScore += scoreFourLine + (SaveManager.speed - 1) * 375 + (SaveManager.level - 1) * 100;
                    levelMultiScore += numberOfRowsIsCleard;
                }
                else
                {
                    currentScore += scoreFourLine + (SaveManager.speed - 1) * 375;
                }
            }
            GUIManager.Instance.UpdateScore(currentScore);
            numberOfRowsIsCleard = 0;
            // The saved high score is raised as soon as the running total passes it.
            if (currentScore > SaveManager.highScoreTetrisFive)
            {
                SaveManager.highScoreTetrisFive = currentScore;
                GUIManager.Instance.UpdateGUI();
            }
        }
    }

    /// <summary>
    /// Speed climbs by one per goal reached and stops at 10, the value the status treats as
    /// endless.
    /// </summary>
    void UpgradeSpeed()
    {
        if (SaveManager.speed < gridWidth)
        {

            GUIManager.Instance.BoyAction();
            SaveManager.speed++;
            SaveManager.ChangeGamesSetting();
            GUIManager.Instance.UpdateGUI();
            GUIManager.Instance.UpgradeSpeedNotification();
            AudioManager.Instance.GameWin();
        }

    }

    /// <summary>
    /// True when any block of the piece sits at y of 20 or more, above the top stored row; the
    /// piece checks this after landing to end the game.
    /// </summary>
    public bool CheckIsAboveGrid(TetrisFiveMino tetrisMino)
    {
        foreach (Transform block in tetrisMino.transform)
        {
            Vector2 pos = FunctionLibrary.Round(block.position);

            if (pos.y > gridHeight - 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stops any running clear or spawn coroutine first, then zeroes the score, the lines and the
    /// level bonus counter, and clears the grid and all tracked objects.
    /// </summary>
    public void FinishGame()
    {
        StopAllCoroutines();
        currentScore = 0;
        GUIManager.Instance.UpdateScore(0);
        currentLines = 0;
        levelMultiScore = 1;
        isPlaying = false;
        ResetGrid();
        GUIManager.Instance.UpdateStatusGame(string.Empty, string.Empty);
        GameManager.Instance.FinishGame();
    }

    void ResetGrid()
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
                Destroy(listTetrisMinoClone[i]);
            }

        }
        listTetrisMinoClone.Clear();
    }

  
    #region PlayerMove
    /// <summary>
    /// Positions outside the 10 by 20 area return null, so they read as empty to the caller.
    /// </summary>
    public Transform GetTransformAtGridPosition(Vector2 pos)
    {
        if (pos.y > gridHeight - 1 || pos.y < 0 || pos.x < 0 || pos.x >= gridWidth)
        {
            return null;
        }
        else
        {
            return grid[(int)pos.x, (int)pos.y];
        }
    }
    /// <summary>
    /// These input methods only set a status on the falling piece; its script acts on that status
    /// in its next Update. Each one does nothing when there is no falling piece.
    /// </summary>
    public void StartMoveRight()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisFiveMino>().tetrisMinoStatus = TetrisMinoStatus.MoveRight;
        }
    }

    public void StartMoveLeft()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisFiveMino>().tetrisMinoStatus = TetrisMinoStatus.MoveLeft;
        }
    }

    public void EndMoveHorizontal()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisFiveMino>().tetrisMinoStatus = TetrisMinoStatus.EndMoveHorizontal;
        }
    }

    public void StartMoveDown()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisFiveMino>().tetrisMinoStatus = TetrisMinoStatus.MoveDown;
        }
    }

    public void EndMoveDown()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisFiveMino>().tetrisMinoStatus = TetrisMinoStatus.EndMoveDown;
        }
    }

    public void Rotate()
    {
        if (nextTetrisMino)
        {
            nextTetrisMino.GetComponent<TetrisFiveMino>().tetrisMinoStatus = TetrisMinoStatus.Rotate;
        }
    }
    #endregion
}
