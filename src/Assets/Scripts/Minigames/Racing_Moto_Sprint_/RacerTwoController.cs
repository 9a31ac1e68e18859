/*
 * Moves a racer one unit per arrow press, or once per MoveRight or MoveLeft status, within x 1 to
 * 8 and only where none of its children land on an occupied cell of the second racing manager's
 * grid; rejected steps are reverted, accepted ones re-register it.
 */
using UnityEngine;

public class RacerTwoController : MonoBehaviour
{
    public RacerStatus racerStatus;

    private int leftPosRacer = 1;
    private int rightPosRacer = 8;

    void Update()
    {
        CheckUserInput();
    }

    void CheckUserInput()
    {
        // GetKeyDown fires once per press and the status is reset to Idle after one step, so each
        // request moves exactly one unit.
        if (Input.GetKeyDown(KeyCode.RightArrow) || racerStatus == RacerStatus.MoveRight)
        {
            MoveRight();
            racerStatus = RacerStatus.Idle;
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow) || racerStatus == RacerStatus.MoveLeft)
        {
            MoveLeft();
            racerStatus = RacerStatus.Idle;
        }
    }

    void MoveRight()
    {
        transform.position += new Vector3(1, 0, 0);

        if (CheckValidPos())
        {
            Singleton<RacingTwoManager>.Instance.UpdateGrid(this.transform);
        }
        else
        {
            transform.position += new Vector3(-1, 0, 0);
        }
    }

    void MoveLeft()
    {
        transform.position += new Vector3(-1, 0, 0);

        if (CheckValidPos())
        {
            Singleton<RacingTwoManager>.Instance.UpdateGrid(this.transform);
        }
        else
        {
            transform.position += new Vector3(+1, 0, 0);
        }
    }

    bool CheckValidPos()
    {
        if ((int)transform.position.x > rightPosRacer || (int)transform.position.x < leftPosRacer)
            return false;

        // Each child is rounded to a grid cell and looked up, passing this racer's transform as
        // the second argument; any occupant rejects the move.
        foreach (Transform child in transform)
        {
            Vector2 v = FunctionLibrary.Round(child.position);

            if (Singleton<RacingTwoManager>.Instance.GetTransformAtGridPosition((v), this.transform) != null)
            {
                return false;
            }

        }

        return true;
    }

}
