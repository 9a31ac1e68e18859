/*
 * Drives an enemy tank on a grid by running two independent coroutine chains started in Start: one
 * for movement and one for firing, each of which starts itself again when it ends. Movement either
 * wanders in a random direction for a random number of steps or steers toward the player's tank
 * along one axis, and the chance of steering grows with SaveManager.level. Each step either turns
 * the tank to face the requested direction or, if it already faces it, moves one unit; TankManager
 * validates the result and the change is undone if it is invalid. The direction field is set only
 * when a turn succeeds, and it is read by both the chase logic and the firing loop.
 */
using UnityEngine;
using System.Collections;

public class TankEnemyController : MonoBehaviour
{
    /// <summary>
    /// Passed to TankManager so it can validate positions and keep the recorded position for this
    /// kind of tank.
    /// </summary>
    public TankType tankType;

    /// <summary>
    /// Last direction the tank successfully turned to. MoveLevel2 reads it to decide whether an
    /// extra step is needed for turning, and Fire reads it to aim bullets.
    /// </summary>
    private Direction direction;

    public GameObject bulletTankEnemyPrefab;

    void Start()
    {
        direction = Direction.Up;

        // The two chains run side by side. Neither loops internally; each calls ControlMovement or
        // ControlFire again at its end, so both keep running for as long as this component's
        // coroutines run.
        ControlMovement();
        ControlFire();
    }

    void ControlMovement()
    {
        // On level 1 the tank only wanders and never steers toward the player.
        if (SaveManager.level == 1)
        {
            StartCoroutine(MoveLevel1());
        }
        else
        {
            // The int overload of Random.Range excludes the upper bound, so the value is 0..99.
            // For levels 2 to 10 the tank steers toward the player when the value is below (level
            // - 1) * 10. That is a 10% chance on level 2 and 90% on level 10. Any other level
            // matches no clause and falls back to wandering.
            int randomNumber = Random.Range(0, 100);

            if (
                (SaveManager.level == 2 && randomNumber < 10) ||
                (SaveManager.level == 3 && randomNumber < 20) ||
                (SaveManager.level == 4 && randomNumber < 30) ||
                (SaveManager.level == 5 && randomNumber < 40) ||
                (SaveManager.level == 6 && randomNumber < 50) ||
                (SaveManager.level == 7 && randomNumber < 60) ||
                (SaveManager.level == 8 && randomNumber < 70) ||
                (SaveManager.level == 9 && randomNumber < 80) ||
                (SaveManager.level == 10 && randomNumber < 90)
            )
            {
                StartCoroutine(MoveLevel2());
            }
            else
            {
                StartCoroutine(MoveLevel1());
            }
        }
        
    }

    IEnumerator MoveLevel1()
    {
        // The direction is 1..4 and the step count is 2..8. The same direction is used for every
        // step, so if the tank does not already face it, the first call only turns it and the tank
        // moves at most randomStep - 1 units.
        int randomDirectionNumber = Random.Range(1, 5);
        int randomStep = Random.Range(2, 9);

        for (int i = 0; i < randomStep; i++)
        {
            if (randomDirectionNumber == 1)
            {
                MoveRight();
            }
            if (randomDirectionNumber == 2)
            {
                MoveLeft();
            }
            if (randomDirectionNumber == 3)
            {
                MoveUp();
            }
            if (randomDirectionNumber == 4)
            {
                MoveDown();
            }

            yield return new WaitForSeconds(SaveManager.tankEnemyRateMoveTimer);
        }

        // Starts a fresh movement coroutine instead of looping; this one then finishes.
        ControlMovement();
    }

