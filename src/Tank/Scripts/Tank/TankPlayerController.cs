/*
 * Reads the arrow keys and the B key each frame, or the public status fields set in their place,
 * and turns them into grid-step moves, in-place turns and bullet shots for the player tank.
 * CheckInput drives the four Move methods and Fire. Each Move either turns the tank to face its
 * direction or, if it already faces that way, steps one unit. Every turn or step is first applied
 * to the transform, checked with TankManager.CheckIsValidPosition, and rolled back if rejected.
 * Movement and firing each have a repeat throttle, and firing also has a cooldown that runs all
 * the time.
 */
using UnityEngine;

public class TankPlayerController : MonoBehaviour {
    public TankMoveStatus tankMoveStatus;
    public TankFireStatus tankFireStatus;
    public TankType tankType;

    /// <summary>
    /// Facing that Fire uses to aim bullets. It changes only when a turn succeeds, so it follows
    /// the last accepted rotation, starting from Up.
    /// </summary>
    Direction direction;
    public GameObject bulletTankPlayerPrefab;
    /// <summary>
    /// True right after a move or fire key is released or reset, which lets the next call act at
    /// once instead of waiting out the repeat delay.
    /// </summary>
    bool moveImmediate = true;
    bool fireImmediate = true;
    /// <summary>
    /// All four directions share moveTimer. With two arrows held, both Move calls add deltaTime in
    /// the same frame, and the first to run (right, left, up, down) after the delay has elapsed
    /// takes the step and zeroes the timer.
    /// </summary>
    float moveTimer;
    float fireTimer;
    /// <summary>
    /// Seconds since the last bullet. It grows every frame in CheckInput whether or not B is held,
    /// and it starts at waitFireTimer so the first shot is not delayed.
    /// </summary>
    float timerBetween2Bullet;
    // Use this for initialization
    void Start () {
        timerBetween2Bullet = SaveManager.waitFireTimer;
        tankMoveStatus = TankMoveStatus.Idle;
        tankFireStatus = TankFireStatus.Idle;
        tankType = TankType.Player;
        direction = Direction.Up;
    }
	
	// Update is called once per frame
	void Update () {
        CheckInput();
    }

