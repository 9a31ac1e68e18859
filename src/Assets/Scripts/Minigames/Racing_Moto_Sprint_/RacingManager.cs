/*
 * Runs a lane-dodging race: StartGame spawns the player, two columns of road separators and five
 * enemies, then two coroutines move separators and enemies down one unit per timer tick. Racer
 * cells are mirrored into a shared 8 by 4 grid of child transforms, which both this class and the
 * player's controller query to detect collisions. A collision clears isPlaying, ending both loops,
 * and starts a destroy sequence that costs one of four lives and either restarts through StartGame
 * or ends the session. Every fiftieth enemy passed raises speed or level in SaveManager, which
 * supplies the move timers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RacingManager : Singleton<RacingManager>
{
    protected RacingManager()
    {
    }

    /// <summary>
    /// The grid holds the child transform in each cell, indexed [x, y]; a cell is cleared when
    /// UpdateGrid next runs for that child's parent.
    /// </summary>
    private const int gridWidth = 8;
    private const int gridHeight = 4;
    private Transform[,] grid = new Transform[gridWidth, gridHeight];

    public GameObject racerPlayerPrefab;
    public GameObject racerEnemyPrefab;
    public GameObject separatorPrefab;

    private GameObject racerPlayer;

    private List<GameObject> listSparatorsLeft = new List<GameObject>();
    private List<GameObject> listSparatorsRight = new List<GameObject>();

    const int SeperatorsMaxCount = 12;

    private List<GameObject> racerEnemies = new List<GameObject>();

    const int RacerEnemiesMaxCount = 5;

    private float seperatorsMoveTimer;
    private float racerEnemyMoveTimer;

    private int currentScore;
    private int scoreCrossing1Enemy = 100;

    private const int goal = 50;
    private int crossedEnemies = 0;

    /// <summary>
    /// Lives left in the session; StartGame does not reset it, so it carries across restarts after
    /// a crash and only FinishGame sets it back to 4.
    /// </summary>
    private int racerPlayerHealth = 4;

    public bool isPlaying;
    public GameObject destroyRacerEffectPrefab;

    private bool moveFast;

    /// <summary>
    /// The two lane x positions; enemies are placed on exactly one of them and the player
    /// controller keeps its x between them.
    /// </summary>
    public int leftPosRacer = 3;
    public int rightPosRacer = 6;

    /// <summary>
    /// Chooses whether LevelUpSpeedUp raises speed or level next; starting true makes the first
    /// raise go to speed. FinishGame does not reset it, so the alternation carries into the next
    /// game.
    /// </summary>
    private bool levelIsUp = true;

    public void StartGame()
    {
        Singleton<GUIManager>.Instance.BoyAction();
        Singleton<AudioManager>.Instance.GameStart();

        // Must be set before the coroutines start, since both loops exit as soon as they see it
        // false.
        isPlaying = true;

        // With speed and level both at 10 there is no further goal, so the status shows endless
        // instead of progress.
        if (SaveManager.speed == 10 && SaveManager.level == 10)
        {
            Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
        }
        else
        {
            Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", crossedEnemies + "/" + goal);
        }

        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(true);
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(racerPlayerHealth);

        // Timers come from SaveManager, so a restart uses the normal timers for the current
        // settings even if fast mode was on.
        seperatorsMoveTimer = SaveManager.seperatorsMoveTimer;
        racerEnemyMoveTimer = SaveManager.racerEnemyMoveTimer;

        SpawnRacerPlayer();
        UpdateGrid(racerPlayer.transform);
        SpawnSeparators();
        SpawnRacerEnemies();
    }

    void SpawnRacerPlayer()
    {
        racerPlayer = Instantiate(racerPlayerPrefab, new Vector3(3, 2, 0), Quaternion.identity);
    }

    /// <summary>
    /// Six separators per side sit at y 0, 4, ..., 20 on x 0 and x 9, a 24-unit column that the
    /// move loop wraps.
    /// </summary>
    void SpawnSeparators()
    {
        int spacer = 0;
        for (int i = 0; i < 6; i++)
        {
            listSparatorsLeft.Add(Instantiate(separatorPrefab, new Vector3(0, spacer), Quaternion.identity));
            spacer += 4;
        }

        spacer = 0;
        for (int i = 0; i < 6; i++)
        {
            listSparatorsRight.Add(Instantiate(separatorPrefab, new Vector3(9, spacer), Quaternion.identity));
            spacer += 4;
        }

        StartCoroutine(MoveSeperators());
    }

    IEnumerator MoveSeperators()
    {
        while (true)
        {
            if (!isPlaying)
            {
                break;
            }

            // The timer is read on every pass, so a change from fast mode or a level-up applies
            // from the next wait.
            yield return new WaitForSeconds(seperatorsMoveTimer);

            for (int i = 0; i < listSparatorsLeft.Count; i++)
            {
                listSparatorsLeft[i].transform.position += new Vector3(0, -1, 0);

                listSparatorsRight[i].transform.position += new Vector3(0, -1, 0);

                // Only the left separator's y is tested; left and right at the same index start
                // and move together, so both wrap by 24, from -4 back to 20, keeping the 4-unit
                // spacing.
                if ((int)listSparatorsLeft[i].transform.position.y == -4)
                {
                    listSparatorsLeft[i].transform.position += new Vector3(0, 24);

                    listSparatorsRight[i].transform.position += new Vector3(0, 24);
                }
            }
        }
    }

    void SpawnRacerEnemies()
    {
        // All five start at (3, 22); enemy 0 stays there and each later one is placed behind its
        // predecessor, so the chain spreads upward from y 22.
        for (int i = 0; i < 5; i++)
        {
            racerEnemies.Add(Instantiate(racerEnemyPrefab, new Vector3(3, 22), Quaternion.identity));
        }

        for (int i = 1; i < racerEnemies.Count; i++)
        {
            RePositionRacerEnemy(i);
        }

        StartCoroutine(MoveRacerEnemies());
    }

    IEnumerator MoveRacerEnemies()
    {
        int index = -1;

        while (true)
        {
            if (!isPlaying)
            {
                break;
            }

            yield return new WaitForSeconds(racerEnemyMoveTimer);

            for (int i = 0; i < racerEnemies.Count; i++)
            {
                racerEnemies[i].transform.position += new Vector3(0, -1, 0);

                // Enemies enter the grid only below y 6; a filled cell two rows below the enemy in
                // its column counts as hitting the player, otherwise the enemy's cells are
                // registered.
                if ((int)racerEnemies[i].transform.position.y < 6)
                {
                    if (GetTransformAtGridPosition(new Vector2(racerEnemies[i].transform.position.x, racerEnemies[i].transform.position.y - 2)) != null)
                    {
                        isPlaying = false;
                        RacerPlayerIsDestroy();
                    }
                    else
                    {
                        UpdateGrid(racerEnemies[i].transform);
                    }
                }

                // An enemy at y -2 has passed the player; if two reach it in the same tick only
                // the later index is kept.
                if ((int)racerEnemies[i].transform.position.y == -2)
                {
                    index = i;
                }
            }

            // The passed enemy is moved behind its predecessor, then score and goal progress are
            // updated, raising speed or level at 50.
            if (index != -1)
            {
                RePositionRacerEnemy(index);
                index = -1;
                UpdateScore();
                crossedEnemies++;
                if (crossedEnemies >= goal)
                {
                    crossedEnemies = 0;
                    LevelUpSpeedUp();
                }

                if (SaveManager.speed == 10 && SaveManager.level == 10)
                {
                    Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
                }
                else
                {
                    Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", crossedEnemies + "/" + goal);
                }
            }
        }
    }

    private void RePositionRacerEnemy(int indexRacerEnemy)
    {
        int indexPrevious;
        // The predecessor wraps from 0 to 4, tying the chain to exactly five enemies.
        if (indexRacerEnemy == 0)
        {
            indexPrevious = 4;
        }
        else
        {
            indexPrevious = indexRacerEnemy - 1;
        }

        int tmpLeftOrRight;
        int randomIntLvl3 = Random.Range(0, 100);
        // For levels 2 to 10 the new enemy is forced into the lane opposite its predecessor with
        // probability 45 + 5 × level percent, e.g. 70% at level 5; otherwise, including level 1,
        // the lane is a coin flip.
        if ((SaveManager.level == 2 && randomIntLvl3 < 55) || (SaveManager.level == 3 && randomIntLvl3 < 60) || (SaveManager.level == 4 && randomIntLvl3 < 65) || (SaveManager.level == 5 && randomIntLvl3 < 70) || (SaveManager.level == 6 && randomIntLvl3 < 75) || (SaveManager.level == 7 && randomIntLvl3 < 80) || (SaveManager.level == 8 && randomIntLvl3 < 85) || (SaveManager.level == 9 && randomIntLvl3 < 90) || (SaveManager.level == 10 && randomIntLvl3 < 95))
        {
            if ((int)racerEnemies[indexPrevious].transform.position.x == leftPosRacer)
            {
                tmpLeftOrRight = rightPosRacer;
            }
            else
            {
                tmpLeftOrRight = leftPosRacer;
            }
        }
        else
        {
            int randomInt = Random.Range(0, 2);
            if (randomInt == 0)
            {
                tmpLeftOrRight = leftPosRacer;
            }
            else
            {
                tmpLeftOrRight = rightPosRacer;
            }
        }

        // Random.Range with ints excludes the upper bound: the same lane gives a gap of 5 to 10
        // rows, the opposite lane 9 to 10. E.g. predecessor at x 3, y 20, new lane 6: y becomes 29
        // or 30.
        int tmp;
        if (tmpLeftOrRight == (int)racerEnemies[indexPrevious].transform.position.x)
        {
            tmp = Random.Range(5, 11);
        }
        else
        {
            tmp = Random.Range(9, 11);
        }

        racerEnemies[indexRacerEnemy].transform.position = new Vector3(tmpLeftOrRight, racerEnemies[indexPrevious].transform.position.y + tmp);
    }

    public void UpdateGrid(Transform racer)
    {
        // First removes every cell whose transform's parent is this racer, so a moved racer leaves
        // no stale cells behind.
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                if (grid[x, y] != null)
                {
                    if (grid[x, y].parent == racer)
                        grid[x, y] = null;
                }
            }
        }

        // Then writes each child at its rounded position; rows outside 0 to 3 are skipped, but x
        // is used as given and must stay within 0 to 7.
        foreach (Transform child in racer)
        {
            Vector2 v = FunctionLibrary.Round(child.position);

            if (v.y >= 0 && v.y < gridHeight)
            {
                grid[(int)v.x, (int)v.y] = child;
            }
        }
    }

    public Transform GetTransformAtGridPosition(Vector2 pos)
    {
        // Rows outside the grid read as empty, so callers can probe above or below it; x is not
        // range-checked.
        if (pos.y > gridHeight - 1 || pos.y < 0)
            return null;

        else
            return grid[(int)pos.x, (int)pos.y];
    }

    void UpdateScore()
    {
        // Each passed enemy is worth 100 + 50 × (speed − 1) + 10 × (level − 1); at speed 3, level
        // 2 that is 100 + 100 + 10 = 210.
        currentScore += scoreCrossing1Enemy + (SaveManager.speed - 1) * goal + (SaveManager.level - 1) * 10;
        Singleton<GUIManager>.Instance.UpdateScore(currentScore);

        if (currentScore > SaveManager.highScoreRacing)
        {
            SaveManager.highScoreRacing = currentScore;

            Singleton<GUIManager>.Instance.UpdateGUI();
        }
    }

    public void RacerPlayerIsDestroy()
    {
        StartCoroutine(RacerPlayerIsDestroyProcess());
    }

    private IEnumerator RacerPlayerIsDestroyProcess()
    {
        Singleton<AudioManager>.Instance.PlayExpolosionPLayer();

        ShowDestroyRacerEffect(racerPlayer.transform.position);

        Destroy(racerPlayer);

        // The wait matches the 1.2 s lifetime of the explosion effect before lives and the board
        // change.
        yield return new WaitForSeconds(1.2f);

        racerPlayerHealth--;
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(racerPlayerHealth);

        // At zero lives the session ends; otherwise the board is cleared and StartGame runs again
        // through the grid-end helper, keeping score, goal progress and remaining lives.
        if (racerPlayerHealth == 0)
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            Singleton<GUIManager>.Instance.ShowFinishMenu();
            FinishGame();
        }
        else
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            ResetAllObj();
            StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
        }
    }

    void ShowDestroyRacerEffect(Vector2 pos)
    {
        GameObject go = Instantiate(destroyRacerEffectPrefab, pos, Quaternion.identity);
        Destroy(go, 1.2f);
    }

    public void FinishGame()
    {
        // Stops the move loops and any pending destroy sequence before the session counters are
        // reset.
        StopAllCoroutines();

        currentScore = 0;
        Singleton<GUIManager>.Instance.UpdateScore(0);

        crossedEnemies = 0;
        Singleton<GUIManager>.Instance.UpdateStatusGame(string.Empty, string.Empty);

        racerPlayerHealth = 4;
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(false);

        isPlaying = false;

        ResetAllObj();

        Singleton<GameManager>.Instance.FinishGame();
    }

    /// <summary>
    /// Empties the grid and destroys and forgets every spawned object, so the spawn methods can
    /// refill the lists from scratch.
    /// </summary>
    private void ResetAllObj()
    {
        for (int i = 0; i < gridHeight; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                grid[j, i] = null;
            }
        }

        if (racerPlayer != null)
        {
            Destroy(racerPlayer);
        }

        for (int i = 0; i < racerEnemies.Count; i++)
        {
            if (racerEnemies[i] != null)
            {
                Destroy(racerEnemies[i]);
            }
        }

        racerEnemies.Clear();

        foreach (GameObject racerEnemy in listSparatorsLeft)
        {
            if (racerEnemy != null)
            {
                Destroy(racerEnemy);
            }
        }

        listSparatorsLeft.Clear();

        foreach (GameObject racerEnemy in listSparatorsRight)
        {
            if (racerEnemy != null)
            {
                Destroy(racerEnemy);
            }
        }

        listSparatorsRight.Clear();

        Singleton<AudioManager>.Instance.StopHighSpeed();
    }

    /// <summary>
    /// Raises alternate speed, level, speed, and so on. Once level is 10 the first branch keeps
    /// raising speed each call; once speed is 10 the second branch raises level and hands over to
    /// the first, which raises level again, so level then rises every call. With both at 10 nothing
    /// is raised.
    /// </summary>
    void LevelUpSpeedUp()
    {
        if (!levelIsUp)
        {
            if (SaveManager.level == 10)
            {
                if (SaveManager.speed == 10)
                {
                }
                else
                {
                    Singleton<GUIManager>.Instance.BoyAction();
                    SaveManager.speed++;
                    Singleton<GUIManager>.Instance.UpgradeSpeedNotification();
                    Singleton<AudioManager>.Instance.GameWin();
                    levelIsUp = false;
                }
            }
            else
            {
                Singleton<GUIManager>.Instance.BoyAction();
                SaveManager.level++;
                Singleton<GUIManager>.Instance.UpgradeLevelNotification();
                Singleton<AudioManager>.Instance.GameWin();
                levelIsUp = true;
            }
        }
        else
        {
            if (SaveManager.speed == 10)
            {
                if (SaveManager.level == 10)
                {
                }
                else
                {
                    Singleton<GUIManager>.Instance.BoyAction();
                    SaveManager.level++;
                    Singleton<GUIManager>.Instance.UpgradeLevelNotification();
                    Singleton<AudioManager>.Instance.GameWin();
                }
                levelIsUp = false;
            }
            else
            {
                Singleton<GUIManager>.Instance.BoyAction();
                SaveManager.speed++;
                Singleton<GUIManager>.Instance.UpgradeSpeedNotification();
                Singleton<AudioManager>.Instance.GameWin();
                levelIsUp = false;
            }
        }

        SaveManager.ChangeGamesSetting();
        Singleton<GUIManager>.Instance.UpdateGUI();

        // In fast mode the new normal timers are only picked up when EndMoveEnemiesFast runs.
        if (!moveFast)
        {
            seperatorsMoveTimer = SaveManager.seperatorsMoveTimer;
            racerEnemyMoveTimer = SaveManager.racerEnemyMoveTimer;
        }
    }

    public void StartMoveRight()
    {
        // The Unity object test is false before spawn and after Destroy, so button input between
        // lives is ignored; the controller keeps stepping every frame until EndMove sets Idle.
        if (racerPlayer)
        {
            racerPlayer.GetComponent<RacerController>().racerStatus = RacerStatus.MoveRight;
        }
    }

    public void StartMoveLeft()
    {
        if (racerPlayer)
        {
            racerPlayer.GetComponent<RacerController>().racerStatus = RacerStatus.MoveLeft;
        }
    }

    public void EndMove()
    {
        if (racerPlayer)
        {
            racerPlayer.GetComponent<RacerController>().racerStatus = RacerStatus.Idle;
        }
    }

    public void StartMoveEnemiesFast()
    {
        moveFast = true;
        // Takes effect from the next wait in each move loop, since a wait already running keeps
        // its old length.
        seperatorsMoveTimer = SaveManager.seperatorsMoveFastTimer;
        racerEnemyMoveTimer = SaveManager.racerEnemyMoveFastTimer;
        Singleton<AudioManager>.Instance.PlayHighSpeed();
    }

    public void EndMoveEnemiesFast()
    {
        moveFast = false;
        seperatorsMoveTimer = SaveManager.seperatorsMoveTimer;
        racerEnemyMoveTimer = SaveManager.racerEnemyMoveTimer;
        Singleton<AudioManager>.Instance.StopHighSpeed();
    }
}
