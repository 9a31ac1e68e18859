/*
 * Drives the bottom-row player of the supplement-shooting mode each frame, from the arrow and B
 * keys or from status fields that SupplementShootingManager sets. A horizontal move or a shot
 * happens on the first frame of a press and then repeats at a fixed interval while held, and a
 * move that leaves columns 0–9 is undone. Each shot spawns a bullet one cell above the player,
 * registers it in the manager's listBulletClone and starts it moving up.
 */
using UnityEngine;

public class SupplementShootingPlayer : MonoBehaviour {


    public SupplementShootingPlayerMoveStatus supplementShootingPlayerMoveStatus;
    public SupplementShootingPlayerFireStatus supplementShootingPlayerFireStatus;

    public GameObject bulletPrefab;

    private float horizontalButtonDownTimer = 0f;
    private float fireTimer = 0f;
    private float timerBetween2Bullet = 0f;

    // true when the horizontal button is first pressed, false while it is held
    private bool moveImmediateHorizontal = true;

    // wait timer when press and hold horizontal button
    private float waitButtonDownTimer = 0.1f;
    private bool fireImmediate = true;

    private void Start() {
        // Starting at the full gap lets the first shot go out without waiting.
        timerBetween2Bullet = SaveManager.waitFireTimer/2;
        supplementShootingPlayerMoveStatus = SupplementShootingPlayerMoveStatus.Idle;
    }

    void Update() {
        CheckUserInput();
    }

    void CheckUserInput() {

        // A key release or an EndMoveHorizontal status returns to Idle, re-arms the immediate
        // first move and clears the hold timer.
        if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || supplementShootingPlayerMoveStatus ==
            SupplementShootingPlayerMoveStatus.EndMoveHorizontal) {
            supplementShootingPlayerMoveStatus = SupplementShootingPlayerMoveStatus.Idle;
            moveImmediateHorizontal = true;
            horizontalButtonDownTimer = 0f;
        }

        // Right and left are checked independently, so both can apply in the same frame.
        if (Input.GetKey(KeyCode.RightArrow) || supplementShootingPlayerMoveStatus == SupplementShootingPlayerMoveStatus.MoveRight) {
            MoveRight();
        }

        if (Input.GetKey(KeyCode.LeftArrow) || supplementShootingPlayerMoveStatus == SupplementShootingPlayerMoveStatus.MoveLeft) {
            MoveLeft();
        }

        if (Input.GetKeyUp(KeyCode.B) || supplementShootingPlayerFireStatus == SupplementShootingPlayerFireStatus.EndFire) {
            supplementShootingPlayerFireStatus = SupplementShootingPlayerFireStatus.Idle;
            fireImmediate = true;
            fireTimer = 0f;
        }

        if (Input.GetKey(KeyCode.B) || supplementShootingPlayerFireStatus == SupplementShootingPlayerFireStatus.StartFire) {
            Fire();
        }

        // Grows every frame, pressed or not, so the minimum gap between shots holds even across
        // separate presses.
        timerBetween2Bullet += Time.deltaTime;

    }


    private void MoveRight() {

        if (!moveImmediateHorizontal) {
            // After the immediate first move, the timer must reach waitButtonDownTimer before each
            // further step, giving roughly one step per 0.1 s plus a frame while held.
            if (horizontalButtonDownTimer < waitButtonDownTimer) {
                horizontalButtonDownTimer += Time.deltaTime;
                return;
            }
        } else {
            moveImmediateHorizontal = false;
        }

        horizontalButtonDownTimer = 0f;

        transform.position += new Vector3(1, 0, 0);

        // Example: at x = 9 a right move reaches 10, fails the check and is reverted.
        if (!CheckIsValidPosition()) {
            transform.position += new Vector3(-1, 0, 0);
        }
    }

    private void MoveLeft() {

        if (!moveImmediateHorizontal) {
            if (horizontalButtonDownTimer < waitButtonDownTimer) {
                horizontalButtonDownTimer += Time.deltaTime;
                return;
            }
        } else {
            moveImmediateHorizontal = false;
        }

        horizontalButtonDownTimer = 0f;

        transform.position += new Vector3(-1, 0, 0);

        if (!CheckIsValidPosition()) {
            transform.position += new Vector3(1, 0, 0);
        }
    }

    private void Fire() {

        if (!fireImmediate) {
            // Holding B repeats a shot every half of SaveManager.waitFireTimer.
            if (fireTimer < SaveManager.waitFireTimer/2) {
                fireTimer += Time.deltaTime;
                return;
            }
        } else {
            fireImmediate = false;
        }

        fireTimer = 0;

        // fireTimer is already reset here, so a shot refused by this gap waits a whole hold
        // interval again.
        if (timerBetween2Bullet < SaveManager.waitFireTimer /2) {
            return;
        }

        // A shot needs the cell two above the player to be empty and no row clear in progress. The
        // bullet is listed so the manager can hold the grid's descent and destroy it on reset.
        if (Singleton<SupplementShootingManager>.Instance.GetTransformAtGridPosition(
            transform.position + new Vector3 (0, 2, 0)) == null && !Singleton<SupplementShootingManager>.Instance.isClearingRow) {
            GameObject bulletClone =
                Instantiate(bulletPrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
            Singleton<SupplementShootingManager>.Instance.listBulletClone.Add(bulletClone);
            bulletClone.GetComponent<BulletSupplementShooting>().Move(new Vector3(0, 1, 0));

            Singleton<AudioManager>.Instance.PlayMove();

            timerBetween2Bullet = 0;
        }
    }

    private bool CheckIsValidPosition() {

        // The cast truncates toward zero, so positions are compared as whole columns 0–9.
        if ((int)transform.position.x < 0 || (int)transform.position.x >= 10) {
            return false;
        }
        return true;
    }
}
