/*
 * Steps the player's racer between the manager's left and right bounds, three units per frame,
 * while an arrow is held or the manager has set a move status. A step outside the bounds is
 * undone; an accepted one checks a grid column for a hit, which ends play, and then re-registers
 * the racer in the grid.
 */
using UnityEngine;

public class RacerController : MonoBehaviour
{
    public RacerStatus racerStatus;

    void Update()
    {
        CheckUserInput();
    }

    void CheckUserInput()
    {
        // Releasing either arrow cancels a move started through the manager's status; otherwise a
        // MoveRight or MoveLeft status keeps stepping every frame.
        if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || racerStatus == RacerStatus.Idle)
        {
            racerStatus = RacerStatus.Idle;
        }

        if (Input.GetKey(KeyCode.RightArrow) || racerStatus == RacerStatus.MoveRight)
        {
            MoveRight();
        }
        if (Input.GetKey(KeyCode.LeftArrow) || racerStatus == RacerStatus.MoveLeft)
        {
            MoveLeft();
        }
    }

    void MoveRight()
    {
        transform.position += new Vector3(3, 0, 0);

        if (CheckValidPos())
        {
            // Scans rows 0 to 3 of column 6; the first filled cell stops play and starts the
            // player's destruction.
            for (int i = 0; i < 4; i++)
            {
                if (Singleton<RacingManager>.Instance.GetTransformAtGridPosition(new Vector2(6, i)) != null)
                {
                    Singleton<RacingManager>.Instance.isPlaying = false;
                    Singleton<RacingManager>.Instance.RacerPlayerIsDestroy();
                    break;
                }
            }
            Singleton<RacingManager>.Instance.UpdateGrid(this.transform);
        }
        else
        {
            // Undo the step so the racer stays on its last valid position.
            transform.position += new Vector3(-3, 0, 0);
        }
    }

    void MoveLeft()
    {
        transform.position += new Vector3(-3, 0, 0);

        if (CheckValidPos())
        {
            for (int i = 0; i < 4; i++)
            {
                if (Singleton<RacingManager>.Instance.GetTransformAtGridPosition(new Vector2(3, i)) != null)
                {
                    Singleton<RacingManager>.Instance.isPlaying = false;
                    Singleton<RacingManager>.Instance.RacerPlayerIsDestroy();
                    break;
                }
            }
            Singleton<RacingManager>.Instance.UpdateGrid(this.transform);
        }
        else
        {
            transform.position += new Vector3(+3, 0, 0);
        }
    }

    bool CheckValidPos()
    {
        // x is truncated to int; with bounds 3 and 6, a step right from 3 lands on 6 and is kept,
        // while one from 6 lands on 9 and is undone.
        if ((int)transform.position.x > Singleton<RacingManager>.Instance.rightPosRacer || (int)transform.position.x < Singleton<RacingManager>.Instance.leftPosRacer)
            return false;

        return true;
    }
}
