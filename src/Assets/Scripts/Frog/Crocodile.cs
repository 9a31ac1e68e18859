/*
 * Shifts every child of a crocodile row by a fixed offset on a repeating timer, wrapping cells
 * that leave columns 0–9 to the other side. After each cell moves it updates FrogManager's grid
 * and reports any frog hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crocodile : MonoBehaviour
{
    private float offsetTimeMove;

    // Start is called before the first frame update
    void Start()
    {
        // A random extra delay of up to 0.2 s is added to every step, so rows sharing
        // SaveManager.timeMoveCrocodile step at different moments.
        offsetTimeMove = Random.Range(0f, 0.2f);
    }

    public void Move(Vector3 directionOffset)
    {
        StartCoroutine(MoveProcess(directionOffset));
    }

    IEnumerator MoveProcess(Vector3 directionOffset)
    {
        if (Singleton<FrogManager>.Instance.moveCrocodile)
        {
            foreach (Transform childrenTransform in transform)
            {
                childrenTransform.position += directionOffset;

                // Wrap example: a cell at x 9 moved right to 10 becomes 0, and one at x 0 moved
                // left to -1 becomes 9.
                if ((int)childrenTransform.position.x == 10)
                {
                    childrenTransform.transform.position += new Vector3(-10, 0, 0);
                }

                if ((int)childrenTransform.position.x == -1)
                {
                    childrenTransform.transform.position += new Vector3(10, 0, 0);
                }

                Singleton<FrogManager>.Instance.UpdateGrid(childrenTransform);

                if (Singleton<FrogManager>.Instance.CheckFrogCollisionVsCrocodile())
                {
                    Singleton<FrogManager>.Instance.FrogCollisionVsCrocodile();
                }
            }

            yield return new WaitForSeconds(SaveManager.timeMoveCrocodile + offsetTimeMove);

            // Each step starts a new coroutine for the next one; the loop ends when moveCrocodile
            // is false at the start of a step.
            Move(directionOffset);
        }
    }
}