    IEnumerator MoveLevel2()
    {
        Vector2 tankPlayerPos = TankManager.Instance.GetTankPlayerPos();
        // Offsets are rounded to whole grid units. A positive relativeX means the enemy is to the
        // right of the player and must go left; a positive relativeY means it is above the player
        // and must go down.
        int relativeX = Mathf.RoundToInt(gameObject.transform.position.x - tankPlayerPos.x);
        int relativeY = Mathf.RoundToInt(gameObject.transform.position.y - tankPlayerPos.y);

        // 0 closes the horizontal gap first, 1 closes the vertical gap first.
        int randomDimension = Random.Range(0, 2);

        if (randomDimension == 0)
        {
            if (relativeX > 0)
            {
                // When the tank does not face left yet, the first MoveLeft call is spent turning,
                // so one extra iteration is added. Example: enemy at x = 5, player at x = 2,
                // facing up gives relativeX = 3, which becomes 4; the first call turns and the
                // next three move to x = 2. Blocked moves are not retried, so the gap may stay
                // open.
                if (direction != Direction.Left)
                {
                    relativeX += 1;
                }

                for (int i = 0; i < relativeX; i++)
                {
                    MoveLeft();

                    yield return new WaitForSeconds(SaveManager.tankEnemyRateMoveTimer);
                }
            }
            else if (relativeX < 0)
            {
                if (direction != Direction.Right)
                {
                    // relativeX is negative here, so subtracting one adds the extra turning step
                    // to its magnitude.
                    relativeX -= 1;
                }

                for (int i = 0; i < Mathf.Abs(relativeX); i++)
                {
                    MoveRight();

                    yield return new WaitForSeconds(SaveManager.tankEnemyRateMoveTimer);
                }
            }


            // After the horizontal run, one call is made toward the player on the other axis.
            // Since the tank then faces left or right, this call normally just turns it toward the
            // player rather than moving it.
            if (relativeY > 0)
            {
                MoveDown();
            }
            else if (relativeY < 0)
            {
                MoveUp();
            }
        }
        else
        {
            if (relativeY > 0)
            {
                // Vertical-first mirror of the branch above: one extra iteration is added when the
                // tank does not face down yet.
                if (direction != Direction.Down)
                {
                    relativeY += 1;
                }

                for (int i = 0; i < relativeY; i++)
                {
                    MoveDown();

                    yield return new WaitForSeconds(SaveManager.tankEnemyRateMoveTimer);
                }
            }
            else if (relativeY < 0)
            {
                if (direction != Direction.Up)
                {
                    relativeY -= 1;
                }

                for (int i = 0; i < Mathf.Abs(relativeY); i++)
                {
                    MoveUp();

                    yield return new WaitForSeconds(SaveManager.tankEnemyRateMoveTimer);
                }
            }


            // One call toward the player horizontally, which normally only turns the tank to face
            // it.
            if (relativeX > 0)
            {
                MoveLeft();
            }
            else if (relativeX < 0)
            {
                MoveRight();
            }
        }

        // Pauses once more before the next movement decision, so a chase with zero offsets still
        // waits a move interval.
        yield return new WaitForSeconds(SaveManager.tankEnemyRateMoveTimer);

        ControlMovement();
    }

