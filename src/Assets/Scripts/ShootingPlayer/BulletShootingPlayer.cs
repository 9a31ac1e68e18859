/*
 * Moves a player bullet one offset step per call and starts its next step until it leaves the
 * field or hits something. It relies on ShootingPlayersManager for bounds, grid lookup, scoring
 * and its bullet list, and takes itself off that list each time it is destroyed.
 */
using System.Collections;
using UnityEngine;

public class BulletShootingPlayer : MonoBehaviour
{
    public void Move(Vector3 directionOffset)
    {
        StartCoroutine(MoveProcess(directionOffset));
    }

    IEnumerator MoveProcess(Vector3 directionOffset)
    {
        //Set new position for bullets: Move up 1 position
        transform.position += directionOffset;

        // Off the field, the bullet is dropped; in a cell held by another object, both are
        // destroyed and a score is added; in an empty cell, it checks for overlap with another
        // bullet and steps again.
        if (Singleton<ShootingPlayersManager>.Instance.CheckIsValidPosition(transform))
        {
            if (Singleton<ShootingPlayersManager>.Instance.GetTransformAtGridPosition(transform.position) != null)
            {
                Transform other = Singleton<ShootingPlayersManager>.Instance.GetTransformAtGridPosition(transform.position);

                if (other != transform)
                {
                    //Remove in list bullets
                    Singleton<ShootingPlayersManager>.Instance.listBulletClone.Remove(gameObject);

                    //Update score
                    Singleton<ShootingPlayersManager>.Instance.UpdateScore();

                    //destroy other objects
                    Destroy(other.gameObject);
                    //destroy bullet
                    Destroy(gameObject);
                }
            }
            else
            {
                //Check same position with other bullet
                Singleton<ShootingPlayersManager>.Instance.CheckCollision2Bullet(gameObject);

                //Wait and continue move
                yield return new WaitForSeconds(SaveManager.bulletPlayerRateMoveTimer / 10f);
                // The step delay is bulletPlayerRateMoveTimer / 10, so a value of 0.5 gives 0.05 s
                // per cell.
                Move(directionOffset);
            }
        }
        else
        {
            //Destroy bullet
            Singleton<ShootingPlayersManager>.Instance.listBulletClone.Remove(gameObject);
            Destroy(gameObject);
        }
    }
}
