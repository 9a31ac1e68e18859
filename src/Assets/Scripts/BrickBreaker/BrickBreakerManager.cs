/*
 * Runs one brick-breaker round: it spawns a brick layout, a racket and a ball, copies each brick
 * into a 10×20 cell grid, and answers the cell-by-cell collision queries made while the ball and
 * racket move. A hit destroys the brick at once and adds score, and when the layout has no
 * children left LevelSpeedUp moves to the next level or speed. A miss runs RacketMissBallProcess,
 * which either restarts with the same bricks hidden and shown again through continuePlay, or ends
 * the game through FinishGame. The flags firstPlay and moveWithRacket decide whether the ball
 * follows the racket's sideways steps instead of moving by itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrickBreakerManager : Singleton<BrickBreakerManager>
{
    public GameObject racketPlayerPrefab;
    public GameObject ballPrefab;
    public List<GameObject> listObstaclesPrefab;
    public GameObject destroyBallEffectPrefab;
    /// <summary>
    /// Step interval for the ball: StartGame and EndMoveBallFast set it to
    /// SaveManager.timeMoveBall, and StartMoveBallFast sets it to SaveManager.timeMoveBallFast.
    /// </summary>
    public float timeMoveBall = 0;
    /// <summary>
    /// Base points per brick; UpdateScore adds a speed bonus to it.
    /// </summary>
    public int scoreBreak1Brick = 100;
   

    private GameObject racketPlayer;
    private GameObject ball;
    private GameObject obstacle;

    /// <summary>
    /// Lives left: RacketMissBallProcess removes one per miss and FinishGame resets it to 4.
    /// </summary>
    private int healthPlayer = 4;


    private const int gridWidth = 10;
    private const int gridHeight = 20;
    /// <summary>
    /// Brick lookup indexed [x, y] by truncated world position. Cells of destroyed bricks are not
    /// cleared, but a destroyed Unity object compares equal to null, so GetTransformAtGridPosition
    /// treats those cells as empty.
    /// </summary>
    private Transform[,] grid = new Transform[gridWidth, gridHeight];
    private int currentScore = 0;
    /// <summary>
    /// True only while restarting after a lost life. In that case the existing obstacle is hidden
    /// and later shown again, so broken bricks stay broken; when false, ResetAllObj destroys the
    /// obstacle and clears the grid.
    /// </summary>
    private bool continuePlay = false;
    /// <summary>
    /// Direction given to the ball when it is released after riding on a moving racket.
    /// </summary>
    private BallDirection newBallDirection;
    /// <summary>
    /// Set while the ball's own controller is disabled and the ball is carried along by racket
    /// steps.
    /// </summary>
    private bool moveWithRacket = false;
    /// <summary>
    /// True until StartMoveBallFast first launches the ball; while it is set, the ball rests on the
    /// racket and follows it.
    /// </summary>
    private bool firstPlay = true;

    protected BrickBreakerManager()
    {

    }

    public void StartGame()
    {
        Singleton<GUIManager>.Instance.BoyAction();
        Singleton<AudioManager>.Instance.GameStart();
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(true);
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(healthPlayer);
        // On a continued round the grid still holds the surviving bricks, so the hidden layout is
        // only shown again.
        if (!continuePlay)
        {
            SpawnObstacle();
        }
        else
        {
            obstacle.SetActive(true);
        }
        // The racket spawns at x 5 and the ball at (5, 1), one row above it, so the ball starts
        // resting on the racket.
        SpawnPlayer();
        // Puts back the normal interval in case the previous round ended while the fast interval
        // was active.
        timeMoveBall = SaveManager.timeMoveBall;
        SpawnBall();
    }

    void SpawnObstacle()
    {
        // The layout is chosen by level: level 1 uses index 0, so the list needs at least
        // SaveManager.level entries. Each child's position is truncated into a cell, e.g. a brick
        // at (3.0, 15.0) fills grid[3, 15]; a child outside 0–9 by 0–19 would throw
        // IndexOutOfRangeException.
        obstacle = Instantiate(listObstaclesPrefab[SaveManager.level - 1], new Vector3(0f, 0f, 0f), Quaternion.identity);
        foreach (Transform children in obstacle.transform)
        {
            grid[(int)children.position.x, (int)children.position.y] = children;
        }
    }

    void SpawnPlayer()
    {
        racketPlayer = Instantiate(racketPlayerPrefab, new Vector3(5f, 0f, 0f), Quaternion.identity);
    }

    void SpawnBall()
    {
        ball = Instantiate(ballPrefab, new Vector3(5f, 1f, 0f), Quaternion.identity);
    }

    public void ChangeBallHorizontalPos(int x)
    {
        // The ball copies racket steps only before launch or while it rides on a moving racket.
        if (firstPlay || moveWithRacket)
        {
            ball.transform.position += new Vector3(x, 0f, 0f);
        }
    }



    /// <summary>
    /// True when the given column is directly left of the racket's left edge, e.g. posX 2 with
    /// leftEdge at x 3.
    /// </summary>
    public bool CheckCollisionLeftCornerRacket(int posX)
    {
        if (posX + 1 == (int)racketPlayer.GetComponent<RacketPlayer>().leftEdge.position.x)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Mirror of the left check: posX is directly right of the right edge, e.g. posX 8 with
    /// rightEdge at x 7.
    /// </summary>
    public bool CheckCollisionRightCornerRacket(int posX)
    {
        if (posX - 1 == (int)racketPlayer.GetComponent<RacketPlayer>().rightEdge.position.x)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares columns only. Callers check that the ball is on row 1 before acting on the result.
    /// </summary>
    public bool CheckCollisionRacket()
    {
        foreach (Transform children in racketPlayer.transform)
        {
            if ((int)children.position.x == (int)ball.transform.position.x)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each CheckCollisionVs method probes one or two cells next to ballPos. On a hit it destroys
    /// the brick or bricks, scores once per brick, calls LevelSpeedUp if the layout is now empty,
    /// and returns true. The two-cell variants act only when both cells hold a brick, e.g. a ball
    /// at (4, 10) needs bricks at both (4, 11) and (5, 10).
    /// </summary>
    public bool CheckCollisionVsTopAndRight(Vector2 ballPos)
    {
        Vector2 checkPointTop = ballPos + new Vector2(0, 1);
        Vector2 checkPointRight = ballPos + new Vector2(1, 0);

        if (GetTransformAtGridPosition(checkPointTop) != null
            && GetTransformAtGridPosition(checkPointRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            // DestroyImmediate is used so that the childCount check below already sees the brick
            // gone. Destroy is deferred to the end of the frame, so the last brick would still be
            // counted and the level would not end.
            DestroyImmediate(grid[(int)checkPointTop.x, (int)checkPointTop.y].gameObject);
            DestroyImmediate(grid[(int)checkPointRight.x, (int)checkPointRight.y].gameObject);
            

            // Called twice, once for each destroyed brick.
            UpdateScore();
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsTop(Vector2 ballPos)
    {
        Vector2 checkPointTop = ballPos + new Vector2(0, 1);

        if (GetTransformAtGridPosition(checkPointTop) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointTop.x, (int)checkPointTop.y].gameObject);
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsRight(Vector2 ballPos)
    {
        Vector2 checkPointRight = ballPos + new Vector2(1, 0);

        if (GetTransformAtGridPosition(checkPointRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointRight.x, (int)checkPointRight.y].gameObject);
            UpdateScore();
            
            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsTopRight(Vector2 ballPos)
    {
        Vector2 checkPointTopRight = ballPos + new Vector2(1, 1);


        if (GetTransformAtGridPosition(checkPointTopRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointTopRight.x, (int)checkPointTopRight.y].gameObject);
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsTopAndLeft(Vector2 ballPos)
    {
        Vector2 checkPointTop = ballPos + new Vector2(0, 1);
        Vector2 checkPointLeft = ballPos + new Vector2(-1, 0);

        if (GetTransformAtGridPosition(checkPointTop) != null
            && GetTransformAtGridPosition(checkPointLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointTop.x, (int)checkPointTop.y].gameObject);
            DestroyImmediate(grid[(int)checkPointLeft.x, (int)checkPointLeft.y].gameObject);
            

            UpdateScore();
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsLeft(Vector2 ballPos)
    {
        Vector2 checkPointLeft = ballPos + new Vector2(-1, 0);

        if (GetTransformAtGridPosition(checkPointLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointLeft.x, (int)checkPointLeft.y].gameObject);
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsTopLeft(Vector2 ballPos)
    {
        Vector2 checkPointTopLeft = ballPos + new Vector2(-1, 1);

        if (GetTransformAtGridPosition(checkPointTopLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointTopLeft.x, (int)checkPointTopLeft.y].gameObject);
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }



    /// <summary>
    /// Same pattern as the upper checks, but it probes the row below the ball.
    /// </summary>
    public bool CheckCollisionVsBottomAndRight(Vector2 ballPos)
    {
        Vector2 checkPointBottom = ballPos + new Vector2(0, -1);
        Vector2 checkPointRight = ballPos + new Vector2(1, 0);

        if (GetTransformAtGridPosition(checkPointBottom) != null
            && GetTransformAtGridPosition(checkPointRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointBottom.x, (int)checkPointBottom.y].gameObject);
            DestroyImmediate(grid[(int)checkPointRight.x, (int)checkPointRight.y].gameObject);
            

            UpdateScore();
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsBottom(Vector2 ballPos)
    {
        Vector2 checkPointBottom = ballPos + new Vector2(0, -1);

        if (GetTransformAtGridPosition(checkPointBottom) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointBottom.x, (int)checkPointBottom.y].gameObject);
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsBottomRight(Vector2 ballPos)
    {
        Vector2 checkPointBottomRight = ballPos + new Vector2(1, -1);

        if (GetTransformAtGridPosition(checkPointBottomRight) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointBottomRight.x, (int)checkPointBottomRight.y].gameObject);
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsBottomAndLeft(Vector2 ballPos)
    {
        Vector2 checkPointBottom = ballPos + new Vector2(0, -1);
        Vector2 checkPointLeft = ballPos + new Vector2(-1, 0);

        if (GetTransformAtGridPosition(checkPointBottom) != null
            && GetTransformAtGridPosition(checkPointLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointBottom.x, (int)checkPointBottom.y].gameObject);
            DestroyImmediate(grid[(int)checkPointLeft.x, (int)checkPointLeft.y].gameObject);
            

            UpdateScore();
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    public bool CheckCollisionVsBottomLeft(Vector2 ballPos)
    {
        Vector2 checkPointBottomLeft = ballPos + new Vector2(-1, -1);

        if (GetTransformAtGridPosition(checkPointBottomLeft) != null)
        {
            Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

            DestroyImmediate(grid[(int)checkPointBottomLeft.x, (int)checkPointBottomLeft.y].gameObject);
            UpdateScore();

            if (obstacle.transform.childCount == 0)
            {
                LevelSpeedUp();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns null for any position off the 10×20 board, so probes past a wall or above the top
    /// row count as no brick. Inside the board, coordinates are truncated, e.g. (3.7, 5.2) reads
    /// grid[3, 5].
    /// </summary>
    Transform GetTransformAtGridPosition(Vector2 pos)
    {
        if (pos.y >= gridHeight || pos.y < 0 || pos.x < 0 || pos.x >= gridWidth)
        {
            return null;
        }

        return grid[(int)pos.x, (int)pos.y];
    }

    public void RacketMissBall()
    {
        StartCoroutine(RacketMissBallProcess());
    }

    IEnumerator RacketMissBallProcess()
    {
        // Racket input is disabled so the racket stays still during the 1.2 s explosion, the same
        // lifetime ShowDestroyBallEffect gives the effect.
        racketPlayer.GetComponent<RacketPlayer>().enabled = false;
        Singleton<AudioManager>.Instance.PlayExpolosionPLayer();
        ShowDestroyBallEffect(ball.transform.position);

        yield return new WaitForSeconds(1.2f);
        // The life is taken only after the wait.
        healthPlayer--;
        Singleton<GUIManager>.Instance.UpdatePlayerHealth(healthPlayer);
        if (healthPlayer == 0)
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            Singleton<GUIManager>.Instance.ShowFinishMenu();
            // Game over: FinishGame clears the layout, score and lives.
            continuePlay = false;
            FinishGame();
        }
        else
        {
            Singleton<GUIManager>.Instance.ShowGridEnd();
            // This must be set before ResetAllObj so the obstacle is hidden rather than destroyed
            // with the grid cleared. StartGame shows it again after the grid-end display.
            continuePlay = true;
            ResetAllObj();

            StartCoroutine(FunctionLibrary.CallAfterShowGridEnd(StartGame));
        }
    }

    void ShowDestroyBallEffect(Vector2 pos)
    {
        // The effect goes on row 2, with x rounded by FunctionLibrary.Round and clamped to 1–7,
        // e.g. a ball at x 9 shows at x 7 and one at x 0 shows at x 1. The effect removes itself
        // after 1.2 s.
        pos = FunctionLibrary.Round(pos);

        if (pos.x < 1f)
        {
            pos.x = 1;
        }

        if (pos.x > 7f)
        {
            pos.x = 7;
        }

        pos.y = 2;

        GameObject tempObject = Instantiate(destroyBallEffectPrefab, pos, Quaternion.identity);
        Destroy(tempObject, 1.2f);
    }

    void UpdateScore()
    {
        // Each brick earns the base plus 10 for every speed step above 1: with a base of 100 at
        // speed 3, that is 100 + 2 × 10 = 120.
        currentScore += scoreBreak1Brick + (SaveManager.speed - 1) * gridWidth;
        Singleton<GUIManager>.Instance.UpdateScore(currentScore);

        // The saved high score is raised as soon as the running score passes it.
        if (currentScore > SaveManager.highScoreBrickBreaker)
        {
            SaveManager.highScoreBrickBreaker = currentScore;
            Singleton<GUIManager>.Instance.UpdateGUI();
        }
    }

    void LevelSpeedUp()
    {
        // Set to false before ResetAllObj so the cleared layout is destroyed and the grid emptied
        // for the next level.
        continuePlay = false;
        ResetAllObj();
        Singleton<GUIManager>.Instance.ShowGridWin();

        // Levels run from 1 to 10. Finishing level 10 wraps to level 1 and raises speed by one, up
        // to 10; at speed 10 the level still wraps, but no notification or win sound plays.
        if (SaveManager.level == 10)
        {
            SaveManager.level = 1;

            if (SaveManager.speed < 10)
            {
                Singleton<GUIManager>.Instance.BoyAction();
                SaveManager.speed += 1;
                Singleton<GUIManager>.Instance.UpgradeSpeedNotification();
                Singleton<AudioManager>.Instance.GameWin();
            }
        }
        else
        {
            Singleton<GUIManager>.Instance.BoyAction();
            SaveManager.level += 1;
            Singleton<GUIManager>.Instance.UpgradeLevelNotification();
            Singleton<AudioManager>.Instance.GameWin();
        }

        SaveManager.ChangeGamesSetting();
        Singleton<GUIManager>.Instance.UpdateGUI();
        // The restart waits for the GUI's win-display time; StartGame then spawns the layout for
        // the new level.
        StartCoroutine(FunctionLibrary.CallWithDelay(StartGame, Singleton<GUIManager>.Instance.timeShowingGridWin));
    }

    void ResetAllObj()
    {
        // The next ball starts resting on the racket again.
        firstPlay = true;

        if (racketPlayer != null)
        {
            Destroy(racketPlayer);
        }

        if (ball != null)
        {
            Destroy(ball);
        }

        if (!continuePlay)
        {
            if (obstacle != null)
            {
                Destroy(obstacle);
            }

            for (int y = 0; y < gridHeight; y++)
            {
                for (int x = 0; x < gridWidth; x++)
                {
                    grid[x, y] = null;
                }
            }
        }
        else
        {
            obstacle.SetActive(false);
        }
    }

    public void FinishGame()
    {
        continuePlay = false;
        // Stops coroutines started here, such as a pending delayed StartGame or an
        // EndMoveWithRacket release, so none of them runs after the game ends.
        StopAllCoroutines();
        currentScore = 0;
        Singleton<GUIManager>.Instance.UpdateScore(0);

        healthPlayer = 4;
        Singleton<GUIManager>.Instance.ChangeStatePlayerHealth(false);
        
        // continuePlay is already false at this point, so this destroys the layout and empties the
        // grid.
        ResetAllObj();
        Singleton<GameManager>.Instance.FinishGame();
    }

    /// <summary>
    /// Runs every frame from RacketPlayer.Update and when a move starts. If the racket is moving
    /// right under a launched ball on row 1, the ball's controller is stopped and the ball rides
    /// the racket. EndMoveWithRacket releases it TopRight after 0.175 s, or EndMove releases it
    /// sooner.
    /// </summary>
    public void CheckCollisionWhenMoveRight()
    {
        if (racketPlayer.GetComponent<RacketPlayer>().racketPlayerStatus == RacketPlayerStatus.MoveRight
            && CheckCollisionRacket())
        {
            if ((int)ball.transform.position.y == 1 && !firstPlay)
            {
                ball.GetComponent<BallController>().StopAllCoroutines();
                ball.GetComponent<BallController>().enabled = false;
                moveWithRacket = true;
                newBallDirection = BallDirection.TopRight;
                StartCoroutine(EndMoveWithRacket());
            }
        }
    }

    /// <summary>
    /// Left-hand mirror of CheckCollisionWhenMoveRight; the ball is later released TopLeft.
    /// </summary>
    public void CheckCollisionWhenMoveLeft()
    {
        if (racketPlayer.GetComponent<RacketPlayer>().racketPlayerStatus == RacketPlayerStatus.MoveLeft
            && CheckCollisionRacket())
        {
            if ((int)ball.transform.position.y == 1 && !firstPlay)
            {
                ball.GetComponent<BallController>().StopAllCoroutines();
                ball.GetComponent<BallController>().enabled = false;
                moveWithRacket = true;
                newBallDirection = BallDirection.TopLeft;
                StartCoroutine(EndMoveWithRacket());
            }
        }
    }

    /// <summary>
    /// Sets the status that RacketPlayer.CheckUserInput keeps acting on each frame, so the racket
    /// keeps stepping right without a held key until EndMove or a wall stops it.
    /// </summary>
    public void StartMoveRight()
    {
        if (racketPlayer)
        {
            racketPlayer.GetComponent<RacketPlayer>().racketPlayerStatus = RacketPlayerStatus.MoveRight;
            CheckCollisionWhenMoveRight();
        }
    }

    public void StartMoveLeft()
    {
        if (racketPlayer)
        {
            racketPlayer.GetComponent<RacketPlayer>().racketPlayerStatus = RacketPlayerStatus.MoveLeft;
            CheckCollisionWhenMoveLeft();
        }
    }

    /// <summary>
    /// The EndMove status makes RacketPlayer return to Idle on its next frame. If the ball is
    /// riding the racket, it is released at once with the stored direction instead of waiting for
    /// EndMoveWithRacket.
    /// </summary>
    public void EndMove()
    {
        if (racketPlayer)
        {
            racketPlayer.GetComponent<RacketPlayer>().racketPlayerStatus = RacketPlayerStatus.EndMove;
            if (CheckCollisionRacket())
            {
                if ((int)ball.transform.position.y == 1 && moveWithRacket && !firstPlay)
                {
                    moveWithRacket = false;
                    ball.GetComponent<BallController>().enabled = true;
                    ball.GetComponent<BallController>().direction = newBallDirection;
                    ball.GetComponent<BallController>().Move();
                }
            }
        }
    }

    IEnumerator EndMoveWithRacket()
    {
        yield return new WaitForSeconds(0.175f);

        // Does nothing if EndMove has already released the ball.
        if (moveWithRacket)
        {
            moveWithRacket = false;
            ball.GetComponent<BallController>().enabled = true;
            ball.GetComponent<BallController>().direction = newBallDirection;
            ball.GetComponent<BallController>().Move();
        }
    }

    /// <summary>
    /// The first call launches the ball TopRight from the racket. Every call switches to the fast
    /// interval until EndMoveBallFast.
    /// </summary>
    public void StartMoveBallFast()
    {   
        if (racketPlayer)
        {
            if (firstPlay)
            {
                firstPlay = false;
                ball.GetComponent<BallController>().direction = BallDirection.TopRight;
                ball.GetComponent<BallController>().Move();

                timeMoveBall = SaveManager.timeMoveBallFast;
            }
            else
            {
                timeMoveBall = SaveManager.timeMoveBallFast;
            }
        }
    }

    public void EndMoveBallFast()
    {
        if (racketPlayer)
        {
            timeMoveBall = SaveManager.timeMoveBall;
        }
    }
}
