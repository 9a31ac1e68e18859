/*
 * Player tank that moves only sideways along x and fires only upward, driven by the left and right
 * arrows, the B key, or the public status fields. Moves are bounds-checked here instead of through
 * TankManager's position check. They use the same repeat throttle and two-stage fire cooldown as
 * TankPlayerController.
 */
using UnityEngine;

public class TankPlayerHorizontalController : MonoBehaviour {
    public GameObject bulletTankPlayerPrefab;
    public TankMoveStatus tankMoveStatus;
    public TankFireStatus tankFireStatus;
    public TankType tankType;

    bool moveImmediate = true;
    bool fireImmediate = true;
    float moveTimer;
    float fireTimer;
    float timerBetween2Bullet;
    // Use this for initialization
    void Start () {
        timerBetween2Bullet = SaveManager.waitFireTimer;
        tankMoveStatus = TankMoveStatus.Idle;
        tankFireStatus = TankFireStatus.Idle;
        tankType = TankType.Player;
    }
	
	// Update is called once per frame
	void Update () {
        CheckInput();
    }

    void CheckInput()
    {
        // Up and down arrows and the MoveUp and MoveDown statuses are ignored here. Only a left or
        // right release, or EndMove, resets the move throttle.
        if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || tankMoveStatus == TankMoveStatus.EndMove)
        {
            tankMoveStatus = TankMoveStatus.Idle;
            moveImmediate = true;
            moveTimer = 0;
        }
        if (Input.GetKey(KeyCode.RightArrow) || tankMoveStatus == TankMoveStatus.MoveRight)
        {
            MoveRight();
        }
        if (Input.GetKey(KeyCode.LeftArrow) || tankMoveStatus == TankMoveStatus.MoveLeft)
        {
            MoveLeft();
        }
        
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
        timerBetween2Bullet += Time.deltaTime;
    }

    void MoveRight()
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
        transform.position = transform.position + new Vector3(1, 0, 0);
        // The step is kept while the rounded x stays at most 8 and is undone otherwise. There is
        // no occupancy check and no tank-position array update, only UpdateGrid. From x = 8, a
        // right step gives 9 and is reverted.
        if (Mathf.RoundToInt(transform.position.x) <= 8)
        {
            TankManager.Instance.UpdateGrid(transform);
        }
        else
        {
            transform.position = transform.position + new Vector3(-1, 0, 0);
        }
    }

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
        transform.position = transform.position + new Vector3(-1, 0, 0);
        // Lower bound: a step to a rounded x below 1 is undone, so a tank that starts inside the
        // range keeps x within 1..8.
        if (Mathf.RoundToInt(transform.position.x) >= 1)
        {
            TankManager.Instance.UpdateGrid(transform);
        }
        else
        {
            transform.position = transform.position + new Vector3(1, 0, 0);
        }
    }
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
        fireTimer = 0;

        if (timerBetween2Bullet < SaveManager.waitFireTimer)
            return;
        // The bullet always spawns one unit above the tank and travels toward +y, since this tank
        // never turns.
        GameObject bullet = Instantiate(bulletTankPlayerPrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
        bullet.GetComponent<BulletTankPlayerController>().Move(new Vector3(0, 1, 0));
        AudioManager.Instance.PlayMove();
        timerBetween2Bullet = 0;
    }
}
