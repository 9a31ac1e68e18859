/*
 * Runs the frog game mode: StartGame spawns a frog at (4, 0), a river side and crocodile lanes
 * chosen by SaveManager.level, and is re-entered after a death or a level-up. A 10 by 20 Transform
 * grid, indexed [x, y], is the collision map that FrogPlayer queries after each step. Frogs that
 * reach the goal are written into it. Ten arrivals lead to LevelSpeedUp. A collision costs one of
 * four lives and restarts with arrived frogs kept, and the last life ends the game through
 * FinishGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrogManager : Singleton<FrogManager>
{
    public GameObject frogPlayerPrefab;
    public List<GameObject> listRiverSidePrefab;
    public List<GameObject> listOneCrocodilePrefab;
    public List<GameObject> listTwoCrocodilePrefab;
    public List<GameObject> listThreeCrocodilePrefab;
    public GameObject destroyFrogEffectPrefab;
  
    /// <summary>
    /// Arrivals needed per level; UpdateListFrogPlayer compares the arrived-frog count with it.
    /// </summary>
    private const int goal = 10;
    /// <summary>
    /// The frog under control; it is replaced on each spawn and destroyed on a hit, so the null
    /// checks on it also cover the gap before a respawn.
    /// </summary>
    private GameObject frogPlayer;
    private GameObject riverSide;
    /// <summary>
    /// Frogs that reached the goal; kept across deaths and destroyed only when ResetAllObj runs
    /// with continuePlay false.
    /// </summary>
    private List<GameObject> listFrogPlayer = new List<GameObject>();
    /// <summary>
    /// Every spawned crocodile row, kept so ResetAllObj can destroy them.
    /// </summary>
    private List<GameObject> listCrocodile = new List<GameObject>();

    //Grid map
    private const int gridWidth = 10;
    private const int gridHeight = 20;
    /// <summary>
    /// A non-null cell counts as a hit for the frog standing on it.
    /// </summary>
    private Transform[,] grid = new Transform[gridWidth, gridHeight];
    /// <summary>
    /// Set true when crocodiles spawn and false as soon as the frog is hit.
    /// </summary>
    public bool moveCrocodile = true;
    //Score
    int currentScore = 0;
    /// <summary>
    /// Read by ResetAllObj: true keeps arrived frogs after a death, false destroys them.
    /// </summary>
    bool continuePlay = false;
    /// <summary>
    /// Shown on screen as "n/10"; reset on level-up and on finish, but not after a death.
    /// </summary>
    int acrossNumber = 0;
    public int scoreBreak1Brick = 50;
    /// <summary>
    /// Lives; each collision takes one, and reaching 0 ends the game.
    /// </summary>
    int healthPlayer = 4;

    protected FrogManager()
    {

    }
    /// <summary>
    /// Also the restart point after a death or a level-up; health, score and arrival count carry
    /// over because nothing here resets them.
    /// </summary>
    public void StartGame()
    {
        Singleton<GUIManager>.Instance.BoyAction();
        Singleton<AudioManager>.Instance.GameStart();

        Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", acrossNumber + "/" + goal);
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(true);
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(healthPlayer);
      
        SpawnPlayer();
        SpawnRiverSide();
        SpawnCrocodiles();
    }
    #region spawn

    public void SpawnPlayer()
    {
        frogPlayer = Instantiate(frogPlayerPrefab, new Vector3(4, 0, 0), Quaternion.identity);
    }
    /// <summary>
    /// Called by a frog that has just reached the goal, while frogPlayer still refers to it.
    /// </summary>
    public void UpdateListFrogPlayer()
    {
        listFrogPlayer.Add(frogPlayer);
        UpdateScore();
        acrossNumber++;

        Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", acrossNumber + "/" + goal);
        // The list count survives deaths, so the 10th arrival triggers the level-up even when
        // lives were lost along the way.
        if (listFrogPlayer.Count == goal)
        {
            LevelSpeedUp();
        }
        else
        {
            SpawnPlayer();
        }
    }

    void SpawnRiverSide()
    {
        //Spawn river side
        if (SaveManager.level <= 2)
        {
            // Each pair of levels shares a river side prefab: levels 1–2 use index 0, 3–4 index 1,
            // up to 9–10 index 4. No branch matches a level above 10.
            riverSide = Instantiate(listRiverSidePrefab[0], new Vector3(0, 0, 0), Quaternion.identity);
        }
        else if (SaveManager.level <= 4)
        {
            riverSide = Instantiate(listRiverSidePrefab[1], new Vector3(0, 0, 0), Quaternion.identity);
        }
        else if (SaveManager.level <= 6)
        {
            riverSide = Instantiate(listRiverSidePrefab[2], new Vector3(0, 0, 0), Quaternion.identity);
        }
        else if (SaveManager.level <= 8)
        {
            riverSide = Instantiate(listRiverSidePrefab[3], new Vector3(0, 0, 0), Quaternion.identity);
        }
        else if (SaveManager.level <= 10)
        {
            riverSide = Instantiate(listRiverSidePrefab[4], new Vector3(0, 0, 0), Quaternion.identity);
        }
    }
    void SpawnCrocodiles()
    {
        moveCrocodile = true;
        //Level 1, 2
        if (SaveManager.level <= 2)
        {
            // Arguments are the counts of one-, two- and three-crocodile rows and then the lane
            // count; in every case the counts add up to the lanes, e.g. level 9 is 3 + 4 + 1 = 8.
            if (SaveManager.level == 1)
            {
                SpawnCrocodiles(3, 1, 0, 4);
            }

            if (SaveManager.level == 2)
            {
                SpawnCrocodiles(2, 2, 0, 4);
            }
        }
        else if (SaveManager.level <= 4)
        {
            if (SaveManager.level == 3)
            {
                SpawnCrocodiles(3, 2, 0, 5);
            }
            if (SaveManager.level == 4)
            {
                SpawnCrocodiles(2, 3, 0, 5);
            }
        }
        else if (SaveManager.level <= 6)
        {
            if (SaveManager.level == 5)
            {
                SpawnCrocodiles(3, 3, 0, 6);
            }
            if (SaveManager.level == 6)
            {
                SpawnCrocodiles(2, 4, 0, 6);
            }
        }
        else if (SaveManager.level <= 8)
        {
            if (SaveManager.level == 7)
            {
                SpawnCrocodiles(3, 4, 0, 7);
            }
            if (SaveManager.level == 8)
            {
                SpawnCrocodiles(2, 5, 0, 7);
            }
        }
        else if (SaveManager.level <= 10)
        {
            if (SaveManager.level == 9)
            {
                SpawnCrocodiles(3, 4, 1, 8);
            }
            if (SaveManager.level == 10)
            {
                SpawnCrocodiles(2, 4, 2, 8);
            }
        }
    }

   
    /// <summary>
    /// Fills lanes 0 to crocodileNo − 1 in random order with one row each, using the one-crocodile
    /// count first, then two, then three. A prefab is used at most once per call, so each prefab
    /// list must hold at least as many entries as the count asked of it.
    /// </summary>
    void SpawnCrocodiles(int oneCrocodile, int twoCrocodile, int threeCrocodile, int crocodileNo)
    {
        // list prefabs index
        List<int> listOneCrocodileIndex = new List<int>();
        for (int i = 0; i < listOneCrocodilePrefab.Count; i++)
        {
            listOneCrocodileIndex.Add(i);
        }
        List<int> listTwoCrocodileIndex = new List<int>();
        for (int i = 0; i < listTwoCrocodilePrefab.Count; i++)
        {
            listTwoCrocodileIndex.Add(i);
        }
        List<int> listThreeCrocodileIndex = new List<int>();
        for (int i = 0; i < listThreeCrocodilePrefab.Count; i++)
        {
            listThreeCrocodileIndex.Add(i);
        }

        // List number index

        List<int> listCrocodileIndex = new List<int>();
        for (int i = 0; i < crocodileNo; i++)
        {
            listCrocodileIndex.Add(i);
        }

        int randDirect = 1;
        while (listCrocodileIndex.Count > 0)
        {
            
              // Spawn
              int crocodileIndex = Random.Range(0, listCrocodileIndex.Count);
              // (lane × 2 + 2) / 2 is lane + 1, so directions alternate by lane: lane 0 (y = 2)
              // gets −1 and lane 1 (y = 4) gets +1.
              if ((listCrocodileIndex[crocodileIndex] * 2 + 2) / 2 % 2 == 0)
              {
                  randDirect = 1;

              }
              else
              {
                  randDirect = -1;
              }

            if (oneCrocodile > 0)
            {
                oneCrocodile--;
                int i = Random.Range(0, listOneCrocodileIndex.Count);
                // A row's y is lane × 2 + 2, so lanes sit on even rows 2, 4, 6 and so on, the rows
                // a frog reaches with its 2-row jumps.
                GameObject gameObject = Instantiate(listOneCrocodilePrefab[listOneCrocodileIndex[i]],
                    new Vector3(0, listCrocodileIndex[crocodileIndex] * 2 + 2, 0), Quaternion.identity);
                gameObject.GetComponent<Crocodile>().Move(new Vector3(randDirect, 0, 0));
                listCrocodile.Add(gameObject);
                // Removing the index keeps this prefab from being picked again in the same call.
                listOneCrocodileIndex.RemoveAt(i);
               
            }
            else if (twoCrocodile > 0)
            {
                twoCrocodile--;
                int i = Random.Range(0, listTwoCrocodileIndex.Count);
                GameObject gameObject = Instantiate(listTwoCrocodilePrefab[listTwoCrocodileIndex[i]],new Vector3(0, listCrocodileIndex[crocodileIndex] * 2 + 2,0), Quaternion.identity);
                gameObject.GetComponent<Crocodile>().Move(new Vector3(randDirect, 0, 0));
                listCrocodile.Add(gameObject);
                listTwoCrocodileIndex.RemoveAt(i);
                


            }
            else if (threeCrocodile > 0)
            {
                threeCrocodile--;
                int i = Random.Range(0, listThreeCrocodileIndex.Count);
                GameObject gameObject = Instantiate(listThreeCrocodilePrefab[listThreeCrocodileIndex[i]],new Vector3(0, listCrocodileIndex[crocodileIndex] * 2 + 2,0), Quaternion.identity);
                gameObject.GetComponent<Crocodile>().Move(new Vector3(randDirect, 0, 0));
                listCrocodile.Add(gameObject);
                listThreeCrocodileIndex.RemoveAt(i);
                

            }
            // Removing the chosen lane makes the loop run exactly crocodileNo times.
            listCrocodileIndex.RemoveAt(crocodileIndex);

        }

    }
    #endregion


    #region UpdateGrid
    /// <summary>
    /// Any cell already holding this transform is cleared first, so a transform occupies at most
    /// one cell at a time.
    /// </summary>
    public void UpdateGrid(Transform mino)
    {

        // Clear
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                if (grid[x, y] != null)
                {
                    if (grid[x, y] == mino)
                    {
                        grid[x, y] = null;
                    }
                }
            }
        }
        Vector2 roundPos = FunctionLibrary.Round(mino.position);
        // A position outside the 10 by 20 grid is not stored, but its old cell has still been
        // cleared.
        if (roundPos.y >= 0 && roundPos.y < gridHeight && roundPos.x >= 0 && roundPos.x < gridWidth)
        {
            grid[(int)roundPos.x, (int)roundPos.y] = mino;
        }
    }

    public Transform GetTransformAtGridPosition(Vector2 _pos)
    {
        Vector2 PosRounded = FunctionLibrary.Round(_pos);
        // Out-of-range positions read as empty, so nothing off the grid counts as a hit.
        if (PosRounded.y >= gridHeight || PosRounded.y < 0 || PosRounded.x < 0 || PosRounded.x >= gridWidth)
        {
            return null;
        }
        else
        {
            return grid[(int)PosRounded.x, (int)PosRounded.y];
        }
    }

    #endregion

    #region CheckCollision
    public bool CheckFrogCollisionVsCrocodile()
    {

        // A destroyed frog compares equal to null under Unity's rules, so this returns false
        // between a hit and the respawn.
        if (frogPlayer != null)
        {
            Transform targetBlock = GetTransformAtGridPosition(frogPlayer.transform.position);
            if (targetBlock)
            {
                return true;

            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// The effect reads frogPlayer's position, so it must run before the frog is destroyed.
    /// DestroyImmediate makes frogPlayer null at once, so StartMove calls and collision checks
    /// ignore it until StartGame spawns a new frog.
    /// </summary>
    public void FrogCollisionVsCrocodile()
    {
        Singleton<AudioManager>.Instance.PlayExpolosionPLayer();
        ShowDestroyFrogEffect();
        DestroyImmediate(frogPlayer);
        StartCoroutine(FrogCollisionVsCrocodileProcess());
        moveCrocodile = false;
    }
    IEnumerator FrogCollisionVsCrocodileProcess()
    {
        // The wait equals the 1.2 second lifetime given to the destroy effect.
        yield return new WaitForSeconds(1.2f);
      
        healthPlayer--;
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(healthPlayer);
        // The last life goes to FinishGame. Otherwise the board is rebuilt with continuePlay true
        // so arrived frogs stay, and StartGame runs again through
        // FunctionLibrary.CallAfterShowGridEnd.
        if (healthPlayer == 0)
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            Singleton<GUIManager>.Instance.ShowFinishMenu();
            FinishGame();
        }
        else
        {
            
            Singleton<GUIManager>.Instance.ShowGridEnd();
            continuePlay = true;
            ResetAllObj();
            StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
            
        }

    }
    #endregion
    #region FinishGame
    /// <summary>
    /// The whole grid is cleared first; with continuePlay true the arrived frogs are then written
    /// back, because clearing removed them too.
    /// </summary>
    void ResetAllObj()
    {
        if (frogPlayer != null)
        {
            Destroy(frogPlayer);
        }
        if (riverSide != null)
        {
            Destroy(riverSide);
        }
        for (int i = 0; i < listCrocodile.Count; i++)
        {
            Destroy(listCrocodile[i]);
        }
        listCrocodile.Clear();
     
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
               
                    grid[x, y] = null;
               
            }
        }
        if (continuePlay == false)
        {

            for (int i = 0; i < listFrogPlayer.Count; i++)
            {
                Destroy(listFrogPlayer[i]);
            }
            listFrogPlayer.Clear();
        }
        else
        {
            for (int i = 0; i < listFrogPlayer.Count; i++)
            {
                UpdateGrid(listFrogPlayer[i].transform);
            }
        }
    }
   
    void ShowDestroyFrogEffect()
    {
        Vector2 PosRounded = FunctionLibrary.Round(frogPlayer.transform.position);
        // Clamps the effect's x to 1..7, e.g. a frog hit at x = 9 shows its effect at x = 7.
        if (PosRounded.x < 1)
        {
            PosRounded.x = 1;
        }
        if (PosRounded.x > 7)
        {
            PosRounded.x = 7;
        }
        GameObject destroyFrogEffect = Instantiate(destroyFrogEffectPrefab, PosRounded, Quaternion.identity);
        Destroy(destroyFrogEffect, 1.2f);
    }
    public void FinishGame()
    {
        continuePlay = false;
        // Stops any pending restart coroutine before the board is reset.
        StopAllCoroutines();
        currentScore = 0;
        Singleton<GUIManager>.Instance.UpdateScore(0);
        healthPlayer = 4;
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(false);
        acrossNumber = 0;
        Singleton<GUIManager>.Instance.UpdateStatusGame(string.Empty, string.Empty);

        // With continuePlay false, this also destroys the arrived frogs.
        ResetAllObj();
        Singleton<GameManager>.Instance.FinishGame();
    }

    #endregion
    #region UpdateScore
    void UpdateScore()
    {
        // Each arrival scores scoreBreak1Brick (50 by default) plus 25 per speed step and per
        // level above 1: at speed 2, level 3, that is 50 + 25 + 50 = 125.
        currentScore += scoreBreak1Brick + (SaveManager.speed - 1) * 25 + (SaveManager.level - 1) * 25;
        Singleton<GUIManager>.Instance.UpdateScore(currentScore);

        if (currentScore > SaveManager.highScoreFrog)
        {
            SaveManager.highScoreFrog = currentScore;
            Singleton<GUIManager>.Instance.UpdateGUI();
        }
    }

    void LevelSpeedUp()
    {
        // continuePlay false makes ResetAllObj destroy the arrived frogs, so the new level starts
        // with an empty goal row.
        continuePlay = false;
        ResetAllObj();
        Singleton<GUIManager>.Instance.ShowGridWin();
        // After level 10 the level wraps to 1 and speed rises until it reaches 10; at speed 10 the
        // level still wraps, but with no notification or sound.
        if (SaveManager.level == 10)
        {
            SaveManager.level = 1;
            
            if (SaveManager.speed < 10)
            {
                Singleton<GUIManager>.Instance.BoyAction();
                SaveManager.speed++;
                Singleton<GUIManager>.Instance.UpgradeSpeedNotification();
                Singleton<AudioManager>.Instance.GameWin();
          

            }
           

        }
        else
        {
            Singleton<GUIManager>.Instance.BoyAction();
            SaveManager.level++;
            Singleton<GUIManager>.Instance.UpgradeLevelNotification();
            Singleton<AudioManager>.Instance.GameWin();
         
        }
        SaveManager.ChangeGamesSetting();
        Singleton<GUIManager>.Instance.UpdateGUI();
        acrossNumber = 0;
        Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", acrossNumber + "/" + goal);
        // StartGame is delayed by GUIManager's timeShowingGridWin, so the win grid shown above
        // comes first.
        StartCoroutine(FunctionLibrary.CallWithDelay(StartGame, Singleton<GUIManager>.Instance.timeShowingGridWin));
    }
    #endregion



    #region StartFrogMove
    /// <summary>
    /// Queues a step that FrogPlayer.CheckInput performs on its next Update; does nothing while no
    /// frog exists.
    /// </summary>
    public void StartMoveRight()
    {
        if (frogPlayer)
        {
            frogPlayer.GetComponent<FrogPlayer>().frogMoveStatus = FrogMoveStatus.MoveRight;
        }
    }

    public void StartMoveLeft()
    {
        if (frogPlayer)
        {
            frogPlayer.GetComponent<FrogPlayer>().frogMoveStatus = FrogMoveStatus.MoveLeft;
        }
    }

    public void StartMoveDown()
    {
        if (frogPlayer)
        {
            frogPlayer.GetComponent<FrogPlayer>().frogMoveStatus = FrogMoveStatus.MoveDown;
        }
    }

    public void StartMoveUp()
    {
        if (frogPlayer)
        {
            frogPlayer.GetComponent<FrogPlayer>().frogMoveStatus = FrogMoveStatus.MoveUp;
        }
    }
    #endregion
}
