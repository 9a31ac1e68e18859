/*
 * Moves the player's frog one step per input, from an arrow key or from a pending move queued
 * through FrogManager. Sideways and downward steps are undone if they leave columns 0 to 9 or go
 * below row 0. A step onto an occupied FrogManager grid cell triggers the crocodile collision. An
 * upward step onto the goal row parks the frog in the grid and hands control back to FrogManager.
 */
using UnityEngine;


public class FrogPlayer : MonoBehaviour
{
    /// <summary>
    /// Pending move set by FrogManager's StartMove methods; CheckInput performs it once and then
    /// sets it back to Idle.
    /// </summary>
    public FrogMoveStatus frogMoveStatus;
   
    private void Update()
    {
        CheckInput();
    }

    /// <summary>
    /// The four checks are separate ifs, so a key and a queued move for different directions in one
    /// frame both run, in the order right, left, up, down.
    /// </summary>
    void CheckInput()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow) || frogMoveStatus == FrogMoveStatus.MoveRight)
        {
            MoveRight();
            frogMoveStatus = FrogMoveStatus.Idle;
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow) || frogMoveStatus == FrogMoveStatus.MoveLeft)
        {
            MoveLeft();
            frogMoveStatus = FrogMoveStatus.Idle;
        }
        if (Input.GetKeyDown(KeyCode.UpArrow) || frogMoveStatus == FrogMoveStatus.MoveUp)
        {
            MoveUp();
            frogMoveStatus = FrogMoveStatus.Idle;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow) || frogMoveStatus == FrogMoveStatus.MoveDown)
        {
            MoveDown();
            frogMoveStatus = FrogMoveStatus.Idle;
        }
    }

    void MoveRight()
    {
        // The step is applied first and undone below if CheckIsValidPosition rejects it, so the
        // collision check sees the new cell.
        transform.position += new Vector3(1, 0, 0);
        if (CheckIsValidPosition())
        {
            if (Singleton<FrogManager>.Instance.CheckFrogCollisionVsCrocodile())
            {
                Singleton<FrogManager>.Instance.FrogCollisionVsCrocodile();
               
            }
            else
            {
                Singleton<AudioManager>.Instance.PlayMove();
            }
        }
        else
        {
            transform.position += new Vector3(-1, 0, 0);
        }

    }
    void MoveLeft()
    {
        transform.position += new Vector3(-1, 0, 0);
        if (CheckIsValidPosition())
        {
            if (Singleton<FrogManager>.Instance.CheckFrogCollisionVsCrocodile())
            {
                Singleton<FrogManager>.Instance.FrogCollisionVsCrocodile();

            }
            else
            {
                Singleton<AudioManager>.Instance.PlayMove();
            }
        }
        else
        {
            transform.position += new Vector3(1, 0, 0);
        }
    }
    void MoveUp()
    {
        // No bounds check follows an upward step; the goal test below ends the frog's run on the
        // goal row.
        transform.position += new Vector3(0, 2, 0);
        if (Singleton<FrogManager>.Instance.CheckFrogCollisionVsCrocodile())
        {
            Singleton<FrogManager>.Instance.FrogCollisionVsCrocodile();

        }
        else
        {
            // The goal is the first row above the top crocodile lane, which FrogManager places at
            // 2 × lanes: level 1 has 4 lanes, giving 1 + 9 = 10; level 2 also has 4, giving 2 + 8
            // = 10; level 9 has 8, giving 9 + 9 = 18.
            if (SaveManager.level % 2 == 0)
            {
                if (SaveManager.level + 8 == (int)transform.position.y)
                {
                    // Writing this transform into the grid makes its cell occupied, so a later
                    // frog landing there collides as if with a crocodile.
                    Singleton<FrogManager>.Instance.UpdateGrid(transform);
                    Singleton<AudioManager>.Instance.PlayLineClear();
                    GetComponent<Animator>().enabled = false;
                    GetComponent<SpriteRenderer>().enabled = true;
                    // FrogManager adds its current frogPlayer, this frog, to the arrived list
                    // before spawning the next frog or starting the level-up.
                    Singleton<FrogManager>.Instance.UpdateListFrogPlayer();
                    // Turning the component off stops Update, so the parked frog no longer reacts
                    // to input.
                    enabled = false;
                }
                else
                {
                    Singleton<AudioManager>.Instance.PlayMove();
                }
            }

            if (SaveManager.level % 2 != 0)
            {
                if (SaveManager.level + 9 == (int)transform.position.y)
                {
                    Singleton<FrogManager>.Instance.UpdateGrid(transform);
                    Singleton<AudioManager>.Instance.PlayLineClear();
                    GetComponent<Animator>().enabled = false;
                    GetComponent<SpriteRenderer>().enabled = true;
                    Singleton<FrogManager>.Instance.UpdateListFrogPlayer();
                    enabled = false;
                }
                else
                {
                    Singleton<AudioManager>.Instance.PlayMove();
                }
            }
        }

    }
    void MoveDown()
    {
        transform.position += new Vector3(0, -2, 0);
        if (CheckIsValidPosition())
        {
            if (Singleton<FrogManager>.Instance.CheckFrogCollisionVsCrocodile())
            {
                Singleton<FrogManager>.Instance.FrogCollisionVsCrocodile();

            }
            else
            {
                Singleton<AudioManager>.Instance.PlayMove();
            }
        }
        else
        {
            transform.position += new Vector3(0, 2, 0);
        }

    }
    /// <summary>
    /// Casting truncates toward zero, and no upper row limit is tested here.
    /// </summary>
    bool CheckIsValidPosition()
    {
        if ((int)transform.position.x > 9 || (int)transform.position.x < 0 || (int)transform.position.y < 0)
        {
            return false;
        }
        return true;
    }

}
