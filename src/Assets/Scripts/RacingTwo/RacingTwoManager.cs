/*
 * Runs a game on a 10-column, 4-row grid where the player's racer starts at row 2 and stacked
 * obstacles step down one row per tick. StartGame spawns the racer, two separators and the first
 * two obstacles, then starts MoveObstacles, which starts a new copy of itself each tick. Every
 * piece writes its child blocks into grid through UpdateGrid, and hits are found by looking up
 * obstacle blocks there. Each obstacle leaving the bottom scores and counts toward a goal of 50,
 * which raises speed or level; a hit costs one of four lives and either restarts the round or ends
 * the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RacingTwoManager : Singleton<RacingTwoManager>
{
    public GameObject racerPlayerPrefab;
    public GameObject seperatorPrefab;
    public GameObject destroyRacerEffectPrefab;
    public GameObject firstObstaclePrefab;

    /// <summary>
    /// Base prefabs, each with an Obstacle whose countInLevel gives how many copies go into the
    /// spawn pool at each level.
    /// </summary>
    public List<GameObject> listBaseObstaclePrefab;
    /// <summary>
    /// Weighted spawn pool: a prefab listed three times is three times as likely to be drawn.
    /// </summary>
    public List<GameObject> listObstaclesPrefab = new List<GameObject>();

    private const int gridWidth = 10;
    private const int gridHeight = 4;
    /// <summary>
    /// When the top of the last obstacle reaches this height, MoveObstacles spawns the next one.
    /// </summary>
    private const int girdMaxHeight = 20;
    /// <summary>
    /// Indexed [x, y], it holds the child block Transform in each cell; only rows 0 to 3 are
    /// tracked, so obstacle blocks higher up are not in it.
    /// </summary>
    private Transform[,] grid = new Transform[gridWidth, gridHeight];

    private GameObject racerPlayer;

    private int racerPlayerHealth = 4;

    private int currentScore;
    private const int goal = 50;
    private int crossedEnemies;
    private int scoreCrossing1Enemy = 100;

    private GameObject seperatorLeft;
    private GameObject seperatorRight;

    /// <summary>
    /// Live obstacles in spawn order: index 0 is the lowest and the last is the highest, because
    /// each new one is stacked on the previous.
    /// </summary>
    private List<GameObject> listObstacles = new List<GameObject>();

    /// <summary>
    /// Makes the pool build on the first StartGame after a finish, but not when StartGame reruns
    /// after a lost life.
    /// </summary>
    private bool generateListObstaclePrefab = true;
    /// <summary>
    /// Picks which one LevelUpSpeedUp raises next: true means speed, false means level.
    /// </summary>
    private bool levelIsUp = true;
    private float obstacleMoveTimer;

    IEnumerator courtine;
    bool moveFast = false;

    protected RacingTwoManager()
    {
    }

    public void StartGame()
    {
        if (generateListObstaclePrefab)
        {
            generateListObstaclePrefab = false;
            GenerateListObstaclePrefab();
        }

        Singleton<GUIManager>.Instance.BoyAction();

        Singleton<AudioManager>.Instance.GameStart();

        // Speed and level both at gridWidth (10) mean endless mode, shown without a goal counter.
        if (SaveManager.speed == gridWidth && SaveManager.level == gridWidth)
        {
            Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
        }
        else
        {
            Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", crossedEnemies + "/" + goal);
        }

        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(true);
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(racerPlayerHealth);

        obstacleMoveTimer = SaveManager.obstacleMoveTimer;

        SpawnRacerPlayer();
        SpawnSeperators();

        SpawnFirstObstacle();
        // The second obstacle goes on top of the first, because SpawnNexObstacle stacks on the
        // last list entry.
        SpawnNexObstacle();

        courtine = MoveObstacles();
        StartCoroutine(courtine);
    }

    void GenerateListObstaclePrefab()
    {
        listObstaclesPrefab.Clear();

        for (int l = 0; l < listBaseObstaclePrefab.Count; l++)
        {
            Obstacle o = listBaseObstaclePrefab[l].GetComponent<Obstacle>();

            // SaveManager.level counts from 1 here, so level 1 reads countInLevel[0], and the
            // level must lie within that array.
            for (int i = 0; i < o.countInLevel[SaveManager.level - 1]; i++)
            {
                listObstaclesPrefab.Add(listBaseObstaclePrefab[l]);
            }
        }
    }

    void SpawnRacerPlayer()
    {
        racerPlayer = Instantiate(racerPlayerPrefab, new Vector3(4f, 2f, 0f), Quaternion.identity);

        UpdateGrid(racerPlayer.transform);
    }

    void SpawnSeperators()
    {
        seperatorLeft = Instantiate(seperatorPrefab, Vector3.zero, Quaternion.identity);
        seperatorRight = Instantiate(seperatorPrefab, new Vector3(9f, 0f, 0f), Quaternion.identity);

        UpdateGrid(seperatorLeft.transform);
        UpdateGrid(seperatorRight.transform);
    }

    void SpawnFirstObstacle()
    {
        GameObject newObstacle = Instantiate(firstObstaclePrefab, Vector3.zero, Quaternion.identity);

        listObstacles.Add(newObstacle);
        UpdateGrid(newObstacle.transform);
    }

    void SpawnNexObstacle()
    {
        //get last enemy obstacle
        Obstacle previousObstacle = listObstacles[listObstacles.Count - 1].GetComponent<Obstacle>();

        // The new obstacle sits directly above the last one: at y 0 with height 6, the next starts
        // at y 6.
        Vector3 spawnPos = new Vector3(0f, previousObstacle.transform.position.y + previousObstacle.height, 0f);
        int ramdomIndex = Random.Range(0, listObstaclesPrefab.Count);
        Obstacle currentObstacle = listObstaclesPrefab[ramdomIndex].GetComponent<Obstacle>();

        //check enemy duplicate
        int currentRight = previousObstacle.rightPos - currentObstacle.leftPos;
        int currentLeft = currentObstacle.rightPos - previousObstacle.leftPos;

        // Draws again until the candidate's type differs from the previous one, its index differs
        // from the previous id, and both rightPos-minus-leftPos gaps are at least 4; previous
        // rightPos 7 and leftPos 1 with candidate leftPos 2 and rightPos 8 give 5 and 7, which
        // pass. The pool must hold such a candidate, since the loop ends only when one is drawn.
        while (currentRight < 4 || currentLeft < 4 || ramdomIndex == previousObstacle.id || currentObstacle.type == previousObstacle.type)
        {
            ramdomIndex = Random.Range(0, listObstaclesPrefab.Count);
            currentObstacle = listObstaclesPrefab[ramdomIndex].GetComponent<Obstacle>();

            currentRight = previousObstacle.rightPos - currentObstacle.leftPos;
            currentLeft = currentObstacle.rightPos - previousObstacle.leftPos;
        }

        GameObject newObstacle = Instantiate(listObstaclesPrefab[ramdomIndex], spawnPos, Quaternion.identity);

        listObstacles.Add(newObstacle);
        UpdateGrid(newObstacle.transform);
    }

    IEnumerator MoveObstacles()
    {
        // The wait uses obstacleMoveTimer as read when this tick starts, so a new timer applies
        // from the next tick.
        yield return new WaitForSeconds(obstacleMoveTimer);

        bool isCollision = false;

        // Each obstacle moves down one row and is checked against the racer before its new cells
        // are written to grid.
        for (int i = 0; i < listObstacles.Count; i++)
        {
            //move obj
            listObstacles[i].transform.position += new Vector3(0f, -1f, 0);

            //check collision
            if (CheckCollision(listObstacles[i].GetComponent<Obstacle>()))
            {
                //move same as player
                for (int o = i + 1; o < listObstacles.Count; o++)
                {
                    // Obstacles above the one that hit still move down, so the stack stays in one
                    // piece while the crash plays.
                    listObstacles[o].transform.position += new Vector3(0f, -1f, 0);
                }

                isCollision = true;
                RacerPlayerIsDestroy();
                break;
            }

            UpdateGrid(listObstacles[i].transform);
        }

        if (isCollision)
        {
            // Ends the tick chain; RacerPlayerIsDestroyProcess decides what runs next.
            yield break;
        }

        // The lowest obstacle is removed once its y equals minus its height, for example y -6 for
        // height 6.
        if (listObstacles[0].transform.position.y == -listObstacles[0].GetComponent<Obstacle>().height)
        {
            DestroyImmediate(listObstacles[0]);
            listObstacles.RemoveAt(0);
            UpdateScore();
            // Reaching 50 resets the counter to 0 and raises level or speed.
            crossedEnemies++;

            if (crossedEnemies >= goal)
            {
                //Reset goal
                crossedEnemies = 0;
                LevelUpSpeedUp();
            }

            if (SaveManager.speed == gridWidth && SaveManager.level == gridWidth)
            {
                Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
            }
            else
            {
                Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", crossedEnemies + "/" + goal);
            }
        }

        //spawn obstacles
        if (listObstacles[listObstacles.Count - 1].transform.position.y + listObstacles[listObstacles.Count - 1].GetComponent<Obstacle>().height == girdMaxHeight)
        {
            // Spawns only when the top of the last obstacle equals girdMaxHeight exactly; after a
            // spawn the new top is height rows higher, so this repeats once per obstacle height of
            // travel.
            SpawnNexObstacle();
        }

        // Each tick starts a fresh coroutine instead of looping, and StopAllCoroutines in
        // FinishGame ends the chain.
        courtine = MoveObstacles();
        StartCoroutine(courtine);
    }

    bool CheckCollision(Obstacle obstacle)
    {
        //check object's last position
        for (int i = 0; i < obstacle.lastDots.Count; i++)
        {
            // Looks up each cell in the obstacle's lastDots, and a cell holding a child of the
            // racer counts as a hit.
            Transform transform = GetTransformAtGridPosition(new Vector2(obstacle.lastDots[i].position.x, obstacle.lastDots[i].position.y));
            if (transform != null && transform.parent == racerPlayer.transform)
            {
                return true;
            }
        }

        return false;
    }

    void UpdateScore()
    {
        // Each obstacle gives 100 + (speed-1)*50 + (level-1)*10 points; speed 3 and level 2 give
        // 100 + 100 + 10 = 210.
        currentScore += scoreCrossing1Enemy + (SaveManager.speed - 1) * goal + (SaveManager.level - 1) * gridWidth;
        Singleton<GUIManager>.Instance.UpdateScore(currentScore);

        if (currentScore > SaveManager.highScoreRacingTwo)
        {
            SaveManager.highScoreRacingTwo = currentScore;
            Singleton<GUIManager>.Instance.UpdateGUI();
        }
    }

    public void RacerPlayerIsDestroy()
    {
        StartCoroutine(RacerPlayerIsDestroyProcess());
    }

    IEnumerator RacerPlayerIsDestroyProcess()
    {
        Singleton<AudioManager>.Instance.PlayExpolosionPLayer();

        ShowDestroyRacerEffect(racerPlayer.transform.position);
        Destroy(racerPlayer);

        // The wait matches the 1.2 s lifetime of the explosion effect before lives are updated.
        yield return new WaitForSeconds(1.2f);

        racerPlayerHealth--;
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(racerPlayerHealth);

        if (racerPlayerHealth == 0)
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            Singleton<GUIManager>.Instance.ShowFinishMenu();
            FinishGame();
        }
        else
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            // Score and goal progress carry over after a lost life, since only FinishGame resets
            // them; the round restarts by passing StartGame to
            // FunctionLibrary.CallAfterShowGridEnd.
            ResetAllObj();

            StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
        }
    }

    void ShowDestroyRacerEffect(Vector2 pos)
    {
        GameObject destroyRacerEffect = Instantiate(destroyRacerEffectPrefab, pos, Quaternion.identity);
        Destroy(destroyRacerEffect, 1.2f);
    }

    public void FinishGame()
    {
        // Stops the obstacle tick chain and any pending destroy process before state is reset.
        StopAllCoroutines();

        currentScore = 0;
        Singleton<GUIManager>.Instance.UpdateScore(0);
        crossedEnemies = 0;

        Singleton<GUIManager>.Instance.UpdateStatusGame(string.Empty, string.Empty);

        racerPlayerHealth = 4;
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(false);

        ResetAllObj();
        Singleton<GameManager>.Instance.FinishGame();
        generateListObstaclePrefab = true;
    }

    void ResetAllObj()
    {
        //reset grid
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                grid[x, y] = null;
            }
        }

        //reset all obj
        if (racerPlayer != null)
        {
            Destroy(racerPlayer);
        }

        if (seperatorLeft != null)
        {
            Destroy(seperatorLeft);
        }
        if (seperatorRight != null)
        {
            Destroy(seperatorRight);
        }

        for (int i = 0; i < listObstacles.Count; i++)
        {
            if (listObstacles[i] != null)
            {
                Destroy(listObstacles[i]);
            }
        }

        listObstacles.Clear();

        Singleton<AudioManager>.Instance.StopHighSpeed();
    }

    /// <summary>
    /// Starting from speed 3, level 2 with levelIsUp true, speed becomes 4 and the flag false; the
    /// next goal raises level to 3 and sets the flag true, so the two alternate. When one is at 10
    /// the other is raised instead, and when both are at 10 nothing changes.
    /// </summary>
    void LevelUpSpeedUp()
    {
        if (!levelIsUp)
        {
            if (SaveManager.level == gridWidth)
            {
                if (SaveManager.speed == gridWidth)
                {//endless
                    //Do nothing
                }
                else //speed < gridWidth && level == gridWidth
                {
                    Singleton<GUIManager>.Instance.BoyAction();
                    SaveManager.speed++;
                    Singleton<GUIManager>.Instance.UpgradeSpeedNotification();
                    Singleton<AudioManager>.Instance.GameWin();

                    // With level at its cap the flag stays false, so later goals keep raising
                    // speed.
                    levelIsUp = false;
                }
            }
            else //tang level truoc
            {
                Singleton<GUIManager>.Instance.BoyAction();
                SaveManager.level++;
                Singleton<GUIManager>.Instance.UpgradeLevelNotification();
                Singleton<AudioManager>.Instance.GameWin();

                levelIsUp = true;
                // Raising the level rebuilds the pool, because countInLevel is read per level.
                GenerateListObstaclePrefab();
            }
        }
        else //tang speed truoc
        {
            if (SaveManager.speed == gridWidth)//speed = gridWidth
            {
                if (SaveManager.level == gridWidth)
                {//endless
                    //Do nothing 
                }
                else //level < gridWidth && speed == gridWidth
                {
                    Singleton<GUIManager>.Instance.BoyAction();
                    SaveManager.level++;
                    Singleton<GUIManager>.Instance.UpgradeLevelNotification();
                    Singleton<AudioManager>.Instance.GameWin();
                    GenerateListObstaclePrefab();
                }

                levelIsUp = false;
            }
            else //tang speed truõc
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

        // While fast mode is held its timer is kept, and EndMoveEnemiesFast later restores the
        // normal timer.
        if (!moveFast)
        {
            obstacleMoveTimer = SaveManager.obstacleMoveTimer;
        }
    }

    /// <summary>
    /// Clears every cell owned by a child of _transform, then writes each child at its rounded
    /// position; children outside rows 0 to 3 are left out, and each child's x must lie in 0 to 9.
    /// </summary>
    public void UpdateGrid(Transform _transform)
    {
        //Cập nhật lại grid
        //Dât gia tri 0 trước
        int i = 0;
        while (i < gridHeight)
        {
            int j = 0;
            while (j < gridWidth)
            {
                if (grid[j, i] != null)
                {
                    if (grid[j, i].parent == _transform)
                    {
                        grid[j, i] = null;
                    }
                }
                j++;
            }
            i++;
        }

        foreach (Transform transform in _transform)
        {
            Vector2 transformPos = FunctionLibrary.Round(transform.position);
            if (transformPos.y >= 0 && transformPos.y < gridHeight)
            {
                grid[(int)transformPos.x, (int)transformPos.y] = transform;
            }
        }
    }

    public Transform GetTransformAtGridPosition(Vector2 pos)
    {
        // Rows outside 0 to 3 read as empty, while x must lie in 0 to 9 to index the array.
        if (pos.y > gridHeight - 1 || pos.y < 0)
        {
            return null;
        }
        return grid[(int)pos.x, (int)pos.y];
    }

    /// <summary>
    /// Same lookup, but a cell filled by a child of _transform reads as empty, so a piece does not
    /// block itself.
    /// </summary>
    public Transform GetTransformAtGridPosition(Vector2 pos, Transform _transform)
    {
        if (pos.y > gridHeight - 1 || pos.y < 0)
        {
            return null;
        }

        if (grid[(int)pos.x, (int)pos.y] != null)
        {
            if (grid[(int)pos.x, (int)pos.y].parent == _transform)
            {
                return null;
            }
        }

        return grid[(int)pos.x, (int)pos.y];
    }

    public void StartMoveRight()
    {
        // The racer may already be destroyed between lives, so input does nothing until a new one
        // spawns.
        if (racerPlayer)
        {
            racerPlayer.GetComponent<RacerTwoController>().racerStatus = RacerStatus.MoveRight;
        }
    }

    public void StartMoveLeft()
    {
        if (racerPlayer)
        {
            racerPlayer.GetComponent<RacerTwoController>().racerStatus = RacerStatus.MoveLeft;
        }
    }

    public void EndMove()
    {
        if (racerPlayer)
        {
            racerPlayer.GetComponent<RacerTwoController>().racerStatus = RacerStatus.Idle;
        }
    }

    public void StartMoveEnemiesFast()
    {
        moveFast = true;
        obstacleMoveTimer = SaveManager.obstacleMoveFastTimer;

        Singleton<AudioManager>.Instance.PlayHighSpeed();
    }

    public void EndMoveEnemiesFast()
    {
        moveFast = false;
        obstacleMoveTimer = SaveManager.obstacleMoveTimer;

        Singleton<AudioManager>.Instance.StopHighSpeed();
    }
}
