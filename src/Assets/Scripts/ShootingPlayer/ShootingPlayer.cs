/*
 * Reads arrow and B keys, or status fields that other code can set, to move the shooter sideways
 * and fire bullets. Moving and firing each act at once on the first frame of a press, then repeat
 * at a fixed interval while held, and a release or End status resets them. Each bullet is added to
 * ShootingPlayersManager's list and moves upward in its own coroutine.
 */
using UnityEngine;

public class ShootingPlayer : MonoBehaviour
{
    public ShootingPlayerMoveStatus shootingPlayerMoveStatus;
    public ShootingPlayerFireStatus shootingPlayerFireStatus;

    public GameObject bulletPrefab;

    private float horizontalButtonDownTimer;
    private float fireTimer;

    private float timerBetween2Bullet;//ngan giua 2 vien bullet

    private bool moveImmediateHorizontal = true;
    /// <summary>
    /// Repeat interval for held movement: a held arrow moves one column every 0.1 s after the first
    /// step.
    /// </summary>
    private float waitButtonDownTimer = 0.1f;
    private bool fireImmediate = true;

    void Start()
    {
        // Starting the gap timer at the cooldown lets the very first shot fire at once.
        timerBetween2Bullet = SaveManager.waitFireTimer / 2;

        shootingPlayerMoveStatus = ShootingPlayerMoveStatus.Idle;
    }

    void Update()
    {
        CheckUserInput();
    }

    void CheckUserInput()
    {
        //Move Horizontal
        if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || shootingPlayerMoveStatus == ShootingPlayerMoveStatus.EndMoveHorizontal)
        {
            // EndMoveHorizontal is handled like a key release and set back to Idle here.
            shootingPlayerMoveStatus = ShootingPlayerMoveStatus.Idle;
            moveImmediateHorizontal = true;
            horizontalButtonDownTimer = 0;
        }

        if (Input.GetKey(KeyCode.RightArrow) || shootingPlayerMoveStatus == ShootingPlayerMoveStatus.MoveRight)
        {
            MoveRight();
        }

        if (Input.GetKey(KeyCode.LeftArrow) || shootingPlayerMoveStatus == ShootingPlayerMoveStatus.MoveLeft)
        {
            MoveLeft();
        }

        //Fire
        if (Input.GetKeyUp(KeyCode.B) || shootingPlayerFireStatus == ShootingPlayerFireStatus.EndFire)
        {
            shootingPlayerFireStatus = ShootingPlayerFireStatus.Idle;
            fireImmediate = true;
            fireTimer = 0;
        }

        if (Input.GetKey(KeyCode.B) || shootingPlayerFireStatus == ShootingPlayerFireStatus.StartFire)
        {
            Fire();
        }

        timerBetween2Bullet += Time.deltaTime;
    }

    void MoveRight()
    {
        // The first step happens at once; later steps wait until horizontalButtonDownTimer reaches
        // waitButtonDownTimer, and then the timer restarts from 0.
        if (moveImmediateHorizontal == false)
        {
            if (horizontalButtonDownTimer < waitButtonDownTimer)
            {
                horizontalButtonDownTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            moveImmediateHorizontal = false;
        }

        horizontalButtonDownTimer = 0;

        transform.position += new Vector3(1, 0, 0);

        // A move that lands outside columns 0 to 9 is undone, so MoveRight at x 9 leaves the
        // player at 9.
        if (!CheckIsValidPosition())
        {
            transform.position += new Vector3(-1, 0, 0);
        }
    }

    void MoveLeft()
    {
        if (moveImmediateHorizontal == false)
        {
            if (horizontalButtonDownTimer < waitButtonDownTimer)
            {
                horizontalButtonDownTimer += Time.deltaTime;
                return;
            }
        }
        else
        {
            moveImmediateHorizontal = false;
        }

        horizontalButtonDownTimer = 0;

        transform.position += new Vector3(-1, 0, 0);

        if (!CheckIsValidPosition())
        {
            transform.position += new Vector3(1, 0, 0);
        }
    }

    void Fire()
    {
        // Two gates apply, the hold-repeat fireTimer and the shot gap timerBetween2Bullet, both
        // set to waitFireTimer / 2; with waitFireTimer 0.4, at most one bullet leaves every 0.2 s.
        if (fireImmediate == false)
        {
            if (fireTimer < SaveManager.waitFireTimer/2)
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

        // fireTimer is already reset, so a shot blocked here waits a full repeat interval before
        // the next try.
        if (timerBetween2Bullet < SaveManager.waitFireTimer / 2)
            return;

        //Spawn bullet prefab
        GameObject bulletCopy = Instantiate(bulletPrefab, transform.position + new Vector3(0f, 1, 0), Quaternion.identity);
        // The bullet goes into the manager's list before it moves, so the bullet's own cleanup can
        // remove it.
        Singleton<ShootingPlayersManager>.Instance.listBulletClone.Add(bulletCopy);

        //Move Bullet
        bulletCopy.GetComponent<BulletShootingPlayer>().Move(new Vector3(0, 1, 0));

        //play sound effect
        Singleton<AudioManager>.Instance.PlayExpolosionEnemy();

        timerBetween2Bullet = 0;
    }

    /// <summary>
    /// Casting to int truncates, so the check works on whole columns and rejects x 10 or -1.
    /// </summary>
    private bool CheckIsValidPosition()
    {
        //Check Horizontal
        if ((int)transform.position.x < 0 || (int)transform.position.x >= 10)
        {
            return false;
        }
        return true;
    }
}