    void MoveRight()
    {
        // A z rotation of 270 means facing right (90 left, 0 up, 180 down). The angle is rounded
        // because eulerAngles is a float and may not be exactly whole. If the tank does not face
        // right it only turns; otherwise it moves.
        if (Mathf.Round(transform.eulerAngles.z) != 270)
        {
            // The four diagonal cells one unit away. Which must be empty for the turn depends on
            // the current facing: from up the upper-right cell, from down the lower-right cell.
            // Turning around from left is refused only when both left-side cells are occupied.
            Transform gridNode1 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y + 1));
            Transform gridNode2 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y - 1));
            Transform gridNode3 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y + 1));
            Transform gridNode4 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y - 1));


            if (Mathf.Round(transform.eulerAngles.z) == 0 && gridNode1 != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 180 && gridNode2 != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 90 && gridNode3 != null && gridNode4 != null)
            {
                return;
            }

            // The old rotation is kept so it can be restored if the turned tank does not fit.
            Vector3 transformEulerAngle = transform.eulerAngles;
            transform.eulerAngles = new Vector3(0, 0, 270);

            // The rotation is applied first and then validated. A turn changes only the grid and
            // the direction field, not the recorded tank position, because the position is
            // unchanged.
            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                direction = Direction.Right;
            }
            else
            {
                transform.eulerAngles = transformEulerAngle;
            }
        }
        else
        {
            // Moves one unit, then validates. On failure the move is reverted; on success both the
            // grid and the recorded position for this tankType are updated.
            transform.position += new Vector3(1, 0, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                TankManager.Instance.UpdateArrayTankPos(tankType, transform.position);
            }
            else
            {
                transform.position += new Vector3(-1, 0, 0);
            }
        }
    }

    void MoveLeft()
    {
        // Mirror of MoveRight for a target rotation of 90. From up the upper-left cell must be
        // empty, from down the lower-left cell. Reversing from right is refused only when both
        // right-side cells are occupied.
        if (Mathf.Round(transform.eulerAngles.z) != 90)
        {
            Transform gridNode1 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y + 1));
            Transform gridNode2 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y - 1));
            Transform gridNode3 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y + 1));
            Transform gridNode4 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y - 1));


            if (Mathf.Round(transform.eulerAngles.z) == 0 && gridNode3 != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 180 && gridNode4 != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 270 && gridNode1 != null && gridNode2 != null)
            {
                return;
            }

            Vector3 transformEulerAngle = transform.eulerAngles;
            transform.eulerAngles = new Vector3(0, 0, 90);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                direction = Direction.Left;
            }
            else
            {
                transform.eulerAngles = transformEulerAngle;
            }
        }
        else
        {
            transform.position += new Vector3(-1, 0, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                TankManager.Instance.UpdateArrayTankPos(tankType, transform.position);
            }
            else
            {
                transform.position += new Vector3(1, 0, 0);
            }
        }
    }

    void MoveUp()
    {
        // Mirror for a target rotation of 0. From left the upper-left cell must be empty, from
        // right the upper-right cell. Reversing from down is refused only when both lower cells
        // are occupied.
        if (Mathf.Round(transform.eulerAngles.z) != 0)
        {
            Transform gridNode1 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y + 1));
            Transform gridNode2 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y - 1));
            Transform gridNode3 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y + 1));
            Transform gridNode4 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y - 1));


            if (Mathf.Round(transform.eulerAngles.z) == 90 && gridNode3 != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 270 && gridNode1 != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 180 && gridNode2 != null && gridNode4 != null)
            {
                return;
            }

            Vector3 transformEulerAngle = transform.eulerAngles;
            transform.eulerAngles = new Vector3(0, 0, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                direction = Direction.Up;
            }
            else
            {
                transform.eulerAngles = transformEulerAngle;
            }
        }
        else
        {
            transform.position += new Vector3(0, 1, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                TankManager.Instance.UpdateArrayTankPos(tankType, transform.position);
            }
            else
            {
                transform.position += new Vector3(0, -1, 0);
            }
        }
    }

    void MoveDown()
    {
        // Mirror for a target rotation of 180. From left the lower-left cell must be empty, from
        // right the lower-right cell. Reversing from up is refused only when both upper cells are
        // occupied.
        if (Mathf.Round(transform.eulerAngles.z) != 180)
        {
            Transform gridNode1 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y + 1));
            Transform gridNode2 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x + 1, transform.position.y - 1));
            Transform gridNode3 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y + 1));
            Transform gridNode4 = TankManager.Instance.GetTransformAtGridPosition(new Vector2(transform.position.x - 1, transform.position.y - 1));


            if (Mathf.Round(transform.eulerAngles.z) == 90 && gridNode4 != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 270 && gridNode2 != null)
            {
                return;
            }
            if (Mathf.Round(transform.eulerAngles.z) == 0 && gridNode1 != null && gridNode3 != null)
            {
                return;
            }

            Vector3 transformEulerAngle = transform.eulerAngles;
            transform.eulerAngles = new Vector3(0, 0, 180);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                direction = Direction.Down;
            }
            else
            {
                transform.eulerAngles = transformEulerAngle;
            }
        }
        else
        {
            transform.position += new Vector3(0, -1, 0);

            if (TankManager.Instance.CheckIsValidPosition(transform, tankType))
            {
                TankManager.Instance.UpdateGrid(transform);
                TankManager.Instance.UpdateArrayTankPos(tankType, transform.position);
            }
            else
            {
                transform.position += new Vector3(0, 1, 0);
            }
        }
    }

    void ControlFire()
    {
        StartCoroutine(Fire());
    }

    IEnumerator Fire()
    {
        // The float overload includes both bounds, so each wait is picked anew between
        // TankManager's min and max timers.
        float randomTimerBetween2Bullet = Random.Range(TankManager.Instance.minBulletSpawnTimer, TankManager.Instance.maxBulletSpawnTimer);

        yield return new WaitForSeconds(randomTimerBetween2Bullet);

        // The offset stays zero if direction matches none of the four cases.
        Vector3 directionOffset = new Vector3(0, 0, 0);
        if (direction == Direction.Up)
        {
            directionOffset = new Vector3(0, 1, 0);
        }
        if (direction == Direction.Down)
        {
            directionOffset = new Vector3(0, -1, 0);
        }
        if (direction == Direction.Right)
        {
            directionOffset = new Vector3(1, 0, 0);
        }
        if (direction == Direction.Left)
        {
            directionOffset = new Vector3(-1, 0, 0);
        }

        // The bullet spawns one unit ahead of the tank along direction and is given that same
        // offset as its direction of travel.
        GameObject bulletTankPlayer = Instantiate(bulletTankEnemyPrefab, transform.position + directionOffset, Quaternion.identity);
        bulletTankPlayer.GetComponent<BulletTankEnemyController>().Move(directionOffset);

        // Schedules the next shot with a new random delay; the aim is read from direction at the
        // moment of firing.
        ControlFire();
    }
}