    void CheckInput()
    {
        // Releasing any arrow, or a status of EndMove, returns to Idle and re-arms the immediate
        // move. This runs before the move checks, so an arrow that is still held moves on this
        // same frame.
        if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.UpArrow)
            || tankMoveStatus == TankMoveStatus.EndMove)
        {
            tankMoveStatus = TankMoveStatus.Idle;
            moveImmediate = true;
            moveTimer = 0;
        }
        // A held key or a matching status triggers the move. The status is not cleared after
        // moving, so a status of MoveRight keeps the tank stepping at each delay until EndMove is
        // set.
        if (Input.GetKey(KeyCode.RightArrow) || tankMoveStatus == TankMoveStatus.MoveRight)
        {
            MoveRight();
        }
        if (Input.GetKey(KeyCode.LeftArrow) || tankMoveStatus == TankMoveStatus.MoveLeft)
        {
            MoveLeft();
        }
        if (Input.GetKey(KeyCode.UpArrow) || tankMoveStatus == TankMoveStatus.MoveUp)
        {
            MoveUp();
        }
        if (Input.GetKey(KeyCode.DownArrow) || tankMoveStatus == TankMoveStatus.MoveDown)
        {
            MoveDown();
        }

        // Same reset as for movement: releasing B or EndFire re-arms an immediate shot, but
        // timerBetween2Bullet still limits how fast repeated taps can fire.
        if (Input.GetKeyUp(KeyCode.B) || tankFireStatus == TankFireStatus.EndFire)
        {
            tankFireStatus = TankFireStatus.Idle;
            fireImmediate = true;
            fireTimer = 0;
        }
        if (Input.GetKey(KeyCode.B) || tankFireStatus == TankFireStatus.StartFire)
        {
            Fire();
        }
        // This runs after Fire, so on a frame that fires the value ends at this frame's deltaTime
        // rather than zero.
        timerBetween2Bullet += Time.deltaTime;
    }

    void MoveRight()
    {
        // Repeat throttle: the first call after a reset acts at once, and later calls add
        // deltaTime and return until moveTimer reaches tankPlayerRateMoveTimer. The frame that
        // reaches the limit still returns. With a rate of 0.2 and 0.05 s frames, the timer reads
        // 0.05, 0.10, 0.15 and 0.20, and the fifth call steps.
        if (moveImmediate == false)
        {
            if (moveTimer < SaveManager.tankPlayerRateMoveTimer)
            {
                moveTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            moveImmediate = false;
        }
        moveTimer = 0;

        // eulerAngles.z is rounded because float rotations can read as, for example, 269.99. Here
        // 270 means facing right, 0 up, 90 left and 180 down. If the tank is not facing right,
        // this call only turns it and does not move it.
        if (Mathf.Round(transform.eulerAngles.z) != 270)
        {
            Transform rightTop;
            // The four diagonal neighbours of the tank's centre, looked up on TankManager's grid.
            // The tests below treat a non-null result as blocking the turn.
            rightTop = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y + 1));
            Transform rightBottom;
            rightBottom = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y - 1));
            Transform leftTop;
            leftTop = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y + 1));
            Transform leftBottom;
            leftBottom = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y - 1));

            // Which filled diagonal refuses the turn depends on the current facing: top-right when
            // facing up, bottom-right when facing down, and, when facing left, only both left
            // diagonals together.
            if (Mathf.Round(transform.eulerAngles.z) == 0 && rightTop != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 180 && rightBottom != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 90 && leftTop != null && leftBottom != null)
            {
                return;
            }
            // The rotation is applied first so that CheckIsValidPosition tests the turned tank. On
            // failure the old angles are restored, and the grid and direction stay unchanged.
            Vector3 lastRotate = transform.eulerAngles;
            transform.eulerAngles = new Vector3(0, 0, 270);
            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                direction = Direction.Right;
            }
            else
            {
                transform.eulerAngles = lastRotate;
            }
        }
        else
        {
            // Already facing right: step one unit in x, and undo the step if the new position is
            // not valid.
            transform.position = transform.position + new Vector3(1, 0, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                // Only a real step updates the tank-position array. A turn keeps the position and
                // skips this call.
                TankManager.Instance.UpdateArrayTankPos(tankType, transform.position);
            }
            else
            {
                transform.position = transform.position + new Vector3(-1, 0, 0);
            }
        }
    }

    /// <summary>
    /// Mirror of MoveRight toward -x. The target facing is 90 degrees, and the blocking cells are
    /// top-left when facing up, bottom-left when facing down, and both right diagonals when facing
    /// right.
    /// </summary>
    void MoveLeft()
    {
        if (moveImmediate == false)
        {
            if (moveTimer < SaveManager.tankPlayerRateMoveTimer)
            {
                moveTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            moveImmediate = false;
        }
        moveTimer = 0;

        if (Mathf.Round(transform.eulerAngles.z) != 90)
        {
            Transform rightTop;
            rightTop = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y + 1));
            Transform rightBottom;
            rightBottom = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y - 1));
            Transform leftTop;
            leftTop = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y + 1));
            Transform leftBottom;
            leftBottom = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y - 1));

            if (Mathf.Round(transform.eulerAngles.z) == 0 && leftTop != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 180 && leftBottom != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 270 && rightTop != null && rightBottom != null)
            {
                return;
            }
            Vector3 lastRotate = transform.eulerAngles;
            transform.eulerAngles = new Vector3(0, 0, 90);
            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                direction = Direction.Left;
            }
            else
            {
                transform.eulerAngles = lastRotate;
            }
        }
        else
        {
            transform.position = transform.position + new Vector3(-1, 0, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                TankManager.Instance.UpdateArrayTankPos(tankType, transform.position);
            }
            else
            {
                transform.position = transform.position + new Vector3(1, 0, 0);
            }
        }
    }

    /// <summary>
    /// Same pattern toward +y with 0 degrees as the target facing. A half turn from 180 is refused
    /// only when both bottom diagonals are filled.
    /// </summary>
    void MoveUp()
    {
        if (moveImmediate == false)
        {
            if (moveTimer < SaveManager.tankPlayerRateMoveTimer)
            {
                moveTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            moveImmediate = false;
        }
        moveTimer = 0;

        if (Mathf.Round(transform.eulerAngles.z) != 0)
        {
            Transform rightTop;
            rightTop = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y + 1));
            Transform rightBottom;
            rightBottom = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y - 1));
            Transform leftTop;
            leftTop = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y + 1));
            Transform leftBottom;
            leftBottom = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y - 1));

            if (Mathf.Round(transform.eulerAngles.z) == 90 && leftTop != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 270 && rightTop != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 180 && rightBottom != null && leftBottom != null)
            {
                return;
            }
            Vector3 lastRotate = transform.eulerAngles;
            // Vector3.zero sets z to 0, the upward facing that Start also assumes for direction.
            transform.eulerAngles = Vector3.zero;
            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                direction = Direction.Up;
            }
            else
            {
                transform.eulerAngles = lastRotate;
            }
        }
        else
        {
            transform.position = transform.position + new Vector3(0, 1, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                TankManager.Instance.UpdateArrayTankPos(tankType, transform.position);
            }
            else
            {
                transform.position = transform.position + new Vector3(0, -1, 0);
            }
        }
        
    }

    /// <summary>
    /// Same pattern toward -y with 180 degrees as the target. It checks bottom-left when facing
    /// left and bottom-right when facing right. When facing up, it refuses only if both top
    /// diagonals are filled.
    /// </summary>
    void MoveDown()
    {
        if (moveImmediate == false)
        {
            if (moveTimer < SaveManager.tankPlayerRateMoveTimer)
            {
                moveTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            moveImmediate = false;
        }
        moveTimer = 0;

        if (Mathf.Round(transform.eulerAngles.z) != 180)
        {
            Transform rightTop;
            rightTop = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y + 1));
            Transform rightBottom;
            rightBottom = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y - 1));
            Transform leftTop;
            leftTop = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y + 1));
            Transform leftBottom;
            leftBottom = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y - 1));

            if (Mathf.Round(transform.eulerAngles.z) == 90 && leftBottom != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 270 && rightBottom != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 0 && rightTop != null && leftTop != null)
            {
                return;
            }
            Vector3 lastRotate = transform.eulerAngles;
            transform.eulerAngles = new Vector3(0, 0, 180);
            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                direction = Direction.Down;
            }
            else
            {
                transform.eulerAngles = lastRotate;
            }
        }
        else
        {
            transform.position = transform.position + new Vector3(0, -1, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                TankManager.Instance.UpdateArrayTankPos(tankType, transform.position);
            }
            else
            {
                transform.position = transform.position + new Vector3(0, 1, 0);
            }
        }

    }

    /// <summary>
    /// Two gates apply. The first is the hold throttle (fireImmediate and fireTimer, like movement
    /// but using waitFireTimer). The second is timerBetween2Bullet, which also stops fast repeated
    /// taps of B.
    /// </summary>
    void Fire()
    {
        if (fireImmediate == false)
        {
            if (fireTimer < SaveManager.waitFireTimer)
            {
                fireTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            fireImmediate = false;
        }
        // fireTimer is zeroed before the cooldown check, so a shot refused below restarts the hold
        // wait. With waitFireTimer 0.5, fire at t=0, then release and press B at t=0.2: the
        // immediate call passes the first gate, but 0.2 < 0.5 returns, and holding must now add
        // another 0.5 s before the next attempt.
        fireTimer = 0;

        if (timerBetween2Bullet < SaveManager.waitFireTimer)
            return;
        // The bullet's spawn offset and heading are one unit along the facing stored in direction.
        Vector3 direc = new Vector3(0, 0, 0);
        if (direction == Direction.Up)
        {
            direc = new Vector3(0, 1, 0);
        }
        if (direction == Direction.Down)
        {
            direc = new Vector3(0, -1, 0);
        }
        if (direction == Direction.Right)
        {
            direc = new Vector3(1, 0, 0);
        }
        if (direction == Direction.Left)
        {
            direc = new Vector3(-1, 0, 0);
        }
        // The bullet spawns one unit in front of the tank and gets the same unit vector as its
        // heading. The cooldown restarts only once a bullet has actually been created.
        GameObject bullet = Instantiate(bulletTankPlayerPrefab, transform.position + direc, Quaternion.identity);
        bullet.GetComponent<BulletTankPlayerController>().Move(direc);
        AudioManager.Instance.PlayMove();
        timerBetween2Bullet = 0;
    }
}
