/*
 * Runs two independent endless coroutine loops for the boss tank. One walks it 2–4 steps in a
 * random direction and then repeats; the other fires a bullet downward every 1–2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TankEnemyBossController : MonoBehaviour {


    public GameObject bulletTankEnemyPrefab;


    void Start() {
        ControlMovement();
        ControlFire();
    }

    void ControlMovement() {
        StartCoroutine(Move());
    }

    IEnumerator Move() {

        int randomDirectionNumber = Random.Range(0, 2);
        int randomStep = Random.Range(2, 5);

        for (int i = 0; i < randomStep; i++) {
            if (randomDirectionNumber == 0) {
                MoveRight();
            }
            if (randomDirectionNumber == 1) {
                MoveLeft();
            }
            yield return new WaitForSeconds(SaveManager.tankEnemyRateMoveTimer);
        }
        ControlMovement();
    }

    private void MoveRight() {
        transform.position += new Vector3(1, 0, 0);

        // Steps are accepted only while x stays between 1 and 8; e.g. from x = 8 a right step
        // reaches 9 and is undone. Only accepted steps update TankManager's grid.
        if (transform.position.x < 9) {
            Singleton<TankManager>.Instance.UpdateGrid(transform);
        }
        else {
            transform.position += new Vector3(-1, 0, 0);
        }
    }

    private void MoveLeft() {
        transform.position += new Vector3(-1, 0, 0);

        if (transform.position.x > 0) {
            Singleton<TankManager>.Instance.UpdateGrid(transform);
        } else {
            transform.position += new Vector3(1, 0, 0);
        }

    }

    void ControlFire() {
        StartCoroutine(Fire());
    }

    IEnumerator Fire() {
        float randomTimerBetween2Bullet = Random.Range(1f, 2f);
        yield return new WaitForSeconds(randomTimerBetween2Bullet);

        // The bullet starts three units below the boss and moves down one unit per step.
        GameObject bulletTankEnemy = Instantiate(bulletTankEnemyPrefab, transform.position + new Vector3(0, -3,0), Quaternion.identity);
        bulletTankEnemy.GetComponent<BulletTankEnemyController>().Move(new Vector3(0, -1, 0));

        ControlFire();
    }
}
