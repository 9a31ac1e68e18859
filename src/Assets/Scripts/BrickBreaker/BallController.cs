/*
 * Moves the Brick Breaker ball one diagonal cell per step within columns 0–9 and rows 2–19. Move
 * starts MoveProcess, which adds the offset for the current direction. Inside the grid,
 * MoveProcess waits BrickBreakerManager.Instance.timeMoveBall, lets CheckCollisionVsObstacle turn
 * the ball off bricks and calls Move again, so every step is a new coroutine. A step that leaves
 * the grid goes to the exit cases. At a wall Bounce undoes the step and turns the ball; on row 1
 * the manager's racket checks either Turn the ball upward or let it drop and call RacketMissBall,
 * after which no further step is started.
 */
using System.Collections;
using UnityEngine;

// The Brick Breaker ball: does for BrickBreakerManager what PongController does for PingPongManager,
// but bounces off the top wall where the pong scores.
public class BallController : MonoBehaviour
{
    /// <summary>
    /// Read at the start of each step. Idle matches no case, so the previous directionOffset is
    /// reused, which is zero before the first step.
    /// </summary>
    public BallDirection direction;

    /// <summary>
    /// The last step's offset. Bounce subtracts it, so it must still hold that value until Turn's
    /// Move overwrites it.
    /// </summary>
    private Vector3 directionOffset;
    private Vector3 topRight = new Vector3(1, 1, 0);
    private Vector3 topLeft = new Vector3(-1, 1, 0);
    private Vector3 bottomRight = new Vector3(1, -1, 0);
    private Vector3 bottomLeft = new Vector3(-1, -1, 0);

    private void Start()
    {
        direction = BallDirection.Idle;
    }

    public void Move()
    {
        // Each call starts its own chain of steps, so calling it while a chain is running would
        // move the ball twice per step.
        StartCoroutine(MoveProcess());
    }

    IEnumerator MoveProcess()
    {
        if (direction == BallDirection.TopRight)
        {
            directionOffset = topRight;
        }
        if (direction == BallDirection.TopLeft)
        {
            directionOffset = topLeft;
        }
        if (direction == BallDirection.BottomRight)
        {
            directionOffset = bottomRight;
        }
        if (direction == BallDirection.BottomLeft)
        {
            directionOffset = bottomLeft;
        }

        transform.position += directionOffset;
        int x = (int)transform.position.x;
        int y = (int)transform.position.y;
        float timeMoveBall = BrickBreakerManager.Instance.timeMoveBall;
        if (CheckIsInsideGrid())
        {
            yield return new WaitForSeconds(timeMoveBall);
            // Repeated because a turn made in one pass is only rechecked by the blocks below it in
            // CheckCollisionVsObstacle. For example, BottomLeft turned to TopRight is only
            // rechecked on the next pass.
            CheckCollisionVsObstacle();
            CheckCollisionVsObstacle();
            CheckCollisionVsObstacle();
            Move();
        }
        else if (direction == BallDirection.TopRight)
        {
            // For example, from (9,19) the step lands on (10,20), so the ball goes back to (9,19)
            // and then on to (8,18) in the same frame.
            if (y == 20)
            {
                Bounce(x == 10 ? BallDirection.BottomLeft : BallDirection.BottomRight);
            }
            else if (x == 10)
            {
                // From (9,10) the ball lands on (10,11), and Bounce takes it to (8,11) within this
                // step, before the usual wait.
                Bounce(BallDirection.TopLeft);
            }
        }
        else if (direction == BallDirection.TopLeft)
        {
            if (y == 20)
            {
                Bounce(transform.position.x == -1 ? BallDirection.BottomRight : BallDirection.BottomLeft);
            }
            else if (x == -1)
            {
                Bounce(BallDirection.TopRight);
            }
        }
        else if (direction == BallDirection.BottomRight)
        {
            // Row 1 reached moving right. x = 10 on that row fails this test and is bounced off
            // the wall below instead.
            if (y == 1 && x >= 1 && x <= 9)
            {
                // The corner test comes first, so a left-corner hit sends the ball back up-left
                // even when CheckCollisionRacket would also pass.
                if (BrickBreakerManager.Instance.CheckCollisionLeftCornerRacket(x))
                {
                    // The ball stays on row 1 for one wait; Turn then moves it up from there
                    // without stepping back.
                    yield return new WaitForSeconds(timeMoveBall);
                    Turn(BallDirection.TopLeft);
                }
                else if (BrickBreakerManager.Instance.CheckCollisionRacket()
                    || (x == 9 && BrickBreakerManager.Instance.CheckCollisionRightCornerRacket(x)))
                {
                    yield return new WaitForSeconds(timeMoveBall);
                    Turn(BallDirection.TopRight);
                }
                else
                {
                    yield return new WaitForSeconds(timeMoveBall);
                    // Missed: one more step below row 1. At column 9 that step goes down-left, so
                    // x stays within 0–9.
                    transform.position += x == 9 ? bottomLeft : directionOffset;
                    yield return new WaitForSeconds(timeMoveBall / 2);
                    BrickBreakerManager.Instance.RacketMissBall();
                }
            }
            else if (x > 9)
            {
                Bounce(BallDirection.BottomLeft);
            }
        }
        else if (direction == BallDirection.BottomLeft)
        {
            if (y == 1 && x >= 0 && x <= 8)
            {
                if (BrickBreakerManager.Instance.CheckCollisionRightCornerRacket(x))
                {
                    yield return new WaitForSeconds(timeMoveBall);
                    Turn(BallDirection.TopRight);
                }
                else if (BrickBreakerManager.Instance.CheckCollisionRacket()
                    || (x == 0 && BrickBreakerManager.Instance.CheckCollisionLeftCornerRacket(x)))
                {
                    yield return new WaitForSeconds(timeMoveBall);
                    Turn(BallDirection.TopLeft);
                }
                else
                {
                    yield return new WaitForSeconds(timeMoveBall);
                    transform.position += x == 0 ? bottomRight : directionOffset;
                    yield return new WaitForSeconds(timeMoveBall / 2);
                    BrickBreakerManager.Instance.RacketMissBall();
                }
            }
            else if (x < 0)
            {
                Bounce(BallDirection.BottomRight);
            }
        }
    }

