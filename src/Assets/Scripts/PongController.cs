/*
 * Moves the ball one diagonal cell per step on the board PingPongManager tracks. Move starts
 * MoveProcess, which applies the offset for the current direction and, while the ball stays within
 * x 0..9 and y 2..19, waits timeMovePong, lets CheckCollisionVsObstacle bend the direction off
 * grid pieces and calls Move again, so each step runs as a new coroutine. Leaving that area
 * triggers the wall, top-edge and paddle-row rules: side walls reflect the ball, passing the top
 * scores through HasScore, and row 1 either bounces off the paddle or ends in PaddleMissBall. The
 * manager sets direction before calling Move on launch and after a paddle carry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PongController : MonoBehaviour
{
    /// <summary>
    /// Read at the start of each step; Idle, set in Start, maps to no offset in MoveProcess.
    /// </summary>
    public PongDirection direction;

    /// <summary>
    /// Offset of the latest step, kept so a wall bounce can undo it.
    /// </summary>
    private Vector3 directionOffset;
    private Vector3 topRight = new Vector3(1, 1, 0);
    private Vector3 topLeft = new Vector3(-1, 1, 0);
    private Vector3 bottomRight = new Vector3(1, -1, 0);
    private Vector3 bottomLeft = new Vector3(-1, -1, 0);

    private void Start()
    {
        direction = PongDirection.Idle;
    }

    public void Move()
    {
        StartCoroutine(MoveProcess());
    }

    IEnumerator MoveProcess()
    {
        if (direction == PongDirection.TopRight)
        {
            directionOffset = topRight;
        }

        if (direction == PongDirection.TopLeft)
        {
            directionOffset = topLeft;
        }

        if (direction == PongDirection.BottomRight)
        {
            directionOffset = bottomRight;
        }

        if (direction == PongDirection.BottomLeft)
        {
            directionOffset = bottomLeft;
        }

        // The step is applied before any test, so every test below sees the ball's new cell.
        transform.position += directionOffset;
        // Inside the open area three collision passes run after the wait so one bounce can lead to
        // another; e.g. TopRight hitting a piece above becomes BottomRight, and a later pass may
        // find a piece below as well.
        if (CheckIsInsideGrid())
        {
            yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
            CheckCollisionVsObstacle();
            CheckCollisionVsObstacle();
            CheckCollisionVsObstacle();
            Move();
        }
        else if (direction == PongDirection.TopRight)
        {
            // Row 20 lies above the board: reaching it in any column but x 10 scores, while the
            // corner undoes the step and sends the ball straight back BottomLeft.
            if ((int) transform.position.y == 20)
            {
                if ((int) transform.position.x == 10)
                {
                    Singleton<AudioManager>.Instance.PlayRotate();
                    transform.position -= directionOffset;
                    direction = PongDirection.BottomLeft;
                    CheckCollisionVsObstacle();
                    Move();
                }
                else
                {
                    PingPongManager.Instance.HasScore();
                }
            }
            else if ((int) transform.position.x == 10)
            {
                // Right wall: undo and mirror with no wait, so from (9, 10) the ball goes to (10,
                // 11), back to (9, 10), then on to (8, 11) in the same frame.
                Singleton<AudioManager>.Instance.PlayRotate();
                transform.position -= directionOffset;
                direction = PongDirection.TopLeft;
                CheckCollisionVsObstacle();
                Move();
            }
        }
        else if (direction == PongDirection.TopLeft)
        {
            if ((int) transform.position.y == 20)
            {
                // x is compared unrounded here, so the corner case needs x exactly -1.
                if (transform.position.x == -1)
                {
                    Singleton<AudioManager>.Instance.PlayRotate();
                    transform.position -= directionOffset;
                    direction = PongDirection.BottomRight;
                    CheckCollisionVsObstacle();
                    Move();
                }
                else
                {
                    PingPongManager.Instance.HasScore();
                }
            }
            else if ((int) transform.position.x == -1)
            {
                // Left wall, mirrored the same way with no wait.
                Singleton<AudioManager>.Instance.PlayRotate();
                transform.position -= directionOffset;
                direction = PongDirection.TopRight;
                CheckCollisionVsObstacle();
                Move();
            }
        }
        else if (direction == PongDirection.BottomRight)
        {
            // Row 1 is the paddle contact row; arriving from the left puts x in 1..9, and the
            // order of the tests decides the bounce.
            if ((int) transform.position.y == 1 && (int) transform.position.x >= 1 && (int) transform.position.x <= 9)
            {
                // Ball just left of the paddle's left edge strikes that corner and returns
                // TopLeft, the way it came.
                if (PingPongManager.Instance.CheckCollisionLeftCornerPaddle((int) transform.position.x))
                {
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    direction = PongDirection.TopLeft;
                    CheckCollisionVsObstacle();
                    Move();
                }
                else if (PingPongManager.Instance.CheckCollisionPaddle())
                {
                    // The wait keeps the ball on row 1 for one step before it leaves.
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    direction = PongDirection.TopRight;
                    CheckCollisionVsObstacle();
                    Move();
                }
                else if ((int) transform.position.x == 9 && PingPongManager.Instance
                    .CheckCollisionRightCornerPaddle((int) transform.position.x))
                {
                    // At x 9 with the paddle's right edge at 8 the ball clips the edge and goes
                    // TopRight, then meets the right wall on the next step and turns TopLeft.
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    direction = PongDirection.TopRight;
                    CheckCollisionVsObstacle();
                    Move();
                }
                else if ((int) transform.position.x == 9)
                {
                    // Missed at x 9: the fall is drawn down-left to (8, 0) because down-right
                    // would leave the board, and after half a step the manager takes a life.
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    transform.position += bottomLeft;
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong/2);
                    PingPongManager.Instance.PaddleMissBall();
                }
                else
                {
                    // Missed elsewhere: the ball drops one more cell on its course, e.g. (4, 1) to
                    // (5, 0), before the miss is reported.
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    transform.position += directionOffset;
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong/2);
                    PingPongManager.Instance.PaddleMissBall();
                }
            }
            else if ((int) transform.position.x > 9)
            {
                // x 10 above row 1 is the right wall: undo and mirror to BottomLeft.
                Singleton<AudioManager>.Instance.PlayRotate();
                transform.position -= directionOffset;
                direction = PongDirection.BottomLeft;
                CheckCollisionVsObstacle();
                Move();
            }
        }
        else if (direction == PongDirection.BottomLeft)
        {
            // Mirror of the BottomRight rules; arriving from the right puts x in 0..8, and the
            // right corner is tested first.
            if ((int) transform.position.y == 1 && (int) transform.position.x >= 0 && (int) transform.position.x <= 8)
            {
                if (PingPongManager.Instance.CheckCollisionRightCornerPaddle((int) transform.position.x))
                {
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    direction = PongDirection.TopRight;
                    CheckCollisionVsObstacle();
                    Move();
                }
                else if (PingPongManager.Instance.CheckCollisionPaddle())
                {
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    direction = PongDirection.TopLeft;
                    CheckCollisionVsObstacle();
                    Move();
                }
                else if ((int) transform.position.x == 0 && PingPongManager.Instance
                    .CheckCollisionLeftCornerPaddle((int) transform.position.x))
                {
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    direction = PongDirection.TopLeft;
                    CheckCollisionVsObstacle();
                    Move();
                }
                else if ((int) transform.position.x == 0)
                {
                    // Missed at x 0: drawn down-right to (1, 0) so the fall stays on the board.
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    transform.position += bottomRight;
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong/2);
                    PingPongManager.Instance.PaddleMissBall();
                }
                else
                {
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong);
                    transform.position += directionOffset;
                    yield return new WaitForSeconds(PingPongManager.Instance.timeMovePong/2);
                    PingPongManager.Instance.PaddleMissBall();
                }
            }
            else if ((int) transform.position.x < 0)
            {
                // Left wall: undo and mirror to BottomRight.
                Singleton<AudioManager>.Instance.PlayRotate();
                transform.position -= directionOffset;
                direction = PongDirection.BottomRight;
                CheckCollisionVsObstacle();
                Move();
            }
        }
    }

    /// <summary>
    /// Tests pieces around the rounded ball position in a fixed order per direction: both
    /// orthogonal neighbours filled reverses fully, the vertical neighbour flips vertical motion,
    /// the side neighbour flips horizontal motion, and a lone diagonal piece reverses fully. The
    /// blocks are separate ifs in the order TopRight, TopLeft, BottomRight, BottomLeft, so a new
    /// direction is tested again by a later block in the same call, while an earlier block waits
    /// for the next call.
    /// </summary>
    void CheckCollisionVsObstacle()
    {
        if (direction == PongDirection.TopRight)
        {
            if (PingPongManager.Instance.CheckCollisionVsTopAndRight(Round(transform.position)))
            {
                direction = PongDirection.BottomLeft;
            }
            else if (PingPongManager.Instance.CheckCollisionVsTop(Round(transform.position)))
            {
                direction = PongDirection.BottomRight;
            }
            else if (PingPongManager.Instance.CheckCollisionVsRight(Round(transform.position)))
            {
                direction = PongDirection.TopLeft;
            }
            else if (PingPongManager.Instance.CheckCollisionVsTopRight(Round(transform.position)))
            {
                direction = PongDirection.BottomLeft;
            }
        }

        if (direction == PongDirection.TopLeft)
        {
            if (PingPongManager.Instance.CheckCollisionVsTopAndLeft(Round(transform.position)))
            {
                direction = PongDirection.BottomRight;
            }
            else if (PingPongManager.Instance.CheckCollisionVsTop(Round(transform.position)))
            {
                direction = PongDirection.BottomLeft;
            }
            else if (PingPongManager.Instance.CheckCollisionVsLeft(Round(transform.position)))
            {
                direction = PongDirection.TopRight;
            }
            else if (PingPongManager.Instance.CheckCollisionVsTopLeft(Round(transform.position)))
            {
                direction = PongDirection.BottomRight;
            }
        }

        if (direction == PongDirection.BottomRight)
        {
            if (PingPongManager.Instance.CheckCollisionVsBottomAndRight(Round(transform.position)))
            {
                direction = PongDirection.TopLeft;
            }
            else if (PingPongManager.Instance.CheckCollisionVsBottom(Round(transform.position)))
            {
                direction = PongDirection.TopRight;
            }
            else if (PingPongManager.Instance.CheckCollisionVsRight(Round(transform.position)))
            {
                direction = PongDirection.BottomLeft;
            }
            else if (PingPongManager.Instance.CheckCollisionVsBottomRight(Round(transform.position)))
            {
                direction = PongDirection.TopLeft;
            }
        }

        if (direction == PongDirection.BottomLeft)
        {
            if (PingPongManager.Instance.CheckCollisionVsBottomAndLeft(Round(transform.position)))
            {
                direction = PongDirection.TopRight;
            }
            else if (PingPongManager.Instance.CheckCollisionVsBottom(Round(transform.position)))
            {
                direction = PongDirection.TopLeft;
            }
            else if (PingPongManager.Instance.CheckCollisionVsLeft(Round(transform.position)))
            {
                direction = PongDirection.BottomRight;
            }
            else if (PingPongManager.Instance.CheckCollisionVsBottomLeft(Round(transform.position)))
            {
                direction = PongDirection.TopRight;
            }
        }
    }

    /// <summary>
    /// Mathf.Round rounds halves to the even number, so 2.5 gives 2.
    /// </summary>
    Vector2 Round(Vector2 pos)
    {
        return new Vector2(Mathf.Round(pos.x), Mathf.Round(pos.y));
    }

    /// <summary>
    /// Rows 0 and 1 count as outside: row 1 is where the ball meets the paddle and is handled by
    /// the bottom rules, and row 0 holds the paddle.
    /// </summary>
    bool CheckIsInsideGrid()
    {
        if ((int) transform.position.x < 0 || (int) transform.position.x > 9 || (int) transform.position.y > 19 ||
            (int) transform.position.y < 2)
        {
            return false;
        }

        return true;
    }
}
