/*
 * Moves the racket one cell at a time, driven by the arrow keys or by a status that
 * BrickBreakerManager sets. A resting ball is dragged along through ChangeBallHorizontalPos, and
 * any step that puts a racket cell outside columns 0–9 is undone. Each frame it reads input and
 * then asks the manager whether the moving racket should carry the ball.
 */
using UnityEngine;

public class RacketPlayer : MonoBehaviour
{
    public RacketPlayerStatus racketPlayerStatus;
    public Transform leftEdge;
    public Transform rightEdge;

    private float buttonDownTimer = 0f;
    private bool moveImmediateHorizontal = true;
    /// <summary>
    /// Delay between repeated steps: the first step of a press happens at once, then one step each
    /// time 0.08 s of frame time has built up.
    /// </summary>
    private float waitButtonDownTimer = 0.08f;


    // Start is called before the first frame update
    void Start()
    {
        racketPlayerStatus = RacketPlayerStatus.Idle;
    }

    // Update is called once per frame
    void Update()
    {
        CheckUserInput();
        Singleton<BrickBreakerManager>.Instance.CheckCollisionWhenMoveRight();
        Singleton<BrickBreakerManager>.Instance.CheckCollisionWhenMoveLeft();
    }

    void CheckUserInput()
    {
        // An EndMove status set by the manager is turned into Idle here, and the next press will
        // again move at once.
        if (Input.GetKeyUp(KeyCode.RightArrow)
            || Input.GetKeyUp(KeyCode.LeftArrow)
            || racketPlayerStatus == RacketPlayerStatus.EndMove)
        {
            racketPlayerStatus = RacketPlayerStatus.Idle;
            moveImmediateHorizontal = true;
            buttonDownTimer = 0f;
        }

        if (Input.GetKey(KeyCode.RightArrow)
            || racketPlayerStatus == RacketPlayerStatus.MoveRight)
        {
            racketPlayerStatus = RacketPlayerStatus.MoveRight;
            MoveRight();
        }

        if (Input.GetKey(KeyCode.LeftArrow)
            || racketPlayerStatus == RacketPlayerStatus.MoveLeft)
        {
            racketPlayerStatus = RacketPlayerStatus.MoveLeft;
            MoveLeft();
        }
    }

    void MoveRight()
    {
        if (moveImmediateHorizontal == false)
        {
            if (buttonDownTimer < waitButtonDownTimer)
            {
                buttonDownTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            moveImmediateHorizontal = false;
        }

        buttonDownTimer = 0f;
        transform.position += new Vector3(1, 0, 0);
        Singleton<BrickBreakerManager>.Instance.ChangeBallHorizontalPos(1);

        // The racket steps first and is checked afterwards. An invalid step is reversed, ball
        // included, and the status is set to Idle so a status-driven move stops at the wall.
        if (!CheckIsValidPosition())
        {
            racketPlayerStatus = RacketPlayerStatus.Idle;
            transform.position += new Vector3(-1, 0, 0);
            Singleton<BrickBreakerManager>.Instance.ChangeBallHorizontalPos(-1);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayMove();
        }
    }

    void MoveLeft()
    {
        if (moveImmediateHorizontal == false)
        {
            if (buttonDownTimer < waitButtonDownTimer)
            {
                buttonDownTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            moveImmediateHorizontal = false;
        }

        buttonDownTimer = 0f;
        transform.position += new Vector3(-1, 0, 0);
        Singleton<BrickBreakerManager>.Instance.ChangeBallHorizontalPos(-1);

        if (!CheckIsValidPosition())
        {
            racketPlayerStatus = RacketPlayerStatus.Idle;
            transform.position += new Vector3(1, 0, 0);
            Singleton<BrickBreakerManager>.Instance.ChangeBallHorizontalPos(1);
        }
        else
        {
            Singleton<AudioManager>.Instance.PlayMove();
        }
    }

    bool CheckIsValidPosition()
    {
        // Checks the first four children, so the racket needs at least four. For example, a child
        // at x 10 makes the position invalid.
        for (int i = 0; i < 4; i++)
        {
            int posX = (int)transform.GetChild(i).position.x;

            if (posX < 0 || posX > 9)
            {
                return false;
            }
        }

        return true;
    }
}
