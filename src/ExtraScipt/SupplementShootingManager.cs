/*
 * Runs a shooting mode on a 10×20 grid of block Transforms, with the player on the bottom row and
 * rows of blocks descending from the top. StartGame builds the starting rows, starts a descent
 * loop and spawns the player. Each descent shifts the rows down one cell and adds a new top row,
 * and a block reaching row 1 costs a life. Other objects register blocks through UpdateGrid and
 * ask for CheckFullRow; a full row is animated away, the rows beneath it shift up, and score and
 * goal progress rise. While isClearingRow is set, descent waits and the player cannot fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SupplementShootingManager : Singleton<SupplementShootingManager> {

    public int scoreOneLine = 100;
    public int playerHealth = 4;

    public GameObject suppletShootingPlayerPrefab;
    public GameObject minoPrefab;
    public GameObject destroyPlayerEffectPrefab;

    public List<GameObject> listBulletClone = new List<GameObject>();
    private GameObject player;

    /// <summary>
    /// Indexed grid[x, y] with x in 0–9 and y in 0–19; y grows upward, and row 0 is the row the
    /// player spawns on.
    /// </summary>
    Transform[,] grid = new Transform[gridWidth, gridHeight];
    public bool isClearingRow = false;
    private const int gridWidth = 10;
    private const int gridHeight = 20;
    private int currentLines = 0;
    /// <summary>
    /// Lines needed per speed step; reaching it resets currentLines and calls UpgradeSpeed.
    /// </summary>
    private const int goal = 20;
    /// <summary>
    /// Counts clears that still earn the level bonus in UpdateScore. It starts at 1, so the first
    /// level − 1 clears after a reset get the bonus.
    /// </summary>
    private int levelMultiScore = 1;
    /// <summary>
    /// Set to 1 when CheckFullRowProcess finds a full row, and back to 0 in UpdateScore.
    /// </summary>
    private int numberOfRowsIsCleard = 0;
    private int currentScore = 0;
    private bool isPLaying = false;

    List<GameObject> listMinoFullRow = new List<GameObject>();

    /// <summary>
    /// Row index just below the row being cleared; rows from here down are shifted up.
    /// </summary>
    int _y = 0;

    public void StartGame() {
        Singleton<GUIManager>.Instance.BoyAction();

        Singleton<AudioManager>.Instance.GameStart();

        isPLaying = true;

        // A speed equal to gridWidth (10), the highest UpgradeSpeed reaches, shows endless mode.
        // Otherwise the status shows progress toward goal, e.g. 7/20.
        if(SaveManager.speed == gridWidth) {
            Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
        } else {
            Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", currentLines + "/" + goal);
        }

        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(true);
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(playerHealth);

        // The starting rows exist before the descent loop starts, and the player is spawned last.
        GenerateMapLevel(SaveManager.level);
        MoveGridDown();

        SpawnPlayer();
    }

    private void MoveGridDown() {
        StartCoroutine(MoveGridDownProcess());
    }

    IEnumerator MoveGridDownProcess() {
        // Each descent cycle first waits SaveManager.timeFallDownSupplementShooting, then also
        // waits out any row clear in progress.
        yield return new WaitForSeconds(SaveManager.timeFallDownSupplementShooting);

        while (isClearingRow) {
            yield return new WaitForSeconds(0.025f);
        }

        // Polled every tenth of bulletPlayerRateMoveTimer until no listed bullet has a block
        // directly above it.
        while (!GridAvaibleToMoveDown()) {
            yield return new WaitForSeconds(SaveManager.bulletPlayerRateMoveTimer /10f);
        }

        bool playerIsDestroy = false;

        if (isPLaying == true) {

            // Starting at y = 2 moves rows 2–19 into rows 1–18; row 0 is never shifted, and row 19
            // is left empty for the new row.
            for (int y = 2; y < gridHeight; y++) {
                MoveRowDown(y);
            }

            // Integer Random.Range excludes its upper bound, so each new top row holds 3 to 6
            // blocks in distinct columns.
            GenerateRow(Random.Range(3, 7), 19);
            CheckWarningCollisionvsPlayer();

            // Any block now in row 1, directly above the player's row, destroys the player and
            // ends this loop; otherwise the next cycle is scheduled.
            for (int x = 0; x < gridWidth; x++) {
                if (grid[x, 1] != null) {
                    PlayerIsDestroy();
                    playerIsDestroy = true;
                    break;
                }
            }

            if (!playerIsDestroy) {
                MoveGridDown();
            }
        }
    }

    void PlayerIsDestroy() {
        isPLaying = false;
        // Stopping all coroutines halts the descent loop and any row clear before the loss
        // sequence starts.
        StopAllCoroutines();
        ShowDestroyEffect(player.transform);
        Destroy(player);

        Singleton<AudioManager>.Instance.PlayExpolosionPLayer();

        StartCoroutine(PlayerIsDestroyProcess());
    }

    private void ShowDestroyEffect(Transform player) {
        // Keeps the effect inside columns 1–7 on row 2; e.g. a player at x = 9 gets its effect at
        // x = 7, and one at x = 0 gets it at x = 1.
        Vector2 playerPos = FunctionLibrary.Round(player.position);

        if(playerPos.x == 0) {
            playerPos.x = 1; 
        }

        if(playerPos.x >= 8) {
            playerPos.x = 7;
        }
        playerPos.y = 2;

        GameObject destroyEffect = Instantiate(destroyPlayerEffectPrefab, playerPos, Quaternion.identity);
        Destroy(destroyEffect, 1.2f);
    }

    IEnumerator PlayerIsDestroyProcess() {
        // Waits 1.2 s, the same time the destroy effect lives.
        yield return new WaitForSeconds(1.2f);

        // ResetGameData zeroes currentLines, so the value is saved and restored to keep goal
        // progress across a lost life. currentScore is not touched by the reset, while
        // levelMultiScore goes back to 1.
        int _currentLines = currentLines;

        playerHealth--; 

        Singleton<GUIManager>.Instance.UpdatePlayerHealth(playerHealth);

        // At zero lives the run ends through FinishGame. Otherwise the board is cleared and
        // StartGame runs again via FunctionLibrary.CallAfterShowGridEnd.
        if(playerHealth == 0) {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            Singleton<GUIManager>.Instance.ShowFinishMenu();

            FinishGame();
        } else {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            ResetGameData();
            currentLines = _currentLines;
            StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
        }
    }

    /// <summary>
    /// Destroys every registered block, every listed bullet and the player, skipping entries
    /// already gone, and resets the per-run counters. currentScore and playerHealth are left to the
    /// callers.
    /// </summary>
    private void ResetGameData() {
        for (int y = 0; y < gridHeight; y++) {
            for (int x = 0; x < gridWidth; x++) {
                if (grid[x, y] != null) {
                    DestroyImmediate(grid[x, y].gameObject);
                }
            }
        }

        for(int i = 0; i < listBulletClone.Count; i++) {
            if(listBulletClone[i] != null) {
                DestroyImmediate(listBulletClone[i]);
            }
        }
        listBulletClone.Clear();

        if(player != null) {
            DestroyImmediate(player);
        }

        numberOfRowsIsCleard = 0;
        currentLines = 0;
        levelMultiScore = 1;
        isClearingRow = false;
        listMinoFullRow.Clear();
    }

    /// <summary>
    /// Checks the cell one unit above each listed bullet; a single occupied cell is enough to hold
    /// the grid back.
    /// </summary>
    bool GridAvaibleToMoveDown() {

        for(int i = 0; i < listBulletClone.Count; i++) {
            if(GetTransformAtGridPosition(listBulletClone[i].transform.position + new Vector3(0, 1, 0)) != null) {
            return false;
        }
        }
        return true;
    }

    /// <summary>
    /// Shifts row y down into y − 1, moving both the grid entry and the block's position by one.
    /// </summary>
    void MoveRowDown(int y) {
        for (int x = 0; x < gridWidth; x++) {
            if (grid[x, y] != null) {
                grid[x, y - 1] = grid[x, y];
                grid[x, y] = null;

                grid[x, y - 1].position += new Vector3(0, -1, 0);
            }
        }
    }

    /// <summary>
    /// Fills level − 1 rows downward from the top; e.g. level 3 fills rows 19 and 18, and level 1
    /// fills none.
    /// </summary>
    private void GenerateMapLevel(int level) {
        for(int i = 0; i < (level - 1); i++) {
            GenerateRow(Random.Range(3, 7), gridHeight - i - 1);
        }
    }


    /// <summary>
    /// The countRow columns are drawn without repeats from the ten available, so countRow must be
    /// at most 10.
    /// </summary>
    private void GenerateRow(int countRow, int height) {
        List<int> listMinoInMap = new List<int>();

        for (int i = 0; i < gridWidth; i++) {
            listMinoInMap.Add(i);
        }

        for (int i = 0; i < countRow; i++) {
            int indexPos = Random.Range(0, listMinoInMap.Count);
            int xPos = listMinoInMap[indexPos];

            listMinoInMap.RemoveAt(indexPos);

            GameObject minoClone = Instantiate(minoPrefab, new Vector2(xPos, height), Quaternion.identity);
            UpdateGrid(minoClone.transform);
        }

    }

    private void SpawnPlayer() {
        player = Instantiate(suppletShootingPlayerPrefab, new Vector3(4, 0, 0), Quaternion.identity);     
    }

    public void FinishGame() {
        isPLaying = false;
        StopAllCoroutines();

        currentScore = 0;
        Singleton<GUIManager>.Instance.UpdateScore(0);
        Singleton<GUIManager>.Instance.UpdateStatusGame(string.Empty, string.Empty);

        playerHealth = 4;
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(false);

        ResetGameData();

        Singleton<GameManager>.Instance.FinishGame();
    }

    /// <summary>
    /// A position is valid when it is not above row 19 and does not share a cell with a different
    /// registered Transform.
    /// </summary>
    public bool CheckIsValidPosition(Transform bulletTransform) {
        if (CheckInsideGrid(bulletTransform.position) && !CheckIsOverlapOtherMino(bulletTransform)) {
            return true;
        }
        return false;
    }

    bool CheckInsideGrid(Vector2 bulletPos) {
       // Only the top edge is checked: a rounded y above 19 is invalid, and no lower or horizontal
       // bound applies here.
       int height = Mathf.RoundToInt(bulletPos.y);
        if(height > 19) {
            return false;
        }
        return true;
    }

    bool CheckIsOverlapOtherMino(Transform bulletTransform) {
        Vector2 bulletPos = FunctionLibrary.Round(bulletTransform.position);

        // A cell holding the same Transform does not count as overlap, so an object can be tested
        // at the cell it already occupies.
        if ((GetTransformAtGridPosition(bulletPos) != null)  && (GetTransformAtGridPosition(bulletPos) != bulletTransform)) {
            return true;
        }
        return false;
    }

    public Transform GetTransformAtGridPosition(Vector2 _pos) {
        Vector2 pos = FunctionLibrary.Round(_pos);
        // Positions are rounded first, and anything outside 0–9 by 0–19 returns null, the same as
        // an empty cell.
        if (pos.y >= gridHeight || pos.y < 0 || pos.x < 0 || pos.x >= gridWidth) {
            return null;
        } else {
            return grid[Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y)];
        }
    }

    public void CheckWarningCollisionvsPlayer() {

        for (int x = 0; x < gridWidth; ++x) {
            // Any block in row 4 triggers the GUI warning action once per descent cycle.
            if (grid[x, 4] != null) {
                Singleton<GUIManager>.Instance.BoyAction();
                break;
            }
        }
    }

    public void UpdateGrid(Transform mino) {
        // Scans the whole grid to clear every cell that still points to this Transform before
        // writing its new cell. A position outside the grid just removes it.
        for (int y = 0; y < (gridHeight); y++) {
            for (int x = 0; x < gridWidth; x++) {
                if (grid[x, y] != null) {
                    if (grid[x, y] == mino) {
                        grid[x, y] = null;
                    }
                }
            }
        }

        Vector2 currentPosition = FunctionLibrary.Round(mino.position);
        if ((currentPosition.y >= 0 && currentPosition.y < gridHeight) && (currentPosition.x >= 0 && currentPosition.x < gridWidth)) {
            grid[Mathf.RoundToInt(currentPosition.x), Mathf.RoundToInt(currentPosition.y)] = mino;
        }
    }

    public void CheckFullRow(int y) {
        StartCoroutine(CheckFullRowProcess(y));
    }

    /// <summary>
    /// Only row y is tested. If it is not full and no clear is pending, nothing happens.
    /// </summary>
    IEnumerator CheckFullRowProcess(int y) {

        if (IsFullRowAt(y)) {
            Singleton<AudioManager>.Instance.PlayLineClear();
            GetMinoInFullRow(y);
            _y = y - 1;
            numberOfRowsIsCleard = 1;
        }

        if (numberOfRowsIsCleard != 0) {

            isClearingRow = true;

            // destroy row
            for (int i = 0; i < 5; i++) {
                // Hides blocks in pairs from the centre outward, 0.025 s apart: indices 4 and 5,
                // then 3 and 6, up to 0 and 9. This relies on the list holding exactly the ten
                // cells of one row in x order.
                listMinoFullRow[5 - i - 1].SetActive(false);
                listMinoFullRow[i + 5].SetActive(false);

                yield return new WaitForSeconds(0.025f);
            }

            // The blocks are destroyed and the list emptied only after the animation, leaving it
            // empty for the next clear.
            for (int i = 0; i < listMinoFullRow.Count; i++) {
                DestroyImmediate(listMinoFullRow[i].gameObject);
            }
            listMinoFullRow.Clear();

            // Rows _y down to 0 each move up one, closing the gap at the cleared row; e.g.
            // clearing row 15 shifts rows 14 through 0 up.
            MoveAllRowsUp(_y);
            _y = 0;

            // Clearing the flag lets the descent loop and player firing resume.
            isClearingRow = false;

            UpdateScore();


        }
    }

    private void MoveAllRowsUp(int y) {
        // Runs from y down to 0, so each row moves into the cell its upper neighbour has just
        // vacated.
        for (int i = y; i >= 0; --i) {
            MoveRowUp(i);
        }
    }

    void MoveRowUp(int y) {
        for (int x = 0; x < gridWidth; ++x) {
            if (grid[x, y] != null) {

                grid[x, y + 1] = grid[x, y];
                grid[x, y] = null;

                grid[x, y + 1].position += new Vector3(0, 1, 0);
            }
        }
    }

    private void UpdateScore() { 
        // Runs only when a row was cleared; the counter is reset to 0 below.
        if(numberOfRowsIsCleard == 1) {
            currentLines += numberOfRowsIsCleard;

            // Example: the 20th line resets currentLines to 0 and raises the speed once.
            if(currentLines == goal) { 
                currentLines = 0;
                UpgradeSpeed();
            }

            if (SaveManager.speed == gridWidth) {
                Singleton<GUIManager>.Instance.UpdateStatusGame("E n d l e s s", string.Empty);
            } else {
                Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", currentLines + "/" + goal);
            }

            // Example: with scoreOneLine 100, speed 3 and level 4, the first three clears each
            // score 100 + 50 + 75 = 225, and later clears score 150.
            if(levelMultiScore < SaveManager.level) {
                currentScore += scoreOneLine + (SaveManager.speed - 1) * 25 + (SaveManager.level - 1) * 25;
                levelMultiScore++;
            }
            else {
                currentScore += scoreOneLine + (SaveManager.speed - 1) * 25;
            }
            Singleton<GUIManager>.Instance.UpdateScore(currentScore);
            numberOfRowsIsCleard = 0;

            // A new best is written to SaveManager.highScoreSupplementShooting as soon as it is
            // beaten, not at game end.
            if(currentScore > SaveManager.highScoreSupplementShooting) {
                SaveManager.highScoreSupplementShooting = currentScore;
                Singleton<GUIManager>.Instance.UpdateGUI();
            }
        }
    }


    private void UpgradeSpeed() {
        // Speed rises by one per goal up to 10. At 10 the status switches to endless and no
        // further upgrade happens.
        if (SaveManager.speed < gridWidth) {
            Singleton<GUIManager>.Instance.BoyAction();
            SaveManager.speed++;
            SaveManager.ChangeGamesSetting();
            Singleton<GUIManager>.Instance.UpdateGUI();
            Singleton<GUIManager>.Instance.UpgradeSpeedNotification();

            Singleton<AudioManager>.Instance.GameWin();
        }
    }

    bool IsFullRowAt(int y) {
        for (int x = 0; x < gridWidth; ++x) {
            if (grid[x, y] == null) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Expects row y to be full, since every cell's gameObject is read; CheckFullRowProcess calls
    /// it only after IsFullRowAt.
    /// </summary>
    void GetMinoInFullRow(int y) {
        for (int x = 0; x < gridWidth; ++x) {

            listMinoFullRow.Add(grid[x, y].gameObject);
        }
    }

    /// <summary>
    /// These five methods set the same move and fire status fields that SupplementShootingPlayer
    /// reads each frame. They do nothing when no player exists.
    /// </summary>
    public void StartMoveRight() {
        if (player) {
            player.GetComponent<SupplementShootingPlayer>().supplementShootingPlayerMoveStatus = SupplementShootingPlayerMoveStatus.MoveRight;
        }
    }

    public void StartMoveLeft() {
        if (player) {
            player.GetComponent<SupplementShootingPlayer>().supplementShootingPlayerMoveStatus = SupplementShootingPlayerMoveStatus.MoveLeft;
        }
    }

    public void EndMove() {
        if (player) {
            player.GetComponent<SupplementShootingPlayer>().supplementShootingPlayerMoveStatus = SupplementShootingPlayerMoveStatus.EndMoveHorizontal;
        }
    }

    public void StartFire() {
        if (player) {
            player.GetComponent<SupplementShootingPlayer>().supplementShootingPlayerFireStatus = SupplementShootingPlayerFireStatus.StartFire;
        }
    }

    public void EndFire() {
        if (player) {
            player.GetComponent<SupplementShootingPlayer>().supplementShootingPlayerFireStatus = SupplementShootingPlayerFireStatus.EndFire;
        }
    }
}
