/*
 * Moves an enemy tank bullet one grid step at a time: each step waits
 * SaveManager.bulletEnemyRateMoveTimer and then calls Move again, so every step runs in a fresh
 * coroutine. After each step, TankManager decides whether the bullet is still inside the grid and
 * whether it hit something. Leaving the grid or any hit destroys the bullet; otherwise its grid
 * cell is updated and the next step is scheduled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletTankEnemyController : MonoBehaviour {


    /// <summary>
    /// Whenever TankManager.moveBullet is false, the bullet is destroyed at once instead of
    /// stepping, which also stops a bullet already in flight at its next step.
    /// </summary>
    public void Move(Vector3 directionOffset) {
        if (Singleton<TankManager>.Instance.moveBullet) {
            StartCoroutine(MoveProcess(directionOffset));
        }
        else {
            DestroyImmediate(gameObject);
        }

    }

    IEnumerator MoveProcess(Vector3 directionOffset) {
        transform.position += directionOffset;

        if (Singleton<TankManager>.Instance.CheckBulletInsideGrid(transform.position)) {

            // In a boss fight the player hit uses the horizontal variant and no enemy check is
            // made. Both branches test a player hit before a bullet-on-bullet hit.
            if (Singleton<TankManager>.Instance.isFightWithBoss) {

                if (Singleton<TankManager>.Instance.BulletEnemyCollisionWithPlayerHorizontal(transform.position)) {
                    DestroyImmediate(gameObject);
                }
                else if (Singleton<TankManager>.Instance.BulletCollisionWithOtherBullet(transform)) {

                    DestroyImmediate(gameObject);
                } else {
                    Singleton<TankManager>.Instance.UpdateGridBullet(transform);

                    yield return new WaitForSeconds(SaveManager.bulletEnemyRateMoveTimer);

                    Move(directionOffset);
                }

            } else {
                if (Singleton<TankManager>.Instance.BulletEnemyCollisionWithPlayer(transform.position)) {

                    DestroyImmediate(gameObject);
                }
                else if (Singleton<TankManager>.Instance.BulletEnemyCollisionWithEnemy(transform.position)) {

                    DestroyImmediate(gameObject);
                }
                else if (Singleton<TankManager>.Instance.BulletCollisionWithOtherBullet(transform)) {

                    DestroyImmediate(gameObject);
                } else {
                    Singleton<TankManager>.Instance.UpdateGridBullet(transform);

                    yield return new WaitForSeconds(SaveManager.bulletEnemyRateMoveTimer);

                    Move(directionOffset);
                }
            }


        }
        else {
            DestroyImmediate(gameObject);
        }
    }
}
