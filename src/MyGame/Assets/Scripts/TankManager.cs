/*
 * Runs a grid-based tank round: it spawns the player and up to four enemy tanks at a time, records
 * every tank block and bullet in two 10×20 grids, and resolves bullet hits against those grids.
 * Spawns and respawns go through delayed coroutines that raise a scheduled-spawn counter, while
 * kills raise a defeat counter; the 50th kill switches the round to a boss fight with a
 * horizontally moving player tank. Beating the boss raises level or speed and restarts through
 * StartGame, losing a life resets the grids and resumes from the kill count, and losing the last
 * life ends through FinishGame. Input methods only set status fields on the current player
 * controller, while controllers share the grid and position slots through the public query and
 * update methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TankManager : Singleton<TankManager>
{
    /// <summary>
    /// Grid size in cells; positions are rounded world coordinates, so x runs 0–9 and y 0–19.
    /// gridWidth also serves as the highest level and speed in LevelSpeedUp.
    /// </summary>
    private const int gridWidth = 10;
    private const int gridHeight = 20;

    private int currentScore;

    public GameObject tankPlayerPrefab;
    public GameObject tankEnemyPrefab;
    public GameObject tankEnemyBossPrefab;
    public GameObject tankPlayerHorizontalPrefab;
    public GameObject destroyTankEffectPrefab;
    public GameObject destroyTankBossEffectPrefab;

    private GameObject tankPlayer;
    private GameObject tankEnemy1;
    private GameObject tankEnemy2;
    private GameObject tankEnemy3;
    private GameObject tankEnemy4;
    private GameObject tankEnemyBoss;
    private GameObject tankPlayerHorizontal;

    /// <summary>
    /// Occupancy map of tank blocks: each cell holds the child transform covering it, and a tank
    /// owns a cell when that child's parent is the tank's root transform.
    /// </summary>
    private Transform[,] grid = new Transform[gridWidth, gridHeight];
    /// <summary>
    /// Bullet map, one transform per cell, kept apart from grid so bullets never count as tank
    /// blocks.
    /// </summary>
    private Transform[,] gridBullet = new Transform[gridWidth, gridHeight];

    /// <summary>
    /// Kills needed before the boss appears; it also caps scheduled enemy spawns and scales the
    /// score bonus.
    /// </summary>
    private const int goal = 50;
    /// <summary>
    /// Counts spawns scheduled, not finished: each spawn coroutine raises it before its delay.
    /// </summary>
    private int numberEnemiesIsSpawn;
    private int numberEnemiesIsDefeat;

    [HideInInspector] public bool isFightWithBoss;
    private int enemyHP;
    /// <summary>
    /// Chooses what the next win raises: false raises level, true raises speed; see LevelSpeedUp.
    /// </summary>
    private bool levelIsUp;

    /// <summary>
    /// Last rounded position per slot: index 0 is the player and 1–4 are enemies 1–4; (-2,-2) marks
    /// an empty slot.
    /// </summary>
    private Vector2[] arrayTankPos = new Vector2[] { new Vector2(-2, -2), new Vector2(-2, -2), new Vector2(-2, -2), new Vector2(-2, -2), new Vector2(-2, -2) };

    /// <summary>
    /// Six enemy spawn cells, four near the corners and two at mid height on the side columns.
    /// </summary>
    private Vector2[] SpawnPointEnemy = new Vector2[] { new Vector2(1, 1), new Vector2(8, 1), new Vector2(8, 18), new Vector2(1, 18), new Vector2(1, 9), new Vector2(8, 9) };

    public int scoreDestroy1Tank = 100;

    public float minBulletSpawnTimer = 1f;
    public float maxBulletSpawnTimer = 3f;

    /// <summary>
    /// Lives left; only FinishGame restores it to 4, so it carries across levels.
    /// </summary>
    private int tankPlayerHealth = 4;

    /// <summary>
    /// Set false when a player tank or the boss is destroyed, and back to true by StartGame.
    /// </summary>
    [HideInInspector] public bool moveBullet = true;

    /// <summary>
    /// Protected so other classes cannot create the manager with new.
    /// </summary>
    protected TankManager() { }

    public void StartGame()
    {
        GUIManager.Instance.BoyAction();
        AudioManager.Instance.GameStart();

        moveBullet = true;
        isFightWithBoss = false;

        GUIManager.Instance.UpdateStatusGame("g o a l", numberEnemiesIsDefeat + "/" + goal);
        GUIManager.Instance.ChangeStatePlayerHealth(true);
        GUIManager.Instance.UpdatePlayerHealth(tankPlayerHealth);

        SpawnTankPlayer();

        // At most four enemies are scheduled at once; near the goal only the remainder is, e.g.
        // with 48 already scheduled, 50 − 48 = 2 enemies spawn.
        if (goal - numberEnemiesIsSpawn >= 4)
        {
            SpawnEnemies(4);
        }
        else
        {
            SpawnEnemies(goal - numberEnemiesIsSpawn);
        }
    }

    private void SpawnTankPlayer()
    {
        tankPlayer = Instantiate(tankPlayerPrefab, new Vector2(4, 9), Quaternion.identity);
        UpdateGrid(tankPlayer.transform);
        UpdateArrayTankPos(TankType.Player, tankPlayer.transform.position);
    }

    /// <summary>
    /// Slot n is scheduled n seconds from now, so enemies appear one per second in slot order.
    /// </summary>
    private void SpawnEnemies(int count)
    {
        StartCoroutine(SpawnEnemy1WithDelay(1f));
        if (count > 1)
        {
            StartCoroutine(SpawnEnemy2WithDelay(2f));
        }
        if (count > 2)
        {
            StartCoroutine(SpawnEnemy3WithDelay(3f));
        }
        if (count > 3)
        {
            StartCoroutine(SpawnEnemy4WithDelay(4f));
        }
    }

    private IEnumerator SpawnEnemy1WithDelay(float delay)
    {
        // The counter rises before the wait, so IsCompleteSpawnEnemies already counts a pending
        // spawn; TankPlayerIsDestroyProcess rewrites this count after it stops these coroutines.
        numberEnemiesIsSpawn++;

        yield return new WaitForSeconds(delay);

        SpawnEnemy(ref tankEnemy1, TankType.Enemy1);
    }

    private IEnumerator SpawnEnemy2WithDelay(float delay)
    {
        numberEnemiesIsSpawn++;

        yield return new WaitForSeconds(delay);

        SpawnEnemy(ref tankEnemy2, TankType.Enemy2);
    }

    private IEnumerator SpawnEnemy3WithDelay(float delay)
    {
        numberEnemiesIsSpawn++;

        yield return new WaitForSeconds(delay);

        SpawnEnemy(ref tankEnemy3, TankType.Enemy3);
    }

    private IEnumerator SpawnEnemy4WithDelay(float delay)
    {
        numberEnemiesIsSpawn++;

        yield return new WaitForSeconds(delay);

        SpawnEnemy(ref tankEnemy4, TankType.Enemy4);
    }

    /// <summary>
    /// Retries random spawn points until one is clear of every other slot's recorded position at
    /// distance 3, then registers the new tank in both the grid and its slot; ref lets the caller's
    /// field receive the instance.
    /// </summary>
    private void SpawnEnemy(ref GameObject tankObj, TankType _tankType)
    {
        int spawnIndex;
        do
        {
            spawnIndex = Random.Range(0, SpawnPointEnemy.Length);
        } while (!CheckAvaiableDistanceToOtherTank(SpawnPointEnemy[spawnIndex], _tankType, 3));

        tankObj = Instantiate(tankEnemyPrefab, SpawnPointEnemy[spawnIndex], Quaternion.identity);
        // All four enemy slots use the same prefab; the slot identity reaches the controller only
        // through tankType.
        tankObj.GetComponent<TankEnemyController>().tankType = _tankType;
        UpdateGrid(tankObj.transform);
        UpdateArrayTankPos(_tankType, tankObj.transform.position);
    }


    #region Position of Tanks and Grid

    public void UpdateGrid(Transform tankTransform)
    {
        // First pass clears every cell the tank held before, found by parent rather than by old
        // position, so a moved tank leaves no stale blocks.
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                if (grid[x, y] != null)
                {
                    if (grid[x, y].parent == tankTransform)
                    {
                        grid[x, y] = null;
                    }
                }
            }
        }

        // Second pass writes each child block at its rounded cell; blocks outside the grid are
        // skipped rather than rejected.
        foreach (Transform block in tankTransform)
        {
            Vector2 pos = FunctionLibrary.Round(block.position);

            if (pos.y >= 0 && pos.y < gridHeight && pos.x >= 0 && pos.x < gridWidth)
            {
                grid[(int)pos.x, (int)pos.y] = block;
            }
        }
    }

    public Transform GetTransformAtGridPosition(Vector2 pos)
    {
        // Returns null both for an empty cell and for any position outside the grid.
        Vector2 position = FunctionLibrary.Round(pos);
        if (position.y >= 0 && position.y < gridHeight && position.x >= 0 && position.x < gridWidth)
        {
            return grid[(int)position.x, (int)position.y];
        }
        return null;
    }

    public Vector2 GetTankPlayerPos()
    {
        return arrayTankPos[0];
    }

    /// <summary>
    /// Builds the four slots other than the caller's own, in slot order; for a type not matched
    /// here all four entries keep their default (0,0).
    /// </summary>
    private Vector2[] GetOthersTankPos(TankType tankType)
    {
        Vector2[] otherTanks = new Vector2[4];

        if (tankType == TankType.Player)
        {
            otherTanks[0] = arrayTankPos[1];
            otherTanks[1] = arrayTankPos[2];
            otherTanks[2] = arrayTankPos[3];
            otherTanks[3] = arrayTankPos[4];
        }

        if (tankType == TankType.Enemy1)
        {
            otherTanks[0] = arrayTankPos[0];
            otherTanks[1] = arrayTankPos[2];
            otherTanks[2] = arrayTankPos[3];
            otherTanks[3] = arrayTankPos[4];
        }

        if (tankType == TankType.Enemy2)
        {
            otherTanks[0] = arrayTankPos[0];
            otherTanks[1] = arrayTankPos[1];
            otherTanks[2] = arrayTankPos[3];
            otherTanks[3] = arrayTankPos[4];
        }

        if (tankType == TankType.Enemy3)
        {
            otherTanks[0] = arrayTankPos[0];
            otherTanks[1] = arrayTankPos[1];
            otherTanks[2] = arrayTankPos[2];
            otherTanks[3] = arrayTankPos[4];
        }

        if (tankType == TankType.Enemy4)
        {
            otherTanks[0] = arrayTankPos[0];
            otherTanks[1] = arrayTankPos[1];
            otherTanks[2] = arrayTankPos[2];
            otherTanks[3] = arrayTankPos[3];
        }

        return otherTanks;
    }

    public void UpdateArrayTankPos(TankType tankType, Vector2 newPos)
    {
        // Positions are stored rounded to whole cells; types other than the player and the four
        // enemies change nothing.
        if (tankType == TankType.Player)
        {
            arrayTankPos[0] = FunctionLibrary.Round(newPos);
        }

        if (tankType == TankType.Enemy1)
        {
            arrayTankPos[1] = FunctionLibrary.Round(newPos);
        }

        if (tankType == TankType.Enemy2)
        {
            arrayTankPos[2] = FunctionLibrary.Round(newPos);
        }

        if (tankType == TankType.Enemy3)
        {
            arrayTankPos[3] = FunctionLibrary.Round(newPos);
        }

        if (tankType == TankType.Enemy4)
        {
            arrayTankPos[4] = FunctionLibrary.Round(newPos);
        }
    }

    public bool CheckIsValidPosition(Transform _transform, TankType _tankType)
    {
        // Valid means every block is inside the grid, no block sits on a cell owned by another
        // tank, and the root passes the distance-2 test against every other slot.
        if (CheckIsInsideGrid(_transform) && CheckIsOverlapOtherTank(_transform) == false && CheckAvaiableDistanceToOtherTank(_transform.position, _tankType, 2))
        {
            return true;
        }
        return false;
    }

    private bool CheckIsInsideGrid(Transform _transform)
    {
        foreach (Transform childTransform in _transform)
        {
            Vector2 pos = FunctionLibrary.Round(childTransform.position);

            if ((int)pos.x < 0 || (int)pos.x >= gridWidth || (int)pos.y < 0 || (int)pos.y >= gridHeight)
            {
                return false;
            }
        }
        return true;
    }

    private bool CheckIsOverlapOtherTank(Transform _transform)
    {
        foreach (Transform childTransform in _transform)
        {
            Vector2 pos = FunctionLibrary.Round(childTransform.position);

            // Cells owned by this same tank are ignored, so a tank can test a position that
            // overlaps where it stands now.
            if (GetTransformAtGridPosition(pos) != null && GetTransformAtGridPosition(pos).parent != _transform)
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckAvaiableDistanceToOtherTank(Vector2 _pos, TankType _tankType, int distance)
    {
        Vector2[] otherTanks = GetOthersTankPos(_tankType);

        Vector2 pos = FunctionLibrary.Round(_pos);

        // Rejects a position whose x and y distances to any slot both lie within distance, except
        // the exact corner where both equal it. With distance 3 from (1,1): a tank at (4,1) gives
        // dx 3, dy 0 and fails the second test; one at (4,4) gives dx 3, dy 3 and passes both.
        for (int i = 0; i < otherTanks.Length; i++)
        {
            if (Mathf.Abs(pos.x - otherTanks[i].x) < distance && Mathf.Abs(pos.y - otherTanks[i].y) <= distance)
            {
                return false;
            }
            if (Mathf.Abs(pos.x - otherTanks[i].x) <= distance && Mathf.Abs(pos.y - otherTanks[i].y) < distance)
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    #region Move, Action of Tanks

    public void StartMoveRight()
    {
        // The vertically moving player tank takes precedence; the horizontal tank is used only
        // when the normal one is absent, as in the boss fight. Unity's object test is false for
        // destroyed objects as well as null.
        if (tankPlayer)
        {
            tankPlayer.GetComponent<TankPlayerController>().tankMoveStatus = TankMoveStatus.MoveRight;
        } else if (tankPlayerHorizontal)
        {
            tankPlayerHorizontal.GetComponent<TankPlayerHorizontalController>().tankMoveStatus = TankMoveStatus.MoveRight;
        }
    }

    public void StartMoveLeft()
    {
        if (tankPlayer)
        {
            tankPlayer.GetComponent<TankPlayerController>().tankMoveStatus = TankMoveStatus.MoveLeft;
        } else if (tankPlayerHorizontal)
        {
            tankPlayerHorizontal.GetComponent<TankPlayerHorizontalController>().tankMoveStatus = TankMoveStatus.MoveLeft;
        }
    }

    public void StartMoveUp()
    {
        // Only the normal player tank moves vertically; during the boss fight this does nothing.
        if (tankPlayer)
        {
            tankPlayer.GetComponent<TankPlayerController>().tankMoveStatus = TankMoveStatus.MoveUp;
        } 
    }

    public void StartMoveDown()
    {
        if (tankPlayer)
        {
            tankPlayer.GetComponent<TankPlayerController>().tankMoveStatus = TankMoveStatus.MoveDown;
        } 
    }

    public void EndMove()
    {
        if (tankPlayer)
        {
            tankPlayer.GetComponent<TankPlayerController>().tankMoveStatus = TankMoveStatus.EndMove;
        } else if (tankPlayerHorizontal)
        {
            tankPlayerHorizontal.GetComponent<TankPlayerHorizontalController>().tankMoveStatus = TankMoveStatus.EndMove;
        }
    }

    public void StartFire()
    {
        if (tankPlayer)
        {
            tankPlayer.GetComponent<TankPlayerController>().tankFireStatus = TankFireStatus.StartFire;
        } else if (tankPlayerHorizontal)
        {
            tankPlayerHorizontal.GetComponent<TankPlayerHorizontalController>().tankFireStatus = TankFireStatus.StartFire;
        }
    }

    public void EndFire()
    {
        if (tankPlayer)
        {
            tankPlayer.GetComponent<TankPlayerController>().tankFireStatus = TankFireStatus.EndFire;
        } 
        else if (tankPlayerHorizontal)
        {
            tankPlayerHorizontal.GetComponent<TankPlayerHorizontalController>().tankFireStatus = TankFireStatus.EndFire;
        }
    }

    #endregion

    #region Grid Bullet & Collison Handler

    public void UpdateGridBullet(Transform bulletTransform)
    {
        // Clears the cell that held this bullet before, so each bullet occupies one cell at a
        // time.
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                if (gridBullet[x, y] != null)
                {
                    if (gridBullet[x, y] == bulletTransform)
                    {
                        gridBullet[x, y] = null;
                    }
                }
            }
        }

        Vector2 pos = FunctionLibrary.Round(bulletTransform.position);

        // The rounded position indexes the array directly, so it must lie inside the grid;
        // CheckBulletInsideGrid tests exactly this range.
        gridBullet[(int)pos.x, (int)pos.y] = bulletTransform;
    }

    public bool CheckBulletInsideGrid(Vector2 bulletPos)
    {
        int x = Mathf.RoundToInt(bulletPos.x);
        int y = Mathf.RoundToInt(bulletPos.y);

        // Same rounding as UpdateGridBullet; the fixed bounds 0–9 and 0–19 match gridWidth and
        // gridHeight.
        if (x < 0 || x > 9 || y < 0 || y > 19)
        {
            return false;
        }

        return true;
    }

    // Collison with enemy tank
    public bool BulletPlayerCollisionWithEnemy(Vector2 bulletPos)
    {
        // The casts truncate, so bulletPos should already be whole cell coordinates inside the
        // grid. Any occupied cell counts as a hit and returns true.
        if (grid[(int)bulletPos.x, (int)bulletPos.y] != null)
        {
            // The hit block's parent identifies the tank, and the last branch treats every
            // remaining occupant as enemy 4. The destroyed slot is set to the empty marker and,
            // while fewer than goal spawns are scheduled, refilled after two seconds.
            if (grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankEnemy1)
            {
                Destroy(tankEnemy1);
                UpdateArrayTankPos(TankType.Enemy1, new Vector2(-2, -2));

                if (IsCompleteSpawnEnemies() == false)
                {
                    StartCoroutine(SpawnEnemy1WithDelay(2f));
                }
            }
            else if (grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankEnemy2)
            {
                Destroy(tankEnemy2);
                UpdateArrayTankPos(TankType.Enemy2, new Vector2(-2, -2));

                if (IsCompleteSpawnEnemies() == false)
                {
                    StartCoroutine(SpawnEnemy2WithDelay(2f));
                }
            }
            else if (grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankEnemy3)
            {
                Destroy(tankEnemy3);
                UpdateArrayTankPos(TankType.Enemy3, new Vector2(-2, -2));

                if (IsCompleteSpawnEnemies() == false)
                {
                    StartCoroutine(SpawnEnemy3WithDelay(2f));
                }
            }
            else
            {
                Destroy(tankEnemy4);
                UpdateArrayTankPos(TankType.Enemy4, new Vector2(-2, -2));

                if (IsCompleteSpawnEnemies() == false)
                {
                    StartCoroutine(SpawnEnemy4WithDelay(2f));
                }
            }

            // Every kill scores and raises the defeat count; the 50th kill starts the boss fight.
            AudioManager.Instance.PlayExpolosionEnemy();
            UpdateScore();
            numberEnemiesIsDefeat++;
            GUIManager.Instance.UpdateStatusGame("g o a l", numberEnemiesIsDefeat + "/" + goal);

            if (IsCompleteDefeateEnemies())
            {
                FightWithBoss();
            }
            return true;
        }
        return false;
    }

    private void FightWithBoss()
    {
        GUIManager.Instance.BoyAction();

        isFightWithBoss = true;
        // Boss health grows with progress: level 3 and speed 2 give 5 hits.
        enemyHP = SaveManager.level + SaveManager.speed;

        GUIManager.Instance.UpdateStatusGame("Enemy HP:", enemyHP.ToString());
        // Removes the remaining tanks and bullets and zeroes both counters before the boss and
        // horizontal player tank are created.
        ResetGameData();

        tankEnemyBoss = Instantiate(tankEnemyBossPrefab, new Vector3(5, 16, 0), Quaternion.identity);
        tankPlayerHorizontal = Instantiate(tankPlayerHorizontalPrefab, new Vector3(4, 1, 0), Quaternion.identity);
    }

    // Collison with player tank
    public bool BulletEnemyCollisionWithPlayerHorizontal(Vector2 bulletPos)
    {
        // Only a hit on the horizontal player tank counts here.
        if (grid[(int)bulletPos.x, (int)bulletPos.y] != null)
        {
            if (grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankPlayerHorizontal)
            {
                ShowDestroyTankEffect(tankPlayerHorizontal.transform);
                Destroy(tankPlayerHorizontal);
                AudioManager.Instance.PlayExpolosionPLayer();

                // The defeat count is zeroed before the life-loss process copies it, so after the
                // reset the round restarts from 0 of 50 kills rather than at the boss.
                numberEnemiesIsDefeat = 0;
                isFightWithBoss = false;
                moveBullet = false;

                StartCoroutine(TankPlayerIsDestroyProcess());

                return true;
            }
        }
        return false;
    }

    public bool BulletPlayerCollisionWithEnemyBoss(Vector2 bulletPos)
    {
        // Any occupied cell stops the bullet and returns true, but damage applies only when the
        // boss is hit at row 13; its other blocks absorb the bullet without effect.
        if (grid[(int)bulletPos.x, (int)bulletPos.y] != null)
        {
            if (grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankEnemyBoss)
            {
                if ((int)bulletPos.y == 13)
                {
                    AudioManager.Instance.PlayExpolosionEnemy();

                    enemyHP--;
                    GUIManager.Instance.UpdateStatusGame("Enemy HP", enemyHP.ToString());
                    UpdateScore();

                    // At zero HP the boss is removed and LevelSpeedUp runs 1.5 seconds later, the
                    // same span the boss effect lives.
                    if (enemyHP == 0)
                    {
                        AudioManager.Instance.PlayExpolosionPLayer();
                        ShowDestroyTankBossEffect(tankEnemyBoss.transform);
                        Destroy(tankEnemyBoss);
                        StartCoroutine(FunctionLibrary.CallWithDelay(LevelSpeedUp, 1.5f));
                        isFightWithBoss = false;
                        moveBullet = false;
                    }
                }
            }

            return true;
        }
        return false;
    }

    private void UpdateScore()
    {
        // Bonus grows with both settings: with 100 per tank, speed 2 and level 3, a kill adds 100
        // + 1×50 + 2×50 = 250.
        currentScore += scoreDestroy1Tank + (SaveManager.speed - 1) * goal + (SaveManager.level - 1) * goal;
        GUIManager.Instance.UpdateScore(currentScore);

        // A new best replaces the stored high score at once, and the GUI is refreshed to show it.
        if (currentScore > SaveManager.highScoreTank)
        {
            SaveManager.highScoreTank = currentScore;
            GUIManager.Instance.UpdateGUI();
        }
    }

    private bool IsCompleteSpawnEnemies()
    {
        if (numberEnemiesIsSpawn == goal)
        {
            return true;
        }
        return false;
    }

    private bool IsCompleteDefeateEnemies()
    {
        if (numberEnemiesIsDefeat == goal)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Alternates the setting raised: levelIsUp false raises level and sets it true, true raises
    /// speed and clears it. From level 1, speed 1: win → level 2, win → speed 2, win → level 3.
    /// When the setting due is already 10 the other one rises instead, and when both are 10 they
    /// wrap to 1.
    /// </summary>
    private void LevelSpeedUp()
    {
        ResetGameData();
        GUIManager.Instance.ShowGridWin();
        AudioManager.Instance.GameWin();

        if (levelIsUp == false)
        {
            if (SaveManager.level == gridWidth)
            {
                if (SaveManager.speed == gridWidth)
                {
                    SaveManager.level = 1;
                    SaveManager.speed = 1;
                }
                else
                {
                    SaveManager.speed++;
                    GUIManager.Instance.UpgradeSpeedNotification();
                    levelIsUp = false;
                }
            }
            else
            {
                SaveManager.level++;
                GUIManager.Instance.UpgradeLevelNotification();
                levelIsUp = true;
            }
        }
        else
        {
            if (SaveManager.speed == gridWidth)
            {
                if (SaveManager.level == gridWidth)
                {
                    SaveManager.level = 1;
                    SaveManager.speed = 1;
                }
                else
                {
                    SaveManager.level++;
                    GUIManager.Instance.UpgradeLevelNotification();
                }
                levelIsUp = false;
            }
            else
            {
                SaveManager.speed++;
                GUIManager.Instance.UpgradeSpeedNotification();
                levelIsUp = false;
            }
        }

        SaveManager.ChangeGamesSetting();
        GUIManager.Instance.UpdateGUI();

        // StartGame runs once the win display ends; the counters were already zeroed by
        // ResetGameData at the top.
        StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
    }

    private void ResetGameData()
    {
        // Clears the tank grid, destroys every recorded bullet, empties every slot and destroys
        // all tank objects, then zeroes both counters. Score and lives are left to FinishGame.
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                grid[x, y] = null;
            }
        }

        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                if (gridBullet[x, y] != null)
                {
                    Destroy(gridBullet[x, y].gameObject);
                }
            }
        }

        for (int i = 0; i < arrayTankPos.Length; i++)
        {
            arrayTankPos[i] = new Vector2(-2, -2);
        }

        if (tankPlayer != null)
        {
            Destroy(tankPlayer);
        }
        if (tankEnemy1 != null)
        {
            Destroy(tankEnemy1);
        }
        if (tankEnemy2 != null)
        {
            Destroy(tankEnemy2);
        }
        if (tankEnemy3 != null)
        {
            Destroy(tankEnemy3);
        }
        if (tankEnemy4 != null)
        {
            Destroy(tankEnemy4);
        }
        if (tankPlayerHorizontal != null)
        {
            Destroy(tankPlayerHorizontal);
        }
        if (tankEnemyBoss != null)
        {
            Destroy(tankEnemyBoss);
        }

        numberEnemiesIsSpawn = 0;
        numberEnemiesIsDefeat = 0;
    }

    // Check bullet of enemy collide with player
    public bool BulletEnemyCollisionWithPlayer(Vector2 bulletPos)
    {
        if (grid[(int)bulletPos.x, (int)bulletPos.y] != null)
        {
            if (grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankPlayer)
            {
                ShowDestroyTankEffect(tankPlayer.transform);
                Destroy(tankPlayer);
                AudioManager.Instance.PlayExpolosionPLayer();

                StartCoroutine(TankPlayerIsDestroyProcess());

                moveBullet = false;
                return true;
            }
        }
        return false;
    }

    private IEnumerator TankPlayerIsDestroyProcess()
    {
        // Waits 1.2 seconds, the explosion effect's lifetime, then stops every coroutine on this
        // manager, which cancels pending enemy spawns and delayed calls.
        yield return new WaitForSeconds(1.2f);
        StopAllCoroutines();

        // The defeat count is saved because ResetGameData zeroes it. Example: 12 kills with 16
        // spawns scheduled becomes 12 and 12 after the reset, so StartGame schedules four more and
        // the cancelled spawns are replaced.
        int _numberEnemiesIsDefeat = numberEnemiesIsDefeat;
        tankPlayerHealth--;
        GUIManager.Instance.UpdatePlayerHealth(tankPlayerHealth);
        if (tankPlayerHealth == 0)
        {
            GUIManager.Instance.ShowGridEnd();
            GUIManager.Instance.ShowFinishMenu();
            FinishGame();
        }
        else
        {
            GUIManager.Instance.ShowGridEnd();
            ResetGameData();

            numberEnemiesIsSpawn = _numberEnemiesIsDefeat;
            numberEnemiesIsDefeat = _numberEnemiesIsDefeat;
            StartCoroutine(FunctionLibrary.CallWithDelay(StartGame, GUIManager.Instance.timeShowingGridEnd));
        }
    }

    private void ShowDestroyTankEffect(Transform tank)
    {
        // Rounded tank position, with column 8 moved to 7 and row 1 moved to 2; other positions
        // are used as they are.
        Vector2 position = FunctionLibrary.Round(tank.position);
        if (position.x == 8)
        {
            position.x = 7;
        }
        if (position.y == 1)
        {
            position.y = 2;
        }

        GameObject destroyTankEffect = Instantiate(destroyTankEffectPrefab, position, Quaternion.identity);
        Destroy(destroyTankEffect, 1.2f);
    }

    private void ShowDestroyTankBossEffect(Transform tank)
    {
        GUIManager.Instance.BoyAction();

        // Column is set to 2 for x ≤ 3 and to 7 for x ≥ 6, kept at 4 or 5, and the row is always
        // 17.
        Vector2 position = FunctionLibrary.Round(tank.position);
        if (position.x <= 3)
        {
            position.x = 2;
        }
        if (position.x >= 6)
        {
            position.x = 7;
        }
        position.y = 17;

        GameObject destroyTankBossEffect = Instantiate(destroyTankBossEffectPrefab, position, Quaternion.identity);
        Destroy(destroyTankBossEffect, 1.5f);
    }

    // Clear tank, bullet, reset data for new game
    public void FinishGame()
    {
        // Stops coroutines first so no pending spawn or delayed StartGame fires after the reset;
        // then score and lives are restored before GameManager takes over.
        StopAllCoroutines();

        currentScore = 0;
        GUIManager.Instance.UpdateScore(0);
        GUIManager.Instance.UpdateStatusGame(string.Empty, string.Empty);
        tankPlayerHealth = 4;
        GUIManager.Instance.ChangeStatePlayerHealth(false);

        ResetGameData();
        GameManager.Instance.FinishGame();
    }

    // Check enemy bullet or enemy tank movement collide with enemy tank
    public bool BulletEnemyCollisionWithEnemy(Vector2 bulletPos)
    {
        // True when the cell holds a block of any of the four enemy tanks; the player, boss and
        // horizontal tank do not count. The casts truncate, so the position should be a whole cell
        // inside the grid.
        if (grid[(int)bulletPos.x, (int)bulletPos.y] != null)
        {
            if (
                grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankEnemy1
                || grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankEnemy2
                || grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankEnemy3
                || grid[(int)bulletPos.x, (int)bulletPos.y].parent.gameObject == tankEnemy4
                )
            {
                return true;
            }
        }
        return false;
    }

    public bool BulletCollisionWithOtherBullet(Transform bulletTransform)
    {
        // When another bullet is recorded in this bullet's cell, that other bullet is destroyed at
        // once and true is returned, while the calling bullet stays. The cell is found by
        // truncating the position.
        if (gridBullet[(int)bulletTransform.position.x, (int)bulletTransform.position.y] != null)
        {
            if (gridBullet[(int)bulletTransform.position.x, (int)bulletTransform.position.y] != bulletTransform)
            {
                DestroyImmediate(gridBullet[(int)bulletTransform.position.x, (int)bulletTransform.position.y].gameObject);
                return true;
            }
        }
        return false;
    }
    #endregion
}
