/*
 * Runs one ping-pong session on a 10 by 20 cell board. It spawns the paddle, the ball and the
 * level's obstacle prefab, records each obstacle piece in a shared grid, and answers the neighbour
 * and paddle queries PongController makes on every ball step. Paddle input arrives through
 * StartMoveLeft, StartMoveRight, EndMove and the fast-ball pair, which can launch the ball or
 * carry it briefly. A ball passing the top ends in IHasScore and UpdateScore, which count kicks
 * toward the goal and advance level or speed. A ball lost at the bottom ends in
 * PaddleMissBallProcess, which spends a life, and continuePlay decides whether ResetAllObj keeps
 * or discards the obstacle and its grid entries for the next StartGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class PingPongManager : Singleton<PingPongManager>
{
    public GameObject paddlePlayerPrefab;
    public GameObject pongPrefab;
    /// <summary>
    /// Indexed by SaveManager.level - 1, and LevelSpeedUp lets level reach 10 before wrapping, so
    /// the list needs an entry for each level from 1 to 10.
    /// </summary>
    public List<GameObject> listObstaclesPrefab;
    public GameObject destroyPongEffectPrefab;

    /// <summary>
    /// Seconds between ball steps, read by PongController before each wait; StartGame and
    /// EndMoveBallFast set it to SaveManager.timeMoveBall, StartMoveBallFast to
    /// SaveManager.timeMoveBallFast.
    /// </summary>
    public float timeMovePong;
    /// <summary>
    /// Base points for each kick, added with the speed and level bonus in UpdateScore.
    /// </summary>
    public int scoreBreak1Brick = 100;
    /// <summary>
    /// Lives left; PaddleMissBallProcess takes one per miss and FinishGame refills it to 4.
    /// </summary>
    private int healthPlayer = 4;
    private GameObject paddlePlayer;
    private GameObject pong;
    private GameObject obstacle;
    private const int gridWidth = 10;
    private const int gridHeight = 20;
    /// <summary>
    /// Obstacle pieces indexed [x, y] by truncated world position, with null meaning an open cell;
    /// lookups from the ball go through GetTransformAtGridPosition.
    /// </summary>
    private Transform[,] grid = new Transform[gridWidth, gridHeight];
    private int currentScore;
    /// <summary>
    /// True while the ball rests on the paddle before launch: ChangePongHorizontalPos carries it,
    /// StartMoveBallFast launches it, and the paddle-carry checks ignore it.
    /// </summary>
    private bool firstPlay = true;
    /// <summary>
    /// When true, ResetAllObj only hides the obstacle and StartGame shows it again with its grid
    /// cells intact; when false the obstacle is destroyed and a new one is spawned.
    /// </summary>
    private bool continuePlay;
    /// <summary>
    /// Kicks scored toward goal in the current level; reaching goal triggers LevelSpeedUp.
    /// </summary>
    private int currentKick;
    private const int goal = 10;
    /// <summary>
    /// Direction the ball takes when a paddle carry ends, chosen by the move checks.
    /// </summary>
    private PongDirection newPongDirection;
    /// <summary>
    /// True while a moving paddle carries a ball that landed on it; whichever of EndMove and
    /// EndMoveWithPaddle runs first clears it and relaunches the ball, so the release happens once.
    /// </summary>
    private bool moveWithPaddle;

    protected PingPongManager()
    {
    }

    /// <summary>
    /// Called for each new level and after a lost life: shows goal progress and lives, spawns a new
    /// obstacle unless continuePlay asks to reuse the hidden one, places the paddle at (5, 0),
    /// resets the step time to normal speed and places the resting ball one row above at (5, 1).
    /// </summary>
    public void StartGame()
    {
        Singleton<GUIManager>.Instance.BoyAction();
        Singleton<AudioManager>.Instance.GameStart();
        Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", currentKick + "/" + goal);
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(true);
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(healthPlayer);
        if (!continuePlay)
        {
            SpawnObstacle();
        }
        else
        {
            obstacle.SetActive(true);
        }

        SpawnPlayer();
        timeMovePong = SaveManager.timeMoveBall;
        SpawnPong();
    }

    /// <summary>
    /// Pieces in the prefab's first two child groups go into the grid at their truncated positions,
    /// so a piece at (3, 15) fills grid[3, 15]; pieces must lie within x 0..9 and y 0..19 for the
    /// array index to hold.
    /// </summary>
    void SpawnObstacle()
    {
        obstacle = Instantiate(listObstaclesPrefab[SaveManager.level - 1], new Vector3(0, 0, 0), Quaternion.identity);
        foreach (Transform child in obstacle.transform.GetChild(0))
        {
            grid[(int) child.position.x, (int) child.position.y] = child;
        }

        foreach (Transform child in obstacle.transform.GetChild(1))
        {
            grid[(int) child.position.x, (int) child.position.y] = child;
        }
    }

    /// <summary>
    /// Clears every cell in the row at the second group's own y, then re-enters each of that
    /// group's pieces at its current cell, so the grid follows that group after it moves.
    /// </summary>
    public void UpdatePaddleEnemyInGrid()
    {
        for (int i = 0; i < gridWidth; i++)
        {
            grid[i, (int) obstacle.transform.GetChild(1).position.y] = null;
        }

        foreach (Transform child in obstacle.transform.GetChild(1))
        {
            grid[(int) child.position.x, (int) child.position.y] = child;
        }
    }

    void SpawnPlayer()
    {
        paddlePlayer = Instantiate(paddlePlayerPrefab, new Vector3(5, 0, 0), Quaternion.identity);
    }

    void SpawnPong()
    {
        pong = Instantiate(pongPrefab, new Vector3(5, 1, 0), Quaternion.identity);
    }

    /// <summary>
    /// Shifts the ball x cells along with the paddle, but only while it rests before launch or is
    /// being carried; during flight the call does nothing.
    /// </summary>
    public void ChangePongHorizontalPos(int x)
    {
        if (firstPlay || moveWithPaddle)
        {
            pong.transform.position += new Vector3(x, 0, 0);
        }
    }

    /// <summary>
    /// True when the ball's column is one left of the paddle's left edge, where a ball falling
    /// rightward meets that corner; e.g. posX 3 with the edge at x 4.
    /// </summary>
    public bool CheckCollisionLeftCornerPaddle(int posX)
    {
        if (posX + 1 == (int) paddlePlayer.GetComponent<PaddlePlayer>().leftEdge.position.x)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Mirror of the left test: posX 7 with the right edge at 6 gives true.
    /// </summary>
    public bool CheckCollisionRightCornerPaddle(int posX)
    {
        if (posX - 1 == (int) paddlePlayer.GetComponent<PaddlePlayer>().rightEdge.position.x)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares truncated x of each paddle child with the ball's, so any piece under the ball's
    /// column counts; rows are not compared, and callers confirm the ball is on row 1.
    /// </summary>
    public bool CheckCollisionPaddle()
    {
        foreach (Transform child in paddlePlayer.transform)
        {
            if ((int) child.position.x == (int) pong.transform.position.x)
            {
                return true;
            }
        }

        return false;
    }

    #region Check Collision Obsstacle

    /// <summary>
    /// Each check below reads neighbour cells of a rounded ball position and plays the move sound
    /// on a hit; this one needs both the cell above and the cell to the right filled.
    /// </summary>
    public bool CheckCollisionVsTopAndRight(Vector2 pongPos)
    {
        Vector2 posTop = pongPos + new Vector2(0, 1);
        Vector2 posTopRight = pongPos + new Vector2(1, 0);
        if (GetTransformAtGridPosition(posTop) != null && GetTransformAtGridPosition(posTopRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsTop(Vector2 pongPos)
    {
        Vector2 posTop = pongPos + new Vector2(0, 1);
        if (GetTransformAtGridPosition(posTop) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsRight(Vector2 pongPos)
    {
        Vector2 posRight = pongPos + new Vector2(1, 0);
        if (GetTransformAtGridPosition(posRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the diagonal cell; PongController asks this last, once top and right came back open.
    /// </summary>
    public bool CheckCollisionVsTopRight(Vector2 pongPos)
    {
        Vector2 posTopRight = pongPos + new Vector2(1, 1);
        if (GetTransformAtGridPosition(posTopRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsTopAndLeft(Vector2 pongPos)
    {
        Vector2 posTop = pongPos + new Vector2(0, 1);
        Vector2 posTopLeft = pongPos + new Vector2(-1, 0);
        if (GetTransformAtGridPosition(posTop) != null && GetTransformAtGridPosition(posTopLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsLeft(Vector2 pongPos)
    {
        Vector2 posLeft = pongPos + new Vector2(-1, 0);
        if (GetTransformAtGridPosition(posLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsTopLeft(Vector2 pongPos)
    {
        Vector2 posTopLeft = pongPos + new Vector2(-1, 1);
        if (GetTransformAtGridPosition(posTopLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both the cell below and the cell to the right must be filled.
    /// </summary>
    public bool CheckCollisionVsBottomAndRight(Vector2 pongPos)
    {
        Vector2 posBottom = pongPos + new Vector2(0, -1);
        Vector2 posRight = pongPos + new Vector2(1, 0);
        if (GetTransformAtGridPosition(posBottom) != null && GetTransformAtGridPosition(posRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsBottom(Vector2 pongPos)
    {
        Vector2 posBottom = pongPos + new Vector2(0, -1);
        if (GetTransformAtGridPosition(posBottom) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsBottomRight(Vector2 pongPos)
    {
        Vector2 posBottomRight = pongPos + new Vector2(1, -1);
        if (GetTransformAtGridPosition(posBottomRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsBottomAndLeft(Vector2 pongPos)
    {
        Vector2 posBottom = pongPos + new Vector2(0, -1);
        Vector2 posLeft = pongPos + new Vector2(-1, 0);
        if (GetTransformAtGridPosition(posBottom) != null && GetTransformAtGridPosition(posLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    public bool CheckCollisionVsBottomLeft(Vector2 pongPos)
    {
        Vector2 posBottomLeft = pongPos + new Vector2(-1, -1);
        if (GetTransformAtGridPosition(posBottomLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayMove();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Cells beyond the 10 by 20 board read as open, so walls are left to PongController's bounds
    /// rules; in-range positions are truncated to indices.
    /// </summary>
    Transform GetTransformAtGridPosition(Vector2 pos)
    {
        if (pos.y >= gridHeight || pos.y < 0 || pos.x < 0 || pos.x >= gridWidth)
        {
            return null;
        }

        return grid[(int) pos.x, (int) pos.y];
    }

    #endregion

    public void PaddleMissBall()
    {
        StartCoroutine(PaddleMissBallProcess());
    }

    /// <summary>
    /// Disables paddle input, shows the burst and waits 1.2 s, matching the effect's lifetime, then
    /// takes a life; with none left the session ends, otherwise the board is reset in keep mode and
    /// StartGame runs after the end grid.
    /// </summary>
    IEnumerator PaddleMissBallProcess()
    {
        paddlePlayer.GetComponent<PaddlePlayer>().enabled = false;
        Singleton<AudioManager>.Instance.PlayExpolosionPLayer();
        ShowDestroyPongEffect(pong.transform.position);
        yield return new WaitForSeconds(1.2f);

        healthPlayer--;
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(healthPlayer);
        // ResetAllObj zeroes currentKick, so the count is saved here and restored afterwards,
        // keeping progress such as 7/10 across a lost life.
        int _currentKick = currentKick;
        // FinishGame refills health to 4 after the finish menu is shown.
        if (healthPlayer == 0)
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            Singleton<GUIManager>.Instance.ShowFinishMenu();
            continuePlay = false;
            FinishGame();
        }
        else
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            // Keep mode: the obstacle is only hidden and its grid cells stay for StartGame to
            // reuse.
            continuePlay = true;
            ResetAllObj();
            currentKick = _currentKick;

            StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
        }
    }

    // khi danh bong vao chu
    public void HasScore()
    {
        StartCoroutine(IHasScore());
    }

    // chu an bong
    public IEnumerator IHasScore()
    {
        // Waits one step so the ball is seen leaving, then returns the paddle to (5, 0) and
        // replaces the ball with a fresh one resting at (5, 1); DestroyImmediate removes the old
        // ball and its coroutines before the new one is spawned.
        yield return new WaitForSeconds(timeMovePong);
        Singleton<AudioManager>.Instance.PlayLineClear();
        paddlePlayer.transform.position = new Vector3(5, 0, 0);
        if (pong != null)
        {
            DestroyImmediate(pong);
        }

        SpawnPong();
        // The next launch must come from the player through StartMoveBallFast.
        firstPlay = true;
        UpdateScore();
    }

    /// <summary>
    /// Puts the burst on row 2 with x rounded and held to 1..7; a ball at (9.4, 0) gives (7, 2) and
    /// one at (0, 0) gives (1, 2).
    /// </summary>
    void ShowDestroyPongEffect(Vector2 pos)
    {
        pos = FunctionLibrary.Round(pos);
        if (pos.x < 1)
        {
            pos.x = 1;
        }

        if (pos.x > 7)
        {
            pos.x = 7;
        }

        pos.y = 2;
        var obj = Instantiate(destroyPongEffectPrefab, pos, Quaternion.identity);
        Destroy(obj, 1.2f);
    }

    /// <summary>
    /// Each kick adds scoreBreak1Brick plus 10 per speed and per level above 1; at speed 3, level 2
    /// and the default 100 that is 100 + 20 + 10 = 130, and a new best is stored in SaveManager.
    /// </summary>
    void UpdateScore()
    {
        currentScore += scoreBreak1Brick + (SaveManager.speed - 1) * 10 +
                        (SaveManager.level - 1) * 10;
        Singleton<GUIManager>.Instance.UpdateScore(currentScore);
        if (currentScore > SaveManager.highScorePingPong)
        {
            SaveManager.highScorePingPong = currentScore;
            Singleton<GUIManager>.Instance.UpdateGUI();
        }
        currentKick++;
        Singleton<GUIManager>.Instance.UpdateStatusGame("g o a l", currentKick + "/" + goal);
        // The tenth kick resets the count and moves on through LevelSpeedUp instead of the usual
        // BoyAction.
        if (currentKick == goal)
        {
            currentKick = 0;
            LevelSpeedUp();
        }
        else
        {
            Singleton<GUIManager>.Instance.BoyAction();
        }
    }

    /// <summary>
    /// Clears the board fully, since continuePlay is false, then advances: levels 1..9 rise by one,
    /// level 10 wraps to 1 and raises speed while it is below 10. At level 10 and speed 10 the
    /// level still wraps, with no notification or win sound.
    /// </summary>
    void LevelSpeedUp()
    {
        continuePlay = false;
        ResetAllObj();
        Singleton<GUIManager>.Instance.ShowGridWin();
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
        // StartGame waits for the win grid's display time and then spawns the new level's
        // obstacle.
        StartCoroutine(FunctionLibrary.CallWithDelay(StartGame,
            Singleton<GUIManager>.Instance.timeShowingGridWin));
    }

    /// <summary>
    /// Always removes paddle and ball and zeroes currentKick, and callers that need the count
    /// restore it themselves; Unity's Destroy takes effect at the end of the frame.
    /// </summary>
    void ResetAllObj()
    {
        firstPlay = true;
        if (paddlePlayer != null)
        {
            Destroy(paddlePlayer);
        }

        if (pong != null)
        {
            Destroy(pong);
        }

        currentKick = 0;
        if (!continuePlay)
        {
            if (obstacle != null)
            {
                Destroy(obstacle);
            }

            // Every cell is emptied so the next obstacle does not meet pieces of the old one.
            for (int y = 0; y < gridHeight; ++y)
            {
                for (int x = 0; x < gridWidth; ++x)
                {
                    grid[x, y] = null;
                }
            }
        }
        else
        {
            // Grid entries stay as they are, so the reactivated obstacle resumes with the same
            // cells.
            obstacle.SetActive(false);
        }
    }

    // Dừng chơi
    public void FinishGame()
    {
        // Cleared first so ResetAllObj destroys the obstacle instead of hiding it;
        // StopAllCoroutines also cancels a pending restart or score step on this manager.
        continuePlay = false;
        StopAllCoroutines();

        currentScore = 0;
        Singleton<GUIManager>.Instance.UpdateScore(0);
        healthPlayer = 4;
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(false);
        ResetAllObj();
        Singleton<GameManager>.Instance.FinishGame();
    }

    #region Xử lí 2 sự kiện đặc biệt

    /// <summary>
    /// When the paddle starts moving right under a launched ball on row 1, the ball's stepping is
    /// halted and it rides the paddle, to leave TopRight when EndMove or the 0.175 s timer releases
    /// it.
    /// </summary>
    public void CheckCollisionWhenMoveRight()
    {
        if (paddlePlayer.GetComponent<PaddlePlayer>().paddlePlayerStatus == PaddlePlayerStatus.MoveRight)
        {
            if (CheckCollisionPaddle())
            {
                if ((int) pong.transform.position.y == 1 && !firstPlay)
                {
                    pong.GetComponent<PongController>().StopAllCoroutines();
                    pong.GetComponent<PongController>().enabled = false;

                    moveWithPaddle = true;
                    newPongDirection = PongDirection.TopRight;
                    StartCoroutine(EndMoveWithPaddle());
                }
            }
        }
    }

    /// <summary>
    /// Mirror of the right-hand carry, releasing the ball TopLeft.
    /// </summary>
    public void CheckCollisionWhenMoveLeft()
    {
        if (paddlePlayer.GetComponent<PaddlePlayer>().paddlePlayerStatus == PaddlePlayerStatus.MoveLeft)
        {
            if (CheckCollisionPaddle())
            {
                if ((int) pong.transform.position.y == 1 && !firstPlay)
                {
                    pong.GetComponent<PongController>().StopAllCoroutines();
                    pong.GetComponent<PongController>().enabled = false;

                    moveWithPaddle = true;
                    newPongDirection = PongDirection.TopLeft;
                    StartCoroutine(EndMoveWithPaddle());
                }
            }
        }
    }

    /// <summary>
    /// The status is set before the check because the check reads it.
    /// </summary>
    public void StartMoveRight()
    {
        if (paddlePlayer)
        {
            paddlePlayer.GetComponent<PaddlePlayer>().paddlePlayerStatus = PaddlePlayerStatus.MoveRight;
            CheckCollisionWhenMoveRight();
        }
    }

    public void StartMoveLeft()
    {
        if (paddlePlayer)
        {
            paddlePlayer.GetComponent<PaddlePlayer>().paddlePlayerStatus = PaddlePlayerStatus.MoveLeft;
            CheckCollisionWhenMoveLeft();
        }
    }

    /// <summary>
    /// Releasing the button during a carry launches the ball at once, ahead of the timer; the
    /// moveWithPaddle test stops a second launch.
    /// </summary>
    public void EndMove()
    {
        if (paddlePlayer)
        {
            paddlePlayer.GetComponent<PaddlePlayer>().paddlePlayerStatus = PaddlePlayerStatus.EndMove;
            if (CheckCollisionPaddle())
            {
                if ((int) pong.transform.position.y == 1 && moveWithPaddle && !firstPlay)
                {
                    moveWithPaddle = false;
                    pong.GetComponent<PongController>().enabled = true;
                    pong.GetComponent<PongController>().direction = newPongDirection;
                    pong.GetComponent<PongController>().Move();
                }
            }
        }
    }

    /// <summary>
    /// Fallback release after 0.175 s, skipped if EndMove already cleared moveWithPaddle.
    /// </summary>
    IEnumerator EndMoveWithPaddle()
    {
        yield return new WaitForSeconds(0.175f);
        if (moveWithPaddle)
        {
            moveWithPaddle = false;
            pong.GetComponent<PongController>().enabled = true;
            pong.GetComponent<PongController>().direction = newPongDirection;
            pong.GetComponent<PongController>().Move();
        }
    }

    #endregion

    #region Xử lí 2 sự kiện muốn bóng nhanh hơn khi ko di chuyển

    /// <summary>
    /// First press launches a resting ball TopRight; each press also switches to the fast step
    /// time, which PongController picks up on its next wait.
    /// </summary>
    public void StartMoveBallFast()
    {
        if (paddlePlayer)
        {
            if (firstPlay)
            {
                firstPlay = false;
                pong.GetComponent<PongController>().direction = PongDirection.TopRight;
                pong.GetComponent<PongController>().Move();
                timeMovePong = SaveManager.timeMoveBallFast;
            }
            else
            {
                timeMovePong = SaveManager.timeMoveBallFast;
            }
        }
    }

    /// <summary>
    /// Restores the normal step time and leaves the launch state alone.
    /// </summary>
    public void EndMoveBallFast()
    {
        if (paddlePlayer)
        {
            timeMovePong = SaveManager.timeMoveBall;
        }
    }

    #endregion
}