    // Off a wall: back to the last cell, then on in the new direction.
    void Bounce(BallDirection newDirection)
    {
        Singleton<AudioManager>.Instance.PlayRotate();
        // Must run before Turn so it still subtracts the old offset; the next step then follows at
        // once, with no wait.
        transform.position -= directionOffset;
        Turn(newDirection);
    }

    void Turn(BallDirection newDirection)
    {
        direction = newDirection;
        CheckCollisionVsObstacle();
        Move();
    }

    void CheckCollisionVsObstacle()
    {
        Vector2 pos = FunctionLibrary.Round(transform.position);
        BrickBreakerManager manager = BrickBreakerManager.Instance;
        // Each block tests in order: both sides (reverse), the vertical side (flip up or down),
        // the horizontal side (flip left or right), then the diagonal cell alone (reverse).
        if (direction == BallDirection.TopRight)
        {
            if (manager.CheckCollisionVsTopAndRight(pos))
            {
                direction = BallDirection.BottomLeft;
            }
            else if (manager.CheckCollisionVsTop(pos))
            {
                direction = BallDirection.BottomRight;
            }
            else if (manager.CheckCollisionVsRight(pos))
            {
                direction = BallDirection.TopLeft;
            }
            else if (manager.CheckCollisionVsTopRight(pos))
            {
                direction = BallDirection.BottomLeft;
            }
        }
        if (direction == BallDirection.TopLeft)
        {
            if (manager.CheckCollisionVsTopAndLeft(pos))
            {
                direction = BallDirection.BottomRight;
            }
            else if (manager.CheckCollisionVsTop(pos))
            {
                direction = BallDirection.BottomLeft;
            }
            else if (manager.CheckCollisionVsLeft(pos))
            {
                direction = BallDirection.TopRight;
            }
            else if (manager.CheckCollisionVsTopLeft(pos))
            {
                direction = BallDirection.BottomRight;
            }
        }
        if (direction == BallDirection.BottomRight)
        {
            if (manager.CheckCollisionVsBottomAndRight(pos))
            {
                direction = BallDirection.TopLeft;
            }
            else if (manager.CheckCollisionVsBottom(pos))
            {
                direction = BallDirection.TopRight;
            }
            else if (manager.CheckCollisionVsRight(pos))
            {
                direction = BallDirection.BottomLeft;
            }
            else if (manager.CheckCollisionVsBottomRight(pos))
            {
                direction = BallDirection.TopLeft;
            }
        }
        if (direction == BallDirection.BottomLeft)
        {
            if (manager.CheckCollisionVsBottomAndLeft(pos))
            {
                direction = BallDirection.TopRight;
            }
            else if (manager.CheckCollisionVsBottom(pos))
            {
                direction = BallDirection.TopLeft;
            }
            else if (manager.CheckCollisionVsLeft(pos))
            {
                direction = BallDirection.BottomRight;
            }
            else if (manager.CheckCollisionVsBottomLeft(pos))
            {
                direction = BallDirection.TopRight;
            }
        }
    }

    bool CheckIsInsideGrid()
    {
        int x = (int)transform.position.x;
        int y = (int)transform.position.y;
        // Rows 1 and below, row 20, and columns -1 and 10 fall to the exit cases in MoveProcess.
        return x >= 0 && x <= 9 && y <= 19 && y >= 2;
    }
}
